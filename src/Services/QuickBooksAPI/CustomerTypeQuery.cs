/*
 * Reads every customer type defined in QuickBooks into CustomerTypeVo objects. DoCustomerTypeQuery
 * creates a message set, appends the query through BuildCustomerTypeQueryRq, sends it over the
 * caller's already-open session and passes the reply to WalkCustomerTypeQueryRs. The build and
 * walk steps are public, so another caller can add this query to its own message set and parse
 * that response itself. Errors are logged and turn into an empty list rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using QBFC13Lib;
using DalbeVik.ValueObjects;

namespace DalbeVik.Services.QuickBooksAPI
{
	/// <summary>
	/// API for customer type queries
	/// </summary>
	public class CustomerTypeQuery
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public static List<CustomerTypeVo> DoCustomerTypeQuery(QBSessionManager sessionManager)
		{
			var customerTypes = new List<CustomerTypeVo>();
			try
			{
				//Create the message set request object to hold our request
				var requestMsgSet = sessionManager.CreateMsgSetRequest("US", 13, 0);
				requestMsgSet.Attributes.OnError = ENRqOnError.roeContinue;
				BuildCustomerTypeQueryRq(requestMsgSet);

				//Send the request and get the response from QuickBooks
				var responseMsgSet = sessionManager.DoRequests(requestMsgSet);

				customerTypes = WalkCustomerTypeQueryRs(responseMsgSet);
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}
			return customerTypes;
		}

		public static void BuildCustomerTypeQueryRq(IMsgSetRequest requestMsgSet)
		{
			requestMsgSet.AppendCustomerTypeQueryRq();
		}

		public static List<CustomerTypeVo> WalkCustomerTypeQueryRs(IMsgSetResponse responseMsgSet)
		{
			var customerTypes = new List<CustomerTypeVo>();
			if (responseMsgSet == null) return customerTypes;
			var responseList = responseMsgSet.ResponseList;
			if (responseList == null) return customerTypes;

			for (var i = 0; i < responseList.Count; i++)
			{
				var response = responseList.GetAt(i);
				// Error responses, which have negative codes, are skipped. Only responses typed as
				// customer type query results are cast, so the walk ignores other response types
				// in a shared message set.
				if (response.StatusCode < 0) continue;
				if (response.Detail != null)
				{
					var responseType = (ENResponseType)response.Type.GetValue();
					if (responseType == ENResponseType.rtCustomerTypeQueryRs)
					{
						var customerTypeRetList = (ICustomerTypeRetList)response.Detail;
						for (var j = 0; j < customerTypeRetList.Count; j++)
						{
							customerTypes.Add(new CustomerTypeVo(customerTypeRetList.GetAt(j)));
						}
					}
				}
			}
			return customerTypes;
		}
	}
}
