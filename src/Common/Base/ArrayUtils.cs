/*
 * Builds arrays of length n by calling a factory once per slot, in index order, either without
 * arguments or given the index.
 */
namespace ArcTraxEditor.Common.Base
{
    internal static class ArrayUtils
    {
        /// <summary>
        /// Each slot gets its own factory call, so slots share an object only if the factory
        /// returns the same one.
        /// </summary>
        public static T[] InitArray<T>(int n, System.Func<T> func)
        {
            var ar = new T[n];
            for (int i = 0; i < n; ++i)
            {
                ar[i] = func();
            }
            return ar;
        }

        public static T[] InitArray<T>(int n, System.Func<int, T> func)
        {
            var ar = new T[n];
            for (int i = 0; i < n; ++i)
            {
                ar[i] = func(i);
            }
            return ar;
        }
    }
}
