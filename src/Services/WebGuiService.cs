using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using CefSharp;
using log4net;
using Newtonsoft.Json;
using QBFC13Lib;
using DalbeVik.DAO;
using DalbeVik.RestObjects;
using DalbeVik.RestObjects.WebGuiResponses;
using DalbeVik.ValueObjects;

namespace DalbeVik.Services {
    internal class WebGuiService {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void QueryActiveMerchantAsync(IJavascriptCallback callback) {
            Task.Run(async () => {
                // The callback is disposed once the task ends, so each callback must get exactly
                // one ExecuteAsync, except in the streaming methods, which send several messages
                // before their final one.
                using (callback) {
                    try {
                        string response = WebGuiResponse.Good(MerchantDao.GetActiveMerchant());
                        await callback.ExecuteAsync(response);
                    } catch (Exception e) {
                        Log.Error("[UI] QueryActiveMerchant: Error in UI Layer: " + e.Message, e);
                        await callback.ExecuteAsync(WebGuiResponse.Err("Get Active Account", e));
                    }
                }
            });
        }


        public void SaveActiveMerchantAsync(string activeMerchant, IJavascriptCallback callback) {
            Log.Debug("[UI] Calling->SaveActiveMerchant(" + activeMerchant + ")");
            Task.Run(async () => {
                using (callback) {
                    try {
                        MerchantDao.InsertUpdateActiveMerchant(activeMerchant);

                        string response = WebGuiResponse.Good();
                        await callback.ExecuteAsync(response);

                        // The SYSEVT line is written only after the UI has been answered. A
                        // failure to get the event id goes to the catch block after a success
                        // response has already been sent.
                        int systemEventId = AppData.GetSystemEventId();
                        Log.Info(string.Format("SYSEVT|{0}|CHANGE|ACTIVE_MERCHANT|{1}|N/A", systemEventId, activeMerchant));
                    } catch (Exception e) {
                        Log.Error("[UI] SaveActiveMerchant: Error in UI Layer: " + e.Message, e);
                        await callback.ExecuteAsync(WebGuiResponse.Err("Set Active Account", e));
                    }
                }
            });
        }


        public void QueryAccountsAsync(IJavascriptCallback callback) {
            Task.Run(async () => {
                using (callback) {
                    try {
                        string activeMerchant = MerchantDao.GetActiveMerchant();
                        List<MerchantAccountVo> accounts = MerchantDao.GetMerchantAccounts();
                        List<CredentialsListVo> credentials = new List<CredentialsListVo>();
                        foreach (MerchantAccountVo account in accounts) {
                            credentials.Add(new CredentialsListVo(account, account.MerchantId == activeMerchant));
                        }

                        string response = WebGuiResponse.Good(credentials);
                        await callback.ExecuteAsync(response);
                    } catch (CryptographicException ce) {
                        Log.Error("[UI] QueryAccounts: Error in UI Layer: " + ce.Message, ce);
                        string response = WebGuiResponse.Good(new List<CredentialsListVo>());
                        await callback.ExecuteAsync(response);
                    } catch (Exception e) {
                        Log.Error("[UI] QueryAccounts: Error in UI Layer: " + e.Message, e);
                        await callback.ExecuteAsync(WebGuiResponse.Err("Get Accounts", e));
                    }
                }
            });
        }

        public void ExchangeAuthenticationCodeSync(string code, IJavascriptCallback callback) {
            Log.Debug("[UI] Calling->ExchangeAuthenticationCode()");
            Task.Run(async () => {
                using (callback) {
                    try {
                        ProxySettingsVo proxySettings = MerchantDao.GetProxySettings();

                        Log.Debug("=====================================================");
                        Log.Debug("OAuth Code received from server.");
                        Log.Debug("=====================================================");
                        // The authorization code is used as the credential for this service
                        // instance while it is exchanged for a token.
                        OAuthTokenResponse tokenResponse =
                            await
                                BriroRenService.GetServiceForAccount(code, proxySettings?.WebProxy).ExchangeAuthorizationCodeForAccessTokenAsync(code);

                        if (tokenResponse == null) {
                            Log.Error(WebGuiResponse.Bad("Authorization Failed with the following: No discernible response from the server."));
                            await
                                callback.ExecuteAsync(
                                    "Authorization Failed with the following: No discernible response from the server.");
                            return;
                        }
                        if (tokenResponse.Error.IsNotNullOrEmpty()) {
                            Log.Error(WebGuiResponse.Bad("Authorization Failed with the following: " + tokenResponse.Error + ":" +
                                                         tokenResponse.ErrorDescription));
                            await
                                callback.ExecuteAsync("Authorization Failed with the following: " + tokenResponse.Error + ":" +
                                                      tokenResponse.ErrorDescription);
                            return;
                        }

                        // A second service is built with the new access token to find which
                        // merchant the token belongs to.
                        string merchantId =
                            await
                                BriroRenService.GetServiceForAccount(tokenResponse.AccessToken, proxySettings?.WebProxy).IdentifyMeAsync();
                        if (merchantId.IsNullOrEmpty()) {
                            Log.Error("ExchangeAuthenticationCode failed with missing merchant id.");
                            await callback.ExecuteAsync(WebGuiResponse.Bad("Invalid authentication code"));
                            return;
                        }

                        // An existing account keeps its record and only its token fields are
                        // replaced. A new account stores the id in upper case with spaces trimmed,
                        // while the lookup above uses the id as the server returned it.
                        MerchantAccountVo account = MerchantDao.GetMerchantAccount(merchantId) ?? new MerchantAccountVo {
                            MerchantId = merchantId.ToUpper().Trim()
                        };
                        account.AccessToken = tokenResponse.AccessToken;
                        account.ExpiresIn = tokenResponse.ExpiresIn;
                        account.RefreshToken = tokenResponse.RefreshToken;
                        account.Scope = tokenResponse.Scope;
                        account.TokenType = tokenResponse.TokenType;
                        MerchantDao.InsertUpdateMerchantAccount(account);

                        //Check to see if this is the only merchant account.
                        List<MerchantAccountVo> accounts = MerchantDao.GetMerchantAccounts();
                        // The first linked account becomes active automatically. When other
                        // accounts exist, the active merchant is left as it was.
                        if (accounts.Count == 1) MerchantDao.InsertUpdateActiveMerchant(account.MerchantId);
                        string response = WebGuiResponse.Good(merchantId + " was added or updated.");
                        await callback.ExecuteAsync(response);
                    } catch (Exception e) {
                        Log.Error("[UI] ExchangeAuthenticationCode: Error in UI Layer: " + e.Message, e);
                        await callback.ExecuteAsync(WebGuiResponse.Err("Add Authentication Code", e));
                    }
                }
            });
        }

        public void DeleteAccountAsync(string merchantId, IJavascriptCallback callback) {
            Log.Debug("[UI] Calling->DeleteAccount()");
            Task.Run(async () => {
                using (callback) {
                    try {
                        bool activeMerchantWasUpdated = false;
                        MerchantDao.DeleteMerchant(merchantId);
                        string activeMerchant = MerchantDao.GetActiveMerchant();
                        // Deleting the active account clears the active merchant to an empty
                        // string. The response tells the UI whether that happened.
                        if (activeMerchant.EqualsIgnoreCase(merchantId)) {
                            MerchantDao.InsertUpdateActiveMerchant("");
                            activeMerchantWasUpdated = true;
                        }

                        string response = WebGuiResponse.Good(activeMerchantWasUpdated);
                        await callback.ExecuteAsync(response);
                    } catch (Exception e) {
                        Log.Error("[UI] DeleteAccount: Error in UI Layer: " + e.Message, e);
                        await callback.ExecuteAsync(WebGuiResponse.Err("Delete Account", e));
                    }
                }
            });
        }

        public void QuerySettingsAsync(IJavascriptCallback callback) {
            Task.Run(async () => {
                using (callback) {
                    try {
                        string activeMerchant = MerchantDao.GetActiveMerchant();
                        SettingsVo settings = null;
                        // With no active merchant, a success is returned with null settings.
                        if (!activeMerchant.IsNullOrEmpty()) settings = MerchantDao.GetSettings(activeMerchant);

                        string response = WebGuiResponse.Good(settings);
                        await callback.ExecuteAsync(response);
                    } catch (Exception e) {
                        Log.Error("[UI] QuerySettings: Error in UI Layer: " + e.Message, e);
                        await callback.ExecuteAsync(WebGuiResponse.Err("Get Settings", e));
                    }
                }
            });
        }

