/*
 * Maps the black-and-white compression choices for DWF output to localized display text and to the
 * TIFF compression type used by the task layer. Group 3 and Group 4 map to the fax variants. In
 * both mappings an unknown value is logged as an error.
 */
using CtxLog;
using TELSALIA.Logic.TaskWrapper.File;
using Scan.DataTypes.Enums;
using TaskTiffCompressionType = TELSALIA.Logic.TaskWrapper.File.TiffCompressionType;
using Scan.Properties;

namespace Scan.ExtensionMethods
{
    public static class DwfBwCompressionTypeExtensions
    {
        public static string Text(this DwfBwCompressionType compression)
        {
            switch (compression)
            {
                case DwfBwCompressionType.Uncompressed:
                    return Resources.Compression_Uncompressed;
                case DwfBwCompressionType.Lzw:
                    return Resources.Compression_Lzw;
                case DwfBwCompressionType.Group3:
                    return Resources.Compression_Group3;
                case DwfBwCompressionType.Group4:
                    return Resources.Compression_Group4;
                default:
                    Log.WriteLine(Log.Level.Error, $"Unknown compression: {compression}");
                    // Unknown values are shown by their enum name rather than an empty string.
                    return compression.ToString();
            }
        }

        public static TaskTiffCompressionType TaskValue(this DwfBwCompressionType compression)
        {
            switch (compression)
            {
                case DwfBwCompressionType.Uncompressed:
                    return TaskTiffCompressionType.None;
                case DwfBwCompressionType.Lzw:
                    return TaskTiffCompressionType.Lzw;
                case DwfBwCompressionType.Group3:
                    return TaskTiffCompressionType.Group3Fax;
                case DwfBwCompressionType.Group4:
                    return TaskTiffCompressionType.Group4Fax;
                default:
                    Log.WriteLine(Log.Level.Error, $"Unknown compression: {compression}");
                    // Unknown values fall back to no compression, so output is still written.
                    return TaskTiffCompressionType.None;
            }
        }
    }
}
