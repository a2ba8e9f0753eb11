#nullable disable
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DalbeVik.RestObjects;

/**
 * Log lines sent to BriroRen's log endpoint.
 */

public class QuickbooksLoggerRequest : QuickbooksBaseRequest
{
    [JsonProperty("log_messages")] public List<string> LogMessages { get; set; } = new List<string>();
}
