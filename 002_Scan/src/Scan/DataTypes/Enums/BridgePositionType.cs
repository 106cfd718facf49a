/*
 * Bridge position values; Unknown is 0, so it is the default.
 */
namespace Scan.DataTypes.Enums
{
    public enum BridgePositionType
    {
        Unknown,
        Bottom,
        Top
    }
}
