using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using QBFC13Lib;
using DalbeVik.DAO;
using DalbeVik.DalbeVikQB;
using DalbeVik.Exceptions;
using DalbeVik.RestObjects;
using DalbeVik.Services.QuickBooksAPI;
using DalbeVik.ValueObjects;

namespace DalbeVik.Services
{
    /// <summary>
    /// One session with QuickBooks Desktop and the requests DalbeVik sends through it.
    /// </summary>
    public class QuickbooksService
    {
        /// <summary>
        /// One logger for the class, named after it.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public QuickbooksService(string country)
        {
            Country = country;
        }

        public string Country { get; }
        public QBSessionManager SessionManager { get; private set; }
        public bool IsConnected { get; private set; }

        /// <summary>
        ///     A connected service for the active merchant's QuickBooks version.
        /// </summary>
        public static QuickbooksService GetActiveQuickbooksService()
        {
            // With no stored settings the defaults apply, which gives the US edition unless
            // CanadianVersion is set.
            SettingsVo settings = MerchantDao.GetSettings(MerchantDao.GetActiveMerchant()) ?? new SettingsVo();
            QuickbooksService quickbooks = new QuickbooksService(settings.CanadianVersion ? "CA" : "US");
            quickbooks.Connect();
            return quickbooks;
        }

        public void Connect()
        {
            // The empty file name in BeginSession opens whichever company file QuickBooks has
            // open.
            SessionManager = new QBSessionManagerClass();
            SessionManager.OpenConnection("", "DalbeVik");
            SessionManager.BeginSession("", ENOpenMode.omDontCare);
            // Set only after both calls return, so a failed connect leaves the service marked
            // disconnected.
            IsConnected = true;
        }

        public void Disconnect()
        {
            if (!IsConnected) return;
            // Cleared before the calls so that a throw from EndSession still marks the service
            // disconnected, and a second Disconnect does nothing.
            IsConnected = false;
            SessionManager.EndSession();
            SessionManager.CloseConnection();
        }

        private IMsgSetRequest NewRequest()
        {
            // Every request from this service uses its Country at version 13.0.
            IMsgSetRequest request = SessionManager.CreateMsgSetRequest(Country, 13, 0);
            // roeContinue lets the later queries of a set run after one fails. The lookup load
            // relies on this, since it sends five queries in one set.
            request.Attributes.OnError = ENRqOnError.roeContinue;
            return request;
        }

        /// <summary>
        ///     The detail of the one request sent; an error status throws QuickbooksException.
        /// </summary>
        private object Send(IMsgSetRequest request)
        {
            Log.Debug(request.ToXMLString());
            IMsgSetResponse responseMsgSet = SessionManager.DoRequests(request);
            Log.Debug(responseMsgSet.ToXMLString());
            // Only the first response is read, so each caller puts exactly one request in the set.
            IResponse response = responseMsgSet.ResponseList.GetAt(0);
            // Only a negative code or "Error" severity throws. A "no match" answer has a positive
            // code and a null Detail, so a query that finds nothing gives an empty list rather
            // than an exception.
            if (response.StatusCode < 0 || response.StatusSeverity == "Error") throw new QuickbooksException(response.StatusCode, response.StatusMessage);
            return response.Detail;
        }

