using System;
using TELSALIA.Logic.TaskWrapper.Filter;
using Scan.Settings;

namespace Scan.ExtensionMethods;

/// <summary>
/// Provides extension methods for scaling filter options based on Resize Settings.
/// </summary>
public static class ResizeSettingsExtension
{
    /// <summary>
    /// Fills the scale options of the given <see cref="ResizeSettings"/> object based on the specified <see cref="InputSizeSettings"/>.
    /// </summary>
    /// <param name="settings">The <see cref="ResizeSettings"/> object.</param>
    /// <param name="input">The <see cref="InputSizeSettings"/> object.</param>
    /// <param name="options">[in/out] The reference to the <see cref="FilterScaleOptions"/> object to be filled.</param>
    public static void FillScaleOptions(this ResizeSettings settings, InputSizeSettings input, ref FilterScaleOptions options)
    {
        // With both dimensions fixed, the smaller ratio is used so the result fits both without
        // distortion. For example, a 600 x 900 target from a 300 x 300 input gives min(2, 3) = 2.
        // When both dimensions are automatic, options are left untouched. Input width and length
        // must be nonzero.
        if (!settings.AutoWidth && !settings.AutoLength)
        {
            options.Factor    = Math.Min(settings.Width / input.Width, settings.Length / input.Length);
            options.Sampling = ScaleSamplingType.LANCZOS3;
        }
        else if (!settings.AutoLength)
        {
            options.Factor    = settings.Length / input.Length;
            options.Sampling = ScaleSamplingType.LANCZOS3;
        }
        else if (!settings.AutoWidth)
        {
            options.Factor    = settings.Width / input.Width;
            options.Sampling = ScaleSamplingType.LANCZOS3;
        }
    }

    /// <summary>
    /// Fills the scale options of the given <see cref="ResizeSettings"/> object based on the specified <see cref="InputSizeSettings"/>, <see cref="ViewerSettings"/> and <see cref="TemporarySettings"/>.
    /// </summary>
    /// <param name="settings">The <see cref="ResizeSettings"/> object.</param>
    /// <param name="viewer">The <see cref="ViewerSettings"/> object.</param>
    /// <param name="temp">The <see cref="TemporarySettings"/> object.</param>
    /// <param name="options">[in/out] The reference to the <see cref="FilterScaleOptions"/> object to be filled.</param>
    public static void FillScaleOptions(this ResizeSettings settings, ViewerSettings viewer, TemporarySettings temp, ref FilterScaleOptions options)
    {
        // Converts the crop from pixels at the file's DPI to 1200-per-inch units, e.g. 600 px at
        // 300 dpi gives 2400. The file's DPI must be nonzero.
        double sourceWidth  = (1200f * viewer.Crop.Width)  / temp.CurrentFile.Dpi;
        double sourceHeight = (1200f * viewer.Crop.Height) / temp.CurrentFile.Dpi;
        if (!settings.AutoWidth && !settings.AutoLength)
        {
            options.Factor    = Math.Min(settings.Width / sourceWidth, settings.Length / sourceHeight);
            options.Sampling = ScaleSamplingType.LANCZOS3;
        }
        else if (!settings.AutoLength)
        {
            options.Factor    = settings.Length / sourceHeight;
            options.Sampling = ScaleSamplingType.LANCZOS3;
        }
        else if (!settings.AutoWidth)
        {
            options.Factor    = settings.Width / sourceWidth;
            options.Sampling = ScaleSamplingType.LANCZOS3;
        }
    }
}
