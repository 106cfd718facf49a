// Stands in for the maker's task engine (TELSALIA.Logic.TaskWrapper), which can't be had:
// the transfer, scanner, filter, reader and writer options that the program fills, and their kinds.
namespace TELSALIA.Logic.TaskWrapper.TaskEngine
{
    using TELSALIA.Logic.TaskWrapper.File;
    using TELSALIA.Logic.TaskWrapper.Filter;
    using TELSALIA.Logic.TaskWrapper.Memory;
    using TELSALIA.Logic.TaskWrapper.Scanner;

    public enum TransferType { OneStep, TwoStepLowres, Load, Digital }

    public enum TransferSourceType { Scanner, File, Memory, Email }

    public enum TransferTargetType { Renderer, File, Printer, CLIENT }

    public class DriverSetup
    {
        public enum Type { USE_DRIVER, DONT_USE_DRIVER, USE_DRIVER_AS_FALLBACK }

        public enum ProgramFilter { WorkstationProgram }

        public Type Demo { get; set; }
        public Type Contex { get; set; }
        public Type Colortrac { get; set; }
        public ProgramFilter Program { get; set; }
    }

    public class TransferOptions
    {
        public TransferType transferType;
        public SourceOptions sourceOptions = new();
        public TargetOptions targetOptions = new();
        public FilterCollectionOptions filterOptions = new();
        public MemoryWriterOptions memoryWriterOptions = new();
        public MemoryWriterOptions scaledMemoryWriterOptions = new();

        public static TransferOptions Default => new();
    }

    public class SourceOptions
    {
        public TransferSourceType source;
        public ScannerOptions scannerOptions = new();
        public SuperScannerOptions superScannerOptions = new();
        public FileReaderOptions fileOptions = new();
        public MemoryReaderOptions memoryOptions = new();
    }

    public class TargetOptions
    {
        public TransferTargetType target;
        public AutoWriterOptions file1 = new();
    }
}

namespace TELSALIA.Logic.TaskWrapper.TaskEngine.State
{
    using TELSALIA.Logic.TaskWrapper.File;
    using TELSALIA.Logic.TaskWrapper.ImageTransfer;

    public class FileDocumentInfo
    {
        public FileFormatType format;
        public FileDocumentPage[] pages = [];
    }

    public class FileDocumentPage
    {
        public ColorDepthType colorDepth;
        public int resolution;
    }
}

namespace TELSALIA.Logic.TaskWrapper.Scanner
{
    using TELSALIA.Logic.TaskWrapper.ImageTransfer;

    public enum ScannerCommandType
    {
        RefreshDevices, CloseDevice, UnloadDevice, ConditionalSleep, StartSleepMode, StopScan, SaveSequenceNumber,
        BridgeStop, BridgeTowardsTop, BridgeTowardsBottom, BridgeTowardsPosition, BridgeToPosition,
        CassetteStop, CassetteStopCommand, CassetteToLeft, CassetteToPosition, CassetteToRight,
        CassetteToLeftWhileScanning, CassetteToPositionWhileScanning, CassetteToRightWhileScanning,
        CassetteStepLeftWhileScanning, CassetteStepRightWhileScanning,
    }

    public enum LightCycleType { One, AX, ABX, TABX }

    public enum OriginalPositionType { NotSpecified, ToLeft, ToRight, NeutralRestTop }

    public enum ScanType { StaticImage }

    [Flags]
    public enum ManualLoadFlags { NeutralRestTopEnable = 1 }

    public enum ResolutionMethodType { Exact, SelectLower }

    /// <summary>Distances are in 1/1200 inch; a length of 0 scans to the end of the scan area.</summary>
    public class ScannerOptions
    {
        public int Dpi, colorSpace, exposuresPerLine, width, length, xOffset, yOffset, speed;
        public ResolutionMethodType resolutionMethod;
        public ColorDepthType colorDepth;
        public OriginalPositionType originalPosition;
        public LightCycleType lightCycleMode;
        public bool enhancedHorizontalAccuracy;
        public ScanType scanType;
        public ManualLoadFlags manualLoad;
    }

