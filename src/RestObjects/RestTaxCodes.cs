#nullable disable
using Newtonsoft.Json;

namespace DalbeVik.RestObjects;

/**
 * A tax jurisdiction of the merchant with its QuickBooks code.
 */

public class RestTaxCodes
{
    [JsonProperty("record_oid")] public string RecordOid { get; set; }
    [JsonProperty("jurisdiction")] public string Jurisdiction { get; set; }
    [JsonProperty("tax_rate")] public decimal TaxRate { get; set; }
    [JsonProperty("accounting_code")] public string AccountingCode { get; set; }
}

/**
 * A new QuickBooks code for one tax jurisdiction.
 */

public class RestTaxCodeUpdate
{
    [JsonProperty("record_oid")] public string RecordOid { get; set; }
    [JsonProperty("accounting_code")] public string AccountingCode { get; set; }
}
