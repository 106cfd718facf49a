/*
 * Complete settings for one scan task, bundling the scan settings with all later processing and
 * output options under a preset name. Clone deep-copies every nested settings object through its
 * own Clone. PresetEquals checks the scan settings first and then PostScanPresetSettingsEquals,
 * which can skip the output file and skips the illumination effect unless the illumination mode is
 * TABX. Presets are saved as XML files named after the preset in the user presets folder, and
 * ReplaceTags expands placeholders in the folder and profile strings.
 */
using Scan.DataTypes.Enums;
using Scan.Helpers;
using System;
using System.IO;

namespace Scan.Settings
{
    public class TaskSettings
    {
        public string Preset { get; set; } = "";
        public ScanSettings Scan { get; set; } = ScanSettings.Default;
        public ImageType ImageType { get; set; } = SettingsHelper.ImageTypeDefault;
        public LevelsSettings Levels { get; set; } = LevelsSettings.Default;
        public ColorSettings Color { get; set; } = ColorSettings.Default;
        public SharpenSmoothenSettings SharpenSmoothen { get; set; } = SharpenSmoothenSettings.Default;
        public RotateFlipSettings RotateFlip { get; set; } = RotateFlipSettings.Default;
        public ResizeSettings Resize { get; set; } = ResizeSettings.Default;
        public OutputFileSettings OutputFile { get; set; } = OutputFileSettings.Default;
        public IlluminationEffectSettings IlluminationEffect { get; set; } = IlluminationEffectSettings.Default;

        public static TaskSettings Default => new()
        {
            Preset = "",
            Scan = ScanSettings.Default,
            ImageType = SettingsHelper.ImageTypeDefault,
            Levels = LevelsSettings.Default,
            Color = ColorSettings.Default,
            SharpenSmoothen = SharpenSmoothenSettings.Default,
            RotateFlip = RotateFlipSettings.Default,
            Resize = ResizeSettings.Default,
            OutputFile = OutputFileSettings.Default,
            IlluminationEffect = IlluminationEffectSettings.Default
        };

        public TaskSettings Clone() => new()
        {
            Preset = Preset,
            Scan = Scan.Clone(),
            ImageType = ImageType,
            Levels = Levels.Clone(),
            Color = Color.Clone(),
            SharpenSmoothen = SharpenSmoothen.Clone(),
            RotateFlip = RotateFlip.Clone(),
            Resize = Resize.Clone(),
            OutputFile = OutputFile.Clone(),
            IlluminationEffect = IlluminationEffect.Clone()
        };

        /// <summary>
        /// has16BitInput is passed to the OutputFile comparison, and ImageType to the Levels and
        /// Color comparisons, so those comparisons depend on the image type and input depth.
        /// </summary>
        public bool PostScanPresetSettingsEquals(TaskSettings other, bool has16BitInput, bool ignoreOutputFile)
        {
            return ImageType == other.ImageType &&
                    Levels.PresetEquals(other.Levels, ImageType) &&
                    Color.PresetEquals(other.Color, ImageType) &&
                    SharpenSmoothen.PresetEquals(other.SharpenSmoothen) &&
                    RotateFlip.PresetEquals(other.RotateFlip) &&
                    Resize.PresetEquals(other.Resize) &&
                    (ignoreOutputFile || OutputFile.PresetEquals(other.OutputFile, has16BitInput)) &&
                    (Scan.Illumination.Mode != IlluminationMode.TABX || IlluminationEffect.PresetEquals(other.IlluminationEffect));
        }

        /// <summary>
        /// Scan settings are compared first, and the output file is always included here.
        /// </summary>
        public bool PresetEquals(TaskSettings other, bool has16BitInput) => Scan.PresetEquals(other.Scan) && PostScanPresetSettingsEquals(other, has16BitInput, false);

        /// <summary>
        /// The name becomes the file name with .xml appended, inside the user presets folder.
        /// </summary>
        public void Serialize(string name) => SerializationHelper.Serialize(this, Path.Combine(PathHelper.PresetsPath(PathType.User), name + ".xml"));

        /// <summary>
        /// Returns Default when the helper yields null; unlike the other settings classes here,
        /// there is no file-existence check first.
        /// </summary>
        public static TaskSettings Deserialize(string path) => SerializationHelper.Deserialize<TaskSettings>(path) ?? TaskSettings.Default;

        public void ReplaceTags(ScannerFamilyHelper scannerFamily)
        {
            // Ordinal comparison matches each tag exactly and case-sensitively.
            var comparison = StringComparison.Ordinal;
            // <MYPICTURES> becomes the user's My Pictures folder path followed by a backslash.
            OutputFile.Folder = OutputFile.Folder.Replace("<MYPICTURES>", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) + "\\", comparison);
            // <AUTO> and <FADGI> in the scanner profile are replaced with profiles chosen by
            // IcmHelper for the given scanner family.
            Color.ScannerProfile = Color.ScannerProfile.Replace("<AUTO>", IcmHelper.AutoScannerProfile(scannerFamily), comparison);
            Color.ScannerProfile = Color.ScannerProfile.Replace("<FADGI>", IcmHelper.FadgiScannerProfile(scannerFamily), comparison);
        }
    }
}
