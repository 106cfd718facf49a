/*
 * Copies the application's settings into an APITorriroScanDataModel, flattening nested settings
 * into string and number fields. The two public Fill overloads differ by target. The
 * TransferTargetType overload adds output file details for File targets and printer details for
 * Printer targets. The string overload records only the target name with the system and current
 * settings. Each private overload handles one settings group, and the HistorySettings one
 * dispatches to the others in turn. "Auto" settings are sent as -1. Fields that do not apply to
 * the image type are left unassigned and keep whatever the model already held.
 */
using TELSALIA.Logic.OS;
using TELSALIA.Logic.TaskWrapper.TaskEngine;
using Scan.DataTypes;
using Scan.DataTypes.Enums;
using Scan.Helpers;
using Scan.Settings;

namespace Scan.ExtensionMethods;

public static class TorriroScanDataModelExtensions
{
    public static void Fill(this APITorriroScanDataModel data,
    AllSettings settings,
    TransferSourceType source,
     TransferTargetType target)
    {
        data.Source = source.ToString();
        data.Target = target.ToString();
        data.Fill(settings.System);
        data.Fill(settings.Current);

        // Targets other than File and Printer get no extra fields.
        switch (target)
        {
            case TransferTargetType.File:
            {
                data.Fill(settings.Current.Task.OutputFile, settings.Current.Task.ImageType);
                break;
            }
            case TransferTargetType.Printer:
            {
                data.Fill(settings.Printer);
                break;
            }
        }
    }


    /// <summary>
    /// The target string is stored verbatim, and no file or printer fields are filled.
    /// </summary>
    public static void Fill(this APITorriroScanDataModel data,
    AllSettings settings,
    TransferSourceType source,
     string target)
    {
        data.Source = source.ToString();
        data.Target = target;
        data.Fill(settings.System);
        data.Fill(settings.Current);
    }

    private static void Fill(this APITorriroScanDataModel data, SystemSettings settings)
    {
        data.GUID = settings.GUID;
        data.NeutralTablePosition = settings.NeutralTablePosition.ToString();
    }

    private static void Fill(this APITorriroScanDataModel data, HistorySettings settings)
    {
        data.ImageType = settings.Task.ImageType.ToString();

        data.Fill(settings.Task.Scan);
        // Levels needs the image type because both the brightness source and the applicable fields
        // depend on it.
        data.Fill(settings.Task.Levels, settings.Task.ImageType);

        // Color fields are filled only for color-group image types.
        if (settings.Task.ImageType.IsColorGroup())
        {
            data.Fill(settings.Task.Color);
        }

        data.Fill(settings.Task.SharpenSmoothen);
        data.Fill(settings.Task.RotateFlip);
        data.Fill(settings.Task.Resize);
        data.Fill(settings.Task.IlluminationEffect);

        data.Fill(settings.Viewer);
    }

    private static void Fill(this APITorriroScanDataModel data, ScanSettings settings)
    {
        data.Illumination = settings.Illumination.Mode.ToString();
        data.LampLeverPositions = settings.Illumination.LampLeverPosition.ToString();

        // An auto dimension is sent as -1. Otherwise the value is truncated to int, so 841.9
        // becomes 841.
        data.Width = settings.InputSize.AutoWidth ? -1 : (int)settings.InputSize.Width;
        data.Length = settings.InputSize.AutoLength ? -1 : (int)settings.InputSize.Length;
        data.ALE = settings.ALE;
        data.Oversize = settings.InputSize.Oversize;

        data.Dpi = settings.Resolution;
        data.SpeedLimit = settings.SpeedLimit.ToString();
        data.ScanAs16Bit = settings.ScanAs16Bit;
        data.ExposuresPerLine = settings.ExposuresPerLine;
    }

    private static void Fill(this APITorriroScanDataModel data, LevelsSettings settings, ImageType imageType)
    {
        data.Invert = settings.Invert;

        // Each auto flag replaces its value with -1, the same convention used for sizes.
        data.BlackPoint = settings.AutoBlackPoint ? -1 : settings.BlackPoint;
        data.WhitePoint = settings.AutoWhitePoint ? -1 : settings.WhitePoint;
        data.EnhanceBlack = settings.AutoEnhanceBlack ? -1 : settings.EnhanceBlack;
        data.EnhanceWhite = settings.AutoEnhanceWhite ? -1 : settings.EnhanceWhite;

        data.Gamma = (float)settings.Gamma;
        // Brightness carries a different setting per image type. Color, grayscale and indexed use
        // Brightness. The two adaptive black-and-white modes use their own level. Threshold and
        // error-diffused modes use BwThreshold. Any other type gets 0.
        data.Brightness = imageType switch
        {
            ImageType.Color => settings.Brightness,
            ImageType.Grayscale => settings.Brightness,
            ImageType.ColorIndexed => settings.Brightness,
            ImageType.BwAdaptive2012 => settings.BwAdaptiveLevel2012,
            ImageType.BwAdaptive2006 => settings.BwAdaptiveLevel2006,
            ImageType.BwThreshold => settings.BwThreshold,
            ImageType.BwErrorDiffused => settings.BwThreshold,
            _ => 0
        };

        data.Contrast = settings.Contrast;

        // Despeckle and hole filling are sent only for black-and-white types, and palette size
        // only for indexed color.
        if (imageType.IsBwGroup())
        {
            data.Despeckle = settings.Despeckle;
            data.Holefill = settings.Holefill;
        }

        if (imageType == ImageType.ColorIndexed)
        {
            data.PaletteSize = settings.PaletteSize;
        }
    }

