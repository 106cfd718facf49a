/*
 * Runs scanning, file opening, saving, printing and image detection by building TransferOptions
 * from the shared settings and passing them to state.Task.Transfer. Scan either sends a one-step
 * scan straight to a file, or sends a low-resolution scan to the renderer and then runs detection
 * and a second export from memory to a file. Save, Print and every detector build their options in
 * GetTransferOptionsExport, which reads the image back from memory. All methods share one
 * SharedState and one stopFlag: Transfer and the detectors clear the flag, StopTransfer sets it,
 * and the export paths check it before recording exported file info. Scan must fill scanInfo
 * before GetTransferOptionsScan reads it.
 */
using System.IO;
using Color = System.Drawing.Color;
using CtxLog;
using TELSALIA.Logic.IO.FileSystem;
using TELSALIA.Logic.TaskWrapper.Filter;
using TELSALIA.Logic.TaskWrapper.File;
using TELSALIA.Logic.TaskWrapper.ImageTransfer;
using TELSALIA.Logic.TaskWrapper.TaskEngine;
using TELSALIA.Logic.TaskWrapper.TaskEngine.State;
using GS.Static;
using Scan.DataTypes;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.Settings;
using Scan.State;
using TransferOptions = TELSALIA.Logic.TaskWrapper.TaskEngine.TransferOptions;

namespace Scan;

/// <summary>
/// Holds no image data itself; every setting, buffer and task engine call goes through the
/// SharedState passed to the constructor.
/// </summary>
public class TransferHandler
{
    #region Constructor

    public TransferHandler(SharedState state)
    {
        this.state = state;
    }

    #endregion

    #region Private Enums

    private enum OperationType
    {
        OpenFile,
        Export,
    }

    #endregion

    #region Properties

    /// <summary>
    /// Depends only on the scanner family. It decides whether auto-size options are filled, whether
    /// a scan needs two steps, and whether PostScanDetect runs size detection.
    /// </summary>
    private bool AllowAutoSize => state.Scanner.Family.SupportsAutoSize;

    #endregion

    /// <summary>
    /// The flag is set before awaiting the stop. An operation still awaiting its Export then sees
    /// it once the transfer returns and skips UpdateExportedFile. Scanning stops the scanner
    /// transfer, and the other busy states cancel the task. Initializing and unknown states are
    /// logged as errors but are still cancelled.
    /// </summary>
    public async Task StopTransfer()
    {
        Log.WriteLine(Log.Level.Info, $"Enter, ActionState: {state.ActionState}");
        stopFlag = true;
        switch (state.ActionState)
        {
            case ActionState.Scanning:
                await state.Task.StopTransfer().ConfigureAwait(true);
                break;

            case ActionState.Printing:
            case ActionState.Saving:
            case ActionState.Opening:
            case ActionState.Emailing:
            case ActionState.Oscilloscope:
                await state.Task.Cancel().ConfigureAwait(true);
                break;

            case ActionState.Initializing:
            default:
                Log.WriteLine(Log.Level.Error, "Invalid state: " + state.ActionState);
                await state.Task.Cancel().ConfigureAwait(true);
                break;
        }
    }

    /// <summary>
    /// Every transfer passes through here. Clearing stopFlag before starting keeps a stop from an
    /// earlier operation from suppressing the exported-file update of this one.
    /// </summary>
    private async Task<CtxResult> Transfer(TransferOptions options)
    {
        Log.WriteLine(Log.Level.Info, SerializationHelper.Serialize(options));
        stopFlag = false;
        return await state.Task.Transfer(options).ConfigureAwait(true);
    }

    #region Scan

