/*
 * Limits a comparable value to the inclusive range min to max, returning whichever bound it
 * crosses.
 */
using System;

namespace Scan.ExtensionMethods
{
    public static class IComparableExtensions
    {
        public static T Clamp<T>(this T val, T min, T max) where T : IComparable<T>
        {
            if (val.CompareTo(min) < 0) return min;
            if (val.CompareTo(max) > 0) return max;
            return val;
        }
    }
}
