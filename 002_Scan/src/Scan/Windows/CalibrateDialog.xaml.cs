/*
 * Runs a modal scanner calibration wizard as a state machine driven by button clicks. The static
 * Show entry points check disk space, scanner state and startup flags, then open the dialog. Each
 * click handler sets calibrateState and calls Update, which maps the state to button states,
 * visibility and info text. Table moves are cancelled through moveTableCancellationTokenSource.
 * Calibration runs in NativeMethods.Calibrate, whose callbacks arrive off the GUI thread and are
 * marshalled through guiContext.Send into the shared errorTexts, cancel and progress fields, which
 * Update reads when the run reaches Done.
 */
using System;
using System.Collections.Concurrent;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Ctx.Errors;
using CtxLog;
using TELSALIA.Logic.IO.FileSystem;
using TELSALIA.Logic.TaskWrapper.ExtensionMethods;
using Scan.DataTypes;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.PInvoke.CalibrateLoader;
using Scan.PropertyInterface;
using Scan.Settings;
using Scan.State;

namespace Scan.Windows {
    /// <summary>
    /// Interaction logic for CalibrateDialog.xaml
    /// </summary>
    public partial class CalibrateDialog : IDisposable {
        /// <summary>
        /// Wizard steps in the order a run passes through them. Cancel, a failed table move or a
        /// calibration error can jump straight to Done.
        /// </summary>
        private enum CalibrateState {
            Initial = 0,
            MovingTableBeforeLoad,
            LoadCalibrationPlate,
            Calibrating,
            ReopenScanner,
            UnloadCalibrationPlate,
            MovingTableAfterUnload,
            Done
        }

        private readonly SharedState state;
        private readonly SynchronizationContext guiContext;
        /// <summary>
        /// Error messages from native callbacks and failed steps. A non-empty queue marks the run
        /// as failed for GetDoneText and the Restart button.
        /// </summary>
        private readonly ConcurrentQueue<string> errorTexts = new();
        private CalibrateState calibrateState;
        private ART_CALIBRATE_API_SETUP apiSetup = ART_CALIBRATE_API_SETUP.Default;
        /// <summary>
        /// Largest secondsRemains seen in this run. It is the 0% baseline for GetPercentText.
        /// </summary>
        private int secondsRemainsMax;
        private int secondsRemains;
        /// <summary>
        /// Shared by every table move in a run. It is replaced on restart because a cancelled
        /// source cannot be reset.
        /// </summary>
        private CancellationTokenSource moveTableCancellationTokenSource = new();
        /// <summary>
        /// Set by the Cancel button or by a missing IT8 reference file. Every later step checks it.
        /// </summary>
        private bool cancel;
        private bool IsCalibrationCancelledOrFailed => cancel || !errorTexts.IsEmpty;
        private readonly bool hasCalibration;

        private CalibrateDialog(SharedState sharedState, bool hasCalibration) {
            state = sharedState;
            // With no current context, the plain SynchronizationContext runs Send delegates
            // directly on the calling thread.
            guiContext = SynchronizationContext.Current ?? new SynchronizationContext();
            this.hasCalibration = hasCalibration;
            InitializeComponent();
            // The choice panel is hidden when no calibration exists. Pre-checking Full keeps the
            // Move Table button enabled and makes CreateSetup pick full calibration.
            if (!hasCalibration) {
                FullCalibrationRadioButton.IsChecked = true;
            }

            InitializeCalibrationPlatePositionImage();
        }

