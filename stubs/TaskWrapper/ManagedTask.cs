// Stands in for the maker's task engine (TELSALIA.Logic.TaskWrapper.ManagedTask), which can't be had.
// No maker driver is present, so the only scanner is the engine's demo scanner: it lists itself, keeps its
// properties by name, and scans its demo picture (the JPEG demo.jpg, read through WPF's codec; a colour ramp where
// WPF can't load) at the requested size and colour depth. Files: reads and writes uncompressed TIFF, BMP, JPEG and
// PNG; PDF, JPEG 2000, DWF and CLC answer NotSupported. Its one printer, the demo printer, prints by writing a TIFF
// file to the temporary folder.
using System.Drawing;
using System.Globalization;
using System.Text;
using Ctx.Errors;
using GALRETIA_Errors;
using TELSALIA.Logic.TaskWrapper.ErrorTexts;
using TELSALIA.Logic.TaskWrapper.File;
using TELSALIA.Logic.TaskWrapper.Filter;
using TELSALIA.Logic.TaskWrapper.ImageTransfer;
using TELSALIA.Logic.TaskWrapper.Printer;
using TELSALIA.Logic.TaskWrapper.Property;
using TELSALIA.Logic.TaskWrapper.Scanner;
using TELSALIA.Logic.TaskWrapper.TaskEngine;
using TELSALIA.Logic.TaskWrapper.TaskEngine.State;

namespace TELSALIA.Logic.TaskWrapper;

public sealed class ManagedTask : IDisposable
{
    private const string ScannerProp = "ctxScannerProp_", DemoScanner = "Demo Scanner";

    private readonly Dictionary<string, object> values = [];
    private readonly Dictionary<string, (object[] Hardcoded, string[] Localized)> enumerations = [];
    private PixelImage? memory, demo;
    private (int Width, int Height) lastSaved, lastImport;
    private volatile bool stop, cancel, scanning;
    private int sequenceNumber;

    public ManagedTask()
    {
        Add("IMG_IO_P_PrinterName", "Demo Printer", ["Demo Printer"]);
        Add("IMG_IO_P_DriverNames", "Demo Printer Driver", ["Demo Printer Driver"]);
        Add("IMG_IO_P_DriverType", "Windows Printer Driver");
        Add("IMG_IO_P_QUALITY", "Normal", ["Normal"]);
        Add("IMG_IO_P_PAPER_SOURCE", "Roll", ["Roll"]);
        Add("IMG_IO_P_MEDIA_NAME", "Plain Paper", ["Plain Paper"]);
        Add("IMG_IO_P_ColorDevice", true);
        Add("IMG_IO_P_COPIES", 1);
        Add("IMG_IO_P_JobName", "");
        Add("IMG_IO_P_SELECTED_MEDIA_WIDTH", 36.0);
        foreach (var side in new[] { "Left", "Top", "Right", "Bottom" })
            Add("IMG_IO_P_Margin" + side, 0.0);
    }

    public void Dispose()
    {
        memory = demo = null;
    }

    private void Add(string tag, object value, object[]? hardcoded = null, string[]? localized = null)
    {
        values[tag] = value;
        if (hardcoded != null)
            enumerations[tag] = (hardcoded, localized ?? hardcoded.Select(x => x.ToString()!).ToArray());
    }

    public Task<CtxResult> Initialize(string logPath, DriverSetup setup, string demoPath) => Task.Run(() =>
    {
        if (setup.Demo == DriverSetup.Type.DONT_USE_DRIVER)
            return TaskErrors.NoDevice;
        demo = PixelImage.Read(demoPath, out _)?.Convert(ColorDepthType.Rgb, 128) ?? Ramp();
        lock (values)
        {
            Add(ScannerProp + "propScanner", DemoScanner, [DemoScanner]);
            Add(ScannerProp + "propScannerHandle", 0, [0], [DemoScanner]);
            Add(ScannerProp + "naIsRealScanner", 0);
            Add(ScannerProp + "naMaxScanWidth", 14400);
            Add(ScannerProp + "naMaxScanLength", 20400);
            Add(ScannerProp + "naWakeUpSupported", 0);
            Add(ScannerProp + "propPowerDownTimerMinutes", 30);
            Add(ScannerProp + "propMaxMoveSpeedRam", 7200);
            Add(ScannerProp + "propMaxMoveSpeedFlash", 7200);
        }
        return CtxResult.OK;
    });

