/*
 * Rotation plus horizontal and vertical flip flags for one task, with defaults from
 * SettingsHelper, a field-by-field copy, and PresetEquals, which requires all three values to
 * match.
 */
using Scan.DataTypes.Enums;
using Scan.Helpers;

namespace Scan.Settings
{
    public class RotateFlipSettings
    {
        public RotationType Rotation { get; set; }
        public bool FlipHorizontal { get; set; }
        public bool FlipVertical { get; set; }

        public static RotateFlipSettings Default => new()
        {
            Rotation = SettingsHelper.RotationDefault,
            FlipHorizontal = SettingsHelper.FlipDefault,
            FlipVertical = SettingsHelper.FlipDefault
        };

        public RotateFlipSettings Clone() => new()
        {
            Rotation = Rotation,
            FlipHorizontal = FlipHorizontal,
            FlipVertical = FlipVertical
        };

        /// <summary>
        /// Unlike ResizeSettings, no field is skipped here, so any difference in rotation or in
        /// either flip makes the preset differ.
        /// </summary>
        public bool PresetEquals(RotateFlipSettings other)
        {
            return Rotation == other.Rotation &&
                FlipHorizontal == other.FlipHorizontal &&
                FlipVertical == other.FlipVertical;
        }
    }
}
