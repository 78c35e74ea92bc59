/*
 * Small sequence helpers: running an action on each element, and taking a slice between two
 * indices.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ArcTraxEditor.Common.Base
{
    internal static class IEnumerableExtension
    {
        public static void Iter<T>(this IEnumerable<T> ar, Action<T> func)
        {
            foreach (var e in ar)
            {
                func(e);
            }
        }

        /// <summary>
        /// Takes indices a up to but not including b, e.g. a 2 and b 5 give indices 2, 3 and 4; b
        /// at or below a gives nothing.
        /// </summary>
        public static IEnumerable<T> SkipTake<T>(this IEnumerable<T> ar, int a, int b)
        {
            return ar.Skip(a).Take(b - a);
        }
    }
}