    private static PixelImage Ramp()
    {
        var image = new PixelImage(256, 256, 3, 8, 300);
        for (int i = 0; i < 256 * 256; i++)
        {
            image.Data[3 * i] = (byte)(i % 256);
            image.Data[3 * i + 1] = (byte)(i / 256);
            image.Data[3 * i + 2] = (byte)(255 - i % 256 / 2 - i / 512);
        }
        return image;
    }

    private static object? ConvertTo(object value, Type type)
    {
        try
        {
            return type.IsInstanceOfType(value) ? value
                : type.IsEnum ? Enum.ToObject(type, value)
                : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
        catch (Exception e) when (e is InvalidCastException or FormatException or OverflowException or ArgumentException)
        {
            return null;
        }
    }

    public Task<bool> IsPropertySupported(string tag)
    {
        lock (values)
            return Task.FromResult(values.ContainsKey(tag));
    }

    public Task<PropertyValueResult<T>> GetPropertyValue<T>(string tag)
    {
        lock (values)
        {
            if (!values.TryGetValue(tag, out var value))
                return Task.FromResult(new PropertyValueResult<T>(TaskErrors.NotSupported, default!));
            return Task.FromResult(ConvertTo(value, typeof(T)) is T result
                ? new PropertyValueResult<T>(CtxResult.OK, result)
                : new PropertyValueResult<T>(TaskErrors.InvalidValue, default!));
        }
    }

    public Task<CtxResult> SetPropertyValue<T>(string tag, T value)
    {
        lock (values)
        {
            if (!values.TryGetValue(tag, out var old) || !IsWritable(tag))
                return Task.FromResult(TaskErrors.NotSupported);
            if (tag == "IMG_IO_P_MEDIA_NAME" && value is "")
                return Task.FromResult(CtxResult.OK); // no media name: the printer keeps its media
            var converted = value == null ? null : ConvertTo(value, old.GetType());
            if (converted == null || (enumerations.TryGetValue(tag, out var list) && !list.Hardcoded.Contains(converted)))
                return Task.FromResult(TaskErrors.InvalidValue);
            values[tag] = converted;
            return Task.FromResult(CtxResult.OK);
        }
    }

    private static bool IsWritable(string tag) => !tag.StartsWith(ScannerProp + "na", StringComparison.Ordinal) && !tag.StartsWith(ScannerProp + "sa", StringComparison.Ordinal);

    public Task<PropertyEnumerationResult<T>> GetPropertyEnumeration<T>(string tag)
    {
        lock (values)
        {
            if (!enumerations.TryGetValue(tag, out var list))
                return Task.FromResult(new PropertyEnumerationResult<T>(TaskErrors.NotSupported, null, null));
            return Task.FromResult(new PropertyEnumerationResult<T>(CtxResult.OK, list.Hardcoded.Select(x => (T)ConvertTo(x, typeof(T))!).ToList(), [.. list.Localized]));
        }
    }

    public Task<PropertyInfoResult> GetPropertyInfo(string tag)
    {
        lock (values)
            return Task.FromResult(new PropertyInfoResult(values.ContainsKey(tag) ? CtxResult.OK : TaskErrors.NotSupported, new PropertyInfo(IsWritable(tag))));
    }

    public async Task<CtxResult> SendScannerCommand(ScannerCommandType command, params int[] parameters)
    {
        if (command == ScannerCommandType.RefreshDevices)
            await Task.Delay(200).ConfigureAwait(false); // a device search takes time
        if (demo == null)
            return TaskErrors.NotInitialized;
        if (command == ScannerCommandType.StopScan)
            stop = true;
        if (command == ScannerCommandType.SaveSequenceNumber)
            sequenceNumber = parameters[0];
        return CtxResult.OK;
    }

