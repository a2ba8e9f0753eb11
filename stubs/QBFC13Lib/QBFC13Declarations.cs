// Stand-in for the QuickBooks Desktop SDK (QBFC13) interop, which no package registry serves.
// Plain C# declarations of the QBFC13 types and members that DalbeVik calls and that
// src/QBFC13Lib/QBFC13Lib.cs does not declare: called members only. On Windows the real
// QBFC13 interop assembly replaces this folder.
using System;

namespace QBFC13Lib
{
    public interface IQBBase
    {
    }

    public interface IBasicPropertyType
    {
    }

    public interface IQBStringType : IBasicPropertyType
    {
        void SetValue(string val);
        string GetValue();
    }

    public interface IQBIDType : IBasicPropertyType
    {
        void SetValue(string val);
        string GetValue();
    }

    public interface IQBIntType : IBasicPropertyType
    {
        void SetValue(int val);
        int GetValue();
    }

    public interface IQBPercentType : IBasicPropertyType
    {
        void SetValue(double val);
        double GetValue();
    }

    public interface IQBENResponseTypeType : IBasicPropertyType
    {
        short GetValue();
    }

    public interface IBSTRList : IQBBase
    {
        void Add(string val);
    }

    public enum ENRqOnError
    {
        roeContinue
    }

    public enum ENOpenMode
    {
        omDontCare
    }

    public enum ENResponseType
    {
        rtAccountQueryRs,
        rtCustomerTypeQueryRs,
        rtInventorySiteQueryRs,
        rtItemSalesTaxAddRs,
        rtItemSalesTaxGroupAddRs,
        rtItemSalesTaxGroupQueryRs,
        rtItemSalesTaxModRs,
        rtItemSalesTaxQueryRs,
        rtPreferencesQueryRs,
        rtInvoiceAddRs,
        rtSalesReceiptAddRs
    }

    public enum ENAVSStreet { avssPass, avssFail, avssNotAvailable }
    public enum ENAVSZip { avszPass, avszFail, avszNotAvailable }
    public enum ENAgingReportBasis { }
    public enum ENAssignClassesTo { }
    public enum ENCalculateChargesFrom { }
    public enum ENCardSecurityCodeMatch { cscmPass, cscmFail, cscmNotAvailable }
    public enum ENFirstDayOfWeek { }
    public enum ENIsTrackingSerialOrLotNumber { }
    public enum ENPaySalesTax { }
    public enum ENPaymentStatus { psCompleted, psUnknown }
    public enum ENSummaryReportBasis { }

    public interface QBSessionManager
    {
        void OpenConnection(string appID, string appName);
        void BeginSession(string qbFile, ENOpenMode openMode);
        IMsgSetRequest CreateMsgSetRequest(string country, short qbXMLMajorVersion, short qbXMLMinorVersion);
        IMsgSetResponse DoRequests(IMsgSetRequest request);
    }

    public interface IRqAttributes
    {
        ENRqOnError OnError { get; set; }
    }

    public interface IMsgSetRequest
    {
        IRqAttributes Attributes { get; }
        string ToXMLString();
        IAccountQuery AppendAccountQueryRq();
        ICustomerTypeQuery AppendCustomerTypeQueryRq();
        IInventorySiteQuery AppendInventorySiteQueryRq();
        IItemSalesTaxAdd AppendItemSalesTaxAddRq();
        IItemSalesTaxGroupAdd AppendItemSalesTaxGroupAddRq();
        IItemSalesTaxGroupQuery AppendItemSalesTaxGroupQueryRq();
        IItemSalesTaxMod AppendItemSalesTaxModRq();
        IItemSalesTaxQuery AppendItemSalesTaxQueryRq();
        IPreferencesQuery AppendPreferencesQueryRq();
        ISalesReceiptQuery AppendSalesReceiptQueryRq();
        IInvoiceAdd AppendInvoiceAddRq();
        ISalesReceiptAdd AppendSalesReceiptAddRq();
    }

    public interface IMsgSetResponse
    {
        IResponseList ResponseList { get; }
        string ToXMLString();
    }

    public interface IResponseList
    {
        int Count { get; }
        IResponse GetAt(int index);
    }

    public interface IResponse
    {
        int StatusCode { get; }
        string StatusSeverity { get; }
        string StatusMessage { get; }
        object Detail { get; }
        IQBENResponseTypeType Type { get; }
    }

    public interface IORListQuery : IQBBase
    {
        IBSTRList FullNameList { get; }
    }

    public interface INameRangeFilter : IQBBase
    {
        IQBStringType FromName { get; }
        IQBStringType ToName { get; }
    }

