// Stand-in for the QuickBooks Desktop SDK (QBFC13) interop, which no package registry serves.
// Plain C# declarations of the QBFC13 types and members that the import of orders as sales
// receipts and invoices calls (called members only). On Windows the real QBFC13 interop assembly
// replaces this folder.
namespace QBFC13Lib
{
    public partial interface IMsgSetRequest
    {
        IInvoiceAdd AppendInvoiceAddRq();
        ISalesReceiptAdd AppendSalesReceiptAddRq();
    }

    public interface IQBPriceType : IBasicPropertyType
    {
        double GetValue();
    }

    public interface ISalesReceiptAdd : IQBBase
    {
        IQBBaseRef CustomerRef { get; }
        IQBBaseRef ClassRef { get; }
        IQBDateType TxnDate { get; }
        IQBStringType RefNumber { get; }
        IAddress BillAddress { get; }
        IAddress ShipAddress { get; }
        IQBBaseRef PaymentMethodRef { get; }
        IQBBaseRef SalesRepRef { get; }
        IQBBaseRef ItemSalesTaxRef { get; }
        IQBStringType Memo { get; }
        IQBBaseRef DepositToAccountRef { get; }
        ICreditCardTxnInfo CreditCardTxnInfo { get; }
        IORSalesReceiptLineAddList ORSalesReceiptLineAddList { get; }
    }

    public interface ISalesReceiptRet : IQBBase
    {
        IQBIDType TxnID { get; }
    }

    public interface ICreditCardTxnInfo : IQBBase
    {
        ICreditCardTxnInputInfo CreditCardTxnInputInfo { get; }
        ICreditCardTxnResultInfo CreditCardTxnResultInfo { get; }
    }

    public interface ICreditCardTxnInputInfo : IQBBase
    {
        IQBStringType CreditCardNumber { get; }
        IQBIntType ExpirationMonth { get; }
        IQBIntType ExpirationYear { get; }
        IQBStringType NameOnCard { get; }
        IQBStringType CreditCardAddress { get; }
        IQBStringType CreditCardPostalCode { get; }
    }

    public interface ICreditCardTxnResultInfo : IQBBase
    {
        IQBIntType ResultCode { get; }
        IQBStringType ResultMessage { get; }
        IQBStringType CreditCardTransID { get; }
        IQBStringType MerchantAccountNumber { get; }
        IQBStringType AuthorizationCode { get; }
        IQBENAVSStreetType AVSStreet { get; }
        IQBENAVSZipType AVSZip { get; }
        IQBENCardSecurityCodeMatchType CardSecurityCodeMatch { get; }
        IQBStringType ReconBatchID { get; }
        IQBIntType PaymentGroupingCode { get; }
        IQBENPaymentStatusType PaymentStatus { get; }
        IQBDateTimeType TxnAuthorizationTime { get; }
        IQBIntType TxnAuthorizationStamp { get; }
        IQBStringType ClientTransID { get; }
    }

    public interface IInvoiceAdd : IQBBase
    {
        IQBBaseRef CustomerRef { get; }
        IQBBaseRef ClassRef { get; }
        IQBDateType TxnDate { get; }
        IQBStringType RefNumber { get; }
        IAddress BillAddress { get; }
        IAddress ShipAddress { get; }
        IQBStringType PONumber { get; }
        IQBBaseRef TermsRef { get; }
        IQBBaseRef SalesRepRef { get; }
        IQBBaseRef ItemSalesTaxRef { get; }
        IQBStringType Memo { get; }
        IORInvoiceLineAddList ORInvoiceLineAddList { get; }
    }

    public interface IORInvoiceLineAddList : IQBBase
    {
        IORInvoiceLineAdd Append();
    }

    public interface IORInvoiceLineAdd : IQBBase
    {
        IInvoiceLineAdd InvoiceLineAdd { get; }
    }

    public interface IInvoiceLineAdd : IQBBase
    {
        IQBBaseRef ItemRef { get; }
        IQBStringType Desc { get; }
        IQBQuanType Quantity { get; }
        IQBBaseRef ClassRef { get; }
        IQBAmountType Amount { get; }
        IQBBaseRef InventorySiteRef { get; }
        IQBBaseRef SalesTaxCodeRef { get; }
    }

    public interface IInvoiceRet : IQBBase
    {
        IQBIDType TxnID { get; }
    }
}
