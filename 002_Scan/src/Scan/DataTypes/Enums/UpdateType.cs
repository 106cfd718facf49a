/*
 * Update causes: History (0, the default), Refresh (1) and Setting (2).
 */
namespace Scan.DataTypes.Enums
{
    public enum UpdateType
    {
        History,
        Refresh,
        Setting
    }
}