    public interface IORNameFilter : IQBBase
    {
        INameRangeFilter NameRangeFilter { get; }
    }

    public interface IListWithClassFilter : IQBBase
    {
        IORNameFilter ORNameFilter { get; }
    }

    public interface IORListQueryWithOwnerIDAndClass : IQBBase
    {
        IBSTRList ListIDList { get; }
        IListWithClassFilter ListWithClassFilter { get; }
    }

    public interface IAccountQuery : IQBBase
    {
    }

    public interface IAccountRet : IQBBase
    {
        IQBIDType ListID { get; }
        IQBStringType Name { get; }
        IQBStringType FullName { get; }
    }

    public interface IAccountRetList : IQBBase
    {
        int Count { get; }
        IAccountRet GetAt(int index);
    }

    public interface ICustomerTypeQuery : IQBBase
    {
    }

    public interface ICustomerTypeRet : IQBBase
    {
        IQBIDType ListID { get; }
        IQBStringType Name { get; }
        IQBStringType FullName { get; }
    }

    public interface ICustomerTypeRetList : IQBBase
    {
        int Count { get; }
        ICustomerTypeRet GetAt(int index);
    }

    public interface IInventorySiteQuery : IQBBase
    {
    }

    public interface IInventorySiteRet : IQBBase
    {
        IQBIDType ListID { get; }
        IQBStringType Name { get; }
    }

    public interface IInventorySiteRetList : IQBBase
    {
        int Count { get; }
        IInventorySiteRet GetAt(int index);
    }

    public interface IItemSalesTaxAdd : IQBBase
    {
        IQBStringType Name { get; }
        IQBStringType ItemDesc { get; }
        IQBPercentType TaxRate { get; }
        IQBBaseRef TaxVendorRef { get; }
    }

    public interface IItemSalesTaxMod : IQBBase
    {
        IQBIDType ListID { get; }
        IQBStringType EditSequence { get; }
        IQBPercentType TaxRate { get; }
    }

    public interface IItemSalesTaxQuery : IQBBase
    {
        IORListQueryWithOwnerIDAndClass ORListQueryWithOwnerIDAndClass { get; }
    }

    public interface IItemSalesTaxRet : IQBBase
    {
        IQBIDType ListID { get; }
        IQBStringType EditSequence { get; }
        IQBStringType Name { get; }
        IQBPercentType TaxRate { get; }
    }

    public interface IItemSalesTaxRetList : IQBBase
    {
        int Count { get; }
        IItemSalesTaxRet GetAt(int index);
    }

    public interface IItemSalesTaxGroupAdd : IQBBase
    {
        IQBStringType Name { get; }
        IQBBaseRefList ItemSalesTaxRefList { get; }
    }

    public interface IItemSalesTaxGroupQuery : IQBBase
    {
        IORListQuery ORListQuery { get; }
    }

    public interface IItemSalesTaxGroupRet : IQBBase
    {
        IQBIDType ListID { get; }
        IQBStringType Name { get; }
    }

    public interface IItemSalesTaxGroupRetList : IQBBase
    {
        int Count { get; }
        IItemSalesTaxGroupRet GetAt(int index);
    }

    public interface ISalesReceiptQuery : IQBBase
    {
        IQBBoolType IncludeLineItems { get; }
    }

    public interface ISalesOrderLineAdd : IQBBase
    {
    }

    public interface ISalesReceiptLineAdd : IQBBase
    {
        IQBBaseRef ItemRef { get; }
        IQBStringType Desc { get; }
        IQBQuanType Quantity { get; }
        IQBBaseRef ClassRef { get; }
        IQBAmountType Amount { get; }
        IQBBaseRef InventorySiteRef { get; }
        IQBBaseRef SalesTaxCodeRef { get; }
    }

    public interface IStandardTermsRet : IQBBase
    {
    }

    public interface IDateDrivenTermsRet : IQBBase
    {
    }

    public interface ICustomerRet : IQBBase
    {
    }

    public interface IPreferencesRet : IQBBase
    {
        IAccountingPreferences AccountingPreferences { get; }
        IFinanceChargePreferences FinanceChargePreferences { get; }
        IJobsAndEstimatesPreferences JobsAndEstimatesPreferences { get; }
        IMultiCurrencyPreferences MultiCurrencyPreferences { get; }
        IMultiLocationInventoryPreferences MultiLocationInventoryPreferences { get; }
        IPurchasesAndVendorsPreferences PurchasesAndVendorsPreferences { get; }
        IReportsPreferences ReportsPreferences { get; }
        ISalesAndCustomersPreferences SalesAndCustomersPreferences { get; }
        ISalesTaxPreferences SalesTaxPreferences { get; }
        ITimeTrackingPreferences TimeTrackingPreferences { get; }
        ICurrentAppAccessRights CurrentAppAccessRights { get; }
        IItemsAndInventoryPreferences ItemsAndInventoryPreferences { get; }
    }