    private static void Fill(this APITorriroScanDataModel data, ColorSettings settings)
    {
        data.Red = settings.Red;
        data.Green = settings.Green;
        data.Blue = settings.Blue;
        data.Saturation = settings.Saturation;
        data.EnhanceGray = settings.EnhanceGray;
        data.EnableColorManagement = settings.EnableColorManagement;
        data.AutoScannerProfile = settings.AutoScannerProfile;
        data.ColorSpace = settings.ColorSpace.ToString();
        data.ColorSpaceIntent = settings.ColorSpaceIntent.ToString();
    }

    private static void Fill(this APITorriroScanDataModel data, SharpenSmoothenSettings settings)
    {
        data.SharpenRadius = (float)settings.SharpenRadius;
        data.SharpenAmount = settings.SharpenAmount;
        data.SharpenThreshold = settings.SharpenThreshold;

        data.SmoothenRadius = settings.SmoothenRadius;
        data.SmoothenAmount = settings.SmoothenAmount;
    }

    private static void Fill(this APITorriroScanDataModel data, RotateFlipSettings settings)
    {
        // GetRotationInfo collapses rotation and flip settings into a degree value plus a mirror
        // flag.
        RotationInfo info = settings.GetRotationInfo();
        data.Rotation = info.DegreesRotation;
        data.Mirror = info.Mirror;
    }

    private static void Fill(this APITorriroScanDataModel data, ResizeSettings settings)
    {
        // Same -1 convention for an auto resize dimension.
        data.ResizeWidth = settings.AutoWidth ? -1 : (int)settings.Width;
        data.ResizeLength = settings.AutoLength ? -1 : (int)settings.Length;
    }

    private static void Fill(this APITorriroScanDataModel data, IlluminationEffectSettings settings)
    {
        data.Effect3d = settings.Effect3D;
    }

    private static void Fill(this APITorriroScanDataModel data, ViewerSettings settings)
    {
        data.Alignment = settings.Alignment;
    }

    private static void Fill(this APITorriroScanDataModel data, OutputFileSettings settings, ImageType imageType)
    {
        data.FileFormat = settings.FileFormat.ToString();

        // The format of FileCompression depends on the file format.
        switch (settings.FileFormat)
        {
            case FileFormatType.Bmp:
            {
                data.FileCompression = "";

                break;
            }
            case FileFormatType.Dwf:
            {
                // For black-and-white DWF output, the enum name of the BW compression is used.
                // Otherwise the DwfCompression value is formatted as text.
                data.FileCompression = imageType.IsBwGroup()
                    ? settings.DwfBwCompression.ToString()
                    : $"{settings.DwfCompression}";

                break;
            }
            case FileFormatType.Jpeg:
            {
                data.FileCompression = $"{settings.JpegCompression}";

                break;
            }
            case FileFormatType.Jpeg2000:
            {
                // A fixed ratio of 20 gives "1:20", and a fixed size of 5 gives "5MB". Unknown
                // modes give an empty string.
                data.FileCompression = settings.Jpeg2000Compression switch
                {
                    Jpeg2000CompressionType.Lossless => "Lossless",
                    Jpeg2000CompressionType.FixedRatio => $"1:{settings.Jpeg2000Ratio}",
                    Jpeg2000CompressionType.FixedSize => $"{settings.Jpeg2000Size}MB",
                    _ => ""
                };

                break;
            }
            case FileFormatType.Pdf:
            case FileFormatType.PdfA:
            {
                // Black-and-white PDF records no compression. Otherwise it is "Lossless", or the
                // lossy value formatted with the UI culture.
                if (imageType.IsBwGroup())
                {
                    data.FileCompression = "";
                }
                else
                {
                    data.FileCompression = settings.PdfUseLosslessCompression
                        ? "Lossless"
                        : settings.PdfLossyCompression.ToString(Culture.UICulture);
                }

                break;
            }
            case FileFormatType.Png:
            {
                data.FileCompression = $"{settings.PngCompression}";

                break;
            }
            case FileFormatType.Tiff:
            case FileFormatType.BigTiff:
            {
                // As with DWF, TIFF and BigTIFF pick the black-and-white or the color compression
                // setting by image type.
                data.FileCompression = imageType.IsBwGroup()
                    ? settings.TiffBwCompression.ToString()
                    : settings.TiffCompression.ToString();

                break;
            }
            // BMP and unrecognized formats record an empty compression.
            default:
            {
                data.FileCompression = "";

                break;
            }
        }

        // SaveAs16Bit is recorded whatever the file format.
        data.SaveAs16Bit = settings.SaveAs16Bit;
    }

    private static void Fill(this APITorriroScanDataModel data, PrinterSettings settings)
    {
        data.Printer = settings.Name;
        // The output field holds either the paper source or the media type, depending on the
        // selection method. None and unknown methods give an empty string.
        data.PrinterOutput = settings.MediaSelection switch
        {
            MediaSelectionMethod.Source => settings.PaperSource,
            MediaSelectionMethod.Media => settings.MediaType,
            MediaSelectionMethod.None => "",
            _ => ""
        };
        data.Copies = settings.Copies;
        data.Quality = settings.Quality;
        data.CLC = settings.CLC;
    }
}
