/*
 * Holds the default, minimum and maximum for each scan, image and output setting, plus small
 * helpers that turn text into a typed value or bound a value to its range. Most numeric settings
 * follow one pattern: a Parse method hands the text to an extension parser and then to Default
 * with that setting's default, and a separate Clamp method passes a value to Clamp with the
 * setting's Min and Max. No Parse method calls a Clamp method, so code that reads text must run
 * both, parsing first and clamping second. All values are get-only static properties, set once
 * when the class is first used.
 */
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using System;
using System.Collections.Generic;
using Color = System.Drawing.Color;

#nullable enable
namespace Scan.Helpers
{
    /// <summary>
    /// The initializers run in declaration order the first time the type is touched. That means
    /// WidthDefault, WidthMax and LengthDefault need UnitsHelper to be usable at that moment, and
    /// FolderDefault reads the environment only once for the whole process.
    /// </summary>
    public static class SettingsHelper
    {
        #region Exposures Per Line

        public static bool MultiExposureDefault { get; } = false;
        public static bool AleDefault { get; } = false;

        /// <summary>
        /// The default of 4 lies inside 1..128. There is no ParseExposuresPerLine, so text for this
        /// setting is turned into a number elsewhere before ClampExposuresPerLine sees it.
        /// </summary>
        public static int ExposuresPerLineDefault { get; } = 4;  // DO NOT MAKE CONST !!!
        public static int ExposuresPerLineMin { get; } = 1;
        public static int ExposuresPerLineMax { get; } = 128;

        public static int ClampExposuresPerLine(int val)
            => val
            .Clamp(ExposuresPerLineMin, ExposuresPerLineMax);

        #endregion

        #region Speed Limit

        /// <summary>
        /// SpeedLimitHelper turns Fast, and any value other than Slow or Medium, into the scanner's
        /// full move speed, so this default asks for no slowdown.
        /// </summary>
        public static SpeedLimitType SpeedLimitDefault { get; } = SpeedLimitType.Fast;

        #endregion

        #region Resolution

        public static bool ManualResolutionDefault { get; } = false;

        /// <summary>
        /// The default of 300 sits inside 100..9600. ParseResolution does not apply these bounds,
        /// so whatever ParseInt yields for text such as "20000" is only checked against
        /// ResolutionMax once ClampResolution is called.
        /// </summary>
        public static int ResolutionDefault { get; } = 300;  // DO NOT MAKE CONST !!!
        public static int ResolutionMin { get; } = 100;
        public static int ResolutionMax { get; } = 9600;

        /// <summary>
        /// This runs before ClampResolution. ResolutionDefault is handed to Default as the
        /// fallback, and the result still has to be clamped by the caller.
        /// </summary>
        public static int ParseResolution(string text)
            => text
            .ParseInt()
            .Default(ResolutionDefault);

        public static int ClampResolution(int val)
            => val
            .Clamp(ResolutionMin, ResolutionMax);

        #endregion

        #region Area

        public static bool AutoWidthDefault { get; } = true;
        public static bool AutoLengthDefault { get; } = true;

        /// <summary>
        /// Width values are held in whatever unit UnitsHelper.FromUnits returns. The default is one
        /// inch and the maximum one hundred inches in that unit, while WidthMin is written as a
        /// plain 0.
        /// </summary>
        public static float WidthDefault { get; } = UnitsHelper.FromUnits(1, UnitType.inch);  // DO NOT MAKE CONST !!!
        public static float WidthMin { get; } = 0;
        public static float WidthMax { get; } = UnitsHelper.FromUnits(100, UnitType.inch);

        public static float ParseWidth(string text)
            => text
            .ParseFloat()
            .Default(WidthDefault);

        public static float ClampWidth(float val)
            => val
            .Clamp(WidthMin, WidthMax);

        public static float LengthDefault { get; } = UnitsHelper.FromUnits(1, UnitType.inch);  // DO NOT MAKE CONST !!!
        public static float LengthMin { get; } = 0;
        /// <summary>
        /// This is int.MaxValue written into a float. A float cannot hold 2147483647 exactly, so
        /// the stored bound is 2147483648. Unlike WidthMax it does not go through UnitsHelper, so
        /// it is a raw number in the internal length unit rather than a count of inches.
        /// </summary>
        public static float LengthMax { get; } = 2147483647; // DO NOT MAKE CONST !!!  2147483647

