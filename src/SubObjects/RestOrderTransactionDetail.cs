#nullable disable
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DalbeVik.SubObjects;

/**
 * One payment gateway transaction of an order, with the gateway's extended details as name/value
 * pairs.
 */

public class RestOrderTransactionDetail
{
    [JsonProperty("transaction_gateway")] public string TransactionGateway { get; set; }
    [JsonProperty("transaction_successful")] public bool TransactionSuccessful { get; set; }
    [JsonProperty("extended_details")] public List<RestOrderTransactionDetailExtended> ExtendedDetails { get; set; } = new List<RestOrderTransactionDetailExtended>();
}

public class RestOrderTransactionDetailExtended
{
    [JsonProperty("extended_detail_name")] public string ExtendedDetailName { get; set; }
    [JsonProperty("extended_detail_value")] public string ExtendedDetailValue { get; set; }
}
