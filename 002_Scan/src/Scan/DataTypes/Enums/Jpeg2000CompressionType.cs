/*
 * Jpeg2000 compression modes: Lossless (0, the default), FixedRatio (1) and FixedSize (2).
 */
namespace Scan.DataTypes.Enums
{
    public enum Jpeg2000CompressionType
    {
        Lossless,
        FixedRatio,
        FixedSize
    }
}
