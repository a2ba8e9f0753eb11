/*
 * Adds ticket_id to the envelope and declares its own Success property, which also maps the
 * "success" key.
 */
#nullable disable
using System.Security.Policy;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalbeVik.RestObjects;

/**
 * Response from the Support Case operation
 */

internal class QuickbooksSupportCaseResponse : QuickbooksBaseResponse
{

    [JsonProperty("ticket_id")]
    public string TicketId { get; set; }

    [JsonProperty("success")]
    public bool Success { get; set; }
}
