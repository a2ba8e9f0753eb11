/*
 * Drives the BriroRen-facing jobs of WebGuiService end to end against the replacement server
 * running in the test process. The jobs covered are accounts, token refresh, settings, order
 * download and marking, support cases and log shipping. The server starts once for the fixture.
 * Each test points MerchantDao at its own database file named after the test and clears the cached
 * DEMO1 orders, so one test's results do not reach the next. Every job reports through a callback,
 * and Call collects what it sent and requires exactly one answer. Logging and the server URL are
 * process-wide, so tests that change them put them back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using CefSharp;
using log4net;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using DalbeVik.DAO;
using DalbeVik.Services;
using DalbeVik.ValueObjects;

namespace DalbeVik
{
    /// <summary>
    /// The BriroRen jobs through WebGuiService against the replacement server, each test on a new
    /// store.
    /// </summary>
    [TestFixture]
    internal class BriroRenSideTest
    {
        /// <summary>
        /// One service instance serves every test; the separation between tests comes from the
        /// database name, not from a new service.
        /// </summary>
        private readonly WebGuiService _service = new WebGuiService();
        private string _databaseName;

        [OneTimeSetUp]
        public void StartServer()
        {
            // Remembers the database name in use before this fixture so the one-time teardown can
            // put it back for later fixtures.
            _databaseName = MerchantDao.DatabaseName;
            BriroRenTestServer.StartFresh();
        }

        [OneTimeTearDown]
        public void RestoreStore()
        {
            MerchantDao.DatabaseName = _databaseName;
        }

        [SetUp]
        public void NewStore()
        {
            // Each test gets a database file named after the test, so two tests never share one.
            MerchantDao.DatabaseName = "briroren-" + TestContext.CurrentContext.Test.Name + ".db";
            // AppData holds downloaded orders in memory apart from the database, so DEMO1's list
            // is cleared as well as switching the file.
            AppData.SetOrdersNeedingExporting("DEMO1", null);
        }

        private static string Call(Action<IJavascriptCallback> call)
        {
            // Single throws unless the job sent exactly one message to the callback, so a missing
            // or repeated answer fails the test.
            return RecordingCallback.Run(call).Single();
        }

        private string AddAccount(string code)
        {
            return Call(cb => _service.ExchangeAuthenticationCodeSync(code, cb));
        }

        private string Download()
        {
            return Call(cb => _service.DownloadOrdersAsync(cb));
        }

        private static List<string> OrderIds(string answer)
        {
            // Reads Payload as an array of orders and keeps each order_id in the order the answer
            // lists them, for example ["DEMO1-1001", "DEMO1-1002"].
            return JObject.Parse(answer)["Payload"].Select(order => (string)order["order_id"]).ToList();
        }

        [Test]
        public void AddAccount_FirstBecomesActive_WrongCodeReported()
        {
            // A rejected code comes back as a message quoting the server's invalid_grant, and the
            // next line checks that no account was stored for it.
            StringAssert.Contains("Authorization Failed with the following: invalid_grant", AddAccount("WRONG-CODE"));
            Assert.IsEmpty(MerchantDao.GetMerchantAccounts());
            StringAssert.Contains("DEMO1 was added or updated.", AddAccount("DEMO1-CODE"));
            // The second account is added while DEMO1 is active and must not take its place.
            AddAccount("DEMO2-CODE");
            Assert.AreEqual("DEMO1", MerchantDao.GetActiveMerchant());
        }

        [Test]
        public void Accounts_ListActivateDelete()
        {
            AddAccount("DEMO1-CODE");
            AddAccount("DEMO2-CODE");
            Call(cb => _service.SaveActiveMerchantAsync("DEMO2", cb));
            StringAssert.Contains("\"Payload\":\"DEMO2\"", Call(cb => _service.QueryActiveMerchantAsync(cb)));
            StringAssert.Contains("{\"MerchantId\":\"DEMO2\",\"Active\":true}", Call(cb => _service.QueryAccountsAsync(cb)));
            // Deleting the active merchant answers true and leaves no active merchant, whether the
            // store then reports null or an empty string.
            StringAssert.Contains("\"Payload\":true", Call(cb => _service.DeleteAccountAsync("DEMO2", cb)));
            Assert.That(MerchantDao.GetActiveMerchant(), Is.Null.Or.Empty);
        }

        [Test]
        public void RefreshAllAccessTokens_NewTokenWorks()
        {
            AddAccount("DEMO1-CODE");
            string old = MerchantDao.GetMerchantAccount("DEMO1").AccessToken;
            // The refresh runs in the background without a callback, so the assertion polls every
            // 100 ms for up to 10 s until the stored token differs.
            BriroRenService.RefreshAllAccessTokensAsync();
            Assert.That(() => MerchantDao.GetMerchantAccount("DEMO1").AccessToken, Is.Not.EqualTo(old).After(10000, 100));
            // Downloading after the refresh shows that the server accepts the new token.
            CollectionAssert.Contains(OrderIds(Download()), "DEMO1-1001");
        }

        [Test]
        public void Settings_SavedForActiveMerchantWithAnnouncementLevel()
        {
            AddAccount("DEMO1-CODE");
            // The payload names another merchant, yet the query below shows the settings under
            // DEMO1, the active merchant.
            Call(cb => _service.SaveSettingsAsync("{\"MerchantId\":\"OTHER\",\"ManualImport\":true}", cb));
            _service.SaveAnnouncementLevelAsync("all");
            // Contains matches one fixed substring, so this also checks that the serialised
            // settings list MerchantId, AnnouncementLevel and ManualImport in that order.
            StringAssert.Contains("{\"MerchantId\":\"DEMO1\",\"AnnouncementLevel\":\"all\",\"ManualImport\":true",
                Call(cb => _service.QuerySettingsAsync(cb)));
        }

        [Test]
        public void ProxySettings_SavedAndRead()
        {
            Call(cb => _service.SaveProxySettingsAsync("{\"UseProxyServer\":true,\"ProxyServerAddress\":\"127.0.0.1\",\"ProxyServerPort\":3128}", cb));
            // The answer carries the saved address and port, followed by a WebProxy object built
            // from them.
            StringAssert.Contains("\"ProxyServerAddress\":\"127.0.0.1\",\"ProxyServerPort\":3128,\"WebProxy\":{",
                Call(cb => _service.QueryProxySettingsAsync(cb)));
        }

        [Test]
        public void DownloadOrders_CachedOrdersLoadAfterRestart()
        {
            AddAccount("DEMO1-CODE");
            StringAssert.Contains("\"Flags\":{\"validate\":false}", Download());
            // With the in-memory list emptied, the orders below can only come from the store the
            // download wrote.
            AppData.SetOrdersNeedingExporting("DEMO1", null);
            CollectionAssert.AreEqual(new[] { "DEMO1-1001", "DEMO1-1002", "DEMO1-1003" },
                OrderIds(Call(cb => _service.LoadCachedOrdersAsync(cb))));
        }

        [Test]
        public void MarkAsImported_OrderLeavesOnlyWhenServerConfirms()
        {
            AddAccount("DEMO1-CODE");
            Download();
            // Copy of the downloaded list, taken before marking, so the marked order can be put
            // back into the cache further down.
            var downloaded = AppData.GetOrdersNeedingExporting("DEMO1").ToList();
            string[] rest = { "DEMO1-1001", "DEMO1-1002" };
            // The answer lists the orders still waiting after the mark, and the download that
            // follows checks that the server dropped DEMO1-1003 as well.
            CollectionAssert.AreEqual(rest, OrderIds(Call(cb => _service.MarkAsImportedAsync("[\"DEMO1-1003\"]", cb))));
            CollectionAssert.AreEqual(rest, OrderIds(Download()));
            // The server refuses a second mark, so the order stays.
            AppData.SetOrdersNeedingExporting("DEMO1", downloaded);
            CollectionAssert.Contains(OrderIds(Call(cb => _service.MarkAsImportedAsync("[\"DEMO1-1003\"]", cb))), "DEMO1-1003");
        }

        [Test]
        public void SupportCase_ServerHoldsFieldsSettingsAndLog()
        {
            AddAccount("DEMO1-CODE");
            // The non-ASCII character lets the last check show that the log text reaches the
            // server unchanged.
            File.WriteAllText(Path.Combine(App.DbDirectory, "dalbevik_v5.log.txt"), "a line é\n");
            string answer = Call(cb => _service.SupportCase("jane@example.com", "Orders are missing", cb));
            // The ticket_id in the answer names the folder where the server stored the case's
            // description, settings and log.
            string folder = Path.Combine(BriroRenTestServer.DataFolder, "support", (string)JObject.Parse(answer)["Payload"]["ticket_id"]);
            Assert.AreEqual("Orders are missing", File.ReadAllText(Path.Combine(folder, "description")));
            StringAssert.StartsWith("Active Merchant: DEMO1", File.ReadAllText(Path.Combine(folder, "settings_file")));
            Assert.AreEqual("a line é\n", File.ReadAllText(Path.Combine(folder, "log_file")));
        }

        [Test]
        public void Logging_LinesHeldWhileDelayedThenSentAndWrittenToLogFile()
        {
            AddAccount("DEMO1-CODE");
            App.ConfigureLogging();
            try
            {
                ILog log = LogManager.GetLogger(typeof(BriroRenSideTest));
                // While DelayRunning is set, the appender keeps the line instead of sending it.
                // The next line, logged after clearing the flag, goes out together with the held
                // one.
                InMemoryLog4NetAppender.DelayRunning = true;
                log.Info("held back");
                InMemoryLog4NetAppender.DelayRunning = false;
                log.Info("sent now");
                string sent = Path.Combine(BriroRenTestServer.DataFolder, "log-messages.txt");
                // Polls until the server's file holds both lines in the order they were logged,
                // each prefixed with the active merchant and a bar.
                Assert.That(() => File.Exists(sent) ? File.ReadAllText(sent) : "",
                    Does.Match("DEMO1\\|.*held back\\s+DEMO1\\|.*sent now").After(10000, 100));
                string folder = (string)JObject.Parse(Call(cb => _service.QueryLogInfo(cb)))["Payload"]["DbDirectory"];
                // Resetting the configuration shuts down log4net's appenders, so the log file is
                // flushed and released before it is read. The reset in finally repeats this when
                // an assertion fails earlier.
                LogManager.GetRepository().ResetConfiguration();
                StringAssert.Contains("sent now", File.ReadAllText(Path.Combine(folder, "dalbevik_v5.log.txt")));
            }
            finally
            {
                LogManager.GetRepository().ResetConfiguration();
            }
        }

        [Test]
        public void Logging_FailedSendLogsOneErrorAndNoMore()
        {
            AddAccount("DEMO1-CODE");
            App.ConfigureLogging();
            // Sends log messages to a path the server does not serve, so every delivery fails.
            Environment.SetEnvironmentVariable("DALBEVIK_BRIROREN_URL", BriroRenTestServer.Url + "/nowhere");
            try
            {
                LogManager.GetLogger(typeof(BriroRenSideTest)).Info("not delivered");
                string logFile = Path.Combine(App.DbDirectory, "dalbevik_v5.log.txt");
                Func<int> errors = () => Regex.Matches(File.ReadAllText(logFile), "Error sending logs to BriroRen").Count;
                // Exactly one error line must appear within 10 s. The extra half-second wait then
                // checks that logging that error did not start another failing send.
                Assert.That(() => errors(), Is.EqualTo(1).After(10000, 100));
                Thread.Sleep(500);
                Assert.AreEqual(1, errors());
            }
            finally
            {
                LogManager.GetRepository().ResetConfiguration();
                Environment.SetEnvironmentVariable("DALBEVIK_BRIROREN_URL", BriroRenTestServer.Url);
            }
        }

        [Test]
        public void NoActiveMerchant_ServerJobsRefused()
        {
            // The new store has no account, so no merchant is active and each of the three jobs
            // answers with Success false.
            foreach (string answer in new[] { Download(), Call(cb => _service.MarkAsImportedAsync("[]", cb)), Call(cb => _service.SupportCase("", "", cb)) })
                StringAssert.Contains("\"Success\":false,\"Message\":\"No active merchant", answer);
        }

        [Test]
        public void RejectedTokenAndServerFailure_ReportedAsErrors()
        {
            // Stores an account by hand with a token the server does not accept, so the download
            // reaches the server and is refused.
            MerchantDao.InsertUpdateMerchantAccount(new MerchantAccountVo { MerchantId = "DEMO1", AccessToken = "revoked" });
            MerchantDao.InsertUpdateActiveMerchant("DEMO1");
            StringAssert.Contains("Invalid or missing authorization token", Download());
            // Exchanging a real code replaces the revoked token for DEMO1, so the failure below
            // comes only from the bad URL.
            AddAccount("DEMO1-CODE");
            Environment.SetEnvironmentVariable("DALBEVIK_BRIROREN_URL", BriroRenTestServer.Url + "/nowhere");
            try
            {
                // The server's 404 is wrapped in a message that names the job and points to
                // support.
                StringAssert.Contains("prevented 'Download Orders' from completing. Please contact BriroRen Support.  Error: BriroRen answered HTTP 404", Download());
            }
            finally
            {
                Environment.SetEnvironmentVariable("DALBEVIK_BRIROREN_URL", BriroRenTestServer.Url);
            }
        }
    }
}
