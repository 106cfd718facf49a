/*
 * A 32-bit flag mask with one bit per sensor: Output through CenterReady in bits 0 to 15, eight
 * PaperSize bits from 0x00010000 to 0x00800000, and lamp and bridge bits in the top byte. The top
 * byte matches Sensor97Type shifted left by 24, so BridgeLeftBottom 0x04 becomes
 * ScannerBridgeLeftBottom 0x04000000.
 */
using System;

namespace Scan.DataTypes.Enums
{
    [Flags]
    public enum SensorMaskType
    {
        None = 0x00000000,
        Output = 0x00000001,
        Input = 0x00000002,
        Thicknesses = 0x00000004,
        Extern = 0x00000008,
        Ready = 0x00000010,
        Closed = 0x00000020,
        Reserved = 0x00000040,
        AutoGuideLower = 0x00000080,
        AutoGuideUpper = 0x00000100,
        AutoGuideRoller = 0x00000200,
        RejectBin = 0x00000400,
        RejectBinInstalled = 0x00000800,
        SideInput = 0x00001000,
        SideReady = 0x00002000,
        CenterInput = 0x00004000,
        CenterReady = 0x00008000,
        PaperSize1 = 0x00010000,
        PaperSize2 = 0x00020000,
        PaperSize3 = 0x00040000,
        PaperSize4 = 0x00080000,
        PaperSize5 = 0x00100000,
        PaperSize6 = 0x00200000,
        PaperSize7 = 0x00400000,
        PaperSize8 = 0x00800000,
        FrontLampPosition = 0x01000000,
        BackLampPosition = 0x02000000,
        ScannerBridgeLeftBottom = 0x04000000,
        ScannerBridgeLeftTop = 0x08000000,
        ScannerBridgeRightBottom = 0x10000000,
        ScannerBridgeRightTop = 0x20000000,
        ScannerBridgeMovementDone = 0x40000000,
        /// <summary>
        /// 0x80000000 exceeds int.MaxValue, so unchecked turns it into int.MinValue, and any mask
        /// with SafetyPower set is negative.
        /// </summary>
        SafetyPower = unchecked((int)0x80000000)
    }
}
