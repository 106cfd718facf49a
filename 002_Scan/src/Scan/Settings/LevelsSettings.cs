/*
 * Holds tone settings for a scan: gamma, black and white points, black and white enhancement (each
 * with an auto flag), brightness, contrast, the black-and-white threshold and adaptive levels,
 * despeckle, hole fill, palette size and inversion. Every value is clamped on both set and get.
 * The black and white point setters also limit each other, so the order of assignment matters.
 * PresetEquals compares only the values that the given image type uses.
 */
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Helpers;
using System;
using System.Linq;

namespace Scan.Settings
{
    public class LevelsSettings
    {
        /// <summary>
        /// The getters clamp these fields again, so a field written directly, as Clone does, still
        /// reads back within range.
        /// </summary>
        private double gamma;
        private int blackPoint;
        /// <summary>
        /// Starts at 255, not 0. On a new instance, the BlackPoint setter's cap of WhitePoint - 1
        /// is then taken from a clamped 255 rather than from a zero white point.
        /// </summary>
        private int whitePoint = 255;
        private int enhanceBlack;
        private int enhanceWhite;
        private int brightness;
        private int contrast;
        private int bwThreshold;
        private int bwAdaptiveLevel2006;
        private int bwAdaptiveLevel2012;
        private int despeckle;
        private int holefill;
        private int paletteSize;

        public bool Invert { get; set; }
        public double Gamma
        {
            get { return SettingsHelper.ClampGamma(gamma); }

            set { gamma = SettingsHelper.ClampGamma(value); }
        }

        public bool AutoBlackPoint { get; set; }
        public int BlackPoint
        {
            get { return SettingsHelper.ClampBlackPoint(blackPoint); }

            // Keeps the black point below the white point before clamping. For example, with
            // WhitePoint 200, setting 250 stores ClampBlackPoint(199). Because the cap reads the
            // current WhitePoint, set the white point first when raising both.
            set { blackPoint = SettingsHelper.ClampBlackPoint(Math.Min(value, WhitePoint - 1)); }
        }

        public bool AutoWhitePoint { get; set; }
        public int WhitePoint
        {
            get { return SettingsHelper.ClampWhitePoint(whitePoint); }

            // Keeps the white point above the black point. For example, with BlackPoint 50,
            // setting 30 stores ClampWhitePoint(51).
            set { whitePoint = SettingsHelper.ClampWhitePoint(Math.Max(value, BlackPoint + 1)); }
        }

        public bool AutoEnhanceBlack { get; set; }
        public int EnhanceBlack
        {
            get { return SettingsHelper.ClampEnhanceBlack(enhanceBlack); }

            set { enhanceBlack = SettingsHelper.ClampEnhanceBlack(value); }
        }

        public bool AutoEnhanceWhite { get; set; }
        public int EnhanceWhite
        {
            get { return SettingsHelper.ClampEnhanceWhite(enhanceWhite); }

            set { enhanceWhite = SettingsHelper.ClampEnhanceWhite(value); }
        }

        public int Brightness
        {
            get { return SettingsHelper.ClampBrightness(brightness); }

            set { brightness = SettingsHelper.ClampBrightness(value); }
        }

        public int Contrast
        {
            get { return SettingsHelper.ClampContrast(contrast); }

            set { contrast = SettingsHelper.ClampContrast(value); }
        }

        public int BwThreshold
        {
            get { return SettingsHelper.ClampBwThreshold(bwThreshold); }

            set { bwThreshold = SettingsHelper.ClampBwThreshold(value); }
        }

        public int BwAdaptiveLevel2006
        {
            get { return SettingsHelper.ClampBwAdaptiveLevel2006(bwAdaptiveLevel2006); }

            set { bwAdaptiveLevel2006 = SettingsHelper.ClampBwAdaptiveLevel2006(value); }
        }

        public int BwAdaptiveLevel2012
        {
            get { return SettingsHelper.ClampBwAdaptiveLevel2012(bwAdaptiveLevel2012); }

            set { bwAdaptiveLevel2012 = SettingsHelper.ClampBwAdaptiveLevel2012(value); }
        }

        public int Despeckle
        {
            get { return SettingsHelper.ClampDespeckle(despeckle); }

            set { despeckle = SettingsHelper.ClampDespeckle(value); }
        }

        public int Holefill
        {
            get { return SettingsHelper.ClampHolefill(holefill); }

            set { holefill = SettingsHelper.ClampHolefill(value); }
        }

        public int PaletteSize
        {
            get { return SettingsHelper.ClampPaletteSize(paletteSize); }

            set { paletteSize = SettingsHelper.ClampPaletteSize(value); }
        }

