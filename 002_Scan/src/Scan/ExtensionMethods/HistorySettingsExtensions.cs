/*
 * Fills memory reader options for a history entry: rotation and flip come from the entry's task
 * settings together with its viewer state, and the read area comes from the viewer's crop.
 */
using TELSALIA.Logic.TaskWrapper.Memory;
using Scan.Settings;

namespace Scan.ExtensionMethods
{
    public static class HistorySettingsExtensions
    {
        public static void FillSourceOptions(this HistorySettings settings, ref MemoryReaderOptions options)
        {
            settings.Task.RotateFlip.FillMemoryReaderOptions(settings.Viewer, ref options);
            options.Area = settings.Viewer.Crop;
        }
    }
}
