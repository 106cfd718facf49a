/*
 * Readiness outcomes; Ready is 0, so an unset value reads as Ready.
 */
namespace Scan.DataTypes.Enums
{
    public enum ReadyStatusType
    {
        Ready,
        ReloadNeeded,
        Moving,
        UserNeeded
    }
}
