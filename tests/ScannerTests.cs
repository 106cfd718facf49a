using System.Drawing;
using Ctx.Errors;
using GALRETIA_Errors;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.PropertyInterface;
using Scan.PropertyInterface.PropertyTypes;
using Scan.Settings;
using Scan.State;
using TELSALIA.Logic.TaskWrapper;
using TELSALIA.Logic.TaskWrapper.ImageTransfer;
using TELSALIA.Logic.TaskWrapper.TaskEngine;

namespace Scan.Tests;

public class ScannerTests : IClassFixture<UserDataFolder>, IDisposable
{
    private readonly string root = Directory.CreateTempSubdirectory("scanner").FullName;

    public void Dispose() => Directory.Delete(root, true);

    [Fact]
    public async Task DemoScannerIsListedAndSelected()
    {
        using var state = await DemoState.Start(root);
        var scanners = new EnumerationProperty<string>(state.Engine, state.Events, "ctxScannerProp_propScanner");
        var handles = new EnumerationProperty<int>(state.Engine, state.Events, "ctxScannerProp_propScannerHandle");

        Assert.True(await scanners.UpdateEnumeration());
        Assert.True(await handles.UpdateEnumeration());
        var names = await scanners.GetEnumeration();
        var handleList = await handles.GetEnumeration();
        Assert.Single(names.Hardcoded);
        Assert.Equal(names.Localized, handleList.Localized);

        var handle = handleList.Hardcoded[(int)ScannerType.Demo];
        Assert.True((await state.Engine.SetPropertyValue(handles.Tag, handle)).IsOK());
        Assert.Equal(handle, (await handles.Get()).Hardcoded);
    }

    [Fact]
    public async Task SleepTimerAndSpeedLimitAreReadAndSet()
    {
        using var state = await DemoState.Start(root);
        var flash = await state.Scanner.GetMaxMoveSpeed1200Ips(true);

        Assert.True(await state.Scanner.SetPowerDownTimerMinutes(45));
        Assert.Equal(45, await state.Scanner.GetPowerDownTimerMinutes());
        Assert.True(await state.Scanner.SetMaxMoveSpeed1200Ips(1800, false));
        Assert.Equal(1800, await state.Scanner.GetMaxMoveSpeed1200Ips(false));
        Assert.Equal(flash, await state.Scanner.GetMaxMoveSpeed1200Ips(true));
    }

    [Fact]
    public async Task ScanSettingsGiveAScanOfTheRequestedSize()
    {
        using var state = await DemoState.Start(root);
        var task = state.Settings.Current.Task;
        task.ImageType = ImageType.Grayscale;
        Assert.False(task.RequiresTwoSteps(state.Scanner.Family.SupportsAutoSize));

        var (options, result) = state.ScanOptions(false);
        Assert.True(result.IsOK());
        Assert.Equal((100, 4800, 3600), (options.sourceOptions.scannerOptions.Dpi, options.sourceOptions.scannerOptions.width, options.sourceOptions.scannerOptions.length));
        Assert.Equal(ColorDepthType.GrayScale8, options.filterOptions.colorDepthOptions.colorDepth);
        Assert.True((await state.Engine.Transfer(options)).IsOK());

        Assert.Equal(new Size(400, 300), state.Data.GetDataSize());
        var (read, info) = await state.Engine.GetFileDocumentInfo(Path.Combine(root, "Scan 001.tif"));
        Assert.True(read.IsOK());
        Assert.Equal((ColorDepthType.Gray8, 100), (info.pages[0].colorDepth, info.pages[0].resolution));
    }

