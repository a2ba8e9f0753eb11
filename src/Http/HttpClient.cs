using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace DalbeVik.Http {
    /// <summary>
    /// Posts to the BriroRen server with the OAuth token and API version, through the proxy when
    /// one is set. Each call answers the HTTP status and the body.
    /// </summary>
    public class HttpClient {
        private const string Issue = "The BriroRen side (issue 3)";

        public HttpClient(WebProxy webProxy, string oAuthCode, string apiVersion) {
            WebProxy = webProxy;
            OAuthCode = oAuthCode;
            ApiVersion = apiVersion;
        }

        public WebProxy WebProxy { get; }
        public string OAuthCode { get; }
        public string ApiVersion { get; }

        public Task<Tuple<int, string>> DoPostAsync(string url, List<NvPair> parameters, HashSet<int> parseNormally) {
            throw new NotImplementedException(Issue);
        }

        public Task<Tuple<int, string>> DoPostAsync(string url, string body, string contentType, HashSet<int> parseNormally) {
            throw new NotImplementedException(Issue);
        }

        public Task<Tuple<int, string>> DoFormPostAsync(Dictionary<string, string> postData, FileInfo dbFile, FileInfo logFile, HashSet<int> parseNormally) {
            throw new NotImplementedException(Issue);
        }
    }
}