        public void SaveSettingsAsync(string json, IJavascriptCallback callback) {
            Log.Debug("[UI] Calling->SaveSettings(" + json + ")");
            Task.Run(async () => {
                using (callback) {
                    try {
                        string activeMerchant = MerchantDao.GetActiveMerchant();
                        if (!activeMerchant.IsNullOrEmpty()) {
                            SettingsVo settings = JsonConvert.DeserializeObject<SettingsVo>(json);
                            // The merchant id always comes from the active merchant, not from the
                            // posted JSON, so the UI cannot save settings under another account.
                            settings.MerchantId = activeMerchant;
                            MerchantDao.InsertUpdateSettings(settings);

                            List<RestOrder> orders = AppData.GetOrdersNeedingExporting(activeMerchant);
                            foreach (RestOrder order in orders) {
                                order.Validated = false;
                            }
                            // Validated is cleared on every cached order because new settings can
                            // change how orders map. Each one must be validated again before
                            // import, since import skips orders that are not valid.
                            AppData.SetOrdersNeedingExporting(activeMerchant, orders);
                        }
                        else {
                            Log.Error("Attempting to save merchant settings and there is no active merchant.");
                        }


                        string response = WebGuiResponse.Good();
                        await callback.ExecuteAsync(response);
                    } catch (Exception e) {
                        Log.Error("[UI] SaveSettings: Error in UI Layer: " + e.Message, e);
                        await callback.ExecuteAsync(WebGuiResponse.Err("Save Settings", e));
                    }
                }
            });
        }

        /// <summary>
        /// This runs on the caller's thread with no callback, and errors are only logged. It throws
        /// into the catch when the active merchant has no settings.
        /// </summary>
        public void SaveAnnouncementLevelAsync(string level) {
            Log.Debug("[UI] Calling->SaveAnnouncementLevel()");
            try {
                string activeMerchant = MerchantDao.GetActiveMerchant();
                if (!activeMerchant.IsNullOrEmpty()) {
                    if (!activeMerchant.IsNullOrEmpty()) {
                        SettingsVo settings = MerchantDao.GetSettings(activeMerchant);
                        settings.AnnouncementLevel = level;
                        Log.Debug("Updating AnnouncementLevel to " + settings.AnnouncementLevel);
                        MerchantDao.InsertUpdateSettings(settings);
                    }
                }
            } catch (Exception e) {
                Log.Error("[UI] SaveAnnouncementLevelAsync: Error in UI Layer: " + e.Message, e);
            }
        }

        public void QueryProxySettingsAsync(IJavascriptCallback callback) {
            Task.Run(async () => {
                using (callback) {
                    try {
                        ProxySettingsVo proxySettings = MerchantDao.GetProxySettings();

                        string response = WebGuiResponse.Good(proxySettings);
                        await callback.ExecuteAsync(response);
                    } catch (Exception e) {
                        Log.Error("[UI] QueryProxySettings: Error in UI Layer: " + e.Message, e);
                        await callback.ExecuteAsync(WebGuiResponse.Err("Get Proxy Settings", e));
                    }
                }
            });
        }

        public void SaveProxySettingsAsync(string json, IJavascriptCallback callback) {
            Log.Debug("[UI] Calling->SaveProxySettings()");
            Task.Run(async () => {
                using (callback) {
                    try {
                        ProxySettingsVo proxySettings = JsonConvert.DeserializeObject<ProxySettingsVo>(json);
                        MerchantDao.InsertUpdateProxySettings(proxySettings);

                        string response = WebGuiResponse.Good();
                        await callback.ExecuteAsync(response);
                    } catch (Exception e) {
                        Log.Error("[UI] SaveProxySettings: Error in UI Layer: " + e.Message, e);
                        await callback.ExecuteAsync(WebGuiResponse.Err("Save Proxy Settings", e));
                    }
                }
            });
        }

        public void DownloadOrdersAsync(IJavascriptCallback callback) {
            Log.Debug("[UI] Calling->DownloadOrders()");
            Task.Run(async () => {
                using (callback) {
                    try {
                        // While set, the in-memory log appender is held back during network or
                        // QuickBooks work. Each long task clears it in finally, so an error cannot
                        // leave it held.
                        InMemoryLog4NetAppender.DelayRunning = true;
                        string activeMerchant = MerchantDao.GetActiveMerchant();
                        MerchantAccountVo account = MerchantDao.GetMerchantAccount(activeMerchant);
                        ProxySettingsVo proxySettings = MerchantDao.GetProxySettings();
                        string response;

                        if (account == null) {
                            Log.Warn("[UI] DownloadOrders: No active merchant is set, so cannot download orders.");
                            response = WebGuiResponse.Bad("No active merchant.  Cannot retrieve orders.");
                        }
                        else {
                            List<RestOrder> orders =
                                await
                                    BriroRenService.GetServiceForAccount(account, proxySettings?.WebProxy)
                                        .GetOrdersNeedingExportingAsync();
                            Log.Debug("====================================");
                            Log.Debug(string.Format("[UI] DownloadOrders: {0} orders downloaded from BriroRen.", orders.Count));
                            foreach (RestOrder order in orders) {
                                Log.Debug(order.OrderId);
                            }
                            Log.Debug("====================================");

                            // The downloaded list replaces both the in-memory cache and the stored
                            // orders. Local Validated flags and mapping issues from earlier orders
                            // are not carried over.
                            AppData.SetOrdersNeedingExporting(activeMerchant, orders);
                            MerchantDao.InsertUpdateOrders(activeMerchant, orders);

                            //Check settings to see if orders should be validated after download.
                            SettingsVo settings = MerchantDao.GetSettings(activeMerchant);
                            // The UI reads the validate flag to decide whether to validate right
                            // after download. It is true only when ManualImport is set, and false
                            // when settings are missing.
                            Dictionary<string, bool> flags = new Dictionary<string, bool> {
                                {"validate", settings?.ManualImport ?? false}
                            };

                            response = WebGuiResponse.Good(orders, flags);
                        }

                        await callback.ExecuteAsync(response);
                    } catch (Exception e) {
                        Log.Error("[UI] DownloadOrders: Error in UI Layer: " + e.Message, e);
                        await callback.ExecuteAsync(WebGuiResponse.Err("Download Orders", e));
                    } finally {
                        Log.Debug("[UI] DownloadOrders: finished.");
                        InMemoryLog4NetAppender.DelayRunning = false;
                    }
                }
            });
        }

        public void MarkAsImportedAsync(string json, IJavascriptCallback callback) {
            Log.Debug("[UI] Calling->MarkAsImported()");

            Task.Run(async () => {
                using (callback) {
                    List<RestOrder> orders = null;
                    string activeMerchant = null;
                    try {
                        List<string> ordersToMark = JsonConvert.DeserializeObject<List<string>>(json);
                        activeMerchant = MerchantDao.GetActiveMerchant();

                        MerchantAccountVo account = MerchantDao.GetMerchantAccount(activeMerchant);
                        ProxySettingsVo proxySettings = MerchantDao.GetProxySettings();
                        orders = AppData.GetOrdersNeedingExporting(activeMerchant);
                        string response;
                        if (account == null) {
                            Log.Warn(
                                "[UI] MarkAsImported: No active merchant is set, so cannot notify BriroRen of any orders being imported into QuickBooks.");
                            response = WebGuiResponse.Bad("No active merchant.  Cannot retrieve orders.");
                        }
                        else {
                            foreach (string orderId in ordersToMark) {
                                RestOrder order = orders.Find(ro => ro.OrderId == orderId);
                                if (order != null) {
                                    Log.Debug("[UI] MarkAsImported: Notifying BriroRen that Order [" + orderId +
                                              "] has been imported into QuickBooks.");
                                    bool success =
                                        await
                                            BriroRenService.GetServiceForAccount(account, proxySettings?.WebProxy)
                                                .MarkExportedAsync(orderId);
                                    // An order leaves the list only when the server confirms the
                                    // mark. On a false result it stays, so the user can retry it.
                                    if (success) orders.Remove(order);
                                }
                                else {
                                    Log.Debug("[UI] MarkAsImported: Order ID [" + orderId +
                                              " not found in local cache.  Cannot mark as imported.");
                                }
                            }
                            response = WebGuiResponse.Good(orders);
                        }

                        await callback.ExecuteAsync(response);
                    } catch (Exception e) {
                        Log.Error("[UI] MarkAsImported: Error in UI Layer: " + e.Message, e);
                        await callback.ExecuteAsync(WebGuiResponse.Err("Mark As Imported", e));
                    } finally {
                        // This runs even after a failure, so orders already marked exported before
                        // the error are still dropped from both the in-memory list and the local
                        // database. Otherwise they would show up again as needing export.
                        if (activeMerchant != null && orders != null) {
                            AppData.SetOrdersNeedingExporting(activeMerchant, orders);
                            MerchantDao.InsertUpdateOrders(activeMerchant, orders);
                        }
                    }
                }
            });
        }


