/*
 * Fetches every account from an open QuickBooks session as a list of AccountVo. DoAccountQuery
 * builds a message set holding one account query, sends it through the caller's session and hands
 * the reply to WalkAccountQueryRs, which turns each returned account into an AccountVo. Any
 * exception is logged and an empty list comes back, so to a caller a failed call looks the same as
 * a company with no accounts.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using QBFC13Lib;
using DalbeVik.ValueObjects;

namespace DalbeVik.Services.QuickBooksAPI
{
	public class AccountQuery
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public static List<AccountVo> DoAccountQuery(QBSessionManager sessionManager)
		{
			var accounts = new List<AccountVo>();
			try
			{
				//Create the message set request object to hold our request
				var requestMsgSet = sessionManager.CreateMsgSetRequest("US", 13, 0);
				requestMsgSet.Attributes.OnError = ENRqOnError.roeContinue;
				BuildAccountQueryRq(requestMsgSet);

				//Send the request and get the response from QuickBooks
				var responseMsgSet = sessionManager.DoRequests(requestMsgSet);

				accounts = WalkAccountQueryRs(responseMsgSet);
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}
			return accounts;
		}

		private static void BuildAccountQueryRq(IMsgSetRequest requestMsgSet)
		{
			requestMsgSet.AppendAccountQueryRq();
		}

		private static List<AccountVo> WalkAccountQueryRs(IMsgSetResponse responseMsgSet)
		{
			var accounts = new List<AccountVo>();
			if (responseMsgSet == null) return accounts;
			var responseList = responseMsgSet.ResponseList;
			if (responseList == null) return accounts;

			for (var i = 0; i < responseList.Count; i++)
			{
				var response = responseList.GetAt(i);
				// Negative status codes mark errors and are skipped. A response with a zero or
				// positive code still has its Detail read when one is present.
				if (response.StatusCode < 0) continue;
				if (response.Detail != null)
				{
					var responseType = (ENResponseType)response.Type.GetValue();
					if (responseType == ENResponseType.rtAccountQueryRs)
					{
						var accountRetList = (IAccountRetList)response.Detail;
						for (var j = 0; j < accountRetList.Count; j++)
						{
							accounts.Add(new AccountVo(accountRetList.GetAt(j)));
						}
					}
				}
			}
			return accounts;
		}
	}
}
