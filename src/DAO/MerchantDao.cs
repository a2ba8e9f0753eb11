using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LiteDB;
using Newtonsoft.Json;
using DalbeVik.RestObjects;
using DalbeVik.Utils;
using DalbeVik.ValueObjects;

namespace DalbeVik.DAO
{
    /// <summary>
    ///     The program's store: a LiteDB file named DatabaseName in App.DbDirectory holding the
    ///     merchant accounts (tokens encrypted), the active merchant, each merchant's settings and
    ///     downloaded orders, and the proxy settings. Every call opens the file under one lock, so
    ///     the UI's parallel tasks never hold it at the same time.
    /// </summary>
    public static class MerchantDao
    {
        private const int SingleRecordId = 1;
        private static readonly object Sync = new object();

        public static string DatabaseName { get; set; } = "dalbevik_v5.db";

        private class ActiveMerchantRecord
        {
            public int Id { get; set; }
            public string MerchantId { get; set; }
        }

        private class OrdersRecord
        {
            public string Id { get; set; }
            public string OrdersJson { get; set; }
        }

        private class RegistryRecord
        {
            public int Id { get; set; }
        }

        private static T Use<T>(Func<LiteDatabase, T> work)
        {
            lock (Sync)
            {
                Directory.CreateDirectory(App.DbDirectory);
                using (var db = new LiteDatabase(Path.Combine(App.DbDirectory, DatabaseName)))
                {
                    return work(db);
                }
            }
        }

        private static MerchantAccountVo WithTokens(MerchantAccountVo account, Func<string, string> convert)
        {
            return new MerchantAccountVo
            {
                MerchantId = account.MerchantId,
                AccessToken = convert(account.AccessToken),
                RefreshToken = convert(account.RefreshToken),
                ExpiresIn = account.ExpiresIn,
                Scope = account.Scope,
                TokenType = account.TokenType
            };
        }

        public static List<MerchantAccountVo> GetMerchantAccounts()
        {
            return Use(db => db.GetCollection<MerchantAccountVo>("accounts").FindAll()
                .Select(stored => WithTokens(stored, TokenProtection.Unprotect)).ToList());
        }

        public static MerchantAccountVo GetMerchantAccount(string merchantId)
        {
            if (merchantId.IsNullOrEmpty()) return null;
            MerchantAccountVo stored = Use(db => db.GetCollection<MerchantAccountVo>("accounts").FindById(merchantId));
            return stored == null ? null : WithTokens(stored, TokenProtection.Unprotect);
        }

        public static void InsertUpdateMerchantAccount(MerchantAccountVo account)
        {
            MerchantAccountVo stored = WithTokens(account, TokenProtection.Protect);
            Use(db => db.GetCollection<MerchantAccountVo>("accounts").Upsert(stored));
        }

        public static void DeleteMerchant(string merchantId)
        {
            Use(db => db.GetCollection<MerchantAccountVo>("accounts").Delete(merchantId));
        }

        /// <summary>
        ///     Null when no merchant is active (the store reads a cleared one back as null).
        /// </summary>
        public static string GetActiveMerchant()
        {
            return Use(db => db.GetCollection<ActiveMerchantRecord>("active").FindById(SingleRecordId)?.MerchantId);
        }

        public static void InsertUpdateActiveMerchant(string merchantId)
        {
            Use(db => db.GetCollection<ActiveMerchantRecord>("active")
                .Upsert(new ActiveMerchantRecord { Id = SingleRecordId, MerchantId = merchantId }));
        }

        public static SettingsVo GetSettings(string merchantId)
        {
            if (merchantId.IsNullOrEmpty()) return null;
            return Use(db => db.GetCollection<SettingsVo>("settings").FindById(merchantId));
        }

        public static void InsertUpdateSettings(SettingsVo settings)
        {
            Use(db => db.GetCollection<SettingsVo>("settings").Upsert(settings));
        }

        /// <summary>
        ///     The stored proxy settings, or settings that use no proxy when none were saved.
        /// </summary>
        public static ProxySettingsVo GetProxySettings()
        {
            return Use(db => db.GetCollection<ProxySettingsVo>("proxy").FindById(SingleRecordId))
                   ?? new ProxySettingsVo { Id = SingleRecordId };
        }

        public static void InsertUpdateProxySettings(ProxySettingsVo proxySettings)
        {
            proxySettings.Id = SingleRecordId;
            Use(db => db.GetCollection<ProxySettingsVo>("proxy").Upsert(proxySettings));
        }

        /// <summary>
        ///     The merchant's downloaded orders as last saved, with their validation state.
        /// </summary>
        public static List<RestOrder> GetOrders(string merchantId)
        {
            OrdersRecord record = merchantId == null ? null : Use(db => db.GetCollection<OrdersRecord>("orders").FindById(merchantId));
            return record == null
                ? new List<RestOrder>()
                : JsonConvert.DeserializeObject<List<RestOrder>>(record.OrdersJson) ?? new List<RestOrder>();
        }

        public static void InsertUpdateOrders(string merchantId, List<RestOrder> orders)
        {
            var record = new OrdersRecord { Id = merchantId, OrdersJson = JsonConvert.SerializeObject(orders) };
            Use(db => db.GetCollection<OrdersRecord>("orders").Upsert(record));
        }

        /// <summary>
        ///     True once the store has been set up as the program's registry of settings.
        /// </summary>
        public static bool IsRegistryBeingUsed()
        {
            return Use(db => db.GetCollection<RegistryRecord>("registry").Exists(Query.All()));
        }

        /// <summary>
        ///     Sets the store up as the registry: marks it in use and saves the proxy settings it
        ///     starts with.
        /// </summary>
        public static void ConvertToRegistry()
        {
            ProxySettingsVo proxySettings = GetProxySettings();
            InsertUpdateProxySettings(proxySettings);
            Use(db => db.GetCollection<RegistryRecord>("registry").Upsert(new RegistryRecord { Id = SingleRecordId }));
        }

        public static void ResetRegistryForFurtherTesting()
        {
            Use(db => db.GetCollection<RegistryRecord>("registry").DeleteAll());
        }
    }
}
