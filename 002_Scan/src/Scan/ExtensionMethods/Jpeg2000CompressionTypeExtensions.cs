/*
 * Gives each JPEG 2000 compression choice a localized label and the matching compression mode of
 * the file task. Lossless, FixedRatio and FixedSize map to Lossless, Ratio and Size.
 */
using CtxLog;
using TELSALIA.Logic.TaskWrapper.File;
using Scan.DataTypes.Enums;
using Scan.Properties;

namespace Scan.ExtensionMethods
{
    public static class Jpeg2000CompressionTypeExtensions
    {
        public static string Text(this Jpeg2000CompressionType compression)
        {
            switch (compression)
            {
                case Jpeg2000CompressionType.Lossless:
                    return Resources.Compression_Lossless;
                case Jpeg2000CompressionType.FixedRatio:
                    return Resources.Compression_FixedRatio;
                case Jpeg2000CompressionType.FixedSize:
                    return Resources.Compression_FixedSize;
                // An unknown value is logged and shown by its enum name, so it still gets a label.
                default:
                    Log.Error($"Unknown compression: {compression}");
                    return compression.ToString();
            }
        }

        public static Jpeg2000CompressionModeType TaskValue(this Jpeg2000CompressionType compression)
        {
            switch (compression)
            {
                case Jpeg2000CompressionType.Lossless:
                    return Jpeg2000CompressionModeType.Lossless;
                case Jpeg2000CompressionType.FixedRatio:
                    return Jpeg2000CompressionModeType.Ratio;
                case Jpeg2000CompressionType.FixedSize:
                    return Jpeg2000CompressionModeType.Size;
                // An unknown value is logged and mapped to Ratio, unlike the display text, which
                // falls back to the raw name.
                default:
                    Log.Error($"Unknown compression: {compression}");
                    return Jpeg2000CompressionModeType.Ratio;
            }
        }
    }
}
