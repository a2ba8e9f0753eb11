using System;
using System.Collections.Generic;
using QBFC13Lib;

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

        public string CreateTaxListIdIfNeeded(string name, string jurisdictionType, decimal taxRate, string accountingCode, string state)
        {
            throw new NotImplementedException("The QuickBooks side (issue 4)");
        }
    }
}