        /// <summary>
        ///     Loads every list the validation reads. Connects first when not connected; the caller
        ///     disconnects.
        /// </summary>
        public MappingVo LoadQuickbooksLookupData()
        {
            if (!IsConnected) Connect();
            MappingVo mapping = new MappingVo();
            mapping.NonTaxableCode = PreferencesQuery.DoPreferencesQuery(SessionManager)?.DefaultNonTaxableSalesTaxCodeRefFullName;
            // Keys are upper-cased, so names that differ only in case collapse and the last one
            // wins. A null name becomes the key "".
            foreach (AccountVo account in AccountQuery.DoAccountQuery(SessionManager)) mapping.AccountList[account.Name.NotNullToUpper()] = account.ListId;
            foreach (CustomerTypeVo type in CustomerTypeQuery.DoCustomerTypeQuery(SessionManager)) mapping.CustomerTypeList[type.Name.NotNullToUpper()] = type.ListId;
            // Site names are kept as returned, so lookups in this map must match case.
            foreach (InventorySiteVo site in InventorySiteQuery.DoInventorySiteQuery(SessionManager)) mapping.InventorySites[site.Name] = site.ListId;
            foreach (SalesTaxGroupVo group in SalesTaxGroupQuery.DoItemSalesTaxGroupQuery(SessionManager)) mapping.TaxListByName[group.Name.NotNullToUpper()] = group.ListId;
            foreach (QuickbooksVendor vendor in QueryVendorList()) mapping.VendorDictionary[vendor.Name.NotNullToUpper()] = vendor.ListId;

            IMsgSetRequest request = NewRequest();
            request.AppendClassQueryRq();
            request.AppendTermsQueryRq();
            request.AppendSalesRepQueryRq();
            request.AppendPaymentMethodQueryRq();
            request.AppendItemQueryRq();
            // Sent without Send, so an error status on one query throws nothing. A detail that is
            // not the expected list type leaves that map unfilled.
            IMsgSetResponse response = SessionManager.DoRequests(request);

            if (QuickbooksResponses.FirstDetail(response, ENResponseType.rtClassQueryRs) is IClassRetList classes)
                for (int i = 0; i < classes.Count; i++) mapping.ClassList[classes.GetAt(i).Name.GetValue().ToUpper()] = classes.GetAt(i).ListID.GetValue();
            // Sales reps are keyed by their initials, not their names.
            if (QuickbooksResponses.FirstDetail(response, ENResponseType.rtSalesRepQueryRs) is ISalesRepRetList reps)
                for (int i = 0; i < reps.Count; i++) mapping.SalesRepList[reps.GetAt(i).Initial.GetValue().ToUpper()] = reps.GetAt(i).ListID.GetValue();
            if (QuickbooksResponses.FirstDetail(response, ENResponseType.rtPaymentMethodQueryRs) is IPaymentMethodRetList methods)
                for (int i = 0; i < methods.Count; i++) mapping.PaymentMethodList[methods.GetAt(i).Name.GetValue().ToUpper()] = methods.GetAt(i).ListID.GetValue();
            // Standard and date-driven terms share one map, keyed by name.
            if (QuickbooksResponses.FirstDetail(response, ENResponseType.rtTermsQueryRs) is IORTermsRetList terms)
                for (int i = 0; i < terms.Count; i++)
                {
                    IORTermsRet term = terms.GetAt(i);
                    if (term.StandardTermsRet != null) mapping.TermsList[term.StandardTermsRet.Name.GetValue().ToUpper()] = term.StandardTermsRet.ListID.GetValue();
                    if (term.DateDrivenTermsRet != null) mapping.TermsList[term.DateDrivenTermsRet.Name.GetValue().ToUpper()] = term.DateDrivenTermsRet.ListID.GetValue();
                }
            if (QuickbooksResponses.FirstDetail(response, ENResponseType.rtItemQueryRs) is IORItemRetList items)
                for (int i = 0; i < items.Count; i++)
                {
                    IORItemRet item = items.GetAt(i);
                    QuickbooksItem.ItemType plain = QuickbooksItem.ItemType.Item;
                    if (item.ItemServiceRet != null) AddItem(mapping, item.ItemServiceRet.ListID, item.ItemServiceRet.Name, item.ItemServiceRet.FullName, plain);
                    if (item.ItemNonInventoryRet != null) AddItem(mapping, item.ItemNonInventoryRet.ListID, item.ItemNonInventoryRet.Name, item.ItemNonInventoryRet.FullName, plain);
                    if (item.ItemOtherChargeRet != null) AddItem(mapping, item.ItemOtherChargeRet.ListID, item.ItemOtherChargeRet.Name, item.ItemOtherChargeRet.FullName, plain);
                    if (item.ItemInventoryRet != null)
                    {
                        // The price shares a group item's amount out over its members on import.
                        QuickbooksItem inventory = AddItem(mapping, item.ItemInventoryRet.ListID, item.ItemInventoryRet.Name, item.ItemInventoryRet.FullName, plain);
                        // An inventory item with no sales price gets 0.
                        inventory.SalesPrice = (decimal)(item.ItemInventoryRet.SalesPrice?.GetValue() ?? 0);
                        inventory.SalesDescription = item.ItemInventoryRet.SalesDesc?.GetValue();
                    }
                    if (item.ItemDiscountRet != null) AddItem(mapping, item.ItemDiscountRet.ListID, item.ItemDiscountRet.Name, item.ItemDiscountRet.FullName, plain);
                    // Payment, subtotal and group items store their Name as FullName as well.
                    if (item.ItemPaymentRet != null) AddItem(mapping, item.ItemPaymentRet.ListID, item.ItemPaymentRet.Name, item.ItemPaymentRet.Name, plain);
                    if (item.ItemSubtotalRet != null)
                        AddItem(mapping, item.ItemSubtotalRet.ListID, item.ItemSubtotalRet.Name, item.ItemSubtotalRet.Name, QuickbooksItem.ItemType.Subtotal);
                    if (item.ItemGroupRet != null)
                    {
                        QuickbooksItem group = AddItem(mapping, item.ItemGroupRet.ListID, item.ItemGroupRet.Name, item.ItemGroupRet.Name, QuickbooksItem.ItemType.Group);
                        IItemGroupLineList lines = item.ItemGroupRet.ItemGroupLineList;
                        // A group with no line list adds no members.
                        for (int j = 0; j < (lines?.Count ?? 0); j++)
                            group.GroupLineItems.Add(new QuickbooksGroupLineItem { ListId = lines.GetAt(j).ItemRef.ListID.GetValue(), Quantity = (decimal)lines.GetAt(j).Quantity.GetValue() });
                    }
                    if (item.ItemSalesTaxRet != null)
                    {
                        // The zero tax item: a 0% sales tax item, "Out of State" before any other.
                        string name = item.ItemSalesTaxRet.Name.GetValue(), listId = item.ItemSalesTaxRet.ListID.GetValue();
                        // Sales tax items go into the same map as the tax groups loaded earlier,
                        // and replace a group of the same name.
                        mapping.TaxListByName[name.ToUpper()] = listId;
                        // A null rate never counts as 0%. Take two 0% items, "Exempt" and "Out of
                        // State": either order ends with "Out of State", because it replaces
                        // whatever was taken before.
                        if (item.ItemSalesTaxRet.TaxRate?.GetValue() == 0 && (mapping.ZeroTaxListId == null || name.EqualsIgnoreCase("Out of State")))
                            mapping.ZeroTaxListId = listId;
                    }
                }
            return mapping;
        }

