/*
 * Builds a file metadata record from the scan's lamp position, light mode and resolution, narrowed
 * to byte and ushort.
 */
using TELSALIA.Logic.TaskWrapper.File;
using Scan.Settings;

namespace Scan.Helpers;

public static class ImageMetaDataHelper
{
    public static tMetadata Create(TaskSettings settings)
    {
        return new tMetadata
        {
            addToFile = true,
            LampPos = (byte)settings.Scan.Illumination.LampLeverPosition,
            LightCycleMode = (byte)settings.Scan.Illumination.Mode,
            dpi = (ushort)settings.Scan.Resolution
        };
    }
}
