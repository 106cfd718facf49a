/*
 * A Demo (0, the default) or Physical (1) scanner.
 */
namespace Scan.DataTypes.Enums
{
    public enum ScannerType
    {
        Demo,
        Physical
    }
}