    public async Task<CtxResult> Scan()
    {
        Log.WriteLine(Log.Level.Info, $"Enter, ActionState: {state.ActionState}");

        // If the speed limit is not applied, the scan ends as cancelled before any options are
        // built.
        if (!await SpeedLimitHelper.SetLimit(state.Scanner, state.Settings.Current.Task.Scan).ConfigureAwait(true))
        {
            return CtxLogicErrors.CreateCtxResult(CtxLogicErrors.CtxLogicErrorValue.cancelled);
        }

        var twoSteps = state.Settings.Current.Task.RequiresTwoSteps(AllowAutoSize);
        // GetTransferOptionsScan reads scanInfo.MaxWidth, so these values must be copied from the
        // scanner before it is called.
        scanInfo.MaxWidth = state.Scanner.MaxWidth;
        scanInfo.MaxLength = state.Scanner.MaxLength;
        scanInfo.IsManualLoadSupported = state.Scanner.IsManualLoadSupported;
        var (options, result) = GetTransferOptionsScan(twoSteps);
        if (!result.IsOK())
        {
            return result;
        }

        PipHelper.SendScanData(state.Settings, options.sourceOptions.source, options.targetOptions.target);
        result = await Transfer(options).ConfigureAwait(true);
        // This runs before the result check, so the crop is set even after a failed or stopped
        // scan.
        state.Data.SetCrop();
        if (!result.IsOK())
        {
            return result;
        }

        // Recorded after the first transfer even in two-step mode, so the exported settings
        // reflect the low-resolution pass before detection runs.
        UpdateExportedFile(OperationType.Export);

        if (twoSteps)
        {
            // In two-step mode the low-resolution data went to the renderer. Detection now adjusts
            // crop, levels and palette, and then a separate export writes the file from memory.
            result = await PostScanDetect().ConfigureAwait(true);
            if (!result.IsOK())
            {
                return result;
            }

            var (optionsExport, resultExport) =
                await GetTransferOptionsExport(TransferTargetType.File, false).ConfigureAwait(true);
            result = resultExport;
            if (!result.IsOK())
            {
                return result;
            }

            result = await Export(optionsExport).ConfigureAwait(true);
            if (!result.IsOK())
            {
                return result;
            }

            // A stop during the export leaves the exported-file info as the first step left it.
            if (!stopFlag)
            {
                UpdateExportedFile(OperationType.Export);
            }
        }

        state.Update.Reset();

        return result;
    }

    #endregion

    #region Oscilloscope

    /// <summary>
    /// Unlike Scan, the outcome of SetLimit does not stop this transfer. Only the scanner source
    /// options come from the oscilloscope settings; everything else stays at the defaults.
    /// </summary>
    public async Task<CtxResult> Oscilloscope()
    {
        Log.WriteLine(Log.Level.Info, $"Enter, ActionState: {state.ActionState}");

        await SpeedLimitHelper.SetLimit(state.Scanner, state.Settings.Current.Task.Scan).ConfigureAwait(true);

        var options = GetDefaultTransferOptions();
        options.transferType = TransferType.Digital;
        options.sourceOptions.source = TransferSourceType.Scanner;
        state.Settings.Current.Task.FillOscilloscopeScannerSourceOptions(state.Scanner.MaxWidth,
            ref options.sourceOptions.scannerOptions);

        return await Transfer(options).ConfigureAwait(true);
    }

    #endregion

    #region ScanClc

    /// <summary>
    /// All options come from CLCHelper, based on the printer settings and the scanner's maximum
    /// width and length.
    /// </summary>
    public async Task<CtxResult> ScanClc()
    {
        Log.WriteLine(Log.Level.Info, $"Enter, ActionState: {state.ActionState}");
        var options = CLCHelper.GetScanTransferOptions(state.Settings.Printer, state.Scanner.MaxWidth,
            state.Scanner.MaxLength);
        return await Transfer(options).ConfigureAwait(true);
    }

    #endregion

    #region OpenFile

    /// <summary>
    /// The file is read twice: once for its document info, which seeds the settings, and once as a
    /// one-step transfer into the renderer.
    /// </summary>
    public async Task<CtxResult> OpenFile(string path)
    {
        Log.WriteLine(Log.Level.Info, $"Enter, ActionState: {state.ActionState}");

        // Open file to read info (DPI, resolution, ect...)
        var fileInfoResult = await state.Task.GetFileDocumentInfo(path).ConfigureAwait(true);
        // On failure, the settings are not replaced and no transfer starts.
        if (!fileInfoResult.Item1.IsOK())
        {
            return fileInfoResult.Item1;
        }

        // Settings must be replaced before GetTransferOptionsOpen, which reads the path from
        // Temporary.CurrentFile and the filters from Current.Task.
        SetOpenedFileSettings(path, fileInfoResult.Item2);

        // Open the file through the application
        state.Update.Reset();

        var options = GetTransferOptionsOpen();
        PipHelper.SendScanData(state.Settings, options.sourceOptions.source, options.targetOptions.target);
        var result = await Transfer(options).ConfigureAwait(true);
        if (!result.IsOK())
        {
            return result;
        }

        // The crop is set only after a successful open, unlike Scan.
        state.Data.SetCrop();

        UpdateExportedFile(OperationType.OpenFile);

        state.Update.Reset();

        return result;
    }