        public static float ParseLength(string text)
            => text
            .ParseFloat()
            .Default(LengthDefault);

        public static float ClampLength(float val)
            => val
            .Clamp(LengthMin, LengthMax);

        /// <summary>
        /// Oversize takes floats in 0..10 with a default of 0. No unit conversion is applied here,
        /// unlike width and length.
        /// </summary>
        public static float OversizeDefault { get; } = 0;
        public static float OversizeMin { get; } = 0;
        public static float OversizeMax { get; } = 10;

        public static float ParseOversize(string text)
            => text
            .ParseFloat()
            .Default(OversizeDefault);

        public static float ClampOversize(float val)
            => val
            .Clamp(OversizeMin, OversizeMax);

        #endregion

        #region JPEG Compression

        /// <summary>
        /// Quality runs from 1 to 100 with a default of 70. The minimum is 1, so 0 lies outside the
        /// range.
        /// </summary>
        public static int JpegCompressionDefault { get; } = 70; // DO NOT MAKE CONST !!!
        public static int JpegCompressionMin { get; } = 1;
        public static int JpegCompressionMax { get; } = 100;

        public static int ParseJpegCompression(string text)
            => text
            .ParseInt()
            .Default(JpegCompressionDefault);

        public static int ClampJpegCompression(int val)
            => val
            .Clamp(JpegCompressionMin, JpegCompressionMax);

        #endregion

        #region JPEG2000 Compression

        /// <summary>
        /// The ratio and the size each have their own parser and clamp. The ratio range starts at
        /// 0, the size range at 1, and both end at 100.
        /// </summary>
        public static Jpeg2000CompressionType Jpeg2000CompressionDefault { get; } = Jpeg2000CompressionType.FixedRatio;
        public static int Jpeg2000RatioDefault { get; } = 10; // DO NOT MAKE CONST !!!
        public static int Jpeg2000RatioMin { get; } = 0;
        public static int Jpeg2000RatioMax { get; } = 100;
        public static int Jpeg2000SizeDefault { get; } = 1; // DO NOT MAKE CONST !!!
        public static int Jpeg2000SizeMin { get; } = 1;
        public static int Jpeg2000SizeMax { get; } = 100;

        /// <summary>
        /// Takes the value of the text box and parses it as an Int
        /// </summary>
        public static int ParseJpeg2000Ratio(string text)
            => text
            .ParseInt()
            .Default(Jpeg2000RatioDefault);

        public static int ClampJpeg2000Ratio(int val)
            => val
            .Clamp(Jpeg2000RatioMin, Jpeg2000RatioMax);

        public static int ParseJpeg2000Size(string text)
            => text
            .ParseInt()
            .Default(Jpeg2000SizeDefault);

        public static int ClampJpeg2000Size(int val)
            => val
            .Clamp(Jpeg2000SizeMin, Jpeg2000SizeMax);

        #endregion

        #region PNG Compression

        /// <summary>
        /// The PNG level runs from 0 to 9, and the default is the lowest level in that range.
        /// </summary>
        public static int PngCompressionDefault { get; } = 0; // DO NOT MAKE CONST !!!
        public static int PngCompressionMin { get; } = 0;
        public static int PngCompressionMax { get; } = 9;

        public static int ParsePngCompression(string text)
            => text
            .ParseInt()
            .Default(PngCompressionDefault);

        public static int ClampPngCompression(int val)
            => val
            .Clamp(PngCompressionMin, PngCompressionMax);

        #endregion

        #region Filetype

        /// <summary>
        /// Each format keeps its own compression default, so changing FileTypeDefault leaves the
        /// TIFF, PDF and DWF defaults as they are.
        /// </summary>
        public static FileFormatType FileTypeDefault { get; } = FileFormatType.Tiff;

        public static TiffBwCompressionType TiffBwCompressionDefault { get; } = TiffBwCompressionType.Uncompressed;
        public static TiffCompressionType TiffCompressionDefault { get; } = TiffCompressionType.Uncompressed;

