/*
 * Maps the black-and-white TIFF compression enum to localized display text and to the task
 * engine's compression values. Both methods log an error for unknown values. Text then falls back
 * to the enum's name, while TaskValue falls back to no compression.
 */
using CtxLog;
using Scan.DataTypes.Enums;
using Scan.Properties;
using TaskTiffCompressionType = TELSALIA.Logic.TaskWrapper.File.TiffCompressionType;

namespace Scan.ExtensionMethods;

public static class TiffBwCompressionTypeExtensions
{
  public static string Text(this TiffBwCompressionType compression)
  {
    switch (compression)
    {
      // Unlike TiffCompressionType, this mapping also covers Group3 and Group4.
      case TiffBwCompressionType.Uncompressed:
        return Resources.Compression_Uncompressed;
      case TiffBwCompressionType.Lzw:
        return Resources.Compression_Lzw;
      case TiffBwCompressionType.PackedBits:
        return Resources.Compression_PackedBits;
      case TiffBwCompressionType.Group3:
        return Resources.Compression_Group3;
      case TiffBwCompressionType.Group4:
        return Resources.Compression_Group4;
      default:
        Log.WriteLine(Log.Level.Error, $"Unknown compression: {compression}");
        return compression.ToString();
    }
  }

  /// <summary>
  /// Group3 and Group4 map to the engine's fax variants. An undefined value such as
  /// (TiffBwCompressionType)99 logs an error and then returns None through the Uncompressed case.
  /// </summary>
  public static TaskTiffCompressionType TaskValue(this TiffBwCompressionType compression)
  {
    switch (compression)
    {
      case TiffBwCompressionType.Uncompressed:
        return TaskTiffCompressionType.None;
      case TiffBwCompressionType.Lzw:
        return TaskTiffCompressionType.Lzw;
      case TiffBwCompressionType.PackedBits:
        return TaskTiffCompressionType.PackedBits;
      case TiffBwCompressionType.Group3:
        return TaskTiffCompressionType.Group3Fax;
      case TiffBwCompressionType.Group4:
        return TaskTiffCompressionType.Group4Fax;
      default:
        Log.WriteLine(Log.Level.Error, $"Unknown compression: {compression}");
        goto case TiffBwCompressionType.Uncompressed;
    }
  }
}
