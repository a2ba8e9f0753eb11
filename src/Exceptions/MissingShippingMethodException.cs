/*
 * An exception that carries a shipping method, the QuickBooks code it maps to, and the platform,
 * BriroRen or QuickBooks, on which it is missing.
 */
using System;

namespace DalbeVik.Exceptions {
    [Serializable]
    internal class MissingShippingMethodException : Exception {
        public enum Platforms {
            BriroRen,
            Quickbooks
        }

        public MissingShippingMethodException(string shippingMethod, string quickbooksCode, Platforms platform) {
            ShippingMethod = shippingMethod;
            QuickbooksCode = quickbooksCode;
            Platform = platform;
        }

        public string ShippingMethod { get; }
        public string QuickbooksCode { get; }
        public Platforms Platform { get; }
    }
}
