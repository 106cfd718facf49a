/*
 * Maps a ColorSpace value to its localized display text from the resources. An unrecognized value
 * is logged as an error and falls back to the enum member's own name.
 */
using CtxLog;
using Scan.DataTypes.Enums;
using Scan.Properties;

namespace Scan.ExtensionMethods
{
    public static class ColorSpaceExtensions
    {
        public static string Text(this ColorSpace colorSpace)
        {
            switch (colorSpace)
            {
                case ColorSpace.sRGB:
                    return Resources.ColorSpace_sRGB;
                case ColorSpace.Adobe:
                    return Resources.ColorSpace_Adobe;
                case ColorSpace.Device:
                    return Resources.ColorSpace_Device;
                default:
                    Log.WriteLine(Log.Level.Error, $"Unknown color space: {colorSpace}");
                    return colorSpace.ToString();
            }
        }
    }
}
