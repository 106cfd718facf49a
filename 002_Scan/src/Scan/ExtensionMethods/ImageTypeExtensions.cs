/*
 * Sorts each ImageType into mutually exclusive color, grayscale and black-and-white groups, and
 * splits black-and-white further into threshold and adaptive subgroups. Each predicate lists every
 * known value explicitly, so a newly added enum value reaches the default branch, which logs an
 * error. The defaults differ: an unknown type counts as color, but not as grayscale,
 * black-and-white, threshold or adaptive.
 */
using CtxLog;
using Scan.DataTypes.Enums;

namespace Scan.ExtensionMethods
{
    public static class ImageTypeExtensions
    {
        public static bool IsColorGroup(this ImageType imageType)
        {
            switch (imageType)
            {
                case ImageType.Color:
                case ImageType.ColorIndexed:
                    return true;

                case ImageType.Grayscale:
                case ImageType.BwErrorDiffused:
                case ImageType.BwThreshold:
                case ImageType.BwAdaptive2006:
                case ImageType.BwAdaptive2012:
                    return false;

                // An unknown type is reported and treated as color; this is the only group whose
                // fallback answers true.
                default:
                    Log.Error($"Unknown color mode: {imageType}");
                    return true;
            }
        }

        public static bool IsGrayscaleGroup(this ImageType imageType)
        {
            switch (imageType)
            {
                case ImageType.Grayscale:
                    return true;
                
                case ImageType.Color:
                case ImageType.ColorIndexed:
                case ImageType.BwErrorDiffused:
                case ImageType.BwThreshold:
                case ImageType.BwAdaptive2006:
                case ImageType.BwAdaptive2012:
                    return false;

                default:
                    Log.Error($"Unknown color mode: {imageType}");
                    return false;
            }
        }

        /// <summary>
        /// The four Bw values form this group. LevelsSettingsExtensions uses it to skip brightness
        /// and to apply despeckle and hole-fill.
        /// </summary>
        public static bool IsBwGroup(this ImageType imageType)
        {
            switch (imageType)
            {
                case ImageType.Color:
                case ImageType.ColorIndexed:
                case ImageType.Grayscale:
                    return false;

                case ImageType.BwErrorDiffused:
                case ImageType.BwThreshold:
                case ImageType.BwAdaptive2006:
                case ImageType.BwAdaptive2012:
                    return true;

                default:
                    Log.Error($"Unknown color mode: {imageType}");
                    return false;
            }
        }

        /// <summary>
        /// Groups BwErrorDiffused with BwThreshold. FillBwLevelThreshold writes both to the same
        /// single threshold field.
        /// </summary>
        public static bool IsBwThresholdGroup(this ImageType imageType)
        {
            switch (imageType)
            {
                case ImageType.Color:
                case ImageType.ColorIndexed:
                case ImageType.Grayscale:
                case ImageType.BwAdaptive2006:
                case ImageType.BwAdaptive2012:
                    return false;

                case ImageType.BwErrorDiffused:
                case ImageType.BwThreshold:
                    return true;

                default:
                    Log.Error($"Unknown color mode: {imageType}");
                    return false;
            }
        }

        /// <summary>
        /// True only for the two adaptive variants. Together with IsBwThresholdGroup, this covers
        /// all four black-and-white types without overlap.
        /// </summary>
        public static bool IsBwAdaptiveGroup(this ImageType imageType)
        {
            switch (imageType)
            {
                case ImageType.Color:
                case ImageType.ColorIndexed:
                case ImageType.Grayscale:
                case ImageType.BwErrorDiffused:
                case ImageType.BwThreshold:
                    return false;

                case ImageType.BwAdaptive2006:
                case ImageType.BwAdaptive2012:
                    return true;

                default:
                    Log.Error($"Unknown color mode: {imageType}");
                    return false;
            }
        }
    }
}
