/*
 * Seven image types, Color (0) through BwThreshold (6), with Color as the default.
 */
namespace Scan.DataTypes.Enums
{
    public enum ImageType
    {
        Color,
        ColorIndexed,
        Grayscale,
        BwAdaptive2006,
        BwAdaptive2012,
        BwErrorDiffused,
        BwThreshold
    }
}
