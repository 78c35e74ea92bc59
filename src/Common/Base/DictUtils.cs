/*
 * Dictionary lookup that returns a fallback instead of throwing when the key is missing. A hit
 * costs two lookups.
 */
namespace ArcTraxEditor.Common.Base
{
    internal static class DictUtils
    {
        public static V GetValueOrDefault<K, V>(this System.Collections.Generic.Dictionary<K, V> dict, K key, V defaultValue = default(V))
        {
            if (dict.ContainsKey(key) == true) return dict[key];
            return defaultValue;
        }
    }
}
