/*
 * Zoom targets: All (0, the default) or Selection (1).
 */
namespace Scan.DataTypes.Enums
{
    public enum ZoomType
    {
        All,
        Selection
    }
}