    #endregion

    #region Save

    /// <summary>
    /// Overwriting the file that is already current is done by moving it aside first. The file is
    /// then restored on failure or deleted on success.
    /// </summary>
    public async Task<CtxResult> Save()
    {
        Log.WriteLine(Log.Level.Info, $"Enter, ActionState: {state.ActionState}");

        // Cloned before building the options because the comparison below relies on that order. A
        // path that differs afterwards means the save targets a new file.
        var existingFileInfo = state.Settings.Temporary.CurrentFile.Clone();
        var (options, result) = await GetTransferOptionsExport(TransferTargetType.File, false).ConfigureAwait(true);
        if (!result.IsOK())
        {
            return result;
        }

        var overwrite = existingFileInfo.Path == state.Settings.Temporary.CurrentFile.Path;
        // For example, "scan.tif" is hidden as "scan.tif.tmp" while the export writes a new
        // "scan.tif".
        var tempPath = existingFileInfo.Path + ".tmp";
        if (overwrite)
        {
            // Hide existing file
            FileUtility.MoveFile(existingFileInfo.Path, tempPath, true);
        }

        result = await Export(options).ConfigureAwait(true);
        if (!result.IsOK())
        {
            // A failed export restores the earlier CurrentFile info along with the file on disk.
            state.Settings.Temporary.CurrentFile = existingFileInfo;
            if (overwrite)
            {
                // Restore the existing file
                FileUtility.MoveFile(tempPath, existingFileInfo.Path, true);
            }
        }
        else
        {
            // After a stopped export the exported info is not updated, but the temp copy is still
            // deleted below.
            if (!stopFlag)
            {
                UpdateExportedFile(OperationType.Export);
            }

            if (overwrite)
            {
                // Delete temp hidden file
                FileUtility.DeleteFile(tempPath);
            }
        }

        return result;
    }

    #endregion

    #region Print

    /// <summary>
    /// Uses the same memory-source export as Save. The Printer branch of GetTransferOptionsExport
    /// sets the job name, copies and margins.
    /// </summary>
    public async Task<CtxResult> Print()
    {
        Log.WriteLine(Log.Level.Info, $"Enter, ActionState: {state.ActionState}");

        var (options, result) = await GetTransferOptionsExport(TransferTargetType.Printer, false).ConfigureAwait(true);
        if (!result.IsOK())
        {
            return result;
        }

        return await Export(options).ConfigureAwait(true);
    }

    #endregion

    #region PrintClcLayoutFile

    /// <summary>
    /// Fixes the job name to "CLC" and a single copy before the transfer. The options come entirely
    /// from CLCHelper.
    /// </summary>
    public async Task<CtxResult> PrintClcLayoutFile()
    {
        Log.WriteLine(Log.Level.Info, $"Enter, ActionState: {state.ActionState}");

        await state.Printer.SetJobName("CLC").ConfigureAwait(true);
        await state.Printer.SetCopies(1).ConfigureAwait(true);
        var options = CLCHelper.GetPrintClcLayoutFileTransferOptions();
        return await Transfer(options).ConfigureAwait(true);
    }

    #endregion

    #region PrintClcGrayBalanceFile

    /// <summary>
    /// Same sequence as PrintClcLayoutFile, with the gray balance transfer options.
    /// </summary>
    public async Task<CtxResult> PrintClcGrayBalanceFile()
    {
        Log.WriteLine(Log.Level.Info, $"Enter, ActionState: {state.ActionState}");

        await state.Printer.SetJobName("CLC").ConfigureAwait(true);
        await state.Printer.SetCopies(1).ConfigureAwait(true);
        var options = CLCHelper.GetPrintClcGrayBalanceTransferOptions();
        return await Transfer(options).ConfigureAwait(true);
    }

    #endregion

    /// <summary>
    /// Sends the source and target data first, then starts the transfer. Scan, Save and Print use
    /// it; the detectors call the task engine directly.
    /// </summary>
    private async Task<CtxResult> Export(TransferOptions options)
    {
        PipHelper.SendScanData(state.Settings, options.sourceOptions.source, options.targetOptions.target);
        return await Transfer(options).ConfigureAwait(true);
    }

