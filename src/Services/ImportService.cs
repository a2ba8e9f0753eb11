using System;
using System.Threading.Tasks;
using DalbeVik.RestObjects;
using DalbeVik.ValueObjects;

namespace DalbeVik.Services
{
    /// <summary>
    /// Turns a validated order into a QuickBooks transaction.
    /// </summary>
    public class ImportService
    {
        private readonly MerchantVo _merchant;

        public ImportService(MerchantVo merchant)
        {
            _merchant = merchant;
        }

        public static string DetermineLegacyTaxCode(RestOrder order, bool logDecision)
        {
            throw new NotImplementedException("The QuickBooks side (issue 4)");
        }

        public Task<bool> ImportOrdersAsync(RestOrder order)
        {
            throw new NotImplementedException("Import validated orders into QuickBooks (issue 5)");
        }
    }
}
