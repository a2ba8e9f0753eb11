using System.Collections.Generic;
using System.Linq;
using QBFC13Lib;
using DalbeVik.DAO;
using DalbeVik.Services.Extensions;
using DalbeVik.Services.QuickBooksAPI;
using DalbeVik.ValueObjects;

namespace DalbeVik.Services
{
    /// <summary>
    /// Makes sure each taxing jurisdiction of an order has a sales tax item in QuickBooks.
    /// </summary>
    public class TaxService
    {
        public QBSessionManager QbSessionManager { get; set; }
        public Dictionary<string, string> TaxListByName { get; set; }
        public Dictionary<string, string> VendorDictionary { get; set; }

        /// <summary>
        ///     The accounting code of the jurisdiction's sales tax item: the order's code, or a name
        ///     made from the jurisdiction when the order has none ("CA" for a state, "CA SALINAS
        ///     CITY" for a city). An item missing from QuickBooks is added with the order's rate (a
        ///     percentage) for the default sales tax agency, else the first agency, and entered in
        ///     TaxListByName. When it cannot be added the code is answered as it was.
        /// </summary>
        public string CreateTaxListIdIfNeeded(string name, string jurisdictionType, decimal taxRate, string accountingCode, string state)
        {
            string code = accountingCode.IsNotNullOrEmpty() ? accountingCode
                : CustomerFormattedFields.Cut((jurisdictionType == "state" ? name : state + " " + name + " " + jurisdictionType).NotNullToUpper().Trim(), 31);
            if (TaxListByName.ContainsKey(code.ToUpper())) return code;

            string listId = ItemSalesTaxQuery.DoItemSalesTaxQueryByName(QbSessionManager, code)?.ListId;
            if (listId == null)
            {
                string agency = AppData.GetImportSalesTaxToThisAgency(MerchantDao.GetActiveMerchant());
                string vendorListId = VendorDictionary.Get(agency.NotNullToUpper()) ?? VendorDictionary.OrderBy(vendor => vendor.Key).Select(vendor => vendor.Value).FirstOrDefault();
                listId = ItemSalesTaxAdd.DoItemSalesTaxAdd(QbSessionManager, code, BriroRenExtensions.ToTitleCase(name) + " " + jurisdictionType + " sales tax",
                    (double)taxRate, vendorListId);
            }
            if (listId == null) return accountingCode;
            TaxListByName[code.ToUpper()] = listId;
            return code;
        }
    }
}
