/*
 * Copies the levels settings into the option structs of several image filters, choosing per image
 * type which fields apply. Black-and-white types skip brightness but receive despeckle and
 * hole-fill sizes. The black-and-white level goes to the adaptive 2006, adaptive 2012 or threshold
 * options, depending on the type.
 */
using CtxLog;
using TELSALIA.Logic.TaskWrapper.Filter;
using Scan.DataTypes.Enums;
using Scan.Settings;

namespace Scan.ExtensionMethods
{
    public static class LevelsSettingsExtensions
    {
        public static void FillClcOptions(this LevelsSettings settings, ref FilterCLCOptions options)
        {
            options.whiteAdd = settings.EnhanceWhite;
            options.blackAdd = settings.EnhanceBlack;
        }

        public static void FillLutOptions(this LevelsSettings settings, ImageType imageType, ref FilterLutOptions options)
        {
            // Brightness is left untouched for black-and-white types, while contrast, black and
            // white points, gamma and inversion are set for every type.
            if (!imageType.IsBwGroup())
            {
                options.brightness = settings.Brightness;
            }
            options.contrast = settings.Contrast;

            options.blackPoint = settings.BlackPoint;
            options.whitePoint = settings.WhitePoint;
            options.gamma = (float)settings.Gamma;
            options.negative = settings.Invert;
        }

        public static void FillDespeckleAndHolefillOptions(this LevelsSettings settings, ImageType imageType, ref FilterDespeckleOptions despeckleOptions, ref FilterHolefillOptions holefillOptions)
        {
            // For color and grayscale images, both option structs are returned unchanged.
            if (!imageType.IsBwGroup())
            {
                return;
            }

            despeckleOptions.size = settings.Despeckle;
            holefillOptions.size = settings.Holefill;
        }

        public static void FillBwLevelThreshold(this LevelsSettings settings, ImageType imageType, ref FilterColorDepthOptions options)
        {
            switch (imageType)
            {
                case ImageType.BwAdaptive2006:
                    options.bwAdaptiveOptions.bwa2006Options.level = settings.BwAdaptiveLevel2006;
                    break;

                case ImageType.BwAdaptive2012:
                    options.bwAdaptiveOptions.bwa2012Options.level = settings.BwAdaptiveLevel2012;
                    break;

                // Color and grayscale types take no black-and-white level, so the options stay as
                // they were.
                case ImageType.Color:
                case ImageType.ColorIndexed:
                case ImageType.Grayscale:
                    break;
                
                // Error-diffused and fixed-threshold modes both write the same threshold field
                // from BwThreshold.
                case ImageType.BwErrorDiffused:
                    options.bwThresholdOptions.threshold = (byte)settings.BwThreshold;
                    break;

                case ImageType.BwThreshold:
                    options.bwThresholdOptions.threshold = (byte)settings.BwThreshold;
                    break;

                // Unknown types are logged and leave the options unchanged.
                default:
                    Log.Error($"Unknown color mode: {imageType}");
                    break;
            }
        }
    }
}
