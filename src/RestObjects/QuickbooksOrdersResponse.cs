/*
 * Extends the base envelope with the orders list, read from the "orders" key of the response body.
 */
#nullable disable
using System.Collections.Generic;
using System.Security.Policy;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using DalbeVik.RestObjects;
using DalbeVik.DalbeVikQB;
using DalbeVik.QbmsBriroRenClasses;

namespace DalbeVik.RestObjects;

/**
 * Orders response
 */

public class QuickbooksOrdersResponse : QuickbooksBaseResponse
{
    [JsonProperty("orders")] 
    public List<RestOrder> Orders { get; set; }
}