        public static bool PdfUseLosslessCompressionDefault { get; } = false;

        public static DwfBwCompressionType DwfBwCompressionDefault { get; } = DwfBwCompressionType.Uncompressed;

        #endregion

        #region Save As 16 Bit

        public static bool SaveAs16BitDefault { get; } = false;
        public static bool ScanAs16BitDefault { get; } = false;

        #endregion

        #region Rotation

        public static RotationType RotationDefault { get; } = RotationType.None;

        #endregion

        #region Alignment

        /// <summary>
        /// Alignment has bounds and a clamp but no text parser. Its range of -10..10 is symmetric
        /// around the default of 0.
        /// </summary>
        public static float AlignmentDefault { get; } = 0F;
        public static float AlignmentMin { get; } = -10F;
        public static float AlignmentMax { get; } = 10F;

        public static float ClampAlignment(float val)
            => val
            .Clamp(AlignmentMin, AlignmentMax);

        #endregion

        #region Sharpen

        /// <summary>
        /// The sharpen radius is a double in 0..5 parsed with ParseDouble. Amount and threshold are
        /// ints in 0..50 parsed with ParseInt. At start the radius is 0, the amount 1 and the
        /// threshold 0.
        /// </summary>
        public static double SharpenRadiusDefault { get; } = 0;  // DO NOT MAKE CONST !!!
        public static double SharpenRadiusMin { get; } = 0;
        public static double SharpenRadiusMax { get; } = 5;

        public static double ParseSharpenRadius(string text)
            => text
            .ParseDouble()
            .Default(SharpenRadiusDefault);

        public static double ClampSharpenRadius(double val)
            => val
            .Clamp(SharpenRadiusMin, SharpenRadiusMax);

        public static int SharpenAmountDefault { get; } = 1; // DO NOT MAKE CONST !!!
        public static int SharpenAmountMin { get; } = 0;
        public static int SharpenAmountMax { get; } = 50;

        public static int ParseSharpenAmount(string text)
            => text
            .ParseInt()
            .Default(SharpenAmountDefault);

        public static int ClampSharpenAmount(int val)
            => val
            .Clamp(SharpenAmountMin, SharpenAmountMax);

        public static int SharpenThresholdDefault { get; } = 0;  // DO NOT MAKE CONST !!!
        public static int SharpenThresholdMin { get; } = 0;
        public static int SharpenThresholdMax { get; } = 50;

        public static int ParseSharpenThreshold(string text)
            => text
            .ParseInt()
            .Default(SharpenThresholdDefault);

        public static int ClampSharpenThreshold(int val)
            => val
            .Clamp(SharpenThresholdMin, SharpenThresholdMax);

        #endregion

        #region Smoothen

        /// <summary>
        /// The smoothen radius takes ints in 0..10, while the amount below spans 0..255. Their
        /// defaults are 0 and 1.
        /// </summary>
        public static int SmoothenRadiusDefault { get; } = 0;  // DO NOT MAKE CONST !!!
        public static int SmoothenRadiusMin { get; } = 0;
        public static int SmoothenRadiusMax { get; } = 10;

        public static int ParseSmoothenRadius(string text)
            => text
            .ParseInt()
            .Default(SmoothenRadiusDefault);

        public static int ClampSmoothenRadius(int val)
            => val
            .Clamp(SmoothenRadiusMin, SmoothenRadiusMax);

        public static int SmoothenAmountDefault { get; } = 1; // DO NOT MAKE CONST !!!
        public static int SmoothenAmountMin { get; } = 0;
        public static int SmoothenAmountMax { get; } = 255;

        public static int ParseSmoothenAmount(string text)
            => text
            .ParseInt()
            .Default(SmoothenAmountDefault);

        public static int ClampSmoothenAmount(int val)
            => val
            .Clamp(SmoothenAmountMin, SmoothenAmountMax);

        #endregion

        #region Gamma

        /// <summary>
        /// The default gamma of 2.2 lies inside 0.1..5. The minimum is above zero, so 0 is outside
        /// the range.
        /// </summary>
        public static double GammaDefault { get; } = 2.2d;  // DO NOT MAKE CONST !!!
        public static double GammaMin { get; } = 0.1d;
        public static double GammaMax { get; } = 5d;

