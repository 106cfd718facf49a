/*
 * Each test builds a demo-mode engine through DemoState, then runs TransferHandler scans and
 * detection, fills filter options from task settings, or writes scanner properties. It checks the
 * scanned file, the data size, the undo history and the errors relayed to ErrorOccurred. DemoState
 * assembles SharedState by reflection: it creates objects without running their constructors and
 * writes their fields by name, so a renamed field makes setup throw. Each test gets its own
 * temporary folder, and Dispose deletes it.
 */
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using Ctx.Errors;
using GALRETIA_Errors;
using Scan.DataTypes.CustomEventArgs;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.PropertyInterface;
using Scan.PropertyInterface.PropertyTypes;
using Scan.Settings;
using Scan.State;
using TELSALIA.Logic.TaskWrapper;
using TELSALIA.Logic.TaskWrapper.Filter;
using TELSALIA.Logic.TaskWrapper.ImageTransfer;
using TELSALIA.Logic.TaskWrapper.TaskEngine;

namespace Scan.Tests;

public class ScannerTests : IClassFixture<UserDataFolder>, IDisposable
{
    /// <summary>
    /// xUnit creates a new class instance for each test, so each test writes into a fresh folder
    /// that Dispose removes recursively.
    /// </summary>
    private readonly string root = Directory.CreateTempSubdirectory("scanner").FullName;

    public void Dispose() => Directory.Delete(root, true);

    [Fact]
    public async Task ScanSettingsGiveAScanOfTheRequestedSize()
    {
        using var state = await DemoState.Start(root);
        // The history is cleared and one entry is added, so HasUndo is true before the scan; the
        // last assertion shows a scan leaves no undo step.
        state.History.Clear();
        state.Settings.Current.Task.ImageType = ImageType.Grayscale;
        state.History.Add("ImageType");
        Assert.True(state.History.HasUndo);

        Assert.True((await new TransferHandler(state).Scan()).IsOK());
        var scanned = state.Settings.Temporary.CurrentFile;
        // The input size of 4*1200 by 3*1200 at Resolution 100 set by DemoState gives 400 x 300
        // pixels, and the first scan in the folder is named "Scan 001.tif".
        Assert.Equal((Path.Combine(root, "Scan 001.tif"), 400, 300, 100), (scanned.Path, scanned.Width, scanned.Height, scanned.Dpi));
        Assert.True(File.Exists(scanned.Path));
        Assert.Equal(new Size(400, 300), state.Data.GetDataSize());
        Assert.False(state.History.HasUndo);
    }

    [Fact]
    public void PlainThresholdTakesTheThresholdLevel()
    {
        var settings = TaskSettings.Default;
        settings.ImageType = ImageType.BwThreshold;
        settings.Levels.BwThreshold = 200;
        var options = new FilterColorDepthOptions();

        // With ImageType BwThreshold, the BwThreshold level of 200 is copied into
        // bwThresholdOptions.threshold.
        settings.FillColorDepthOptions(TemporarySettings.Default, false, ref options);
        Assert.Equal(200, options.bwThresholdOptions.threshold);
    }

    [Fact]
    public async Task AFailedPaletteDetectionFailsTheDetection()
    {
        using var state = await DemoState.Start(root);
        // In demo mode, asking for a ColorIndexed image makes Detect return a result that is not
        // OK.
        state.Settings.Current.Task.ImageType = ImageType.ColorIndexed;

        Assert.False((await new TransferHandler(state).Detect()).IsOK());
    }

    [Fact]
    public async Task EngineErrorsReachErrorOccurred()
    {
        using var state = await DemoState.Start(root);
        var errors = new List<CtxResult>();
        state.Events.ErrorOccurred += (_, e) => errors.Add(e.CtxResult);
        var width = new ValueProperty<int>(state.Task, state.Events, "ctxScannerProp_naMaxScanWidth");

        // The list is compared whole and in order, so any extra, missing or reordered error from
        // these three calls fails the test.
        await state.Printer.Printer.SetHardcoded("No such printer");
        await width.Set(1);
        await new ValueProperty<int>(state.Task, state.Events, "ctxScannerProp_noSuchProperty").Set(1);

        Assert.Equal([TaskErrors.InvalidValue, TaskErrors.NotSupported], errors);
    }
}

