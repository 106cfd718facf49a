/*
 * Status codes grouped by high nibble: 0x1_ for not ready, 0x2_ for busy, 0x3_ for ready and 0x4_
 * for moving, with NoMedia at 0x00 and CommunicationError at 0xFF. This is not a flags enum, and
 * values such as 0x10 and 0x11 share bits, so codes must be compared whole rather than masked.
 */
namespace Scan.DataTypes.Enums
{
    public enum OriginalStatusType
    {
        NoMedia = 0x00,
        NotReadyOriginalEjected = 0x10,
        NotReadyOriginalInserted = 0x11,
        NotReadyOriginalPositionUnknown = 0x12,
        NotReadyPaperJam = 0x13,
        NotReadyLidOpen = 0x14,
        BusyLoadingOriginal = 0x20,
        BusyMovingOriginal = 0x21,
        BusyPositioningOriginal = 0x22,
        BusyEjectingOriginal = 0x23,
        BusyScanningOriginal = 0x24,
        BusyBasicCalibration = 0x25,
        ReadyLoaded = 0x30,
        ReadyPaperMoved = 0x31,
        ReadyAtEnd = 0x32,
        MovingToScan = 0x40,
        MovingToLeft = 0x41,
        MovingToRight = 0x42,
        MovingUnknown = 0x43,
        CommunicationError = 0xFF
    }
}
