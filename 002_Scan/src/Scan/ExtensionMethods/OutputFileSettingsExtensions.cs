using TELSALIA.Logic.TaskWrapper.File;
using Scan.DataTypes;
using Scan.DataTypes.Enums;
using FileFormatType = Scan.DataTypes.Enums.FileFormatType;
using Scan.Helpers;
using Scan.Settings;

namespace Scan.ExtensionMethods;

using CtxLog;

/// <summary>
/// Class providing extension methods for <see cref="OutputFileSettings"/>
/// </summary>
public static class OutputFileSettingsExtensions
{
    /// <summary>
    /// Populates the AutoWriterOptions parameter with the given settings, metadata, ICC path, and other information.
    /// </summary>
    /// <param name="settings">The output file settings.</param>
    /// <param name="imageType">The type of the image.</param>
    /// <param name="metaData">The metadata object.</param>
    /// <param name="iccPath">The path to the ICC profile.</param>
    /// <param name="currentFile">The current file information.</param>
    /// <param name="firstSave">True if this is the first save operation; otherwise, false.</param>
    /// <param name="options">The AutoWriterOptions object to be populated.</param>
    /// <param name="output16Bit">True to output in 16-bit color depth; otherwise, false for 8-bit color depth.</param>
    /// <returns>A <see cref="CtxResult"/> indicating the success of the operation.</returns>
    public static CtxResult FillAutoWriterOptions(this OutputFileSettings settings, ImageType imageType, tMetadata metaData, string iccPath, FileInformation currentFile, bool firstSave, ref AutoWriterOptions options, bool output16Bit)
    {
        (string imgPath, CtxResult error) = FileExistsHelper.DetermineName(settings, currentFile.Path, firstSave);
        // Returns before touching currentFile or options, so a failed name lookup leaves both
        // exactly as they were passed in.
        if (!error.IsOK())
            return error;
        
        // currentFile takes the resolved name rather than the requested one, so later steps use
        // the name that is actually written.
        currentFile.Path         = imgPath;
        currentFile.FileFormat = settings.FileFormat;
        currentFile.Is16Bit      = output16Bit;
        
        options.baseOptions.outputPath = imgPath;
        options.baseOptions.iccPath    = iccPath;
        // The format is set before the switch, so it is set even for an unknown format. Only the
        // sub-options of the chosen format are filled, and the others keep whatever options
        // already held.
        options.fileFormat             = settings.FileFormat.TaskValue();
        switch (settings.FileFormat)
        {
            case FileFormatType.Dwf:      settings.FillDwfOptions(ref options.dwfOptions); break;
            case FileFormatType.Jpeg2000: settings.FillJpeg2000Options(ref options.jpg2000Options); break;
            case FileFormatType.Jpeg:     settings.FillJpegOptions(ref options.jpgOptions, metaData); break;
            // Pdf and PdfA share one filler and differ only in the version passed.
            case FileFormatType.Pdf:      settings.FillPdfOptions(ref options.pdfOptions, PdfVersion.PDF); break;
            case FileFormatType.PdfA:     settings.FillPdfOptions(ref options.pdfOptions, PdfVersion.PDF_A2b); break;
            case FileFormatType.Png:      settings.FillPngOptions(ref options.pngOptions, metaData); break;
            // Tiff and BigTiff share one filler and differ only in the bigTiff flag.
            case FileFormatType.Tiff:     settings.FillTiffOptions(ref options.tifOptions, imageType, metaData, false); break;
            case FileFormatType.BigTiff:  settings.FillTiffOptions(ref options.tifOptions, imageType, metaData, true); break;
            case FileFormatType.Bmp:
                // Bmp has no special options.
                break;
            // An unknown format is only logged and still returns OK, with no format-specific
            // options filled.
            default:
                Log.WriteLine(Log.Level.Error, $"Unknown file format: {settings.FileFormat}");
                break;
        }

        return CtxResult.OK;
    }

