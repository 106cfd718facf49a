/*
 * Uncompressed, Lzw and PackedBits, numbered 0 to 2, the same numbers as in TiffBwCompressionType.
 */
namespace Scan.DataTypes.Enums
{
    public enum TiffCompressionType
    {
        Uncompressed,
        Lzw,
        PackedBits,
    }
}
