/*
 * Retrieves every sales tax group in QuickBooks as SalesTaxGroupVo objects and writes each one to
 * the debug log between begin and end markers. DoItemSalesTaxGroupQuery sends an unfiltered group
 * query. WalkItemSalesTaxGroupQueryRs then finds the matching response and passes the per-group
 * conversion to WalkItemSalesTaxGroupRet. On an exception the error is logged, and the empty list
 * is still logged and returned.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using QBFC13Lib;
using DalbeVik.ValueObjects;

namespace DalbeVik.Services.QuickBooksAPI
{
	public class SalesTaxGroupQuery
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public static List<SalesTaxGroupVo> DoItemSalesTaxGroupQuery(QBSessionManager sessionManager)
		{
			var salesTaxGroups = new List<SalesTaxGroupVo>();
			try
			{
				//Create the message set request object to hold our request
				var requestMsgSet = sessionManager.CreateMsgSetRequest("US", 13, 0);
				requestMsgSet.Attributes.OnError = ENRqOnError.roeContinue;
				BuildItemSalesTaxGroupQueryRq(requestMsgSet);

				//Send the request and get the response from QuickBooks
				var responseMsgSet = sessionManager.DoRequests(requestMsgSet);

				salesTaxGroups = WalkItemSalesTaxGroupQueryRs(responseMsgSet);
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}

			// This log block runs after the catch, so it is written on failure too, with nothing
			// between the markers.
			Log.Debug("=== Begin Sales Tax Groups ===");
			foreach (var salesTaxGroup in salesTaxGroups) Log.Debug(salesTaxGroup);
			Log.Debug("=== End Sales Tax Groups ===");

			return salesTaxGroups;
		}

		private static void BuildItemSalesTaxGroupQueryRq(IMsgSetRequest requestMsgSet)
		{
			requestMsgSet.AppendItemSalesTaxGroupQueryRq();
		}

		private static List<SalesTaxGroupVo> WalkItemSalesTaxGroupQueryRs(IMsgSetResponse responseMsgSet)
		{
			var salesTaxGroups = new List<SalesTaxGroupVo>();
			if (responseMsgSet == null) return salesTaxGroups;
			var responseList = responseMsgSet.ResponseList;
			if (responseList == null) return salesTaxGroups;

			for (var i = 0; i < responseList.Count; i++)
			{
				var response = responseList.GetAt(i);
				if (response.StatusCode < 0) continue;
				if (response.Detail != null)
				{
					var responseType = (ENResponseType)response.Type.GetValue();
					if (responseType == ENResponseType.rtItemSalesTaxGroupQueryRs)
					{
						var itemSalesTaxGroupRetList = (IItemSalesTaxGroupRetList)response.Detail;
						// Each matching response replaces the list rather than adding to it. With
						// one request in the set, there is only one such response.
						salesTaxGroups = WalkItemSalesTaxGroupRet(itemSalesTaxGroupRetList);
					}
				}
			}
			return salesTaxGroups;
		}

		private static List<SalesTaxGroupVo> WalkItemSalesTaxGroupRet(IItemSalesTaxGroupRetList itemSalesTaxGroupRetList)
		{
			var salesTaxGroups = new List<SalesTaxGroupVo>();
			// GetAt is zero-based, so indices 0 through Count-1 cover every returned group.
			for (var i = 0; i < itemSalesTaxGroupRetList.Count; i++)
			{
				salesTaxGroups.Add(new SalesTaxGroupVo(itemSalesTaxGroupRetList.GetAt(i)));
			}
			return salesTaxGroups;
		}
	}
}
