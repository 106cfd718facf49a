/*
 * Fills a FileInformation with the file's size on disk and the pixel size of the last imported or
 * saved image, taken from shared state. A missing file is logged and leaves the object unchanged.
 */
using System.IO;
using CtxLog;
using Scan.DataTypes;
using Scan.State;

namespace Scan.ExtensionMethods
{
    public static class FileInformationExtensions
    {
        public static void FillInfo(this FileInformation info, SharedState state, bool openFile)
        {
            if (!File.Exists(info.Path))
            {
                Log.WriteLine(Log.Level.Error, $"File not found: {info.Path}");
                return;
            }

            info.FillFileSize();
            info.FillImageSize(state, openFile);
        }

        private static void FillFileSize(this FileInformation info)
        {
            var file = new FileInfo(info.Path);
            // Converts bytes to megabytes using 1024 twice, so 1,572,864 bytes gives 1.5.
            info.SizeMb = (file.Length / 1024f / 1024f);
        }

        private static void FillImageSize(this FileInformation info, SharedState state, bool openFile)
        {
            // openFile chooses between the size of the last imported image and the size of the
            // last saved image.
            var size = openFile ? state.Data.GetLastImportImageSize() : state.Data.GetLastSavedImageSize();

            info.Width = size.Width;
            info.Height = size.Height;
        }
    }
}
