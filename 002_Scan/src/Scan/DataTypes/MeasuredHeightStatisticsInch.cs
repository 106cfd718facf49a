/*
 * Average and maximum measured heights in inches, each also for the selection.
 */
namespace Scan.DataTypes;

public struct MeasuredHeightStatisticsInch
{
    public float Average { get; set; }
    public float AverageSelected { get; set; }
    public float Max { get; set; }
    public float MaxSelected { get; set; }
}