        public void SupportCase(string email, string description, IJavascriptCallback callback) {
            Log.Debug("[UI] Calling->SupportCase(), description parameter follows: " + description);
            Task.Run(async () => {
                using (callback) {
                    try {
                        // The log file is sent from the database directory under this fixed name.
                        // The file is opened only when the case is posted.
                        string logFilename = Path.Combine(App.DbDirectory, "dalbevik_v5.log.txt");
                        FileInfo logFile = new FileInfo(logFilename);

                        string activeMerchant = MerchantDao.GetActiveMerchant();
                        MerchantAccountVo account = MerchantDao.GetMerchantAccount(activeMerchant);
                        ProxySettingsVo proxySettings = MerchantDao.GetProxySettings();
                        string response;
                        if (account == null) {
                            Log.Warn(
                                "[UI] SupportCase: No active merchant is set, so cannot notify BriroRen of any problems.");
                            response =
                                WebGuiResponse.Bad(
                                    "No active merchant is set, so cannot notify BriroRen of any problems.  Authorize/Activate a merchant or call BriroRen support directly.");
                        }
                        else {
                            // Settings, proxy settings and up to ten stored orders go into a
                            // temporary file that is attached to the support case. Null fields are
                            // left out.
                            string registryFilename = Path.GetTempFileName();
                            FileInfo registryFile = new FileInfo(registryFilename);
                            List<RestOrder> orders = MerchantDao.GetOrders(activeMerchant);
                            SettingsVo settings = MerchantDao.GetSettings(activeMerchant);

                            using (StreamWriter outputFile = new StreamWriter(registryFilename)) {
                                outputFile.WriteLine("Active Merchant: " + activeMerchant);
                                outputFile.WriteLine(JsonConvert.SerializeObject(proxySettings,
                                    new JsonSerializerSettings {
                                        NullValueHandling = NullValueHandling.Ignore
                                    }));
                                outputFile.WriteLine(JsonConvert.SerializeObject(settings, new JsonSerializerSettings {
                                    NullValueHandling = NullValueHandling.Ignore
                                }));
                                outputFile.WriteLine(
                                    "================================================================================");
                                outputFile.WriteLine(
                                    "================================================================================");
                                int counter = 0;
                                foreach (RestOrder order in orders) {
                                    // The number of orders written is capped at ten to keep the
                                    // attachment small.
                                    if (counter >= 10) break;
                                    outputFile.WriteLine(JsonConvert.SerializeObject(order, new JsonSerializerSettings {
                                        NullValueHandling = NullValueHandling.Ignore
                                    }));
                                    outputFile.WriteLine(
                                        "================================================================================");
                                    counter++;
                                }
                                outputFile.WriteLine(
                                    "================================================================================");
                            }

                            Dictionary<string, string> postData = new Dictionary<string, string>();
                            postData.Add("description", description);
                            postData.Add("email", email);

                            QuickbooksSupportCaseResponse qbResponse;
                            try {
                                qbResponse =
                                    await
                                        BriroRenService.GetServiceForAccount(account, proxySettings?.WebProxy)
                                            .PostLogToBriroRenAsync<QuickbooksSupportCaseResponse>(postData, registryFile,
                                                logFile, null);
                            } finally {
                                // The temporary file is deleted whether or not posting succeeded.
                                registryFile.Delete();
                            }
                            if (qbResponse != null && qbResponse.Success) {
                                response = WebGuiResponse.Good(qbResponse);
                            }
                            else {
                                response =
                                    WebGuiResponse.Bad(
                                        "Could not create support case with BriroRen.  Please contact them personally.");
                            }
                        }

                        await callback.ExecuteAsync(response);
                    } catch (Exception e) {
                        Log.Error("[UI] SupportCase: Error in UI Layer: " + e.Message, e);
                        await callback.ExecuteAsync(WebGuiResponse.Err("Create Support Case", e));
                    }
                }
            });
        }


        public void OpenLogDirectory() {
            Log.Debug("[UI] Calling->OpenLogDirectory()");
            // When the directory exists it is opened in Explorer. This runs on the caller's
            // thread, so the message box blocks that thread until it is closed.
            if (Directory.Exists(App.DbDirectory)) {
                //spawn a new window using the OS UI
                ProcessStartInfo startInfo = new ProcessStartInfo {
                    Arguments = App.DbDirectory,
                    FileName = "explorer.exe"
                };
                Process.Start(startInfo);
            }
            else {
                MessageBox.Show(App.DbDirectory + " Directory does not exist!");
            }
        }

        public void QueryLogInfo(IJavascriptCallback callback) {
            Log.Debug("[UI] Calling->QueryLogInfo()");
            Task.Run(async () => {
                using (callback) {
                    try {
                        LogInfoVo logInfo = new LogInfoVo {
                            DbDirectory = App.DbDirectory,
                            LogStatements = ""
                        };

                        string response = WebGuiResponse.Good(logInfo);
                        Log.Debug("QueryLogInfo response: " + response);

                        await callback.ExecuteAsync(response);
                    } catch (Exception e) {
                        Log.Error("[UI] QueryLogInfo: Error in UI Layer: " + e.Message, e);
                        await callback.ExecuteAsync(WebGuiResponse.Err("Query Log Info", e));
                    }
                }
            });
        }

        public void LoadCachedOrdersAsync(IJavascriptCallback callback) {
            Log.Debug("[UI] Calling->LoadCachedOrders()");
            Task.Run(async () => {
                using (callback) {
                    try {
                        List<RestOrder> orders = new List<RestOrder>();
                        string activeMerchant = MerchantDao.GetActiveMerchant();
                        // Only null is checked. An empty merchant id still reaches the cache and
                        // the database.
                        if (activeMerchant != null) {
                            orders = AppData.GetOrdersNeedingExporting(activeMerchant);
                            // An empty in-memory list falls back to the local database, and the
                            // result is put back in memory. When the database also has no orders,
                            // the empty list is returned and the database is read again on the
                            // next call.
                            if (orders.Count == 0) {
                                orders = MerchantDao.GetOrders(activeMerchant);
                                AppData.SetOrdersNeedingExporting(activeMerchant, orders);
                            }
                        }
                        Log.Debug(string.Format("[UI] LoadCachedOrders: Found {0} orders in local cache.", orders.Count));
                        string response = WebGuiResponse.Good(orders);

                        await callback.ExecuteAsync(response);
                    } catch (Exception e) {
                        Log.Error("[UI] LoadCachedOrders: Error in UI Layer: " + e.Message, e);
                        await callback.ExecuteAsync(WebGuiResponse.Err("Load Cached Orders", e));
                    }
                }
            });
        }



        public void FetchQuickbooksAsync(IJavascriptCallback callback) {
            Log.Debug("[UI] Calling->FetchQuickbooksAsync()");
            Task.Run(async () => {
                using (callback) {
                    try {
                        // The refresh result is dropped. This call only updates the app cache from
                        // QuickBooks.
                        GetLookupData(true);
                        await
                            callback
                                .ExecuteAsync(); //NOTE: Must send a response so the UI will know to unblock itself.  Response is ignored by the UI, so send nothing.
                    } catch (Exception e) {
                        Log.Error("[UI] FetchQuickbooksAsync: Error in UI Layer: " + e.Message, e);
                        await callback.ExecuteAsync(WebGuiResponse.Err("Load QuickBooks Lookup Data", e));
                    }
                }
            });
        }

        public void LoadLookupDataAsync(IJavascriptCallback callback) {
            Task.Run(async () => {
                using (callback) {
                    try {
                        MappingVo mappings = GetLookupData(true);
                        string response = WebGuiResponse.Good(mappings);

                        await callback.ExecuteAsync(response);
                    } catch (Exception e) {
                        Log.Error("[UI] LoadLookupData: Error in UI Layer: " + e.Message, e);
                        await callback.ExecuteAsync(WebGuiResponse.Err("Load QuickBooks Lookup Data", e));
                    }
                }
            });
        }

        /// <summary>
        ///     Obtains the lookup data from the merchant cache with the option of loading directly from QuickBooks.
        /// </summary>
        /// <param name="forceRefresh">whether or not to forcibly load from QuickBooks</param>
        /// <returns>mapping Vo</returns>
        private static MappingVo GetLookupData(bool forceRefresh) {
            string activeMerchantId = MerchantDao.GetActiveMerchant();
            MappingVo mappings = AppData.GetMappings(activeMerchantId);

            // Passing true always reloads from QuickBooks and replaces the cached mappings.
            // Passing false reloads only when nothing is cached for the merchant.
            if (mappings == null || forceRefresh == true) {
                // Missing settings fall back to a new SettingsVo, so the region here is US unless
                // CanadianVersion is set.
                SettingsVo settings = MerchantDao.GetSettings(activeMerchantId) ?? new SettingsVo();
                QuickbooksService quickbooks = null;
                try {
                    quickbooks = new QuickbooksService(settings.CanadianVersion ? "CA" : "US");

                    mappings = quickbooks.LoadQuickbooksLookupData();
                    AppData.SetMappings(activeMerchantId, mappings);
                } finally {
                    // The connection is closed even when loading fails. The exception still goes
                    // to the caller, and the old cache is kept.
                    quickbooks?.Disconnect();
                }
            }
            return mappings;
        }