    [Fact]
    public async Task EngineErrorsReachErrorOccurred()
    {
        using var state = await DemoState.Start(root);
        var errors = new List<CtxResult>();
        state.Events.ErrorOccurred += (_, e) => errors.Add(e.CtxResult);
        var width = new ValueProperty<int>(state.Engine, state.Events, "ctxScannerProp_naMaxScanWidth");
        var before = await width.Get();

        await state.Printer.Printer.SetHardcoded("No such printer");
        await width.Set(1);
        await new ValueProperty<int>(state.Engine, state.Events, "ctxScannerProp_noSuchProperty").Set(1);

        Assert.Equal([TaskErrors.InvalidValue, TaskErrors.NotSupported], errors);
        Assert.Equal(before, await width.Get());
    }
}

// The program's state parts joined as SharedState joins them, and transfers built as TransferHandler builds
// them (neither can be built on Linux: SharedState takes a Dispatcher, TransferHandler a SharedState).
internal sealed class DemoState : IDisposable
{
    public ManagedTask Engine { get; } = new();
    public AllSettings Settings { get; } = AllSettings.Default;
    public Events Events { get; } = new(new SynchronizationContext());
    public DataInfo Data { get; }
    public History History { get; }
    public PrinterInterface Printer { get; }
    public ScannerInterface Scanner { get; }
    private int maxWidth;

    private DemoState()
    {
        Data = new DataInfo(Engine, Settings);
        History = new History(Data, Settings);
        Printer = new PrinterInterface(Engine, Events);
        Scanner = new ScannerInterface(Engine, Events, new SynchronizationContext());
    }

    public void Dispose()
    {
        Scanner.Dispose();
        Engine.Dispose();
    }

    // SharedState.InitializeEngine in demo mode; scans go to folder, 4 x 3 inch at 100 dpi.
    public static async Task<DemoState> Start(string folder)
    {
        var state = new DemoState();
        var setup = new DriverSetup
        {
            Demo = DriverSetup.Type.USE_DRIVER_AS_FALLBACK,
            Contex = DriverSetup.Type.DONT_USE_DRIVER,
            Colortrac = DriverSetup.Type.DONT_USE_DRIVER,
            Program = DriverSetup.ProgramFilter.WorkstationProgram
        };
        Assert.True((await state.Engine.Initialize(PathHelper.LogPath(), setup, Path.Combine(AppContext.BaseDirectory, "demo.jpg"))).IsOK());
        state.maxWidth = (await state.Engine.GetPropertyValue<int>("ctxScannerProp_naMaxScanWidth")).Value;
        var task = state.Settings.Current.Task;
        task.Scan.Resolution = 100;
        task.Scan.InputSize = new InputSizeSettings { Width = 4 * 1200, Length = 3 * 1200 };
        task.OutputFile.Folder = folder;
        return state;
    }

    private static TransferOptions DefaultOptions()
    {
        var options = TransferOptions.Default;
        options.memoryWriterOptions.cachePath = Path.Combine(PathHelper.TempPath(), "GS.Memory.dat");
        options.scaledMemoryWriterOptions.cachePath = Path.Combine(PathHelper.TempPath(), "GS.ScaledMemory.dat");
        return options;
    }

    private bool Output16Bit(TransferTargetType target, OutputFileSettings output) =>
        Data.Has16BitInput() && target == TransferTargetType.File && output.FileFormat.Supports16Bit() && output.SaveAs16Bit;