// The program's SharedState, its parts joined as its constructor and property initialisers join them (its and
// Update's constructors name WPF's Dispatcher, which can't load here, so both are built field by field as those
// constructors build them; the error box that its constructor hooks to ErrorOccurred is a window and left out),
// and the engine started in demo mode as SharedState.InitializeEngine starts it. The
// scanner keeps its demo family and is not read (ScannerInterface.Update names WPF's Application); scans are
// placed at the left edge, 4 x 3 inch at 100 dpi, and go to folder.
internal static class DemoState
{
    public static async Task<SharedState> Start(string folder)
    {
        // The same context object goes to Events, Update, the scanner interface and SharedState's
        // GuiContext.
        var context = new SynchronizationContext();
        var task = new ManagedTask();
        var settings = AllSettings.Default;
        settings.Printer = PrinterSettings.Deserialize();
        settings.SMTP = SmtpSettings.Deserialize();
        var events = new Events(context);
        var data = new DataInfo(task, settings);
        var history = new History(data, settings);
        var printerPresets = new PrinterPresets(); // their folder is beside the program: here the test's output folder
        // This writes the backing field of the presets' Predefined property.
        Set(printerPresets, Auto("Predefined", Path.Combine(AppContext.BaseDirectory, "XML", "Printers")));
        var update = Build<Update>(("events", events), ("history", history), ("guiContext", context), ("updateLock", new object()));
        // This binds Update's OnHistoryEvent by name, so history events sent through Events reach
        // Update; the undo and redo test depends on this hook.
        events.HistoryEvent += (EventHandler<HistoryEventArgs>)Delegate.CreateDelegate(typeof(EventHandler<HistoryEventArgs>), update, "OnHistoryEvent");
        var state = Build<SharedState>(Auto("Task", task), Auto("Settings", settings), Auto("GuiContext", context), Auto("Events", events),
            Auto("Data", data), Auto("History", history), Auto("Update", update), Auto("Printer", new PrinterInterface(task, events)),
            Auto("PrinterPresets", printerPresets), Auto("Scanner", new ScannerInterface(task, events, context)));
        // ScannerPolling is set only after the state exists, because its helper takes the state.
        Set(state, Auto("ScannerPolling", new ScannerPollingHelper(state)));

        // The demo driver is used only as a fallback, and the other drivers are turned off.
        var setup = new DriverSetup
        {
            Demo = DriverSetup.Type.USE_DRIVER_AS_FALLBACK,
            Contex = DriverSetup.Type.DONT_USE_DRIVER,
            Colortrac = DriverSetup.Type.DONT_USE_DRIVER,
            Program = DriverSetup.ProgramFilter.WorkstationProgram
        };
        // If the engine does not initialise, the test fails here instead of at a later step.
        Assert.True((await task.Initialize(PathHelper.LogPath(), setup, Path.Combine(AppContext.BaseDirectory, "demo.jpg"))).IsOK());

        settings.Current.Task.Scan.Resolution = 100;
        settings.Current.Task.Scan.InputSize = new InputSizeSettings { Width = 4 * 1200, Length = 3 * 1200 };
        settings.Current.Task.OutputFile.Folder = folder;
        return state;
    }

    /// <summary>
    /// C# names an auto-property's backing field &lt;Name&gt;k__BackingField, so "Task" becomes
    /// "&lt;Task&gt;k__BackingField".
    /// </summary>
    private static (string, object) Auto(string property, object value) => ($"<{property}>k__BackingField", value);

    private static T Build<T>(params (string Field, object Value)[] fields)
    {
        // GetUninitializedObject runs no constructor or initialiser, so every field not passed in
        // stays null or zero.
        var built = (T)RuntimeHelpers.GetUninitializedObject(typeof(T));
        foreach (var field in fields)
            Set(built, field);
        return built;
    }

    /// <summary>
    /// The field is looked up only on the target's runtime type, among non-public instance fields;
    /// a wrong name gives null, and SetValue on it throws.
    /// </summary>
    private static void Set(object target, (string Field, object Value) field) =>
        target.GetType().GetField(field.Field, BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(target, field.Value);
}
