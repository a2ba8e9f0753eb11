using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using Newtonsoft.Json;
using DalbeVik.DAO;
using DalbeVik.Http;
using DalbeVik.RestObjects;
using DalbeVik.ValueObjects;

namespace DalbeVik.Services
{
    public class BriroRenService
    {
        public string OAuthCode { get; set; }
        public WebProxy WebProxy { get; set; }

        /// <summary>
        /// Every HttpClient built by this class is given this version.
        /// </summary>
        private const string ApiVersion = "2016-10-01";

        /// <summary>
        /// The server's address: the environment variable DALBEVIK_BRIROREN_URL when it is set.
        /// </summary>
        public static string BaseUrl
        {
            get
            {
                string url = Environment.GetEnvironmentVariable("DALBEVIK_BRIROREN_URL");
                return url.IsNullOrEmpty() ? "https://secure.briroren.com" : url.TrimEnd('/');
            }
        }

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static BriroRenService GetServiceForAccount(MerchantAccountVo account, WebProxy webProxy)
        {
            return new BriroRenService
            {
                OAuthCode = account.AccessToken,
                WebProxy = webProxy
            };
        }

        public static BriroRenService GetServiceForAccount(string oAuthCode, WebProxy webProxy)
        {
            return new BriroRenService
            {
                OAuthCode = oAuthCode,
                WebProxy = webProxy
            };
        }

