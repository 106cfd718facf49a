/*
 * Describes the scan input area: width and length, each of which can be auto-detected, plus an
 * oversize margin. All three dimensions are clamped on both set and get. IsPaperSize and
 * SetPaperSize convert a PaperSize from its own units with UnitsHelper.FromUnits, so the stored
 * values stay in one internal unit.
 */
using Scan.DataTypes;
using Scan.ExtensionMethods;
using Scan.Helpers;

namespace Scan.Settings
{
    public class InputSizeSettings
    {
        private float width;
        private float length;
        private float oversize;

        public bool AutoWidth { get; set; }
        public bool AutoLength { get; set; }

        public float Width
        {
            get { return SettingsHelper.ClampWidth(width); }

            set { width = SettingsHelper.ClampWidth(value); }
        }

        public float Length
        {
            get { return SettingsHelper.ClampLength(length); }

            set { length = SettingsHelper.ClampLength(value); }
        }

        public float Oversize
        {
            get { return SettingsHelper.ClampOversize(oversize); }

            set { oversize = SettingsHelper.ClampOversize(value); }
        }

        public static InputSizeSettings Default
        {
            get
            {
                return new InputSizeSettings
                {
                    AutoWidth = SettingsHelper.AutoWidthDefault,
                    AutoLength = SettingsHelper.AutoLengthDefault,
                    Width = SettingsHelper.WidthDefault,
                    Length = SettingsHelper.LengthDefault,
                    Oversize = SettingsHelper.OversizeDefault
                };
            }
        }

        public InputSizeSettings Clone()
        {
            return new InputSizeSettings
            {
                AutoWidth = AutoWidth,
                AutoLength = AutoLength,
                Width = Width,
                Length = Length,
                Oversize = Oversize
            };
        }

        /// <summary>
        /// A dimension is compared only when its auto flag is off. For example, both with AutoWidth
        /// true and widths 8 and 11 still compare equal. Oversize is always compared.
        /// </summary>
        public bool PresetEquals(InputSizeSettings other)
        {
            return AutoWidth == other.AutoWidth &&
                   AutoLength == other.AutoLength &&
                   (AutoWidth || Width == other.Width) &&  
                   (AutoLength || Length == other.Length) &&
                   Oversize == other.Oversize;
        }

        public bool IsPaperSize(PaperSize size)
        {
            // These locals hide the backing fields of the same names. Width and Length on the
            // right of the comparison below still go through the clamping getters.
            float width = UnitsHelper.FromUnits(size.Width, size.Units);
            float length = UnitsHelper.FromUnits(size.Length, size.Units);

            // The converted sizes are compared with DistanceEquals1200 rather than with ==, and
            // only when the matching auto flag is off.
            return AutoWidth == size.AutoWidth &&
                   AutoLength == size.AutoLength &&
                   (AutoWidth || width.DistanceEquals1200(Width)) &&
                   (AutoLength || length.DistanceEquals1200(Length));
        }

        public void SetPaperSize(PaperSize size)
        {
            AutoWidth = size.AutoWidth;
            AutoLength = size.AutoLength;
            // Width and length are stored even when their auto flags are set. They pass through
            // the clamping setters, so a paper size outside the clamp range is stored as the
            // clamped value.
            Width = UnitsHelper.FromUnits(size.Width, size.Units);
            Length = UnitsHelper.FromUnits(size.Length, size.Units);
        }
    }
}
