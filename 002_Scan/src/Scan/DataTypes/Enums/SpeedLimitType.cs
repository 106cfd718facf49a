/*
 * Speed limits in order: Slow (0), Medium (1) and Fast (2).
 */
namespace Scan.DataTypes.Enums
{
    public enum SpeedLimitType
    {
        Slow,
        Medium,
        Fast
    }
}
