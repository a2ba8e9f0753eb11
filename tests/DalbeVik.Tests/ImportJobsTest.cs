/*
 * Imports the replacement server's sample orders into a copy of the sample company file. It then
 * checks the records written there, the orders left in the store and the orders the server still
 * lists. Each test starts a new server, a new GUID-named database and a fresh company copy, and
 * clears the cached mappings and orders of both sample merchants. Start adds a merchant, saves its
 * settings, downloads its orders and returns their totals. A test then validates and imports
 * orders and reads the company file back through Sale, Lines and Ref. Import jobs answer "REMOVE
 * id" for an order taken off the list and "DONE" after a batch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CefSharp;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using DalbeVik.DAO;
using DalbeVik.RestObjects;
using DalbeVik.Services;
using DalbeVik.ValueObjects;

namespace DalbeVik
{
    /// <summary>
    /// Importing orders through WebGuiService: the replacement BriroRen server's sample orders into
    /// a fresh copy of the stand-in QuickBooks' sample company, each test on a new server and store.
    /// </summary>
    [TestFixture]
    internal class ImportJobsTest
    {
        /// <summary>
        /// Single-quoted list of the three DEMO1 orders, passed as text to the batch validate and
        /// import jobs.
        /// </summary>
        private const string Demo1OrderIds = "['DEMO1-1001','DEMO1-1002','DEMO1-1003']";
        private readonly WebGuiService _service = new WebGuiService();
        private string _company;

        [SetUp]
        public void NewServerStoreAndCompany()
        {
            // A GUID name gives each test, and each second part of a test, a database no earlier
            // run has used.
            MerchantDao.DatabaseName = "import-" + Guid.NewGuid().ToString("N") + ".db";
            // A new server for each test, because imports mark orders exported and the server then
            // stops listing them.
            BriroRenTestServer.StartFresh();
            _company = Path.Combine(TestDataFolder.Root, "import-" + Guid.NewGuid().ToString("N") + ".xml");
            // Imports write into this copy, leaving SampleCompany.xml in the test directory
            // unchanged.
            File.Copy(Path.Combine(TestContext.CurrentContext.TestDirectory, "SampleCompany.xml"), _company);
            Environment.SetEnvironmentVariable("DALBEVIK_QB_COMPANY", _company);
            foreach (string merchant in new[] { "DEMO1", "DEMO2" })
            {
                // Mappings and cached orders live in AppData apart from the database, so both
                // merchants' entries are cleared.
                AppData.SetMappings(merchant, null);
                AppData.SetOrdersNeedingExporting(merchant, null);
            }
        }

        private static List<string> Run(Action<IJavascriptCallback> call)
        {
            return RecordingCallback.Run(call);
        }

        /// <summary>
        /// Adds the merchant's account with these settings and downloads its orders.
        /// </summary>
        private Dictionary<string, decimal> Start(string merchant, Action<SettingsVo> change = null)
        {
            Run(cb => _service.ExchangeAuthenticationCodeSync(merchant + "-CODE", cb));
            var settings = new SettingsVo
            {
                MerchantId = merchant, ManualImport = true, ImportClass = true, FirstMLast = true, MatchOnNameAndEmail = true, ImportTerms = true,
                ImportCustomerInformationByCompany = true, ImportQbms = true, ImportSalesRep = true, IgnoreKitComponentItems = true
            };
            // The test's change is applied over the base settings before they are saved, for
            // example IgnoreKitComponentItems = false.
            change?.Invoke(settings);
            // Saved before the download so the validation and import jobs that follow run with
            // these settings.
            MerchantDao.InsertUpdateSettings(settings);
            Run(cb => _service.DownloadOrdersAsync(cb));
            // Totals as downloaded, keyed by order id, so tests can compare them with the
            // TotalAmount written to the company file.
            return AppData.GetOrdersNeedingExporting(merchant).ToDictionary(order => order.OrderId, order => order.Total);
        }

        private List<string> ServerOrders()
        {
            // Downloads again only to see which orders the server still lists.
            return JObject.Parse(Run(cb => _service.DownloadOrdersAsync(cb)).Single())["Payload"].Select(order => (string)order["order_id"]).ToList();
        }

        private XElement Sale(string orderId)
        {
            // Loads the company file afresh on each call. SingleOrDefault gives null when the
            // order was not imported and throws if it was imported twice.
            return XDocument.Load(_company).Root.Elements().SingleOrDefault(record => (string)record.Element("RefNumber") == orderId);
        }

        private static List<string> Lines(XElement sale)
        {
            // Lists each sale line that has an item as its name and amount, for example "SHIRT
            // 40"; lines without ItemRef are skipped.
            return sale.Descendants().Where(e => e.Name.LocalName.EndsWith("LineRet") && e.Element("ItemRef") != null)
                .Select(line => line.Element("ItemRef").Element("FullName").Value + " " + line.Element("Amount").Value).ToList();
        }

        private static string Ref(XElement sale, string name)
        {
            // FullName of the named reference, or null when the sale has no such element.
            return (string)sale.Element(name)?.Element("FullName");
        }

        [Test]
        public void ImportOrders_SeveralImportedMarkedExportedAndGone_OneFailingItsRecheckStays()
        {
            Dictionary<string, decimal> totals = Start("DEMO1");
            Run(cb => _service.ValidateOrdersAsync(Demo1OrderIds, cb));
            // QuickBooks loses the shipping item of DEMO1-1002 after the orders were validated.
            XDocument company = XDocument.Load(_company);
            // Removing the record from the file does not reach the cached lookup data until
            // LoadLookupDataAsync below reloads it.
            company.Root.Elements().Single(record => (string)record.Element("Name") == "FedEx 2Day").Remove();
            company.Save(_company);
            Run(cb => _service.LoadLookupDataAsync(cb));

            // Only DEMO1-1001 is removed. DEMO1-1002, whose shipping item is gone, and DEMO1-1003
            // stay in the store and on the server, as the checks below show.
            CollectionAssert.AreEqual(new[] { "REMOVE DEMO1-1001", "DONE" }, Run(cb => _service.ImportOrdersAsync(Demo1OrderIds, cb)));

            XElement receipt = Sale("DEMO1-1001");
            Assert.AreEqual("SalesReceiptRet", receipt.Name.LocalName);
            // The coupon becomes a negative line and shipping becomes a line of its own.
            CollectionAssert.AreEqual(new[] { "SHIRT 40", "MUG 8", "SAVE10 -4.8", "UPS Ground 7.5" }, Lines(receipt));
            Assert.AreEqual(totals["DEMO1-1001"], (decimal)receipt.Element("TotalAmount"));
            Assert.AreEqual("Jane Smith", Ref(receipt, "CustomerRef"));
            Assert.AreEqual("VISA", Ref(receipt, "PaymentMethodRef"));
            Assert.AreEqual("A1001Z", (string)receipt.Descendants("AuthorizationCode").Single());
            Assert.IsNull(Sale("DEMO1-1002"));
            CollectionAssert.AreEqual(new[] { "DEMO1-1002", "DEMO1-1003" }, MerchantDao.GetOrders("DEMO1").Select(order => order.OrderId));
            CollectionAssert.AreEqual(new[] { "DEMO1-1002", "DEMO1-1003" }, ServerOrders());
            // Imported alone, the order failing its recheck comes back with its issues.
            JToken alone = JObject.Parse(Run(cb => _service.ImportOrderAsync("DEMO1-1002", cb)).Single())["Payload"];
            // Imported alone, the failing order is answered with its payload instead of a REMOVE
            // message, marked not validated and with at least one mapping issue.
            Assert.False((bool)alone["validated"]);
            Assert.IsNotEmpty(alone["mapping_issues"]);
        }

        [Test]
        public void ImportOrder_OneImportedMarkedExportedAndGone()
        {
            Dictionary<string, decimal> totals = Start("DEMO2");
            Run(cb => _service.ValidateOrderAsync("DEMO2-2001", cb));

            CollectionAssert.AreEqual(new[] { "REMOVE DEMO2-2001" }, Run(cb => _service.ImportOrderAsync("DEMO2-2001", cb)));

            XElement receipt = Sale("DEMO2-2001");
            Assert.AreEqual("SalesReceiptRet", receipt.Name.LocalName);
            CollectionAssert.AreEqual(new[] { "HAT 45" }, Lines(receipt));
            Assert.AreEqual(totals["DEMO2-2001"], (decimal)receipt.Element("TotalAmount"));
            Assert.AreEqual("Acme Corp", Ref(receipt, "CustomerRef"));
            Assert.AreEqual("CASH", Ref(receipt, "PaymentMethodRef"));
            CollectionAssert.AreEqual(new[] { "DEMO2-2002" }, MerchantDao.GetOrders("DEMO2").Select(order => order.OrderId));
            CollectionAssert.AreEqual(new[] { "DEMO2-2002" }, ServerOrders());
        }

        [Test]
        public void Invoice_ForPurchaseOrderAndCod_EveryChargeALine_KitComponentsAsSet()
        {
            // IgnoreKitComponentItems is turned off, and the expected lines include SHIRT 0 and
            // MUG 0 after the charged SHIRT and MUG.
            Dictionary<string, decimal> totals = Start("DEMO2", s => s.IgnoreKitComponentItems = false);
            Run(cb => _service.ValidateOrderAsync("DEMO2-2002", cb));
            Run(cb => _service.ImportOrderAsync("DEMO2-2002", cb));

            XElement cod = Sale("DEMO2-2002");
            Assert.AreEqual("InvoiceRet", cod.Name.LocalName);
            CollectionAssert.AreEqual(new[]
            {
                "CONSULT 50", "SHIRT 20", "MUG 8", "SHIRT 0", "MUG 0", "GIFTCHG 5", "GIFTWRAP 3", "buySAFE 1.5", "Gift Certificate -10", "SURCHARGE 2"
            }, Lines(cod));
            // The sale carries the inventory site Main, and Single requires exactly one such
            // reference.
            Assert.AreEqual("Main", (string)cod.Descendants("InventorySiteRef").Single().Element("FullName"));
            Assert.AreEqual(totals["DEMO2-2002"], (decimal)cod.Element("TotalAmount"));
            Assert.AreEqual("COD", Ref(cod, "TermsRef"));
            Assert.AreEqual("JD", Ref(cod, "SalesRepRef"));

            // Starts the second part from a new server, store and company, as if it were a
            // separate test.
            NewServerStoreAndCompany();
            totals = Start("DEMO1");
            Run(cb => _service.ValidateOrdersAsync(Demo1OrderIds, cb));
            Run(cb => _service.ImportOrdersAsync(Demo1OrderIds, cb));
            XElement purchaseOrder = Sale("DEMO1-1002");
            Assert.AreEqual("InvoiceRet", purchaseOrder.Name.LocalName);
            // The group item GIFTSET is its members, sharing the order's 28.00 by their prices.
            CollectionAssert.AreEqual(new[] { "SHIRT 20", "MUG 8", "CONSULT 100", "FedEx 2Day 12" }, Lines(purchaseOrder));
            Assert.AreEqual(totals["DEMO1-1002"], (decimal)purchaseOrder.Element("TotalAmount"));
            // Compares purchase order number, terms and customer together as one tuple.
            Assert.AreEqual(("PO-7788", "Net 30", "Acme Corp"), ((string)purchaseOrder.Element("PONumber"), Ref(purchaseOrder, "TermsRef"), Ref(purchaseOrder, "CustomerRef")));
        }

        [Test]
        public void ImportAsInvoice_PaidOrderBecomesInvoiceWithoutCard()
        {
            // With ImportAsInvoice on, the paid order becomes an invoice, and the checks below
            // show that no card or payment method is carried over.
            Start("DEMO1", s => s.ImportAsInvoice = true);
            Run(cb => _service.ValidateOrderAsync("DEMO1-1001", cb));
            Run(cb => _service.ImportOrderAsync("DEMO1-1001", cb));

            XElement invoice = Sale("DEMO1-1001");
            Assert.AreEqual("InvoiceRet", invoice.Name.LocalName);
            Assert.IsNull(invoice.Element("CreditCardTxnInfo"));
            Assert.IsNull(invoice.Element("PaymentMethodRef"));
        }

        [Test]
        public void Tax_GroupOfTheJurisdictionsOrLegacyCodeOrZeroTax()
        {
            Start("DEMO1");
            Run(cb => _service.ValidateOrdersAsync(Demo1OrderIds, cb));
            Run(cb => _service.ImportOrdersAsync(Demo1OrderIds, cb));
            XElement grouped = Sale("DEMO1-1001");
            // The grouped tax item is named after the three jurisdictions; 3.24 equals 7.5% of
            // 43.20, the item lines after the coupon (40 + 8 − 4.80).
            Assert.AreEqual(("Ca+Monterey+Salinas", 3.24m), (Ref(grouped, "ItemSalesTaxRef"), (decimal)grouped.Element("SalesTaxTotal")));
            // The out-of-state order gets the company's zero-rate tax item.
            Assert.AreEqual("Out of State", Ref(Sale("DEMO1-1002"), "ItemSalesTaxRef"));

            NewServerStoreAndCompany();
            Start("DEMO1", s => s.UseLegacyTaxCodeMethod = true);
            // The legacy method takes the most specific code, which must be in QuickBooks already.
            XDocument company = XDocument.Load(_company);
            // The SALINAS tax item is added to the company file before validation runs.
            company.Root.Add(new XElement("ItemSalesTaxRet", new XElement("ListID", "SALINAS-1"), new XElement("Name", "SALINAS"),
                new XElement("FullName", "SALINAS"), new XElement("TaxRate", 0.5)));
            company.Save(_company);
            Run(cb => _service.ValidateOrderAsync("DEMO1-1001", cb));
            Run(cb => _service.ImportOrderAsync("DEMO1-1001", cb));
            XElement legacy = Sale("DEMO1-1001");
            // 0.22 is the added 0.5% rate on the same 43.20, rounded from 0.216, so shipping lies
            // outside the taxed amount.
            Assert.AreEqual(("SALINAS", 0.22m), (Ref(legacy, "ItemSalesTaxRef"), (decimal)legacy.Element("SalesTaxTotal")));
        }

        [Test]
        public void Failures_RefusedByQuickBooksOrCustomerToReview_NotImportedNorExported()
        {
            Start("DEMO1");
            Run(cb => _service.ValidateOrderAsync("DEMO1-1001", cb));
            // The customer the order was mapped to is deleted in QuickBooks before the import.
            XDocument company = XDocument.Load(_company);
            company.Root.Elements("CustomerRet").Single(record => (string)record.Element("Name") == "Jane Smith").Remove();
            company.Save(_company);

            // The import answers with the failed order's payload first, and its first mapping
            // issue quotes the company's refusal.
            JObject answer = JObject.Parse(Run(cb => _service.ImportOrdersAsync("['DEMO1-1001']", cb)).First());
            StringAssert.Contains("QuickBooks did not accept this order: There is an invalid reference to QuickBooks Customer",
                (string)answer["Payload"]["mapping_issues"][0]["message"]);
            Assert.IsNull(Sale("DEMO1-1001"));

            // A fuzzy customer match passes validation without a customer.
            NewServerStoreAndCompany();
            // With FirstMLast off, the customer is only a fuzzy match: validation still passes,
            // but the import then fails.
            Start("DEMO1", s => s.FirstMLast = false);
            Run(cb => _service.ValidateOrderAsync("DEMO1-1001", cb));
            StringAssert.Contains("failed to import", Run(cb => _service.ImportOrderAsync("DEMO1-1001", cb)).Single());
            // The order stays in the store with one issue asking for the fuzzy match to be
            // reviewed, and the server still lists it.
            Assert.AreEqual(MappingIssue.Resolution.ReviewCustomerFuzzyMatch, AppData.GetOrder("DEMO1", "DEMO1-1001").MappingIssues.Single().SuggestedResolution);
            Assert.IsNull(Sale("DEMO1-1001"));
            CollectionAssert.Contains(ServerOrders(), "DEMO1-1001");
        }
    }
}
