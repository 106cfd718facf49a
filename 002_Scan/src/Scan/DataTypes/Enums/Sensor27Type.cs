/*
 * Single-byte flags: TableOutput 0x01, TableInput 0x02 and TableReady 0x10, with the Unused names
 * covering every other bit.
 */
using System;

namespace Scan.DataTypes.Enums
{
    [Flags]
    public enum Sensor27Type
    {
        None = 0x00,
        TableOutput = 0x01,
        TableInput = 0x02,
        Unused2 = 0x04,
        Unused3 = 0x08,
        TableReady = 0x10,
        Unused5 = 0x20,
        Unused6 = 0x40,
        Unused7 = 0x80
    }
}
