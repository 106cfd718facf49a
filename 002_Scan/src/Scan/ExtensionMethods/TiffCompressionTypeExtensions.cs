/*
 * Maps the general TIFF compression enum, covering uncompressed, LZW and PackedBits here, to
 * localized labels and to the task engine's compression type, logging any other value.
 */
using CtxLog;
using Scan.DataTypes.Enums;
using Scan.Properties;
using TaskTiffCompressionType = TELSALIA.Logic.TaskWrapper.File.TiffCompressionType;

namespace Scan.ExtensionMethods;

public static class TiffCompressionTypeExtensions
{
  public static string Text(this TiffCompressionType compression)
  {
    switch (compression)
    {
      case TiffCompressionType.Uncompressed:
        return Resources.Compression_Uncompressed;
      case TiffCompressionType.Lzw:
        return Resources.Compression_Lzw;
      case TiffCompressionType.PackedBits:
        return Resources.Compression_PackedBits;
      // An unknown value shows its enum name, or its number if it is undefined, so the UI still
      // has text to display.
      default:
        Log.WriteLine(Log.Level.Error, $"Unknown compression: {compression}");
        return compression.ToString();
    }
  }

  public static TaskTiffCompressionType TaskValue(this TiffCompressionType compression)
  {
    switch (compression)
    {
      case TiffCompressionType.Uncompressed:
        return TaskTiffCompressionType.None;
      case TiffCompressionType.Lzw:
        return TaskTiffCompressionType.Lzw;
      case TiffCompressionType.PackedBits:
        return TaskTiffCompressionType.PackedBits;
      // The goto reuses the Uncompressed branch, so an unknown value is written without
      // compression.
      default:
        Log.WriteLine(Log.Level.Error, $"Unknown compression: {compression}");
        goto case TiffCompressionType.Uncompressed;
    }
  }
}
