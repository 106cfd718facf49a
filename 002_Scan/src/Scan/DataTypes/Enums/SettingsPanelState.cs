/*
 * Off is 0 and therefore the default; each of the other fifteen values names one setting.
 */
namespace Scan.DataTypes.Enums
{
    public enum SettingsPanelState
    {
        Off,
        Illumination,
        Resolution,
        Quality,
        InputSize,
        Rd,
        ImageType,
        Levels,
        Color,
        SharpenSmoothen,
        RotateFlip,
        Resize,
        Output,
        Effect3d,
        Speed,
        Position
    }
}
