#nullable disable
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

using DalbeVik.QbmsBriroRenClasses;
using DalbeVik.SubObjects;

namespace DalbeVik.RestObjects;

/**
 * An order as BriroRen sends it for export, plus the local validation state (Validated,
 * MappingIssues, CustomerListId) that is kept with it in the local store.
 */

public class RestOrder
{
    /// <summary>
    /// Sent by BriroRen as the order number; it becomes the QuickBooks invoice or receipt number,
    /// and every log line and mapping issue refers to it.
    /// </summary>
    [JsonProperty("order_id")] public string OrderId { get; set; }
    [JsonProperty("order_date")] public DateTime OrderDate { get; set; }
    [JsonProperty("payment_method")] public string PaymentMethod { get; set; }
    [JsonProperty("payment_method_accounting_code")] public string PaymentMethodAccountingCode { get; set; }
    [JsonProperty("payment_method_deposit_to_account")] public string PaymentMethodDepositToAccount { get; set; }
    [JsonProperty("purchase_order_number")] public string PurchaseOrderNumber { get; set; }
    [JsonProperty("terms")] public string Terms { get; set; }
    [JsonProperty("qb_class")] public string QbClass { get; set; }
    [JsonProperty("sales_rep_code")] public string SalesRepCode { get; set; }
    [JsonProperty("screen_branding_theme_code")] public string ScreenBrandingThemeCode { get; set; }
    [JsonProperty("storefront")] public string StoreFront { get; set; }
    [JsonProperty("special_instructions")] public string SpecialInstructions { get; set; }
    [JsonProperty("merchant_notes")] public string MerchantNotes { get; set; }

    [JsonProperty("bill_to_company")] public string BillToCompany { get; set; }
    [JsonProperty("bill_to_first_name")] public string BillToFirstName { get; set; }
    [JsonProperty("bill_to_last_name")] public string BillToLastName { get; set; }
    [JsonProperty("bill_to_address1")] public string BillToAddress1 { get; set; }
    [JsonProperty("bill_to_address2")] public string BillToAddress2 { get; set; }
    [JsonProperty("bill_to_city")] public string BillToCity { get; set; }
    [JsonProperty("bill_to_state")] public string BillToState { get; set; }
    [JsonProperty("bill_to_zip")] public string BillToZip { get; set; }
    [JsonProperty("bill_to_country")] public string BillToCountry { get; set; }
    [JsonProperty("bill_to_phone")] public string BillToPhone { get; set; }
    [JsonProperty("email")] public string Email { get; set; }

    [JsonProperty("ship_to_company")] public string ShipToCompany { get; set; }
    [JsonProperty("ship_to_first_name")] public string ShipToFirstName { get; set; }
    [JsonProperty("ship_to_last_name")] public string ShipToLastName { get; set; }
    [JsonProperty("ship_to_address1")] public string ShipToAddress1 { get; set; }
    [JsonProperty("ship_to_address2")] public string ShipToAddress2 { get; set; }
    [JsonProperty("ship_to_city")] public string ShipToCity { get; set; }
    [JsonProperty("ship_to_state")] public string ShipToState { get; set; }
    [JsonProperty("ship_to_zip")] public string ShipToZip { get; set; }
    [JsonProperty("ship_to_country")] public string ShipToCountry { get; set; }
    [JsonProperty("ship_to_phone")] public string ShipToPhone { get; set; }

    /// <summary>
    /// A JSON null replaces this empty list with null, which is why HasItems checks for null.
    /// </summary>
    [JsonProperty("items")] public List<RestOrderItem> Items { get; set; } = new List<RestOrderItem>();
    [JsonProperty("coupons")] public List<RestOrderCoupon> Coupons { get; set; } = new List<RestOrderCoupon>();
    [JsonProperty("customer_profile")] public RestCustomerProfile CustomerProfile { get; set; }
    [JsonProperty("transaction_details")] public List<RestOrderTransactionDetail> TransactionDetails { get; set; } = new List<RestOrderTransactionDetail>();

    [JsonProperty("shipping_method")] public string ShippingMethod { get; set; }
    [JsonProperty("shipping_method_accounting_code")] public string ShippingMethodAccountingCode { get; set; }
    [JsonProperty("shipping_handling_total")] public decimal ShippingHandlingTotal { get; set; }
    [JsonProperty("shipping_handling_total_discount")] public decimal ShippingHandlingTotalDiscount { get; set; }

    [JsonProperty("gift_charge")] public decimal GiftCharge { get; set; }
    [JsonProperty("gift_charge_accounting_code")] public string GiftChargeAccountingCode { get; set; }
    [JsonProperty("gift_wrap_title")] public string GiftWrapTitle { get; set; }
    [JsonProperty("gift_wrap_cost")] public decimal GiftWrapCost { get; set; }
    [JsonProperty("gift_wrap_accounting_code")] public string GiftWrapAccountingCode { get; set; }
    [JsonProperty("buysafe_bond_cost")] public decimal BuysafeBondCost { get; set; }
    [JsonProperty("gift_certificate_code")] public string GiftCertificateCode { get; set; }
    [JsonProperty("gift_certificate_amount")] public decimal GiftCertificateAmount { get; set; }
    [JsonProperty("surcharge")] public decimal Surcharge { get; set; }
    [JsonProperty("surcharge_accounting_code")] public string SurchargeAccountingCode { get; set; }

    [JsonProperty("card_type")] public string CardType { get; set; }
    [JsonProperty("card_number")] public string CardNumber { get; set; }
    /// <summary>
    /// Card fields are read only for sales receipts, and only when the settings import card
    /// details.
    /// </summary>
    [JsonProperty("card_exp_month")] public int CardExpMonth { get; set; }
    [JsonProperty("card_exp_year")] public int CardExpYear { get; set; }

