using System.Reflection;
using log4net;
using QBFC13Lib;
using DalbeVik.Exceptions;
using DalbeVik.ValueObjects;

namespace DalbeVik.Services.QuickBooksAPI
{
	public static class InvoiceAdd
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Adds the invoice and returns its TxnID. A status QuickBooks answers with an error is
		/// thrown as a QuickbooksException. Card details are not part of an invoice.
		/// </summary>
		public static string DoInvoiceAdd(QBSessionManager sessionManager, QuickbooksInvoice invoice)
		{
			// qbXML 13.0 for the US edition, the version these QBFC13 request types are built for.
			var requestMsgSet = sessionManager.CreateMsgSetRequest("US", 13, 0);
			// The set holds only this one add request, and Send reads its answer at index 0.
			requestMsgSet.Attributes.OnError = ENRqOnError.roeContinue;

			var rq = requestMsgSet.AppendInvoiceAddRq();
			SetRef(rq.CustomerRef, invoice.CustomerListId);
			SetRef(rq.ClassRef, invoice.ClassListId);
			rq.TxnDate.SetValue(invoice.OrderDate);
			Set(rq.RefNumber, invoice.InvoiceNumber);
			SetAddresses(rq.BillAddress, rq.ShipAddress, invoice);
			Set(rq.PONumber, invoice.PurchaseOrderNumber);
			SetRef(rq.TermsRef, invoice.TermsListId);
			SetRef(rq.SalesRepRef, invoice.SalesRepListId);
			SetRef(rq.ItemSalesTaxRef, invoice.ItemSalesTaxRefListId);
			Set(rq.Memo, invoice.Memo);

			foreach (var item in invoice.LineItems)
			{
				var line = rq.ORInvoiceLineAddList.Append().InvoiceLineAdd;
				SetRef(line.ItemRef, item.ItemRefListId);
				Set(line.Desc, item.Description);
				// A quantity of 0 is left out, so charge lines such as coupons and shipping go in
				// as amount only.
				if (item.Quantity != 0m) line.Quantity.SetValue((double)item.Quantity);
				SetRef(line.ClassRef, item.ClassListId);
				// Decimal to double can lose digits beyond what QBFC's amount type holds. Amounts
				// are rounded to cents upstream only for group members.
				line.Amount.SetValue((double)item.Amount);
				SetRef(line.InventorySiteRef, item.InventorySiteRefListID);
				SetRef(line.SalesTaxCodeRef, item.SalesTaxCodeRefListID);
			}

			var ret = Send(sessionManager, requestMsgSet, ENResponseType.rtInvoiceAddRs);
			return ((IInvoiceRet)ret).TxnID.GetValue();
		}

		/// <summary>
		/// Sends the one add request of the message set and returns the added transaction.
		/// </summary>
		internal static object Send(QBSessionManager sessionManager, IMsgSetRequest requestMsgSet, ENResponseType expected)
		{
			Log.Debug(requestMsgSet.ToXMLString());
			var responseMsgSet = sessionManager.DoRequests(requestMsgSet);
			Log.Debug(responseMsgSet.ToXMLString());

			// One request was sent, so the first response is the only one.
			var response = responseMsgSet.ResponseList?.GetAt(0);
			if (response == null) throw new QuickbooksException(-1, "QuickBooks gave no answer.");
			// Besides a negative status, a response without a transaction or of another type than
			// the one asked for is also thrown. Callers can then cast the detail without checks.
			if (response.StatusCode < 0 || response.Detail == null ||
			    (ENResponseType)response.Type.GetValue() != expected)
				throw new QuickbooksException(response.StatusCode, response.StatusMessage);
			return response.Detail;
		}

		/// <summary>
		/// Values left null stay out of the request, so QuickBooks applies its own defaults.
		/// </summary>
		internal static void Set(IQBStringType field, string value)
		{
			if (value != null) field.SetValue(value);
		}

		internal static void SetRef(IQBBaseRef reference, string listId)
		{
			// A null list id leaves the reference out of the request entirely.
			if (listId != null) reference.ListID.SetValue(listId);
		}

		internal static void SetAddresses(IAddress bill, IAddress ship, QuickbooksInvoice invoice)
		{
			Set(bill.Addr1, invoice.BillAddressAddr1);
			Set(bill.Addr2, invoice.BillAddressAddr2);
			Set(bill.Addr3, invoice.BillAddressAddr3);
			Set(bill.Addr4, invoice.BillAddressAddr4);
			Set(bill.Addr5, invoice.BillAddressAddr5);
			Set(bill.City, invoice.BillAddressCity);
			Set(bill.State, invoice.BillAddressState);
			Set(bill.PostalCode, invoice.BillAddressPostalCode);
			Set(bill.Country, invoice.BillAddressCountry);
			Set(ship.Addr1, invoice.ShipAddressAddr1);
			Set(ship.Addr2, invoice.ShipAddressAddr2);
			Set(ship.Addr3, invoice.ShipAddressAddr3);
			Set(ship.Addr4, invoice.ShipAddressAddr4);
			Set(ship.Addr5, invoice.ShipAddressAddr5);
			Set(ship.City, invoice.ShipAddressCity);
			Set(ship.State, invoice.ShipAddressState);
			Set(ship.PostalCode, invoice.ShipAddressPostalCode);
			Set(ship.Country, invoice.ShipAddressCountry);
		}
	}
}
