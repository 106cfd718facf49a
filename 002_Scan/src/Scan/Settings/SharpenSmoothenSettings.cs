/*
 * Sharpen (radius, amount, threshold) and smoothen (radius, amount) parameters of a task, each
 * kept within its SettingsHelper range. Every property clamps on both write and read, so values
 * come out in range whether they were set through the property, deserialized, or left at the
 * fields' zero defaults. Clone copies all five values, and PresetEquals requires all five to
 * match.
 */
using Scan.Helpers;

namespace Scan.Settings
{
    public class SharpenSmoothenSettings
    {
        /// <summary>
        /// The only non-integer parameter; PresetEquals compares it with exact double equality
        /// after clamping on both sides.
        /// </summary>
        private double sharpenRadius;
        public double SharpenRadius
        {
            get => SettingsHelper.ClampSharpenRadius(sharpenRadius);
            set => sharpenRadius = SettingsHelper.ClampSharpenRadius(value);
        }
        private int sharpenAmount;
        public int SharpenAmount
        {
            get => SettingsHelper.ClampSharpenAmount(sharpenAmount);
            set => sharpenAmount = SettingsHelper.ClampSharpenAmount(value);
        }
        private int sharpenThreshold;
        public int SharpenThreshold
        {
            get => SettingsHelper.ClampSharpenThreshold(sharpenThreshold);
            set => sharpenThreshold = SettingsHelper.ClampSharpenThreshold(value);
        }
        private int smoothenRadius;
        public int SmoothenRadius
        {
            get => SettingsHelper.ClampSmoothenRadius(smoothenRadius);
            set => smoothenRadius = SettingsHelper.ClampSmoothenRadius(value);
        }
        private int smoothenAmount;
        public int SmoothenAmount
        {
            get => SettingsHelper.ClampSmoothenAmount(smoothenAmount);
            set => smoothenAmount = SettingsHelper.ClampSmoothenAmount(value);
        }

        public static SharpenSmoothenSettings Default => new()
        {
            SharpenRadius = SettingsHelper.SharpenRadiusDefault,
            SharpenAmount = SettingsHelper.SharpenAmountDefault,
            SharpenThreshold = SettingsHelper.SharpenThresholdDefault,
            SmoothenRadius = SettingsHelper.SmoothenRadiusDefault,
            SmoothenAmount = SettingsHelper.SmoothenAmountDefault
        };

        public SharpenSmoothenSettings Clone() => new()
        {
            SharpenRadius = SharpenRadius,
            SharpenAmount = SharpenAmount,
            SharpenThreshold = SharpenThreshold,
            SmoothenRadius = SmoothenRadius,
            SmoothenAmount = SmoothenAmount
        };

        /// <summary>
        /// No value is skipped for an off state: an amount of zero with different radii still
        /// counts as a different preset.
        /// </summary>
        public bool PresetEquals(SharpenSmoothenSettings other)
        {
            return SharpenRadius == other.SharpenRadius &&
                SharpenAmount == other.SharpenAmount &&
                SharpenThreshold == other.SharpenThreshold &&
                SmoothenRadius == other.SmoothenRadius &&
                SmoothenAmount == other.SmoothenAmount;
        }
    }
}
