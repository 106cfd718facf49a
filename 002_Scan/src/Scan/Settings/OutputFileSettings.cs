/*
 * Describes where and how a scan is saved: folder, filename, file format and the compression
 * options for each format, plus what to do if the file exists and whether to keep 16-bit data.
 * Folder and filename pass through the ParseFolder and ParseFilename helpers, and numeric levels
 * are clamped, on both set and get. PresetEquals first requires the same path and format. It then
 * compares only the options that apply to that format, and the 16-bit flag only when it can
 * matter.
 */
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Helpers;

namespace Scan.Settings
{
    public class OutputFileSettings
    {
        /// <summary>
        /// Start empty. The getters still pass them through the parse helpers, so the value read
        /// back depends on how those helpers treat an empty string.
        /// </summary>
        private string folder = "";
        private string filename = "";
        private int jpegCompression;
        /// <summary>
        /// These two start at their defaults, while the other numeric fields start at 0 and read
        /// back as ClampXxx(0) until they are set.
        /// </summary>
        private int jpeg2000Ratio = SettingsHelper.Jpeg2000RatioDefault;
        private int jpeg2000Size = SettingsHelper.Jpeg2000SizeDefault;
        private int pngCompression;
        private int pdfLossyCompression;
        private int dwfCompression;

        public string Folder
        {
            get { return SettingsHelper.ParseFolder(folder); }

            set { folder = SettingsHelper.ParseFolder(value); }
        }

        public string Filename
        {
            get { return SettingsHelper.ParseFilename(filename); }

            set { filename = SettingsHelper.ParseFilename(value); }
        }

        public FileFormatType FileFormat { get; set; } = SettingsHelper.FileTypeDefault;

        public TiffCompressionType TiffCompression { get; set; } = SettingsHelper.TiffCompressionDefault;

        public TiffBwCompressionType TiffBwCompression { get; set; } = SettingsHelper.TiffBwCompressionDefault;

        public int JpegCompression
        {
            get { return SettingsHelper.ClampJpegCompression(jpegCompression); }

            set { jpegCompression = SettingsHelper.ClampJpegCompression(value); }
        }

        public Jpeg2000CompressionType Jpeg2000Compression { get; set; } = SettingsHelper.Jpeg2000CompressionDefault;

        public int Jpeg2000Ratio
        {
            get { return SettingsHelper.ClampJpeg2000Ratio(jpeg2000Ratio); }

            set { jpeg2000Ratio = SettingsHelper.ClampJpeg2000Ratio(value); }
        }

        public int Jpeg2000Size
        {
            get { return SettingsHelper.ClampJpeg2000Size(jpeg2000Size); }

            set { jpeg2000Size = SettingsHelper.ClampJpeg2000Size(value); }
        }

        public int PngCompression
        {
            get { return SettingsHelper.ClampPngCompression(pngCompression); }

            set { pngCompression = SettingsHelper.ClampPngCompression(value); }
        }

        public bool PdfUseLosslessCompression { get; set; } = SettingsHelper.PdfUseLosslessCompressionDefault;

        public int PdfLossyCompression
        {
            // PDF lossy and DWF levels reuse ClampJpegCompression, so they share the JPEG
            // compression range.
            get { return SettingsHelper.ClampJpegCompression(pdfLossyCompression); }

            set { pdfLossyCompression = SettingsHelper.ClampJpegCompression(value); }
        }

        public int DwfCompression
        {
            get { return SettingsHelper.ClampJpegCompression(dwfCompression); }

            set { dwfCompression = SettingsHelper.ClampJpegCompression(value); }
        }

        public DwfBwCompressionType DwfBwCompression { get; set; } = SettingsHelper.DwfBwCompressionDefault;

        public IfFileExistsType IfFileExists { get; set; } = SettingsHelper.IfFileExistsDefault;

        public bool SaveAs16Bit { get; set; } = SettingsHelper.SaveAs16BitDefault;

