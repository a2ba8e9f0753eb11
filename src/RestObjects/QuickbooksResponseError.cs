/*
 * Holds the error fields read from snake_case JSON keys; ToString shows the code, the status and
 * both messages, leaving out more_info.
 */
#nullable disable
using Newtonsoft.Json;

namespace DalbeVik.RestObjects;

/**
 * The error part of a failed BriroRen answer.
 */

public class QuickbooksResponseError
{
    [JsonProperty("developer_message")] public string DeveloperMessage { get; set; }
    [JsonProperty("error_code")] public string ErrorCode { get; set; }
    /// <summary>
    /// Status is 0 when the key is missing.
    /// </summary>
    [JsonProperty("status")] public int Status { get; set; }
    [JsonProperty("more_info")] public string MoreInfo { get; set; }
    [JsonProperty("user_message")] public string UserMessage { get; set; }

    public override string ToString()
    {
        return $"ErrorCode: {ErrorCode}, Status: {Status}, UserMessage: {UserMessage}, DeveloperMessage: {DeveloperMessage}";
    }
}
