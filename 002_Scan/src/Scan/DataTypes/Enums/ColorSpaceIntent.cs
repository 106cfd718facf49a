/*
 * Two white point intents; AdjustedWhitePoint is 0 and the default.
 */
namespace Scan.DataTypes.Enums
{
    public enum ColorSpaceIntent
    {
        AdjustedWhitePoint,
        AbsoluteWhitePoint
    }
}