    public interface IAccountingPreferences : IQBBase
    {
        IQBBoolType IsUsingAccountNumbers { get; }
        IQBBoolType IsRequiringAccounts { get; }
        IQBBoolType IsUsingClassTracking { get; }
        IQBENAssignClassesToType AssignClassesTo { get; }
        IQBBoolType IsUsingAuditTrail { get; }
        IQBBoolType IsAssigningJournalEntryNumbers { get; }
        IQBDateType ClosingDate { get; }
    }

    public interface IFinanceChargePreferences : IQBBase
    {
        IQBPercentType AnnualInterestRate { get; }
        IQBAmountType MinFinanceCharge { get; }
        IQBIntType GracePeriod { get; }
        IQBBaseRef FinanceChargeAccountRef { get; }
        IQBBoolType IsAssessingForOverdueCharges { get; }
        IQBENCalculateChargesFromType CalculateChargesFrom { get; }
        IQBBoolType IsMarkedToBePrinted { get; }
    }

    public interface IJobsAndEstimatesPreferences : IQBBase
    {
        IQBBoolType IsUsingEstimates { get; }
        IQBBoolType IsUsingProgressInvoicing { get; }
        IQBBoolType IsPrintingItemsWithZeroAmounts { get; }
    }

    public interface IMultiCurrencyPreferences : IQBBase
    {
        IQBBoolType IsMultiCurrencyOn { get; }
        IQBBaseRef HomeCurrencyRef { get; }
    }

    public interface IMultiLocationInventoryPreferences : IQBBase
    {
        IQBBoolType IsMultiLocationInventoryAvailable { get; }
        IQBBoolType IsMultiLocationInventoryEnabled { get; }
    }

    public interface IReportsPreferences : IQBBase
    {
        IQBENAgingReportBasisType AgingReportBasis { get; }
        IQBENSummaryReportBasisType SummaryReportBasis { get; }
    }

    public interface ISalesAndCustomersPreferences : IQBBase
    {
        IQBBaseRef DefaultShipMethodRef { get; }
        IQBStringType DefaultFOB { get; }
        IQBPercentType DefaultMarkup { get; }
        IQBBoolType IsTrackingReimbursedExpensesAsIncome { get; }
        IQBBoolType IsAutoApplyingPayments { get; }
        IPriceLevels PriceLevels { get; }
    }

    public interface ISalesTaxPreferences : IQBBase
    {
        IQBBaseRef DefaultItemSalesTaxRef { get; }
        IQBENPaySalesTaxType PaySalesTax { get; }
        IQBBaseRef DefaultTaxableSalesTaxCodeRef { get; }
        IQBBaseRef DefaultNonTaxableSalesTaxCodeRef { get; }
        IQBBoolType IsUsingVendorTaxCode { get; }
        IQBBoolType IsUsingCustomerTaxCode { get; }
        IQBBoolType IsUsingAmountsIncludeTax { get; }
    }

    public interface ITimeTrackingPreferences : IQBBase
    {
        IQBENFirstDayOfWeekType FirstDayOfWeek { get; }
    }

    public interface ICurrentAppAccessRights : IQBBase
    {
        IQBBoolType IsAutomaticLoginAllowed { get; }
        IQBStringType AutomaticLoginUserName { get; }
        IQBBoolType IsPersonalDataAccessAllowed { get; }
    }

    public interface IItemsAndInventoryPreferences : IQBBase
    {
        IQBBoolType EnhancedInventoryReceivingEnabled { get; }
        IQBENIsTrackingSerialOrLotNumberType IsTrackingSerialOrLotNumber { get; }
        IQBBoolType isTrackingOnSalesTransactionsEnabled { get; }
        IQBBoolType isTrackingOnPurchaseTransactionsEnabled { get; }
        IQBBoolType isTrackingOnInventoryAdjustmentEnabled { get; }
        IQBBoolType isTrackingOnBuildAssemblyEnabled { get; }
        IQBBoolType FIFOEnabled { get; }
        IQBDateType FIFOEffectiveDate { get; }
        IQBBoolType IsRSBEnabled { get; }
        IQBBoolType IsBarcodeEnabled { get; }
    }
}