        private static QuickbooksItem AddItem(MappingVo mapping, IQBIDType listId, IQBStringType name, IQBStringType fullName, QuickbooksItem.ItemType type)
        {
            // Items sharing a name or full name overwrite one another in those maps; the last one
            // returned wins.
            QuickbooksItem item = new QuickbooksItem { ListId = listId.GetValue(), Name = name.GetValue(), FullName = fullName.GetValue(), Type = type };
            mapping.ItemByName[item.Name.ToUpper()] = item;
            mapping.ItemByFullName[item.FullName.ToUpper()] = item;
            mapping.ItemListByListId[item.ListId] = item;
            return item;
        }

        /// <summary>
        ///     The sales tax agencies (vendors marked as such).
        /// </summary>
        public List<QuickbooksVendor> QueryVendorList()
        {
            IMsgSetRequest request = NewRequest();
            request.AppendVendorQueryRq();
            List<QuickbooksVendor> vendors = new List<QuickbooksVendor>();
            // Vendors whose IsSalesTaxAgency is missing are left out.
            if (QuickbooksResponses.FirstDetail(SessionManager.DoRequests(request), ENResponseType.rtVendorQueryRs) is IVendorRetList list)
                for (int i = 0; i < list.Count; i++)
                    if (list.GetAt(i).IsSalesTaxAgency?.GetValue() == true)
                        vendors.Add(new QuickbooksVendor { ListId = list.GetAt(i).ListID.GetValue(), Name = list.GetAt(i).Name.GetValue() });
            return vendors;
        }

        public string AddSalesTax(QuickbooksSalesTax salesTax)
        {
            return ItemSalesTaxAdd.DoItemSalesTaxAdd(SessionManager, salesTax.Name, salesTax.Description, (double)salesTax.TaxRate, salesTax.TaxVendorRefListId);
        }

        private List<ICustomerRet> QueryCustomers(string listId, string fullName)
        {
            IMsgSetRequest request = NewRequest();
            ICustomerQuery query = request.AppendCustomerQueryRq();
            // With both arguments null there is no filter, and every customer is returned.
            if (listId != null) query.ORCustomerListQuery.ListIDList.Add(listId);
            if (fullName != null) query.ORCustomerListQuery.FullNameList.Add(fullName);
            List<ICustomerRet> customers = new List<ICustomerRet>();
            if (Send(request) is ICustomerRetList list)
                for (int i = 0; i < list.Count; i++) customers.Add(list.GetAt(i));
            return customers;
        }

        public ICustomerRet QueryCustomer(string listId)
        {
            // A null or empty ID answers null without sending a request.
            return listId.IsNullOrEmpty() ? null : QueryCustomers(listId, null).FirstOrDefault();
        }