    #region Private Detect Methods

    /// <summary>
    /// Size detection runs first and sets the crop. Detect then runs on the data with that crop
    /// applied. A failed size detection skips the level and palette detection.
    /// </summary>
    private async Task<CtxResult> PostScanDetect()
    {
        if (state.Settings.Current.Task.RequiresAutoSize(AllowAutoSize))
        {
            var result = await DetectSize().ConfigureAwait(true);
            if (!result.IsOK())
            {
                return result;
            }
        }

        return await Detect().ConfigureAwait(true);
    }

    /// <summary>
    /// Each detector runs only when its setting asks for it. The first failure is returned and the
    /// later detectors are skipped. If none apply, the result is OK.
    /// </summary>
    public async Task<CtxResult> Detect()
    {
        Log.WriteLine(Log.Level.Info, $"Enter, ActionState: {state.ActionState}");

        if (state.Settings.Current.Task.Levels.AutoBlackPoint || state.Settings.Current.Task.Levels.AutoWhitePoint)
        {
            var result = await DetectBwPoint().ConfigureAwait(true);
            if (!result.IsOK())
            {
                return result;
            }
        }

        if (state.Settings.Current.Task.Levels.AutoEnhanceBlack ||
            state.Settings.Current.Task.Levels.AutoEnhanceWhite)
        {
            var result = await DetectEnhanceBw().ConfigureAwait(true);
            if (!result.IsOK())
            {
                return result;
            }
        }

        if (state.Settings.Current.Task.ImageType == ImageType.ColorIndexed)
        {
            var result = await DetectPalette().ConfigureAwait(true);
            if (!result.IsOK())
            {
                return result;
            }
        }

        return CtxResult.OK;
    }

    public async Task<CtxResult> DetectSize()
    {
        // Cleared here because this path calls the task engine directly rather than through
        // Transfer.
        stopFlag = false;
        var (result, filterResult) = await state.Task.DetectSize().ConfigureAwait(true);

        Log.WriteLine(Log.Level.Info,
            $"IsOK: {result.IsOK()}, hasResult: {filterResult.hasResult}, left: {filterResult.left}, right: {filterResult.right}, top: {filterResult.top}, bottom: {filterResult.bottom}, dpiX: {filterResult.dpiX}, dpiY: {filterResult.dpiY}");
        if (!result.IsOK())
        {
            return result;
        }

        // A successful run that found no rectangle returns OK and leaves the crop as it was.
        if (!filterResult.hasResult)
        {
            // Detection succeed but could not detect a rectangle
            return result;
        }

        var dataSize = state.Data.GetDataSize();
        // The detected edges are turned into a crop rectangle against the size of the data in
        // memory and the scan settings.
        var crop = FilterSizeDetectResultExtensions.GetDetectedRectangle(filterResult, dataSize,
            state.Settings.Current.Task.Scan);

        state.Data.SetCrop(crop);

        return CtxResult.OK;
    }

    /// <summary>
    /// Renders the image in memory through renderer export options and asks the engine for black
    /// and white points. Only the values whose auto flag is on are written back into
    /// Current.Task.Levels.
    /// </summary>
    public async Task<CtxResult> DetectBwPoint()
    {
        var (options, result) = await GetTransferOptionsExport(TransferTargetType.Renderer, false).ConfigureAwait(true);
        if (!result.IsOK())
        {
            return result;
        }

        stopFlag = false;
        var (detectResult, black, white) = await state.Task.DetectBWPoint(options).ConfigureAwait(true);
        result = detectResult;
        if (result.IsOK())
        {
            Log.WriteLine(Log.Level.Info, $"black: {black}, white: {white}");
            if (state.Settings.Current.Task.Levels.AutoBlackPoint)
            {
                state.Settings.Current.Task.Levels.BlackPoint = black;
            }

            if (state.Settings.Current.Task.Levels.AutoWhitePoint)
            {
                state.Settings.Current.Task.Levels.WhitePoint = white;
            }
        }

        return result;
    }

