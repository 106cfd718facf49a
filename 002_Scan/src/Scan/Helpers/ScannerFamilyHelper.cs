using Scanner.DataTypes;

namespace Scan.Helpers;

/// <summary>
/// What the program needs to know of a scanner family: the demo scanner, or the physical family that the
/// scanner reports (ctxScannerProp_naScannerFamily). The Torriro (Pluto 42) has lamp levers, focus adjustment
/// and a serial number; its table originals are not size detected.
/// </summary>
public sealed record ScannerFamilyHelper(eScannerFamilyType Type)
{
    public static ScannerFamilyHelper CreateDemo() => new(eScannerFamilyType.eDemoScanner);

    /// <summary>
    /// The cast does not check the number. An unknown family becomes an undefined enum value, which
    /// counts as neither demo nor Torriro.
    /// </summary>
    public static ScannerFamilyHelper CreatePhysical(int family) => new((eScannerFamilyType)family);

    public bool IsDemo => Type == eScannerFamilyType.eDemoScanner;

    private bool IsTorriro => Type == eScannerFamilyType.ePluto42;

    public bool IsLampLeversSupported => IsTorriro;

    public bool IsFocusAdjustmentSupported => IsTorriro;

    public bool RequiresSerial => IsTorriro;

    /// <summary>
    /// True for every family but the Torriro, including the demo scanner and unknown families.
    /// </summary>
    public bool SupportsAutoSize => !IsTorriro;
}
