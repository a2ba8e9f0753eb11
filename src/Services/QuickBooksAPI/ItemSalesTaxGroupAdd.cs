/*
 * Adds a sales tax group that bundles existing sales tax items and returns the group's ListID. If
 * QuickBooks rejects the add with status 3100, the group is looked up by name through
 * ItemSalesTaxGroupQuery, and the ListID of that existing group is returned instead. This lets a
 * repeated call with the same name still produce an ID. Null means no ID was obtained by either
 * route.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using QBFC13Lib;

namespace DalbeVik.Services.QuickBooksAPI
{
	public static class ItemSalesTaxGroupAdd
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Does an item sales tax group add
		/// </summary>
		public static string DoItemSalesTaxGroupAdd(QBSessionManager sessionManager, string groupName, IEnumerable<string> taxItemListIDs)
		{
			// These are declared outside the try so that the request and response XML can still be
			// logged after an exception.
			IMsgSetRequest requestMsgSet = null;
			IMsgSetResponse responseMsgSet = null;
			try
			{
				requestMsgSet = sessionManager.CreateMsgSetRequest("US", 13, 0);
				requestMsgSet.Attributes.OnError = ENRqOnError.roeContinue;

				var itemSalesTaxGroupAdd = requestMsgSet.AppendItemSalesTaxGroupAddRq();
				itemSalesTaxGroupAdd.Name.SetValue(groupName);
				// Each ListID becomes one tax item reference in the group. An empty sequence adds
				// no references.
				foreach (var taxItemListID in taxItemListIDs)
				{
					var taxItemRef = itemSalesTaxGroupAdd.ItemSalesTaxRefList.Append();
					taxItemRef.ListID.SetValue(taxItemListID);
				}

				//Send the request and get the response from QuickBooks
				responseMsgSet = sessionManager.DoRequests(requestMsgSet);

				var responseList = responseMsgSet.ResponseList;
				var response = responseList?.GetAt(0);

				if (response != null && response.StatusCode >= 0 && response.Detail != null)
				{
					var responseType = (ENResponseType)response.Type.GetValue();
					if (responseType == ENResponseType.rtItemSalesTaxGroupAddRs)
					{
						var itemSalesTaxGroupRet = (IItemSalesTaxGroupRet)response.Detail;
						return itemSalesTaxGroupRet.ListID.GetValue();
					}
				}
				else if (response != null && response.StatusCode == 3100)
				{
					// Duplicate tax group, but already exists...find it and return it.
					return ItemSalesTaxGroupQuery.DoItemSalesTaxGroupQueryByName(sessionManager, groupName)?.ListId;
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}

			// This point is reached only when no ID was returned, so the XML is logged only for
			// adds that failed or were not recognised.
			Log.Debug(requestMsgSet?.ToXMLString() ?? "DoItemSalesTaxGroupAdd: No Request");
			Log.Debug(responseMsgSet?.ToXMLString() ?? "DoItemSalesTaxGroupAdd: No Response");
			return null;
		}
	}
}
