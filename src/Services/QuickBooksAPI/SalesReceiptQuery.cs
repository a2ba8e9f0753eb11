using System;
using System.Reflection;
using log4net;
using QBFC13Lib;

namespace DalbeVik.Services.QuickBooksAPI
{
	public class SalesReceiptQuery
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Nothing is returned; the response, including line items, is only written to the debug
		/// log.
		/// </summary>
		public static void DoSalesReceiptQuery(QBSessionManager sessionManager)
		{
			try
			{
				//Create the message set request object to hold our request
				var requestMsgSet = sessionManager.CreateMsgSetRequest("US", 13, 0);
				requestMsgSet.Attributes.OnError = ENRqOnError.roeContinue;
				BuildSalesReceiptQueryRq(requestMsgSet);

				//Send the request and get the response from QuickBooks
				var responseMsgSet = sessionManager.DoRequests(requestMsgSet);

				Log.Debug(responseMsgSet.ToXMLString());
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}
		}

		private static void BuildSalesReceiptQueryRq(IMsgSetRequest requestMsgSet)
		{
			var salesReceiptQuery = requestMsgSet.AppendSalesReceiptQueryRq();
			// Line items are included so the logged response shows each receipt's lines.
			salesReceiptQuery.IncludeLineItems.SetValue(true);
		}
	}
}
