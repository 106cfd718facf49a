/*
 * Explicit numbers with gaps: FeedCCD 0, FlatbedCCD 3, FeedCIS 7, FlatbedCIS 8, TableCCD 9.
 */
namespace Scan.DataTypes.Enums
{
    public enum MechanicalScannerType
    {
        FeedCCD,
        FlatbedCCD = 3,
        FeedCIS = 7,
        FlatbedCIS = 8,
        TableCCD = 9,
    }
}
