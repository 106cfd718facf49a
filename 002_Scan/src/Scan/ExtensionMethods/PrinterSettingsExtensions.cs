using TELSALIA.Logic.TaskWrapper.Filter;
using Scan.Helpers;
using Scan.Settings;

namespace Scan.ExtensionMethods;

/// <summary>
/// Provides extension methods for the <see cref="PrinterSettings"/> class.
/// </summary>
public static class PrinterSettingsExtensions
{ 
    /// <summary>
    /// Determines whether the Color Layer Control (CLC) functionality is enabled for the current settings and file state.
    /// </summary>
    /// <param name="settings">The printer settings.</param>
    /// <param name="isOpenedFile">A boolean indicating whether the file is already opened.</param>
    /// <returns>True if CLC functionality is enabled; otherwise, false.</returns>
    public static bool IsClcEnabled(this PrinterSettings settings, bool isOpenedFile) => settings.CLC && !isOpenedFile;

    /// <summary>
    /// Fills the filter options for the printer settings.
    /// </summary>
    /// <param name="settings">The printer settings.</param>
    /// <param name="margin">The crop options for the printer margin.</param>
    /// <param name="options">[in/out] The filter options to fill.</param>
    /// <param name="isOpenedFile">A boolean indicating if the file is opened.</param>
    public static void FillFilterOptions(this PrinterSettings settings, FilterCropOptions margin, ref FilterCollectionOptions options, bool isOpenedFile)
    {
        // The printer margin is always set, whether or not CLC is applied.
        options.printerMarginOptions = margin;
        // CLC applies only when the file was not opened; otherwise the clc and lut options are
        // left untouched.
        if (settings.IsClcEnabled(isOpenedFile))
        {
            options.clcOptions.path = CLCHelper.GetClcFilePath(settings);
            // The gains are multiplied, not assigned, so existing LUT values are scaled: red 1.2
            // with balance 0.5 gives 0.6. Calling this twice scales twice.
            options.lutOptions.red   *= (float)settings.CLCBalance.Red;
            options.lutOptions.green *= (float)settings.CLCBalance.Green;
            options.lutOptions.blue  *= (float)settings.CLCBalance.Blue;
        }
    }
}
