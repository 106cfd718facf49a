/*
 * Translates TaskSettings and its companion settings objects into the option structs used by the
 * task engine's scanner, filter chain and file writer. Each Fill method writes into a struct
 * passed by ref and leaves unset fields as the caller provided them. Most of the work is delegated
 * to extension methods on sub-settings such as Scan.InputSize, Levels, Color and OutputFile.
 * FillFilterOptions runs the per-filter helpers one after another. RequiresAutoSize and
 * RequiresTwoSteps derive from the same settings whether a job needs automatic sizing or two
 * processing steps.
 */
using System;
using System.Drawing;
using Ctx.Errors;
using CtxLog;
using TELSALIA.Logic.TaskWrapper.Filter;
using TELSALIA.Logic.TaskWrapper.ImageTransfer;
using TELSALIA.Logic.TaskWrapper.Scanner;
using TELSALIA.Logic.TaskWrapper.TaskEngine;
using Scan.DataTypes.Enums;
using Scan.Helpers;
using Scan.Settings;

namespace Scan.ExtensionMethods;

public static class TaskSettingsExtensions
{
  /// <summary>
  /// Sets only ignoreFitScanLength; every other field keeps what the caller placed in options.
  /// </summary>
  public static void FillSuperScannerSourceOptions(this TaskSettings settings,
    ref SuperScannerOptions options)
  {
    options.ignoreFitScanLength = true;
  }

  public static void FillScannerSourceOptions(this TaskSettings settings, SystemSettings system, RdSettings rd, int maxWidth,
    ref ScannerOptions options)
  {
    options.Dpi = settings.Scan.Resolution;
    options.resolutionMethod = rd.Descreen ? ResolutionMethodType.SelectLower : ResolutionMethodType.Exact;
    options.colorSpace = 0xff;

    options.colorDepth = settings.Scan.ScanAs16Bit ? ColorDepthType.Rgb16 : ColorDepthType.Rgb;
    // Several exposures per line are requested only for 16-bit scans; an 8-bit scan always uses 1.
    options.exposuresPerLine = settings.Scan.ScanAs16Bit ? settings.Scan.ExposuresPerLine : 1;
    options.originalPosition = system.NeutralTablePosition.ToOriginalPositionType();
    options.lightCycleMode = settings.Scan.Illumination.Mode.ToTask();
    options.enhancedHorizontalAccuracy = settings.Scan.ALE;

    // Runs last, so the input-size settings have the final word on the fields they write, with
    // maxWidth passed along.
    settings.Scan.InputSize.FillSourceOptions(maxWidth, ref options);
  }

  /// <summary>
  /// Uses a fixed configuration independent of the settings: a static image at 300 dpi, width equal
  /// to maxWidth, rest-top position, manual load flag and one light cycle.
  /// </summary>
  public static void FillOscilloscopeScannerSourceOptions(this TaskSettings settings, int maxWidth, ref ScannerOptions options)
  {
    options.scanType = ScanType.StaticImage;
    options.speed = 0xff;
    options.manualLoad = ManualLoadFlags.NeutralRestTopEnable;

    options.colorDepth = ColorDepthType.Rgb;

    options.originalPosition = OriginalPositionType.NeutralRestTop;
    options.Dpi = 300;
    options.width = maxWidth;
    options.lightCycleMode = LightCycleType.One;
  }

  public static void FillAutoSizeDetectOptions(this TaskSettings settings, ref FilterAutoSizeDetectOptions options)
  {
    settings.Scan.InputSize.FillAutoSizeDetectOptions(ref options);
  }

  /// <summary>
  /// Fills each filter's options through its own helper. ICC options also depend on the scanner
  /// family, the transfer target and whether the current source is a file.
  /// </summary>
  public static void FillFilterOptions(this TaskSettings settings, ScannerFamilyHelper scannerFamily, TransferTargetType target,
    TemporarySettings tempSettings, RdSettings rd, bool output16Bit, ref FilterCollectionOptions options)
  {
    settings.FillCombineLightCyclesOptions(ref options.combineLightCyclesOptions);
    settings.FillColorDepthOptions(tempSettings, output16Bit, ref options.colorDepthOptions);
    settings.FillClcOptions(ref options.clcOptions);
    settings.FillLutOptions(rd, ref options.lutOptions);
    settings.SharpenSmoothen.FillSharpenSmoothenOptions(ref options.sharpenOptions, ref options.bilateralOptions);
    settings.Levels.FillDespeckleAndHolefillOptions(settings.ImageType, ref options.despeckleOptions, ref options.holefillOptions);
    settings.Color.FillCscOptions(settings.ImageType, ref options.cscOptions);
    // tempSettings.CurrentFile is dereferenced directly here, so it must be set before this call.
    settings.Color.FillIccOptions(scannerFamily, settings.ImageType, tempSettings.CurrentFile.IsFile, target, ref options.iccOptions);
  }

  public static void FillCombineLightCyclesOptions(this TaskSettings settings, ref FilterCombineLightCyclesOptions options)
  {
    settings.IlluminationEffect.FillOptions(ref options);
  }

  public static void FillClcOptions(this TaskSettings settings, ref FilterCLCOptions options)
  {
    settings.Levels.FillClcOptions(ref options);
    settings.Color.FillClcOptions(settings.ImageType, ref options);
  }

