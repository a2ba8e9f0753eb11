/*
 * Holds one entry of the needs_configuration list, bound by Json.NET: two properties use explicit
 * snake_case keys and the others match by property name.
 */
#nullable disable
using System.Security.Policy;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using DalbeVik.RestObjects;
using DalbeVik.DalbeVikQB;

namespace DalbeVik.RestObjects;

internal class QuickbooksAccountingCode
{
    public string Category { get; set; }
    public string Item { get; set; }
    
    [JsonProperty("record_oid")]
    public string RecordOid { get; set; }
    
    [JsonProperty("accounting_code")]
    public string AccountingCode { get; set; }
    public string Url { get; set; }

    /// <summary>
    /// Delegates to the IsNullOrEmpty extension on AccountingCode.
    /// </summary>
    public bool IsMissingCode()
    {
        return AccountingCode.IsNullOrEmpty();
    }
}
