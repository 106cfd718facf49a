/*
 * Neutral side, Left (0, the default) or Right (1).
 */
namespace Scan.DataTypes.Enums
{
    public enum NeutralTablePosition
    {
        Left,
        Right
    }
}
