/*
 * Single-byte flags with every bit named: two lamp-down bits, four bridge corner bits,
 * BridgeMovementDone 0x40 and SafetyPower 0x80.
 */
using System;

namespace Scan.DataTypes.Enums
{
    [Flags]
    public enum Sensor97Type
    {
        None = 0x00,
        FrontLampDown = 0x01,
        BackLampDown = 0x02,
        BridgeLeftBottom = 0x04,
        BridgeLeftTop = 0x08,
        BridgeRightBottom = 0x10,
        BridgeRightTop = 0x20,
        BridgeMovementDone = 0x40,
        SafetyPower = 0x80,
    }
}