    public class SuperScannerOptions
    {
        public bool ignoreFitScanLength;
    }
}

namespace TELSALIA.Logic.TaskWrapper.ImageTransfer
{
    public enum ColorDepthType
    {
        Rgb, Rgb16, Gray8, Gray16, Bw, Palette,
    }

    public struct RGBQUAD
    {
        public byte rgbBlue, rgbGreen, rgbRed;
    }

    public class LaserMetaData
    {
        public bool scanRunning;
        public int Count, SequenceNumber;
        public float[] MeasuredHeight = new float[8];
        public bool[] MeasuredHeightTrusted = new bool[8];

        public static LaserMetaData Default => new();
    }
}

namespace TELSALIA.Logic.TaskWrapper.Filter
{
    using TELSALIA.Logic.TaskWrapper.ImageTransfer;

    public enum ScaleSamplingType { LANCZOS3 }

    public enum SizeDetectVersion { SizeDetect5 }

    [Flags]
    public enum EdgeFlagsType { None }

    public enum BwType { Threshold, Adaptive }

    public enum BwaVersion { Bwa2006, Bwa2012 }

    public enum BwErrorDiffusionType { NoDiffusion, Jarvis }

    public enum IccRenderingIntentType { Relative, Absolute }

    public class FilterCollectionOptions
    {
        public FilterCombineLightCyclesOptions combineLightCyclesOptions = new();
        public FilterColorDepthOptions colorDepthOptions = new();
        public FilterCLCOptions clcOptions = new();
        public FilterLutOptions lutOptions = new();
        public FilterSharpOptions sharpenOptions = new();
        public FilterBilateralOptions bilateralOptions = new();
        public FilterDespeckleOptions despeckleOptions = new();
        public FilterHolefillOptions holefillOptions = new();
        public FilterCSCOptions cscOptions = new();
        public FilterIccOptions iccOptions = new();
        public FilterAutoSizeDetectOptions sizeDetectOptions = new();
        public FilterScaleOptions scaleOptions = new();
        public FilterCropOptions printerMarginOptions = new();
    }

    public class FilterCombineLightCyclesOptions { public int blend; }

    /// <summary>A colour depth of null keeps the depth of the source.</summary>
    public class FilterColorDepthOptions
    {
        public ColorDepthType? colorDepth;
        public BwType bwType;
        public FilterBwAdaptiveOptions bwAdaptiveOptions = new();
        public FilterBwThresholdOptions bwThresholdOptions = new();
        public FilterIndexedColorOptions indexedColorOptions = new();
    }

    public class FilterBwAdaptiveOptions
    {
        public BwaVersion version;
        public FilterBwaLevelOptions bwa2006Options = new(), bwa2012Options = new();
    }

    public class FilterBwaLevelOptions { public int level; }

    public class FilterBwThresholdOptions
    {
        public BwErrorDiffusionType errorDiffusion;
        public byte threshold = 128;
    }

    public class FilterIndexedColorOptions
    {
        public int size;
        public RGBQUAD[] input = new RGBQUAD[256], output = new RGBQUAD[256];
    }

    public class FilterCLCOptions
    {
        public bool snapToGray;
        public int whiteAdd, blackAdd;
        public string path = "";
    }

    public class FilterLutOptions
    {
        public float red = 1, green = 1, blue = 1, gamma = 1;
        public int brightness, contrast, blackPoint, whitePoint = 255;
        public bool negative, modified_gamma;
    }

    public class FilterSharpOptions
    {
        public double radius;
        public int intensity, threshold;
    }

    public class FilterBilateralOptions { public int Radius, Intensity; }

    public class FilterDespeckleOptions { public int size; }

    public class FilterHolefillOptions { public int size; }

    public class FilterCSCOptions { public int saturation; }

