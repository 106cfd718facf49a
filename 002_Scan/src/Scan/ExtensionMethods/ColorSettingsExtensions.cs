/*
 * Translates colour settings into the option objects of the LUT, CSC, CLC and ICC image filters
 * and chooses ICC profile paths. Each public method first checks that the image type is in the
 * colour group; if it is not, the options are left as they were or an empty path is returned. The
 * ICC methods also need colour management to be enabled. FillIccOptions fills source, target and
 * intent in that order through private helpers. Both it and GetIccPath use GetSourceProfile to
 * find the source profile.
 */
using System.IO;
using CtxLog;
using TELSALIA.Logic.TaskWrapper.Filter;
using TELSALIA.Logic.TaskWrapper.TaskEngine;
using Scan.DataTypes.Enums;
using Scan.Helpers;
using Scan.Settings;

namespace Scan.ExtensionMethods
{
    public static class ColorSettingsExtensions
    {
        public static void FillLutOptions(this ColorSettings settings, ImageType imageType, ref FilterLutOptions options)
        {
            if (!imageType.IsColorGroup())
                return;

            // Each channel balance is mapped separately, so the three channels do not affect each
            // other.
            options.red = Balance2Gamma(settings.Red);
            options.green = Balance2Gamma(settings.Green);
            options.blue = Balance2Gamma(settings.Blue);
        }

        /// <summary>
        /// Positive balances scale by 1/100 and negative ones by 1/200, so the factor never drops
        /// below zero for values down to -200. For example, 50 gives 1.5, -50 gives 0.75, 100 gives
        /// 2.0 and -100 gives 0.5.
        /// </summary>
        private static float Balance2Gamma(int balance)
        {
            return balance >= 0
                ? 1 + (balance / 100f)
                : 1 + (balance / 200f);
        }

        public static void FillCscOptions(this ColorSettings settings, ImageType imageType, ref FilterCSCOptions options)
        {
            if (!imageType.IsColorGroup())
                return;

            options.saturation = settings.Saturation;
        }

        public static void FillClcOptions(this ColorSettings settings, ImageType imageType, ref FilterCLCOptions options)
        {
            if (!imageType.IsColorGroup())
                return;

            options.snapToGray = settings.EnhanceGray;
        }

        /// <summary>
        /// Returns the single profile that applies to the chosen colour space. For Device this is
        /// the source profile, which can itself be empty when an opened file has no embedded
        /// profile. An unknown colour space is logged and yields an empty path.
        /// </summary>
        public static string GetIccPath(this ColorSettings settings, ScannerFamilyHelper scannerFamily, ImageType imageType, bool isOpenedFile)
        {
            if (!imageType.IsColorGroup())
                return "";

            if (!settings.EnableColorManagement)
                return "";

            switch (settings.ColorSpace)
            {
                case ColorSpace.sRGB:
                    return IcmHelper.sRGB;
                case ColorSpace.Adobe:
                    return IcmHelper.Adobe;
                case ColorSpace.Device:
                    return settings.GetSourceProfile(scannerFamily, isOpenedFile);
                default:
                    Log.WriteLine(Log.Level.Error, $"Unknown color space: {settings.ColorSpace}");
                    return "";
            }
        }

        public static void FillIccOptions(this ColorSettings settings, ScannerFamilyHelper scannerFamily, ImageType imageType, bool isOpenedFile, TransferTargetType target, ref FilterIccOptions options)
        {
            if (!imageType.IsColorGroup())
                return;

            if (!settings.EnableColorManagement)
                return;

            settings.FillIccSource(scannerFamily, isOpenedFile, ref options);
            settings.FillIccTarget(target, ref options);
            settings.FillIccIntent(ref options);
        }

        private static void FillIccSource(this ColorSettings settings, ScannerFamilyHelper scannerFamily, bool isOpenedFile, ref FilterIccOptions options)
        {
            options.sourcePath = settings.GetSourceProfile(scannerFamily, isOpenedFile);
        }

        private static void FillIccTarget(this ColorSettings settings, TransferTargetType target, ref FilterIccOptions options)
        {
            // Only the CLIENT target follows the user's colour space; every other target always
            // gets sRGB.
            if (target == TransferTargetType.CLIENT)
            {
                switch (settings.ColorSpace)
                {
                    case ColorSpace.sRGB:
                        options.targetPath = IcmHelper.sRGB;
                        break;
                    case ColorSpace.Adobe:
                        options.targetPath = IcmHelper.Adobe;
                        break;
                    // For Device the target path is not assigned, so it keeps whatever value the
                    // caller's options already held.
                    case ColorSpace.Device:
                        break;
                    default:
                        Log.WriteLine(Log.Level.Error, $"Unknown color space: {settings.ColorSpace}");
                        // An unknown colour space is logged and then falls back to sRGB, so a
                        // CLIENT transfer still gets a target profile.
                        options.targetPath = IcmHelper.sRGB;
                        break;
                }
            }
            else
            {
                options.targetPath = IcmHelper.sRGB;
            }
        }

        private static void FillIccIntent(this ColorSettings settings, ref FilterIccOptions options)
        {
            // Only AbsoluteWhitePoint selects the absolute intent; every other value, including
            // unknown ones, gives relative.
            options.intent = settings.ColorSpaceIntent switch
            {
                ColorSpaceIntent.AdjustedWhitePoint => IccRenderingIntentType.Relative,
                ColorSpaceIntent.AbsoluteWhitePoint => IccRenderingIntentType.Absolute,
                _ => IccRenderingIntentType.Relative,
            };
        }

        /// <summary>
        /// For an opened file only the embedded profile counts, and the auto and manual scanner
        /// profile settings are ignored. If no embedded profile file exists, an empty path is
        /// returned. For a scan, the automatic profile for the scanner family is used when enabled;
        /// otherwise the user's ScannerProfile path is used.
        /// </summary>
        private static string GetSourceProfile(this ColorSettings settings, ScannerFamilyHelper scannerFamily, bool isOpenedFile)
        {
            if (isOpenedFile)
            {
                if (!File.Exists(IcmHelper.Embedded))
                    return "";

                return IcmHelper.Embedded;
            }

            if (settings.AutoScannerProfile)
                return IcmHelper.AutoScannerProfile(scannerFamily);

            return settings.ScannerProfile;
        }
    }
}
