/*
 * Tests the settings and file-naming layer against real files. Presets, system settings, paper
 * sizes and stored folder lists are written and read back. The unexported-settings check is driven
 * through a series of edits, and output paths are built from tags. The UserDataFolder fixture
 * sends XDG_DATA_HOME and the log file to a temp folder for the class's lifetime, and each test
 * also gets its own temp root, which Dispose deletes. Parallel test runs are turned off for the
 * assembly because the fixture changes process-wide environment variables and static log settings.
 */
using Ctx.Errors;
using Scan.DataTypes;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.Settings;
using Scan.State;
using TELSALIA.Logic.TaskWrapper.File;
using FileFormatType = Scan.DataTypes.Enums.FileFormatType;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Scan.Tests;

/// <summary>Points the user data path (XDG_DATA_HOME) and the log at a temp folder while these tests run.</summary>
public sealed class UserDataFolder : IDisposable
{
    /// <summary>
    /// The folder is created when the fixture is built. Dispose deletes it recursively, together
    /// with everything the tests wrote there.
    /// </summary>
    private readonly string root = Directory.CreateTempSubdirectory("scan-userdata").FullName;
    /// <summary>
    /// Field initializers run before the constructor overwrites these values, so Dispose can
    /// restore them. A null value removes the variable again.
    /// </summary>
    private readonly string? xdg = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
    private readonly string log = CtxLog.LogFileSettings.FileFullPath;

    public UserDataFolder()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", root);
        CtxLog.LogFileSettings.FileFullPath = Path.Combine(root, "test.log");
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", xdg);
        CtxLog.LogFileSettings.FileFullPath = log;
        Directory.Delete(root, true);
    }
}

/// <summary>
/// IClassFixture shares one UserDataFolder across every test in the class. xUnit builds a new
/// instance of this class for each test, so root is a fresh folder every time.
/// </summary>
public class DataLayerTests : IClassFixture<UserDataFolder>, IDisposable
{
    private readonly string root = Directory.CreateTempSubdirectory("datalayer").FullName;

    public void Dispose() => Directory.Delete(root, true);

    [Fact]
    public void PresetAndSystemSettingsAreSavedAndLoadedBackEqual()
    {
        var preset = TaskSettings.Default;
        preset.Preset = "Mine";
        preset.ImageType = ImageType.Grayscale;
        preset.Scan.Resolution = 600;
        preset.Scan.InputSize.AutoWidth = false;
        preset.Scan.InputSize.Width = 12000;
        preset.Levels.Gamma = 1.8;
        preset.OutputFile.FileFormat = FileFormatType.Jpeg;
        preset.OutputFile.JpegCompression = 55;
        // Serialize files the preset under its name, and a new Presets instance then finds it, so
        // the check runs against stored data. Assert.Single proves it is the only custom preset in
        // the redirected folder.
        preset.Serialize(preset.Preset);

        var loaded = Assert.Single(new Presets().GetCustomPresets());
        Assert.Equal("Mine", loaded.Preset);
        Assert.True(loaded.PresetEquals(preset, true));
        // Changing only the width after loading must make PresetEquals false, which shows that the
        // width takes part in the comparison.
        loaded.Scan.InputSize.Width = 6000;
        Assert.False(loaded.PresetEquals(preset, true));
        // RemoveCustom takes a list of names. A later Presets instance sees no custom presets
        // left.
        new Presets().RemoveCustom(["Mine"]);
        Assert.Empty(new Presets().GetCustomPresets());

        var system = SystemSettings.Default;
        system.Units = UnitType.mm;
        system.ShowArch = true;
        system.AcceptedDisplaySettings = new DisplaySettings(2560, 1440);
        system.NeutralTablePosition = NeutralTablePosition.Right;
        system.Serialize();
        var back = SystemSettings.Deserialize();
        // All fields are compared as one tuple, so a single failure message shows every field that
        // differs. The GUID must also survive the round trip.
        Assert.Equal((system.GUID, UnitType.mm, true, new DisplaySettings(2560, 1440), NeutralTablePosition.Right),
            (back.GUID, back.Units, back.ShowArch, back.AcceptedDisplaySettings, back.NeutralTablePosition));

        // The XML is cut off mid-element. Deserialize does not throw; it falls back to settings
        // equal to TaskSettings.Default.
        File.WriteAllText(Path.Combine(root, "broken.xml"), "<TaskSettings><Scan>");
        Assert.True(TaskSettings.Deserialize(Path.Combine(root, "broken.xml")).PresetEquals(TaskSettings.Default, true));
    }

