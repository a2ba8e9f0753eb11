using System.Collections.Generic;
using System.Threading;
using DalbeVik.RestObjects;
using DalbeVik.ValueObjects;

namespace DalbeVik
{
    /// <summary>
    ///     The running program's state per merchant: the orders needing export, the QuickBooks
    ///     lookup data and the default sales tax agency, plus the numbering of system events. It
    ///     lives as long as the process; the DAO keeps what must outlast it.
    /// </summary>
    public static class AppData
    {
        private static readonly object Sync = new object();
        private static readonly Dictionary<string, List<RestOrder>> OrdersNeedingExporting = new Dictionary<string, List<RestOrder>>();
        private static readonly Dictionary<string, MappingVo> Mappings = new Dictionary<string, MappingVo>();
        private static readonly Dictionary<string, string> ImportSalesTaxToThisAgency = new Dictionary<string, string>();
        private static int _systemEventId;

        private static string Key(string merchantId)
        {
            return merchantId ?? "";
        }

        /// <summary>
        ///     The cached list itself (empty when nothing is cached), so changes to it are seen by
        ///     later calls.
        /// </summary>
        public static List<RestOrder> GetOrdersNeedingExporting(string merchantId)
        {
            lock (Sync)
            {
                if (!OrdersNeedingExporting.TryGetValue(Key(merchantId), out List<RestOrder> orders))
                {
                    orders = new List<RestOrder>();
                    OrdersNeedingExporting[Key(merchantId)] = orders;
                }
                return orders;
            }
        }

        public static void SetOrdersNeedingExporting(string merchantId, List<RestOrder> orders)
        {
            lock (Sync) OrdersNeedingExporting[Key(merchantId)] = orders ?? new List<RestOrder>();
        }

        public static RestOrder GetOrder(string merchantId, string orderId)
        {
            lock (Sync) return GetOrdersNeedingExporting(merchantId).Find(order => order.OrderId == orderId);
        }

        /// <summary>
        ///     Puts the order in place of the cached order with the same id.
        /// </summary>
        public static void UpdateOrder(string merchantId, RestOrder order)
        {
            lock (Sync)
            {
                List<RestOrder> orders = GetOrdersNeedingExporting(merchantId);
                int index = orders.FindIndex(cached => cached.OrderId == order.OrderId);
                if (index >= 0) orders[index] = order;
            }
        }

        public static void RemoveOrder(string merchantId, RestOrder order)
        {
            lock (Sync) GetOrdersNeedingExporting(merchantId).RemoveAll(cached => cached.OrderId == order.OrderId);
        }

        public static MappingVo GetMappings(string merchantId)
        {
            lock (Sync) return Mappings.TryGetValue(Key(merchantId), out MappingVo mapping) ? mapping : null;
        }

        public static void SetMappings(string merchantId, MappingVo mappings)
        {
            lock (Sync) Mappings[Key(merchantId)] = mappings;
        }

        public static string GetImportSalesTaxToThisAgency(string merchantId)
        {
            lock (Sync) return ImportSalesTaxToThisAgency.TryGetValue(Key(merchantId), out string agency) ? agency : null;
        }

        public static void SetImportSalesTaxToThisAgency(string merchantId, string vendorName)
        {
            lock (Sync) ImportSalesTaxToThisAgency[Key(merchantId)] = vendorName;
        }

        /// <summary>
        ///     A new number for each call, pairing the BEGIN and END lines of one event in the log.
        /// </summary>
        public static int GetSystemEventId()
        {
            return Interlocked.Increment(ref _systemEventId);
        }
    }
}
