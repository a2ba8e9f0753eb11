using System.Collections.Generic;
using DalbeVik.Services.Extensions;

namespace DalbeVik.ValueObjects
{
    /// <summary>
    ///     The QuickBooks lookup data an order is checked against. Every dictionary is keyed by the
    ///     upper-cased name (items also by full name and by ListID) and holds the ListID.
    /// </summary>
    public class MappingVo
    {
        public string NonTaxableCode { get; set; }
        public string ZeroTaxListId { get; set; }
        public Dictionary<string, string> TaxListByName { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> ClassList { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> TermsList { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> SalesRepList { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> PaymentMethodList { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> AccountList { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> InventorySites { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> CustomerTypeList { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> VendorDictionary { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, QuickbooksItem> ItemByName { get; set; } = new Dictionary<string, QuickbooksItem>();
        public Dictionary<string, QuickbooksItem> ItemByFullName { get; set; } = new Dictionary<string, QuickbooksItem>();
        public Dictionary<string, QuickbooksItem> ItemListByListId { get; set; } = new Dictionary<string, QuickbooksItem>();

        /// <summary>
        ///     The ListID of the named terms, or null when none is named or it is not in QuickBooks.
        /// </summary>
        public string FindDefaultCustomerTerms(string terms)
        {
            return TermsList.Get(terms.NotNullToUpper());
        }

        /// <summary>
        ///     The ListID of the named customer type, or null when none is named or it is not in
        ///     QuickBooks.
        /// </summary>
        public string FindDefaultCustomerType(string customerType)
        {
            return CustomerTypeList.Get(customerType.NotNullToUpper());
        }
    }
}
