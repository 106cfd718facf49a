/*
 * Holds the illumination mode and the lamp lever position as plain enum values, with no clamping,
 * plus a default, a copy and an equality check on both fields.
 */
using Scan.DataTypes.Enums;

namespace Scan.Settings
{
    public class IlluminationSettings
    {
        public IlluminationMode Mode { get; set; }

        public LampLeverPosition LampLeverPosition { get; set; }

        /// <summary>
        /// Default is mode A with lever position UpUp. A plain new instance has no initializers, so
        /// both properties start at their enum's zero value.
        /// </summary>
        public static IlluminationSettings Default
        {
            get
            {
                return new IlluminationSettings
                {
                    Mode = IlluminationMode.A,
                    LampLeverPosition = LampLeverPosition.UpUp
                };
            }
        }

        public IlluminationSettings Clone()
        {
            return new IlluminationSettings
            {
                Mode = Mode,
                LampLeverPosition = LampLeverPosition
            };
        }

        public bool PresetEquals(IlluminationSettings other)
        {
            return Mode == other.Mode && LampLeverPosition == other.LampLeverPosition;
        }
    }
}