    /// <summary>
    /// Populates the DWFWriterOptions parameter with the given settings for formatting dwf.
    /// </summary>
    /// <param name="settings">The output file settings.</param>
    /// <param name="options">The DWFWriterOptions object to be populated.</param>
    private static void FillDwfOptions(this OutputFileSettings settings, ref DWFWriterOptions options)
    {
        // Both the lossy quality and the black-and-white compression are set, because the image
        // type is not known here.
        options.jpgOptions.quality = settings.DwfCompression;
        options.tifOptions.compression = settings.DwfBwCompression.TaskValue();
    }

    /// <summary>
    /// Populates the JPGWriterOptions parameter with the given settings for formatting jpeg.
    /// </summary>
    /// <param name="settings">The output file settings.</param>
    /// <param name="options">The JPGWriterOptions object to be populated.</param>
    /// <param name="metaData">The metadata object.</param>
    private static void FillJpegOptions(this OutputFileSettings settings, ref JPGWriterOptions options, tMetadata metaData)
    {
        options.quality = settings.JpegCompression;
        options.metadata = metaData;
    }

    /// <summary>
    /// Populates the JPG2000WriterOptions parameter with the given settings for formatting JPEG2000.
    /// </summary>
    /// <param name="settings">The output file settings.</param>
    /// <param name="options">The JPG2000WriterOptions object to be populated.</param>
    private static void FillJpeg2000Options(this OutputFileSettings settings, ref JPG2000WriterOptions options)
    {
        // Layers and sub-type are fixed. Only the compression mode, ratio and size come from the
        // settings.
        options.layers          = 0;
        options.subType         = Jpeg2000SubType.JP2;
        options.compressionMode = settings.Jpeg2000Compression.TaskValue();
        options.ratio           = settings.Jpeg2000Ratio;
        // The setting is in megabytes and the writer wants kilobytes, e.g. 5 becomes 5120.
        options.sizeKb          = settings.Jpeg2000Size * 1024;
    }

    /// <summary>
    /// Populates the PDFWriterOptions parameter with the given settings for formatting Pdf.
    /// </summary>
    /// <param name="settings">The output file settings.</param>
    /// <param name="options">The PDFWriterOptions object to be populated.</param>
    /// <param name="pdfVersion">The PDF version.</param>
    private static void FillPdfOptions(this OutputFileSettings settings, ref PDFWriterOptions options, PdfVersion pdfVersion)
    {
        options.version          = pdfVersion;
        // The JPEG quality is still set when lossless flate compression is chosen.
        options.flateCompression = settings.PdfUseLosslessCompression;
        options.jpgOptions.quality    = settings.PdfLossyCompression;
    }

    /// <summary>
    /// Populates the PNGWriterOptions parameter with the given settings for formatting Png.
    /// </summary>
    /// <param name="settings">The output file settings.</param>
    /// <param name="options">The PNGWriterOptions object to be populated.</param>
    /// <param name="metaData">The metadata object.</param>
    private static void FillPngOptions(this OutputFileSettings settings, ref PNGWriterOptions options, tMetadata metaData)
    {
        options.compression = settings.PngCompression;
        options.metadata = metaData;
    }

    /// <summary>
    /// Populates the TIFWriterOptions parameter with the given settings for formatting tiff
    /// (or bigtiff if the last parameter is set to true).
    /// </summary>
    /// <param name="settings">The output file settings.</param>
    /// <param name="options">The TIFWriterOptions object to be populated.</param>
    /// <param name="imageType">The type of the image.</param>
    /// <param name="metaData">The metadata object.</param>
    /// <param name="bigTiff">True to use BigTIFF format; otherwise, false.</param>
    private static void FillTiffOptions(this OutputFileSettings settings, ref TIFWriterOptions options, ImageType imageType, tMetadata metaData, bool bigTiff)
    {
        options.bigTiff = bigTiff;
        // Black-and-white image types use their own compression setting, and all other types use
        // the general TIFF one.
        if (imageType.IsBwGroup()) options.compression = settings.TiffBwCompression.TaskValue();
        else                       options.compression = settings.TiffCompression.TaskValue();
        options.metadata = metaData;
    }
}
