/*
 * Panel placement: Left (0, the default), Right or Fill.
 */
namespace Scan.DataTypes.Enums
{
    public enum SettingPanelPositionType
    {
        Left,
        Right,
        Fill
    }
}
