/*
 * Stores one illumination-effect strength, clamped by ClampEffect3d when it is written and again
 * when it is read, with a default, a copy and a comparison.
 */
using Scan.Helpers;

namespace Scan.Settings
{
    public class IlluminationEffectSettings
    {
        /// <summary>
        /// Because the getter also clamps, PresetEquals compares clamped numbers even when this
        /// field was written without going through the setter.
        /// </summary>
        private int effect3d;

        public int Effect3D
        {
            get { return SettingsHelper.ClampEffect3d(effect3d); }

            set { effect3d = SettingsHelper.ClampEffect3d(value); }
        }

        public static IlluminationEffectSettings Default
        {
            get
            {
                return new IlluminationEffectSettings
                {
                    Effect3D = SettingsHelper.Effect3dDefault
                };
            }
        }

        public IlluminationEffectSettings Clone()
        {
            return new IlluminationEffectSettings
            {
                Effect3D = Effect3D
            };
        }

        public bool PresetEquals(IlluminationEffectSettings other)
        {
            return Effect3D == other.Effect3D;
        }
    }
}
