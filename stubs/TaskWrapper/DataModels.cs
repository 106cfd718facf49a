// Stands in for the maker's task engine, which can't be had: the product-improvement (PIP)
// data models that the program fills and posts.
namespace TELSALIA.Logic.OS;

public class APITorriroScanDataModel
{
    public string Source = "", Target = "", GUID = "", NeutralTablePosition = "", ImageType = "", Illumination = "", LampLeverPositions = "",
        SpeedLimit = "", ColorSpace = "", ColorSpaceIntent = "", FileFormat = "", FileCompression = "", Printer = "", PrinterOutput = "", Quality = "";
    public int Width, Length, Dpi, ExposuresPerLine, BlackPoint, WhitePoint, EnhanceBlack, EnhanceWhite, Brightness, Contrast, Despeckle, Holefill,
        PaletteSize, Red, Green, Blue, Saturation, SharpenAmount, SharpenThreshold, SmoothenRadius, SmoothenAmount, ResizeWidth, ResizeLength, Effect3d, Copies;
    public bool ALE, ScanAs16Bit, Invert, EnhanceGray, EnableColorManagement, AutoScannerProfile, Mirror, SaveAs16Bit, CLC;
    public float Oversize, Gamma, SharpenRadius, Alignment;
    public double Rotation;
}

public class APITorriroSystemDataModel
{
    public string GUID = "", OS = "", OSLanguage = "", Product = "", ProgramVersion = "", ProgramLanguage = "", CpuName = "", RamGB = "";
    public int CpuCount;
}
