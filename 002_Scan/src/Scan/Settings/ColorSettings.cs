/*
 * Holds a scan's colour adjustments (saturation, red, green and blue balance, gray enhancement)
 * and its colour-management choices (scanner profile, colour space, intent). Every numeric value
 * is clamped on both set and get. The comparisons nest: PresetEquals checks the adjustments and
 * then calls ColorManagementEquals, which checks colour space and intent and then calls
 * ScannerProfileEquals. Each comparison returns true for an image type outside the colour group.
 */
using Scan.DataTypes.Enums;
using Scan.Helpers;
using Scan.ExtensionMethods;

namespace Scan.Settings
{
    public class ColorSettings
    {
        /// <summary>
        /// The getters clamp these fields again, so a value read back always lies within the
        /// ClampBalance range.
        /// </summary>
        private int saturation;
        private int red;
        private int green;
        private int blue;

        public int Saturation
        {
            get { return SettingsHelper.ClampBalance(saturation); }

            set { saturation = SettingsHelper.ClampBalance(value); }
        }

        public int Red
        {
            get { return SettingsHelper.ClampBalance(red); }

            set { red = SettingsHelper.ClampBalance(value); }
        }

        public int Green
        {
            get { return SettingsHelper.ClampBalance(green); }

            set { green = SettingsHelper.ClampBalance(value); }
        }

        public int Blue
        {
            get { return SettingsHelper.ClampBalance(blue); }

            set { blue = SettingsHelper.ClampBalance(value); }
        }

        public bool EnhanceGray { get; set; }

        /// <summary>
        /// These initializers use the same helper values that Default assigns, so a plain new
        /// instance and Default agree on the colour-management options.
        /// </summary>
        public bool EnableColorManagement { get; set; } = SettingsHelper.EnableColorManagementDefault;

        public bool AutoScannerProfile { get; set; } = SettingsHelper.AutoScannerProfileDefault;

        public string ScannerProfile { get; set; } = "";

        public ColorSpace ColorSpace { get; set; } = SettingsHelper.ColorSpaceDefault;

        public ColorSpaceIntent ColorSpaceIntent { get; set; } = SettingsHelper.ColorSpaceIntentDefault;

        /// <summary>
        /// Builds a new instance on each read, so a caller can change the result without altering
        /// any shared default.
        /// </summary>
        public static ColorSettings Default
        {
            get { return new ColorSettings
                {                    
                    Red = SettingsHelper.BalanceDefault,
                    Green = SettingsHelper.BalanceDefault,
                    Blue = SettingsHelper.BalanceDefault,
                    Saturation = SettingsHelper.SaturationDefault,
                    EnhanceGray = SettingsHelper.EnhanceGrayDefault,
                    EnableColorManagement = SettingsHelper.EnableColorManagementDefault,
                    AutoScannerProfile = SettingsHelper.AutoScannerProfileDefault,
                    ScannerProfile = "",
                    ColorSpace = SettingsHelper.ColorSpaceDefault,
                    ColorSpaceIntent = SettingsHelper.ColorSpaceIntentDefault,
                };
            }
        }

        public ColorSettings Clone()
        {
            return new ColorSettings
            {
                Red = Red,
                Green = Green,
                Blue = Blue,
                Saturation = Saturation,
                EnhanceGray = EnhanceGray,
                EnableColorManagement = EnableColorManagement,
                AutoScannerProfile = AutoScannerProfile,
                ScannerProfile = ScannerProfile,
                ColorSpace = ColorSpace,
                ColorSpaceIntent = ColorSpaceIntent,
            };
        }

        /// <summary>
        /// Compares only what decides the scanner profile. When colour management is off on both
        /// sides they count as equal whatever the profile fields hold. When it is on, the auto
        /// flags must match, and the names are compared only when auto is off: two instances that
        /// both use auto but have different names compare equal.
        /// </summary>
        public bool ScannerProfileEquals(ColorSettings other, ImageType imageType)
        {
            if (imageType.IsColorGroup() == false) { return true; }

            if (EnableColorManagement != other.EnableColorManagement) { return false; }

            if (EnableColorManagement == false) { return true; }

            return AutoScannerProfile == other.AutoScannerProfile && (AutoScannerProfile || ScannerProfile == other.ScannerProfile);
        }

        public bool ColorManagementEquals(ColorSettings other, ImageType imageType)
        {
            if (imageType.IsColorGroup() == false) { return true; }

            if (EnableColorManagement != other.EnableColorManagement) { return false; }

            if (EnableColorManagement == false) { return true; }

            // The checks above repeat those in ScannerProfileEquals, so this line runs only when
            // colour management is enabled on both sides.
            return ScannerProfileEquals(other, imageType) && 
                   ColorSpace == other.ColorSpace &&
                   ColorSpaceIntent == other.ColorSpaceIntent;
        }

        /// <summary>
        /// Saturation, balance and EnhanceGray are compared for every colour-group type, while the
        /// colour-management fields count only as far as ColorManagementEquals lets them.
        /// </summary>
        public bool PresetEquals(ColorSettings other, ImageType imageType)
        {
            if (imageType.IsColorGroup() == false) { return true; }

            return Saturation == other.Saturation &&
                   Red == other.Red &&
                   Green == other.Green &&
                   Blue == other.Blue &&
                   EnhanceGray == other.EnhanceGray &&
                   ColorManagementEquals(other, imageType);
        }
    }
}