        public static double ParseGamma(string text)
            => text
            .ParseDouble()
            .Default(GammaDefault);

        public static double ClampGamma(double val)
            => val
            .Clamp(GammaMin, GammaMax);

        #endregion

        #region Black Point

        public static bool AutoBlackPointDefault { get; } = false;

        public static int BlackPointDefault { get; } = 0; // DO NOT MAKE CONST !!!
        public static int BlackPointMin { get; } = 0;
        /// <summary>
        /// The black range ends at 254 and the white range starts at 1. Nothing in this class
        /// compares the two, so a black point of 200 and a white point of 150 each pass their own
        /// clamp.
        /// </summary>
        public static int BlackPointMax { get; } = 254;

        public static int ParseBlackPoint(string text)
            => text
            .ParseInt()
            .Default(BlackPointDefault);

        public static int ClampBlackPoint(int val)
            => val
            .Clamp(BlackPointMin, BlackPointMax);

        #endregion

        #region White Point

        public static bool AutoWhitePointDefault { get; } = false;

        /// <summary>
        /// The default of 232 lies within 1..255, and AutoWhitePointDefault is off.
        /// </summary>
        public static int WhitePointDefault { get; } = 232; // DO NOT MAKE CONST !!!
        public static int WhitePointMin { get; } = 1;
        public static int WhitePointMax { get; } = 255;

        public static int ParseWhitePoint(string text)
            => text
            .ParseInt()
            .Default(WhitePointDefault);

        public static int ClampWhitePoint(int val)
            => val
            .Clamp(WhitePointMin, WhitePointMax);

        #endregion

        #region White Enhancement

        public static bool AutoEnhanceWhiteDefault { get; } = false;

        /// <summary>
        /// White and black enhancement share the range 0..255 with a default of 0, and each has its
        /// own Auto flag above its value.
        /// </summary>
        public static int EnhanceWhiteDefault { get; } = 0; // DO NOT MAKE CONST !!!
        public static int EnhanceWhiteMin { get; } = 0;
        public static int EnhanceWhiteMax { get; } = 255;

        public static int ParseEnhanceWhite(string text)
            => text
            .ParseInt()
            .Default(EnhanceWhiteDefault);

        public static int ClampEnhanceWhite(int val)
            => val
            .Clamp(EnhanceWhiteMin, EnhanceWhiteMax);

        #endregion

        #region Black Enhancement

        public static bool AutoEnhanceBlackDefault { get; } = false;

        public static int EnhanceBlackDefault { get; } = 0; // DO NOT MAKE CONST !!!
        public static int EnhanceBlackMin { get; } = 0;
        public static int EnhanceBlackMax { get; } = 255;

        public static int ParseEnhanceBlack(string text)
            => text
            .ParseInt()
            .Default(EnhanceBlackDefault);

        public static int ClampEnhanceBlack(int val)
            => val
            .Clamp(EnhanceBlackMin, EnhanceBlackMax);

        #endregion

        #region Brightness

        /// <summary>
        /// Brightness, contrast, saturation and colour balance all use -100..100, centred on a
        /// default of 0.
        /// </summary>
        public static int BrightnessDefault { get; } = 0;  // DO NOT MAKE CONST !!!
        public static int BrightnessMin { get; } = -100;
        public static int BrightnessMax { get; } = 100;

        public static int ParseBrightness(string text)
            => text
            .ParseInt()
            .Default(BrightnessDefault);

        public static int ClampBrightness(int val)
            => val
            .Clamp(BrightnessMin, BrightnessMax);

        #endregion

        #region Contrast

        public static int ContrastDefault { get; } = 0;  // DO NOT MAKE CONST !!!
        public static int ContrastMin { get; } = -100;
        public static int ContrastMax { get; } = 100;

        public static int ParseContrast(string text)
            => text
            .ParseInt()
            .Default(ContrastDefault);

        public static int ClampContrast(int val)
            => val
            .Clamp(ContrastMin, ContrastMax);

        #endregion

        #region Saturation

        public static int SaturationDefault { get; } = 0;  // DO NOT MAKE CONST !!!
        public static int SaturationMin { get; } = -100;
        public static int SaturationMax { get; } = 100;

