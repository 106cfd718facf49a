/*
 * Describes file formats for the UI and the task layer: display texts, file extensions, and
 * mappings to and from the task layer's format enum. It also answers capability questions about a
 * format: which compression groups apply and whether it can hold 16-bit data. The task enum has no
 * separate PDF/A or BigTIFF value, so those two collapse into PDF and TIFF on the way out and
 * cannot be recovered on the way back. Unknown values are logged and fall back to TIFF in the
 * mappings and to the enum name in the display text.
 */
using System;
using CtxLog;
using Scan.DataTypes.Enums;

namespace Scan.ExtensionMethods
{
    public static class FileFormatTypeExtensions
    {
        public static string Text(this FileFormatType fileType)
        {
            switch (fileType)
            {
                case FileFormatType.Bmp:
                    return "BMP";
                case FileFormatType.Dwf:
                    return "DWF";
                case FileFormatType.Jpeg:
                    return "JPEG";
                case FileFormatType.Jpeg2000:
                    return "JPEG 2000";
                case FileFormatType.Png:
                    return "PNG";
                case FileFormatType.Pdf:
                    return "PDF";
                case FileFormatType.PdfA:
                    return "PDF/A";
                case FileFormatType.Tiff:
                    return "TIFF";
                case FileFormatType.BigTiff:
                    return "BigTIFF";
                default:
                    Log.WriteLine(Log.Level.Error, $"Unknown filetype: {fileType}");
                    return fileType.ToString();
            }
        }

        /// <summary>
        /// Splits the two-word names over two lines with Environment.NewLine so they fit on a
        /// button; every other format uses Text.
        /// </summary>
        public static string ButtonText(this FileFormatType fileType)
        {
            return fileType switch
            {
                FileFormatType.Jpeg2000 => $"JPEG{Environment.NewLine}2000",
                FileFormatType.BigTiff => $"Big{Environment.NewLine}TIFF",
                _ => fileType.Text(),
            };
        }

        /// <summary>
        /// PDF and PDF/A share ".pdf", and TIFF and BigTIFF share ".tif", so the extension alone
        /// cannot tell these pairs apart. JPEG 2000 uses ".jpx".
        /// </summary>
        public static string Extension(this FileFormatType fileType)
        {
            switch (fileType)
            {
                case FileFormatType.Bmp:
                    return ".bmp";
                case FileFormatType.Dwf:
                    return ".dwf";
                case FileFormatType.Jpeg:
                    return ".jpg";
                case FileFormatType.Jpeg2000:
                    return ".jpx";
                case FileFormatType.Png:
                    return ".png";
                case FileFormatType.Pdf:
                case FileFormatType.PdfA:
                    return ".pdf";
                case FileFormatType.Tiff:
                case FileFormatType.BigTiff:
                    return ".tif";
                default:
                    Log.WriteLine(Log.Level.Error, $"Unknown filetype: {fileType}");
                    return ".tif";
            }
        }

        /// <summary>
        /// Collapses PdfA into pdf and BigTiff into tiff, so the distinction must be carried
        /// elsewhere if the task needs it.
        /// </summary>
        public static TELSALIA.Logic.TaskWrapper.File.FileFormatType TaskValue(this FileFormatType fileType)
        {
            switch (fileType)
            {
                case FileFormatType.Bmp:
                    return TELSALIA.Logic.TaskWrapper.File.FileFormatType.bmp;
                case FileFormatType.Dwf:
                    return TELSALIA.Logic.TaskWrapper.File.FileFormatType.dwf;
                case FileFormatType.Jpeg:
                    return TELSALIA.Logic.TaskWrapper.File.FileFormatType.jpeg;
                case FileFormatType.Jpeg2000:
                    return TELSALIA.Logic.TaskWrapper.File.FileFormatType.jpx;
                case FileFormatType.Png:
                    return TELSALIA.Logic.TaskWrapper.File.FileFormatType.png;
                case FileFormatType.Pdf:
                case FileFormatType.PdfA:
                    return TELSALIA.Logic.TaskWrapper.File.FileFormatType.pdf;
                case FileFormatType.Tiff:
                case FileFormatType.BigTiff:
                    return TELSALIA.Logic.TaskWrapper.File.FileFormatType.tiff;
                default:
                    Log.WriteLine(Log.Level.Error, $"Unknown filetype: {fileType}");
                    return TELSALIA.Logic.TaskWrapper.File.FileFormatType.tiff;
            }
        }

