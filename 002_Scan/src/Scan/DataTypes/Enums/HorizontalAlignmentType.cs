/*
 * Left, Center and Right, numbered 0 to 2, with Left as the default.
 */
namespace Scan.DataTypes.Enums
{
    public enum HorizontalAlignmentType
    {
        Left,
        Center,
        Right
    }
}
