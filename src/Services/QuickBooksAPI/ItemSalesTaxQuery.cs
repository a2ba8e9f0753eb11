/*
 * Fetches a single sales tax item as a SalesTaxItemVo, either by its ListID or by its exact name.
 * Each method sends one query on the caller's session and takes the first item in the first
 * response. Each returns null when nothing matches, when the status is an error or when an
 * exception is thrown. Only the ListID lookup writes the request and response XML to the debug
 * log.
 */
using System;
using System.Reflection;
using log4net;
using QBFC13Lib;
using DalbeVik.ValueObjects;

namespace DalbeVik.Services.QuickBooksAPI
{
	public class ItemSalesTaxQuery
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public static SalesTaxItemVo DoItemSalesTaxQuery(QBSessionManager sessionManager, string listID)
		{
			try
			{
				var requestMsgSet = sessionManager.CreateMsgSetRequest("US", 13, 0);
				requestMsgSet.Attributes.OnError = ENRqOnError.roeContinue;

				var itemSalesTaxQuery = requestMsgSet.AppendItemSalesTaxQueryRq();
				// ListIDList restricts the query to this one item, so at most one result is
				// expected.
				itemSalesTaxQuery.ORListQueryWithOwnerIDAndClass.ListIDList.Add(listID);

				Log.Debug(requestMsgSet.ToXMLString());

				//Send the request and get the response from QuickBooks
				var responseMsgSet = sessionManager.DoRequests(requestMsgSet);
				Log.Debug(responseMsgSet.ToXMLString());

				var responseList = responseMsgSet.ResponseList;
				// A list with no responses returns null before GetAt(0) is reached.
				if (responseList == null || responseList.Count == 0) return null;
				var response = responseList.GetAt(0);

				if (response.StatusCode >= 0 && response.Detail != null)
				{
					var responseType = (ENResponseType)response.Type.GetValue();
					if (responseType == ENResponseType.rtItemSalesTaxQueryRs)
					{
						var itemSalesTaxRetList = (IItemSalesTaxRetList)response.Detail;
						if (itemSalesTaxRetList != null && itemSalesTaxRetList.Count > 0)
						{
							return new SalesTaxItemVo(itemSalesTaxRetList.GetAt(0));
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}
			return null;
		}

		public static SalesTaxItemVo DoItemSalesTaxQueryByName(QBSessionManager sessionManager, string name)
		{
			try
			{
				var requestMsgSet = sessionManager.CreateMsgSetRequest("US", 13, 0);
				requestMsgSet.Attributes.OnError = ENRqOnError.roeContinue;

				var itemSalesTaxQuery = requestMsgSet.AppendItemSalesTaxQueryRq();
				// Setting FromName and ToName to the same value makes the name range cover only
				// that name. The range filter therefore acts as an exact-name match.
				itemSalesTaxQuery.ORListQueryWithOwnerIDAndClass.ListWithClassFilter.ORNameFilter.NameRangeFilter.FromName.SetValue(name);
				itemSalesTaxQuery.ORListQueryWithOwnerIDAndClass.ListWithClassFilter.ORNameFilter.NameRangeFilter.ToName.SetValue(name);

				//Send the request and get the response from QuickBooks
				var responseMsgSet = sessionManager.DoRequests(requestMsgSet);

				var responseList = responseMsgSet.ResponseList;
				if (responseList == null || responseList.Count == 0) return null;
				var response = responseList.GetAt(0);

				if (response.StatusCode >= 0 && response.Detail != null)
				{
					var responseType = (ENResponseType)response.Type.GetValue();
					if (responseType == ENResponseType.rtItemSalesTaxQueryRs)
					{
						var itemSalesTaxRetList = (IItemSalesTaxRetList)response.Detail;
						if (itemSalesTaxRetList != null && itemSalesTaxRetList.Count > 0)
						{
							// If more than one item falls in the range, the first one returned is
							// used.
							return new SalesTaxItemVo(itemSalesTaxRetList.GetAt(0));
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}
			return null;
		}
	}
}
