/*
 * Holds a screen size in physical pixels, with 1920×1080 as the recommended size.
 */
using System.Windows.Media;

namespace Scan.DataTypes;

/// <summary>
/// Screen resolution in pixels.
/// </summary>
public record struct DisplaySettings(int ResolutionX, int ResolutionY)
{
    public static DisplaySettings Recommended => new(1920, 1080);

    public static DisplaySettings GetPrimary(Window owner)
    {
        DpiScale dpi = VisualTreeHelper.GetDpi(owner);
        // Scales the primary screen's device-independent size by the window's DPI, so a width of
        // 1280 at a scale of 1.5 gives 1920.
        return new((int)Math.Round(SystemParameters.PrimaryScreenWidth * dpi.DpiScaleX),
            (int)Math.Round(SystemParameters.PrimaryScreenHeight * dpi.DpiScaleY));
    }
}
