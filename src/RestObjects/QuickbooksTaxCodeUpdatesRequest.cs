/*
 * The update list starts empty rather than null, so callers can add to it directly, and it
 * serializes as an empty array.
 */
#nullable disable
using System.Collections.Generic;
using System.Security.Policy;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalbeVik.RestObjects;

/**
 * Request to update tax codes in BriroRen
 */

public class QuickbooksTaxCodeUpdatesRequest : QuickbooksBaseRequest
{
    [JsonProperty("tax_code_updates")] 
    public List<RestTaxCodeUpdate> TaxCodeUpdates { get; set; } = new List<RestTaxCodeUpdate>();
};