        public void ValidateOrdersAsync(string json, IJavascriptCallback callback) {
            Log.Debug("[UI] Calling->ValidateOrders()");

            // The JSON is parsed on the calling thread, so a malformed list throws to the caller
            // before the task starts, and no callback is sent.
            List<string> ordersToValidate = JsonConvert.DeserializeObject<List<string>>(json);
            HashSet<string> ordersMap = new HashSet<string>(ordersToValidate);
            Task.Run(async () => {
                using (callback) {
                    MerchantVo merchant = null;
                    QuickbooksService quickbooks = null;
                    try {
                        InMemoryLog4NetAppender.DelayRunning = true;
                        merchant = GetActiveMerchant();
                        quickbooks = QuickbooksService.GetActiveQuickbooksService();

                        List<RestOrder> orders = AppData.GetOrdersNeedingExporting(merchant.MerchantId);
                        Log.Debug(string.Format("[UI] ValidateOrders: There are {0} possible orders to validate for merchant {1}.",
                            orders.Count, merchant.MerchantId));
                        foreach (RestOrder order in orders) {
                            Log.Debug("[UI] ValidateOrders: Examining Order " + order.OrderId + ".");

                            // Orders that were not selected, or that are already valid, are
                            // skipped. Saving settings clears Validated on every cached order, so
                            // after a settings change this pass checks all of them again.
                            if (!ordersMap.Contains(order.OrderId) || order.Validated) {
                                continue;
                            }

                            int systemEventId = AppData.GetSystemEventId();
                            Log.Info(string.Format("SYSEVT|{0}|BEGIN|VALIDATE|{1}|{2}", systemEventId, merchant.MerchantId,
                                order.OrderId));
                            Log.Debug("DalbeVik Version 6.0");
                            Log.Debug("[UI] ValidateOrders: Order " + order.OrderId + ": Beginning Validation.");

                            Log.Debug(order.ToString());

                            // With AvaTax on, no tax list entries are created locally. Only the
                            // mapping validation below runs.
                            try {
                                if (merchant.Settings.UseAvatax)
                                {
                                    Log.Debug("Use AvaTax is TRUE, so skipping all tax jurisdication analysis.");
                                }
                                else
                                {
                                    // create tax rates as needed.
                                    if (merchant.Settings.UseLegacyTaxCodeMethod == false)
                                    {
                                        TaxService taxService = new TaxService
                                        {
                                            QbSessionManager = quickbooks.SessionManager,
                                            TaxListByName = merchant.Mapping.TaxListByName,
                                            VendorDictionary = merchant.Mapping.VendorDictionary
                                        };
                                        // The state comes from the ship-to address, or from the
                                        // bill-to address when ship-to is empty. The state is also
                                        // passed as the last argument for the county, city and
                                        // postal entries.
                                        string taxState = BriroRenExtensions.Coalasce(order.ShipToState, order.BillToState);
                                        if (order.TaxRateState > 0)
                                        {
                                            order.TaxStateAccountingCode = taxService.CreateTaxListIdIfNeeded(taxState, "state",
                                                order.TaxRateState, order.TaxStateAccountingCode, taxState);
                                        }
                                        if (order.TaxRateCounty > 0)
                                        {
                                            order.TaxCountyAccountingCode = taxService.CreateTaxListIdIfNeeded(order.TaxCounty,
                                                "county", order.TaxRateCounty, order.TaxCountyAccountingCode, taxState);
                                        }
                                        string taxCity = BriroRenExtensions.Coalasce(order.ShipToCity, order.BillToCity);
                                        if (order.TaxRateCity > 0)
                                        {
                                            order.TaxCityAccountingCode = taxService.CreateTaxListIdIfNeeded(taxCity, "city",
                                                order.TaxRateCity, order.TaxCityAccountingCode, taxState);
                                        }
                                        string taxPostal = BriroRenExtensions.Coalasce(order.ShipToZip, order.BillToZip);
                                        if (order.TaxRatePostalCode > 0)
                                        {
                                            order.TaxPostalCodeAccountingCode = taxService.CreateTaxListIdIfNeeded(taxPostal, "postal",
                                                order.TaxRatePostalCode, order.TaxPostalCodeAccountingCode, taxState);
                                        }
                                    }
                                }

                                // Issues are cleared before validating again, so the list holds
                                // only what this pass found and nothing from earlier runs.
                                order.MappingIssues.Clear();
                                MappingService mappingService = new MappingService(merchant, order);
                                bool validationResult = mappingService.Validate();
                                order.Validated = validationResult;
                                Log.Debug(string.Format("[MS] ValidateOrders: Order {0}: The validate routine returned {1}, ",
                                    order.OrderId, validationResult) +
                                          string.Format("Found {0} mapping issue(s).", order.MappingIssues.Count));
                                Log.Debug("[MS] ValidateOrders: Order " + order.OrderId + ": A summary of issues follows.");
                                foreach (MappingIssue issue in order.MappingIssues) {
                                    Log.Debug("[MS] " + issue);
                                }
                            } catch (Exception e) {
                                Log.Error("[UI] ValidateOrders: Error validating Order [" + order.OrderId + "]", e);
                                order.MappingIssues.Add(new MappingIssue {
                                    Mapping = "System",
                                    Message = e.Message,
                                    QuickbooksCode = null,
                                    BriroRenOid = null,
                                    SuggestedResolution = MappingIssue.Resolution.NotifyBriroRenSupport
                                });
                                order.Validated = false;
                            } finally {
                                Log.Info(string.Format("SYSEVT|{0}|END|VALIDATE|{1}|{2}", systemEventId, merchant.MerchantId,
                                    order.OrderId));

                                // Each examined order is sent back from the finally block, so the
                                // UI gets a row update even when validation threw. In that case
                                // the row carries the System mapping issue added above.
                                string response = WebGuiResponse.Good(order);
                                await callback.ExecuteAsync(response);
                            }
                        }
                        AppData.SetOrdersNeedingExporting(merchant.MerchantId, orders);
                        SettingsVo settings = MerchantDao.GetSettings(merchant.MerchantId);
                        // IMPORT tells the UI to go on and import right away. That happens only
                        // when settings exist and ManualImport is false. Missing settings and
                        // manual import both end with DONE.
                        if (settings != null && settings.ManualImport == false) {
                            await callback.ExecuteAsync("IMPORT");
                        }
                        else {
                            await callback.ExecuteAsync("DONE");
                        }
                    } catch (Exception e) {
                        Log.Error("[UI] ValidateOrders: Error in UI Layer: " + e.Message, e);
                        await callback.ExecuteAsync(WebGuiResponse.Err("Validate Orders", e));
                    } finally {
                        // Two QuickBooks sessions are open here, the one from
                        // GetActiveQuickbooksService and the merchant's own, so both are closed.
                        quickbooks?.Disconnect();
                        merchant?.DisconnectQuickBooks();
                        InMemoryLog4NetAppender.DelayRunning = false;
                    }
                }
            });
        }

