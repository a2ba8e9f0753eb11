#region

using System;
using System.Net;
using LiteDB;
using log4net;
using Newtonsoft.Json;

#endregion

namespace DalbeVik.ValueObjects
{
    /// <summary>
    ///     Encapsulates a proxy settings.
    /// </summary>
    public class ProxySettingsVo
    {
        /// <summary>
        /// One logger shared by all instances, named after this class.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        ///     Primary key.
        /// </summary>
        [BsonId]
        public int Id { get; set; }

        /// <summary>
        ///     True to use a proxy server; otherwise, false.
        /// </summary>
        public bool UseProxyServer { get; set; }

        /// <summary>
        ///     The proxy server, if one should be used.
        /// </summary>
        public String ProxyServerAddress { get; set; }

        /// <summary>
        ///     The proxy server port.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int ProxyServerPort { get; set; }

        /// <summary>
        ///     Gets the web proxy that corresponds to the proxy settings.
        /// </summary>
        /// <returns>Web proxy or null depending on the settings.</returns>
        /// <exception cref="Exception">If web proxy configuration fails.</exception>
        public WebProxy WebProxy
        {
            get
            {
                // Stays null unless construction below succeeds.
                WebProxy webProxy = null;

                if (UseProxyServer == false)
                    return null;

                // The interpolated string is already formatted before DebugFormat sees it, so
                // braces inside the address would be read as format placeholders.
                Log.DebugFormat($"Proxy server: {nameof(ProxyServerAddress)}=[{ProxyServerAddress}], {nameof(ProxyServerPort)}=[{ProxyServerPort}]");

                // Proxy is built only when an address is set and the port is non-zero; with
                // UseProxyServer true but either missing, the getter returns null, the same as no
                // proxy.
                if (ProxyServerAddress.IsNotNullOrEmpty() && ProxyServerPort != 0)
                    try
                    {
                        webProxy = new WebProxy(ProxyServerAddress, ProxyServerPort);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Proxy server configuration failed", ex);
                        // Rethrow keeps the original exception and stack trace after logging, so
                        // callers still see why the WebProxy constructor rejected the address or
                        // port.
                        throw;
                    }

                return webProxy;
            }
        }

        public override string ToString()
        {
            return $"{nameof(Id)}: {Id}, {nameof(UseProxyServer)}: {UseProxyServer}, {nameof(ProxyServerAddress)}: {ProxyServerAddress}, {nameof(ProxyServerPort)}: {ProxyServerPort}";
        }
    }
}