    public Task<CtxResult> SendPrinterCommand(PrinterCommandType command) => Task.FromResult(CtxResult.OK);

    public ErrorText GetErrorText(uint code)
    {
        string text = TaskErrors.Text(new CtxResult(code));
        return new ErrorText(text, text);
    }

    public Task<Tuple<CtxResult, bool>> IsCalibrated(LightCycleType mode) =>
        Task.FromResult(Tuple.Create(demo == null ? TaskErrors.NotInitialized : CtxResult.OK, demo != null));

    public Task<LaserMetaData> GetLaserMetaData() => Task.FromResult(new LaserMetaData { scanRunning = scanning, SequenceNumber = sequenceNumber });

    // Reads the description ('desc' tag, ICC v2 text or v4 multi-language) of an ICC profile.
    public Task<Tuple<CtxResult, string>> GetIccDescription(string path, int maxLength) => Task.Run(() =>
    {
        try
        {
            byte[] b = System.IO.File.ReadAllBytes(path);
            int U32(int at) => b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];
            for (int i = 0; i < U32(128); i++)
            {
                int entry = 132 + 12 * i, at = U32(entry + 4);
                if (Encoding.ASCII.GetString(b, entry, 4) != "desc")
                    continue;
                string text = Encoding.ASCII.GetString(b, at, 4) == "mluc"
                    ? Encoding.BigEndianUnicode.GetString(b, at + U32(at + 24), U32(at + 20))
                    : Encoding.ASCII.GetString(b, at + 12, U32(at + 8)).TrimEnd('\0');
                return Tuple.Create(CtxResult.OK, text.Length > maxLength ? text[..maxLength] : text);
            }
            return Tuple.Create(TaskErrors.NotSupported, "");
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or ArgumentException or IndexOutOfRangeException)
        {
            return Tuple.Create(TaskErrors.FileError, "");
        }
    });

    public Task<Tuple<CtxResult, FileDocumentInfo>> GetFileDocumentInfo(string path) => Task.Run(() =>
    {
        var image = PixelImage.Read(path, out var format);
        if (image == null)
            return Tuple.Create(TaskErrors.FileError, new FileDocumentInfo());
        var page = new FileDocumentPage { colorDepth = image.Depth, resolution = image.Dpi };
        return Tuple.Create(CtxResult.OK, new FileDocumentInfo { format = format, pages = [page] });
    });

    public void GetMemoryDataSize(out int width, out int height)
    {
        width = memory?.Width ?? 0;
        height = memory?.Height ?? 0;
    }

    // The image in memory as rows of 8-bit grey or RGB samples, as a viewer shows it; null when the memory is empty.
    public byte[]? GetMemoryImage(out int width, out int height, out int channels)
    {
        var image = memory is { } held ? held.Convert(held.Channels == 1 ? ColorDepthType.Gray8 : ColorDepthType.Rgb, 128) : null;
        (width, height, channels) = image == null ? (0, 0, 0) : (image.Width, image.Height, image.Channels);
        return image?.Data;
    }

    public void GetLastSavedImageSize(out int width, out int height) => (width, height) = lastSaved;

    public void GetLastImportImageSize(out int width, out int height) => (width, height) = lastImport;

    public Task ClearMemory()
    {
        memory = null;
        return Task.CompletedTask;
    }

    public Task StopTransfer()
    {
        stop = true;
        return Task.CompletedTask;
    }

    public Task Cancel()
    {
        cancel = true;
        return Task.CompletedTask;
    }

