#nullable disable
using Newtonsoft.Json;

namespace DalbeVik.RestObjects;

/**
 * Answer of the OAuth token endpoint: the tokens, or error and error_description on a 400.
 */

public class OAuthTokenResponse
{
    [JsonProperty("access_token")] public string AccessToken { get; set; }
    [JsonProperty("token_type")] public string TokenType { get; set; }
    [JsonProperty("expires_in")] public int ExpiresIn { get; set; }
    [JsonProperty("refresh_token")] public string RefreshToken { get; set; }
    [JsonProperty("scope")] public string Scope { get; set; }
    [JsonProperty("error")] public string Error { get; set; }
    [JsonProperty("error_description")] public string ErrorDescription { get; set; }
}