        /// <summary>
        /// Disposes the token source current at the time, which may be one created by a restart.
        /// </summary>
        public void Dispose() {
            moveTableCancellationTokenSource.Dispose();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns the dialog's result, with null mapped to false. It returns false without showing
        /// the dialog when the disk-space check declines or the calibration query fails.
        /// </summary>
        public static async Task<bool> Show(Window owner, SharedState state) {
            if (!LowDiskSpaceDialog.ShowIfNeeded(owner, PathHelper.GetPath(PathType.User))) {
                return false;
            }

            using RegionDisableScannerPolling disableScannerPollingRegion = new(state.ScannerPolling);

            // The Calibration startup flag is cleared and saved before the dialog opens, so
            // ShowOnce will not show it again even if this run is cancelled.
            state.Settings.System.StartupDialogs &= ~StartupDialogType.Calibration;
            state.Settings.System.Serialize();

            (CtxResult ctxResult, bool hasCalibration) = await state.Scanner
                .HasCalibration(state.Settings.Current.Task.Scan.Illumination.Mode)
                .ConfigureAwait(true);
            if (!ctxResult.IsOK()) {
                ctxResult.HandleErrorAsync(state.Task, state.GuiContext);
                return false;
            }

            using CalibrateDialog dialog = new CalibrateDialog(state, hasCalibration) { Owner = owner };
            return dialog.ShowDialogWithDisabledMainWindow()
                   ?? false;
        }

        /// <summary>
        /// Shows the dialog only for a real scanner while the Calibration startup flag is still
        /// set.
        /// </summary>
        public static async Task<bool> ShowOnce(Window owner, SharedState state) {
            if (state.Scanner.IsDemoScanner
                || !state.Settings.System.StartupDialogs.HasFlag(StartupDialogType.Calibration)) {
                return false;
            }

            return await Show(owner, state).ConfigureAwait(true);
        }

        /// <summary>
        /// Returns true only when a calibration already exists for the current illumination mode.
        /// Otherwise it offers to calibrate and returns false whether or not the dialog was shown
        /// or succeeded.
        /// </summary>
        public static async Task<bool> ShowIfNeeded(Window owner, SharedState state) {
            (CtxResult ctxResult, bool hasCalibration) = await state.Scanner.HasCalibration(state.Settings.Current.Task.Scan.Illumination.Mode).ConfigureAwait(true);
            if (!ctxResult.IsOK()) {
                ctxResult.HandleErrorAsync(state.Task, state.GuiContext);
                return false;
            }

            if (hasCalibration) {
                return true;
            }

            Log.WriteLine(Log.Level.Trace, $"Calibration needed, Illumination.Mode: {state.Settings.Current.Task.Scan.Illumination.Mode}");
            // Sets the button captions just before the message box, so OK reads Calibrate and
            // Cancel reads Close.
            StyledMessageBox.OneTimeButtonTexts = new CustomButtonTexts() {
                OK = Properties.Resources.Button_Calibrate,
                Cancel = Properties.Resources.Button_Close
            };
            if (StyledMessageBox.Show(Properties.Resources.MainWindow_CalibrationNeededText, Properties.Resources.MainWindow_CalibrationNeededTitle, MessageBoxButton.OKCancel) == MessageBoxResult.OK) {
                await Show(owner, state).ConfigureAwait(true);
            }

            return false;
        }

        /// <summary>
        /// Picks the plate-placement illustration by install skin and loads it from the
        /// application's pack resources. It is skipped in the designer.
        /// </summary>
        private void InitializeCalibrationPlatePositionImage() {
            if (this.InDesignMode()) {
                return;
            }

            string resourceName = InstallSettings.Skin == SkinType.Belmetor ? "Calibration-illustration_ctx.png" : "Calibration-illustration_clt.png";
            string sourceUri = $"pack://application:,,,/Resources/{resourceName}";
            CalibrationPlatePositionImage.Source = new BitmapImage(new Uri(sourceUri));
        }

        /// <summary>
        /// Centers the window on its owner and draws the Initial state.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            Owner.Center(this);
            Update();
        }

        /// <summary>
        /// Cancel takes priority over errors. A cancelled run shows the cancelled text even if
        /// errors were queued, and only a run with neither shows success.
        /// </summary>
        private string GetDoneText() {
            if (cancel) {
                return Properties.Resources.CalibrateDialog_CalibrationCancelled;
            }

            if (!errorTexts.IsEmpty) {
                return Properties.Resources.CalibrateDialog_CalibrationFailed + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, errorTexts);
            }

            return Properties.Resources.CalibrateDialog_CalibrationSuccessful;
        }