    // The source (scanner or file) goes into memory as read; the filters apply on the way to the target.
    public Task<CtxResult> Transfer(TransferOptions options) => Task.Run(() =>
    {
        var (result, image) = Read(options);
        if (!result.IsOK())
            return result;
        var target = options.targetOptions;
        switch (target.target)
        {
            case TransferTargetType.Renderer:
                return CtxResult.OK;
            case TransferTargetType.File:
                return Save(image!, target.file1.baseOptions.outputPath, target.file1.fileFormat);
            case TransferTargetType.Printer:
                string folder = Path.GetDirectoryName(options.memoryWriterOptions.cachePath) is { Length: > 0 } temp ? temp : Path.GetTempPath();
                string job;
                lock (values)
                    job = string.Join("_", ((string)values["IMG_IO_P_JobName"]).Split(Path.GetInvalidFileNameChars()));
                return Save(image!, Path.Combine(folder, (job.Length > 0 ? job : "Print") + ".tif"), FileFormatType.tiff);
            default:
                return TaskErrors.NotSupported;
        }
    });

    private CtxResult Save(PixelImage image, string path, FileFormatType format)
    {
        if (format is FileFormatType.CLC or FileFormatType.pdf or FileFormatType.jpx or FileFormatType.dwf)
            return TaskErrors.NotSupported;
        try
        {
            image.Write(path, format);
            lastSaved = (image.Width, image.Height);
            return CtxResult.OK;
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or ArgumentException)
        {
            return TaskErrors.FileError;
        }
    }

    private (CtxResult, PixelImage?) Read(TransferOptions options)
    {
        stop = cancel = false;
        var source = options.sourceOptions;
        PixelImage? image;
        switch (source.source)
        {
            case TransferSourceType.Scanner:
                var (result, scanned) = Scan(source.scannerOptions);
                if (!result.IsOK())
                    return (result, null);
                image = memory = scanned;
                break;
            case TransferSourceType.File:
                image = PixelImage.Read(source.fileOptions.pathOptions.inputPath, out _);
                if (image == null)
                    return (TaskErrors.FileError, null);
                memory = image;
                lastImport = (image.Width, image.Height);
                break;
            case TransferSourceType.Memory:
                if (memory == null)
                    return (CtxLogicErrors.CreateCtxResult(CtxLogicErrors.CtxLogicErrorValue.NoImageData), null);
                image = FromMemory(memory, source.memoryOptions);
                break;
            default:
                return (TaskErrors.NotSupported, null);
        }
        var filters = options.filterOptions;
        if (filters.colorDepthOptions.colorDepth is { } depth)
            image = image.Convert(depth, filters.colorDepthOptions.bwThresholdOptions.threshold);
        if (filters.scaleOptions.Factor > 0 && filters.scaleOptions.Factor != 1)
            image = image.Scale(filters.scaleOptions.Factor);
        return cancel ? (TaskErrors.Cancelled, null) : (CtxResult.OK, image);
    }

    // Turns, then mirrors, then crops: the area is in the coordinates of the turned and mirrored image.
    private static PixelImage FromMemory(PixelImage image, Memory.MemoryReaderOptions options)
    {
        for (int turns = ((int)Math.Round(options.RotateInDegrees / 90) % 4 + 4) % 4; turns > 0; turns--)
            image = image.RotateClockwise();
        if (options.horizontalFlip)
            image = image.FlipHorizontal();
        var area = Rectangle.Intersect(Rectangle.Round(options.Area), new Rectangle(0, 0, image.Width, image.Height));
        if (!area.IsEmpty && area.Size != new Size(image.Width, image.Height))
            image = image.Crop(area);
        return image;
    }

