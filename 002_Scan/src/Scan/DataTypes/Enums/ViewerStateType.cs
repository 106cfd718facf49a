/*
 * Viewer states; Empty is 0, so a new value reads as Empty.
 */
namespace Scan.DataTypes.Enums
{
    public enum ViewerStateType
    {
        Empty,
        Idle,
        Importing,
        Exporting
    }
}