    // TransferHandler.GetTransferOptionsScan
    public (TransferOptions, CtxResult) ScanOptions(bool twoSteps)
    {
        var task = Settings.Current.Task.Clone();
        if (task.ImageType == ImageType.ColorIndexed) task.ImageType = ImageType.Color;
        if (task.Levels.AutoBlackPoint) task.Levels.BlackPoint = SettingsHelper.BlackPointDefault;
        if (task.Levels.AutoWhitePoint) task.Levels.WhitePoint = SettingsHelper.WhitePointDefault;
        if (task.Levels.AutoEnhanceBlack) task.Levels.EnhanceBlack = SettingsHelper.EnhanceBlackDefault;
        if (task.Levels.AutoEnhanceWhite) task.Levels.EnhanceWhite = SettingsHelper.EnhanceWhiteDefault;

        Settings.Temporary.CurrentScanMetaData = ImageMetaDataHelper.Create(Settings.Current.Task);
        var options = DefaultOptions();
        options.transferType = twoSteps ? TransferType.TwoStepLowres : TransferType.OneStep;
        options.sourceOptions.source = TransferSourceType.Scanner;
        options.targetOptions.target = twoSteps ? TransferTargetType.Renderer : TransferTargetType.File;
        task.FillSuperScannerSourceOptions(ref options.sourceOptions.superScannerOptions);
        task.FillScannerSourceOptions(Settings.System, Settings.RD, maxWidth, ref options.sourceOptions.scannerOptions);
        if (Scanner.Family.SupportsAutoSize) task.FillAutoSizeDetectOptions(ref options.filterOptions.sizeDetectOptions);

        var output16Bit = Output16Bit(options.targetOptions.target, task.OutputFile);
        task.FillFilterOptions(Scanner.Family, options.targetOptions.target, Settings.Temporary, Settings.RD, output16Bit, ref options.filterOptions);
        var result = task.FillTargetOptions(Scanner.Family, Settings.Temporary, Settings.Temporary.CurrentScanMetaData, true, ref options.targetOptions, output16Bit);
        Settings.Temporary.CurrentFile.Dpi = Settings.Current.Task.Scan.Resolution;
        if (!twoSteps) task.Resize.FillScaleOptions(task.Scan.InputSize, ref options.filterOptions.scaleOptions);
        return (options, result);
    }

    // TransferHandler.GetTransferOptionsExport
    public async Task<(TransferOptions, CtxResult)> ExportOptions(TransferTargetType target)
    {
        var current = Settings.Current.Clone();
        var options = DefaultOptions();
        options.transferType = TransferType.OneStep;
        options.sourceOptions.source = TransferSourceType.Memory;
        options.targetOptions.target = target;
        if (target == TransferTargetType.Printer && Settings.Printer.IsClcEnabled(Settings.Temporary.CurrentFile.IsFile))
            current.Task.Color.EnableColorManagement = false;

        current.FillSourceOptions(ref options.sourceOptions.memoryOptions);
        var output16Bit = Output16Bit(target, current.Task.OutputFile);
        current.Task.FillFilterOptions(Scanner.Family, target, Settings.Temporary, Settings.RD, output16Bit, ref options.filterOptions);
        current.Task.Resize.FillScaleOptions(Settings.Current.Viewer, Settings.Temporary, ref options.filterOptions.scaleOptions);
        if (current.Task.OutputFile.PathEquals(Settings.ExportedCurrent.Task.OutputFile))
        {
            current.Task.OutputFile.Folder = Path.GetDirectoryName(Settings.Temporary.CurrentFile.Path) ?? "";
            current.Task.OutputFile.Filename = Path.GetFileNameWithoutExtension(Settings.Temporary.CurrentFile.Path) ?? "";
        }

        var result = CtxResult.OK;
        if (target == TransferTargetType.File)
            result = current.Task.FillTargetOptions(Scanner.Family, Settings.Temporary, Settings.Temporary.CurrentScanMetaData, false, ref options.targetOptions, output16Bit);
        if (target == TransferTargetType.Printer)
        {
            await Printer.SetJobName(Path.GetFileName(Settings.Temporary.CurrentFile.Path) ?? "File");
            await Printer.SetCopies(Settings.Printer.Copies);
            var margins = await Printer.SetupPrinterMargins(Settings.Printer, Settings.ExportedCurrent.Task.Scan.Resolution);
            Settings.Printer.FillFilterOptions(margins, ref options.filterOptions, Settings.Temporary.CurrentFile.IsFile);
        }
        return (options, result);
    }

