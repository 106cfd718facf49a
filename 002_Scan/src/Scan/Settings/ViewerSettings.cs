/*
 * Viewer alignment and crop rectangle, with the alignment clamped through SettingsHelper on both
 * write and read.
 */
using Scan.Helpers;
using System.Drawing;

namespace Scan.Settings
{
    public class ViewerSettings
    {
        private float alignment;
        public float Alignment
        {
            get => SettingsHelper.ClampAlignment(alignment);
            set => alignment = SettingsHelper.ClampAlignment(value);
        }
        public RectangleF Crop { get; set; }

        public static ViewerSettings Default => new()
        {
            Alignment = SettingsHelper.AlignmentDefault,
            Crop = RectangleF.Empty,
        };

        /// <summary>
        /// Resets this instance in place, so holders of the reference see the defaults; writing the
        /// field directly skips the setter, but the getter still clamps on read.
        /// </summary>
        public void Reset()
        {
            ViewerSettings settings = Default;
            alignment = settings.alignment;
            Crop = settings.Crop;
        }

        public ViewerSettings Clone() => new()
        {
            Alignment = Alignment,
            Crop = Crop
        };

        public bool PostScanSettingsEquals(ViewerSettings other)
        {
            return Alignment == other.Alignment && Crop == other.Crop;
        }
    }
}
