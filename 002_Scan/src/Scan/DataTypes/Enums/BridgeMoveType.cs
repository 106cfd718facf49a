/*
 * Five bridge move commands numbered 0 to 4; TowardsTop is the zero default.
 */
namespace Scan.DataTypes.Enums
{
    public enum BridgeMoveType
    {
        TowardsTop,
        TowardsBottom,
        TowardsPosition,
        ToPosition,
        Stop
    }
}
