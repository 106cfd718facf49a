/*
 * Color space choices; sRGB is 0 and therefore the default value.
 */
namespace Scan.DataTypes.Enums
{
    public enum ColorSpace
    {
        sRGB,
        Adobe,
        Device
    }
}
