/*
 * Common envelope that Json.NET fills from every response body, with three keys: metadata, error
 * and success. Subclasses add their own payload keys beside these. Metadata nests a result set
 * that gives the paging count, offset and limit.
 */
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
    [JsonProperty("metadata")]
    public QuickbooksResponseMetaData MetaData { get; set; }

    [JsonProperty("error")] public QuickbooksResponseError Error { get; set; }

    [JsonProperty("success")] public bool Success { get; set; }

    /// <summary>
    /// When MetaData or Error is null, interpolation leaves an empty value after its label.
    /// </summary>
    public override string ToString()
    {
        return $"MetaData: {MetaData}, Error: {Error}, Success: {Success}";
    }
}

public class QuickbooksResponseMetaData
{
    [JsonProperty("resultset")]
    public QuickbooksResponseResultSet ResultSet { get; set; }

    public override string ToString()
    {
        return $"ResultSet: {ResultSet}";
    }
}

public class QuickbooksResponseResultSet
{
    [JsonProperty("count")]
    public int Count { get; set; }

    [JsonProperty("offset")]
    public int Offset { get; set; }

    [JsonProperty("limit")]
    public int Limit { get; set; }

    public override string ToString()
    {
        return $"Count: {Count}, Offset: {Offset}, Limit: {Limit}";
    }
}
