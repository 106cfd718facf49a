/*
 * Values equal degrees, so casting to int gives the angle, e.g. Left gives 270.
 */
namespace Scan.DataTypes.Enums
{
    public enum RotationType
    {
        None = 0,
        Right = 90,
        Half = 180,
        Left = 270
    }
}