    [Fact]
    public void OnlyPostScanChangesCountAsUnexported()
    {
        var all = AllSettings.Default;
        all.Current.Task.OutputFile.FileFormat = FileFormatType.Jpeg;
        // UpdateExported takes the current settings as the baseline held in ExportedCurrent.
        all.UpdateExported();
        Assert.False(all.HasUnexportedSettings(true));

        // A scan-side change such as resolution does not count as unexported.
        // HistorySettingsEquals still sees the difference.
        all.Current.Task.Scan.Resolution = 1200;
        Assert.False(all.HasUnexportedSettings(true));
        Assert.False(all.Current.HistorySettingsEquals(all.ExportedCurrent, true));

        // An output-file change counts as unexported, unless ignoreOutputFile is set.
        all.Current.Task.OutputFile.JpegCompression = 20;
        Assert.True(all.HasUnexportedSettings(false));
        Assert.False(all.HasUnexportedSettings(false, ignoreOutputFile: true));
        // A viewer change counts even when output-file changes are ignored.
        all.Current.Viewer.Alignment = 2;
        Assert.True(all.HasUnexportedSettings(false, ignoreOutputFile: true));

        all.UpdateExported();
        Assert.False(all.HasUnexportedSettings(false));
        // After a new baseline, a levels change counts again.
        all.Current.Task.Levels.Brightness = 10;
        Assert.True(all.HasUnexportedSettings(false));
    }

    [Fact]
    public void PrinterSettingsCloneKeepsMarginCompensation()
    {
        var printer = PrinterSettings.Default;
        printer.CompensateForMargins = true;
        // The clone must carry the margin flag across.
        Assert.True(printer.Clone().CompensateForMargins);
    }

    [Theory]
    [InlineData(FileFormatType.Tiff, true, true)]
    [InlineData(FileFormatType.Tiff, false, false)]
    [InlineData(FileFormatType.Jpeg, true, false)]
    public void SaveAs16BitCountsOnlyFor16BitInputAndFormats(FileFormatType format, bool has16BitInput, bool unexported)
    {
        // SaveAs16Bit is switched on after the baseline is set. It counts only for 16-bit input to
        // TIFF: Tiff/true gives true, Tiff/false gives false, and Jpeg/true gives false.
        var all = AllSettings.Default;
        all.Current.Task.OutputFile.FileFormat = format;
        all.UpdateExported();
        all.Current.Task.OutputFile.SaveAs16Bit = true;
        Assert.Equal(unexported, all.HasUnexportedSettings(has16BitInput));
    }

    [Theory]
    [InlineData(IfFileExistsType.Rename, "scan 002.jpg")]
    [InlineData(IfFileExistsType.Overwrite, "scan.jpg")]
    public void SavedFileIsNamedFromTagsAndTheIfFileExistsChoice(IfFileExistsType ifFileExists, string nameWhenTaken)
    {
        // The folder holds a <yyyy> tag, which FillAutoWriterOptions replaces with the current
        // year. It also creates the folder, sets file.Path, and copies the path and JPEG quality
        // 80 into the writer options.
        var settings = OutputFileSettings.Default;
        settings.Folder = Path.Combine(root, "out", "<yyyy>");
        settings.Filename = "scan";
        settings.FileFormat = FileFormatType.Jpeg;
        settings.JpegCompression = 80;
        settings.IfFileExists = ifFileExists;
        var folder = Path.Combine(root, "out", $"{DateTime.Now:yyyy}");
        var file = new FileInformation();
        var options = new AutoWriterOptions();

        Assert.Equal(CtxResult.OK, settings.FillAutoWriterOptions(ImageType.Color, tMetadata.Default, "", file, true, ref options, false));
        Assert.True(Directory.Exists(folder));
        Assert.Equal(Path.Combine(folder, "scan.jpg"), file.Path);
        Assert.Equal((file.Path, 80), (options.baseOptions.outputPath, options.jpgOptions.quality));

        File.WriteAllText(file.Path, "");
        File.WriteAllText(Path.Combine(folder, "scan 001.jpg"), "");
        // Without the third argument set to true, DetermineName returns the taken path unchanged.
        Assert.Equal(file.Path, FileExistsHelper.DetermineName(settings, file.Path).Item1);
        // With scan.jpg and scan 001.jpg both present, Rename picks the next free number, scan
        // 002.jpg. Overwrite keeps scan.jpg.
        Assert.Equal(Path.Combine(folder, nameWhenTaken), FileExistsHelper.DetermineName(settings, file.Path, true).Item1);
    }

    [Theory]
    [InlineData("ISO A.xml", "A4", UnitType.mm, 210, 297, 9921.26)]
    public void ShippedPaperSeriesHoldRealSizesThatTheInputSizeRecognises(string file, string name, UnitType units, float width, float length, float pixelWidth)
    {
        // The paper series is read from the XML/PaperSizes folder that ships beside the test
        // binaries.
        var series = PaperSeries.Deserialize(Path.Combine(AppContext.BaseDirectory, "XML", "PaperSizes", file));
        var size = Assert.Single(series.Sizes, x => x.Name == name);
        Assert.Equal((units, width, length), (size.Units, size.Width, size.Length));

        var input = InputSizeSettings.Default;
        input.SetPaperSize(size);
        // The expected 9921.26 equals 210 mm at 1200 pixels per inch (210 / 25.4 × 1200).
        Assert.Equal(pixelWidth, input.Width, 0.01);
        Assert.True(input.IsPaperSize(size));
        // A 24-pixel change is enough to stop the size from being recognised as A4.
        input.Width += 24;
        Assert.False(input.IsPaperSize(size));
    }