        public string QueryCustomerByFullName(string fullName)
        {
            return QueryCustomers(null, fullName).FirstOrDefault()?.ListID.GetValue();
        }

        private static void Set(IQBStringType field, string value)
        {
            // Null or empty values leave the field unset. In a mod request an unset field keeps
            // the customer's current value, so blank order data never clears anything.
            if (value.IsNotNullOrEmpty()) field.SetValue(value);
        }

        private static void Set(IQBIDType field, string value)
        {
            if (value.IsNotNullOrEmpty()) field.SetValue(value);
        }

        private static void SetAddress(IAddress address, CustomerAddress value)
        {
            // A null address leaves every address field unset.
            Set(address.Addr1, value?.Addr1);
            Set(address.Addr2, value?.Addr2);
            Set(address.City, value?.City);
            Set(address.State, value?.State);
            Set(address.PostalCode, value?.PostalCode);
            Set(address.Country, value?.Country);
        }

        /// <summary>
        ///     What a customer add and a customer mod both carry (QBFC gives them no common type).
        /// </summary>
        private static void Fill(CustomerFormattedFields cff, IQBStringType company, IQBStringType firstName, IQBStringType lastName, IAddress bill, IAddress ship,
            IQBStringType phone, IQBStringType email, IQBBaseRef salesTaxCode, IQBBaseRef itemSalesTax, IQBBaseRef terms, IQBBaseRef customerType,
            ICreditCardInfo card, string customerTaxCode, string taxListId, string termsListId, string customerTypeListId, ICreditCardInformation creditCard)
        {
            Set(company, cff.Company);
            Set(firstName, cff.FirstName);
            Set(lastName, cff.LastName);
            SetAddress(bill, cff.BillAddress);
            SetAddress(ship, cff.ShipAddress);
            Set(phone, cff.Phone);
            Set(email, cff.Email);
            // The tax code is matched by full name; the other references are matched by ListID.
            Set(salesTaxCode.FullName, customerTaxCode);
            Set(itemSalesTax.ListID, taxListId);
            Set(terms.ListID, termsListId);
            Set(customerType.ListID, customerTypeListId);
            // Without a card number no card field is sent, so an expiration date never goes alone.
            if (creditCard == null || creditCard.CreditCardNumber.IsNullOrEmpty()) return;
            card.CreditCardNumber.SetValue(creditCard.CreditCardNumber);
            card.ExpirationMonth.SetValue(creditCard.ExpirationMonth);
            card.ExpirationYear.SetValue(creditCard.ExpirationYear);
            Set(card.NameOnCard, creditCard.NameOnCard);
            Set(card.CreditCardAddress, creditCard.CreditCardAddress);
            Set(card.CreditCardPostalCode, creditCard.CreditCardPostalCode);
        }

        private IQBIDType AddCustomerNamed(string name, CustomerFormattedFields cff, string customerTaxCode, string taxListId, ICreditCardInformation creditCard,
            string termsListId, string customerTypeListId)
        {
            IMsgSetRequest request = NewRequest();
            ICustomerAdd add = request.AppendCustomerAddRq();
            add.Name.SetValue(name);
            Fill(cff, add.CompanyName, add.FirstName, add.LastName, add.BillAddress, add.ShipAddress, add.Phone, add.Email, add.SalesTaxCodeRef, add.ItemSalesTaxRef,
                add.TermsRef, add.CustomerTypeRef, add.CreditCardInfo, customerTaxCode, taxListId, termsListId, customerTypeListId, creditCard);
            return ((ICustomerRet)Send(request)).ListID;
        }

        public IQBIDType AddCustomer(CustomerFormattedFields cff, string customerTaxCode, string taxListId, bool importByCompany,
            QuickbooksInvoice invoice, ICreditCardInformation creditCardInfo, bool firstMLast, string termsListId, string customerTypeListId)
        {
            // When no card details are given, the invoice's own card details are used.
            return AddCustomerNamed(cff.CustomerName(importByCompany, firstMLast), cff, customerTaxCode, taxListId, creditCardInfo ?? invoice, termsListId,
                customerTypeListId);
        }

