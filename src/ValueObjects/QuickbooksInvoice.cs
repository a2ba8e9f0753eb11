/*
 * Carries what is needed to build one invoice: customer, bill and ship addresses, payment and card
 * data, line items and line groups. It also holds extra charges, such as shipping, discount, gift
 * charge and gift wrap, each of which pairs an item ListId with a description and a cost. Other
 * code fills the object and reads it back. Its only behaviour is LogEntireObject, which writes a
 * chosen subset of fields and every line to the debug log. Line items carry their own amount and
 * tax code, while line groups carry only an item reference, a description and a quantity.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;

namespace DalbeVik.ValueObjects
{
    /// <summary>
    /// Mostly a settable bag of strings and decimals; any decimal cost that is never set reads as 0
    /// rather than null.
    /// </summary>
    public class QuickbooksInvoice : ICreditCardInformation
    {
        /// <summary>
        /// Both lists start empty rather than null, so callers can add to them directly and
        /// LogEntireObject can loop over them without checks.
        /// </summary>
        public List<QuickbooksInvoiceLineItem> LineItems { get; set; } = new List<QuickbooksInvoiceLineItem>();
        public List<QuickbooksInvoiceLineGroup> LineGroups { get; set; } = new List<QuickbooksInvoiceLineGroup>();

        public string AuthorizationCode { get; set; }
        public string AvsStreet { get; set; }
        public string AvsZip { get; set; }
        public string BillAddressAddr1 { get; set; }
        public string BillAddressAddr2 { get; set; }
        public string BillAddressAddr3 { get; set; }
        public string BillAddressAddr4 { get; set; }
        public string BillAddressAddr5 { get; set; }
        public string BillAddressCity { get; set; }
        public string BillAddressCountry { get; set; }
        public string BillAddressPostalCode { get; set; }
        public string BillAddressState { get; set; }
        public decimal BuysafeBondCost { get; set; }
        public string BuysafeBondListId { get; set; }
        public string CardSecurityCodeMatch { get; set; }
        public string CheckNumber { get; set; }
        public string ClassListId { get; set; }
        public string ClientTransId { get; set; }
        public string CreditCardTransId { get; set; }
        public string CustomerListId { get; set; }
        public string DepositToAccountRefListId { get; set; }
        public decimal DiscountCost { get; set; }
        public string DiscountDescription { get; set; }
        public string DiscountItemListId { get; set; }
        public decimal GiftCertificateAmount { get; set; }
        public string GiftCertificateListId { get; set; }
        public string GiftCertificateSalesTaxCodeRefListId { get; set; }
        public decimal GiftChargeCost { get; set; }
        public string GiftChargeDescription { get; set; }
        public string GiftChargeItemListId { get; set; }
        public decimal GiftWrapCost { get; set; }
        public string GiftWrapDescription { get; set; }
        public string GiftWrapItemListId { get; set; }
        public string InvoiceNumber { get; set; }
        public bool IsToBePrinted { get; set; }
        public string ItemSalesTaxRefListId { get; set; }
        public string Memo { get; set; }
        public string Other { get; set; }
        public string MerchantAccountNumber { get; set; }
        /// <summary>
        /// Defaults to the local clock time when the object is created, not when it is sent, so
        /// callers that have a real order date must set it.
        /// </summary>
        public DateTime OrderDate { get; set; } = DateTime.Now;
        public string PaymentGroupingCode { get; set; }
        public string PaymentMethodRefListId { get; set; }
        public string PaymentStatus { get; set; }
        public string PurchaseOrderNumber { get; set; }
        public string ReconBatchId { get; set; }
        public string ResultCode { get; set; }
        public string ResultMessage { get; set; }
        public string SalesRepListId { get; set; }
        public string ShipAddressAddr1 { get; set; }
        public string ShipAddressAddr2 { get; set; }
        public string ShipAddressAddr3 { get; set; }
        public string ShipAddressAddr4 { get; set; }
        public string ShipAddressAddr5 { get; set; }
        public string ShipAddressCity { get; set; }
        public string ShipAddressCountry { get; set; }
        public string ShipAddressPostalCode { get; set; }
        public string ShipAddressState { get; set; }
        public decimal ShippingMethodCost { get; set; }
        public string ShippingMethodDescription { get; set; }
        public string ShippingNote { get; set; }
        public string BillingNote { get; set; }
        public string ShippingMethodItemListId { get; set; }
        public string SubtotalListId { get; set; }
        public decimal Surcharge { get; set; }
        public string SurchargeListId { get; set; }
        public decimal Tax { get; set; }
        public decimal TaxRate { get; set; }
        public string TermsListId { get; set; }
        public string TxnAuthorizationStamp { get; set; }
        public string TxnAuthorizationTime { get; set; }

        public string CreditCardAddress { get; set; }
        /// <summary>
        /// LogEntireObject leaves out this field and the other card fields in this group.
        /// </summary>
        public string CreditCardNumber { get; set; }
        public string CreditCardPostalCode { get; set; }
        public int ExpirationMonth { get; set; }
        public int ExpirationYear { get; set; }
        public string NameOnCard { get; set; }

        /// <summary>
        /// Both overrides default to null, which means no override has been set.
        /// </summary>
        public string GiftChargeTaxListIdOverride { get; set; } = null;
        public string ShippingTaxListIdOverride { get; set; } = null;

        /// <summary>
        /// Writes the header references, then each line item, then each line group, then the extra
        /// charges and the closing fields, all at debug level. Properties not listed here, such as
        /// addresses and card data, are not written. Empty line lists simply produce no line
        /// output.
        /// </summary>
        public void LogEntireObject()
        {
            Log.Debug("QB INVOICE OBJECT DETAILS");
            Log.Debug("customerListId: " + CustomerListId);
            Log.Debug("itemSalesTaxRefListId: " + ItemSalesTaxRefListId);
            Log.Debug("paymentMethodRefListId: " + PaymentMethodRefListId);
            Log.Debug("depositToAccountRefListId: " + DepositToAccountRefListId);
            Log.Debug("checkNumber: " + CheckNumber);
            Log.Debug("purchaseOrderNumber: " + PurchaseOrderNumber);
            Log.Debug("TermsListId: " + TermsListId);

            foreach (var item in LineItems)
            {
                // Only line items print the "Item follows" marker, so in the log a group is
                // recognised by its "Line Group" header alone.
                Log.Debug("Item follows");
                Log.Debug("\tLine Item");
                Log.Debug("\titemRefListId: " + item.ItemRefListId);
                Log.Debug("\tsalesTaxCodeRefListId: " + item.SalesTaxCodeRefListID);
                Log.Debug("\tdescription: " + item.Description);
                Log.Debug("\tquantity: " + item.Quantity);
                // Amount is cast to double before it is concatenated, so it prints with double
                // formatting: 12.50m prints as 12.5 rather than 12.50.
                Log.Debug("\tamount: " + (double)item.Amount);
            }
            foreach (var item in LineGroups)
            {
                Log.Debug("\tLine Group");
                Log.Debug("\titemRefListId: " + item.ItemRefListId);
                Log.Debug("\tdescription: " + item.Description);
                Log.Debug("\tquantity: " + item.Quantity);
            }

            Log.Debug("shippingMethodItemListId: " + ShippingMethodItemListId);
            Log.Debug("shippingMethodDescription: " + ShippingMethodDescription);
            Log.Debug("shippingMethodCost: " + ShippingMethodCost);
            Log.Debug("discountItemListId: " + DiscountItemListId);
            Log.Debug("discountDescription: " + DiscountDescription);
            Log.Debug("discountCost: " + DiscountCost);
            Log.Debug("giftChargeItemListId: " + GiftChargeItemListId);
            Log.Debug("giftChargeDescription: " + GiftChargeDescription);
            Log.Debug("giftChargeCost: " + GiftChargeCost);
            Log.Debug("giftWrapItemListId: " + GiftWrapItemListId);
            Log.Debug("giftWrapDescription: " + GiftWrapDescription);
            Log.Debug("giftWrapCost: " + GiftWrapCost);
            Log.Debug("subtotalListId: " + SubtotalListId);
            Log.Debug("invoiceNumber: " + InvoiceNumber);
            Log.Debug("memo: " + Memo);
            // Printed with the current culture's default DateTime format.
            Log.Debug("orderDate: " + OrderDate);

        }

        /// <summary>
        /// The logger is named after the type that declares the static initializer, found through
        /// reflection, which resolves to QuickbooksInvoice.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }

    /// <summary>
    /// One group line of an invoice: the group item's ListID, its description and quantity.
    /// </summary>
    public class QuickbooksInvoiceLineGroup
    {
        public string Description { get; set; }
        public string ItemRefListId { get; set; }
        public decimal Quantity { get; set; }
    }

    /// <summary>
    /// One priced invoice line. Unlike a group line, it has its own amount and its own class, sales
    /// tax code and inventory site references.
    /// </summary>
    public class QuickbooksInvoiceLineItem
    {
        public decimal Amount { get; set; }
        public string ClassListId { get; set; }
        public string Description { get; set; }
        public string ItemRefListId { get; set; }
        public decimal Quantity { get; set; }
        public string SalesTaxCodeRefListID { get; set; }
        public string InventorySiteRefListID { get; set; }
    }
}
