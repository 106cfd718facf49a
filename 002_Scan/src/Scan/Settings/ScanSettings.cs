/*
 * Capture-side options of a scan task: illumination, input size, resolution, speed limit, ALE, bit
 * depth and exposures per line. Clone deep-copies the nested illumination and input size objects
 * and copies the rest, so edits to a clone leave the original untouched. The Equals methods split
 * comparison into groups, and PresetEquals requires every group, plus the nested objects' own
 * PresetEquals, to match.
 */
using GALRETIA_Errors;
using GS.GUI.Viewer.OverlayPanelConfigurations;
using Scan.DataTypes;
using Scan.DataTypes.Enums;
using Scan.Helpers;
using Scan.Windows;

namespace Scan.Settings
{
    public class ScanSettings
    {
        public IlluminationSettings Illumination { get; set; } = IlluminationSettings.Default;
        public InputSizeSettings InputSize { get; set; } = InputSizeSettings.Default;
        /// <summary>
        /// Backing field for Resolution; like exposuresPerLine it is clamped on both read and
        /// write, so even its zero default reads back as a clamped value.
        /// </summary>
        private int resolution;

        public bool ManualResolution { get; set; } = SettingsHelper.ManualResolutionDefault;
        public int Resolution
        {
            get => SettingsHelper.ClampResolution(resolution);
            set => resolution = SettingsHelper.ClampResolution(value);
        }
        public SpeedLimitType SpeedLimit { get; set; } = SettingsHelper.SpeedLimitDefault;
        public bool ALE { get; set; } = SettingsHelper.AleDefault;
        public bool ScanAs16Bit { get; set; } = SettingsHelper.ScanAs16BitDefault;
        /// <summary>
        /// Initialized to the default rather than left at zero, unlike resolution, whose default is
        /// supplied only through the Default property.
        /// </summary>
        private int exposuresPerLine = SettingsHelper.ExposuresPerLineDefault;
        public int ExposuresPerLine
        {
            get => SettingsHelper.ClampExposuresPerLine(exposuresPerLine);
            set => exposuresPerLine = SettingsHelper.ClampExposuresPerLine(value);
        }

        public static ScanSettings Default => new()
        {
            Illumination = IlluminationSettings.Default,
            ManualResolution = SettingsHelper.ManualResolutionDefault,
            Resolution = SettingsHelper.ResolutionDefault,
            InputSize = InputSizeSettings.Default,
            SpeedLimit = SettingsHelper.SpeedLimitDefault,
            ALE = SettingsHelper.AleDefault,
            ScanAs16Bit = SettingsHelper.ScanAs16BitDefault,
            ExposuresPerLine = SettingsHelper.ExposuresPerLineDefault
        };

        public ScanSettings Clone() => new()
        {
            Illumination = Illumination.Clone(),
            ManualResolution = ManualResolution,
            Resolution = Resolution,
            InputSize = InputSize.Clone(),
            SpeedLimit = SpeedLimit,
            ALE = ALE,
            ScanAs16Bit = ScanAs16Bit,
            ExposuresPerLine = ExposuresPerLine
        };

        /// <summary>
        /// ManualResolution is compared along with the clamped Resolution, so two settings differ
        /// if only one is in manual mode, even at the same number.
        /// </summary>
        public bool ResolutionEquals(ScanSettings other)
        {
            return ManualResolution == other.ManualResolution && Resolution == other.Resolution;
        }

        public bool QualityEquals(ScanSettings other)
        {
            return ScanAs16Bit == other.ScanAs16Bit && ExposuresPerLine == other.ExposuresPerLine;
        }

        public bool SpeedEquals(ScanSettings other)
        {
            return SpeedLimit == other.SpeedLimit;
        }

        public bool DistanceAccuracyEquals(ScanSettings other)
        {
            return ALE == other.ALE;
        }

        /// <summary>
        /// Short-circuits left to right; Illumination and InputSize are compared by their own
        /// PresetEquals, not by reference.
        /// </summary>
        public bool PresetEquals(ScanSettings other)
        {
            return Illumination.PresetEquals(other.Illumination) &&
                ResolutionEquals(other) && QualityEquals(other) &&
                InputSize.PresetEquals(other.InputSize) &&
                SpeedEquals(other) && DistanceAccuracyEquals(other);
        }
    }
}
