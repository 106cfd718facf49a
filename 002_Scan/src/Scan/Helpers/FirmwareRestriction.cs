/*
 * Holds the required and recommended minimum firmware versions for a scanner family. Only ePluto42
 * gets non-zero thresholds. Every other family gets two-component zero versions, since new uint[2]
 * is zero-filled.
 */
using Scanner.DataTypes;

namespace Scan.Helpers;

public readonly struct FirmwareRestriction
{
    private FirmwareRestriction(DataTypes.FirmwareVersionNumber required, DataTypes.FirmwareVersionNumber recommended)
    {
        this.Required = required;
        this.Recommended = recommended;
    }

    private FirmwareRestriction(uint[] required, uint[] recommended) : this(new DataTypes.FirmwareVersionNumber(required), new DataTypes.FirmwareVersionNumber(recommended))
    {
    }

    public DataTypes.FirmwareVersionNumber Required { get; }
    public DataTypes.FirmwareVersionNumber Recommended { get; }

    public static FirmwareRestriction GetRestrictions(eScannerFamilyType family)
    {
        if (family == eScannerFamilyType.ePluto42)
            return new FirmwareRestriction(new uint[] { 7, 109118 }, new uint[] { 7, 110524 });
        return new FirmwareRestriction(new uint[2], new uint[2]);
    }
}