        public static LevelsSettings Default
        {
            get
            {
                // Object initializers assign in the order listed. BlackPoint is therefore capped
                // by the initial white point of 255, and WhitePoint is then raised if needed to
                // stay above it.
                return new LevelsSettings
                {
                    Invert = SettingsHelper.InvertDefault,
                    AutoBlackPoint = SettingsHelper.AutoBlackPointDefault,
                    BlackPoint = SettingsHelper.BlackPointDefault,
                    AutoWhitePoint = SettingsHelper.AutoWhitePointDefault,
                    WhitePoint = SettingsHelper.WhitePointDefault,
                    AutoEnhanceBlack = SettingsHelper.AutoEnhanceBlackDefault,
                    EnhanceBlack = SettingsHelper.EnhanceBlackDefault,
                    AutoEnhanceWhite = SettingsHelper.AutoEnhanceWhiteDefault,
                    EnhanceWhite = SettingsHelper.EnhanceWhiteDefault,
                    Gamma = SettingsHelper.GammaDefault,
                    Brightness = SettingsHelper.BrightnessDefault,
                    Contrast = SettingsHelper.ContrastDefault,
                    BwThreshold = SettingsHelper.BwThresholdDefault,
                    BwAdaptiveLevel2006 = SettingsHelper.BwAdaptiveLevel2006Default,
                    BwAdaptiveLevel2012 = SettingsHelper.BwAdaptiveLevel2012Default,
                    Despeckle = SettingsHelper.DespeckleDefault,
                    Holefill = SettingsHelper.HolefillDefault,
                    PaletteSize = SettingsHelper.PaletteSizeDefault
                };
            }
        }

        public LevelsSettings Clone()
        {
            // The two point fields are written directly, skipping the setters' mutual limits.
            // Copying them through the setters would make each result depend on whichever one was
            // assigned first.
            var ret = new LevelsSettings
            {
                Invert = Invert,
                AutoBlackPoint = AutoBlackPoint,
                AutoWhitePoint = AutoWhitePoint,
                AutoEnhanceBlack = AutoEnhanceBlack,
                AutoEnhanceWhite = AutoEnhanceWhite,
                EnhanceBlack = EnhanceBlack,
                EnhanceWhite = EnhanceWhite,
                Gamma = Gamma,
                Brightness = Brightness,
                Contrast = Contrast,
                BwThreshold = BwThreshold,
                BwAdaptiveLevel2006 = BwAdaptiveLevel2006,
                BwAdaptiveLevel2012 = BwAdaptiveLevel2012,
                Despeckle = Despeckle,
                Holefill = Holefill,
                PaletteSize = PaletteSize,
                blackPoint = SettingsHelper.ClampBlackPoint(BlackPoint),
                whitePoint = SettingsHelper.ClampWhitePoint(WhitePoint)
            };

            // Runs the black point through its setter once the white point is in place, so the
            // copy keeps black below white. With a copied white point of 80 and black point of
            // 100, black becomes ClampBlackPoint(79).
            ret.BlackPoint = ret.blackPoint;

            return ret;
        }

        public bool PresetEquals(LevelsSettings other, ImageType imageType)
        {
            // Despeckle and hole fill count only for black-and-white group types.
            if (imageType.IsBwGroup() && (Despeckle != other.Despeckle || Holefill != other.Holefill)) { return false; }

            // Picks the one value that acts as brightness for this image type. For example, two
            // settings that differ only in Brightness compare equal for BwThreshold, because that
            // type compares BwThreshold instead.
            var eqBrightness = imageType switch
            {
                ImageType.BwAdaptive2006 => BwAdaptiveLevel2006 == other.BwAdaptiveLevel2006,
                ImageType.BwAdaptive2012 => BwAdaptiveLevel2012 == other.BwAdaptiveLevel2012,
                ImageType.BwErrorDiffused => BwThreshold == other.BwThreshold,
                ImageType.BwThreshold => BwThreshold == other.BwThreshold,
                _ => Brightness == other.Brightness
            };

            // Each auto flag must match, and its value is compared only when the flag is off.
            // Gamma is compared with == on clamped doubles. Fields not named here, such as
            // PaletteSize, do not affect the result.
            return eqBrightness
                && Contrast == other.Contrast
                && Gamma == other.Gamma
                && AutoBlackPoint == other.AutoBlackPoint
                && (AutoBlackPoint || BlackPoint == other.BlackPoint)
                && AutoWhitePoint == other.AutoWhitePoint
                && (AutoWhitePoint || WhitePoint == other.WhitePoint)
                && AutoEnhanceBlack == other.AutoEnhanceBlack
                && (AutoEnhanceBlack || EnhanceBlack == other.EnhanceBlack)
                && AutoEnhanceWhite == other.AutoEnhanceWhite
                && (AutoEnhanceWhite || EnhanceWhite == other.EnhanceWhite)
                && Invert == other.Invert;
        }
    }
}