        /// <summary>
        /// Worked example: max 200 and remaining 50 give (150 * 100) / 200 = 75, shown as "75%".
        /// Before any progress callback, max is 0 and the text is empty.
        /// </summary>
        private string GetPercentText() {
            if (secondsRemainsMax <= 0) {
                return "";
            }

            if (secondsRemains == 0) {
                return "100%";
            }

            // Convert.ToInt32 rounds to the nearest integer, so max 1000 and remaining 1 give
            // 99.9, which rounds to 100. The 99 cap keeps "100%" reserved for a remaining time of
            // exactly zero.
            float completed = (secondsRemainsMax - secondsRemains) * 100.0f / secondsRemainsMax;
            int percent = Math.Min(99, Convert.ToInt32(completed));
            return $"{percent}%";
        }

        /// <summary>
        /// Sets every control for the current state; each case sets all of them, so none keeps a
        /// value from an earlier state. Progress and radio-button callers pass logState false, so
        /// those repeated redraws write no trace line.
        /// </summary>
        private void Update(bool logState = true) {
            if (logState) {
                Log.WriteLine(Log.Level.Trace, $"calibrateState: {calibrateState}");
            }

            switch (calibrateState) {
                case CalibrateState.Initial:
                    // Move Table stays disabled until one calibration type is checked.
                    bool isAnyChoiceSelected = (FullCalibrationRadioButton.IsChecked ?? false) || (MechanicalCalibrationRadioButton.IsChecked ?? false);
                    CalibrationChoiceStackPanel.Visibility = hasCalibration ? Visibility.Visible : Visibility.Hidden;
                    CalibrationPlatePositionImage.Visibility = Visibility.Hidden;
                    MoveTableButton.SetButtonState(isAnyChoiceSelected ? ButtonState.Primary : ButtonState.Disabled);
                    CalibrateButton.SetButtonState(ButtonState.Collapsed);
                    CancelButton.SetButtonState(ButtonState.Collapsed);
                    CloseButton.SetButtonState(ButtonState.Secondary);
                    RestartCalibrationButton.SetButtonState(ButtonState.Collapsed);
                    InfoTextBox.Text = Properties.Resources.CalibrateDialog_NotStartedText;
                    break;
                case CalibrateState.MovingTableBeforeLoad:
                case CalibrateState.MovingTableAfterUnload:
                    CalibrationChoiceStackPanel.Visibility = Visibility.Hidden;
                    CalibrationPlatePositionImage.Visibility = Visibility.Hidden;
                    MoveTableButton.SetButtonState(ButtonState.Collapsed);
                    CalibrateButton.SetButtonState(ButtonState.Collapsed);
                    // Once a move is cancelled, Cancel is disabled until the move returns.
                    CancelButton.SetButtonState(moveTableCancellationTokenSource.IsCancellationRequested ? ButtonState.Disabled : ButtonState.Enabled);
                    CloseButton.SetButtonState(ButtonState.Collapsed);
                    RestartCalibrationButton.SetButtonState(ButtonState.Collapsed);
                    InfoTextBox.Text = Properties.Resources.CalibrateDialog_MovingTableText;
                    break;
                case CalibrateState.LoadCalibrationPlate:
                    CalibrationChoiceStackPanel.Visibility = Visibility.Hidden;
                    CalibrationPlatePositionImage.Visibility = Visibility.Visible;
                    MoveTableButton.SetButtonState(ButtonState.Collapsed);
                    CalibrateButton.SetButtonState(ButtonState.Primary);
                    CancelButton.SetButtonState(ButtonState.Secondary);
                    CloseButton.SetButtonState(ButtonState.Collapsed);
                    RestartCalibrationButton.SetButtonState(ButtonState.Collapsed);
                    InfoTextBox.Text = Properties.Resources.CalibrateDialog_LoadPaperText;
                    break;
                case CalibrateState.Calibrating:
                    CalibrationChoiceStackPanel.Visibility = Visibility.Hidden;
                    CalibrationPlatePositionImage.Visibility = Visibility.Hidden;
                    MoveTableButton.SetButtonState(ButtonState.Collapsed);
                    CalibrateButton.SetButtonState(ButtonState.Collapsed);
                    // Cancel stays disabled after it has been pressed once while
                    // NativeMethods.Cancel takes effect.
                    CancelButton.SetButtonState(cancel ? ButtonState.Disabled : ButtonState.Enabled);
                    CloseButton.SetButtonState(ButtonState.Collapsed);
                    RestartCalibrationButton.SetButtonState(ButtonState.Collapsed);
                    InfoTextBox.Text = Properties.Resources.CalibrateDialog_Calibrating + Environment.NewLine + Environment.NewLine + GetPercentText();
                    break;
                case CalibrateState.ReopenScanner:
                    CalibrationChoiceStackPanel.Visibility = Visibility.Hidden;
                    CalibrationPlatePositionImage.Visibility = Visibility.Hidden;
                    MoveTableButton.SetButtonState(ButtonState.Collapsed);
                    CalibrateButton.SetButtonState(ButtonState.Collapsed);
                    CancelButton.SetButtonState(ButtonState.Disabled);
                    CloseButton.SetButtonState(ButtonState.Collapsed);
                    RestartCalibrationButton.SetButtonState(ButtonState.Collapsed);
                    InfoTextBox.Text = Properties.Resources.CalibrateDialog_ReopenScannerText;
                    break;
                case CalibrateState.UnloadCalibrationPlate:
                    CalibrationChoiceStackPanel.Visibility = Visibility.Hidden;
                    CalibrationPlatePositionImage.Visibility = Visibility.Hidden;
                    // In this state Move Table sends the table to the configured neutral position
                    // and then finishes the run.
                    MoveTableButton.SetButtonState(ButtonState.Primary);
                    CalibrateButton.SetButtonState(ButtonState.Collapsed);
                    CancelButton.SetButtonState(ButtonState.Secondary);
                    CloseButton.SetButtonState(ButtonState.Collapsed);
                    RestartCalibrationButton.SetButtonState(ButtonState.Collapsed);
                    InfoTextBox.Text = Properties.Resources.CalibrateDialog_UnloadPaperText;
                    break;
                case CalibrateState.Done:
                    CalibrationChoiceStackPanel.Visibility = Visibility.Hidden;
                    CalibrationPlatePositionImage.Visibility = Visibility.Hidden;
                    MoveTableButton.SetButtonState(ButtonState.Collapsed);
                    CalibrateButton.SetButtonState(ButtonState.Collapsed);
                    CancelButton.SetButtonState(ButtonState.Collapsed);
                    CloseButton.SetButtonState(ButtonState.Primary);
                    // Restart is offered only after a cancelled or failed run.
                    RestartCalibrationButton.SetButtonState(IsCalibrationCancelledOrFailed ? ButtonState.Enabled : ButtonState.Collapsed);
                    InfoTextBox.Text = GetDoneText();
                    break;
                default:
                    Log.WriteLine(Log.Level.Error, $"Unknown state: {calibrateState}");
                    break;
            }
        }

