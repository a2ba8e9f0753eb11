/*
 * Reads the company's sales tax preferences from QuickBooks into a QuickBooksPreferencesVo. Unlike
 * the list queries here, DoPreferencesQuery rethrows after logging, so callers must handle a
 * failed request. A response without a usable preferences result still yields null.
 */
using log4net;
using QBFC13Lib;
using System;
using System.Reflection;
using DalbeVik.ValueObjects;

namespace DalbeVik.Services.QuickBooksAPI
{
	public class PreferencesQuery
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public static QuickBooksPreferencesVo DoPreferencesQuery(QBSessionManager sessionManager)
		{
			try
			{
				//Create the message set request object to hold our request
				var requestMsgSet = sessionManager.CreateMsgSetRequest("US", 13, 0);
				requestMsgSet.Attributes.OnError = ENRqOnError.roeContinue;
				BuildPreferencesQueryRq(requestMsgSet);

				//Send the request and get the response from QuickBooks
				var responseMsgSet = sessionManager.DoRequests(requestMsgSet);

				return WalkPreferencesQueryRs(responseMsgSet);
			}
			catch (Exception ex)
			{
				Log.Error(ex);
				throw;
			}
		}

		private static void BuildPreferencesQueryRq(IMsgSetRequest requestMsgSet)
		{
			var preferencesQueryRq = requestMsgSet.AppendPreferencesQueryRq();
			// IncludeRetElementList limits the returned preferences to the sales tax section.
			// Other preference sections are left out of the response.
			preferencesQueryRq.IncludeRetElementList.Add("SalesTaxPreferences");
		}

		private static QuickBooksPreferencesVo WalkPreferencesQueryRs(IMsgSetResponse responseMsgSet)
		{
			var responseList = responseMsgSet?.ResponseList;
			if (responseList == null) return null;
			
			for (var i = 0; i < responseList.Count; i++)
			{
				var response = responseList.GetAt(i);
				if (response.StatusCode < 0) continue;
				if (response.Detail == null) continue;

				var responseType = (ENResponseType)response.Type.GetValue();
				// The first non-error preferences result is converted and returned. Any later
				// responses are not examined.
				if (responseType != ENResponseType.rtPreferencesQueryRs) continue;

				var preferencesRet = (IPreferencesRet)response.Detail;
				return QuickBooksPreferencesVo.from(preferencesRet);
			}
			return null;
		}
	}
}
