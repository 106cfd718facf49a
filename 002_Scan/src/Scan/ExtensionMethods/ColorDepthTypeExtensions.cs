/*
 * Maps a scan ColorDepthType to the image transfer library's ImageType, and reports whether a
 * depth uses 16 bits.
 */
using TELSALIA.Logic.TaskWrapper.ImageTransfer;
using Scan.DataTypes.Enums;

namespace Scan.ExtensionMethods;

public static class ColorDepthTypeExtensions
{
    public static ImageType Convert(this ColorDepthType colorDepth)
    {
        switch (colorDepth)
        {
            case ColorDepthType.Bw:
                return ImageType.BwThreshold;
            // Bit depth is dropped here, so Gray8 and Gray16 both become Grayscale; Is16Bit
            // carries that detail separately.
            case ColorDepthType.Gray8:
            case ColorDepthType.Gray16:
                return ImageType.Grayscale;
            case ColorDepthType.Palette:
                return ImageType.ColorIndexed;
            case ColorDepthType.Rgb:
            case ColorDepthType.Rgb16:
                return ImageType.Color;
            default:
                // An unknown depth is logged and treated as Color.
                CtxLog.Log.WriteLine(CtxLog.Log.Level.Error, $"Unknown color depth: {colorDepth}");
                return ImageType.Color;
        }
    }

    public static bool Is16Bit(this ColorDepthType colorDepth)
    {
        return colorDepth switch
        {
            ColorDepthType.Rgb16 => true,
            ColorDepthType.Gray16 => true,
            _ => false
        };
    }
}
