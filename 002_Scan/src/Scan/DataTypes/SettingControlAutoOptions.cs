/*
 * Current and default state of a setting's automatic switch.
 */
namespace Scan.DataTypes;

public struct SettingControlAutoOptions
{
    public bool Value { get; set; }
    public bool Default { get; set; }
}