        /// <summary>
        /// The reverse mapping is lossy: a PdfA value sent out comes back as Pdf, and a BigTiff
        /// value comes back as Tiff.
        /// </summary>
        public static FileFormatType Convert(this TELSALIA.Logic.TaskWrapper.File.FileFormatType format)
        {
            switch (format)
            {
                case TELSALIA.Logic.TaskWrapper.File.FileFormatType.bmp:
                    return FileFormatType.Bmp;
                case TELSALIA.Logic.TaskWrapper.File.FileFormatType.dwf:
                    return FileFormatType.Dwf;
                case TELSALIA.Logic.TaskWrapper.File.FileFormatType.jpeg:
                    return FileFormatType.Jpeg;
                case TELSALIA.Logic.TaskWrapper.File.FileFormatType.jpx:
                    return FileFormatType.Jpeg2000;
                case TELSALIA.Logic.TaskWrapper.File.FileFormatType.png:
                    return FileFormatType.Png;
                case TELSALIA.Logic.TaskWrapper.File.FileFormatType.pdf:
                    return FileFormatType.Pdf;
                case TELSALIA.Logic.TaskWrapper.File.FileFormatType.tiff:
                    return FileFormatType.Tiff;
                default:
                    Log.WriteLine(Log.Level.Error, $"Unknown format: {format}");
                    return FileFormatType.Tiff;
            }
        }

        /// <summary>
        /// Groups both PDF variants so callers can treat them together.
        /// </summary>
        public static bool IsPdf(this FileFormatType fileType)
        {
            switch (fileType)
            {
                case FileFormatType.Pdf:
                case FileFormatType.PdfA:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Groups TIFF and BigTIFF so callers can treat them together.
        /// </summary>
        public static bool IsTiff(this FileFormatType fileType)
        {
            switch (fileType)
            {
                case FileFormatType.Tiff:
                case FileFormatType.BigTiff:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only JPEG, JPEG 2000 and PNG are in this group. None of them is in the black-and-white
        /// or colour/grayscale groups.
        /// </summary>
        public static bool HasUniversalCompression(this FileFormatType fileType)
        {
            switch (fileType)
            {
                case FileFormatType.Jpeg:
                case FileFormatType.Jpeg2000:
                case FileFormatType.Png:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// DWF, TIFF and BigTIFF are also in the colour/grayscale group, so these formats have both
        /// kinds of compression setting.
        /// </summary>
        public static bool HasBlackWhiteCompression(this FileFormatType fileType)
        {
            switch (fileType)
            {
                case FileFormatType.Dwf:
                case FileFormatType.Tiff:
                case FileFormatType.BigTiff:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// PDF and PDF/A are here but not in the black-and-white group. BMP is in no compression
        /// group at all.
        /// </summary>
        public static bool HasColorGrayscaleCompression(this FileFormatType fileType)
        {
            switch (fileType)
            {
                case FileFormatType.Pdf:
                case FileFormatType.PdfA:
                case FileFormatType.Dwf:
                case FileFormatType.Tiff:
                case FileFormatType.BigTiff:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only PNG and the two TIFF variants return true; every other format, including the JPEG
        /// ones, returns false.
        /// </summary>
        public static bool Supports16Bit(this FileFormatType fileType)
        {
            switch (fileType)
            {
                case FileFormatType.Png:
                case FileFormatType.Tiff:
                case FileFormatType.BigTiff:
                    return true;
                default:
                    return false;
            }
        }
    }
}
