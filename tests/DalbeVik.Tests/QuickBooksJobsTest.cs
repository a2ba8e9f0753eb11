/*
 * Runs the QuickBooks jobs of WebGuiService, plus a few direct QuickbooksService, ImportService
 * and TaxService calls, against a fresh copy of the sample company file. No BriroRen server is
 * involved. Setup writes one active merchant with a fixed token and base settings, and points
 * DALBEVIK_QB_COMPANY at the copy. It also loads the three orders in Orders straight into AppData,
 * so the jobs find them as if they had been downloaded. Tests read the company file back with
 * Record to see what a job created or changed, and read the cached orders for their customer and
 * mapping issues. Good asserts that a job succeeded and hands back its Payload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NUnit.Framework;
using DalbeVik.DAO;
using DalbeVik.RestObjects;
using DalbeVik.Services;
using DalbeVik.ValueObjects;

namespace DalbeVik
{
    /// <summary>
    /// The QuickBooks jobs through WebGuiService against a fresh copy of the sample company.
    /// </summary>
    [TestFixture]
    public class QuickBooksJobsTest
    {
        private const string Merchant = "QB1";
        /// <summary>
        /// Three orders in Newtonsoft's relaxed JSON, with unquoted names and single quotes. A1 has
        /// three tax jurisdictions with rates and codes, a coupon and the group item GIFTSET. B1
        /// orders WIDGET-X, which the tests expect to need creating. C1 carries codes the tests
        /// expect the company to lack, and a county rate without a county code.
        /// </summary>
        private const string Orders = @"[
{order_id:'A1',payment_method:'Credit Card',card_type:'Visa',bill_to_first_name:'Jane',bill_to_last_name:'Smith',bill_to_zip:'93901',
 email:'jane@example.com',ship_to_city:'Salinas',ship_to_state:'CA',ship_to_zip:'93901',
 items:[{item_id:'SHIRT',quantity:2,unit_cost:20,qb_class:'Web'},{item_id:'GIFTSET',quantity:1,unit_cost:28}],
 coupons:[{coupon_code:'SAVE10',coupon_accounting_code:'SAVE10',discount_amount:4.8}],
 shipping_method:'UPS Ground',shipping_method_accounting_code:'UPS Ground',shipping_handling_total:7.5,
 tax:3.24,tax_county:'Monterey',tax_rate_state:6,tax_rate_county:1,tax_rate_city:0.5,
 tax_state_accounting_code:'CA',tax_county_accounting_code:'MONTEREY',tax_city_accounting_code:'SALINAS'},
{order_id:'B1',payment_method:'Credit Card',card_type:'MasterCard',bill_to_first_name:'Bob',bill_to_last_name:'Newman',
 email:'bob@newman.example',bill_to_phone:'775-555-0101',items:[{item_id:'WIDGET-X',quantity:1,unit_cost:30}]},
{order_id:'C1',payment_method:'Credit Card',card_type:'Amex',payment_method_deposit_to_account:'Savings',terms:'Net 90',
 qb_class:'Mail',sales_rep_code:'ZZ',bill_to_first_name:'Jane',bill_to_last_name:'Smith',email:'other@example.com',
 items:[{item_id:'SHIRT',quantity:1,qb_class:'Outlet',inventory_site_code:'EAST',distribution_center_code:'DC1'}],
 coupons:[{coupon_code:'FREE',coupon_accounting_code:'FREE5'}],shipping_method:'Pony',shipping_handling_total:9,
 gift_charge:1,gift_charge_accounting_code:'GC',gift_wrap_title:'Red',gift_wrap_accounting_code:'WRAP',surcharge:1,
 tax:1,tax_rate_county:1,tax_county:'Kern'}]";

        private readonly WebGuiService _service = new WebGuiService();
        private string _company;

        [SetUp]
        public void StoreMerchantAndCompany()
        {
            // Every test uses the same database file, and the inserts below overwrite the account,
            // active merchant and settings each time.
            MerchantDao.DatabaseName = "quickbooks-jobs.db";
            MerchantDao.InsertUpdateMerchantAccount(new MerchantAccountVo { MerchantId = Merchant, AccessToken = "T" });
            MerchantDao.InsertUpdateActiveMerchant(Merchant);
            // Rewrites the base settings, undoing any change an earlier test saved.
            Settings(s => { });
            _company = Path.Combine(TestDataFolder.Root, "company-" + Guid.NewGuid().ToString("N") + ".xml");
            File.Copy(Path.Combine(TestContext.CurrentContext.TestDirectory, "SampleCompany.xml"), _company);
            Environment.SetEnvironmentVariable("DALBEVIK_QB_COMPANY", _company);
            AppData.SetMappings(Merchant, null);
            // Seeds the cached orders straight from Orders, replacing anything an earlier test
            // changed in them.
            AppData.SetOrdersNeedingExporting(Merchant, JsonConvert.DeserializeObject<List<RestOrder>>(Orders));
        }

        private static void Settings(Action<SettingsVo> change)
        {
            // Base settings that change adjusts before they are saved. Each call replaces the
            // previous set as a whole, not just the changed fields.
            var settings = new SettingsVo { MerchantId = Merchant, ManualImport = true, ImportClass = true, FirstMLast = true, MatchOnNameAndEmail = true, DefaultCustomerType = "Web" };
            change(settings);
            MerchantDao.InsertUpdateSettings(settings);
        }

        private static JObject Good(string message)
        {
            JObject response = JObject.Parse(message);
            // The raw message is the failure text, so a refused job shows its own error.
            Assert.True((bool)response["Success"], message);
            return (JObject)response["Payload"];
        }

        private XElement Record(string kind, string name)
        {
            // Finds a record by FullName. It returns null if the record is absent, and
            // SingleOrDefault throws if a job created a second record of the same kind and name.
            return XDocument.Load(_company).Root.Elements(kind).SingleOrDefault(e => (string)e.Element("FullName") == name);
        }

        private static RestOrder Order(string id)
        {
            // The cached order, so changes made by a job or by the test are visible through it.
            return AppData.GetOrder(Merchant, id);
        }

        private static List<MappingIssue.Resolution> Issues(string id)
        {
            return Order(id).MappingIssues.Select(issue => issue.SuggestedResolution).ToList();
        }

        [Test]
        public void ConnectsToTheCompanyAndReportsAMissingOne()
        {
            Good(RecordingCallback.Run(cb => _service.ConnectToQuickBooksAsync(cb)).Single());

            // A path with no company file makes the connection fail with a message rather than an
            // exception.
            Environment.SetEnvironmentVariable("DALBEVIK_QB_COMPANY", Path.Combine(TestDataFolder.Root, "none.xml"));
            JObject failed = JObject.Parse(RecordingCallback.Run(cb => _service.ConnectToQuickBooksAsync(cb)).Single());
            Assert.False((bool)failed["Success"]);
            StringAssert.Contains("Could not start QuickBooks", (string)failed["Message"]);
        }

        [Test]
        public void LoadsEveryLookupList()
        {
            JObject mapping = Good(RecordingCallback.Run(cb => _service.LoadLookupDataAsync(cb)).Single());

            // The zero-tax item is the company's Out of State item, matched by ListID.
            Assert.AreEqual((string)Record("ItemSalesTaxRet", "Out of State").Element("ListID"), (string)mapping["ZeroTaxListId"]);
            Assert.AreEqual("NON", (string)mapping["NonTaxableCode"]);
            // Lookup keys are upper-cased names, for example "OUT OF STATE" for the Out of State
            // item.
            CollectionAssert.AreEquivalent(new[] { "OUT OF STATE", "CA" }, ((JObject)mapping["TaxListByName"]).Properties().Select(p => p.Name));
            CollectionAssert.AreEquivalent(new[] { "NET 30", "COD", "DUE ON RECEIPT" }, ((JObject)mapping["TermsList"]).Properties().Select(p => p.Name));
            CollectionAssert.AreEquivalent(new[] { "STATE BOARD OF EQUALIZATION" }, ((JObject)mapping["VendorDictionary"]).Properties().Select(p => p.Name));
            foreach (string list in new[] { "ClassList", "SalesRepList", "PaymentMethodList", "AccountList", "InventorySites", "CustomerTypeList" })
                Assert.IsNotEmpty(mapping[list], list);
            // All 14 sample items are loaded, including the group GIFTSET with its two members and
            // a subtotal item.
            Assert.AreEqual(14, ((JObject)mapping["ItemByName"]).Count);
            Assert.AreEqual(QuickbooksItem.ItemType.Group, mapping["ItemByName"]["GIFTSET"]["Type"].ToObject<QuickbooksItem.ItemType>());
            Assert.AreEqual(2, mapping["ItemByName"]["GIFTSET"]["GroupLineItems"].Count());
            Assert.AreEqual(QuickbooksItem.ItemType.Subtotal, mapping["ItemByName"]["SUBTOTAL"]["Type"].ToObject<QuickbooksItem.ItemType>());
        }

        [Test]
        public void ValidatesSeveralOrdersCreatingTaxItemsAGroupAndCustomers()
        {
            List<string> messages = RecordingCallback.Run(cb => _service.ValidateOrdersAsync("['A1','B1']", cb));

            // One answer for each of the two orders, then DONE.
            Assert.AreEqual(3, messages.Count);
            Assert.AreEqual("DONE", messages[2]);
            Assert.True((bool)Good(messages[0])["validated"], messages[0]);
            // Validating A1 creates a tax item for each jurisdiction the company lacked, at the
            // order's rate: 1 for the county and 0.5 for the city.
            Assert.AreEqual("1", (string)Record("ItemSalesTaxRet", "MONTEREY").Element("TaxRate"));
            Assert.AreEqual("0.5", (string)Record("ItemSalesTaxRet", "SALINAS").Element("TaxRate"));
            Assert.AreEqual("State Board of Equalization", (string)Record("ItemSalesTaxRet", "SALINAS").Element("TaxVendorRef").Element("FullName"));
            // The group joins the state item already in the company with the two new ones, in
            // state, county, city order.
            CollectionAssert.AreEqual(new[] { "CA", "MONTEREY", "SALINAS" },
                Record("ItemSalesTaxGroupRet", "Ca+Monterey+Salinas").Descendants("ItemSalesTaxRef").Select(r => (string)r.Element("FullName")));
            // A1's customer matched an existing record, and that record's ListID is stored on the
            // order.
            Assert.AreEqual((string)Record("CustomerRet", "Jane Smith").Element("ListID"), Order("A1").CustomerListId);

            // B1's only issue is its unknown item, yet its customer is still created with the
            // order's email.
            CollectionAssert.AreEqual(new[] { MappingIssue.Resolution.CreateQuickBooksItem }, Issues("B1"));
            Assert.AreEqual("bob@newman.example", (string)Record("CustomerRet", "Bob Newman").Element("Email"));

            // Validating again finds the items and the group in QuickBooks and adds none.
            Good(RecordingCallback.Run(cb => _service.ValidateOrderAsync("A1", cb)).Single());
            XElement company = XDocument.Load(_company).Root;
            // Out of State and CA were there before, so the two added by the first validation make
            // four, and the group stays one.
            Assert.AreEqual(4, company.Elements("ItemSalesTaxRet").Count());
            Assert.AreEqual(1, company.Elements("ItemSalesTaxGroupRet").Count());
        }

        [Test]
        public void ValidateOneOrderRecordsWhatTheCompanyLacks()
        {
            // Turns on sales reps, terms and legacy tax codes, and names a default sales rep the
            // company does not have.
            Settings(s => { s.ImportSalesRep = s.ImportTerms = s.UseLegacyTaxCodeMethod = true; s.DefaultSalesRep = "NOBODY"; });

            Good(RecordingCallback.Run(cb => _service.ValidateOrderAsync("C1", cb)).Single());

            // AreEquivalent also compares counts, so CreateQuickBooksSalesRep must be reported
            // exactly twice.
            CollectionAssert.AreEquivalent(new[]
            {
                MappingIssue.Resolution.AddQuickBooksCode, MappingIssue.Resolution.CreateQuickBooksInventorySite, MappingIssue.Resolution.CreateQuickBooksCoupon,
                MappingIssue.Resolution.CreateBriroRenShippingMethodAccountingCode, MappingIssue.Resolution.CreateBriroRenTaxCode,
                MappingIssue.Resolution.CreateQuickBooksSalesRep, MappingIssue.Resolution.CreateQuickBooksSalesRep, MappingIssue.Resolution.CreateQuickBooksTerms, MappingIssue.Resolution.None,
                MappingIssue.Resolution.CreateQuickBooksGiftCharge, MappingIssue.Resolution.CreateQuickBooksGiftWrap, MappingIssue.Resolution.CreateBriroRenSurcharge,
                MappingIssue.Resolution.CreateQuickBooksPayment, MappingIssue.Resolution.CreateQuickBooksDepositAccount, MappingIssue.Resolution.ReviewCustomerNoMatch
            }, Issues("C1"));
            Assert.False(Order("C1").Validated);

            // With AvaTax on, validating adds no tax items to QuickBooks.
            Settings(s => s.UseAvatax = true);
            Good(RecordingCallback.Run(cb => _service.ValidateOrderAsync("A1", cb)).Single());
            Assert.IsNull(Record("ItemSalesTaxRet", "SALINAS"));
        }

        [Test]
        public void ComparesCreatesMapsAndUpdatesCustomers()
        {
            string jane = (string)Record("CustomerRet", "Jane Smith").Element("ListID");
            // The comparison sets the order's customer beside the existing record's details,
            // including its billing address.
            JObject comparison = Good(RecordingCallback.Run(cb => _service.GetCustomerComparisonAsync("A1", jane, cb)).Single());
            Assert.AreEqual("Jane Smith", (string)comparison["OrderCustomer"]["Name"]);
            Assert.AreEqual("Salinas", (string)comparison["QuickbooksCustomer"]["BillAddress"]["City"]);
            // An unknown ListID is answered with a not-found message.
            StringAssert.Contains("not found", RecordingCallback.Run(cb => _service.GetCustomerComparisonAsync("A1", "8000FFFF-1", cb)).Single());

            // Creating a customer asks the page to refresh orders and links the new record to B1,
            // together with the order's phone.
            Assert.True((bool)Good(RecordingCallback.Run(cb => _service.CreateNewCustomerAsync("B1", cb)).Single())["RefreshOrders"]);
            XElement bob = Record("CustomerRet", "Bob Newman");
            Assert.AreEqual((string)bob.Element("ListID"), Order("B1").CustomerListId);
            Assert.AreEqual("775-555-0101", (string)bob.Element("Phone"));
            // A second create for the same order is refused because the name is already taken.
            StringAssert.Contains("already in use", RecordingCallback.Run(cb => _service.CreateNewCustomerAsync("B1", cb)).Single());

            Good(RecordingCallback.Run(cb => _service.MapToExistingCustomerAsync("C1", jane, cb)).Single());
            Assert.AreEqual(jane, Order("C1").CustomerListId);

            Good(RecordingCallback.Run(cb => _service.UpdateExistingCustomerAsync("C1", jane, cb)).Single());
            XElement updated = Record("CustomerRet", "Jane Smith");
            Assert.AreEqual("other@example.com", (string)updated.Element("Email"));
            // The update also gives the record a new EditSequence.
            Assert.AreEqual("1577836801", (string)updated.Element("EditSequence"));

            // Only customers of orders without a tax code are marked non-taxable.
            Settings(s => s.MarkCustomerNontaxable = true);
            Good(RecordingCallback.Run(cb => _service.UpdateExistingCustomerAsync("A1", jane, cb)).Single());
            Assert.AreEqual("TAX", (string)Record("CustomerRet", "Jane Smith").Element("SalesTaxCodeRef").Element("FullName"));
        }

        [Test]
        public void ListsTaxAgenciesAndAddsASalesTaxThatResolvesOrders()
        {
            Settings(s => s.UseLegacyTaxCodeMethod = true);
            Good(RecordingCallback.Run(cb => _service.ValidateOrderAsync("A1", cb)).Single());
            // With legacy codes, A1's only issue names SALINAS, the city code the company lacks.
            Assert.AreEqual("SALINAS", Order("A1").MappingIssues.Single().BriroRenOid);

            // Adds SALINAS at rate 0.5 under the named agency, which resolves A1's issue and asks
            // for an order refresh.
            JObject added = Good(RecordingCallback.Run(cb => _service.AddSalesTaxAsync("A1", "SALINAS", "0.5", true, "State Board of Equalization", cb)).Single());
            Assert.True((bool)added["RefreshOrders"]);
            Assert.AreEqual(MappingIssue.Resolution.None, Order("A1").MappingIssues.Single().SuggestedResolution);
            Assert.AreEqual("0.5", (string)Record("ItemSalesTaxRet", "SALINAS").Element("TaxRate"));

            JObject vendors = Good(RecordingCallback.Run(cb => _service.GetVendorListAsync(cb)).Single());
            // The list starts with an empty entry and marks the agency used above as selected.
            Assert.AreEqual("[{\"VendorName\":\"\",\"Selected\":false},{\"VendorName\":\"State Board of Equalization\",\"Selected\":true}]",
                vendors["VendorList"].ToString(Formatting.None));

            // A name in use is refused and resolves nothing.
            Assert.False((bool)Good(RecordingCallback.Run(cb => _service.AddSalesTaxAsync("A1", "CA", "6", false, "", cb)).Single())["RefreshOrders"]);
        }

        [Test]
        public void MatchesCustomersByTheSettingsRules()
        {
            // Calls the matcher directly to try combinations of its last three flags: match by
            // email, match by zip and update the matched record.
            QuickbooksService quickbooks = QuickbooksService.GetActiveQuickbooksService();
            RestOrder order = Order("A1");
            var cff = new CustomerFormattedFields(order, MerchantDao.GetSettings(Merchant));
            string jane = (string)Record("CustomerRet", "Jane Smith").Element("ListID");
            Func<bool, bool, bool, string> match = (byEmail, byZip, update) =>
                quickbooks.AddCustomerIndividualNonInteractive(order, cff, null, "TAX", null, true, null, null, byEmail, byZip, update);

            // Name and email both agree with the existing customer, so its ListID comes back.
            Assert.AreEqual(jane, match(true, false, false));
            cff.Email = "jane@elsewhere.example";
            // When matching by email, a different email gives NOMATCH.
            Assert.AreEqual("NOMATCH", match(true, false, false));
            // Matching by zip finds the same customer, and with update on, its record takes the
            // order's new email.
            Assert.AreEqual(jane, match(false, true, true));
            Assert.AreEqual("jane@elsewhere.example", (string)Record("CustomerRet", "Jane Smith").Element("Email"));
            cff.FirstName = "Janet";
            // A different first name with the email still matching is reported as FUZZY.
            Assert.AreEqual("FUZZY", match(true, false, false));
            // Matching by zip without update returns the ListID of a record under the new full
            // name.
            string janet = match(false, true, false);
            Assert.AreEqual((string)Record("CustomerRet", "Janet Smith").Element("ListID"), janet);
            quickbooks.Disconnect();
        }

        [Test]
        public void TaxCodeIsTheMostSpecificJurisdictionWithARateAndACode()
        {
            RestOrder order = Order("A1");
            // The most specific jurisdiction that has both a rate and a code wins, which for A1 is
            // the city, SALINAS.
            Assert.AreEqual("SALINAS", ImportService.DetermineLegacyTaxCode(order, true));
            order.TaxRateCity = 0;
            // With the city rate set to zero, the county code comes next.
            Assert.AreEqual("MONTEREY", ImportService.DetermineLegacyTaxCode(order, false));
            // C1 has a county rate but no county code and no state or city codes, so no code is
            // chosen.
            Assert.IsNull(ImportService.DetermineLegacyTaxCode(Order("C1"), false));

            // A jurisdiction without a code gets an item named after it, added once.
            QuickbooksService quickbooks = QuickbooksService.GetActiveQuickbooksService();
            MappingVo mapping = quickbooks.LoadQuickbooksLookupData();
            // TaxService works on the lookup lists it is given, so it sees the items as loaded
            // here.
            var taxService = new TaxService { QbSessionManager = quickbooks.SessionManager, TaxListByName = mapping.TaxListByName, VendorDictionary = mapping.VendorDictionary };
            // With no code, the name is built from state, jurisdiction and kind: CA, Kern and
            // county give "CA KERN COUNTY".
            Assert.AreEqual("CA KERN COUNTY", taxService.CreateTaxListIdIfNeeded("Kern", "county", 1.25m, null, "CA"));
            // Forgetting the item in memory makes the next call look for it again.
            taxService.TaxListByName.Remove("CA KERN COUNTY");
            // An empty code gives the same name, and the item is not added a second time, since
            // the next line finds exactly one record.
            Assert.AreEqual("CA KERN COUNTY", taxService.CreateTaxListIdIfNeeded("Kern", "county", 1.25m, "", "CA"));
            Assert.AreEqual("1.25", (string)Record("ItemSalesTaxRet", "CA KERN COUNTY").Element("TaxRate"));
            quickbooks.Disconnect();
        }
    }
}
