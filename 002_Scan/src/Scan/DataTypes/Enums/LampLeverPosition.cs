/*
 * Four up/down pairs, UpUp (0) to DownDown (3), one for each combination.
 */
namespace Scan.DataTypes.Enums
{
    public enum LampLeverPosition
    {
        UpUp,
        DownUp,
        UpDown,
        DownDown
    }
}
