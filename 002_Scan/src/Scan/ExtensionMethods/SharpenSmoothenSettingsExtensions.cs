using TELSALIA.Logic.TaskWrapper.Filter;
using Scan.Settings;

namespace Scan.ExtensionMethods;

/// <summary>
/// Class providing extension methods for <see cref="SharpenSmoothenSettings"/>
/// </summary>
public static class SharpenSmoothenSettingsExtensions
{
    /// <summary>
    /// Fills the <see cref="FilterSharpOptions"/> and <see cref="FilterBilateralOptions"/> objects
    /// with the sharpen and smoothen settings.
    /// </summary>
    /// <param name="settings">The <see cref="SharpenSmoothenSettings"/> object.</param>
    /// <param name="sharpenOptions">The <see cref="FilterSharpOptions"/> object.</param>
    /// <param name="smoothenOptions">The <see cref="FilterBilateralOptions"/> object.</param>
    public static void FillSharpenSmoothenOptions(this SharpenSmoothenSettings settings, ref FilterSharpOptions sharpenOptions, ref FilterBilateralOptions smoothenOptions)
    {
        // Values are copied without range checks. Fields of either options struct that are not
        // assigned here keep their previous values.
        sharpenOptions.radius    = settings.SharpenRadius;
        sharpenOptions.intensity = settings.SharpenAmount;
        sharpenOptions.threshold = settings.SharpenThreshold;

        smoothenOptions.Radius    = settings.SmoothenRadius;
        smoothenOptions.Intensity = settings.SmoothenAmount;
    }
}
