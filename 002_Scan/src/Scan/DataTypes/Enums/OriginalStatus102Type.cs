/*
 * Combinable bits: 0x01 TableMoving, 0x02 and 0x04 for direction, 0x08 TablePositionKnown.
 */
using System;

namespace Scan.DataTypes.Enums
{
    [Flags]
    public enum OriginalStatus102Type : int
    {
        None = 0x00,
        TableMoving = 0x01,
        TableMovingToLeft = 0x02,
        TableMovingToRight = 0x04,
        TablePositionKnown = 0x08,
    }
}