        public void ValidateOrderAsync(string orderId, IJavascriptCallback callback) {
            Log.Debug("[UI] Calling->ValidateOrder()");
            Task.Run(async () => {
                using (callback) {
                    MerchantVo merchant = null;
                    QuickbooksService quickbooks = null;
                    // The event id is taken before the try block so the END record in finally can
                    // pair with the BEGIN record. When the active merchant cannot be loaded, that
                    // record shows a null merchant.
                    int systemEventId = AppData.GetSystemEventId();
                    try {
                        InMemoryLog4NetAppender.DelayRunning = true;
                        merchant = GetActiveMerchant();
                        quickbooks = QuickbooksService.GetActiveQuickbooksService();

                        Log.Info(string.Format("SYSEVT|{0}|BEGIN|VALIDATE|{1}|{2}", systemEventId, merchant.MerchantId,
                            orderId));

                        Log.Debug("[UI] ValidateOrders: Order " + orderId + ": Beginning Validation.");
                        RestOrder order = AppData.GetOrder(merchant.MerchantId, orderId);
                        if (order == null) {
                            Log.Warn("Order " + orderId + " was not found.  No validation could occur.");
                            await callback.ExecuteAsync(WebGuiResponse.Bad("Order not found."));
                            return;
                        }

                        Log.Debug(order.ToString());
                        try {
                            // create tax rates as needed.
                            if (merchant.Settings.UseAvatax == false && merchant.Settings.UseLegacyTaxCodeMethod == false) {
                                TaxService taxService = new TaxService {
                                    QbSessionManager = quickbooks.SessionManager,
                                    TaxListByName = merchant.Mapping.TaxListByName,
                                    VendorDictionary = merchant.Mapping.VendorDictionary
                                };
                                string taxState = BriroRenExtensions.Coalasce(order.ShipToState, order.BillToState);
                                if (order.TaxRateState > 0) {
                                    order.TaxStateAccountingCode = taxService.CreateTaxListIdIfNeeded(taxState, "state",
                                        order.TaxRateState, order.TaxStateAccountingCode, taxState);
                                }
                                if (order.TaxRateCounty > 0) {
                                    order.TaxCountyAccountingCode = taxService.CreateTaxListIdIfNeeded(order.TaxCounty,
                                        "county", order.TaxRateCounty, order.TaxCountyAccountingCode, taxState);
                                }
                                string taxCity = BriroRenExtensions.Coalasce(order.ShipToCity, order.BillToCity);
                                if (order.TaxRateCity > 0) {
                                    order.TaxCityAccountingCode = taxService.CreateTaxListIdIfNeeded(taxCity, "city",
                                        order.TaxRateCity, order.TaxCityAccountingCode, taxState);
                                }
                                string taxPostal = BriroRenExtensions.Coalasce(order.ShipToZip, order.BillToZip);
                                if (order.TaxRatePostalCode > 0) {
                                    order.TaxPostalCodeAccountingCode = taxService.CreateTaxListIdIfNeeded(taxPostal, "postal",
                                        order.TaxRatePostalCode, order.TaxPostalCodeAccountingCode, taxState);
                                }
                            }


                            order.MappingIssues.Clear();
                            MappingService mappingService = new MappingService(merchant, order);
                            bool validationResult = mappingService.Validate();
                            order.Validated = validationResult;
                            Log.Debug(string.Format("[MS] ValidateOrders: Order {0}: The validate routine returned {1}, ",
                                order.OrderId, validationResult) +
                                      string.Format("Found {0} mapping issue(s).", order.MappingIssues.Count));
                            Log.Debug("[MS] ValidateOrders: Order " + order.OrderId + ": A summary of issues follows.");
                            foreach (MappingIssue issue in order.MappingIssues) {
                                Log.Debug("[MS] " + issue);
                            }

                            // The validated order is written back to the app cache in both the
                            // success and the error branch, so the grid and later imports see the
                            // new Validated flag and issues.
                            AppData.UpdateOrder(merchant.MerchantId, order);
                            string response = WebGuiResponse.Good(order);
                            await callback.ExecuteAsync(response);
                        } catch (Exception e) {
                            Log.Error("[UI] ValidateOrders: Error validating Order [" + order.OrderId + "]", e);
                            order.MappingIssues.Add(new MappingIssue {
                                Mapping = "System",
                                Message = "System Error: " + e.Message,
                                QuickbooksCode = null,
                                BriroRenOid = null,
                                SuggestedResolution = MappingIssue.Resolution.NotifyBriroRenSupport
                            });
                            order.Validated = false;
                            AppData.UpdateOrder(merchant.MerchantId, order);
                            string response = WebGuiResponse.Good(order);
                            await callback.ExecuteAsync(response);
                        }
                    } catch (Exception e) {
                        Log.Error("[UI] ValidateOrder: Error in UI Layer: " + e.Message, e);
                        await callback.ExecuteAsync(WebGuiResponse.Err("Validate Order", e));
                    } finally {
                        Log.Info(string.Format("SYSEVT|{0}|END|VALIDATE|{1}|{2}", systemEventId, merchant?.MerchantId,
                            orderId));
                        quickbooks?.Disconnect();
                        merchant?.DisconnectQuickBooks();
                        InMemoryLog4NetAppender.DelayRunning = false;
                    }
                }
            });
        }

        public void ImportOrdersAsync(string json, IJavascriptCallback callback) {
            Log.Debug("[UI] Calling->ImportOrders()");

            // The JSON is parsed here on the calling thread, so a malformed list throws to the
            // caller and no callback is sent.
            List<string> ordersToImport = JsonConvert.DeserializeObject<List<string>>(json);
            HashSet<string> ordersMap = new HashSet<string>(ordersToImport);
            Task.Run(async () => {
                using (callback) {
                    MerchantVo merchant = null;
                    bool ordersHaveChangedSoReSaveThem = false;
                    List<RestOrder> orders = null;
                    try {
                        InMemoryLog4NetAppender.DelayRunning = true;
                        merchant = GetActiveMerchant();

                        orders = AppData.GetOrdersNeedingExporting(merchant.MerchantId);
                        Log.Debug(string.Format("[UI] ImportOrders: There are {0} possible orders to import for merchant {1}.",
                            orders.Count, merchant.MerchantId));
                        ImportService importService = new ImportService(merchant);

                        // The loop walks a copy made by ToList because a successful order is
                        // removed from the live list inside the loop, and removing from the list
                        // being enumerated would throw on the next step.
                        foreach (RestOrder order in orders.ToList()) {
                            bool removeOrder = false;
                            bool incrementProgress = true;
                            Log.Debug("[UI] ImportOrders: Examining Order " + order.OrderId + ".");
                            // Orders that were not selected, or not marked valid by the last
                            // validation, are skipped without any message to the UI.
                            if (!ordersMap.Contains(order.OrderId) || order.Validated == false) {
                                Log.Debug("[UI] ImportOrders: Skipping Order " + order.OrderId + " because it was not selected by user.");
                                continue;
                            }

                            int systemEventId = AppData.GetSystemEventId();
                            Log.Info(string.Format("SYSEVT|{0}|BEGIN|IMPORT|{1}|{2}", systemEventId, merchant.MerchantId,
                                order.OrderId));
                            try {
                                Log.Debug("[UI] ImportOrders: Order " + order.OrderId + " was selected for import. Beginning import.");

                                try {
                                    //recheck order for changes since the user validation task.
                                    order.MappingIssues.Clear();
                                    MappingService mappingService = new MappingService(merchant, order);
                                    bool validationResult = mappingService.Validate();
                                    order.Validated = validationResult;
                                    Log.Debug(string.Format("[UI] ImportOrders: Validation result: {0}. ", validationResult) +
                                              string.Format("Found {0} mapping issues with order {1}.", order.MappingIssues.Count,
                                                  order.OrderId));
                                    foreach (MappingIssue issue in order.MappingIssues) {
                                        Log.Debug(issue);
                                    }

                                    if (order.Validated) {
                                        // we can import orders that have valid mapping issues.
                                        bool success = await importService.ImportOrdersAsync(order);
                                        Log.Debug(string.Format("[UI] ImportOrders: Order {0} result {1}", order.OrderId, success));
                                        if (success) {
                                            Log.Debug(
                                                "[UI] ImportOrders: Order " + order.OrderId +
                                                ": Attempting to notify BriroRen servers that order was imported.");
                                            success =
                                                await
                                                    BriroRenService.GetServiceForAccount(merchant.Account, merchant.WebProxy)
                                                        .MarkExportedAsync(order.OrderId);
                                            if (success) {
                                                Log.Debug("[UI] ImportOrders: Order " + order.OrderId +
                                                          " SUCCESS! Marking it for removal.");
                                                orders.Remove(order); //remove the order from orders needing exporting.
                                                removeOrder = true;
                                                ordersHaveChangedSoReSaveThem = true;
                                            }
                                            else {
                                                Log.Debug("[UI] ImportOrders: Order " + order.OrderId +
                                                          " failed to notify BriroRen servers.");
                                            }
                                        }
                                        else {
                                            Log.Debug("[UI] ImportOrders: Order " + order.OrderId + " failed to import.");
                                        }
                                    }
                                    else {
                                        Log.Warn("[UI] ImportOrders: Order " + order.OrderId + " failed validation. Import aborted.");
                                        // When an order fails its recheck, no message is sent for
                                        // it. The UI only gets a row update or a REMOVE for orders
                                        // that made progress.
                                        incrementProgress = false; //prevent the import process from being shown as progressed.  Only successful import of orders should increment the progress.
                                    }
                                } catch (Exception e) {
                                    Log.Error("[UI] ImportOrders: Error during import routine for order [" + order.OrderId + "]", e);
                                    // This rethrows with the order id in the message. The outer
                                    // catch then ends the whole batch, so later selected orders
                                    // are not tried in this run, and the finally below still logs
                                    // the END event for this order.
                                    throw new Exception("Error importing order [" + order.OrderId + "]: " + e.Message);
                                }

                                if (removeOrder) {
                                    //speciall command to inform the UI that the row should be removed from the grid.
                                    await callback.ExecuteAsync("REMOVE " + order.OrderId);
                                }
                                else if (incrementProgress) {
                                    //update the grid with what was imported to QBO.
                                    string response = WebGuiResponse.Good(order);
                                    await callback.ExecuteAsync(response);
                                }
                            } finally {
                                Log.Info(string.Format("SYSEVT|{0}|END|IMPORT|{1}|{2}", systemEventId, merchant.MerchantId,
                                    order.OrderId));
                            }
                        }
                        // This plain "DONE" tells the UI the batch is over. It is sent only when
                        // no exception reached the outer catch, which sends an error response
                        // instead.
                        await callback.ExecuteAsync("DONE");
                    } catch (Exception e) {
                        Log.Error("[UI] ImportOrders: Error in UI Layer: " + e.Message, e);
                        await callback.ExecuteAsync(WebGuiResponse.Err("Import Orders", e));
                    } finally {
                        merchant?.DisconnectQuickBooks();
                        InMemoryLog4NetAppender.DelayRunning = false;

                        // The store is only rewritten when at least one order was removed.
                        // Validation flags changed during this run are kept in the in-memory list
                        // only. If GetActiveMerchant threw, this flag is still false, so the null
                        // merchant and orders are never touched here.
                        if (ordersHaveChangedSoReSaveThem) {
                            Log.Debug(string.Format("[UI] Orders have changed.  Re-saving {0} to the local database.", orders.Count));
                            AppData.SetOrdersNeedingExporting(merchant.MerchantId, orders);
                            MerchantDao.InsertUpdateOrders(merchant.MerchantId, orders);
                        }
                    }
                }
            });
        }


