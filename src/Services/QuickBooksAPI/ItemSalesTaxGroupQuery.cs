/*
 * Looks up one sales tax group by its full name and returns it as a SalesTaxGroupVo. It returns
 * null when nothing matches or the call fails. The file also carries an NUnit fixture that opens
 * its own QuickBooks connection and session, runs the lookup against a named group and ends the
 * session in a finally block.
 */
using System;
using System.Reflection;
using log4net;
using NUnit.Framework;
using QBFC13Lib;
using DalbeVik.ValueObjects;

namespace DalbeVik.Services.QuickBooksAPI
{
	public class ItemSalesTaxGroupQuery
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public static SalesTaxGroupVo DoItemSalesTaxGroupQueryByName(QBSessionManager sessionManager, string taxGroupName)
		{
			try
			{
				var requestMsgSet = sessionManager.CreateMsgSetRequest("US", 13, 0);
				requestMsgSet.Attributes.OnError = ENRqOnError.roeContinue;

				var itemSalesTaxGroupQuery = requestMsgSet.AppendItemSalesTaxGroupQueryRq();
				// FullNameList asks QuickBooks for the group with exactly this name. If several
				// groups come back, only the first is used.
				itemSalesTaxGroupQuery.ORListQuery.FullNameList.Add(taxGroupName);

				Log.Debug(requestMsgSet.ToXMLString());

				//Send the request and get the response from QuickBooks
				var responseMsgSet = sessionManager.DoRequests(requestMsgSet);
				Log.Debug(responseMsgSet.ToXMLString());

				var responseList = responseMsgSet.ResponseList;
				// An empty response list returns null here, the same as a failed call.
				// ItemSalesTaxGroupAdd reads this result with ?., so the null simply carries
				// through to its caller.
				if (responseList == null || responseList.Count == 0) return null;
				var response = responseList.GetAt(0);

				if (response.StatusCode >= 0 && response.Detail != null)
				{
					var responseType = (ENResponseType)response.Type.GetValue();
					if (responseType == ENResponseType.rtItemSalesTaxGroupQueryRs)
					{
						var itemSalesTaxGroupRetList = (IItemSalesTaxGroupRetList)response.Detail;
						if (itemSalesTaxGroupRetList != null && itemSalesTaxGroupRetList.Count > 0)
						{
							return new SalesTaxGroupVo(itemSalesTaxGroupRetList.GetAt(0));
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

	[TestFixture]
	public class ItemSalesTaxGroupQueryTest
	{
		[Test]
		public void TestDoItemSalesTaxGroupQueryByName()
		{
			Type sessionManagerType = Type.GetTypeFromCLSID(new Guid("22E885D7-FB0B-49E3-B905-CCA6BD526B52"));
			var sessionManager = (QBSessionManager)Activator.CreateInstance(sessionManagerType);
			sessionManager.OpenConnection("UCBOOK", "DalbeVik");
			// An empty file name with omDontCare attaches to whichever company file QuickBooks
			// currently has open.
			sessionManager.BeginSession("", ENOpenMode.omDontCare);
			try
			{
				// The assertion only checks that some group was found.
				var taxGroup = ItemSalesTaxGroupQuery.DoItemSalesTaxGroupQueryByName(sessionManager, "Ca+Salinas");
				Console.WriteLine($"ListID=[{taxGroup}]");
				Assert.NotNull(taxGroup);
			}
			finally
			{
				// EndSession comes before CloseConnection. The finally block runs both even when
				// the lookup or the assertion throws.
				sessionManager.EndSession();
				sessionManager.CloseConnection();
			}
		}
	}
}