    // TransferHandler.Scan, without the detection steps (the tests scan fixed sizes with fixed levels).
    public async Task<CtxResult> Scan()
    {
        var twoSteps = Settings.Current.Task.RequiresTwoSteps(Scanner.Family.SupportsAutoSize);
        var (options, result) = ScanOptions(twoSteps);
        if (!result.IsOK()) return result;
        result = await Engine.Transfer(options);
        Data.SetCrop();
        if (!result.IsOK()) return result;
        Settings.UpdateExported();
        if (twoSteps)
        {
            (options, result) = await ExportOptions(TransferTargetType.File);
            if (!result.IsOK()) return result;
            result = await Engine.Transfer(options);
            if (!result.IsOK()) return result;
            Settings.UpdateExported();
        }
        History.Clear();
        return result;
    }

    // TransferHandler.Save
    public async Task<CtxResult> Save()
    {
        var existing = Settings.Temporary.CurrentFile.Clone();
        var (options, result) = await ExportOptions(TransferTargetType.File);
        if (!result.IsOK()) return result;
        var overwrite = existing.Path == Settings.Temporary.CurrentFile.Path;
        var tempPath = existing.Path + ".tmp";
        if (overwrite) TELSALIA.Logic.IO.FileSystem.FileUtility.MoveFile(existing.Path, tempPath, true);
        result = await Engine.Transfer(options);
        if (!result.IsOK())
        {
            Settings.Temporary.CurrentFile = existing;
            if (overwrite) TELSALIA.Logic.IO.FileSystem.FileUtility.MoveFile(tempPath, existing.Path, true);
            return result;
        }
        Settings.UpdateExported();
        if (overwrite) TELSALIA.Logic.IO.FileSystem.FileUtility.DeleteFile(tempPath);
        return result;
    }

    // TransferHandler.OpenFile with SetOpenedFileSettings and GetTransferOptionsOpen
    public async Task<CtxResult> Open(string path)
    {
        var (result, info) = await Engine.GetFileDocumentInfo(path);
        if (!result.IsOK()) return result;
        Settings.Temporary = TemporarySettings.Default;
        var opened = Settings.Temporary.OpenedFile;
        (opened.Path, opened.FileFormat, opened.IsFile) = (path, info.format.Convert(), true);
        (opened.Is16Bit, opened.Dpi) = (info.pages[0].colorDepth.Is16Bit(), info.pages[0].resolution);
        Settings.Temporary.CurrentFile = opened.Clone();
        Settings.Preset = HistorySettings.Default;
        Settings.Preset.Task.Scan.Resolution = info.pages[0].resolution;
        Settings.Preset.Task.ImageType = info.pages[0].colorDepth.Convert();
        Settings.Preset.Task.OutputFile.Folder = Path.GetDirectoryName(path) ?? "";
        Settings.Preset.Task.OutputFile.Filename = Path.GetFileNameWithoutExtension(path);
        Settings.Preset.Task.OutputFile.FileFormat = info.format.Convert();
        Settings.Preset.Task.OutputFile.IfFileExists = IfFileExistsType.Overwrite;
        Settings.Current = Settings.Preset.Clone();
        History.Clear();

        var options = DefaultOptions();
        options.transferType = TransferType.OneStep;
        options.sourceOptions.source = TransferSourceType.File;
        options.targetOptions.target = TransferTargetType.Renderer;
        options.sourceOptions.fileOptions.pathOptions.inputPath = Settings.Temporary.CurrentFile.Path;
        options.sourceOptions.fileOptions.pathOptions.outputIccPath = IcmHelper.UpdateEmbedded();
        Settings.Current.Task.FillFilterOptions(Scanner.Family, options.targetOptions.target, Settings.Temporary, Settings.RD, false, ref options.filterOptions);
        result = await Engine.Transfer(options);
        if (!result.IsOK()) return result;
        Data.SetCrop();
        Settings.UpdateExported();
        History.Clear();
        return result;
    }
}