        public void ImportOrderAsync(string orderId, IJavascriptCallback callback) {
            Log.Debug("[UI] Calling->ImportOrder()");
            Task.Run(async () => {
                using (callback) {
                    int systemEventId = AppData.GetSystemEventId();
                    MerchantVo merchant = null;
                    try {
                        InMemoryLog4NetAppender.DelayRunning = true;
                        merchant = GetActiveMerchant();
                        // The order comes from the app cache. No null check is made before the
                        // order id is read below.
                        RestOrder order = AppData.GetOrder(merchant.MerchantId, orderId);

                        ImportService importService = new ImportService(merchant);

                        Log.Debug("[UI] ImportOrders: Examining Order " + order.OrderId + ".");
                        Log.Info(string.Format("SYSEVT|{0}|BEGIN|IMPORT|{1}|{2}", systemEventId, merchant.MerchantId, order.OrderId));

                        //recheck order for changes since the user validation task.
                        order.MappingIssues.Clear();
                        MappingService mappingService = new MappingService(merchant, order);
                        bool validationResult = mappingService.Validate();
                        order.Validated = validationResult;
                        Log.Debug(string.Format("[UI] ImportOrders: Validation result: {0}. ", validationResult) +
                                  string.Format("Found {0} mapping issues with order {1}.", order.MappingIssues.Count, order.OrderId));
                        foreach (MappingIssue issue in order.MappingIssues) {
                            Log.Debug(issue);
                        }

                        if (order.Validated) {
                            // we can import orders that have valid mapping issues.
                            bool success = await importService.ImportOrdersAsync(order);
                            Log.Debug(string.Format("[UI] ImportOrders: Order {0} result {1}", order.OrderId, success));
                            if (success) {
                                Log.Debug("[UI] ImportOrders: Order " + order.OrderId +
                                          ": Attempting to notify BriroRen servers that order was imported.");
                                success =
                                    await
                                        BriroRenService.GetServiceForAccount(merchant.Account, merchant.WebProxy)
                                            .MarkExportedAsync(order.OrderId);
                                if (success) {
                                    Log.Debug("[UI] ImportOrders: Order " + order.OrderId + " SUCCESS! Marking it for removal.");
                                    // In this single-order path, a failed import or a failed
                                    // export mark is thrown as an error, so the UI gets an Err
                                    // response, unlike the batch path, which only logs. If the
                                    // import succeeded but the mark failed, the order is already
                                    // in QuickBooks and still stays in the cache.
                                    AppData.RemoveOrder(merchant.MerchantId, order);
                                    MerchantDao.InsertUpdateOrders(merchant.MerchantId, AppData.GetOrdersNeedingExporting(merchant.MerchantId));
                                    await callback.ExecuteAsync("REMOVE " + order.OrderId);
                                }
                                else {
                                    Log.Debug("[UI] ImportOrders: Order " + order.OrderId +
                                              " failed to notify BriroRen servers.");
                                    throw new Exception("Order " + order.OrderId +
                                                        " was imported to QuickBooks, but failed to notify BriroRen servers.");
                                }
                            }
                            else {
                                Log.Debug("[UI] ImportOrders: Order " + order.OrderId + " failed to import.");
                                throw new Exception("Order " + order.OrderId + " failed to import for unknown reason.");
                            }
                        }
                        else {
                            // A failed recheck sends the order back with its mapping issues.
                            Log.Warn("[UI] ImportOrders: Order " + order.OrderId + " failed validation. Import aborted.");
                            await callback.ExecuteAsync(WebGuiResponse.Good(order));
                        }
                    } catch (Exception e) {
                        Log.Error("[UI] ImportOrders: Error during import routine for order [" + orderId + "]", e);
                        await callback.ExecuteAsync(WebGuiResponse.Err("Import Order", e));
                    } finally {
                        Log.Info(string.Format("SYSEVT|{0}|END|IMPORT|{1}|{2}", systemEventId, merchant?.MerchantId, orderId));
                        merchant?.DisconnectQuickBooks();
                        InMemoryLog4NetAppender.DelayRunning = false;
                    }
                }
            });
        }

        public void ConnectToQuickBooksAsync(IJavascriptCallback callback) {
            Log.Debug("[UI] Calling->ConnectToQuickBooks()");
            Task.Run(async () => {
                using (callback) {
                    QuickbooksService quickbooks = null;
                    try {
                        // This connects only to check that QuickBooks can be reached, and then
                        // closes the connection.
                        quickbooks = QuickbooksService.GetActiveQuickbooksService();
                        string response = WebGuiResponse.Good();
                        await callback.ExecuteAsync(response);
                    } catch (Exception e) {
                        Log.Error("[UI] ConnectToQuickBooks: Error in UI Layer: " + e.Message, e);
                        await callback.ExecuteAsync(WebGuiResponse.Err("Connect to QuickBooks", e));
                    } finally {
                        quickbooks?.Disconnect();
                    }
                }
            });
        }

        public void SpawnHelpAsync(IJavascriptCallback callback) {
            Log.Debug("[UI] Calling->SpawnHelp()");
            Task.Run(async () => {
                using (callback) {
                    try {
                        // Process.Start with a URL opens it in the default browser.
                        Process.Start("https://docs.example/wiki/display/doc/DalbeVik");
                        string response = WebGuiResponse.Good();
                        await callback.ExecuteAsync(response);
                    } catch (Exception e) {
                        Log.Error("[UI] SpawnHelp: Error in UI Layer: " + e.Message, e);
                        await callback.ExecuteAsync(WebGuiResponse.Err("Open Help", e));
                    }
                }
            });
        }

        public void SpawnViewOrderAsync(string orderId, IJavascriptCallback callback) {
            Log.Debug("[UI] Calling->SpawnViewOrderAsync()");
            Task.Run(async () => {
                using (callback) {
                    try {
                        // The order id is added to the query string as it is given.
                        Process.Start(@"https://orders.example/cgi-bin/review?ORDERID=" + orderId);
                        string response = WebGuiResponse.Good();
                        await callback.ExecuteAsync(response);
                    } catch (Exception e) {
                        Log.Error("[UI] SpawnViewOrder: Error in UI Layer: " + e.Message, e);
                        await callback.ExecuteAsync(WebGuiResponse.Err("View Order", e));
                    }
                }
            });
        }