        /// <summary>
        /// Builds the native setup from defaults. The log path is the user calibration folder,
        /// which MoveTableButton_Click empties first and MoveFailedCalibration moves aside on
        /// errors.
        /// </summary>
        private ART_CALIBRATE_API_SETUP CreateSetup(IlluminationMode mode) {
            ART_CALIBRATE_API_SETUP setup = ART_CALIBRATE_API_SETUP.Default;
            setup.iniPath = "";
            setup.logPath = PathHelper.CalibrationPath(PathType.User);
            setup.taskSection = "";
            setup.additionalText = $"Calling Exe: {PathHelper.ProgramName()}, buildNr: {InstallSettings.Build}";
            setup.scanner = state.Scanner.CurrentScannerHandle;

            // Binds the native callbacks to this instance, so the callbacks below see this
            // dialog's fields.
            setup.ErrorOccurred = OnErrorOccurred;
            setup.ProgressChanged = OnProgressChanged;
            setup.ChangeSheetNeeded = OnChangeSheetNeeded;
            setup.It8ReferenceNeeded = OnIt8ReferenceNeeded;
            setup.WarmingUpChanged = OnWarmingUpChanged;
            setup.ShowCameraLayoutGraph = OnShowCameraLayoutGraph;

            setup.caller = IntPtr.Zero;

            // Picks Mechanical only when that radio button is checked. Otherwise it uses Full,
            // including when no calibration existed and the choice panel was hidden.
            setup.mode = MechanicalCalibrationRadioButton.IsChecked ?? false ? ApiMode.MechanicalCalibration : ApiMode.FullCalibration;

            setup.lightCycleMode = mode.ToTask();
            setup.reserveScanner = true;
            setup.keepFolder = true;
            return setup;
        }

