/*
 * Numeric helpers for clamping, interpolation, mapping between ranges, angle conversion, inclusive
 * range tests and random values. Clamp accepts its bounds in either order, and the mapping
 * functions reuse it.
 */
using System;

namespace ArcTraxEditor.Common.Base
{
    internal static class Nums
    {
        /// <summary>
        /// Bounds are sorted first, so Clamp(12, 10, 0) finds min 0 and max 10 and returns 10.
        /// </summary>
        public static T Clamp<T>(this T val, T d0, T d1) where T : IComparable
        {
            T min = d0.CompareTo(d1) < 0 ? d0 : d1;
            T max = d0.CompareTo(d1) < 0 ? d1 : d0;
            if (val.CompareTo(min) < 0) return min;
            if (val.CompareTo(max) > 0) return max;
            return val;
        }

        public static double Lerp(double a, double b, double m)
        {
            return a + m * (b - a);
        }

        /// <summary>
        /// Maps x linearly from s0..s1 onto d0..d1, e.g. x 5 over 0..10 onto 100..200 gives 0.5 *
        /// 100 + 100 = 150. When s0 equals s1, x itself is used as the fraction.
        /// </summary>
        public static double VMap(double x, double s0, double s1, double d0, double d1, bool clamp = false)
        {
            double val = ((s1 != s0) ? (x - s0) / (s1 - s0) : x) * (d1 - d0) + d0;
            if (clamp == true) val = Clamp(val, d0, d1);
            return val;
        }

        public static double MapTo(double val, double d0, double d1, bool clamp = false)
        {
            double ret = val * (d1 - d0) + d0;
            if (clamp == true) ret = Clamp(ret, d0, d1);
            return ret;
        }

        /// <summary>
        /// Inverse of MapTo: val 150 over 100..200 gives 0.5, and clamping limits the fraction to
        /// 0..1.
        /// </summary>
        public static double MapFrom(double val, double s0, double s1, bool clamp = false)
        {
            double ret = (val - s0) / (s1 - s0);
            if (clamp == true) ret = Clamp(ret, 0.0, 1.0);
            return ret;
        }

        public static double DegToRad(double deg)
        {
            return deg * Math.PI / 180.0;
        }

        public static double RadToDeg(double rad)
        {
            return rad * 180.0 / Math.PI;
        }

        /// <summary>
        /// Inclusive at both ends. Unlike Clamp, the bounds are not reordered, so no value passes
        /// when v0 is above v1.
        /// </summary>
        public static bool IsInRange<T>(this T val, T v0, T v1) where T : IComparable
        {
            if (val.CompareTo(v0) < 0) return false;
            if (val.CompareTo(v1) > 0) return false;
            return true;
        }

        public static bool IsOutOfRange<T>(this T val, T v0, T v1) where T : IComparable
        {
            if (val.CompareTo(v0) < 0) return true;
            if (val.CompareTo(v1) > 0) return true;
            return false;
        }

        private static Random rnd = new Random();

        public static double RandP(double m = 1.0)
        {
            return rnd.NextDouble() * m;
        }
    }
}
