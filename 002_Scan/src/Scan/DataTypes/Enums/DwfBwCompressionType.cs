/*
 * DwfBw compression choices, Uncompressed (0) through Group4 (3), with Uncompressed as default.
 */
namespace Scan.DataTypes.Enums
{
    public enum DwfBwCompressionType
    {
        Uncompressed,
        Lzw,
        Group3,
        Group4
    }
}
