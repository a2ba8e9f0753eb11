/*
 * Creates one sales tax item in QuickBooks with a name, description, rate and tax vendor, and
 * returns the ListID that QuickBooks assigns to it. The request XML and the response XML are both
 * written to the debug log. Any failure returns null: an error status, an unexpected response type
 * or an exception.
 */
using System;
using System.Reflection;
using log4net;
using QBFC13Lib;

namespace DalbeVik.Services.QuickBooksAPI
{
	public class ItemSalesTaxAdd
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public static string DoItemSalesTaxAdd(QBSessionManager sessionManager, string taxName, string description, double taxRate, string vendorRefID)
		{
			try
			{
				var requestMsgSet = sessionManager.CreateMsgSetRequest("US", 13, 0);
				requestMsgSet.Attributes.OnError = ENRqOnError.roeContinue;

				var itemSalesTaxAddRq = requestMsgSet.AppendItemSalesTaxAddRq();
				itemSalesTaxAddRq.Name.SetValue(taxName);
				// vendorRefID is written as the tax vendor's ListID, not as its name.
				itemSalesTaxAddRq.TaxVendorRef.ListID.SetValue(vendorRefID);
				itemSalesTaxAddRq.TaxRate.SetValue(taxRate);
				itemSalesTaxAddRq.ItemDesc.SetValue(description);

				Log.Debug(requestMsgSet.ToXMLString());

				//Send the request and get the response from QuickBooks
				var responseMsgSet = sessionManager.DoRequests(requestMsgSet);
				Log.Debug(responseMsgSet.ToXMLString());

				var responseList = responseMsgSet.ResponseList;
				if (responseList == null) return null;
				var response = responseList.GetAt(0);

				if (response.StatusCode >= 0 && response.Detail != null)
				{
					var responseType = (ENResponseType)response.Type.GetValue();
					if (responseType == ENResponseType.rtItemSalesTaxAddRs)
					{
						var itemSalesTaxRet = (IItemSalesTaxRet)response.Detail;
						return itemSalesTaxRet.ListID.GetValue();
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
