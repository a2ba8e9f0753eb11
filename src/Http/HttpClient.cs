/*
 * Sends POST requests to BriroRen. DoPostAsync form-encodes name/value pairs or sends a given
 * body, and DoFormPostAsync builds a multipart support-case body from fields and two files. All of
 * these hand their bytes to SendAsync, which adds the headers and proxy and turns the answer into
 * a status and body or an exception. The token, version and proxy are fixed at construction and
 * shared by every call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using DalbeVik.Services;

namespace DalbeVik.Http {
    /// <summary>
    /// Posts to the BriroRen server with the OAuth token and API version, through the proxy when
    /// one is set. Each call answers the HTTP status and the body.
    /// </summary>
    public class HttpClient {
        private const string SupportCasePath = "/rest/merchant/quickbooks/supportCase";

        public HttpClient(WebProxy webProxy, string oAuthCode, string apiVersion) {
            WebProxy = webProxy;
            OAuthCode = oAuthCode;
            ApiVersion = apiVersion;
        }

        public WebProxy WebProxy { get; }
        public string OAuthCode { get; }
        public string ApiVersion { get; }

        /// <summary>
        /// Posts the fields form-encoded.
        /// </summary>
        public Task<Tuple<int, string>> DoPostAsync(string url, List<NvPair> parameters, HashSet<int> parseNormally) {
            // Keys and values are URL-encoded and joined with &, and a null value is sent as empty
            // text, so the pairs (a, 1) and (b, null) give a=1&b=.
            string body = string.Join("&", parameters.Select(p => UrlEncoder.Encode(p.PairKey) + "=" + UrlEncoder.Encode(p.PairValue ?? "")));
            return DoPostAsync(url, body, "application/x-www-form-urlencoded", parseNormally);
        }

        public Task<Tuple<int, string>> DoPostAsync(string url, string body, string contentType, HashSet<int> parseNormally) {
            // A null body is sent as zero bytes; any other text is sent as UTF-8.
            return SendAsync(url, contentType, Encoding.UTF8.GetBytes(body ?? ""), parseNormally);
        }

        /// <summary>
        /// Opens a support case: the form fields plus the settings file and the log file, as
        /// multipart/form-data. A file that does not exist is left out.
        /// </summary>
        public Task<Tuple<int, string>> DoFormPostAsync(Dictionary<string, string> postData, FileInfo dbFile, FileInfo logFile, HashSet<int> parseNormally) {
            // The Guid in N format adds 32 hex digits, which makes it unlikely that field or file
            // contents contain the boundary.
            string boundary = "----DalbeVik" + Guid.NewGuid().ToString("N");
            var body = new MemoryStream();
            void Write(string text) {
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                body.Write(bytes, 0, bytes.Length);
            }

            // Each field becomes its own part, with the name in Content-Disposition and the value
            // written as raw text.
            foreach (KeyValuePair<string, string> field in postData) {
                Write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + field.Key + "\"\r\n\r\n" + field.Value + "\r\n");
            }

            // The two files go out in this order, as parts named settings_file and log_file, each
            // carrying its own file name.
            foreach (var file in new[] { Tuple.Create("settings_file", dbFile), Tuple.Create("log_file", logFile) }) {
                if (file.Item2 == null || !File.Exists(file.Item2.FullName)) continue;
                Write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + file.Item1 + "\"; filename=\"" + file.Item2.Name +
                      "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                // The log file is still open for writing by log4net.
                using (var stream = new FileStream(file.Item2.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                    stream.CopyTo(body);
                }
                Write("\r\n");
            }

            // The closing boundary ends with two extra dashes; the support case path is joined to
            // BriroRenService.BaseUrl.
            Write("--" + boundary + "--\r\n");
            return SendAsync(BriroRenService.BaseUrl + SupportCasePath, "multipart/form-data; boundary=" + boundary, body.ToArray(), parseNormally);
        }

        private async Task<Tuple<int, string>> SendAsync(string url, string contentType, byte[] body, HashSet<int> parseNormally) {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = contentType;
            request.Headers["Authorization"] = "Bearer " + OAuthCode;
            request.Headers["X-BriroRen-Api-Version"] = ApiVersion;
            // Without a WebProxy, the request keeps the default proxy that WebRequest gives it.
            if (WebProxy != null) request.Proxy = WebProxy;
            using (Stream stream = await request.GetRequestStreamAsync()) {
                await stream.WriteAsync(body, 0, body.Length);
            }

            HttpWebResponse response;
            try {
                // A WebException that carries an HTTP response, as 4xx and 5xx answers do, is
                // turned back into that response so its status and body can be read. Other
                // failures, such as a refused connection, propagate to the caller.
                response = (HttpWebResponse)await request.GetResponseAsync();
            } catch (WebException e) when (e.Response is HttpWebResponse) {
                response = (HttpWebResponse)e.Response;
            }

            using (response)
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8)) {
                int status = (int)response.StatusCode;
                string text = await reader.ReadToEndAsync();
                // A status listed in parseNormally counts as an answer: with parseNormally {400},
                // a 400 returns (400, body), while without it a 400 throws.
                if (status >= 200 && status < 300 || parseNormally != null && parseNormally.Contains(status)) {
                    return Tuple.Create(status, text);
                }

                // A 401 that is not in parseNormally gets a message asking the user to authorize
                // again.
                if (status == 401) {
                    throw new Exception("Please authorize your application: BriroRen refused the access token.");
                }

                throw new Exception("BriroRen answered HTTP " + status + ": " + text);
            }
        }
    }
}
