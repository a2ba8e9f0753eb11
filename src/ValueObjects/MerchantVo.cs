using System.Net;
using DalbeVik.Services;

namespace DalbeVik.ValueObjects
{
    /// <summary>
    ///     Everything one task needs about the active merchant: account, settings, proxy,
    ///     QuickBooks lookup data and an open QuickBooks connection.
    /// </summary>
    public class MerchantVo
    {
        public MerchantVo(string merchantId, MerchantAccountVo account, SettingsVo settings, ProxySettingsVo proxySettings)
        {
            MerchantId = merchantId;
            Account = account;
            Settings = settings;
            WebProxy = proxySettings?.WebProxy;
        }

        public string MerchantId { get; }
        public MerchantAccountVo Account { get; }
        public SettingsVo Settings { get; }
        public WebProxy WebProxy { get; }
        public MappingVo Mapping { get; set; }
        public QuickbooksService Quickbooks { get; set; }

        public void DisconnectQuickBooks()
        {
            Quickbooks?.Disconnect();
        }
    }
}