    [Fact]
    public void CustomPaperSizeIsAddedReplacedAndRemovedAcrossRestarts()
    {
        // Each step uses a new handler, so every call reads what the previous one stored. Adding
        // the same name a second time replaces the first entry, which leaves a single Poster that
        // is 60 wide.
        var system = SystemSettings.Default;
        new PaperSizeHandler(system).Add(new PaperSize { Name = "Poster", Units = UnitType.cm, Width = 50, Length = 70 });
        new PaperSizeHandler(system).Add(new PaperSize { Name = "Poster", Units = UnitType.cm, Width = 60, Length = 70 });

        var size = Assert.Single(new PaperSizeHandler(system).Get());
        Assert.Equal(("Poster", UnitType.cm, 60f), (size.Name, size.Units, size.Width));

        // Remove takes a list of names. Afterwards no custom size remains.
        new PaperSizeHandler(system).Remove(["Poster"]);
        Assert.Empty(new PaperSizeHandler(system).GetCustom());
    }

    [Fact]
    public void StoredFoldersRoundTrip()
    {
        // Order and tag text are kept exactly, and an empty list reads back as empty.
        var folders = Path.Combine(root, "folders.xml");
        StoredFoldersHelper.Serialize(folders, ["/scans/<yyyy>", "/archive"]);

        Assert.Equal(["/scans/<yyyy>", "/archive"], StoredFoldersHelper.Deserialize(folders));
        StoredFoldersHelper.Serialize(folders, []);
        Assert.Empty(StoredFoldersHelper.Deserialize(folders));
    }

    [Fact]
    public void AnUnreadableStoredListFileGivesAnEmptyList()
    {
        var broken = Path.Combine(root, "broken.xml");
        File.WriteAllText(broken, "not xml");
        // An unreadable file gives an empty list rather than an exception.
        Assert.Empty(StoredFoldersHelper.Deserialize(broken));
    }

    [Theory]
    [InlineData(0, SkinType.Belmetor, "Belmetor", "Nextimage Torriro")]
    [InlineData(10, SkinType.Lorbevik, "Lorbevik", "SmartWorks ivo")]
    [InlineData(3, SkinType.Lorbevik, "Belmetor", "Nextimage Torriro")]
    public void OemSelectsSkinAndProductAndLanguageDefaultsToEnglish(int oem, SkinType skin, string brand, string product)
    {
        // OEM 0 gives Belmetor throughout and OEM 10 gives Lorbevik throughout. OEM 3 gives the
        // Lorbevik skin but the Belmetor brand and product. Every case yields English.
        // InstallSettings is static, so the finally block resets it to 0 for other tests.
        try
        {
            InstallSettings.Initialize(oem);
            Assert.Equal((skin, brand, product, LanguageType.English),
                (InstallSettings.Skin, InstallSettings.Brand, InstallSettings.Product, InstallSettings.Language));
        }
        finally
        {
            InstallSettings.Initialize(0);
        }
    }

    [Theory]
    [InlineData(LanguageType.German, "de-DE")]
    public void LanguagesMapToTheCulturesTheProgramSwitchesTo(LanguageType language, string culture)
    {
        // IsoName gives the culture name, here de-DE for German.
        Assert.Equal(culture, language.IsoName());
    }

    [Fact]
    public void PanelValuesAreClampedAndFileNamesCleaned()
    {
        // The setters clamp or clean values as they are assigned. JPEG 0 becomes 1, PNG 12 becomes
        // 9, JPEG 2000 101 becomes 100, and the slash is removed from the file name.
        var output = new OutputFileSettings { JpegCompression = 0, PngCompression = 12, Jpeg2000Ratio = 101, Filename = "scan/<001>" };
        Assert.Equal((1, 9, 100, "scan<001>"), (output.JpegCompression, output.PngCompression, output.Jpeg2000Ratio, output.Filename));

        // Resolution is capped at 9600, and exposures per line are raised to at least 1.
        var scan = new ScanSettings { Resolution = 20000, ExposuresPerLine = 0 };
        Assert.Equal((9600, 1), (scan.Resolution, scan.ExposuresPerLine));

        var levels = LevelsSettings.Default;
        levels.BlackPoint = 240;
        // A black point of 240 is pulled down to one below the default white point.
        Assert.Equal(SettingsHelper.WhitePointDefault - 1, levels.BlackPoint);
    }
}
