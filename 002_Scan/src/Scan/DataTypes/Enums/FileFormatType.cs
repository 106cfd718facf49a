/*
 * Nine file formats numbered 0 to 8, with Bmp as the default.
 */
namespace Scan.DataTypes.Enums
{
    public enum FileFormatType
    {
        Bmp,
        Dwf,
        Jpeg,
        Jpeg2000,
        Pdf,
        PdfA,
        Png,
        Tiff,
        BigTiff
    }
}
