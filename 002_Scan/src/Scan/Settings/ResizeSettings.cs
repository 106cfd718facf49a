/*
 * Output resize target: a width and a length, each either automatic or a fixed value clamped by
 * SettingsHelper, with copying, preset comparison and conversion to and from PaperSize entries.
 */
using Scan.DataTypes;
using Scan.ExtensionMethods;
using Scan.Helpers;

namespace Scan.Settings
{
    public class ResizeSettings
    {
        private float width;
        private float length;
        public bool AutoWidth { get; set; }
        public bool AutoLength { get; set; }
        /// <summary>
        /// Clamped on both set and get, so the zero-initialized field and any direct field write
        /// still read back as a clamped value.
        /// </summary>
        public float Width
        {
            get => SettingsHelper.ClampWidth(width);
            set => width = SettingsHelper.ClampWidth(value);
        }
        public float Length
        {
            get => SettingsHelper.ClampLength(length);
            set => length = SettingsHelper.ClampLength(value);
        }

        public static ResizeSettings Default => new()
        {
            AutoWidth = SettingsHelper.AutoScaleWidthDefault,
            AutoLength = SettingsHelper.AutoScaleLengthDefault,
            Width = SettingsHelper.WidthDefault,
            Length = SettingsHelper.LengthDefault,
        };

        public ResizeSettings Clone() => new()
        {
            AutoWidth = AutoWidth,
            AutoLength = AutoLength,
            Width = Width,
            Length = Length
        };

        /// <summary>
        /// A dimension's number counts only when it is not automatic: two settings with AutoWidth
        /// true and widths 10 and 20 are still equal.
        /// </summary>
        public bool PresetEquals(ResizeSettings other)
        {
            return AutoWidth == other.AutoWidth &&
                AutoLength == other.AutoLength &&
                (AutoWidth || Width == other.Width) &&
                (AutoLength || Length == other.Length);
        }

        public bool IsPaperSize(PaperSize size)
        {
            // The paper size is first converted from its own units, and fixed dimensions are
            // compared with DistanceEquals1200 rather than exact float equality.
            float width = UnitsHelper.FromUnits(size.Width, size.Units);
            float length = UnitsHelper.FromUnits(size.Length, size.Units);

            return
                AutoWidth == size.AutoWidth && AutoLength == size.AutoLength &&
                (AutoWidth || width.DistanceEquals1200(Width)) &&
                (AutoLength || length.DistanceEquals1200(Length));
        }

        public void SetPaperSize(PaperSize size)
        {
            AutoWidth = size.AutoWidth;
            AutoLength = size.AutoLength;
            // Width and Length are written even when the matching Auto flag is set, so a later
            // switch to manual starts from the paper size's values.
            Width = UnitsHelper.FromUnits(size.Width, size.Units);
            Length = UnitsHelper.FromUnits(size.Length, size.Units);
        }
    }
}