  public static void FillLutOptions(this TaskSettings settings, RdSettings rd, ref FilterLutOptions options)
  {
    // Levels writes first and Color second, then modified_gamma is taken from rd. For any field
    // both helpers assign, the Color value remains.
    settings.Levels.FillLutOptions(settings.ImageType, ref options);
    settings.Color.FillLutOptions(settings.ImageType, ref options);
    options.modified_gamma = rd.UseModifiedGamma;
  }

  /// <summary>
  /// Resolves the ICC path from the color settings, image type and source kind, then lets the
  /// output-file settings fill file1. The returned CtxResult is that writer step's result.
  /// </summary>
  public static CtxResult FillTargetOptions(this TaskSettings settings, ScannerFamilyHelper scannerFamily, TemporarySettings tempSettings,
    TELSALIA.Logic.TaskWrapper.File.tMetadata metaData, bool firstSave, ref TargetOptions options, bool output16Bit)
  {
    string iccPath = settings.Color.GetIccPath(scannerFamily, settings.ImageType, tempSettings.CurrentFile.IsFile);
    return settings.OutputFile.FillAutoWriterOptions(settings.ImageType, metaData, iccPath, tempSettings.CurrentFile, firstSave, ref options.file1,
      output16Bit);
  }

  /// <summary>
  /// Chooses the output color depth from the image type. An unknown type or an invalid palette
  /// falls back to the Color branch, which gives RGB or RGB16 depending on output16Bit.
  /// </summary>
  public static void FillColorDepthOptions(this TaskSettings settings, TemporarySettings tempSettings, bool output16Bit,
    ref FilterColorDepthOptions options)
  {
    switch (settings.ImageType)
    {
      case ImageType.Color:
        options.colorDepth = output16Bit ? ColorDepthType.Rgb16 : ColorDepthType.Rgb;
        break;

      case ImageType.ColorIndexed:
        // A palette needs at least two entries. A one-entry palette logs size 1 and a missing one
        // logs -1; both are then treated as Color.
        if (tempSettings.Palette == null || tempSettings.Palette.Count < 2)
        {
          int size = tempSettings.Palette == null ? -1 : tempSettings.Palette.Count;
          Log.WriteLine(Log.Level.Warning, $"Invalid palette, size: {size}");
          goto case ImageType.Color;
        }

        options.colorDepth = ColorDepthType.Palette;

        // Reached only with two or more entries, so FillPalette's own empty-palette check cannot
        // trigger from this path.
        tempSettings.FillPalette(settings.ImageType, ref options);
        break;

      case ImageType.Grayscale:
        options.colorDepth = output16Bit ? ColorDepthType.Gray16 : ColorDepthType.Gray8;
        break;

      // The four black-and-white types all use Bw depth and differ only in bwType (Adaptive or
      // Threshold) and in adaptive version or error diffusion. Each then takes its threshold from
      // Levels.
      case ImageType.BwAdaptive2006:
        options.colorDepth = ColorDepthType.Bw;
        options.bwType = BwType.Adaptive;

        options.bwAdaptiveOptions.version = BwaVersion.Bwa2006;
        settings.Levels.FillBwLevelThreshold(settings.ImageType, ref options);
        break;

      case ImageType.BwAdaptive2012:
        options.colorDepth = ColorDepthType.Bw;
        options.bwType = BwType.Adaptive;

        options.bwAdaptiveOptions.version = BwaVersion.Bwa2012;
        settings.Levels.FillBwLevelThreshold(settings.ImageType, ref options);
        break;

      case ImageType.BwErrorDiffused:
        options.colorDepth = ColorDepthType.Bw;
        options.bwType = BwType.Threshold;

        options.bwThresholdOptions.errorDiffusion = BwErrorDiffusionType.Jarvis;
        settings.Levels.FillBwLevelThreshold(settings.ImageType, ref options);
        break;

      case ImageType.BwThreshold:
        options.colorDepth = ColorDepthType.Bw;
        options.bwType = BwType.Threshold;

        options.bwThresholdOptions.errorDiffusion = BwErrorDiffusionType.NoDiffusion;
        settings.Levels.FillBwLevelThreshold(settings.ImageType, ref options);
        break;

      default:
        Log.WriteLine(Log.Level.Error, $"Unknown color mode: {settings.ImageType}");
        goto case ImageType.Color;
    }
  }

  /// <summary>
  /// True only when the caller allows auto-size and the input size asks for automatic width or
  /// length.
  /// </summary>
  public static bool RequiresAutoSize(this TaskSettings settings, bool allowAutoSize)
  {
    return allowAutoSize && (settings.Scan.InputSize.AutoWidth || settings.Scan.InputSize.AutoLength);
  }

  /// <summary>
  /// True if any one condition holds: auto-size, indexed color, an automatic level point or
  /// enhancement, a rotation, or an automatic input dimension without matching automatic resize.
  /// For example, with allowAutoSize false, InputSize.AutoWidth true and Resize.AutoWidth false,
  /// the result is still true.
  /// </summary>
  public static bool RequiresTwoSteps(this TaskSettings settings, bool allowAutoSize)
  {
    return settings.RequiresAutoSize(allowAutoSize)
           || settings.ImageType == ImageType.ColorIndexed
           || settings.Levels.AutoBlackPoint
           || settings.Levels.AutoWhitePoint
           || settings.Levels.AutoEnhanceBlack
           || settings.Levels.AutoEnhanceWhite
           || (settings.Scan.InputSize.AutoWidth && !settings.Resize.AutoWidth)
           || (settings.Scan.InputSize.AutoLength && !settings.Resize.AutoLength)
           || settings.RotateFlip.GetRotationInfo().HasRotation;
  }
}