        private async Task<T> TalkToBriroRenAsync<T>(string path, List<NvPair> parameters, HashSet<int> parseNormally = null)
        {
            HttpClient client = new HttpClient(WebProxy, OAuthCode, ApiVersion);
            // Declared outside the try so the finally block can log whatever body arrived, even
            // when deserialization throws. It stays null if the post itself fails.
            string jsonResponse = null;
            try
            {
                var requestUrl = BaseUrl + path;
                var response = await client.DoPostAsync(requestUrl, parameters, parseNormally);
                jsonResponse = response.Item2;
                // With NullValueHandling.Ignore, JSON nulls leave the target properties at their
                // defaults. Deserialization runs on the thread pool rather than the calling
                // thread.
                return await Task<T>.Factory.StartNew(() => JsonConvert.DeserializeObject<T>(jsonResponse, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
            }
            finally
            {
                // The token requests carry authorization codes and tokens, so they stay out of the
                // debug log; the logMessages call is excluded as well, so sending logs adds
                // nothing of its own to the log.
                if (!path.Contains("/oauth/token") && !path.Contains("logMessages"))
                {
                    Log.Debug("[UC] TalkToBriroRen: Path: " + path);
                    Log.Debug("[UC] TalkToBriroRen: Req.: " + parameters);
                    Log.Debug("[UC] TalkToBriroRen: Res.: " + jsonResponse);
                }
            }
        }

        private async Task<T> TalkToBriroRenAsync<T>(string path, QuickbooksBaseRequest qbRequest = null, HashSet<int> parseNormally = null)
        {
            HttpClient client = new HttpClient(WebProxy, OAuthCode, ApiVersion);
            string jsonRequest = null;
            string jsonResponse = null;
            try
            {
                // With no request object, jsonRequest stays null and is passed to the post as
                // null.
                if (qbRequest != null)
                    jsonRequest = await Task<string>.Factory.StartNew(() => JsonConvert.SerializeObject(qbRequest, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));

                var requestUrl = BaseUrl + path;
                var response = await client.DoPostAsync(requestUrl, jsonRequest, "application/json; charset=utf-8", parseNormally);
                jsonResponse = response.Item2;
                return await Task<T>.Factory.StartNew(() => JsonConvert.DeserializeObject<T>(jsonResponse, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
            }
            finally
            {
                // Only logMessages is excluded here, since the token calls go through the NvPair
                // overload.
                if (!path.Contains("logMessages"))
                {
                    Log.Debug("[UC] TalkToBriroRen: Path: " + path);
                    Log.Debug("[UC] TalkToBriroRen: Req.: " + jsonRequest);
                    Log.Debug("[UC] TalkToBriroRen: Res.: " + jsonResponse);
                }
            }
        }

        public async Task<T> PostLogToBriroRenAsync<T>(Dictionary<string, string> postData, FileInfo dbFile, FileInfo logFile, HashSet<int> parseNormally = null)
        {
            HttpClient client = new HttpClient(WebProxy, OAuthCode, ApiVersion);
            string jsonResponse = null;
            try
            {
                // No path is passed here; the form post decides the target itself.
                var response = await client.DoFormPostAsync(postData, dbFile, logFile, parseNormally);
                jsonResponse = response.Item2;
                return await Task<T>.Factory.StartNew(() => JsonConvert.DeserializeObject<T>(jsonResponse, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
            }
            finally
            {
                Log.Debug("[UC] PostLogToBriroRenAsync: Res.: " + jsonResponse);
            }
        }

        public async Task<List<RestOrder>> GetOrdersNeedingExportingAsync()
        {
            var qbResponse = await TalkToBriroRenAsync<QuickbooksOrdersResponse>("/rest/merchant/quickbooks/orders/needingExporting");

            if (!qbResponse.Success)
            {
                Log.Error("[UC] GetOrders: Error retrieving order from BriroRen: " + qbResponse);
                // On failure the server's user message is thrown instead of returning a partial
                // list.
                throw new Exception(qbResponse.Error.UserMessage);
            }

            return qbResponse.Orders;
        }

        public async Task<RestOrder> GetSingleOrderAsync(string orderId)
        {
            Log.Debug("[UC] GetSingleOrder [" + orderId + "]");
            var qbResponse = await TalkToBriroRenAsync<QuickbooksOrdersResponse>("/rest/merchant/quickbooks/orders/" + orderId);

            if (!qbResponse.Success)
            {
                Log.Error("[UC] GetSingleOrder: Error retrieving order from BriroRen: " + qbResponse);
                throw new Exception(qbResponse.Error.UserMessage);
            }

            // Only the first order is used. An empty list gives null, not an exception.
            return qbResponse.Orders.Count > 0 ? qbResponse.Orders[0] : null;
        }

        public async Task<bool> MarkExportedAsync(string orderId)
        {
            // Failure comes back as false, not as an exception.
            var qbResponse = await TalkToBriroRenAsync<QuickbooksBaseResponse>("/rest/merchant/quickbooks/orders/" + orderId + "/markExported");
            return qbResponse.Success;
        }

        public async Task<bool> UpdateTaxCodesAsync(QuickbooksTaxCodeUpdatesRequest qbRequest)
        {
            var qbResponse = await TalkToBriroRenAsync<QuickbooksBaseResponse>("/rest/merchant/quickbooks/tax_codes_update", qbRequest);
            return qbResponse.Success;
        }

        public async Task<string> IdentifyMeAsync()
        {
            var qbResponse = await TalkToBriroRenAsync<QuickbooksIdentifyResponse>("/rest/merchant/quickbooks/identifyMe");
            // On failure this returns an empty string rather than throwing.
            return qbResponse.Success ? qbResponse.MerchantId : "";
        }

        public async void SendLogMessagesAsync(QuickbooksLoggerRequest qbRequest)
        {
            // An exception leaving an async void method would end the program.
            try
            {
                var qbResponse = await TalkToBriroRenAsync<QuickbooksBaseResponse>("/rest/merchant/quickbooks/logMessages", qbRequest);
                if (qbResponse?.Success == false)
                    Log.Error("[UC] Logging: Error sending logs to BriroRen: " + qbResponse);
            }
            catch (Exception e)
            {
                Log.Error("[UC] Logging: Error sending logs to BriroRen: " + e.Message);
            }
        }

        public async Task<OAuthTokenResponse> ExchangeAuthorizationCodeForAccessTokenAsync(string code)
        {
            var parameters = new List<NvPair>
            {
                new NvPair("client_id", "YOUR_CLIENT_ID"),
                new NvPair("grant_type", "authorization_code"),
                new NvPair("code", code),
                new NvPair("redirect_uri", "dalbevik://Content/authorize.html")
            };

            // OAuth 2.0 returns token errors with status 400 and a JSON body holding error and
            // error_description. 400 is listed here so that such a body reaches
            // OAuthTokenResponse.
            var parseNormally = new HashSet<int> { 400 };
            return await TalkToBriroRenAsync<OAuthTokenResponse>("/rest/v2/oauth/token", parameters, parseNormally);
        }

        public async Task<OAuthTokenResponse> RefreshAccessTokenAsync(string refreshToken)
        {
            var parameters = new List<NvPair>
            {
                new NvPair("client_id", "YOUR_CLIENT_ID"),
                new NvPair("grant_type", "refresh_token"),
                new NvPair("refresh_token", refreshToken)
            };

            var parseNormally = new HashSet<int> { 400 };
            return await TalkToBriroRenAsync<OAuthTokenResponse>("/rest/v2/oauth/token", parameters, parseNormally);
        }

        /// <summary>
        /// Callers cannot await this method. Each account has its own try block, so one failure is
        /// logged and the loop moves on to the next account. Accounts without a refresh token are
        /// skipped.
        /// </summary>
        public static async void RefreshAllAccessTokensAsync()
        {
            try
            {
                ProxySettingsVo proxySettings = MerchantDao.GetProxySettings();
                List<MerchantAccountVo> accounts = MerchantDao.GetMerchantAccounts();
                foreach (MerchantAccountVo account in accounts)
                {
                    try
                    {
                        if (account.RefreshToken.IsNotNullOrEmpty())
                        {
                            // The service still carries the current access token, which the
                            // HttpClient receives as OAuthCode.
                            BriroRenService service = BriroRenService.GetServiceForAccount(account.AccessToken, proxySettings.WebProxy);
                            OAuthTokenResponse tokenResponse = await service.RefreshAccessTokenAsync(account.RefreshToken);
                            // When no usable response comes back, the account keeps its old token
                            // and nothing is saved.
                            if (tokenResponse == null)
                            {
                                Log.Error("Account [" + account.MerchantId + "]: RefreshToken Failed with the following: No usable response from the server.");
                                continue;
                            }
                            if (tokenResponse.Error.IsNotNullOrEmpty())
                            {
                                Log.Error("Account [" + account.MerchantId + "]: RefreshToken Failed with the following: " + tokenResponse.Error + ":" + tokenResponse.ErrorDescription);
                                continue;
                            }
                            Log.Debug("Updating access token for Merchant ID [" + account.MerchantId + "]");
                            // Only AccessToken and ExpiresIn change. RefreshToken is written back
                            // as it was.
                            account.AccessToken = tokenResponse.AccessToken;
                            account.ExpiresIn = tokenResponse.ExpiresIn;
                            MerchantDao.InsertUpdateMerchantAccount(account);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Error during RefreshAllAccessTokensAsync for MerchantID [" + account.MerchantId + "]: ", ex);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("Error during RefreshAllAccessTokensAsync: ", e);
            }
        }
    }
}
