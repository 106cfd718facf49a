using System.Drawing;
using Scan.DataTypes.CustomEventArgs;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.Settings;
using TELSALIA.Logic.TaskWrapper.File;
using TELSALIA.Logic.TaskWrapper.TaskEngine;
using FileFormatType = Scan.DataTypes.Enums.FileFormatType;

namespace Scan.Tests;

public class TransferTests : IClassFixture<UserDataFolder>, IDisposable
{
    private readonly string root = Directory.CreateTempSubdirectory("transfer").FullName;

    public void Dispose() => Directory.Delete(root, true);

    [Theory]
    [InlineData(FileFormatType.Bmp, ".bmp", FileFormatType.Bmp)]
    [InlineData(FileFormatType.Dwf, ".dwf", FileFormatType.Dwf)]
    [InlineData(FileFormatType.Jpeg, ".jpg", FileFormatType.Jpeg)]
    [InlineData(FileFormatType.Jpeg2000, ".jpx", FileFormatType.Jpeg2000)]
    [InlineData(FileFormatType.Pdf, ".pdf", FileFormatType.Pdf)]
    [InlineData(FileFormatType.PdfA, ".pdf", FileFormatType.Pdf)]
    [InlineData(FileFormatType.Png, ".png", FileFormatType.Png)]
    [InlineData(FileFormatType.Tiff, ".tif", FileFormatType.Tiff)]
    [InlineData(FileFormatType.BigTiff, ".tif", FileFormatType.Tiff)]
    public async Task SavedFileIsNamedByItsTagsAndOpensAgain(FileFormatType format, string extension, FileFormatType opensAs)
    {
        using var state = await DemoState.Start(Path.Combine(root, "scans"));
        Assert.True((await state.Scan()).IsOK());
        var output = state.Settings.Current.Task.OutputFile;
        (output.Folder, output.Filename, output.FileFormat) = (root, "Scan_<yyyy>_<001>", format);

        var (options, result) = await state.ExportOptions(TransferTargetType.File);
        Assert.True(result.IsOK());
        var path = Path.Combine(root, $"Scan_{DateTime.Now:yyyy}_001{extension}");
        Assert.Equal(path, options.targetOptions.file1.baseOptions.outputPath);
        Assert.Equal(format == FileFormatType.PdfA, options.targetOptions.file1.pdfOptions.version == PdfVersion.PDF_A2b);
        Assert.Equal(format == FileFormatType.BigTiff, options.targetOptions.file1.tifOptions.bigTiff);
        Assert.True((await state.Engine.Transfer(options)).IsOK());

        Assert.True((await state.Open(path)).IsOK());
        Assert.Equal(new Size(400, 300), state.Data.GetDataSize());
        Assert.True(state.Data.IsFileOpen());
        Assert.Equal((opensAs, 100), (state.Settings.Temporary.CurrentFile.FileFormat, state.Settings.Current.Task.Scan.Resolution));
    }

    [Fact]
    public async Task SavingAgainUnchangedRewritesTheSameFile()
    {
        using var state = await DemoState.Start(root);
        Assert.True((await state.Scan()).IsOK());
        var scanned = state.Settings.Temporary.CurrentFile.Path;

        Assert.Equal(IfFileExistsType.Ask, state.Settings.Current.Task.OutputFile.IfFileExists);
        Assert.True((await state.Save()).IsOK());
        Assert.Equal(scanned, state.Settings.Temporary.CurrentFile.Path);
        Assert.Equal([scanned], Directory.GetFiles(root));
    }

    [Fact]
    public async Task UndoAndRedoWalkTheSettingsHistory()
    {
        using var state = await DemoState.Start(root);
        state.Events.HistoryEvent += (_, e) => state.History.HandleHistoryEvent(e);
        LevelsSettings Levels() => state.Settings.Current.Task.Levels;
        state.History.Clear();

        Levels().Gamma = 1.8;
        state.History.Add("Gamma");
        Levels().Gamma = 1.5;
        state.History.Add("Gamma");
        Levels().Brightness = 10;
        state.History.Add("Brightness");
        Assert.Equal(3, state.History.Count);

        state.Events.SendHistoryEvent(this, HistoryEventType.Undo);
        Assert.Equal((1.5, 0), (Levels().Gamma, Levels().Brightness));
        state.Events.SendHistoryEvent(this, HistoryEventType.Index, 0);
        Assert.Equal(SettingsHelper.GammaDefault, Levels().Gamma);
        Assert.False(state.History.HasUndo);
        state.Events.SendHistoryEvent(this, HistoryEventType.Redo);
        Assert.Equal(1.5, Levels().Gamma);

        Levels().Contrast = 5;
        state.History.Add("Contrast");
        Assert.Equal(3, state.History.Count);
        Assert.False(state.History.HasRedo);
    }

    [Fact]
    public async Task ARotatedScanIsSavedWhole()
    {
        using var state = await DemoState.Start(root);
        state.Settings.Current.Task.RotateFlip.Rotation = RotationType.Right;

        Assert.True((await state.Scan()).IsOK());
        Assert.Equal(new Size(400, 300), state.Data.GetDataSize());
        Assert.Equal(new Size(300, 400), state.Data.GetLastSavedImageSize());
    }

    [Fact]
    public async Task ClosingAnOpenedFileEmptiesTheImage()
    {
        using var state = await DemoState.Start(root);
        Assert.True((await state.Scan()).IsOK());
        Assert.True((await state.Open(state.Settings.Temporary.CurrentFile.Path)).IsOK());
        Assert.True(state.Data.IsFileOpen());

        await state.Engine.ClearMemory();
        Assert.False(state.Data.HasData());
        Assert.False(state.Data.IsFileOpen());
    }
}