        /// <summary>
        /// Waits five seconds in place of a real move for the demo scanner. It returns false if
        /// cancelled during the wait.
        /// </summary>
        private static async Task<bool> EmulateMoveTable(CancellationToken cancelToken) {
            try {
                await Task.Delay(TimeSpan.FromSeconds(5), cancelToken).ConfigureAwait(true);
            } catch (TaskCanceledException) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns whether the move succeeded. If cancellation was requested, the finally block
        /// moves the table to the middle without the token, and this happens even when the move
        /// throws.
        /// </summary>
        private async Task<bool> MoveTableTo(ScannerInterface scanner, TableMoveType toPosition) {
            try {
                if (scanner.IsDemoScanner) {
                    return await EmulateMoveTable(moveTableCancellationTokenSource.Token).ConfigureAwait(true);
                }

                return await scanner.MoveTable(toPosition, cancellationToken: moveTableCancellationTokenSource.Token).ConfigureAwait(true);
            } finally {
                if (moveTableCancellationTokenSource.Token.IsCancellationRequested) {
                    await state.Scanner.MoveTable(TableMoveType.ToMiddle, 0).ConfigureAwait(true);
                }
            }
        }

        /// <summary>
        /// Handles the two states that move the table. Initial empties the calibration folder,
        /// moves to the middle, then goes to LoadCalibrationPlate. UnloadCalibrationPlate moves to
        /// the neutral position, then goes to Done. Clicks in any other state are ignored.
        /// </summary>
        private async void MoveTableButton_Click(object sender, RoutedEventArgs e) {
            if (state == null) {
                return;
            }

            CalibrateState stateWhenDone;
            TableMoveType whereTo;
            switch (calibrateState) {
                case CalibrateState.Initial:
                    FileUtility.CleanFolder(PathHelper.CalibrationPath(PathType.User));
                    calibrateState = CalibrateState.MovingTableBeforeLoad;
                    stateWhenDone = CalibrateState.LoadCalibrationPlate;
                    whereTo = TableMoveType.ToMiddle;
                    break;
                case CalibrateState.UnloadCalibrationPlate:
                    calibrateState = CalibrateState.MovingTableAfterUnload;
                    stateWhenDone = CalibrateState.Done;
                    whereTo = state.Settings.System.NeutralTablePosition.ToTableMoveType();
                    break;
                default:
                    return;
            }

            Update();

            // A failed move or a set cancel flag ends the run. The queued text shows only when
            // cancel is unset, because GetDoneText reports a cancelled run as cancelled.
            if (await MoveTableTo(state.Scanner, whereTo).ConfigureAwait(true) && !cancel) {
                calibrateState = stateWhenDone;
            } else {
                string text = CtxLogicErrors.CreateCtxResult(CtxLogicErrors.CtxLogicErrorValue.Cancel).FormatText(Properties.Resources.CalibrateDialog_LoadPaperFailedText, false);
                errorTexts.Enqueue(text);
                calibrateState = CalibrateState.Done;
            }

            Update();
        }

        /// <summary>
        /// Runs calibration, then always reopens the scanner. A false return means calibration
        /// could not start, and the run goes straight to Done. Otherwise errors queued by
        /// OnErrorOccurred during the run decide whether the output folder is moved aside and
        /// whether the plate-unload step is skipped.
        /// </summary>
        private async void CalibrateButton_Click(object sender, RoutedEventArgs e) {
            calibrateState = CalibrateState.Calibrating;
            Update();

            apiSetup = CreateSetup(state.Settings.Current.Task.Scan.Illumination.Mode);
            if (!await NativeMethods.Calibrate(state.Scanner, apiSetup).ConfigureAwait(true)) {
                errorTexts.Enqueue(Properties.Resources.CalibrateDialog_StartCalibrationFailedText);

                Log.WriteLine(Log.Level.Error, "error: " + Properties.Resources.CalibrateDialog_StartCalibrationFailedText);
                calibrateState = CalibrateState.Done;
                Update();
                return;
            }

            if (!errorTexts.IsEmpty) {
                MoveFailedCalibration();
            }

            // The scanner is reopened before any Done transition, so it runs whether calibration
            // succeeded, failed or was cancelled.
            await ReopenScanner().ConfigureAwait(true);
            if (cancel || !errorTexts.IsEmpty) {
                calibrateState = CalibrateState.Done;
                Update();
                return;
            }

            await UnloadCalibrationPlate().ConfigureAwait(true);
        }

        /// <summary>
        /// Replaces any previous failed-calibration folder with the current calibration output.
        /// </summary>
        private static void MoveFailedCalibration() {
            Log.WriteLine(Log.Level.Trace, "Enter");
            string source = PathHelper.CalibrationPath(PathType.User);
            string destination = PathHelper.CalibrationFailedPath(PathType.User);
            FileUtility.RemoveFolder(destination, true);
            FileUtility.MoveOrCopyFolder(source, destination);
        }

        private async Task ReopenScanner() {
            calibrateState = CalibrateState.ReopenScanner;
            Update();
            await state.Scanner.ReopenScanner(this, state).ConfigureAwait(true);
        }

        /// <summary>
        /// Moves the bridge and then the table to the middle, so the plate can be removed. The
        /// state then waits for the user to press Move Table.
        /// </summary>
        private async Task UnloadCalibrationPlate() {
            await state.Scanner.MoveBridge(BridgeMoveType.ToPosition, 0, 2).ConfigureAwait(true);
            await MoveTableTo(state.Scanner, TableMoveType.ToMiddle).ConfigureAwait(true);
            calibrateState = CalibrateState.UnloadCalibrationPlate;
            Update();
        }

        /// <summary>
        /// Sets cancel first, so flows already awaiting a move or calibration see it when they
        /// resume. In the moving and calibrating states this handler only signals cancellation; the
        /// awaiting click handler moves the state to Done.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e) {
            cancel = true;
            switch(calibrateState) {
                case CalibrateState.Initial:
                case CalibrateState.LoadCalibrationPlate:
                case CalibrateState.Done:
                    calibrateState = CalibrateState.Done;
                    break;
                case CalibrateState.MovingTableBeforeLoad:
                case CalibrateState.MovingTableAfterUnload:
                    moveTableCancellationTokenSource.Cancel();
                    break;
                case CalibrateState.Calibrating:
                    NativeMethods.Cancel();
                    break;
                // ReopenScanner and UnloadCalibrationPlate land here; they are logged and the run
                // ends in Done.
                default:
                    Log.WriteLine(Log.Level.Error, $"Unknown state: {calibrateState}");
                    calibrateState = CalibrateState.Done;
                    break;
            }
            Update();
        }

