using System.Collections.Generic;

namespace DalbeVik.Services.Extensions
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// The value under the key, or the default (null for references) when the key is missing.
        /// </summary>
        public static TValue Get<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            return key != null && dictionary.TryGetValue(key, out TValue value) ? value : default(TValue);
        }
    }
}
