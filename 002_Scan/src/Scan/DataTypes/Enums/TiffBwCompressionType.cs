/*
 * TiffBw compression, Uncompressed (0) through Group4 (4); the first three numbers match
 * TiffCompressionType.
 */
namespace Scan.DataTypes.Enums
{
    public enum TiffBwCompressionType
    {
        Uncompressed,
        Lzw,
        PackedBits,
        Group3,
        Group4
    }
}
