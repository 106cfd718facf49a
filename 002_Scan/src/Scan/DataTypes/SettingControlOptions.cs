/*
 * Range, step, decimal places, default and current value for a numeric setting control.
 */
namespace Scan.DataTypes;

public struct SettingControlOptions
{
    public double Default { get; set; }
    public double Value { get; set; }
    public double Min { get; set; }
    public double Max { get; set; }
    public double Inc { get; set; }
    public int Decimals { get; set; }
}
