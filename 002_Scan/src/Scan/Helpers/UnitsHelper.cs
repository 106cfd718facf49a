/*
 * Converts between pixels at a fixed 1200 per inch and mm, cm or inches. ChangeUnits goes through
 * pixels. Unknown units are logged and treated as mm.
 */
using Scan.DataTypes.Enums;

namespace Scan.Helpers;

public static class UnitsHelper
{
    /// <summary>
    /// Convert pixel to units (mm, inch or cm)
    /// </summary>
    public static float ToUnits(this float input, UnitType units)
    {
        switch(units)
        {
            case UnitType.mm:
            {
                // 1200 px is 1 inch, which is 25.4 mm.
                return input / 1200.0f * 25.4f;
            }
            case UnitType.cm:
            {
                return input / 1200.0f * 2.54f;
            }
            case UnitType.inch:
            {
                return input / 1200.0f;
            }
            default:
            {
                CtxLog.Log.WriteLine(CtxLog.Log.Level.Error, $"Unknown units: {units}");

                // Falls back to the mm conversion after logging.
                goto case UnitType.mm;
            }
        }
    }

    /// <summary>
    /// Convert units to pixel
    /// </summary>
    public static float FromUnits(float input, UnitType units)
    {
        switch(units)
        {
            case UnitType.mm:
            {
                return input * 1200.0f / 25.4f;
            }
            case UnitType.cm:
            {
                // 2.54 cm gives 1200 px.
                return input * 1200.0f / 2.54f;
            }
            case UnitType.inch:
            {
                return input * 1200.0f;
            }
            default:
            {
                CtxLog.Log.WriteLine(CtxLog.Log.Level.Error, $"Unknown units: {units}");

                // Falls back to the mm conversion after logging.
                goto case UnitType.mm;
            }
        }
    }

    /// <summary>
    /// Convert from one units type to another
    /// </summary>
    public static float ChangeUnits(this float input, UnitType fromUnits, UnitType toUnits)
    {
        // Converting 1 inch to mm goes 1 to 1200 px to 25.4.
        return ToUnits(FromUnits(input, fromUnits), toUnits);
    }
}
