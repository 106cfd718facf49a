/*
 * Startup dialog flags; All is 0x0007, the OR of the three single flags.
 */
using System;

namespace Scan.DataTypes.Enums
{
    [Flags]
    public enum StartupDialogType
    {
        None = 0x0000,
        RegionSettings = 0x0001,
        TableAlignment = 0x0002,
        Calibration = 0x0004,
        All = 0x0007
    }
}
