/*
 * Lists all inventory sites in the open QuickBooks company as InventorySiteVo objects. The public
 * entry point builds a message set with a single request, sends it on the caller's session and
 * walks the reply. The session must already be open, and it stays open afterward. Exceptions are
 * logged, and the list as it stands at that point, normally empty, is returned.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using QBFC13Lib;
using DalbeVik.ValueObjects;

namespace DalbeVik.Services.QuickBooksAPI
{
	public class InventorySiteQuery
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public static List<InventorySiteVo> DoInventorySiteQuery(QBSessionManager sessionManager)
		{
			var inventorySites = new List<InventorySiteVo>();
			try
			{
				//Create the message set request object to hold our request
				var requestMsgSet = sessionManager.CreateMsgSetRequest("US", 13, 0);
				// With OnError set to continue, QuickBooks keeps processing later requests in the
				// set after one fails. Here the set holds only one request.
				requestMsgSet.Attributes.OnError = ENRqOnError.roeContinue;
				BuildInventorySiteQueryRq(requestMsgSet);

				//Send the request and get the response from QuickBooks
				var responseMsgSet = sessionManager.DoRequests(requestMsgSet);

				inventorySites = WalkInventorySiteQueryRs(responseMsgSet);
			}
			catch (Exception ex)
			{
				Log.Error(ex);
			}
			return inventorySites;
		}

		private static void BuildInventorySiteQueryRq(IMsgSetRequest requestMsgSet)
		{
			requestMsgSet.AppendInventorySiteQueryRq();
		}

		private static List<InventorySiteVo> WalkInventorySiteQueryRs(IMsgSetResponse responseMsgSet)
		{
			var inventorySites = new List<InventorySiteVo>();
			if (responseMsgSet == null) return inventorySites;
			var responseList = responseMsgSet.ResponseList;
			if (responseList == null) return inventorySites;

			for (var i = 0; i < responseList.Count; i++)
			{
				var response = responseList.GetAt(i);
				if (response.StatusCode < 0) continue;
				if (response.Detail != null)
				{
					var responseType = (ENResponseType)response.Type.GetValue();
					// The response type is checked before the cast, so a Detail of another kind is
					// never cast to IInventorySiteRetList.
					if (responseType == ENResponseType.rtInventorySiteQueryRs)
					{
						var inventorySiteRetList = (IInventorySiteRetList)response.Detail;
						for (var j = 0; j < inventorySiteRetList.Count; j++)
						{
							inventorySites.Add(new InventorySiteVo(inventorySiteRetList.GetAt(j)));
						}
					}
				}
			}
			return inventorySites;
		}
	}
}
