/*
 * An exception that carries the order coupon lacking an accounting code and the platform, BriroRen
 * or QuickBooks, on which it is missing.
 */
using System;
using DalbeVik.RestObjects;

namespace DalbeVik.Exceptions {
    [Serializable]
    internal class MissingCouponAccountingCodeException : Exception {
        public enum Platforms {
            BriroRen,
            Quickbooks
        }

        public MissingCouponAccountingCodeException(RestOrderCoupon coupon, Platforms platform) {
            Coupon = coupon;
            Platform = platform;
        }

        public RestOrderCoupon Coupon { get; }
        public Platforms Platform { get; }
    }
}