        public void GetCustomerComparisonAsync(string orderId, string quickbooksCode, IJavascriptCallback callback) {
            Task.Run(async () => {
                using (callback) {
                    QuickbooksService quickbooks = null;
                    MerchantVo merchant = null;
                    try {
                        string activeMerchant = MerchantDao.GetActiveMerchant();
                        // Only null is checked, so an empty active merchant goes on to a cache
                        // lookup, which finds no order.
                        if (activeMerchant == null) {
                            string response =
                                WebGuiResponse.Bad(
                                    "An account needs to be set active to continue.  Please click on the Accounts link at the top of the screen and select an Account.");
                            await callback.ExecuteAsync(response);
                            return;
                        }
                        RestOrder order = AppData.GetOrdersNeedingExporting(activeMerchant).Find(ro => ro.OrderId == orderId);
                        if (order == null) {
                            string response = WebGuiResponse.Bad("Order " + orderId + " was not found in the system.");
                            await callback.ExecuteAsync(response);
                            return;
                        }

                        // The QuickBooks service is opened only after the order is known to exist,
                        // so a missing order costs no connection. The merchant connection opened
                        // later is closed in finally as well.
                        quickbooks = QuickbooksService.GetActiveQuickbooksService();
                        ICustomerRet customer = quickbooks.QueryCustomer(quickbooksCode);
                        if (customer == null) {
                            string response = WebGuiResponse.Bad("The desired customer was not found in the system.");
                            await callback.ExecuteAsync(response);
                            return;
                        }

                        merchant = GetActiveMerchant();
                        CustomerFormattedFields cff = new CustomerFormattedFields(order, merchant.Settings);
                        CustomerComparison customerComparison = new CustomerComparison(orderId, quickbooksCode, cff, customer);
                        string responseCustomer = WebGuiResponse.Good(customerComparison);
                        await callback.ExecuteAsync(responseCustomer);
                    } catch (Exception e) {
                        Log.Error("[UI] CustomerComparison: Error in UI Layer: " + e.Message, e);
                        await callback.ExecuteAsync(WebGuiResponse.Err("Get Customer Comparison", e));
                    } finally {
                        merchant?.DisconnectQuickBooks();
                        quickbooks?.Disconnect();
                    }
                }
            });
        }

        public void CreateNewCustomerAsync(string orderId, IJavascriptCallback callback) {
            Task.Run(async () => {
                using (callback) {
                    MerchantVo merchant = null;
                    try {
                        merchant = GetActiveMerchant();
                        SettingsVo settings = MerchantDao.GetSettings(merchant.MerchantId);

                        // The order is looked up in the in-memory cache only, so an order missing
                        // from memory is reported as not found even when it is in the database.
                        RestOrder order = AppData.GetOrdersNeedingExporting(merchant.MerchantId).Find(ro => ro.OrderId == orderId);
                        if (order == null) {
                            string response = WebGuiResponse.Bad("Order " + orderId + " was not found in the system.");
                            await callback.ExecuteAsync(response);
                            return;
                        }

                        MappingService mappingService = new MappingService(merchant, order);
                        CustomerFormattedFields cff = new CustomerFormattedFields(order, merchant.Settings);
                        IQBIDType newCustomerId = merchant.Quickbooks.AddCustomer(cff, mappingService.GetCustomerTaxCode(),
                            mappingService.LookupLegacyTaxListID(), settings.ImportCustomerInformationByCompany, null,
                            mappingService.GetCreditCardInfo(), settings.FirstMLast, merchant.Mapping.FindDefaultCustomerTerms(merchant.Settings.DefaultCustomerTerms), merchant.Mapping.FindDefaultCustomerType(merchant.Settings.DefaultCustomerType));

                        bool refreshOrders = false;
                        bool suggestRevalidate = false;

                        // A null id means QuickBooks did not create the customer. The flags then
                        // stay false and the order is left as it was.
                        if (newCustomerId != null) {
                            //389 change the order in memory as well so that we don't have to essentially double process here.
                            order.CustomerListId = newCustomerId.GetValue();

                            refreshOrders = true;
                            // Only customer-match issues are cleared. Other issues on the order
                            // are kept, and Validated is not changed here, so the user still has
                            // to validate or import again.
                            foreach (MappingIssue mappingIssue in order.MappingIssues) {
                                if (mappingIssue?.SuggestedResolution ==
                                    MappingIssue.Resolution.ReviewCustomerFuzzyMatch ||
                                    mappingIssue?.SuggestedResolution == MappingIssue.Resolution.ReviewCustomerNoMatch) {
                                    mappingIssue.Message = "Resolved by adding customer.  Please try importing again.";
                                    mappingIssue.SuggestedResolution = MappingIssue.Resolution.None;
                                    mappingIssue.QuickbooksCode = null;
                                    mappingIssue.BriroRenOid = null;
                                }
                            }


                            // This looks for any other cached order that still has a
                            // customer-match issue. If there is one, the UI suggests validating
                            // again, since the new customer may resolve it.
                            RestOrder customerIssueOrder = AppData.GetOrdersNeedingExporting(merchant.MerchantId).Find(
                                ro => ro.OrderId != orderId &&
                                      ro.MappingIssues.Find( mi => mi.SuggestedResolution == MappingIssue.Resolution.ReviewCustomerFuzzyMatch || mi.SuggestedResolution == MappingIssue.Resolution.ReviewCustomerNoMatch) != null);

                            suggestRevalidate = customerIssueOrder != null;
                        }

                        string responseMapping =
                            WebGuiResponse.Good(new CustomerMappingResponse
                                {RefreshOrders = refreshOrders, SuggestRevalidate = suggestRevalidate});
                        await callback.ExecuteAsync(responseMapping);
                    } catch (Exception e) {
                        Log.Error("[UI] CreateNewCustomer: Error in UI Layer: " + e.Message, e);
                        await callback.ExecuteAsync(WebGuiResponse.Err("Create New Customer", e));
                    } finally {
                        merchant?.DisconnectQuickBooks();
                    }
                }
            });
        }

        public void MapToExistingCustomerAsync(string orderId, string quickbooksCode, IJavascriptCallback callback) {
            Task.Run(async () => {
                using (callback) {
                    try {
                        string activeMerchant = MerchantDao.GetActiveMerchant();
                        if (activeMerchant == null) {
                            string response =
                                WebGuiResponse.Bad("An account needs to be set active to continue.  Please click on the Accounts link at the top of the screen and select an Account.");
                            await callback.ExecuteAsync(response);
                            return;
                        }

                        RestOrder order = AppData.GetOrdersNeedingExporting(activeMerchant).Find(ro => ro.OrderId == orderId);
                        if (order == null) {
                            string response = WebGuiResponse.Bad("Order " + orderId + " was not found in the system.");
                            await callback.ExecuteAsync(response);
                            return;
                        }

                        //389 change the order in memory as well so that we don't have to essentially double process here.
                        order.CustomerListId = quickbooksCode;

                        foreach (MappingIssue mappingIssue in order.MappingIssues) {
                            if (mappingIssue?.SuggestedResolution == MappingIssue.Resolution.ReviewCustomerFuzzyMatch ||
                                mappingIssue?.SuggestedResolution == MappingIssue.Resolution.ReviewCustomerNoMatch) {
                                mappingIssue.Message = "Resolved by adding customer.  Please try importing again.";
                                mappingIssue.SuggestedResolution = MappingIssue.Resolution.None;
                                mappingIssue.QuickbooksCode = null;
                                mappingIssue.BriroRenOid = null;
                            }
                        }

                        string responseMapping =
                            WebGuiResponse.Good(new CustomerMappingResponse {RefreshOrders = true, SuggestRevalidate = false});
                        await callback.ExecuteAsync(responseMapping);
                    } catch (Exception e) {
                        Log.Error("[UI] MapToExistingCustomer: Error in UI Layer: " + e.Message, e);
                        await callback.ExecuteAsync(WebGuiResponse.Err("Map to Existing Customer", e));
                    }
                }
            });
        }

        public void UpdateExistingCustomerAsync(string orderId, string quickbooksCode, IJavascriptCallback callback) {
            Task.Run(async () => {
                using (callback) {
                    MerchantVo merchant = null;
                    try {
                        merchant = GetActiveMerchant();
                        SettingsVo settings = MerchantDao.GetSettings(merchant.MerchantId);

                        // The active merchant is read again here, but GetActiveMerchant above has
                        // already used the same id to open a QuickBooks connection. That
                        // connection is closed by the finally block.
                        string activeMerchant = MerchantDao.GetActiveMerchant();
                        if (activeMerchant == null) {
                            string response =
                                WebGuiResponse.Bad("An account needs to be set active to continue.  Please click on the Accounts link at the top of the screen and select an Account.");
                            await callback.ExecuteAsync(response);
                            return;
                        }

                        RestOrder order = AppData.GetOrdersNeedingExporting(activeMerchant).Find(ro => ro.OrderId == orderId);
                        if (order == null) {
                            string response = WebGuiResponse.Bad("Order " + orderId + " was not found in the system.");
                            await callback.ExecuteAsync(response);
                            return;
                        }

                        MappingService mappingService = new MappingService(merchant, order);
                        CustomerFormattedFields cff = new CustomerFormattedFields(order, merchant.Settings);
                        // This overwrites the existing QuickBooks customer with the order's
                        // formatted fields, then points the cached order at that customer.
                        merchant.Quickbooks.UpdateCustomer(quickbooksCode, cff, mappingService.GetCustomerTaxCode(),
                            mappingService.LookupLegacyTaxListID(), settings.ImportCustomerInformationByCompany, null,
                            mappingService.GetCreditCardInfo(), settings.FirstMLast, merchant.Mapping.FindDefaultCustomerTerms(merchant.Settings.DefaultCustomerTerms), merchant.Mapping.FindDefaultCustomerType(merchant.Settings.DefaultCustomerType));

                        //389 change the order in memory as well so that we don't have to essentially double process here.
                        order.CustomerListId = quickbooksCode;

                        foreach (MappingIssue mappingIssue in order.MappingIssues) {
                            if (mappingIssue?.SuggestedResolution == MappingIssue.Resolution.ReviewCustomerFuzzyMatch ||
                                mappingIssue?.SuggestedResolution == MappingIssue.Resolution.ReviewCustomerNoMatch) {
                                mappingIssue.Message = "Resolved by adding customer.  Please try importing again.";
                                mappingIssue.SuggestedResolution = MappingIssue.Resolution.None;
                                mappingIssue.QuickbooksCode = null;
                                mappingIssue.BriroRenOid = null;
                            }
                        }

                        string responseMapping =
                            WebGuiResponse.Good(new CustomerMappingResponse { RefreshOrders = true, SuggestRevalidate = false });
                        await callback.ExecuteAsync(responseMapping);
                    } catch (Exception e) {
                        Log.Error("[UI] MapToExistingCustomer: Error in UI Layer: " + e.Message, e);
                        await callback.ExecuteAsync(WebGuiResponse.Err("Map to Existing Customer", e));
                    } finally {
                        merchant?.DisconnectQuickBooks();
                    }
                }
            });
        }