    // The demo picture lies over the whole scan area; the scan takes the requested part of it at the requested resolution.
    private (CtxResult, PixelImage?) Scan(ScannerOptions options)
    {
        if (demo == null)
            return (TaskErrors.NotInitialized, null);
        int maxWidth = (int)values[ScannerProp + "naMaxScanWidth"], maxLength = (int)values[ScannerProp + "naMaxScanLength"], dpi = options.Dpi;
        int x0 = Math.Clamp(options.xOffset, 0, maxWidth - 1), y0 = Math.Clamp(options.yOffset, 0, maxLength - 1);
        int width = options.width > 0 ? Math.Min(options.width, maxWidth - x0) : maxWidth - x0;
        int length = options.length > 0 ? Math.Min(options.length, maxLength - y0) : maxLength - y0;
        if (dpi <= 0)
            return (TaskErrors.InvalidValue, null);
        scanning = true;
        try
        {
            var scanned = demo.Map(
                Math.Max(1, (int)((long)width * dpi / 1200)), Math.Max(1, (int)((long)length * dpi / 1200)),
                (x, y) => ((int)((x0 + (long)x * 1200 / dpi) * demo.Width / maxWidth), (int)((y0 + (long)y * 1200 / dpi) * demo.Height / maxLength)),
                () => stop || cancel);
            if (cancel || scanned.Height == 0)
                return (TaskErrors.Cancelled, null);
            scanned.Dpi = dpi;
            return (CtxResult.OK, scanned.Convert(options.colorDepth, 128));
        }
        finally
        {
            scanning = false;
        }
    }

    public Task<Tuple<CtxResult, FilterSizeDetectResult>> DetectSize() => Task.Run(() =>
    {
        var detected = new FilterSizeDetectResult();
        if (memory is not { } image)
            return Tuple.Create(CtxLogicErrors.CreateCtxResult(CtxLogicErrors.CtxLogicErrorValue.NoImageData), detected);
        int left = image.Width, top = image.Height, right = -1, bottom = -1;
        for (int y = 0; y < image.Height; y++)
            for (int x = 0; x < image.Width; x++)
                if (image.Luma(y * image.Width + x) < 240 * 257)
                {
                    (left, right) = (Math.Min(left, x), Math.Max(right, x));
                    (top, bottom) = (Math.Min(top, y), Math.Max(bottom, y));
                }
        detected.hasResult = right >= 0;
        (detected.left, detected.right, detected.top, detected.bottom) = detected.hasResult ? (left, right, top, bottom) : (0, 0, 0, 0);
        detected.dpiX = detected.dpiY = image.Dpi;
        return Tuple.Create(CtxResult.OK, detected);
    });

    // Black and white are the darkest and the lightest grey (0..255) of the image that the options give.
    public Task<Tuple<CtxResult, int, int>> DetectBWPoint(TransferOptions options) => Task.Run(() =>
    {
        var (result, image) = Read(options);
        if (!result.IsOK())
            return Tuple.Create(result, 0, 255);
        int black = 255, white = 0;
        for (int i = 0; i < image!.Width * image.Height; i++)
            (black, white) = (Math.Min(black, image.Luma(i) >> 8), Math.Max(white, image.Luma(i) >> 8));
        return Tuple.Create(CtxResult.OK, Math.Min(black, white), Math.Max(black, white));
    });

    public Task<Tuple<CtxResult, int, int>> DetectBWLevel(TransferOptions options) => DetectBWPoint(options);

    // The most frequent colours, each channel reduced to 16 levels.
    public Task<Tuple<CtxResult, RGBQUAD[]>> DetectPalette(TransferOptions options, int size) => Task.Run(() =>
    {
        var (result, image) = Read(options);
        if (!result.IsOK())
            return Tuple.Create(result, Array.Empty<RGBQUAD>());
        var counts = new int[4096];
        for (int i = 0; i < image!.Width * image.Height; i++)
            counts[image.Sample(i, 0) >> 12 << 8 | image.Sample(i, 1) >> 12 << 4 | image.Sample(i, 2) >> 12]++;
        var palette = Enumerable.Range(0, 4096).Where(k => counts[k] > 0).OrderByDescending(k => counts[k]).Take(size)
            .Select(k => new RGBQUAD { rgbRed = (byte)((k >> 8) * 17), rgbGreen = (byte)((k >> 4 & 15) * 17), rgbBlue = (byte)((k & 15) * 17) })
            .ToArray();
        return Tuple.Create(CtxResult.OK, palette);
    });

}