    /// <summary>
    /// Same flow as DetectBwPoint, but writes the detected levels into EnhanceBlack and
    /// EnhanceWhite, again only where the matching auto flag is set.
    /// </summary>
    public async Task<CtxResult> DetectEnhanceBw()
    {
        var (options, result) = await GetTransferOptionsExport(TransferTargetType.Renderer, false).ConfigureAwait(true);
        if (!result.IsOK())
        {
            return result;
        }

        stopFlag = false;
        var (detectResult, black, white) = await state.Task.DetectBWLevel(options).ConfigureAwait(true);
        result = detectResult;
        if (result.IsOK())
        {
            Log.WriteLine(Log.Level.Info, $"black: {black}, white: {white}");
            if (state.Settings.Current.Task.Levels.AutoEnhanceBlack)
            {
                state.Settings.Current.Task.Levels.EnhanceBlack = black;
            }

            if (state.Settings.Current.Task.Levels.AutoEnhanceWhite)
            {
                state.Settings.Current.Task.Levels.EnhanceWhite = white;
            }
        }

        return result;
    }

    public async Task<CtxResult> DetectPalette()
    {
        var (options, result) = await GetTransferOptionsExport(TransferTargetType.Renderer, false).ConfigureAwait(true);
        if (!result.IsOK())
        {
            return result;
        }

        stopFlag = false;
        // Requests a palette of 256 entries. Each returned entry becomes an opaque Color from its
        // red, green and blue fields, and the list replaces Temporary.Palette.
        var (detectResult, buffer) = await state.Task.DetectPalette(options, 256).ConfigureAwait(true);
        result = detectResult;
        if (result.IsOK())
        {
            Log.WriteLine(Log.Level.Info, buffer.Text());
            state.Settings.Temporary.Palette = buffer
                .Select(x => Color.FromArgb(x.rgbRed, x.rgbGreen, x.rgbBlue))
                .ToList();
        }

        return result;
    }

    #endregion

    #region Private

    /// <summary>
    /// Set by StopTransfer and cleared when each transfer or detection starts. Save and Scan read
    /// it after an export.
    /// </summary>
    private bool stopFlag;

    private readonly SharedState state;
    /// <summary>
    /// Filled only by Scan, just before GetTransferOptionsScan reads MaxWidth from it.
    /// </summary>
    private ScanInfo scanInfo;

