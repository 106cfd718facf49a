/*
 * Six button states, Collapsed (0) to Enabled (5); Collapsed is the default.
 */
namespace Scan.DataTypes.Enums
{
    public enum ButtonState
    {
        Collapsed,
        Disabled,
        Secondary,
        Primary,
        Warning,
        Enabled
    }
}
