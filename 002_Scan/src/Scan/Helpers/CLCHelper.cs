/*
 * Builds the file paths and transfer options for a calibration workflow driven by a sheet layout
 * file. The layout file is parsed once, on first use, and supplies the sheet size in inches and
 * the scan dpi. The scan options write their result to a per-printer Temp.clc file.
 * SaveCalibration then stores the balance values in the printer settings and moves that temp file
 * to a name built from the media and quality, which is the file HasCalibration looks for. Each
 * path getter also creates the per-printer folder under the user path.
 */
using CtxLog;
using TELSALIA.Logic.IO.FileSystem;
using TELSALIA.Logic.TaskWrapper.File;
using TELSALIA.Logic.TaskWrapper.ImageTransfer;
using TELSALIA.Logic.TaskWrapper.Scanner;
using TELSALIA.Logic.TaskWrapper.TaskEngine;
using Scan.DataTypes;
using Scan.DataTypes.Enums;
using FileFormatType = TELSALIA.Logic.TaskWrapper.File.FileFormatType;
using Scan.ExtensionMethods;
using Scan.Properties;
using Scan.Settings;
using System;
using System.IO;

namespace Scan.Helpers;

public static class CLCHelper
{
    /// <summary>
    /// Parsed lazily and at most once, so every caller sees the same layout; all size and dpi
    /// getters read this value.
    /// </summary>
    private static readonly Lazy<ClcSheetLayoutData?> LayoutData = new(() => ClcSheetLayoutData.Parse(PathHelper.ClcLayoutFile()));

    public static float LayoutSheetWidth(UnitType unit)
    {
        // The layout stores sizes in inches, so inch is always the source unit of the conversion.
        return UnitsHelper.ChangeUnits(LayoutData.Value!.Width, UnitType.inch, unit);
    }

    public static float LayoutSheetHeight(UnitType unit)
    {
        return UnitsHelper.ChangeUnits(LayoutData.Value!.Height, UnitType.inch, unit);
    }

    public static bool HasCalibration(PrinterSettings settings)
    {
        var clcFilePath = GetClcFilePath(settings);

        return File.Exists(clcFilePath);
    }

    private static string GetPrinterDirectory(PrinterSettings settings)
    {
        // One folder per printer, named from the sanitized printer name, so calibrations of
        // different printers never share files.
        var folder = Path.Combine(PathHelper.CLCPath(PathType.User), settings.Name.SanitizePath());

        // Creating the folder here means even a read such as HasCalibration leaves the folder on
        // disk.
        FileUtility.CreateFolder(folder);

        return folder;
    }

    public static string GetClcFilePath(PrinterSettings settings)
    {
        var folder = GetPrinterDirectory(settings);

        var mediaName = GetMediaName(settings);

        // The name depends on media and quality, so each combination keeps its own calibration;
        // with a non-media selection all qualities share the "All" prefix.
        var clcFileName = $"{mediaName}_{settings.Quality}.clc".SanitizeFileName();

        return Path.Combine(folder, clcFileName);
    }

    private static string GetTempClcFilePath(PrinterSettings settings)
    {
        var folder = GetPrinterDirectory(settings);

        // The fixed temp name is the scan output target and the source of the move in
        // SaveCalibration, so the two must agree.
        var tempClcFileName = "Temp.clc";

        return Path.Combine(folder, tempClcFileName);
    }

    public static string GetXmlFilePath(PrinterSettings settings)
    {
        var folder = GetPrinterDirectory(settings);

        var mediaName = GetMediaName(settings);

        var xmlFileName = $"{mediaName}_{settings.Quality}.xml".SanitizeFileName();

        return Path.Combine(folder, xmlFileName);
    }

    private static string GetTempPath()
    {
        return Path.Combine(PathHelper.TempPath(), "CLC");
    }

    public static bool SaveCalibration(PrinterSettings settings, double redBalance, double greenBalance, double blueBalance)
    {
        settings.CLCBalance.Red = redBalance;
        settings.CLCBalance.Green = greenBalance;
        settings.CLCBalance.Blue = blueBalance;

        // The balance values are saved with the settings before the file move, so they persist
        // even if the move fails.
        settings.SerializeCLCSettings();

        var sourceFile = GetTempClcFilePath(settings);
        var destFile = GetClcFilePath(settings);

        Log.WriteLine(Log.Level.Verbose, $"to: {destFile}");

        // Overwrite is passed as true, so an earlier calibration for the same media and quality is
        // replaced.
        return FileUtility.MoveFile(sourceFile, destFile, true);
    }

