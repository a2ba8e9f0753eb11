/*
 * A JSON model of one problem that blocks an order's import. It holds the failed mapping, a
 * message, the QuickBooks code and BriroRen oid involved, and a suggested resolution, and ToString
 * puts all of them on one line.
 */
#nullable disable
using Newtonsoft.Json;

namespace DalbeVik.RestObjects;

/**
 * One reason an order cannot be imported yet, with the fix the interface suggests.
 */

public class MappingIssue
{
    /// <summary>
    /// Newtonsoft reads suggested_resolution into this enum by member name or by number. The
    /// numbers follow declaration order, with None as 0, so inserting a member shifts the values
    /// after it.
    /// </summary>
    public enum Resolution
    {
        None,
        NotifyBriroRenSupport,
        AddQuickBooksCode,
        CreateOutOfStateTax,
        CreateQuickBooksItem,
        CreateQuickBooksInventorySite,
        CreateQuickBooksTaxAccountingCode,
        CreateQuickBooksTaxGroup,
        CreateBriroRenTaxCode,
        ReviewAvaTaxSetup,
        CreateBriroRenCouponAccountingCode,
        CreateQuickBooksCoupon,
        CreateBriroRenShippingMethodAccountingCode,
        CreateQuickBooksShippingMethod,
        CreateQuickBooksSalesRep,
        CreateQuickBooksTerms,
        CreateQuickBooksCodTerm,
        CreateBriroRenGiftCharge,
        CreateQuickBooksGiftCharge,
        CreateBriroRenGiftWrap,
        CreateQuickBooksGiftWrap,
        CreateQuickBooksBuySafe,
        CreateQuickBooksGiftCertificate,
        CreateBriroRenSurcharge,
        CreateQuickBooksSurcharge,
        CreateQuickBooksPayment,
        CreateQuickBooksDepositAccount,
        CreateQuickBooksCustomerProfileCode,
        ReviewCustomerNoMatch,
        ReviewCustomerFuzzyMatch
    }

    [JsonProperty("mapping")] public string Mapping { get; set; }
    [JsonProperty("message")] public string Message { get; set; }
    [JsonProperty("quickbooks_code")] public string QuickbooksCode { get; set; }
    [JsonProperty("briroren_oid")] public string BriroRenOid { get; set; }
    /// <summary>
    /// When suggested_resolution is absent from the JSON, the value stays None, the enum's zero.
    /// </summary>
    [JsonProperty("suggested_resolution")] public Resolution SuggestedResolution { get; set; }

    public override string ToString()
    {
        // Null fields show as empty text after their labels.
        return $"Mapping: {Mapping}, QuickbooksCode: {QuickbooksCode}, BriroRenOid: {BriroRenOid}, SuggestedResolution: {SuggestedResolution}, Message: {Message}";
    }
}
