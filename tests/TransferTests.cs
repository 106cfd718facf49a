/*
 * These tests save a demo scan under a name built from tags in several formats, open the saved
 * file again, save an unchanged scan a second time, and move through the settings history by
 * sending history events. They also check that a rotation changes only the size of the saved
 * image, not the size of the data.
 */
using System.Drawing;
using Scan.DataTypes.CustomEventArgs;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.Settings;
using FileFormatType = Scan.DataTypes.Enums.FileFormatType;

namespace Scan.Tests;

public class TransferTests : IClassFixture<UserDataFolder>, IDisposable
{
    private readonly string root = Directory.CreateTempSubdirectory("transfer").FullName;

    public void Dispose() => Directory.Delete(root, true);

    [Theory]
    [InlineData(FileFormatType.Tiff, ".tif")]
    [InlineData(FileFormatType.BigTiff, ".tif")]
    [InlineData(FileFormatType.PdfA, null)]
    public async Task SavedFileIsNamedByItsTagsAndOpensAgain(FileFormatType format, string? extension)
    {
        // Scans go into a subfolder, so root starts empty and only saved files appear there.
        using var state = await DemoState.Start(Path.Combine(root, "scans"));
        var handler = new TransferHandler(state);
        Assert.True((await handler.Scan()).IsOK());
        var scanned = state.Settings.Temporary.CurrentFile.Path;
        var output = state.Settings.Current.Task.OutputFile;
        (output.Folder, output.Filename, output.FileFormat) = (root, "Scan_<yyyy>_<001>", format);

        var result = await handler.Save();
        if (extension == null)
        {
            // A failed save leaves the current file at the scanned path and writes nothing into
            // root.
            Assert.False(result.IsOK());
            Assert.Equal(scanned, state.Settings.Temporary.CurrentFile.Path);
            Assert.Empty(Directory.GetFiles(root));
            return;
        }
        // BigTiff is also expected to get the .tif extension.
        var path = Path.Combine(root, $"Scan_{DateTime.Now:yyyy}_001{extension}");
        Assert.True(result.IsOK());
        Assert.Equal(path, state.Settings.Temporary.CurrentFile.Path);

        Assert.True((await handler.OpenFile(path)).IsOK());
        Assert.Equal(new Size(400, 300), state.Data.GetDataSize());
        Assert.True(state.Data.IsFileOpen());
        var opened = state.Settings.Current.Task;
        // After opening, the file reads back as Tiff even when it was saved as BigTiff, and it
        // restores resolution 100, folder root and Overwrite.
        Assert.Equal((FileFormatType.Tiff, 100, root, IfFileExistsType.Overwrite),
            (state.Settings.Temporary.CurrentFile.FileFormat, opened.Scan.Resolution, opened.OutputFile.Folder, opened.OutputFile.IfFileExists));
    }

    [Fact]
    public async Task SavingAgainUnchangedRewritesTheSameFile()
    {
        using var state = await DemoState.Start(root);
        var handler = new TransferHandler(state);
        Assert.True((await handler.Scan()).IsOK());
        var scanned = state.Settings.Temporary.CurrentFile.Path;

        // The option is Ask, yet an unchanged save still succeeds, rewrites the same path and
        // leaves a single file.
        Assert.Equal(IfFileExistsType.Ask, state.Settings.Current.Task.OutputFile.IfFileExists);
        Assert.True((await handler.Save()).IsOK());
        Assert.Equal(scanned, state.Settings.Temporary.CurrentFile.Path);
        Assert.Equal([scanned], Directory.GetFiles(root));
    }

    [Fact]
    public async Task UndoAndRedoWalkTheSettingsHistory()
    {
        using var state = await DemoState.Start(root);
        LevelsSettings Levels() => state.Settings.Current.Task.Levels;
        // Clearing first makes Count reflect only the three changes below.
        state.History.Clear();

        Levels().Gamma = 1.8;
        state.History.Add("Gamma");
        Levels().Gamma = 1.5;
        state.History.Add("Gamma");
        Levels().Brightness = 10;
        state.History.Add("Brightness");
        Assert.Equal(3, state.History.Count);

        // Undo reverts the Brightness change, giving Gamma 1.5 and Brightness 0.
        state.Events.SendHistoryEvent(this, HistoryEventType.Undo);
        Assert.Equal((1.5, 0), (Levels().Gamma, Levels().Brightness));
        // Index 0 restores GammaDefault and leaves nothing to undo; the following Redo is expected
        // to give 1.5.
        state.Events.SendHistoryEvent(this, HistoryEventType.Index, 0);
        Assert.Equal(SettingsHelper.GammaDefault, Levels().Gamma);
        Assert.False(state.History.HasUndo);
        state.Events.SendHistoryEvent(this, HistoryEventType.Redo);
        Assert.Equal(1.5, Levels().Gamma);

        Levels().Contrast = 5;
        state.History.Add("Contrast");
        // After the redo, the Count stays at 3 and HasRedo is false, so adding an entry drops the
        // entries ahead of the current position.
        Assert.Equal(3, state.History.Count);
        Assert.False(state.History.HasRedo);
    }

    [Fact]
    public async Task ARotatedScanIsSavedWhole()
    {
        using var state = await DemoState.Start(root);
        state.Settings.Current.Task.RotateFlip.Rotation = RotationType.Right;

        Assert.True((await new TransferHandler(state).Scan()).IsOK());
        Assert.Equal(new Size(400, 300), state.Data.GetDataSize());
        // A right rotation keeps the data at 400 x 300, while the saved image is 300 x 400.
        Assert.Equal(new Size(300, 400), state.Data.GetLastSavedImageSize());
    }
}
