/*
 * A JSON model of an order's customer profile: the email, the QuickBooks code and class, and two
 * flags read from snake_case keys.
 */
#nullable disable
using Newtonsoft.Json;

namespace DalbeVik.QbmsBriroRenClasses;

/**
 * The customer profile an order was placed under.
 */

public class RestCustomerProfile
{
    [JsonProperty("email")] public string Email { get; set; }
    [JsonProperty("qb_code")] public string QbCode { get; set; }
    [JsonProperty("qb_class")] public string QbClass { get; set; }
    [JsonProperty("tax_exempt")] public bool TaxExempt { get; set; }
    [JsonProperty("track_separately")] public bool TrackSeparately { get; set; }
}
