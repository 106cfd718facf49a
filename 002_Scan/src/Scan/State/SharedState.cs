/*
 * Builds and owns the objects the program's views share: settings, events, history, paper sizes,
 * presets, printer and scanner interfaces, the settings update worker and scanner polling. The
 * constructor loads printer and SMTP settings and wires the parts in dependency order. Initialize
 * must then be awaited to start the task engine, handle its result, and refresh the scanner and
 * printer. Dispose stops polling before disposing the task engine.
 */
using Ctx.Errors;
using CtxLog;
using TELSALIA.Logic.TaskWrapper;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.PropertyInterface;
using Scan.PropertyInterface.ResultTypes;
using Scan.Settings;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using static CtxLog.Log;
using static Scan.Helpers.ScannerPollingHelper;
using static Scan.Helpers.ShutdownHelper;
using static Scan.Helpers.SerializationHelper;
using static TELSALIA.Logic.OS.Utilities.Runtime;
using TELSALIA.Logic.TaskWrapper.TaskEngine;

namespace Scan.State
{
    public sealed class SharedState : IDisposable
    {
        public SharedState(Dispatcher dispatcher, SynchronizationContext guiContext, SystemSettings systemSettings)
        {
            GuiContext = guiContext;
            Settings.System = systemSettings;
            Settings.Printer = PrinterSettings.Deserialize();
            Settings.SMTP = SmtpSettings.Deserialize();
            Events = new Events(guiContext);
            // Any non-OK result reported through ErrorOccurred is handed to the error handler
            // together with the GUI context.
            Events.ErrorOccurred += (_, e) =>
            {
                if (!e.CtxResult.IsOK())
                    e.CtxResult.HandleErrorAsync(Task, guiContext);
            };
            // Order matters: History needs Data, Update needs Events and History, and
            // ScannerPolling receives this, so it is created last. Task and Settings come from
            // property initializers, which run before this body.
            Data = new DataInfo(Task, Settings);
            History = new History(Data, Settings);
            PaperSizes = new PaperSizeHandler(Settings.System);
            Update = new Update(Events, History, dispatcher, guiContext);
            Printer = new PrinterInterface(Task, Events);
            Scanner = new ScannerInterface(Task, Events, guiContext);
            ScannerPolling = new ScannerPollingHelper(this);
        }

        public void Dispose()
        {
            ScannerPolling.Dispose();
            Task.Dispose();
        }

        public TELSALIA.Logic.TaskWrapper.ManagedTask Task { get; } = new();

        public ActionState ActionState { get; set; }

        public Events Events { get; }

        public History History { get; }

        public PaperSizeHandler PaperSizes { get; }

        public Presets Presets { get; } = new();

        public PrinterInterface Printer { get; }

        public PrinterPresets PrinterPresets { get; } = new();

        public ScannerInterface Scanner { get; }

        /// <summary>
        /// The default settings object is created first, and the constructor then replaces its
        /// System, Printer and SMTP sections.
        /// </summary>
        public AllSettings Settings { get; } = AllSettings.Default;

        public SettingsPanelState SettingsPanelState { get; private set; }

        public SynchronizationContext GuiContext { get; }

        public ScannerPollingHelper ScannerPolling { get; }

        public DataInfo Data { get; private set; }

        public Update Update { get; }

        public bool StopPressed { get; set; }

        /// <summary>
        /// The steps run one after another and resume on the captured context, so GUI objects can
        /// be used after each await.
        /// </summary>
        public async Task Initialize(bool demo)
        {
            Log.WriteLine(Level.Debug, $"Enter, demo: {demo}");

            CtxResult result = await InitializeEngine(demo).ConfigureAwait(true);

            await HandleInitializationResult(result).ConfigureAwait(true);

            await UpdateScanner().ConfigureAwait(true);

            await UpdatePrinter().ConfigureAwait(true);

            Log.WriteLine(Level.Debug, "Exit");
        }

        private async Task<CtxResult> InitializeEngine(bool demo)
        {
            var logPath  = PathHelper.LogPath();
            var demoPath = Path.Combine(PathHelper.ProgramPath(), "demo.jpg");

            // Demo mode stops using the Contex driver and leaves the demo driver as the fallback;
            // demo.jpg from the program folder is passed to Initialize along with the log path.
            var setup = new DriverSetup
            {
                Demo       = DriverSetup.Type.USE_DRIVER_AS_FALLBACK,
                Contex     = demo ? DriverSetup.Type.DONT_USE_DRIVER : DriverSetup.Type.USE_DRIVER,
                Colortrac  = DriverSetup.Type.DONT_USE_DRIVER,
                Program    = DriverSetup.ProgramFilter.WorkstationProgram
            };

            Log.WriteLine(Level.Debug, "arguments: " + Serialize(setup));

            return await Task.Initialize(logPath, setup, demoPath).ConfigureAwait(true);
        }

        private async Task HandleInitializationResult(CtxResult result)
        {
            Log.WriteLine(Level.Debug, $"result: {result}");

            // OK and one specific module and value pair are accepted; any other result is reported
            // and the program is closed.
            if (result.IsOK()) return;
            if (result.Module == 59 && result.Value == 78) return;

            result.HandleInitializationError();
            await CloseProgram(Scanner).ConfigureAwait(true);
        }

        private async Task UpdateScanner()
        {
            await Scanner.Update().ConfigureAwait(true);
        }

        private async Task UpdatePrinter()
        {
            await Printer.UpdateIfNecessary().ConfigureAwait(true);

            // Missing lists become empty, so a saved printer name that is not found gives index -1
            // and no printer is selected.
            var printers = Printer.Printers ?? EnumerationResult<string>.Empty;
            var drivers = Printer.DriverNames ?? EnumerationResult<string>.Empty;
            // Printers and driver names are matched by position, so the driver for the saved
            // printer is taken from the same index.
            int index = printers.Hardcoded.IndexOf(Settings.Printer.Name);
            if (index >= 0)
            {
                await PrinterHelper.SelectPrinter(printers.Hardcoded[index], drivers.Hardcoded[index], this, GuiContext).ConfigureAwait(true);
                await Printer.UpdateBidirInfo().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// The caller details are filled in automatically at the call site and are used only in the
        /// debug log.
        /// </summary>
        public void SetSettingsPanelState(SettingsPanelState state, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            Log.WriteLine(Level.Debug, $"SettingsPanelState: {state}, Called from {Log.FormatCallerInfo(memberName, sourceFilePath, sourceLineNumber)}");
            SettingsPanelState = state;
        }
    }
}
