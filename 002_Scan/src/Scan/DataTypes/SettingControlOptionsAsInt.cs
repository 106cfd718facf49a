/*
 * The integer form of a setting control's range, step, default and value.
 */
namespace Scan.DataTypes;

public struct SettingControlOptionsAsInt
{
    public int Default { get; set; }
    public int Value { get; set; }
    public int Min { get; set; }
    public int Max { get; set; }
    public int Inc { get; set; }
}