    /// <summary>
    /// Line amounts are rebuilt from items and charges at import; Subtotal, Tax and Total are not
    /// sent to QuickBooks.
    /// </summary>
    [JsonProperty("subtotal")] public decimal Subtotal { get; set; }
    [JsonProperty("tax")] public decimal Tax { get; set; }
    [JsonProperty("total")] public decimal Total { get; set; }
    [JsonProperty("tax_county")] public string TaxCounty { get; set; }
    /// <summary>
    /// Rates are percentages (logged with "%"). A rate of zero or below means the jurisdiction
    /// charged nothing and its code is ignored.
    /// </summary>
    [JsonProperty("tax_rate_country")] public decimal TaxRateCountry { get; set; }
    [JsonProperty("tax_rate_state")] public decimal TaxRateState { get; set; }
    [JsonProperty("tax_rate_county")] public decimal TaxRateCounty { get; set; }
    [JsonProperty("tax_rate_city")] public decimal TaxRateCity { get; set; }
    [JsonProperty("tax_rate_postal_code")] public decimal TaxRatePostalCode { get; set; }
    [JsonProperty("tax_country_accounting_code")] public string TaxCountryAccountingCode { get; set; }
    [JsonProperty("tax_state_accounting_code")] public string TaxStateAccountingCode { get; set; }
    [JsonProperty("tax_county_accounting_code")] public string TaxCountyAccountingCode { get; set; }
    [JsonProperty("tax_city_accounting_code")] public string TaxCityAccountingCode { get; set; }
    [JsonProperty("tax_postal_code_accounting_code")] public string TaxPostalCodeAccountingCode { get; set; }

    /// <summary>
    /// Local state: set by validation and customer mapping, never sent by the server.
    /// </summary>
    [JsonProperty("customer_list_id")] public string CustomerListId { get; set; }
    /// <summary>
    /// Set false again whenever a mapping issue is added at import, so a refused order has to pass
    /// validation again.
    /// </summary>
    [JsonProperty("validated")] public bool Validated { get; set; }
    /// <summary>
    /// Issues are appended without a null check, so this list must never be null.
    /// </summary>
    [JsonProperty("mapping_issues")] public List<MappingIssue> MappingIssues { get; set; } = new List<MappingIssue>();

    /// <summary>
    /// Built again from TransactionDetails on every read, and kept out of the stored JSON.
    /// </summary>
    [JsonIgnore]
    public QbmsDetails QbmsDetails => new QbmsDetails(TransactionDetails);

    public bool HasItems()
    {
        return Items != null && Items.Count > 0;
    }

    /// <summary>
    /// True when more than one jurisdiction charged a positive rate.
    /// </summary>
    public bool HasMultipleTaxRates()
    {
        // Only positive rates count. For example, state 6 and city 1.5 give true, but state 6
        // alone gives false, as does state 6 with every other rate at 0.
        return new[] { TaxRateCountry, TaxRateState, TaxRateCounty, TaxRateCity, TaxRatePostalCode }.Count(rate => rate > 0m) > 1;
    }

    public bool IsPurchaseOrder()
    {
        // The payment method checks ignore case. Purchase Order and COD orders are imported as
        // invoices.
        return BriroRenExtensions.EqualsIgnoreCase(PaymentMethod, "Purchase Order");
    }

    public bool IsCod()
    {
        return BriroRenExtensions.EqualsIgnoreCase(PaymentMethod, "COD");
    }

    public bool IsGiftCertificate()
    {
        return BriroRenExtensions.EqualsIgnoreCase(PaymentMethod, "Gift Certificate");
    }

    public override string ToString()
    {
        return $"OrderId: {OrderId}, PaymentMethod: {PaymentMethod}, Items: {Items?.Count}, Tax: {Tax}, Total: {Total}, Validated: {Validated}";
    }
}

/// <summary>
/// An order line. ItemId is looked up by QuickBooks full name first, then by short name.
/// </summary>
public class RestOrderItem
{
    [JsonProperty("item_id")] public string ItemId { get; set; }
    [JsonProperty("item_reference_oid")] public long ItemReferenceOid { get; set; }
    [JsonProperty("description")] public string Description { get; set; }
    /// <summary>
    /// The line amount is Quantity times UnitCost. For a group item, that product is shared out
    /// over its member items.
    /// </summary>
    [JsonProperty("quantity")] public decimal Quantity { get; set; }
    [JsonProperty("unit_cost")] public decimal UnitCost { get; set; }
    [JsonProperty("taxable")] public bool Taxable { get; set; }
    /// <summary>
    /// The import skips kit components only when the settings ignore them. Kit itself is not
    /// checked there.
    /// </summary>
    [JsonProperty("kit")] public bool Kit { get; set; }
    [JsonProperty("kit_component")] public bool KitComponent { get; set; }
    [JsonProperty("qb_class")] public string QbClass { get; set; }
    [JsonProperty("distribution_center_code")] public string DistributionCenterCode { get; set; }
    [JsonProperty("inventory_site_code")] public string InventorySiteCode { get; set; }
}

public class RestOrderCoupon
{
    [JsonProperty("coupon_code")] public string CouponCode { get; set; }
    [JsonProperty("coupon_accounting_code")] public string CouponAccountingCode { get; set; }
    /// <summary>
    /// Positive as sent; it is imported as a negative line amount.
    /// </summary>
    [JsonProperty("discount_amount")] public decimal DiscountAmount { get; set; }
}
