using System;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using DalbeVik.RestObjects;
using DalbeVik.ValueObjects;

namespace DalbeVik.Services
{
    /// <summary>
    /// Turns a validated order into a QuickBooks transaction.
    /// </summary>
    public class ImportService
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly MerchantVo _merchant;

        public ImportService(MerchantVo merchant)
        {
            _merchant = merchant;
        }

        /// <summary>
        ///     The order's single QuickBooks tax code: the accounting code of the most specific
        ///     jurisdiction (postal code, city, county, state, country) that has a positive rate and a
        ///     code, or null when none has.
        /// </summary>
        public static string DetermineLegacyTaxCode(RestOrder order, bool logDecision)
        {
            var jurisdictions = new[]
            {
                ("postal code", order.TaxRatePostalCode, order.TaxPostalCodeAccountingCode), ("city", order.TaxRateCity, order.TaxCityAccountingCode),
                ("county", order.TaxRateCounty, order.TaxCountyAccountingCode), ("state", order.TaxRateState, order.TaxStateAccountingCode),
                ("country", order.TaxRateCountry, order.TaxCountryAccountingCode)
            };
            foreach (var (jurisdiction, rate, code) in jurisdictions)
            {
                if (rate <= 0m || code.IsNullOrEmpty()) continue;
                if (logDecision) Log.Debug("[IS] Order " + order.OrderId + ": tax code [" + code + "] of the " + jurisdiction + " at " + rate + "%.");
                return code;
            }
            if (logDecision) Log.Debug("[IS] Order " + order.OrderId + ": no jurisdiction with a rate and a tax code.");
            return null;
        }

        public Task<bool> ImportOrdersAsync(RestOrder order)
        {
            throw new NotImplementedException("Import validated orders into QuickBooks (issue 5)");
        }
    }
}
