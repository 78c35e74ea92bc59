/*
 * Looks bound values up in a dictionary with a fallback. A sequence of keys becomes a sequence of
 * values, a single key becomes one value, and any other value becomes the default.
 */
using ArcTraxEditor.Common.Base;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ArcTraxEditor.Impl.Views.Converters
{

    /// <summary>
    /// 辞書検索変換
    /// </summary>
    internal static class DictionaryMatchingConverterCore
    {
        public static object Convert<K, V>(object value, Dictionary<K, V> dict, V defaultValue)
        {
            // The sequence case is tested first, and its Select is deferred, so the lookups run
            // only when the binding enumerates the result.
            if (value is IEnumerable<K>) { return (value as IEnumerable<K>).Select(key => dict.GetValueOrDefault(key, defaultValue)); }
            if (value is K) { return dict.GetValueOrDefault((K)value, defaultValue); }
            return defaultValue;
        }

    }
}