    private static string GetMediaName(PrinterSettings settings)
    {
        // Any selection other than Media maps to the shared name "All".
        if (settings.MediaSelection != MediaSelectionMethod.Media)
        {
            return "All";
        }

        return settings.MediaType;
    }

    public static TransferOptions GetPrintClcLayoutFileTransferOptions()
    {
        var opt = TransferOptions.Default;
        opt.transferType = TransferType.Load;
        opt.sourceOptions.source = TransferSourceType.File;
        opt.targetOptions.target = TransferTargetType.Printer;
        opt.sourceOptions.fileOptions.pathOptions.inputPath = PathHelper.ClcLayoutFile();
        opt.sourceOptions.fileOptions.format = FileFormatType.CLC;
        opt.sourceOptions.fileOptions.clcOptions.landscape = false;

        return opt;
    }

    public static TransferOptions GetPrintClcGrayBalanceTransferOptions()
    {
        var opt = TransferOptions.Default;
        opt.transferType = TransferType.Load;
        opt.sourceOptions.source = TransferSourceType.File;
        opt.targetOptions.target = TransferTargetType.Printer;
        opt.sourceOptions.fileOptions.pathOptions.inputPath = PathHelper.ClcGrayBalanceFile();
        opt.sourceOptions.fileOptions.format = FileFormatType.tiff;
        opt.sourceOptions.fileOptions.clcOptions.landscape = false;

        return opt;
    }

    public static TransferOptions GetScanTransferOptions(PrinterSettings settings, int maxWidth, int maxLength)
    {
        // Two inches are added to each layout dimension before multiplying by 1200, e.g. a 10 inch
        // wide sheet gives (10 + 2) * 1200 = 14400.
        const int numInchesToAdd = 2;

        //Pad the layout size
        var paddedWidth = Convert.ToInt32(1200 * (LayoutSheetWidth(UnitType.inch) + numInchesToAdd));
        var paddedLength = Convert.ToInt32(1200 * (LayoutSheetHeight(UnitType.inch) + numInchesToAdd));

        var opt = TransferOptions.Default;
        opt.transferType = TransferType.Load;
        opt.sourceOptions.source = TransferSourceType.Scanner;
        opt.sourceOptions.scannerOptions.Dpi = LayoutData.Value!.Dpi;
        // The padded size is capped by the scanner maximum, so a 14400 request with a maxWidth of
        // 12000 scans 12000.
        opt.sourceOptions.scannerOptions.width = Math.Min(maxWidth, paddedWidth);
        // The offset is computed from the capped width and the maximum width with left alignment.
        opt.sourceOptions.scannerOptions.xOffset = HorizontalAlignmentType.Left.CalculateOffsetX(opt.sourceOptions.scannerOptions.width, maxWidth);
        opt.sourceOptions.scannerOptions.length = Math.Min(maxLength, paddedLength);
        opt.sourceOptions.scannerOptions.colorSpace = 255;
        opt.sourceOptions.scannerOptions.colorDepth = ColorDepthType.Rgb16;
        opt.sourceOptions.scannerOptions.originalPosition = OriginalPositionType.NotSpecified;
        opt.targetOptions.target = TransferTargetType.File;
        opt.targetOptions.file1.fileFormat = FileFormatType.CLC;
        opt.targetOptions.file1.baseOptions.outputPath = GetTempClcFilePath(settings);
        opt.targetOptions.file1.clcOptions.layoutFile = PathHelper.ClcLayoutFile();
        opt.targetOptions.file1.clcOptions.tmpFolder = GetTempPath();
        opt.targetOptions.file1.clcOptions.centerLoad = false;
        opt.filterOptions.lutOptions.gamma = 2.2f;
        opt.filterOptions.lutOptions.whitePoint = 232;

        // The temp folder is emptied each time options are built, so leftovers from an earlier
        // scan are cleared before a new one.
        FileUtility.CleanFolder(opt.targetOptions.file1.clcOptions.tmpFolder);

        return opt;
    }
}