        public static int ParseSaturation(string text)
            => text
            .ParseInt()
            .Default(SaturationDefault);

        public static int ClampSaturation(int val)
            => val
            .Clamp(SaturationMin, SaturationMax);

        #endregion

        #region Color Balance

        public static int BalanceDefault { get; } = 0;  // DO NOT MAKE CONST !!!
        public static int BalanceMin { get; } = -100;
        public static int BalanceMax { get; } = 100;

        public static int ParseBalance(string text)
            => text
            .ParseInt()
            .Default(BalanceDefault);

        public static int ClampBalance(int val)
            => val
            .Clamp(BalanceMin, BalanceMax);

        #endregion  

        #region Option Enhance Gray

        public static bool EnhanceGrayDefault { get; } = false;  // DO NOT MAKE CONST !!!

        #endregion

        #region BwThreshold

        /// <summary>
        /// The threshold defaults to 127, close to the middle of 0..255.
        /// </summary>
        public static int BwThresholdDefault { get; } = 127;  // DO NOT MAKE CONST !!!
        public static int BwThresholdMin { get; } = 0;
        public static int BwThresholdMax { get; } = 255;

        public static int ParseBwThreshold(string text)
            => text
            .ParseInt()
            .Default(BwThresholdDefault);

        public static int ClampBwThreshold(int val)
            => val
            .Clamp(BwThresholdMin, BwThresholdMax);

        #endregion

        #region BwAdaptiveLevel
        /// <summary>
        /// The two adaptive-level settings have separate ranges: -100..200 for the 2006 variant and
        /// -10..20 for the 2012 variant, one tenth of the first. Each has its own parser and clamp,
        /// and nothing here converts one into the other.
        /// </summary>
        public static int BwAdaptiveLevel2006Default { get; } = 0;  // DO NOT MAKE CONST !!!
        public static int BwAdaptiveLevel2006Min { get; } = -100;
        public static int BwAdaptiveLevel2006Max { get; } = 200;

        public static int ParseBwAdaptiveLevel2006(string text)
            => text
            .ParseInt()
            .Default(BwAdaptiveLevel2006Default);

        public static int ClampBwAdaptiveLevel2006(int val)
            => val
            .Clamp(BwAdaptiveLevel2006Min, BwAdaptiveLevel2006Max);

        public static int BwAdaptiveLevel2012Default { get; } = 0;  // DO NOT MAKE CONST !!!
        public static int BwAdaptiveLevel2012Min { get; } = -10;
        public static int BwAdaptiveLevel2012Max { get; } = 20;

        public static int ParseBwAdaptiveLevel2012(string text)
            => text
            .ParseInt()
            .Default(BwAdaptiveLevel2012Default);

        public static int ClampBwAdaptiveLevel2012(int val)
            => val
            .Clamp(BwAdaptiveLevel2012Min, BwAdaptiveLevel2012Max);

        #endregion

        #region Despeckle and Holefill

        /// <summary>
        /// Despeckle and hole-fill both take 0..10 with a default of 0.
        /// </summary>
        public static int DespeckleDefault { get; } = 0;  // DO NOT MAKE CONST !!!
        public static int DespeckleMin { get; } = 0;
        public static int DespeckleMax { get; } = 10;

        public static int ParseDespeckle(string text)
            => text
            .ParseInt()
            .Default(DespeckleDefault);

        public static int ClampDespeckle(int val)
            => val
            .Clamp(DespeckleMin, DespeckleMax);

        public static int HolefillDefault { get; } = 0;  // DO NOT MAKE CONST !!!
        public static int HolefillMin { get; } = 0;
        public static int HolefillMax { get; } = 10;

        public static int ParseHolefill(string text)
            => text
            .ParseInt()
            .Default(HolefillDefault);

        public static int ClampHolefill(int val)
            => val
            .Clamp(HolefillMin, HolefillMax);

        #endregion

        #region Palette

