using System;
using System.Globalization;

namespace DalbeVik
{
    /// <summary>
    /// String helpers used across the program. Each one treats a null string as empty instead of
    /// throwing.
    /// </summary>
    public static class BriroRenExtensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNotNullOrEmpty(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        public static bool IsNotEmpty(string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        public static string NotNull(this string value)
        {
            return value ?? "";
        }

        public static string NotNullToUpper(this string value)
        {
            return value.NotNull().ToUpper();
        }

        public static bool EqualsIgnoreCase(this string value, string other)
        {
            return value != null && string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The first value that is not null or empty, else the last one.
        /// </summary>
        public static string Coalasce(string first, string second)
        {
            return first.IsNotNullOrEmpty() ? first : second;
        }

        /// <summary>
        /// "SANTA CRUZ" and "santa cruz" both give "Santa Cruz".
        /// </summary>
        public static string ToTitleCase(string value)
        {
            return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(value.NotNull().ToLower());
        }
    }
}
