using System;
using System.Collections.Generic;
using QBFC13Lib;
using DalbeVik.RestObjects;
using DalbeVik.ValueObjects;

namespace DalbeVik.Services
{
    /// <summary>
    /// One session with QuickBooks Desktop and the requests DalbeVik sends through it.
    /// </summary>
    public class QuickbooksService
    {
        private const string Issue = "The QuickBooks side (issue 4)";

        public QuickbooksService(string country)
        {
            Country = country;
        }

        public string Country { get; }
        public QBSessionManager SessionManager { get; private set; }
        public bool IsConnected { get; private set; }

        public static QuickbooksService GetActiveQuickbooksService() => throw new NotImplementedException(Issue);
        public void Connect() => throw new NotImplementedException(Issue);
        public void Disconnect() => throw new NotImplementedException(Issue);
        public MappingVo LoadQuickbooksLookupData() => throw new NotImplementedException(Issue);
        public List<QuickbooksVendor> QueryVendorList() => throw new NotImplementedException(Issue);
        public string AddSalesTax(QuickbooksSalesTax salesTax) => throw new NotImplementedException(Issue);
        public ICustomerRet QueryCustomer(string listId) => throw new NotImplementedException(Issue);
        public string QueryCustomerByFullName(string fullName) => throw new NotImplementedException(Issue);

        public IQBIDType AddCustomer(CustomerFormattedFields cff, string customerTaxCode, string taxListId, bool importByCompany,
            QuickbooksInvoice invoice, ICreditCardInformation creditCardInfo, bool firstMLast, string termsListId, string customerTypeListId) =>
            throw new NotImplementedException(Issue);

        public void UpdateCustomer(string listId, CustomerFormattedFields cff, string customerTaxCode, string taxListId, bool importByCompany,
            QuickbooksInvoice invoice, ICreditCardInformation creditCardInfo, bool firstMLast, string termsListId, string customerTypeListId) =>
            throw new NotImplementedException(Issue);

        public string AddCustomerByCompany(CustomerFormattedFields cff, string customerTaxCode, string taxListId,
            ICreditCardInformation creditCardInfo, string termsListId, string customerTypeListId) =>
            throw new NotImplementedException(Issue);

        public IQBIDType AddCustomerCompany(CustomerFormattedFields cff, string customerTaxCode, string taxListId,
            QuickbooksInvoice invoice, string termsListId, string customerTypeListId) =>
            throw new NotImplementedException(Issue);

        public string AddCustomerIndividualNonInteractive(RestOrder order, CustomerFormattedFields cff, ICreditCardInformation creditCardInfo,
            string customerTaxCode, string taxListId, bool firstMLast, string termsListId, string customerTypeListId,
            bool matchOnNameAndEmail, bool matchOnNameAndZip, bool automaticallyUpdateCustomer) =>
            throw new NotImplementedException(Issue);
    }
}
