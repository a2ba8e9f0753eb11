#nullable disable
using System.Security.Policy;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalbeVik.RestObjects;

/**
 * Base Response for all QBMS queries back against BriroRen
 */

public class QuickbooksBaseResponse
{
    /// <summary>
    /// MetaData has no setter, so Newtonsoft will not fill it from JSON by default and it stays
    /// null after deserialization.
    /// </summary>
    [JsonProperty("metadata")]
    public QuickbooksResponseMetaData MetaData { get; }

    [JsonProperty("error")] public QuickbooksResponseError Error { get; set; }

    [JsonProperty("success")] public bool Success { get; set; }

    public override string ToString()
    {
        return $"MetaData: {MetaData}, Error: {Error}, Success: {Success}";
    }
}

public class QuickbooksResponseMetaData
{
    /// <summary>
    /// As with MetaData, the getter-only ResultSet is left null by default deserialization.
    /// </summary>
    [JsonProperty("resultset")]
    public QuickbooksResponseResultSet ResultSet { get; }

    public override string ToString()
    {
        return $"ResultSet: {ResultSet}";
    }
}

public class QuickbooksResponseResultSet
{
    /// <summary>
    /// Count, Offset and Limit are getter-only and so stay 0 unless set some other way.
    /// </summary>
    [JsonProperty("count")]
    public int Count { get; }

    [JsonProperty("offset")]
    public int Offset { get; }

    [JsonProperty("limit")]
    public int Limit { get; }

    public override string ToString()
    {
        return $"Count: {Count}, Offset: {Offset}, Limit: {Limit}";
    }
}
