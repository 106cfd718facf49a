/*
 * Nine activity states, Initializing (0) through Oscilloscope (8), in declaration order.
 */
namespace Scan.DataTypes.Enums
{
    public enum ActionState
    {
        Initializing,
        Idle,
        MovingTable,
        Scanning,
        Printing,
        Saving,
        Opening,
        Emailing,
        Oscilloscope
    }
}