        /// <summary>
        /// The getter returns the same List instance every time. It starts empty, and anything
        /// added or removed through it is seen by every later reader of PaletteDefault.
        /// </summary>
        public static List<Color> PaletteDefault { get; } = new List<Color>();
        /// <summary>
        /// The default size of 256 equals PaletteSizeMax, and the smallest size allowed is 2.
        /// </summary>
        public static int PaletteSizeDefault { get; } = 256; // DO NOT MAKE CONST !!!
        public static int PaletteSizeMin { get; } = 2;
        public static int PaletteSizeMax { get; } = 256;

        public static int ParsePaletteSize(string text)
            => text
            .ParseInt()
            .Default(PaletteSizeDefault);

        public static int ClampPaletteSize(int val)
            => val
            .Clamp(PaletteSizeMin, PaletteSizeMax);

        #endregion

        #region 3D Effect

        /// <summary>
        /// The 3D effect uses -100..100 with a default of 0, like brightness and contrast.
        /// </summary>
        public static int Effect3dDefault { get; } = 0;  // DO NOT MAKE CONST !!!
        public static int Effect3dMin { get; } = -100;
        public static int Effect3dMax { get; } = 100;

        public static int ParseEffect3d(string text)
            => text
            .ParseInt()
            .Default(Effect3dDefault);

        public static int ClampEffect3d(int val)
            => val
            .Clamp(Effect3dMin, Effect3dMax);
        #endregion

        #region True Colors

        /// <summary>
        /// Colour management, automatic scanner profile selection and sRGB are on by default, with
        /// the AdjustedWhitePoint intent.
        /// </summary>
        public static bool AutoScannerProfileDefault { get; } = true;  // DO NOT MAKE CONST !!!
        public static bool EnableColorManagementDefault { get; } = true;
        public static ColorSpace ColorSpaceDefault { get; } = ColorSpace.sRGB;
        public static ColorSpaceIntent ColorSpaceIntentDefault { get; } = ColorSpaceIntent.AdjustedWhitePoint;

        #endregion

        #region Image and Page

        public static ImageType ImageTypeDefault { get; } = ImageType.Color;

        public static bool AutoScaleWidthDefault { get; } = true;  // DO NOT MAKE CONST !!!
        public static bool AutoScaleLengthDefault { get; } = true;  // DO NOT MAKE CONST !!!

        #endregion

        #region Flip Image

        public static bool InvertDefault { get; } = false;
        public static bool FlipDefault { get; } = false;

        #endregion

        #region Copies

        /// <summary>
        /// Copies run from 1 to 100, so zero copies is outside the range.
        /// </summary>
        public static int CopiesDefault { get; } = 1;  // DO NOT MAKE CONST !!!
        public static int CopiesMin { get; } = 1;
        public static int CopiesMax { get; } = 100;

        public static int ParseCopies(string text)
            => text
            .ParseInt()
            .Default(CopiesDefault);

        public static int ClampCopies(int val)
            => val
            .Clamp(CopiesMin, CopiesMax);

        #endregion

        #region Folder and Filename

        /// <summary>
        /// The path is read once, when the class initializes, from the current user's MyPictures
        /// folder.
        /// </summary>
        public static string FolderDefault { get; } = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);  // DO NOT MAKE CONST !!!
        public static string FilenameDefault { get; } = "Scan <001>";  // DO NOT MAKE CONST !!!

        /// <summary>
        /// Null text skips ParsePathOrTag and yields String.Empty, and a null result from it also
        /// becomes String.Empty. Unlike the numeric parsers, this one does not fall back to
        /// FolderDefault. ParseFilename handles null the same way and does not fall back to
        /// FilenameDefault.
        /// </summary>
        public static string ParseFolder(string text)
            => text?.ParsePathOrTag() ?? String.Empty;
        public static string ParseFilename(string text)
            => text?.ParseFilenameOrTag() ?? String.Empty;
        public static IfFileExistsType IfFileExistsDefault { get; } = IfFileExistsType.Ask;

        #endregion
        
        #region SMTP

        /// <summary>
        /// SMTP defaults to port 587 with SSL on. There is no parser or range check for these here.
        /// </summary>
        public static int SmtpPortDefault { get; } = 587; // DO NOT MAKE CONST !!!
        public static bool SmtpUseSslDefault { get; } = true; // DO NOT MAKE CONST !!!

        #endregion
    }
}
