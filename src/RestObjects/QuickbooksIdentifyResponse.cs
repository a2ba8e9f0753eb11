#nullable disable
using Newtonsoft.Json;

namespace DalbeVik.RestObjects;

/**
 * Answer of identifyMe: the merchant the token belongs to.
 */

internal class QuickbooksIdentifyResponse : QuickbooksBaseResponse
{
    [JsonProperty("merchant_id")] public string MerchantId { get; set; }
}
