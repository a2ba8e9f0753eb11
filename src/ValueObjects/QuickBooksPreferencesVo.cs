/*
 * Copies a QBFC13 preferences response (IPreferencesRet) into one object of plain nullable
 * properties, so the rest of the program can read company settings without going through the COM
 * wrapper types. The static from method is the only code that fills it. It walks each preferences
 * section and copies every value out with GetValue. Values the code treats as optional are
 * null-checked first and leave their property null when absent. The rest are read directly, so the
 * code expects them in every response.
 */
using System;
using QBFC13Lib;

namespace DalbeVik.ValueObjects
{
    /// <summary>
    /// A null property means either that the element was absent or that from received a null
    /// response; the two int properties fall back to 0 instead.
    /// </summary>
    public class QuickBooksPreferencesVo
    {
        /// <summary>
        /// Each property is named after the QBFC element it copies, and its trailing comment names
        /// the section it is read from; nullable types keep "not returned" distinct from false or
        /// zero.
        /// </summary>
        public bool? IsUsingAccountNumbers { get; set; } // AccountingPreferences
        public bool? IsRequiringAccounts { get; set; } // AccountingPreferences
        public bool? IsUsingClassTracking { get; set; } // AccountingPreferences
        public ENAssignClassesTo? AssignClassesTo { get; set; } // AccountingPreferences
        public bool? IsUsingAuditTrail { get; set; } // AccountingPreferences
        public bool? IsAssigningJournalEntryNumbers { get; set; } // AccountingPreferences
        public DateTime? ClosingDate { get; set; } // AccountingPreferences
        public double? AnnualInterestRate { get; set; } // FinanceChargePreferences
        public double? MinFinanceCharge { get; set; } // FinanceChargePreferences
        /// <summary>
        /// Non-nullable, unlike its neighbours: from always reads it when given a response, and on
        /// a null response it stays 0, the same value a real zero-day grace period would give.
        /// </summary>
        public int GracePeriod { get; set; } // FinanceChargePreferences
        /// <summary>
        /// Each reference is stored as a separate ListID and FullName string, and the two are set
        /// independently, so either may be null while the other holds a value.
        /// </summary>
        public string FinanceChargeAccountRefListID { get; set; } // FinanceChargePreferences
        public string FinanceChargeAccountRefFullName { get; set; } // FinanceChargePreferences
        public bool? IsAssessingForOverdueCharges { get; set; } // FinanceChargePreferences
        public ENCalculateChargesFrom? CalculateChargesFrom { get; set; } // FinanceChargePreferences
        public bool? IsMarkedToBePrinted { get; set; } // FinanceChargePreferences
        public bool? IsUsingEstimates { get; set; } // JobsAndEstimatesPreferences
        public bool? IsUsingProgressInvoicing { get; set; } // JobsAndEstimatesPreferences
        public bool? IsPrintingItemsWithZeroAmounts { get; set; } // JobsAndEstimatesPreferences
        public bool? IsMultiCurrencyOn { get; set; } // MultiCurrencyPreferences
        public string HomeCurrencyRefListID { get; set; } // MultiCurrencyPreferences
        public string HomeCurrencyRefFullName { get; set; } // MultiCurrencyPreferences
        public bool? IsMultiLocationInventoryAvailable { get; set; } // MultiLocationInventoryPreferences
        public bool? IsMultiLocationInventoryEnabled { get; set; } // MultiLocationInventoryPreferences
        public bool? IsUsingInventory { get; set; } // PurchasesAndVendorsPreferences
        /// <summary>
        /// Also a plain int, read without a null check, and 0 when from gets a null response.
        /// </summary>
        public int DaysBillsAreDue { get; set; } // PurchasesAndVendorsPreferences
        public bool? IsAutomaticallyUsingDiscounts { get; set; } // PurchasesAndVendorsPreferences
        public string DefaultDiscountAccountRefListID { get; set; } // PurchasesAndVendorsPreferences
        public string DefaultDiscountAccountRefFullName { get; set; } // PurchasesAndVendorsPreferences
        public ENAgingReportBasis? AgingReportBasis { get; set; } // ReportsPreferences
        public ENSummaryReportBasis? SummaryReportBasis { get; set; } // ReportsPreferences
        public string DefaultShipMethodRefListID { get; set; } // SalesAndCustomersPreferences
        public string DefaultShipMethodRefFullName { get; set; } // SalesAndCustomersPreferences
        public string DefaultFOB { get; set; } // SalesAndCustomersPreferences
        public double? DefaultMarkup { get; set; } // SalesAndCustomersPreferences
        public bool? IsTrackingReimbursedExpensesAsIncome { get; set; } // SalesAndCustomersPreferences
        public bool? IsAutoApplyingPayments { get; set; } // SalesAndCustomersPreferences
        public bool? IsUsingPriceLevels { get; set; } // SalesAndCustomersPreferences.PriceLevels
        public bool? IsRoundingSalesPriceUp { get; set; } // SalesAndCustomersPreferences.PriceLevels
        public string DefaultItemSalesTaxRefListID { get; set; } // SalesTaxPreferences
        public string DefaultItemSalesTaxRefFullName { get; set; } // SalesTaxPreferences
        public ENPaySalesTax? PaySalesTax { get; set; } // SalesTaxPreferences
        public string DefaultTaxableSalesTaxCodeRefListID { get; set; } // SalesTaxPreferences
        public string DefaultTaxableSalesTaxCodeRefFullName { get; set; } // SalesTaxPreferences
        public string DefaultNonTaxableSalesTaxCodeRefListID { get; set; } // SalesTaxPreferences
        public string DefaultNonTaxableSalesTaxCodeRefFullName { get; set; } // SalesTaxPreferences
        public bool? IsUsingVendorTaxCode { get; set; } // SalesTaxPreferences
        public bool? IsUsingCustomerTaxCode { get; set; } // SalesTaxPreferences
        public bool? IsUsingAmountsIncludeTax { get; set; } // SalesTaxPreferences
        public ENFirstDayOfWeek? FirstDayOfWeek { get; set; } // TimeTrackingPreferences
        /// <summary>
        /// Of these three, from reads the two booleans without a guard and copies the user name
        /// only when it is present.
        /// </summary>
        public bool? IsAutomaticLoginAllowed { get; set; } // CurrentAppAccessRights
        public string AutomaticLoginUserName { get; set; } // CurrentAppAccessRights
        public bool? IsPersonalDataAccessAllowed { get; set; } // CurrentAppAccessRights
        public bool? EnhancedInventoryReceivingEnabled { get; set; } // ItemsAndInventoryPreferences
        public ENIsTrackingSerialOrLotNumber? IsTrackingSerialOrLotNumber { get; set; } // ItemsAndInventoryPreferences
        /// <summary>
        /// The lower-case names mirror the QBFC properties they are copied from, one to one.
        /// </summary>
        public bool? isTrackingOnSalesTransactionsEnabled { get; set; } // ItemsAndInventoryPreferences
        public bool? isTrackingOnPurchaseTransactionsEnabled { get; set; } // ItemsAndInventoryPreferences
        public bool? isTrackingOnInventoryAdjustmentEnabled { get; set; } // ItemsAndInventoryPreferences
        public bool? isTrackingOnBuildAssemblyEnabled { get; set; } // ItemsAndInventoryPreferences
        public bool? FIFOEnabled { get; set; } // ItemsAndInventoryPreferences
        public DateTime? FIFOEffectiveDate { get; set; } // ItemsAndInventoryPreferences
        public bool? IsRSBEnabled { get; set; } // ItemsAndInventoryPreferences
        public bool? IsBarcodeEnabled { get; set; } // ItemsAndInventoryPreferences

