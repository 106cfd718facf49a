/*
 * Float helpers for distance comparison and for number formatting that uses fewer decimals as the
 * value grows.
 */
using System;
using Scan.DataTypes.Enums;
using Scan.Helpers;

namespace Scan.ExtensionMethods
{
    public static class FloatExtensions
    {
        public static bool DistanceEquals1200(this float f1, float f2)
        {
            // The tolerance is 0.01 inch converted into internal units, so two distances closer
            // than that count as equal.
            var precision = UnitsHelper.FromUnits(0.01f, UnitType.inch);
            return Math.Abs(f1 - f2) < precision;
        }

        public static string FormatAutoDecimals(this float f)
        {
            // The thresholds sit just below the rounding points so 9.996 prints as "10.0" rather
            // than "10.00". For example, 5.3 gives "5.30", 42.17 gives "42.2", 123.4 gives "123",
            // and 0 is raised to "0.01".
            if (f < 9.995)
                return $"{Math.Max(0.01, f):0.00}";

            if (f < 99.95)
                return $"{f:0.0}";

            return $"{f:0}";
        }

        public static string FormatAutoThreeDigits(this float f)
        {
            // Works the same way one decade lower: 0.5 gives "0.500", 3.14159 gives "3.14", 25
            // gives "25.0", and 0 becomes "0.001".
            if (f < 0.9995)
                return $"{Math.Max(0.001, f):0.000}";

            if (f < 9.995)
                return $"{f:0.00}";

            return $"{f:0.0}";
        }

        public static string MbToText(this float mb)
        {
            return $"{mb.FormatAutoDecimals()} MB";
        }
    }
}