        /// <summary>
        ///     Writes the order's customer fields over the customer's; its name stays as it is.
        /// </summary>
        public void UpdateCustomer(string listId, CustomerFormattedFields cff, string customerTaxCode, string taxListId, bool importByCompany,
            QuickbooksInvoice invoice, ICreditCardInformation creditCardInfo, bool firstMLast, string termsListId, string customerTypeListId)
        {
            // The current EditSequence is needed for the mod. QuickBooks rejects the change if the
            // customer was edited after this read.
            ICustomerRet customer = QueryCustomer(listId) ?? throw new QuickbooksException(3120, "Customer [" + listId + "] was not found in QuickBooks.");
            IMsgSetRequest request = NewRequest();
            ICustomerMod mod = request.AppendCustomerModRq();
            // Name is never set on the mod, so the customer keeps its name.
            mod.ListID.SetValue(listId);
            mod.EditSequence.SetValue(customer.EditSequence.GetValue());
            Fill(cff, mod.CompanyName, mod.FirstName, mod.LastName, mod.BillAddress, mod.ShipAddress, mod.Phone, mod.Email, mod.SalesTaxCodeRef, mod.ItemSalesTaxRef,
                mod.TermsRef, mod.CustomerTypeRef, mod.CreditCardInfo, customerTaxCode, taxListId, termsListId, customerTypeListId, creditCardInfo ?? invoice);
            Send(request);
        }

        /// <summary>
        ///     The customer named like the order's bill-to company, added when missing.
        /// </summary>
        public string AddCustomerByCompany(CustomerFormattedFields cff, string customerTaxCode, string taxListId,
            ICreditCardInformation creditCardInfo, string termsListId, string customerTypeListId)
        {
            return QueryCustomerByFullName(cff.Company) ??
                   AddCustomerNamed(cff.Company, cff, customerTaxCode, taxListId, creditCardInfo, termsListId, customerTypeListId).GetValue();
        }

        /// <summary>
        ///     The one customer named cff.Company that takes every such order, added when missing.
        /// </summary>
        public IQBIDType AddCustomerCompany(CustomerFormattedFields cff, string customerTaxCode, string taxListId,
            QuickbooksInvoice invoice, string termsListId, string customerTypeListId)
        {
            return QueryCustomers(null, cff.Company).FirstOrDefault()?.ListID ??
                   AddCustomerNamed(cff.Company, cff, customerTaxCode, taxListId, invoice, termsListId, customerTypeListId);
        }

        /// <summary>
        ///     Finds or adds the order's customer by name. A customer of that name matches when no
        ///     rule is set or a set rule holds (same email, same bill-to postal code); it is then
        ///     updated when automaticallyUpdateCustomer is set. A customer of that name that fails
        ///     the rules answers "NOMATCH". With no customer of that name, one with the same email
        ///     under the name-and-email rule answers "FUZZY"; otherwise the customer is added.
        /// </summary>
        public string AddCustomerIndividualNonInteractive(RestOrder order, CustomerFormattedFields cff, ICreditCardInformation creditCardInfo,
            string customerTaxCode, string taxListId, bool firstMLast, string termsListId, string customerTypeListId,
            bool matchOnNameAndEmail, bool matchOnNameAndZip, bool automaticallyUpdateCustomer)
        {
            string name = cff.CustomerName(false, firstMLast);
            ICustomerRet customer = QueryCustomers(null, name).FirstOrDefault();
            if (customer == null)
            {
                // This loads every customer and compares emails ignoring case. An order with no
                // email never gives "FUZZY".
                if (matchOnNameAndEmail && cff.Email.IsNotNullOrEmpty() && QueryCustomers(null, null).Any(other => cff.Email.EqualsIgnoreCase(other.Email?.GetValue())))
                    return "FUZZY";
                return AddCustomerNamed(name, cff, customerTaxCode, taxListId, creditCardInfo, termsListId, customerTypeListId).GetValue();
            }

            bool sameEmail = cff.Email.EqualsIgnoreCase(customer.Email?.GetValue());
            // If the order's postal code is null this is false, as is sameEmail when the order has
            // no email.
            bool sameZip = (cff.BillAddress?.PostalCode).EqualsIgnoreCase(customer.BillAddress?.PostalCode?.GetValue());
            // && binds before ||. With both rules set, a different email but the same postal code
            // still matches.
            if (!matchOnNameAndEmail && !matchOnNameAndZip || matchOnNameAndEmail && sameEmail || matchOnNameAndZip && sameZip)
            {
                string listId = customer.ListID.GetValue();
                if (automaticallyUpdateCustomer)
                    UpdateCustomer(listId, cff, customerTaxCode, taxListId, false, null, creditCardInfo, firstMLast, termsListId, customerTypeListId);
                return listId;
            }
            return "NOMATCH";
        }
    }
}
