/*
 * Classifies a scanner's firmware as OK, update recommended or update required by comparing its
 * parsed "release-version" number with its family's thresholds. A string that cannot be parsed
 * becomes an empty version, and a version equal to 0.0 counts as OK before any comparison.
 */
using System;
using Scan.DataTypes;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.PropertyInterface;

namespace Scan.Helpers; 

public static class FirmwareHelper
{
    public static FirmwareStatus GetFirmwareStatus(ScannerInterface scanner)
    {
        FirmwareVersionNumber version = (scanner.FirmwareRelease + "-" + scanner.FirmwareVersion).ParseVersion() ?? new FirmwareVersionNumber(Array.Empty<uint>());

        FirmwareRestriction restriction = FirmwareRestriction.GetRestrictions(scanner.Family.Type);

        if (version == new FirmwareVersionNumber(0, 0))
            return FirmwareStatus.OK;
        if (version < restriction.Required)
            return FirmwareStatus.UpdateRequired;
        if (version < restriction.Recommended)
            return FirmwareStatus.UpdateRecommended;
        return FirmwareStatus.OK;
    }
}