        /// <summary>
        /// Send blocks the native thread until the error is queued on the GUI thread. Cancel
        /// results are dropped, because a user cancel is already reported through the cancel flag.
        /// </summary>
        private void OnErrorOccurred(IntPtr caller, UInt32 ctxResultCode) {
            // called not from GUI thread
            guiContext.Send(_ => {
                Log.WriteLine(Log.Level.Error, $"ctxResultCode: {ctxResultCode}");
                CtxResult ctxResult = new(ctxResultCode);
                if (ctxResult.IsCancel()) {
                    return;
                }

                string errorText = state.Scanner.GetErrorMessage(ctxResult.Code);
                errorTexts.Enqueue(ctxResult.FormatText(errorText, true));
            }, null);
        }

        /// <summary>
        /// The first report sets the maximum, so progress starts at 0%. A later larger value raises
        /// the maximum and lowers the shown percentage.
        /// </summary>
        private void OnProgressChanged(IntPtr caller, int secondsRemains) {
            // called not from GUI thread
            guiContext.Send(_ => {
                this.secondsRemains = secondsRemains;
                secondsRemainsMax = Math.Max(secondsRemainsMax, secondsRemains);
                Update(logState: false);
            }, null);
        }

        /// <summary>
        /// Logs on the GUI thread and returns false to the native caller for every sheet request.
        /// </summary>
        private bool OnChangeSheetNeeded(IntPtr caller, int sheet) {
            guiContext.Send(_ => {
                Log.WriteLine(Log.Level.Error, "Not implemented");
            }, null);
            return false;
        }