        public void GetVendorListAsync(IJavascriptCallback callback) {
            Task.Run(async () => {
                using (callback) {
                    QuickbooksService quickbooks = null;
                    try {
                        string activeMerchant = MerchantDao.GetActiveMerchant();
                        string defaultTaxAgency = AppData.GetImportSalesTaxToThisAgency(activeMerchant);
                        quickbooks = QuickbooksService.GetActiveQuickbooksService();
                        // Vendors are matched to the saved default agency without regard to case.
                        // A null or empty default selects none.
                        List<Vendor> vendorList = quickbooks.QueryVendorList().Select(qbVendor => new Vendor {
                            VendorName = qbVendor.Name,
                            Selected = qbVendor.Name.EqualsIgnoreCase(defaultTaxAgency)
                        }).ToList();

                        // A blank first entry lets the UI show no agency selected. It is always
                        // not selected.
                        vendorList.Insert(0, new Vendor {
                            VendorName = "",
                            Selected = false
                        });
                        await
                            callback.ExecuteAsync(
                                WebGuiResponse.Good(new VendorListResponse {
                                    VendorList = vendorList
                                }));
                    } catch (Exception e) {
                        Log.Error("[UI] GetVendorList: Error in UI Layer: " + e.Message, e);
                        await callback.ExecuteAsync(WebGuiResponse.Err("Get Tax Vendor List", e));
                    } finally {
                        quickbooks?.Disconnect();
                    }
                }
            });
        }

        public void AddSalesTaxAsync(string orderId, string taxCode, string taxRate, bool defaultToThisAgency, string vendorName, IJavascriptCallback callback) {
            Task.Run(async () => {
                using (callback) {
                    MerchantVo merchant = null;
                    try {
                        merchant = GetActiveMerchant();
                        SettingsVo settings = MerchantDao.GetSettings(merchant.MerchantId); 
                        RestOrder order =
                            AppData.GetOrdersNeedingExporting(merchant.MerchantId).Find(ro => ro.OrderId == orderId);
                        if (order == null) {
                            string response = WebGuiResponse.Bad("Order " + orderId + " was not found in the system.");
                            await callback.ExecuteAsync(response);
                            return;
                        }

                        // The default agency is saved before QuickBooks is called, so it stays set
                        // even if adding the tax fails.
                        if (defaultToThisAgency) AppData.SetImportSalesTaxToThisAgency(merchant.MerchantId, vendorName);

                        List<QuickbooksVendor> vendorList = merchant.Quickbooks.QueryVendorList();

                        QuickbooksSalesTax salesTax = new QuickbooksSalesTax {Name = taxCode};
                        if (!settings.UseDefaultItemDescriptions)
                            salesTax.Description = salesTax.Name;
                        // decimal.Parse uses the current culture and throws on empty or malformed
                        // text. The outer catch turns that into an error response.
                        salesTax.TaxRate = decimal.Parse(taxRate);
                        // The vendor match is exact and case-sensitive. If no vendor matches,
                        // FirstOrDefault gives null and the tax is added with no vendor reference.
                        salesTax.TaxVendorRefListId =
                            vendorList.Where(vendor => vendor.Name.Equals(vendorName)).Select(
                                vendor => vendor.ListId).FirstOrDefault();

                        Log.Debug(string.Format("[UI] AddSalesTax: Adding the following to QuickBooks: {0}", salesTax));
                        string listId = merchant.Quickbooks.AddSalesTax(salesTax);
                        Log.Debug(string.Format("[UI] AddSalesTax: QuickBooks returned the following list ID: {0}->{1}",
                            salesTax, listId));

                        // 389 need to refresh the cached copy of the qb look up info
                        GetLookupData(true);

                        bool refreshOrders = false;
                        bool suggestRevalidate = false;

                        if (listId != null) {
                            refreshOrders = true;

                            // 389 clear out mapping issues on any transaction that used this tax rate. It is now mapped.
                            List<RestOrder> affectedOrders =
                                AppData.GetOrdersNeedingExporting(merchant.MerchantId)
                                    .FindAll(
                                        ro =>
                                            ro.MappingIssues.Find(
                                                mi =>
                                                    mi.SuggestedResolution ==
                                                    MappingIssue.Resolution.CreateQuickBooksTaxAccountingCode &&
                                                    mi.BriroRenOid == taxCode) != null);
                            Log.Debug(string.Format("[UI] AddSalesTax: Found {0} orders affected by taxCode [{1}]", affectedOrders.Count, taxCode));
                            // The UI suggests validating again only when more than one order was
                            // affected. A single affected order is the one being fixed, and its
                            // issue is cleared below.
                            if (affectedOrders.Count > 1) suggestRevalidate = true;

                            foreach (RestOrder affectedOrder in affectedOrders) {
                                foreach (MappingIssue mappingIssue in affectedOrder.MappingIssues) {
                                    // Every create-tax-code issue on an affected order is cleared,
                                    // including issues for other tax codes on that same order.
                                    if (mappingIssue?.SuggestedResolution ==
                                        MappingIssue.Resolution.CreateQuickBooksTaxAccountingCode) {
                                        mappingIssue.Message = "Resolved by adding tax code.";
                                        mappingIssue.SuggestedResolution = MappingIssue.Resolution.None;
                                        mappingIssue.QuickbooksCode = null;
                                        mappingIssue.BriroRenOid = null;
                                    }
                                }
                            }
                        }

                        string responseTax = WebGuiResponse.Good(new AddTaxResponse {
                            RefreshOrders = refreshOrders,
                            SuggestRevalidate = suggestRevalidate
                        });
                        await callback.ExecuteAsync(responseTax);
                    } catch (Exception e) {
                        Log.Error("[UI] AddSalesTax: Error in UI Layer: " + e.Message, e);
                        await callback.ExecuteAsync(WebGuiResponse.Err("Add Sales Tax", e));
                    } finally {
                        merchant?.DisconnectQuickBooks();
                    }
                }
            });
        }


        /// <summary>
        /// This builds a MerchantVo with an open QuickBooks connection that the caller owns. Every
        /// caller closes it through DisconnectQuickBooks in a finally block. Unlike GetLookupData,
        /// settings are not defaulted here, so missing settings throw at the region check.
        /// </summary>
        private static MerchantVo GetActiveMerchant() {
            string merchantId = MerchantDao.GetActiveMerchant();
            MerchantAccountVo account = MerchantDao.GetMerchantAccount(merchantId);
            SettingsVo settings = MerchantDao.GetSettings(merchantId);
            ProxySettingsVo proxySettings = MerchantDao.GetProxySettings();
            MerchantVo merchant = new MerchantVo(merchantId, account, settings, proxySettings);
            QuickbooksService quickbooks = new QuickbooksService(settings.CanadianVersion ? "CA" : "US");
            // The connection is opened before the lookup data is loaded. If loading throws, it is
            // closed here, since no caller receives the open service.
            quickbooks.Connect();
            // Cached mappings are used when they exist, so this does not reload from QuickBooks
            // each time. The lookup opens its own short session when it has to load.
            MappingVo mapping;
            try {
                mapping = GetLookupData(false);
            } catch {
                quickbooks.Disconnect();
                throw;
            }
            merchant.Mapping = mapping;
            merchant.Quickbooks = quickbooks;
            return merchant;
        }
    }
}
