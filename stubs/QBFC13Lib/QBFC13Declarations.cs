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

    public interface IQBQuanType : IBasicPropertyType
    {
        void SetValue(double val);
        double GetValue();
    }

    public interface IBSTRList : IQBBase
    {
        void Add(string val);
    }

    public enum ENRqOnError
    {
        /// <summary>
        /// Only roeContinue is declared in this stub; the real QBFC13 ENRqOnError also has roeStop
        /// and roeRollback.
        /// </summary>
        roeContinue
    }

    public enum ENOpenMode
    {
        /// <summary>
        /// Only omDontCare is declared in this stub; the real QBFC13 ENOpenMode also has
        /// omSingleUser and omMultiUser.
        /// </summary>
        omDontCare
    }

    /// <summary>
    /// The real QBFC13 ENResponseType names far more response types. This stub lists only these,
    /// numbered from 0 upward in the order written.
    /// </summary>
    public enum ENResponseType
    {
        rtAccountQueryRs,
        rtClassQueryRs,
        rtCustomerAddRs,
        rtCustomerModRs,
        rtCustomerQueryRs,
        rtCustomerTypeQueryRs,
        rtInventorySiteQueryRs,
        rtItemQueryRs,
        rtItemSalesTaxAddRs,
        rtItemSalesTaxGroupAddRs,
        rtItemSalesTaxGroupQueryRs,
        rtItemSalesTaxModRs,
        rtItemSalesTaxQueryRs,
        rtPaymentMethodQueryRs,
        rtPreferencesQueryRs,
        rtSalesRepQueryRs,
        rtTermsQueryRs,
        rtVendorQueryRs,
        rtInvoiceAddRs,
        rtSalesReceiptAddRs
    }

    public enum ENAVSStreet { avssPass, avssFail, avssNotAvailable }
    public enum ENAVSZip { avszPass, avszFail, avszNotAvailable }
    /// <summary>
    /// This enum and the other empty ones in this group have no members in this stub, while the
    /// real QBFC13 enums each name their choices, so no value of them has a name here.
    /// </summary>
    public enum ENAgingReportBasis { }
    public enum ENAssignClassesTo { }
    public enum ENCalculateChargesFrom { }
    public enum ENCardSecurityCodeMatch { cscmPass, cscmFail, cscmNotAvailable }
    public enum ENFirstDayOfWeek { }
    public enum ENIsTrackingSerialOrLotNumber { }
    public enum ENPaySalesTax { }
    public enum ENPaymentStatus { psCompleted, psUnknown }
    public enum ENSummaryReportBasis { }

    /// <summary>
    /// A plain interface in this stub with no COM class behind it, so nothing here can reach
    /// QuickBooks. In the real interop, new QBSessionManager() creates the COM session manager that
    /// opens the connection.
    /// </summary>
    public interface QBSessionManager
    {
        void OpenConnection(string appID, string appName);
        void BeginSession(string qbFile, ENOpenMode openMode);
        IMsgSetRequest CreateMsgSetRequest(string country, short qbXMLMajorVersion, short qbXMLMinorVersion);
        IMsgSetResponse DoRequests(IMsgSetRequest request);
        void EndSession();
        void CloseConnection();
    }

    public interface IRqAttributes
    {
        ENRqOnError OnError { get; set; }
    }

    public partial interface IMsgSetRequest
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
        IClassQuery AppendClassQueryRq();
        ITermsQuery AppendTermsQueryRq();
        ISalesRepQuery AppendSalesRepQueryRq();
        IPaymentMethodQuery AppendPaymentMethodQueryRq();
        IVendorQuery AppendVendorQueryRq();
        IItemQuery AppendItemQueryRq();
        ICustomerQuery AppendCustomerQueryRq();
        ICustomerAdd AppendCustomerAddRq();
        ICustomerMod AppendCustomerModRq();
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
        IQBIDType ListID { get; }
        IQBStringType Name { get; }
    }

    public interface IDateDrivenTermsRet : IQBBase
    {
        IQBIDType ListID { get; }
        IQBStringType Name { get; }
    }

    public interface ITermsQuery : IQBBase
    {
    }

    public interface IClassQuery : IQBBase
    {
    }

    public interface IClassRet : IQBBase
    {
        IQBIDType ListID { get; }
        IQBStringType Name { get; }
    }

    public interface IClassRetList : IQBBase
    {
        int Count { get; }
        IClassRet GetAt(int index);
    }

    public interface ISalesRepQuery : IQBBase
    {
    }

    public interface ISalesRepRet : IQBBase
    {
        IQBIDType ListID { get; }
        IQBStringType Initial { get; }
    }

    public interface ISalesRepRetList : IQBBase
    {
        int Count { get; }
        ISalesRepRet GetAt(int index);
    }

    public interface IPaymentMethodQuery : IQBBase
    {
    }

    public interface IVendorQuery : IQBBase
    {
    }

    public interface IVendorRet : IQBBase
    {
        IQBIDType ListID { get; }
        IQBStringType Name { get; }
        IQBBoolType IsSalesTaxAgency { get; }
    }

    public interface IVendorRetList : IQBBase
    {
        int Count { get; }
        IVendorRet GetAt(int index);
    }

    public interface IItemQuery : IQBBase
    {
    }

    public interface IORItemRetList : IQBBase
    {
        int Count { get; }
        IORItemRet GetAt(int index);
    }

    public interface IORItemRet : IQBBase
    {
        IItemServiceRet ItemServiceRet { get; }
        IItemNonInventoryRet ItemNonInventoryRet { get; }
        IItemOtherChargeRet ItemOtherChargeRet { get; }
        IItemInventoryRet ItemInventoryRet { get; }
        IItemSubtotalRet ItemSubtotalRet { get; }
        IItemDiscountRet ItemDiscountRet { get; }
        IItemPaymentRet ItemPaymentRet { get; }
        IItemSalesTaxRet ItemSalesTaxRet { get; }
        IItemGroupRet ItemGroupRet { get; }
    }

    public interface IItemServiceRet : IQBBase
    {
        IQBIDType ListID { get; }
        IQBStringType Name { get; }
        IQBStringType FullName { get; }
    }

    public interface IItemNonInventoryRet : IQBBase
    {
        IQBIDType ListID { get; }
        IQBStringType Name { get; }
        IQBStringType FullName { get; }
    }

    public interface IItemOtherChargeRet : IQBBase
    {
        IQBIDType ListID { get; }
        IQBStringType Name { get; }
        IQBStringType FullName { get; }
    }

    public interface IItemInventoryRet : IQBBase
    {
        IQBIDType ListID { get; }
        IQBStringType Name { get; }
        IQBStringType FullName { get; }
        IQBStringType SalesDesc { get; }
        IQBPriceType SalesPrice { get; }
    }

    public interface IItemSubtotalRet : IQBBase
    {
        IQBIDType ListID { get; }
        IQBStringType Name { get; }
    }

    public interface IItemDiscountRet : IQBBase
    {
        IQBIDType ListID { get; }
        IQBStringType Name { get; }
        IQBStringType FullName { get; }
    }

    public interface IItemPaymentRet : IQBBase
    {
        IQBIDType ListID { get; }
        IQBStringType Name { get; }
    }

    public interface IItemGroupRet : IQBBase
    {
        IQBIDType ListID { get; }
        IQBStringType Name { get; }
        IItemGroupLineList ItemGroupLineList { get; }
    }

    public interface IItemGroupLineList : IQBBase
    {
        int Count { get; }
        IItemGroupLine GetAt(int index);
    }

    public interface IItemGroupLine : IQBBase
    {
        IQBBaseRef ItemRef { get; }
        IQBQuanType Quantity { get; }
    }

    public interface IORCustomerListQuery : IQBBase
    {
        IBSTRList ListIDList { get; }
        IBSTRList FullNameList { get; }
    }

    public interface ICustomerQuery : IQBBase
    {
        IORCustomerListQuery ORCustomerListQuery { get; }
    }

    public interface ICustomerRetList : IQBBase
    {
        int Count { get; }
        ICustomerRet GetAt(int index);
    }

    public interface IAddress : IQBBase
    {
        IQBStringType Addr1 { get; }
        IQBStringType Addr2 { get; }
        IQBStringType Addr3 { get; }
        IQBStringType Addr4 { get; }
        IQBStringType Addr5 { get; }
        IQBStringType City { get; }
        IQBStringType State { get; }
        IQBStringType PostalCode { get; }
        IQBStringType Country { get; }
    }

    public interface ICreditCardInfo : IQBBase
    {
        IQBStringType CreditCardNumber { get; }
        IQBIntType ExpirationMonth { get; }
        IQBIntType ExpirationYear { get; }
        IQBStringType NameOnCard { get; }
        IQBStringType CreditCardAddress { get; }
        IQBStringType CreditCardPostalCode { get; }
    }

    public interface ICustomerRet : IQBBase
    {
        IQBIDType ListID { get; }
        IQBStringType EditSequence { get; }
        IQBStringType FullName { get; }
        IQBStringType CompanyName { get; }
        IQBStringType FirstName { get; }
        IQBStringType LastName { get; }
        IAddress BillAddress { get; }
        IAddress ShipAddress { get; }
        IQBStringType Phone { get; }
        IQBStringType Email { get; }
    }

    public interface ICustomerAdd : IQBBase
    {
        IQBStringType Name { get; }
        IQBStringType CompanyName { get; }
        IQBStringType FirstName { get; }
        IQBStringType LastName { get; }
        IAddress BillAddress { get; }
        IAddress ShipAddress { get; }
        IQBStringType Phone { get; }
        IQBStringType Email { get; }
        IQBBaseRef CustomerTypeRef { get; }
        IQBBaseRef TermsRef { get; }
        IQBBaseRef SalesTaxCodeRef { get; }
        IQBBaseRef ItemSalesTaxRef { get; }
        ICreditCardInfo CreditCardInfo { get; }
    }

    public interface ICustomerMod : IQBBase
    {
        IQBIDType ListID { get; }
        IQBStringType EditSequence { get; }
        IQBStringType CompanyName { get; }
        IQBStringType FirstName { get; }
        IQBStringType LastName { get; }
        IAddress BillAddress { get; }
        IAddress ShipAddress { get; }
        IQBStringType Phone { get; }
        IQBStringType Email { get; }
        IQBBaseRef CustomerTypeRef { get; }
        IQBBaseRef TermsRef { get; }
        IQBBaseRef SalesTaxCodeRef { get; }
        IQBBaseRef ItemSalesTaxRef { get; }
        ICreditCardInfo CreditCardInfo { get; }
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