        /// <summary>
        /// Returns the resolved path even when the file is missing. In that case it sets cancel, so
        /// the run ends as cancelled once calibration returns.
        /// </summary>
        private StringBuilder OnIt8ReferenceNeeded(IntPtr caller, StringBuilder it8Name) {
            Log.WriteLine(Log.Level.Trace, $"Requested: {it8Name}");
            StringBuilder it8Path = OnIt8ReferenceNeededHelper(it8Name);
            bool exists = FileUtility.FileExists(it8Path.ToString());
            if (!exists) {
                cancel = true;
            }
            Log.WriteLine(Log.Level.Trace, $"Path: {it8Path}, Exists: {exists}");

            return it8Path;
        }

        /// <summary>
        /// Search order is the predefined IT8 folder, then the user IT8 folder, then a GUI-thread
        /// dialog that the user path is passed to. After the dialog the user path is returned
        /// whether or not the file now exists.
        /// </summary>
        private StringBuilder OnIt8ReferenceNeededHelper(StringBuilder it8Name) {
            string pathPredefined = System.IO.Path.Combine(PathHelper.It8Path(PathType.Predefined), it8Name.ToString());
            if (FileUtility.FileExists(pathPredefined)) {
                return new StringBuilder(pathPredefined);
            }
            Log.WriteLine(Log.Level.Trace, "Not found: " + pathPredefined);

            string pathUser = System.IO.Path.Combine(PathHelper.It8Path(PathType.User), it8Name.ToString());
            if (FileUtility.FileExists(pathUser)) {
                return new StringBuilder(pathUser);
            }
            Log.WriteLine(Log.Level.Trace, "Not found: " + pathUser);

            guiContext.Send(o => {
                FindIt8ReferenceDialog.Show(this, it8Name.ToString(), pathUser);
                if (!FileUtility.FileExists(pathUser)) {
                    Log.WriteLine(Log.Level.Trace, "Not found: " + pathUser);
                }
            }, null);

            return new StringBuilder(pathUser);
        }

        /// <summary>
        /// Warm-up countdowns are only logged; they do not change progress or UI.
        /// </summary>
        private void OnWarmingUpChanged(IntPtr caller, int secondsRemains) {
            guiContext.Send(_ => {
                Log.WriteLine(Log.Level.Trace, $"secondsRemains: {secondsRemains}");
            }, null);
        }

        private void OnShowCameraLayoutGraph(IntPtr caller) { }

        private void CloseButton_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        /// <summary>
        /// Clears all per-run state (setup, progress, cancel flag, errors) and uses a fresh token
        /// source. The calibration-type radio buttons keep their last selection.
        /// </summary>
        private void RestartCalibrationButton_Click(object sender, RoutedEventArgs e) {
            apiSetup = ART_CALIBRATE_API_SETUP.Default;
            secondsRemains = 0;
            secondsRemainsMax = 0;
            moveTableCancellationTokenSource.Dispose();
            moveTableCancellationTokenSource = new CancellationTokenSource();
            cancel = false;
            errorTexts.Clear();

            calibrateState = CalibrateState.Initial;
            Update();
        }

        /// <summary>
        /// Redraws so the Move Table button's enabled state follows the new selection.
        /// </summary>
        private void FullCalibrationRadioButton_Checked(object sender, RoutedEventArgs e) {
            Update(logState: false);
        }

        private void MechanicalCalibrationRadioButton_Checked(object sender, RoutedEventArgs e) {
            Update(logState: false);
        }
    }
}
