/*
 * Classifies a mechanical scanner type. Only TableCCD counts as a table scanner, while FeedCCD and
 * FeedCIS count as feed scanners.
 */
using Scan.DataTypes.Enums;

namespace Scan.ExtensionMethods
{
    public static class MechanicalScannerTypeExtensions
    {
        public static bool IsTableScanner(this MechanicalScannerType scannerType)
        {
            return scannerType is MechanicalScannerType.TableCCD;
        }

        public static bool IsFeedScanner(this MechanicalScannerType scannerType)
        {
            switch (scannerType)
            {
                case MechanicalScannerType.FeedCCD:
                case MechanicalScannerType.FeedCIS:
                    return true;

                // Every other value, including unknown ones, is not a feed scanner, and no error
                // is logged.
                default:
                    return false;
            }
        }
    }
}