        public static OutputFileSettings Default
        {
            get
            {
                // The initializer writes the jpeg2000Size field directly, so that default skips
                // the setter. The Jpeg2000Size getter still clamps it when read.
                return new OutputFileSettings
                {
                    Folder = SettingsHelper.FolderDefault,
                    Filename = SettingsHelper.FilenameDefault,
                    FileFormat = SettingsHelper.FileTypeDefault,
                    TiffCompression = SettingsHelper.TiffCompressionDefault,
                    TiffBwCompression = SettingsHelper.TiffBwCompressionDefault,
                    JpegCompression = SettingsHelper.JpegCompressionDefault,
                    Jpeg2000Compression = SettingsHelper.Jpeg2000CompressionDefault,
                    Jpeg2000Ratio = SettingsHelper.Jpeg2000RatioDefault,
                    jpeg2000Size = SettingsHelper.Jpeg2000SizeDefault,
                    PngCompression = SettingsHelper.PngCompressionDefault,
                    PdfUseLosslessCompression = SettingsHelper.PdfUseLosslessCompressionDefault,
                    PdfLossyCompression = SettingsHelper.JpegCompressionDefault,
                    DwfCompression = SettingsHelper.JpegCompressionDefault,
                    DwfBwCompression = SettingsHelper.DwfBwCompressionDefault,
                    IfFileExists = SettingsHelper.IfFileExistsDefault,
                    SaveAs16Bit = SettingsHelper.SaveAs16BitDefault
                };
            }
        }

        public OutputFileSettings Clone()
        {
            // Every value is copied through the public properties, so each one is parsed or
            // clamped again on the way into the copy.
            return new OutputFileSettings
            {
                Folder = Folder,
                Filename = Filename,
                FileFormat = FileFormat,
                TiffCompression = TiffCompression,
                TiffBwCompression = TiffBwCompression,
                JpegCompression = JpegCompression,
                Jpeg2000Compression = Jpeg2000Compression,
                Jpeg2000Ratio = Jpeg2000Ratio,
                Jpeg2000Size = Jpeg2000Size,
                PngCompression = PngCompression,
                PdfUseLosslessCompression = PdfUseLosslessCompression,
                PdfLossyCompression = PdfLossyCompression,
                DwfCompression = DwfCompression,
                DwfBwCompression = DwfBwCompression,
                IfFileExists = IfFileExists,
                SaveAs16Bit = SaveAs16Bit
            };
        }

        public bool PathEquals(OutputFileSettings other)
        {
            // Strings are compared with ==, which is ordinal and case-sensitive. The values
            // compared are already parsed, so they are the forms the getters return.
            return Folder == other.Folder
                && Filename == other.Filename
                && FileFormat == other.FileFormat;
        }

        public bool SaveAs16BitEquals(OutputFileSettings other, bool has16BitInput, bool checkValidFileFormat = true)
        {
            // With no 16-bit input, the SaveAs16Bit flag has no effect, so any two settings are
            // equal on this point.
            if (has16BitInput == false)
            {
                return true;
            }

            // When checkValidFileFormat is set and this instance's format is one for which
            // Supports16Bit is false, the flag is ignored. Pass false to compare the flag
            // regardless of format.
            if (checkValidFileFormat && FileFormat.Supports16Bit() == false)
            {
                return true;
            }

            return SaveAs16Bit == other.SaveAs16Bit;
        }

        public bool PresetEquals(OutputFileSettings other, bool has16BitInput)
        {
            // PathEquals runs first and requires equal formats, so testing the format on this
            // instance alone is enough for both sides. Each option counts only for its own format.
            // The JPEG 2000 ratio counts only under FixedRatio and the size only under FixedSize:
            // two FixedRatio settings with equal ratios but different sizes compare equal. For
            // PDF, the lossy level counts only when lossless is off. IfFileExists is always
            // compared.
            return PathEquals(other)
                && (FileFormat.IsTiff() == false || TiffCompression == other.TiffCompression)
                && (FileFormat.IsTiff() == false || TiffBwCompression == other.TiffBwCompression)
                && (FileFormat != FileFormatType.Jpeg || JpegCompression == other.JpegCompression)
                && (FileFormat != FileFormatType.Jpeg2000 || Jpeg2000Compression == other.Jpeg2000Compression)
                && (FileFormat != FileFormatType.Jpeg2000 || Jpeg2000Compression != Jpeg2000CompressionType.FixedRatio || Jpeg2000Ratio == other.Jpeg2000Ratio)
                && (FileFormat != FileFormatType.Jpeg2000 || Jpeg2000Compression != Jpeg2000CompressionType.FixedSize || Jpeg2000Size == other.Jpeg2000Size)
                && (FileFormat != FileFormatType.Png || PngCompression == other.PngCompression)
                && (FileFormat.IsPdf() == false || PdfUseLosslessCompression == other.PdfUseLosslessCompression)
                && (FileFormat.IsPdf() == false || PdfUseLosslessCompression || PdfLossyCompression == other.PdfLossyCompression)
                && (FileFormat != FileFormatType.Dwf || DwfCompression == other.DwfCompression)
                && (FileFormat != FileFormatType.Dwf || DwfBwCompression == other.DwfBwCompression)
                && IfFileExists == other.IfFileExists
                && SaveAs16BitEquals(other, has16BitInput, true);
        }
    }
}
