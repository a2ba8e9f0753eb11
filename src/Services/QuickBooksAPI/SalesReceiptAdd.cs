using System;
using System.Globalization;
using QBFC13Lib;
using DalbeVik.ValueObjects;

namespace DalbeVik.Services.QuickBooksAPI
{
	public static class SalesReceiptAdd
	{
		/// <summary>
		/// Adds the invoice as a sales receipt and returns its TxnID. A status QuickBooks answers
		/// with an error is thrown as a QuickbooksException.
		/// </summary>
		public static string DoSalesReceiptAdd(QBSessionManager sessionManager, QuickbooksInvoice invoice)
		{
			// The country is fixed to "US" here rather than taken from a service, at version 13.0.
			// Under roeContinue a failing request does not stop later requests in the same set.
			var requestMsgSet = sessionManager.CreateMsgSetRequest("US", 13, 0);
			requestMsgSet.Attributes.OnError = ENRqOnError.roeContinue;

			var rq = requestMsgSet.AppendSalesReceiptAddRq();
			InvoiceAdd.SetRef(rq.CustomerRef, invoice.CustomerListId);
			InvoiceAdd.SetRef(rq.ClassRef, invoice.ClassListId);
			rq.TxnDate.SetValue(invoice.OrderDate);
			InvoiceAdd.Set(rq.RefNumber, invoice.InvoiceNumber);
			InvoiceAdd.SetAddresses(rq.BillAddress, rq.ShipAddress, invoice);
			InvoiceAdd.SetRef(rq.PaymentMethodRef, invoice.PaymentMethodRefListId);
			InvoiceAdd.SetRef(rq.SalesRepRef, invoice.SalesRepListId);
			InvoiceAdd.SetRef(rq.ItemSalesTaxRef, invoice.ItemSalesTaxRefListId);
			InvoiceAdd.Set(rq.Memo, invoice.Memo);
			InvoiceAdd.SetRef(rq.DepositToAccountRef, invoice.DepositToAccountRefListId);

			// Card details go on the receipt only with the gateway's result, as QuickBooks
			// requires both parts of a card transaction.
			if (invoice.ResultCode != null)
			{
				var input = rq.CreditCardTxnInfo.CreditCardTxnInputInfo;
				InvoiceAdd.Set(input.CreditCardNumber, invoice.CreditCardNumber);
				input.ExpirationMonth.SetValue(invoice.ExpirationMonth);
				input.ExpirationYear.SetValue(invoice.ExpirationYear);
				InvoiceAdd.Set(input.NameOnCard, invoice.NameOnCard);
				InvoiceAdd.Set(input.CreditCardAddress, invoice.CreditCardAddress);
				InvoiceAdd.Set(input.CreditCardPostalCode, invoice.CreditCardPostalCode);

				var result = rq.CreditCardTxnInfo.CreditCardTxnResultInfo;
				// Safe to read because of the check above; a ResultCode that is not a whole number
				// throws FormatException before anything is sent.
				result.ResultCode.SetValue(int.Parse(invoice.ResultCode));
				InvoiceAdd.Set(result.ResultMessage, invoice.ResultMessage);
				InvoiceAdd.Set(result.CreditCardTransID, invoice.CreditCardTransId);
				InvoiceAdd.Set(result.MerchantAccountNumber, invoice.MerchantAccountNumber);
				InvoiceAdd.Set(result.AuthorizationCode, invoice.AuthorizationCode);
				// The member name is the prefix plus the stored value, in any case. A value with
				// no matching member throws ArgumentException, and the receipt is not sent.
				if (invoice.AvsStreet != null)
					result.AVSStreet.SetValue((ENAVSStreet)Enum.Parse(typeof(ENAVSStreet), "avss" + invoice.AvsStreet, true));
				if (invoice.AvsZip != null)
					result.AVSZip.SetValue((ENAVSZip)Enum.Parse(typeof(ENAVSZip), "avsz" + invoice.AvsZip, true));
				if (invoice.CardSecurityCodeMatch != null)
					result.CardSecurityCodeMatch.SetValue((ENCardSecurityCodeMatch)Enum.Parse(typeof(ENCardSecurityCodeMatch), "cscm" + invoice.CardSecurityCodeMatch, true));
				InvoiceAdd.Set(result.ReconBatchID, invoice.ReconBatchId);
				// Like ResultCode, these numeric strings must parse as int or the whole add fails.
				if (invoice.PaymentGroupingCode != null) result.PaymentGroupingCode.SetValue(int.Parse(invoice.PaymentGroupingCode));
				if (invoice.PaymentStatus != null)
					result.PaymentStatus.SetValue((ENPaymentStatus)Enum.Parse(typeof(ENPaymentStatus), "ps" + invoice.PaymentStatus, true));
				if (invoice.TxnAuthorizationTime != null)
					result.TxnAuthorizationTime.SetValue(DateTime.Parse(invoice.TxnAuthorizationTime, CultureInfo.InvariantCulture), false);
				if (invoice.TxnAuthorizationStamp != null) result.TxnAuthorizationStamp.SetValue(int.Parse(invoice.TxnAuthorizationStamp));
				InvoiceAdd.Set(result.ClientTransID, invoice.ClientTransId);
			}

			foreach (var item in invoice.LineItems)
			{
				var line = rq.ORSalesReceiptLineAddList.Append().SalesReceiptLineAdd;
				InvoiceAdd.SetRef(line.ItemRef, item.ItemRefListId);
				InvoiceAdd.Set(line.Desc, item.Description);
				// A zero quantity leaves Quantity unset, so the line carries only its amount.
				if (item.Quantity != 0m) line.Quantity.SetValue((double)item.Quantity);
				InvoiceAdd.SetRef(line.ClassRef, item.ClassListId);
				// Amount is always sent, even when zero. The decimal becomes a double here.
				line.Amount.SetValue((double)item.Amount);
				InvoiceAdd.SetRef(line.InventorySiteRef, item.InventorySiteRefListID);
				InvoiceAdd.SetRef(line.SalesTaxCodeRef, item.SalesTaxCodeRefListID);
			}

			var ret = InvoiceAdd.Send(sessionManager, requestMsgSet, ENResponseType.rtSalesReceiptAddRs);
			// Send has already thrown on an error status, so the detail is taken to be the added
			// receipt.
			return ((ISalesReceiptRet)ret).TxnID.GetValue();
		}
	}
}