    public class FilterIccOptions
    {
        public string sourcePath = "", targetPath = "";
        public IccRenderingIntentType intent;
    }

    public class FilterAutoSizeDetectOptions
    {
        public SizeDetectVersion version;
        public FilterSizeDetect5Options sizeDetect5Options = new();
    }

    public class FilterSizeDetect5Options
    {
        public FilterCropOptions cropOptions = new();
        public FilterEdgeDetectOptions detectOptions = new();
    }

    public class FilterEdgeDetectOptions { public EdgeFlagsType edgeFlags; }

    /// <summary>A factor of 0 or 1 keeps the size.</summary>
    public class FilterScaleOptions
    {
        public double Factor;
        public ScaleSamplingType Sampling;
    }

    public class FilterCropOptions { public int left, right, top, bottom; }

    public class FilterSizeDetectResult
    {
        public bool hasResult;
        public int left, right, top, bottom, dpiX, dpiY;
    }
}

namespace TELSALIA.Logic.TaskWrapper.File
{
    public enum FileFormatType { bmp, dwf, jpeg, jpx, pdf, png, tiff, CLC }

    public enum TiffCompressionType { None, Lzw, PackedBits, Group3Fax, Group4Fax }

    public enum PdfVersion { PDF, PDF_A2b }

    public enum Jpeg2000SubType { JP2 }

    public enum Jpeg2000CompressionModeType { Lossless, Ratio, Size }

    public class tMetadata
    {
        public bool addToFile;
        public byte LampPos, LightCycleMode;
        public ushort dpi;

        public static tMetadata Default => new();
    }

    public class AutoWriterOptions
    {
        public FileFormatType fileFormat;
        public BaseWriterOptions baseOptions = new();
        public DWFWriterOptions dwfOptions = new();
        public JPGWriterOptions jpgOptions = new();
        public JPG2000WriterOptions jpg2000Options = new();
        public PDFWriterOptions pdfOptions = new();
        public PNGWriterOptions pngOptions = new();
        public TIFWriterOptions tifOptions = new();
        public CLCWriterOptions clcOptions = new();
    }

    public class BaseWriterOptions { public string outputPath = "", iccPath = ""; }

    public class DWFWriterOptions
    {
        public JPGWriterOptions jpgOptions = new();
        public TIFWriterOptions tifOptions = new();
    }

    public class JPGWriterOptions
    {
        public int quality;
        public tMetadata metadata = new();
    }

    public class JPG2000WriterOptions
    {
        public int layers, ratio, sizeKb;
        public Jpeg2000SubType subType;
        public Jpeg2000CompressionModeType compressionMode;
    }

    public class PDFWriterOptions
    {
        public PdfVersion version;
        public bool flateCompression;
        public JPGWriterOptions jpgOptions = new();
    }

    public class PNGWriterOptions
    {
        public int compression;
        public tMetadata metadata = new();
    }

    public class TIFWriterOptions
    {
        public bool bigTiff;
        public TiffCompressionType compression;
        public tMetadata metadata = new();
    }

    public class CLCWriterOptions
    {
        public string layoutFile = "", tmpFolder = "";
        public bool centerLoad;
    }

    public class FileReaderOptions
    {
        public FileFormatType format;
        public PathOptions pathOptions = new();
        public CLCReaderOptions clcOptions = new();
    }

    public class PathOptions { public string inputPath = "", outputIccPath = ""; }

    public class CLCReaderOptions { public bool landscape; }
}

namespace TELSALIA.Logic.TaskWrapper.Memory
{
    using System.Drawing;

    /// <summary>Area is in pixels of the image in memory; rotation is clockwise in steps of 90 degrees.</summary>
    public class MemoryReaderOptions
    {
        public RectangleF Area;
        public bool horizontalFlip;
        public double RotateInDegrees;
    }

    public class MemoryWriterOptions { public string cachePath = ""; }
}

namespace TELSALIA.Logic.TaskWrapper.Printer
{
    public enum PrinterCommandType { RefreshSpooler }
}