    /// <summary>
    /// Resets Temporary and Preset to their defaults and fills them from the file's first page, so
    /// the document info needs at least one page. The output file points back to the opened file's
    /// folder, name and format with Overwrite set, so a save writes over it. Current becomes a
    /// clone, so later edits do not change Preset.
    /// </summary>
    private void SetOpenedFileSettings(string path, FileDocumentInfo info)
    {
        // Set Openedfile
        state.Settings.Temporary = TemporarySettings.Default;
        state.Settings.Temporary.OpenedFile.Path = path;
        state.Settings.Temporary.OpenedFile.FileFormat = info.format.Convert();
        state.Settings.Temporary.OpenedFile.IsFile = true;
        state.Settings.Temporary.OpenedFile.Is16Bit = info.pages[0].colorDepth.Is16Bit();
        state.Settings.Temporary.OpenedFile.Dpi = info.pages[0].resolution;
        state.Settings.Temporary.CurrentFile = state.Settings.Temporary.OpenedFile.Clone();

        // transfer result into current settings
        state.Settings.Preset = HistorySettings.Default;
        state.Settings.Preset.Task.Scan.Resolution = info.pages[0].resolution;
        state.Settings.Preset.Task.ImageType = info.pages[0].colorDepth.Convert();
        state.Settings.Preset.Task.Levels.Gamma = 1.0;
        state.Settings.Preset.Task.Levels.WhitePoint = 255;
        state.Settings.Preset.Task.OutputFile.Folder = Path.GetDirectoryName(path) ?? "";
        state.Settings.Preset.Task.OutputFile.Filename = Path.GetFileNameWithoutExtension(path) ?? "";
        state.Settings.Preset.Task.OutputFile.FileFormat = info.format.Convert();
        state.Settings.Preset.Task.OutputFile.IfFileExists = IfFileExistsType.Overwrite;
        state.Settings.Preset.Task.OutputFile.SaveAs16Bit = state.Settings.Temporary.CurrentFile.Is16Bit;

        state.Settings.Current = state.Settings.Preset.Clone();
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Each transfer gets fresh default options, with both memory caches at fixed file names in the
    /// temp folder. Every call therefore uses the same cache files.
    /// </summary>
    private static TransferOptions GetDefaultTransferOptions()
    {
        var options = TransferOptions.Default;

        options.memoryWriterOptions.cachePath = Path.Combine(PathHelper.TempPath(), "GS.Memory.dat");
        options.scaledMemoryWriterOptions.cachePath = Path.Combine(PathHelper.TempPath(), "GS.ScaledMemory.dat");
        return options;
    }

    /// <summary>
    /// Works on a clone, so the user's Current settings keep their auto flags and indexed image
    /// type while the scanner gets plain values.
    /// </summary>
    private Tuple<TransferOptions, CtxResult> GetTransferOptionsScan(bool twoSteps)
    {
        var task = state.Settings.Current.Task.Clone();

        // If ColorIndexed then task.Color.Convert first then _state.Settings.Temporary.Palette
        if (task.ImageType == ImageType.ColorIndexed)
        {
            // The scan is taken as full color. DetectPalette later builds the indexed palette from
            // the data in memory.
            task.ImageType = ImageType.Color;
        }

        // Each auto level is reset to its default for the scan. The detectors then measure
        // unadjusted data and write the real values into Current.
        if (task.Levels.AutoBlackPoint)
        {
            task.Levels.BlackPoint = SettingsHelper.BlackPointDefault;
        }

        if (task.Levels.AutoWhitePoint)
        {
            task.Levels.WhitePoint = SettingsHelper.WhitePointDefault;
        }

        if (task.Levels.AutoEnhanceBlack)
        {
            task.Levels.EnhanceBlack = SettingsHelper.EnhanceBlackDefault;
        }

        if (task.Levels.AutoEnhanceWhite)
        {
            task.Levels.EnhanceWhite = SettingsHelper.EnhanceWhiteDefault;
        }

        // The metadata is built from Current.Task, not the altered clone, so it keeps the user's
        // image type and levels.
        state.Settings.Temporary.CurrentScanMetaData = ImageMetaDataHelper.Create(state.Settings.Current.Task);
        var options = GetDefaultTransferOptions();
        // Two-step scans go at low resolution to the renderer; one-step scans go straight to a
        // file.
        options.transferType = twoSteps ? TransferType.TwoStepLowres : TransferType.OneStep;
        options.sourceOptions.source = TransferSourceType.Scanner;
        options.targetOptions.target = twoSteps ? TransferTargetType.Renderer : TransferTargetType.File;
        task.FillSuperScannerSourceOptions(ref options.sourceOptions.superScannerOptions);
        task.FillScannerSourceOptions(state.Settings.System, state.Settings.RD, scanInfo.MaxWidth,
            ref options.sourceOptions.scannerOptions);

        if (AllowAutoSize)
        {
            task.FillAutoSizeDetectOptions(ref options.filterOptions.sizeDetectOptions);
        }

        // Always false in two-step mode, because the target is then the renderer.
        var output16Bit = ShouldOutput16Bit(options.targetOptions.target, task.OutputFile);
        task.FillFilterOptions(state.Scanner.Family, options.targetOptions.target, state.Settings.Temporary,
            state.Settings.RD, output16Bit,
            ref options.filterOptions);
        // This result is returned with the options, and Scan stops if it is not OK.
        var result = task.FillTargetOptions(state.Scanner.Family, state.Settings.Temporary,
            state.Settings.Temporary.CurrentScanMetaData, true,
            ref options.targetOptions, output16Bit);
        state.Settings.Temporary.CurrentFile.Dpi = state.Settings.Current.Task.Scan.Resolution;

        // Renderer requires surface from task scan path for correct height/width when rotating or cropping
        if (!twoSteps)
        {
            task.Resize.FillScaleOptions(task.Scan.InputSize, ref options.filterOptions.scaleOptions);
        }

        return Tuple.Create(options, result);
    }

    /// <summary>
    /// Opens CurrentFile.Path into the renderer in one step. Filters come from Current.Task with
    /// 16-bit output off, since the target is not a file.
    /// </summary>
    private TransferOptions GetTransferOptionsOpen()
    {
        var options = GetDefaultTransferOptions();
        options.transferType = TransferType.OneStep;
        options.sourceOptions.source = TransferSourceType.File;
        options.targetOptions.target = TransferTargetType.Renderer;
        options.sourceOptions.fileOptions.pathOptions.inputPath = state.Settings.Temporary.CurrentFile.Path;
        options.sourceOptions.fileOptions.pathOptions.outputIccPath = IcmHelper.UpdateEmbedded();
        state.Settings.Current.Task.FillFilterOptions(state.Scanner.Family, options.targetOptions.target,
            state.Settings.Temporary, state.Settings.RD, false, ref options.filterOptions);
        return options;
    }

    /// <summary>
    /// Exports from memory using a clone of Current, so the changes made here never reach the
    /// user's settings. Only the File and Printer targets add target-specific setup; the renderer
    /// target keeps an OK result.
    /// </summary>
    private async Task<Tuple<TransferOptions, CtxResult>> GetTransferOptionsExport(TransferTargetType target,
        bool firstExport)
    {
        var current = state.Settings.Current.Clone();
        var exported = state.Settings.ExportedCurrent;
        var options = GetDefaultTransferOptions();
        options.transferType = TransferType.OneStep;
        options.sourceOptions.source = TransferSourceType.Memory;
        options.targetOptions.target = target;

        // Disable CLC when printing a file
        if (target == TransferTargetType.Printer &&
            state.Settings.Printer.IsClcEnabled(state.Settings.Temporary.CurrentFile.IsFile))
        {
            current.Task.Color.EnableColorManagement = false;
        }

        current.FillSourceOptions(ref options.sourceOptions.memoryOptions);
        var output16Bit = ShouldOutput16Bit(options.targetOptions.target, current.Task.OutputFile);
        current.Task.FillFilterOptions(state.Scanner.Family, options.targetOptions.target,
            state.Settings.Temporary, state.Settings.RD, output16Bit,
            ref options.filterOptions);
        current.Task.Resize.FillScaleOptions(state.Settings.Current.Viewer,
            state.Settings.Temporary, ref options.filterOptions.scaleOptions);
        // When the output path matches the last export, it is redirected to the current file's
        // folder and name, so the export follows the file on screen.
        if (current.Task.OutputFile.PathEquals(exported.Task.OutputFile))
        {
            current.Task.OutputFile.Folder = Path.GetDirectoryName(state.Settings.Temporary.CurrentFile.Path) ??
                                             "";
            current.Task.OutputFile.Filename =
                Path.GetFileNameWithoutExtension(state.Settings.Temporary.CurrentFile.Path) ?? "";
        }

        var result = CtxResult.OK;
        switch (target)
        {
            case TransferTargetType.File:
                result = current.Task.FillTargetOptions(state.Scanner.Family, state.Settings.Temporary,
                    state.Settings.Temporary.CurrentScanMetaData, firstExport,
                    ref options.targetOptions, output16Bit);
                break;
            case TransferTargetType.Printer:
                // The job name is the current file's name, or "File" when none can be taken.
                // Margins are set up from the resolution of the last exported settings.
                await state.Printer
                    .SetJobName(Path.GetFileName(state.Settings.Temporary.CurrentFile.Path) ?? "File")
                    .ConfigureAwait(true);
                await state.Printer.SetCopies(state.Settings.Printer.Copies).ConfigureAwait(true);
                var printerMargins = await state.Printer
                    .SetupPrinterMargins(state.Settings.Printer,
                        state.Settings.ExportedCurrent.Task.Scan.Resolution)
                    .ConfigureAwait(true);
                state.Settings.Printer.FillFilterOptions(printerMargins, ref options.filterOptions,
                    state.Settings.Temporary.CurrentFile.IsFile);
                break;
        }

        return Tuple.Create(options, result);
    }

    /// <summary>
    /// Refreshes the exported settings, then CurrentFile's info. The flag tells FillInfo whether
    /// the data came from opening a file.
    /// </summary>
    private void UpdateExportedFile(OperationType operation)
    {
        state.Settings.UpdateExported();
        state.Settings.Temporary.CurrentFile.FillInfo(state, operation == OperationType.OpenFile);
    }

    /// <summary>
    /// Returns true only when the data in memory is 16-bit, the target is a file, the format
    /// supports 16-bit and SaveAs16Bit is on. For example, 16-bit data sent to the printer gives
    /// false at the target check.
    /// </summary>
    private bool ShouldOutput16Bit(TransferTargetType target, OutputFileSettings outputFileSettings)
    {
        if (!state.Data.Has16BitInput())
        {
            return false;
        }

        if (target != TransferTargetType.File)
        {
            return false;
        }

        if (!outputFileSettings.FileFormat.Supports16Bit())
        {
            return false;
        }

        return outputFileSettings.SaveAs16Bit;
    }

    #endregion
}