        /// <summary>
        /// A null argument returns an empty object instead of throwing. Otherwise each assignment
        /// is independent of the others, so their order carries no meaning; what matters is which
        /// reads are guarded. If an unguarded read meets a null, the resulting
        /// NullReferenceException leaves the method, and no partly filled object is returned.
        /// </summary>
        public static QuickBooksPreferencesVo from(IPreferencesRet PreferencesRet)
        {
            QuickBooksPreferencesVo preferencesVo = new QuickBooksPreferencesVo();
            // Null input gives an object with every nullable property null and GracePeriod and
            // DaysBillsAreDue at 0, so callers get an object in both cases.
            if (PreferencesRet == null) return preferencesVo;

            // AccountingPreferences and its boolean flags are dereferenced directly, so the code
            // expects them in every response; only AssignClassesTo and ClosingDate are treated as
            // optional.
            preferencesVo.IsUsingAccountNumbers = PreferencesRet.AccountingPreferences.IsUsingAccountNumbers.GetValue();
            preferencesVo.IsRequiringAccounts = PreferencesRet.AccountingPreferences.IsRequiringAccounts.GetValue();
            preferencesVo.IsUsingClassTracking = PreferencesRet.AccountingPreferences.IsUsingClassTracking.GetValue();
            // When this element is absent the property stays null rather than taking the enum's
            // default value.
            if (PreferencesRet.AccountingPreferences.AssignClassesTo != null)
                preferencesVo.AssignClassesTo = PreferencesRet.AccountingPreferences.AssignClassesTo.GetValue();
            preferencesVo.IsUsingAuditTrail = PreferencesRet.AccountingPreferences.IsUsingAuditTrail.GetValue();
            preferencesVo.IsAssigningJournalEntryNumbers = PreferencesRet.AccountingPreferences.IsAssigningJournalEntryNumbers.GetValue();
            // ClosingDate stays null when the element is absent, so callers can tell a missing
            // date from any real one.
            if (PreferencesRet.AccountingPreferences.ClosingDate != null)
                preferencesVo.ClosingDate = PreferencesRet.AccountingPreferences.ClosingDate.GetValue();

            // Finance Charge Preferences
            if (PreferencesRet.FinanceChargePreferences.AnnualInterestRate != null)
                preferencesVo.AnnualInterestRate = PreferencesRet.FinanceChargePreferences.AnnualInterestRate.GetValue();
            // The rate and the minimum charge are optional. FinanceChargePreferences itself is
            // never null-checked, so the section is expected in every response.
            if (PreferencesRet.FinanceChargePreferences.MinFinanceCharge != null)
                preferencesVo.MinFinanceCharge = PreferencesRet.FinanceChargePreferences.MinFinanceCharge.GetValue();
            // Read without a guard into a non-nullable int; a missing element surfaces as an
            // exception here rather than as a default value.
            preferencesVo.GracePeriod = PreferencesRet.FinanceChargePreferences.GracePeriod.GetValue();
            // The reference and each of its two parts are checked separately, so a reference that
            // carries only a FullName still fills FinanceChargeAccountRefFullName and leaves the
            // ListID null.
            if (PreferencesRet.FinanceChargePreferences.FinanceChargeAccountRef != null)
            {
                if (PreferencesRet.FinanceChargePreferences.FinanceChargeAccountRef.ListID != null)
                    preferencesVo.FinanceChargeAccountRefListID = PreferencesRet.FinanceChargePreferences.FinanceChargeAccountRef.ListID.GetValue();
                if (PreferencesRet.FinanceChargePreferences.FinanceChargeAccountRef.FullName != null)
                    preferencesVo.FinanceChargeAccountRefFullName = PreferencesRet.FinanceChargePreferences.FinanceChargeAccountRef.FullName.GetValue();
            }
            // This flag, CalculateChargesFrom and IsMarkedToBePrinted are read without guards,
            // like GracePeriod.
            preferencesVo.IsAssessingForOverdueCharges = PreferencesRet.FinanceChargePreferences.IsAssessingForOverdueCharges.GetValue();
            preferencesVo.CalculateChargesFrom = PreferencesRet.FinanceChargePreferences.CalculateChargesFrom.GetValue();
            preferencesVo.IsMarkedToBePrinted = PreferencesRet.FinanceChargePreferences.IsMarkedToBePrinted.GetValue();

            // Job And Estimates Prefereces
            preferencesVo.IsUsingEstimates = PreferencesRet.JobsAndEstimatesPreferences.IsUsingEstimates.GetValue();
            // All three jobs-and-estimates flags, including IsUsingEstimates just above, are
            // copied without null checks on the section or on the flags.
            preferencesVo.IsUsingProgressInvoicing = PreferencesRet.JobsAndEstimatesPreferences.IsUsingProgressInvoicing.GetValue();
            preferencesVo.IsPrintingItemsWithZeroAmounts = PreferencesRet.JobsAndEstimatesPreferences.IsPrintingItemsWithZeroAmounts.GetValue();

            // Multi Currency Preferences
            if (PreferencesRet.MultiCurrencyPreferences != null)
            {
                // The whole multi-currency section is optional, and each value inside it is
                // guarded as well, so a partial section fills only what it carries.
                if (PreferencesRet.MultiCurrencyPreferences.IsMultiCurrencyOn != null)
                    preferencesVo.IsMultiCurrencyOn = PreferencesRet.MultiCurrencyPreferences.IsMultiCurrencyOn.GetValue();
                if (PreferencesRet.MultiCurrencyPreferences.HomeCurrencyRef != null)
                {
                    // Same split handling as the other references: each half is copied only when
                    // it is present.
                    if (PreferencesRet.MultiCurrencyPreferences.HomeCurrencyRef.ListID != null)
                        preferencesVo.HomeCurrencyRefListID = PreferencesRet.MultiCurrencyPreferences.HomeCurrencyRef.ListID.GetValue();
                    if (PreferencesRet.MultiCurrencyPreferences.HomeCurrencyRef.FullName != null)
                        preferencesVo.HomeCurrencyRefFullName = PreferencesRet.MultiCurrencyPreferences.HomeCurrencyRef.FullName.GetValue();
                }
            }

            // Multi Location Inventory Preferences
            if (PreferencesRet.MultiLocationInventoryPreferences != null)
            {
                // Both multi-location flags are guarded individually inside an optional section,
                // and any that are absent stay null.
                if (PreferencesRet.MultiLocationInventoryPreferences.IsMultiLocationInventoryAvailable != null)
                    preferencesVo.IsMultiLocationInventoryAvailable = PreferencesRet.MultiLocationInventoryPreferences.IsMultiLocationInventoryAvailable.GetValue();
                if (PreferencesRet.MultiLocationInventoryPreferences.IsMultiLocationInventoryEnabled != null)
                    preferencesVo.IsMultiLocationInventoryEnabled = PreferencesRet.MultiLocationInventoryPreferences.IsMultiLocationInventoryEnabled.GetValue();
            }

            // Purchases And Vendors Preferences
            preferencesVo.IsUsingInventory = PreferencesRet.PurchasesAndVendorsPreferences.IsUsingInventory.GetValue();
            // Copied into a plain int, so, like GracePeriod, it has no null state on this object.
            preferencesVo.DaysBillsAreDue = PreferencesRet.PurchasesAndVendorsPreferences.DaysBillsAreDue.GetValue();
            preferencesVo.IsAutomaticallyUsingDiscounts = PreferencesRet.PurchasesAndVendorsPreferences.IsAutomaticallyUsingDiscounts.GetValue();
            // The discount account reference follows the same pattern: the outer reference is
            // checked, then ListID and FullName are checked one by one.
            if (PreferencesRet.PurchasesAndVendorsPreferences.DefaultDiscountAccountRef != null)
            {
                if (PreferencesRet.PurchasesAndVendorsPreferences.DefaultDiscountAccountRef.ListID != null)
                    preferencesVo.DefaultDiscountAccountRefListID = PreferencesRet.PurchasesAndVendorsPreferences.DefaultDiscountAccountRef.ListID.GetValue();
                if (PreferencesRet.PurchasesAndVendorsPreferences.DefaultDiscountAccountRef.FullName != null)
                    preferencesVo.DefaultDiscountAccountRefFullName = PreferencesRet.PurchasesAndVendorsPreferences.DefaultDiscountAccountRef.FullName.GetValue();
            }

            // Reports Preferences
            preferencesVo.AgingReportBasis = PreferencesRet.ReportsPreferences.AgingReportBasis.GetValue();
            // Both report-basis enums, AgingReportBasis included, are read directly;
            // ReportsPreferences is never null-checked.
            preferencesVo.SummaryReportBasis = PreferencesRet.ReportsPreferences.SummaryReportBasis.GetValue();

            // Sales And Customers Preferences
            if (PreferencesRet.SalesAndCustomersPreferences.DefaultShipMethodRef != null)
            {
                if (PreferencesRet.SalesAndCustomersPreferences.DefaultShipMethodRef.ListID != null)
                    preferencesVo.DefaultShipMethodRefListID = PreferencesRet.SalesAndCustomersPreferences.DefaultShipMethodRef.ListID.GetValue();
                if (PreferencesRet.SalesAndCustomersPreferences.DefaultShipMethodRef.FullName != null)
                    preferencesVo.DefaultShipMethodRefFullName = PreferencesRet.SalesAndCustomersPreferences.DefaultShipMethodRef.FullName.GetValue();
            }
            // DefaultFOB and DefaultMarkup are optional. A missing markup stays null rather than
            // 0, so an absent markup can be told apart from a zero one.
            if (PreferencesRet.SalesAndCustomersPreferences.DefaultFOB != null)
                preferencesVo.DefaultFOB = PreferencesRet.SalesAndCustomersPreferences.DefaultFOB.GetValue();
            if (PreferencesRet.SalesAndCustomersPreferences.DefaultMarkup != null)
                preferencesVo.DefaultMarkup = PreferencesRet.SalesAndCustomersPreferences.DefaultMarkup.GetValue();
            // SalesAndCustomersPreferences itself is dereferenced without a check throughout, so
            // the section is expected in every response.
            preferencesVo.IsTrackingReimbursedExpensesAsIncome = PreferencesRet.SalesAndCustomersPreferences.IsTrackingReimbursedExpensesAsIncome.GetValue();
            preferencesVo.IsAutoApplyingPayments = PreferencesRet.SalesAndCustomersPreferences.IsAutoApplyingPayments.GetValue();
            // Price Levels
            if (PreferencesRet.SalesAndCustomersPreferences.PriceLevels != null)
            {
                // Inside the optional PriceLevels block, IsUsingPriceLevels is read directly while
                // IsRoundingSalesPriceUp is guarded, so a PriceLevels element is expected to carry
                // IsUsingPriceLevels whenever it exists.
                preferencesVo.IsUsingPriceLevels = PreferencesRet.SalesAndCustomersPreferences.PriceLevels.IsUsingPriceLevels.GetValue();
                if (PreferencesRet.SalesAndCustomersPreferences.PriceLevels.IsRoundingSalesPriceUp != null)
                    preferencesVo.IsRoundingSalesPriceUp = PreferencesRet.SalesAndCustomersPreferences.PriceLevels.IsRoundingSalesPriceUp.GetValue();
            }

            // Sales Tax Preferences
            if (PreferencesRet.SalesTaxPreferences != null)
            {
                // Inside the optional sales-tax section, the three reference objects are
                // dereferenced without checks and only their ListID and FullName parts are
                // guarded, so all three references are expected whenever the section exists.
                if (PreferencesRet.SalesTaxPreferences.DefaultItemSalesTaxRef.ListID != null)
                    preferencesVo.DefaultItemSalesTaxRefListID = PreferencesRet.SalesTaxPreferences.DefaultItemSalesTaxRef.ListID.GetValue();
                if (PreferencesRet.SalesTaxPreferences.DefaultItemSalesTaxRef.FullName != null)
                    preferencesVo.DefaultItemSalesTaxRefFullName = PreferencesRet.SalesTaxPreferences.DefaultItemSalesTaxRef.FullName.GetValue();

                // Read without a guard, so PaySalesTax is also expected whenever the section
                // exists.
                preferencesVo.PaySalesTax = PreferencesRet.SalesTaxPreferences.PaySalesTax.GetValue();

                if (PreferencesRet.SalesTaxPreferences.DefaultTaxableSalesTaxCodeRef.ListID != null)
                    preferencesVo.DefaultTaxableSalesTaxCodeRefListID = PreferencesRet.SalesTaxPreferences.DefaultTaxableSalesTaxCodeRef.ListID.GetValue();
                if (PreferencesRet.SalesTaxPreferences.DefaultTaxableSalesTaxCodeRef.FullName != null)
                    preferencesVo.DefaultTaxableSalesTaxCodeRefFullName = PreferencesRet.SalesTaxPreferences.DefaultTaxableSalesTaxCodeRef.FullName.GetValue();

                if (PreferencesRet.SalesTaxPreferences.DefaultNonTaxableSalesTaxCodeRef.ListID != null)
                    preferencesVo.DefaultNonTaxableSalesTaxCodeRefListID = PreferencesRet.SalesTaxPreferences.DefaultNonTaxableSalesTaxCodeRef.ListID.GetValue();
                if (PreferencesRet.SalesTaxPreferences.DefaultNonTaxableSalesTaxCodeRef.FullName != null)
                    preferencesVo.DefaultNonTaxableSalesTaxCodeRefFullName = PreferencesRet.SalesTaxPreferences.DefaultNonTaxableSalesTaxCodeRef.FullName.GetValue();

                // The three tax-code flags are each optional and stay null when absent.
                if (PreferencesRet.SalesTaxPreferences.IsUsingVendorTaxCode != null)
                    preferencesVo.IsUsingVendorTaxCode = PreferencesRet.SalesTaxPreferences.IsUsingVendorTaxCode.GetValue();
                if (PreferencesRet.SalesTaxPreferences.IsUsingCustomerTaxCode != null)
                    preferencesVo.IsUsingCustomerTaxCode = PreferencesRet.SalesTaxPreferences.IsUsingCustomerTaxCode.GetValue();
                if (PreferencesRet.SalesTaxPreferences.IsUsingAmountsIncludeTax != null)
                    preferencesVo.IsUsingAmountsIncludeTax = PreferencesRet.SalesTaxPreferences.IsUsingAmountsIncludeTax.GetValue();
            }

            // Time Tracking Preferences
            if (PreferencesRet.TimeTrackingPreferences != null)
                preferencesVo.FirstDayOfWeek = PreferencesRet.TimeTrackingPreferences.FirstDayOfWeek.GetValue();

            // Current App Access Rights
            preferencesVo.IsAutomaticLoginAllowed = PreferencesRet.CurrentAppAccessRights.IsAutomaticLoginAllowed.GetValue();
            // The user name is copied only when present. The flags around it are read directly, so
            // CurrentAppAccessRights and both flags are expected in every response.
            if (PreferencesRet.CurrentAppAccessRights.AutomaticLoginUserName != null)
                preferencesVo.AutomaticLoginUserName = PreferencesRet.CurrentAppAccessRights.AutomaticLoginUserName.GetValue();
            preferencesVo.IsPersonalDataAccessAllowed = PreferencesRet.CurrentAppAccessRights.IsPersonalDataAccessAllowed.GetValue();

            // Items And Inventory Preferences
            if (PreferencesRet.ItemsAndInventoryPreferences != null)
            {
                // Every value in this optional section is guarded individually, so missing
                // elements simply leave their properties null.
                if (PreferencesRet.ItemsAndInventoryPreferences.EnhancedInventoryReceivingEnabled != null)
                    preferencesVo.EnhancedInventoryReceivingEnabled = PreferencesRet.ItemsAndInventoryPreferences.EnhancedInventoryReceivingEnabled.GetValue();
                if (PreferencesRet.ItemsAndInventoryPreferences.IsTrackingSerialOrLotNumber != null)
                    preferencesVo.IsTrackingSerialOrLotNumber = PreferencesRet.ItemsAndInventoryPreferences.IsTrackingSerialOrLotNumber.GetValue();
                if (PreferencesRet.ItemsAndInventoryPreferences.isTrackingOnSalesTransactionsEnabled != null)
                    preferencesVo.isTrackingOnSalesTransactionsEnabled = PreferencesRet.ItemsAndInventoryPreferences.isTrackingOnSalesTransactionsEnabled.GetValue();
                if (PreferencesRet.ItemsAndInventoryPreferences.isTrackingOnPurchaseTransactionsEnabled != null)
                    preferencesVo.isTrackingOnPurchaseTransactionsEnabled = PreferencesRet.ItemsAndInventoryPreferences.isTrackingOnPurchaseTransactionsEnabled.GetValue();
                if (PreferencesRet.ItemsAndInventoryPreferences.isTrackingOnInventoryAdjustmentEnabled != null)
                    preferencesVo.isTrackingOnInventoryAdjustmentEnabled = PreferencesRet.ItemsAndInventoryPreferences.isTrackingOnInventoryAdjustmentEnabled.GetValue();
                if (PreferencesRet.ItemsAndInventoryPreferences.isTrackingOnBuildAssemblyEnabled != null)
                    preferencesVo.isTrackingOnBuildAssemblyEnabled = PreferencesRet.ItemsAndInventoryPreferences.isTrackingOnBuildAssemblyEnabled.GetValue();
                if (PreferencesRet.ItemsAndInventoryPreferences.FIFOEnabled != null)
                    preferencesVo.FIFOEnabled = PreferencesRet.ItemsAndInventoryPreferences.FIFOEnabled.GetValue();
                // The date is copied independently of FIFOEnabled, so one can be set while the
                // other stays null.
                if (PreferencesRet.ItemsAndInventoryPreferences.FIFOEffectiveDate != null)
                    preferencesVo.FIFOEffectiveDate = PreferencesRet.ItemsAndInventoryPreferences.FIFOEffectiveDate.GetValue();
                if (PreferencesRet.ItemsAndInventoryPreferences.IsRSBEnabled != null)
                    preferencesVo.IsRSBEnabled = PreferencesRet.ItemsAndInventoryPreferences.IsRSBEnabled.GetValue();
                if (PreferencesRet.ItemsAndInventoryPreferences.IsBarcodeEnabled != null)
                    preferencesVo.IsBarcodeEnabled = PreferencesRet.ItemsAndInventoryPreferences.IsBarcodeEnabled.GetValue();
            }
            // The same kind of object is returned whether every section was present or only some,
            // so callers check individual properties for null rather than the object.
            return preferencesVo;
        }
    }
}
