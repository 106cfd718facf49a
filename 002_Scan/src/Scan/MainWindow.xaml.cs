/*
 * Runs the scanner application's main window: it builds one SharedState from the dispatcher, the
 * GUI synchronization context and the system settings, gives it to the four panels, and handles
 * the button events the panels raise through state.Events. Open, scan, oscilloscope, save, print
 * and email all run through DoTransfer, which sets the ActionState, prepares the viewer, runs a
 * TransferHandler or helper function, and then returns to Idle with the viewer either Idle or
 * Empty. Every ChangeState sends a Refresh update, and Update_SettingsUpdated uses it to recompute
 * the overlay, the stop button and main panel enabling before passing it to the panels. Actions
 * that replace or drop the current image first go through HandleUnsavedChanges, which can save
 * before continuing. The window starts disabled in Initializing, and Window_Loaded enables it and
 * moves it to Idle once the state and the scanner startup are done.
 */
using Ctx.Errors;
using CtxLog;
using TELSALIA.Logic.IO;
using TELSALIA.Logic.OS;
using TELSALIA.Logic.TaskWrapper;
using Microsoft.Win32;
using Scan.DataTypes;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.Settings;
using Scan.State;
using Scan.UserControls.MainWindowPanels;
using Scan.Viewer;
using Scan.Windows;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Scan
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IDisposable
    {
        /// <summary>
        /// Command-line switches: RD is copied into the settings, and DemoMode is passed to state
        /// initialization, to startup and to the scanner search after a resume.
        /// </summary>
        private readonly CommandLineArguments arguments;
        private readonly SharedState state;
        private readonly ViewerWrapper viewer;
        private readonly TransferHandler transfer;
        /// <summary>
        /// Not readonly because Events_EmailPressed replaces it when TryReset fails, which happens
        /// once a send has been cancelled.
        /// </summary>
        private CancellationTokenSource emailCancelTokenSource = new();
        /// <summary>
        /// Polls the stop button's enabled state every 100 ms while the current ActionState asks
        /// for it through ShouldStartTimer; UpdateOverlay starts and stops it.
        /// </summary>
        private readonly DispatcherTimer updateStopButtonTimer = new();

        public MainWindow(CommandLineArguments arguments, SystemSettings systemSettings)
        {
            // The order below matters: the viewer wrapper needs CenterPanel and RightPanel
            // controls that exist only after InitializeComponent, and the panels get the state
            // before ChangeState sends the first Refresh.
            this.arguments = arguments;

            // In case of StartUpHelper:RunTask put message and control on different threads
            if (SynchronizationContext.Current == null)
            {
                Log.WriteLine(Log.Level.Error, "SynchronizationContext.Current == null");
            }
            // Without a current context a plain SynchronizationContext is used, whose Post queues
            // work to the thread pool instead of the UI thread; the log line above records that
            // case.
            state = new SharedState(Dispatcher, SynchronizationContext.Current ?? new(), systemSettings);
            state.Settings.RD.Enabled = arguments.RD;
            transfer = new(state);
            InitializeComponent();
            StopButton.ToolTip = string.Format(Culture.UICulture, Helpers.CompositeFormatResources.KeyboardShortcut, "F4");
            // The window stays disabled until Window_Loaded has finished startup.
            IsEnabled = false;
            viewer = new(new()
            {
                Viewer = CenterPanel.ViewerPanel.ViewerControl,
                ActionPanel = RightPanel.ViewerActionPanel,
                State = state
            });
            InitializeSharedState();
            SubscribeToEvents();
            ChangeState(ActionState.Initializing);
        }

        /// <summary>
        /// Releases the shared state and the current email cancellation source.
        /// </summary>
        public void Dispose()
        {
            state.Dispose();
            emailCancelTokenSource.Dispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The handler is async void, so e.Cancel must be set before the first await; once the
        /// await yields, the closing event has already returned and a later flag would be ignored.
        /// The window closes only through CloseProgramNoScanner after unsaved changes are handled,
        /// and it stays open if the user cancels.
        /// </summary>
        protected override async void OnClosing(CancelEventArgs e)
        {
            // ShutdownHelper already handled unsaved changes
            if (ShutdownHelper.IsClosingProgram)
            {
                return;
            }

            // Saving needs this thread: keep the window open until the changes are handled, then close the program
            e.Cancel = true;
            if (await HandleUnsavedChanges(UnsavedChangesDialogType.CloseProgram).ConfigureAwait(true))
            {
                base.OnClosing(e);
                ShutdownHelper.CloseProgramNoScanner();
            }
        }

        /// <summary>
        /// Disposes the shared state when the window is gone.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            state.Dispose();
            base.OnClosed(e);
        }

        private void InitializeSharedState()
        {
            TopPanel.State = state;
            LeftPanel.State = state;
            RightPanel.State = state;
            CenterPanel.State = state;
            // DetectionNeeded runs a detection pass on the loaded image, and SettingsUpdated
            // drives the overlay and panel refresh.
            state.Update.DetectionNeeded += Update_DetectionNeeded;
            state.Update.SettingsUpdated += Update_SettingsUpdated;
            state.Update.Reset();
        }

        /// <summary>
        /// Startup order: state initialization, the startup helper (scanner connection), enabling
        /// the window, viewer initialization, and then Idle with a fresh update reset.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            await state.Initialize(arguments.DemoMode).ConfigureAwait(true);
            await StartUpHelper.Run(this, state, arguments.DemoMode).ConfigureAwait(true);
            IsEnabled = true;
            await viewer.OnTaskInitialized().ConfigureAwait(true);
            ChangeState(ActionState.Idle);
            state.Update.Reset();
        }

        /// <summary>
        /// The caller-info parameters are filled from the call site, so the debug log shows which
        /// method changed the state.
        /// </summary>
        private void ChangeState(ActionState actionState,
            [System.Runtime.CompilerServices.CallerMemberName] string memberName = "",
            [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "",
            [System.Runtime.CompilerServices.CallerLineNumber] int sourceLineNumber = 0)
        {
            Log.WriteLine(Log.Level.Debug, $"ActionState: {actionState}, Called from {Log.FormatCallerInfo(memberName, sourceFilePath, sourceLineNumber)}");
            state.ActionState = actionState;
            UpdateStopButtonEnabling();
            // This Refresh reaches Update_SettingsUpdated, which recomputes the overlay for the
            // new ActionState.
            state.Update.SendSettingsUpdated(UpdateType.Refresh);
        }

        private void SubscribeToEvents()
        {
            state.Events.OpenFilePressed += Events_OpenFilePressed;
            state.Events.ScanPressed += Events_ScanPressed;
            state.Events.StartOscilloscope += Events_StartOscilloscope;
            state.Events.StopScanPressed += Events_StopScanPressed;
            state.Events.SavePressed += Events_SavePressed;
            state.Events.PrintPressed += Events_PrintPressed;
            state.Events.EmailPressed += Events_EmailPressed;
            state.Events.CloseImagePressed += Events_CloseImagePressed;
            state.Events.DeleteFilePressed += Events_DeleteFilePressed;
            state.Events.SleepPressed += Events_SleepPressed;
            state.Events.CloseProgramPressed += Events_CloseProgramPressed;
            state.Events.ShutDownPressed += Events_ShutDownPressed;
            SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
            updateStopButtonTimer.Interval = TimeSpan.FromMilliseconds(100);
            // Only the stop button is rechecked on each tick, because its enabling depends on live
            // scanner state and not on settings changes.
            updateStopButtonTimer.Tick += (_, _) =>
            {
                UpdateStopButtonEnabling();
            };
        }

        /// <summary>
        /// Acts only on Resume: it checks again that the scanner is reachable, and closes the
        /// program if the search dialog reports failure.
        /// </summary>
        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            if (e.Mode != PowerModes.Resume)
            {
                return;
            }

            // Check scanner is back
            Log.AlwaysWriteLine(Log.Level.Debug, "Resume");
            // Posted to the GUI context so the dialog and the state changes run there; the window
            // is Initializing during the search and Idle afterwards.
            state.GuiContext.Post(_ =>
            {
                ChangeState(ActionState.Initializing);
                if (!ScannerSearchDialog.Show(this, state, arguments.DemoMode))
                {
                    ShutdownHelper.CloseProgramNoScanner();
                }
                ChangeState(ActionState.Idle);
            }, null);
        }

        private async void UpdateStopButtonEnabling()
        {
            // When StopPressed is already set, the && skips the scanner query and the button is
            // disabled at once.
            StopButton.IsEnabled = !state.StopPressed && await state.ActionState.StopButtonIsEnabled(state.Scanner).ConfigureAwait(true);
        }

        private async void Update_SettingsUpdated(object? sender, EventArgs e)
        {
            // The overlay is updated before the panels receive the update in the order top, left,
            // right, center.
            await UpdateOverlay().ConfigureAwait(true);
            TopPanel.OnSettingsUpdated(sender, e);
            LeftPanel.OnSettingsUpdated(sender, e);
            RightPanel.OnSettingsUpdated(sender, e);
            CenterPanel.OnSettingsUpdated(sender, e);
        }

        private async Task UpdateOverlay()
        {
            // The main panel's enabling, the stop text and the scanning overlay all come from the
            // current ActionState together with the scanner and StopPressed.
            MainPanel.IsEnabled = await state.ActionState.ShouldEnableMainWindow(state.Scanner, state.StopPressed).ConfigureAwait(true);

            var newStopText = state.ActionState.StopButtonText();
            StopButton.Content = newStopText;
            // A null or empty stop text hides the stop button completely.
            StopButton.Visibility = string.IsNullOrEmpty(newStopText) ? Visibility.Collapsed : Visibility.Visible;

            ScanningOverlay.Visibility = await state.ActionState.ScanningOverlayVisibility(state.Scanner, state.StopPressed).ConfigureAwait(true);

            if (state.ActionState.ShouldStartTimer())
            {
                updateStopButtonTimer.Start();
            }
            else
            {
                updateStopButtonTimer.Stop();
            }
        }

        private async void Events_OpenFilePressed(object? sender, EventArgs e)
        {
            if (!await HandleUnsavedChanges(UnsavedChangesDialogType.OpenFile).ConfigureAwait(true))
            {
                return;
            }

            // A null or empty filename means the dialog was cancelled.
            var filename = FileDialogHelper.Open(this);
            if (string.IsNullOrEmpty(filename))
            {
                return;
            }

            // Reset to defaults
            state.SetSettingsPanelState(SettingsPanelState.Off);
            state.Settings.Current.Viewer.Reset();
            // The current viewer settings are reset before the import, which can overwrite them
            // from the file.
            await DoTransfer(ActionState.Opening, ViewerStateType.Importing, async () =>
            {
                return await transfer.OpenFile(filename).ConfigureAwait(true);
            }).ConfigureAwait(true);
        }

        /// <summary>
        /// Each check shows its own message or dialog, so a failed check just returns. With the RD
        /// batch flag set, scans repeat until a scan fails or stop clears the flag.
        /// </summary>
        private async void Events_ScanPressed(object? sender, EventArgs e)
        {
            if (!await HandleUnsavedChanges(UnsavedChangesDialogType.Scan).ConfigureAwait(true))
            {
                return;
            }

            if (!await HandleLampLeverPosition().ConfigureAwait(true))
            {
                return;
            }

            if (!await CalibrateDialog.ShowIfNeeded(this, state).ConfigureAwait(true))
            {
                return;
            }

            if (state.Settings.RD.Batch)
            {
                await ScanBatch().ConfigureAwait(true);
            }
            else
            {
                await ScanOnce().ConfigureAwait(true);
            }
        }

        private async Task<bool> HandleScannerCommunicationError()
        {
            // Only CommunicationError blocks here; every other original status lets the caller go
            // on.
            if (await state.Scanner.GetOriginalStatus().ConfigureAwait(true) == OriginalStatusType.CommunicationError)
            {
                StyledMessageBox.Show(Properties.Resources.MainWindow_ScannerNotReadyCommunicationErrorText, Properties.Resources.MainWindow_ScannerNotReadyTitle);
                return false;
            }
            return true;
        }

        private async Task<bool> HandleLampLeverPosition()
        {
            // Check interlock with lamp lever position
            if (!await HandleScannerCommunicationError().ConfigureAwait(true))
            {
                return false;
            }

            if (!await state.Scanner.HasLampLeverPosition(state.Settings.Current.Task.Scan.Illumination.LampLeverPosition).ConfigureAwait(true))
            {
                StyledMessageBox.Show(Properties.Resources.MainWindow_WrongLampLeverPositionText,
                    Properties.Resources.MainWindow_WrongLampLeverPositionTitle);

                // On a mismatch the Illumination settings panel is opened and refreshed so the
                // user sees where the lamp lever setting lives.
                state.SetSettingsPanelState(SettingsPanelState.Illumination);
                state.Update.SendSettingsUpdated(UpdateType.Refresh);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false on any failure so that ScanBatch stops. Before transferring it closes the
        /// current scan, which clears memory, empties the viewer and restores default temporary
        /// settings, and then waits for the table to be ready, moving it left if a reload is
        /// needed.
        /// </summary>
        private async Task<bool> ScanOnce()
        {
            if (!DirectoryHelper.Check(this, state.Settings.Current.Task.OutputFile))
            {
                return false;
            }

            await DoCloseScan().ConfigureAwait(true);
            if (!await WaitForScannerReady(IsReadyOptions.None, TableMoveType.ToLeft).ConfigureAwait(true))
            {
                return false;
            }

            state.Settings.Current.Viewer.Reset();
            return await DoTransfer(ActionState.Scanning, ViewerStateType.Importing, transfer.Scan).ConfigureAwait(true);
        }

        /// <summary>
        /// Holds MovingTable while polling and always returns to Idle in finally. Ready returns
        /// true; ReloadNeeded moves the table and polls again after 100 ms; UserNeeded shows a
        /// message and returns false; Moving polls every 100 ms until ready or cancelled; any other
        /// status queries again at once. A cancellation during Task.Delay raises
        /// OperationCanceledException, which leaves through the finally.
        /// </summary>
        private async Task<bool> WaitForScannerReady(IsReadyOptions options, TableMoveType moveType, CancellationToken cancelToken = default)
        {
            ChangeState(ActionState.MovingTable);
            try
            {
                if (!await HandleScannerCommunicationError().ConfigureAwait(true))
                {
                    return false;
                }

                while (true)
                {
                    var readyStatus = await state.Scanner.GetReadyStatus(options).ConfigureAwait(true);
                    switch (readyStatus)
                    {
                        case ReadyStatusType.Ready:
                            return true;
                        case ReadyStatusType.ReloadNeeded:
                            if (!await state.Scanner.MoveTable(moveType, 0, cancelToken).ConfigureAwait(true))
                            {
                                return false;
                            }
                            await Task.Delay(TimeSpan.FromMilliseconds(100), cancelToken).ConfigureAwait(true);
                            continue;
                        case ReadyStatusType.UserNeeded:
                            StyledMessageBox.Show(Properties.Resources.MainWindow_ScannerNotReadyText,
                                Properties.Resources.MainWindow_ScannerNotReadyTitle);
                            return false;
                        case ReadyStatusType.Moving:
                            if (cancelToken.IsCancellationRequested)
                            {
                                return false;
                            }
                            break;
                        default:
                            continue;
                    }

                    await Task.Delay(TimeSpan.FromMilliseconds(100), cancelToken).ConfigureAwait(true);
                }
            }
            finally
            {
                ChangeState(ActionState.Idle);
            }
        }

        private async Task ScanBatch()
        {
            // HandleStopScanning clears the batch flag, so the loop ends after the scan in
            // progress.
            while (state.Settings.RD.Batch)
            {
                if (!await ScanOnce().ConfigureAwait(true))
                {
                    return;
                }

                // Between batch scans the loop waits on the scanner's own readiness wait, not the
                // table-moving version above.
                if (!await state.Scanner.WaitForScannerReady().ConfigureAwait(true))
                {
                    return;
                }
            }
        }

        private async void Events_StartOscilloscope(object? sender, EventArgs e)
        {
            var moveType = state.Settings.System.NeutralTablePosition.ToTableMoveType();
            // Unknown and moved statuses are also accepted here, and the table goes to the
            // configured neutral position instead of the left.
            if (!await WaitForScannerReady(IsReadyOptions.AllowUnknown | IsReadyOptions.AllowMoved, moveType).ConfigureAwait(true))
            {
                return;
            }

            // Make visible when being positioned, let tables start synchronized
            CenterPanel.SettingsPanel.PositionPanel.TransferStarting = true;
            // The Idle viewer state skips the memory clearing that an import does.
            await DoTransfer(ActionState.Oscilloscope, ViewerStateType.Idle, transfer.Oscilloscope).ConfigureAwait(true);
        }

        private async void Events_StopScanPressed(object? sender, EventArgs e)
        {
            await HandleStopScanning().ConfigureAwait(true);
        }

        /// <summary>
        /// Marks the stop first and ends batching so the overlay and stop button react at once,
        /// then stops the transfer. An email send is cancelled only through its own token, and only
        /// when the state is Emailing.
        /// </summary>
        private async Task HandleStopScanning()
        {
            state.StopPressed = true;
            state.Settings.RD.Batch = false;
            state.Update.SendSettingsUpdated(UpdateType.Refresh);
            UpdateStopButtonEnabling();
            await transfer.StopTransfer().ConfigureAwait(true);
            if (state.ActionState == ActionState.Emailing)
            {
                emailCancelTokenSource.Cancel();
            }
        }

        private async void Events_SavePressed(object? sender, EventArgs e)
        {
            await HandleSavePressed().ConfigureAwait(true);
        }

        /// <summary>
        /// Returns the save result, so a failed save during HandleUnsavedChanges stops the action
        /// that asked for it.
        /// </summary>
        private async Task<bool> HandleSavePressed()
        {
            return await DoTransfer(ActionState.Saving, ViewerStateType.Exporting, transfer.Save).ConfigureAwait(true);
        }

        private async void Events_PrintPressed(object? sender, EventArgs e)
        {
            // A false result means the print dialog was cancelled.
            if (!PrinterSettingsDialog.Show(this, state, transfer))
            {
                return;
            }

            state.SetSettingsPanelState(SettingsPanelState.Off);
            await DoTransfer(ActionState.Printing, ViewerStateType.Exporting, transfer.Print).ConfigureAwait(true);
        }

        private async void Events_EmailPressed(object? sender, EventArgs e)
        {
            if (!await HandleUnsavedChanges(UnsavedChangesDialogType.SendEmail).ConfigureAwait(true))
            {
                return;
            }

            if (!EmailSettingsDialog.Show(this, state))
            {
                return;
            }

            state.SetSettingsPanelState(SettingsPanelState.Off);
            // TryReset fails on a source that was already cancelled by a previous stop, so a new
            // one is created for this send.
            if (!emailCancelTokenSource.TryReset())
            {
                emailCancelTokenSource.Dispose();
                emailCancelTokenSource = new();
            }
            await DoTransfer(ActionState.Emailing, ViewerStateType.Exporting, async () =>
            {
                PipHelper.SendScanData(state.Settings, TELSALIA.Logic.TaskWrapper.TaskEngine.TransferSourceType.Email, "Email");
                return await EmailHelper.Send(state.Settings.SMTP, state.Settings.Temporary, emailCancelTokenSource.Token).ConfigureAwait(true);
            }).ConfigureAwait(true);
        }

        /// <summary>
        /// SaveAndProceed continues only when the save succeeds. An unknown dialog result is logged
        /// and treated as Cancel through goto case.
        /// </summary>
        private async Task<bool> HandleUnsavedChanges(UnsavedChangesDialogType dialogType)
        {
            var result = UnsavedChangesDialog.Show(dialogType, state);
            switch (result)
            {
                case UnsavedChangesDialogResult.SaveAndProceed:
                    return await HandleSavePressed().ConfigureAwait(true);
                case UnsavedChangesDialogResult.Proceed:
                    return true;
                case UnsavedChangesDialogResult.Cancel:
                    return false;
                default:
                    Log.WriteLine(Log.Level.Error, $"Unhandled state: {result}");
                    goto case UnsavedChangesDialogResult.Cancel;
            }
        }

        /// <summary>
        /// Resets StopPressed, enters the action state, waits for pending updates and sets the
        /// viewer to Importing, Exporting or Idle. For imports it also restores default temporary
        /// settings and clears memory, then runs func and turns its result into success. The
        /// finally always restores Idle.
        /// </summary>
        private async Task<bool> DoTransfer(ActionState action, ViewerStateType viewerState, Func<Task<CtxResult>> func)
        {
            state.StopPressed = false;
            var success = false;
            ChangeState(action);
            try
            {
                // Make sure other messages are handled / UI updates are completed
                await state.Update.WaitForUpdateWorkerDone().ConfigureAwait(true);

                // Set to Importing/Exporting when not cancelled to give user proper action
                await viewer.ChangeState(viewerState).ConfigureAwait(true);

                // Clear memory but not settings => trigger Update() with DetectionNeeded
                if (viewerState == ViewerStateType.Importing)
                {
                    // Start using current settings, to be overwritten by import
                    state.Settings.Temporary = TemporarySettings.Default;
                    // Clearing memory changes what the viewer shows, so the viewer state is set
                    // again afterwards to refresh the scan overlay.
                    await state.Task.ClearMemory().ConfigureAwait(true);

                    // To update ScanOverlay
                    await viewer.ChangeState(viewerState).ConfigureAwait(true);
                }

                var result = await func().ConfigureAwait(true);
                success = HandleTransferResult(result);
                return success;
            }
            finally
            {
                // A user stop counts as success here, so the viewer keeps its data and goes Idle
                // instead of being cleared. The returned value was already taken, though: a
                // stopped scan whose result is an error returns false (which ends a batch) yet
                // leaves the viewer Idle.
                success |= state.StopPressed;
                state.StopPressed = false;
                if (success)
                {
                    await viewer.ChangeState(ViewerStateType.Idle).ConfigureAwait(true);
                }
                else
                {
                    // A real failure, including an exception from func, clears memory and empties
                    // the viewer.
                    await state.Task.ClearMemory().ConfigureAwait(true);
                    await viewer.ChangeState(ViewerStateType.Empty).ConfigureAwait(true);
                }
                ChangeState(ActionState.Idle);
            }
        }

        /// <summary>
        /// OK results succeed. The no-image-data result and the disposed-object result built below
        /// are compared with == and also count as success without reporting. Any other result is
        /// reported through HandleErrorAsync on the GUI context and returns false.
        /// </summary>
        private bool HandleTransferResult(CtxResult result)
        {
            if (result.IsOK())
            {
                return true;
            }

            var noImageData = CtxLogicErrors.CreateCtxResult(CtxLogicErrors.CtxLogicErrorValue.NoImageData);

            // This error is legit, we closed the window
            var cancelledByUser = CtxResult.Create(
                ArtScanner.ClaseId.DataSRC_INIT,
                CtxCoreErrors.ObjectBeingDisposed,
                CtxErrorCategory.Disposed);
            if (result == noImageData || result == cancelledByUser)
            {
                return true;
            }

            result.HandleErrorAsync(state.Task, state.GuiContext);

            return false;
        }

        private void Update_DetectionNeeded(object? sender, EventArgs e)
        {
            // Detection runs only when an image is loaded and no action is in progress.
            if (state.Data.GetDataSize().IsEmpty || state.ActionState != ActionState.Idle)
            {
                return;
            }

            // Waits synchronously for the detection result on the calling thread.
            var result = transfer.Detect().Result;
            if (!result.IsOK())
            {
                result.HandleErrorAsync(state.Task, state.GuiContext);
            }
        }

        /// <summary>
        /// Leaves the window with no image: memory cleared, viewer Empty, default temporary
        /// settings and a reset of the update flags.
        /// </summary>
        private async Task DoCloseScan()
        {
            await state.Task.ClearMemory().ConfigureAwait(true);
            await viewer.ChangeState(ViewerStateType.Empty).ConfigureAwait(true);

            // Start with defaults for next image
            state.Settings.Temporary = TemporarySettings.Default;
            state.Update.Reset();
        }

        private async void Events_CloseImagePressed(object? sender, EventArgs e)
        {
            if (!await HandleUnsavedChanges(UnsavedChangesDialogType.CloseImage).ConfigureAwait(true))
            {
                return;
            }

            state.SetSettingsPanelState(SettingsPanelState.Off);
            // Pending updates finish before the scan is closed under them.
            await state.Update.WaitForUpdateWorkerDone().ConfigureAwait(true);
            await DoCloseScan().ConfigureAwait(true);
        }

        private async void Events_DeleteFilePressed(object? sender, EventArgs e)
        {
            // Make sure other messages are handled & CurrentFile.Path is up-to-date
            await state.Update.WaitForUpdateWorkerDone().ConfigureAwait(true);

            // The path must be read before DoCloseScan, which replaces the temporary settings that
            // hold CurrentFile.
            var deleteFile = state.Settings.Temporary.CurrentFile.Path;
            await DoCloseScan().ConfigureAwait(true);

            // The file is moved to the recycle bin instead of being deleted permanently.
            TELSALIA.Logic.IO.FileSystem.FileUtility.RecycleFile(deleteFile);
        }

        private async void Events_ShutDownPressed(object? sender, EventArgs e)
        {
            if (!await HandleUnsavedChanges(UnsavedChangesDialogType.Shutdown).ConfigureAwait(true))
            {
                return;
            }
            // Shutdown, close and sleep each first resolve unsaved changes, then pass the scanner
            // to ShutdownHelper.
            await ShutdownHelper.ShutdownWindows(state.Scanner).ConfigureAwait(true);
        }

        private async void Events_CloseProgramPressed(object? sender, EventArgs e)
        {
            if (!await HandleUnsavedChanges(UnsavedChangesDialogType.CloseProgram).ConfigureAwait(true))
            {
                return;
            }
            await ShutdownHelper.CloseProgram(state.Scanner).ConfigureAwait(true);
        }

        private async void Events_SleepPressed(object? sender, EventArgs e)
        {
            if (!await HandleUnsavedChanges(UnsavedChangesDialogType.Sleep).ConfigureAwait(true))
            {
                return;
            }
            await ShutdownHelper.SuspendWindows(state.Scanner).ConfigureAwait(true);
        }

        private async void StopButton_Click(object sender, RoutedEventArgs e)
        {
            await HandleStopScanning().ConfigureAwait(true);
        }

        /// <summary>
        /// F2 and F4 act only when the matching button is visible and enabled, as a mouse click
        /// would; F4 is the shortcut shown in the stop button's tooltip.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F2:
                    if (RightPanel.ScanButton.Visibility == Visibility.Visible && RightPanel.ScanButton.IsEnabled)
                    {
                        RightPanel.ScanButtonClick(this, new RoutedEventArgs());
                    }
                    break;
                case Key.F4:
                    if (StopButton.Visibility == Visibility.Visible && StopButton.IsEnabled)
                    {
                        StopButton_Click(this, new RoutedEventArgs());
                    }
                    break;
            }
        }
    }
}
