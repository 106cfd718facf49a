using TELSALIA.Logic.TaskWrapper.Memory;
using Scan.DataTypes;
using Scan.DataTypes.Enums;
using Scan.Settings;

namespace Scan.ExtensionMethods;

/// <summary>
/// Provides extension methods for the <see cref="RotateFlipSettings"/> class.
/// </summary>
public static class RotateFlipSettingsExtensions
{
    /// <summary>
    /// Gets the rotation information based on the <see cref="RotateFlipSettings"/>.
    /// </summary>
    /// <param name="settings">The <see cref="RotateFlipSettings"/> object.</param>
    /// <returns>The rotation information.</returns>
    public static RotationInfo GetRotationInfo(this RotateFlipSettings settings)
    {
        RotationInfo info = new RotationInfo
        {
            Mirror      = false,
            Rotation = settings.Rotation
        };
        // Flips are applied on top of the copied rotation, horizontal before vertical.
        if (settings.FlipHorizontal)
            info.FlipHorizontally();
        if (settings.FlipVertical)
            info.FlipVertically();
        return info;
    }

    /// <summary>
    /// Fills the MemoryReaderOptions with the rotation and flip settings.
    /// </summary>
    /// <param name="settings">The <see cref="RotateFlipSettings"/> object.</param>
    /// <param name="viewer">The <see cref="ViewerSettings"/> object.</param>
    /// <param name="options">[in/out] The <see cref="MemoryReaderOptions"/> object.</param>
    public static void FillMemoryReaderOptions(this RotateFlipSettings settings, ViewerSettings viewer, ref MemoryReaderOptions options)
    {
        RotationInfo info = settings.GetRotationInfo();
        options.horizontalFlip  = info.Mirror;
        // The viewer alignment is added to the rotation taken from the settings.
        options.RotateInDegrees = info.DegreesRotation + viewer.Alignment;
        // The settings are reset after being copied into the options, so a second call only
        // applies the viewer alignment.
        settings.Rotation        = RotationType.None;
        settings.FlipHorizontal  = false;
        settings.FlipVertical    = false;
    }
}
