/*
 * Copies the 3D effect setting into the light-cycle combine filter options as the blend value,
 * with its sign flipped.
 */
using TELSALIA.Logic.TaskWrapper.Filter;
using Scan.Settings;

namespace Scan.ExtensionMethods
{
    public static class IlluminationEffectSettingsExtensions
    {
        public static void FillOptions(this IlluminationEffectSettings settings, ref FilterCombineLightCyclesOptions options)
        {
            options.blend = -settings.Effect3D;
        }
    }
}
