/*
 * Changes the rate of an existing sales tax item and returns the rate that QuickBooks reports
 * back. It has no fallback value: every path that fails to read a rate ends in an exception. The
 * NUnit fixture shows the required order of calls. It first queries the item to get its current
 * EditSequence, then sends the modification.
 */
using System;
using System.Reflection;
using log4net;
using NUnit.Framework;
using QBFC13Lib;
using DalbeVik.ValueObjects;

namespace DalbeVik.Services.QuickBooksAPI
{
	public class ItemSalesTaxMod
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public static double DoItemSalesTaxMod(QBSessionManager sessionManager, string listID, string editSequence, double taxRate)
		{
			try
			{
				Log.Debug($"DoItemSalesTaxMod(ListID=[{listID}],EditSequence=[{editSequence}],TaxRate=[{taxRate}]) BEGIN");
				var requestMsgSet = sessionManager.CreateMsgSetRequest("US", 13, 0);
				requestMsgSet.Attributes.OnError = ENRqOnError.roeContinue;

				var itemSalesTaxModRq = requestMsgSet.AppendItemSalesTaxModRq();

				itemSalesTaxModRq.ListID.SetValue(listID);
				// QuickBooks accepts the change only when EditSequence matches the item's current
				// value. A stale value from an earlier query makes the modification fail.
				itemSalesTaxModRq.EditSequence.SetValue(editSequence);
				itemSalesTaxModRq.TaxRate.SetValue(taxRate);

				Log.Debug(requestMsgSet.ToXMLString());

				//Send the request and get the response from QuickBooks
				var responseMsgSet = sessionManager.DoRequests(requestMsgSet);
				Log.Debug(responseMsgSet.ToXMLString());

				var responseList = responseMsgSet.ResponseList;

				if (responseList == null) throw new Exception("DoItemSalesTaxMod did not return a response, please review the response XML in the log for a specific error.");

				var response = responseList.GetAt(0);
				// Only a severity of exactly "Error" aborts here. Warnings fall through to the
				// status code check.
				if (response.StatusSeverity.IsNotNullOrEmpty() && response.StatusSeverity.Equals("Error"))
				{
					Log.Error(response.StatusMessage);
					throw new Exception("Updating sales tax rate failed:" + response.StatusMessage);
				}

				if (response.StatusCode >= 0 && response.Detail != null)
				{
					var responseType = (ENResponseType)response.Type.GetValue();
					if (responseType == ENResponseType.rtItemSalesTaxModRs)
					{
						var itemSalesTaxRet = (IItemSalesTaxRet)response.Detail;
						return itemSalesTaxRet.TaxRate.GetValue();
					}
				}
			}
			catch (Exception ex)
			{
				// Every exception thrown above is caught and logged here, including the specific
				// failure message. Callers therefore always receive the generic exception below.
				Log.Error(ex);
			}
			Log.Debug("Reached the end of DoItemSalesTaxMod without finding a value.");
			// This is also reached without any exception when no rate could be read, for example
			// when the status is non-negative but there is no Detail.
			throw new Exception("Unable to update the tax rate for a jurisdiction.");
		}
	}

	[TestFixture]
	public class ItemSalesTaxModTest
	{
		[Test]
		public void TestDoItemSalesTaxModDo()
		{
			Type sessionManagerType = Type.GetTypeFromCLSID(new Guid("22E885D7-FB0B-49E3-B905-CCA6BD526B52"));
			var sessionManager = (QBSessionManager)Activator.CreateInstance(sessionManagerType);
			sessionManager.OpenConnection("UCBOOK", "DalbeVik");
			sessionManager.BeginSession("", ENOpenMode.omDontCare);
			try
			{
				var salesTaxItem = ItemSalesTaxQuery.DoItemSalesTaxQuery(sessionManager, "8000074B-1498128744");
				ItemSalesTaxMod.DoItemSalesTaxMod(sessionManager, "8000074B-1498128744", salesTaxItem.EditSequence, 9.99);
			}
			finally
			{
				sessionManager.EndSession();
				sessionManager.CloseConnection();
			}
		}
	}
}
