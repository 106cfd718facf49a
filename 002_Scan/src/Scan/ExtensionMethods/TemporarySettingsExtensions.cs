/*
 * Copies the temporary palette into a color-depth filter's indexed-color table, writing each color
 * as both the input and the output entry.
 */
using TELSALIA.Logic.TaskWrapper.Filter;
using Scan.DataTypes.Enums;
using Scan.Settings;

namespace Scan.ExtensionMethods;

public static class TemporarySettingsExtensions
{
  /// <summary>
  /// Returns without changes for non-indexed types or an empty palette. Palette must be non-null
  /// because Count is read, and both input and output arrays must hold at least Palette.Count
  /// entries.
  /// </summary>
  public static void FillPalette(this TemporarySettings settings, ImageType imageType, ref FilterColorDepthOptions options)
  {
    if (imageType != ImageType.ColorIndexed || settings.Palette.Count == 0)
    {
      return;
    }

    options.indexedColorOptions.size = settings.Palette.Count;

    for (int i = 0; i < settings.Palette.Count; i++)
    {
      options.indexedColorOptions.input[i].rgbRed = settings.Palette[i].R;
      options.indexedColorOptions.input[i].rgbGreen = settings.Palette[i].G;
      options.indexedColorOptions.input[i].rgbBlue = settings.Palette[i].B;

      options.indexedColorOptions.output[i].rgbRed = settings.Palette[i].R;
      options.indexedColorOptions.output[i].rgbGreen = settings.Palette[i].G;
      options.indexedColorOptions.output[i].rgbBlue = settings.Palette[i].B;
    }
  }
}
