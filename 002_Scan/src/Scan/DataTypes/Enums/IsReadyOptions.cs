/*
 * Flags that combine with bitwise OR; None (0) sets neither allowance.
 */
using System;

namespace Scan.DataTypes.Enums
{
    [Flags]
    public enum IsReadyOptions
    {
        None = 0,
        AllowMoved = 0x00000001,
        AllowUnknown = 0x00000002
    }
}
