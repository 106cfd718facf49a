/*
 * A modal WPF dialog that guides a table alignment measurement. On load it polls the lamp lever
 * position every 100 ms. When the reported position is UpUp, or a demo countdown runs out, it
 * moves from CheckLampLevers to Idle. Measure moves the bridge, runs the native table alignment
 * routine and stores its result. Update then redraws the buttons, info text, arrow image and
 * distance labels from dialogState, measurement and cancel together. Close moves the table to the
 * configured neutral position and returns whether the measurement succeeded, while a demo scanner
 * cycles through canned results every 5 seconds.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using CtxLog;
using TELSALIA.Logic.IO.FileSystem;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.Plugins.Scanner.Base.DataTypes.Enums;
using Scan.PInvoke.CalibrateLoader;
using Scan.State;

namespace Scan.Windows
{
    public partial class TableAlignmentDialog
    {
        /// <summary>
        /// The three phases Update can draw. The dialog starts in CheckLampLevers because it is the
        /// first member and therefore the default value of the dialogState field.
        /// </summary>
        private enum DialogState
        {
            CheckLampLevers, Idle, Running
        }

        /// <summary>
        /// The arrow drawn for one side of the table. Off means that side is within limits or there
        /// is no usable measurement.
        /// </summary>
        private enum ArrowDirection
        {
            Off, Up, Down
        }

        /// <summary>
        /// Its interval and Tick handler are set in Window_Loaded. It stops once the levers are in
        /// position, or when the window closes.
        /// </summary>
        private readonly DispatcherTimer checkLampLeverPositionsTimer = new DispatcherTimer();
        /// <summary>
        /// Used only with a demo scanner. It starts after a demo measurement and stops when a new
        /// measurement begins or the window closes.
        /// </summary>
        private readonly DispatcherTimer rotateFakeResultTimer = new DispatcherTimer();
        private readonly SharedState state;
        private DialogState dialogState;
        /// <summary>
        /// Demo countdown for the lever check. Values 50 down to 1 each return early, so the 51st
        /// check succeeds. That is about 5 seconds at the 100 ms poll rate.
        /// </summary>
        private int demoLampLeverTest = 50;
        /// <summary>
        /// Stays null until the first measurement finishes, which lets GetInfoText tell "not
        /// started" apart from a real result.
        /// </summary>
        private ART_CALIBRATE_API_TABLE_ALIGNMENT_RESULT? measurement;
        /// <summary>
        /// Set by Cancel and cleared at the start of each measurement. While it is set, IsSuccess
        /// is false and the info text reports cancellation.
        /// </summary>
        private bool cancel;
        private readonly Brush imageBackgroundBrush;
        private readonly Brush warningBrush;
        /// <summary>
        /// Position in the FakeDemoResult sequence. It is post-incremented on each call.
        /// </summary>
        private int fakeDemoResultState;

        /// <summary>
        /// Only Show creates the dialog. The grid background defined in XAML is captured here so
        /// Update can restore it after showing the warning brush.
        /// </summary>
        private TableAlignmentDialog(SharedState sharedState)
        {
            this.state = sharedState;
            InitializeComponent();
            this.imageBackgroundBrush = this.ImageGrid.Background;
            this.warningBrush = ResourceHelper.WarningBrush;

            this.rotateFakeResultTimer.Interval = TimeSpan.FromSeconds(5);
            this.rotateFakeResultTimer.Tick += this.RotateFakeResultTimer_Tick;
        }

        /// <summary>
        /// Returns false without opening the dialog if LowDiskSpaceDialog.ShowIfNeeded returns
        /// false for the user path. A null dialog result also maps to false.
        /// </summary>
        public static bool Show(Window owner, SharedState state)
        {
            if (!LowDiskSpaceDialog.ShowIfNeeded(owner, PathHelper.GetPath(PathType.User)))
            {
                return false;
            }

            // Scanner polling stays disabled for as long as the modal dialog is open, and the
            // using block restores it afterwards.
            using (new RegionDisableScannerPolling(state.ScannerPolling))
            {
                return new TableAlignmentDialog(state)
                {
                    Owner = owner
                }.ShowDialogWithDisabledMainWindow() ?? false;
            }
        }

        /// <summary>
        /// Shows the dialog at most once as a startup step. It is skipped for demo scanners and
        /// when the TableAlignment startup flag is already cleared.
        /// </summary>
        public static bool ShowOnce(Window owner, SharedState state)
        {
            if (state.Scanner.IsDemoScanner)
            {
                return false;
            }

            if (!state.Settings.System.StartupDialogs.HasFlag(StartupDialogType.TableAlignment))
            {
                return false;
            }

            // The flag is cleared and saved before the dialog opens. So the dialog will not
            // reappear even if this run is closed without success.
            state.Settings.System.StartupDialogs &= ~StartupDialogType.TableAlignment;
            state.Settings.System.Serialize();

            return Show(owner, state);
        }

        /// <summary>
        /// Picks the image for the left and right arrows plus a skin suffix. For example, left Up
        /// and right Down with a skin other than Lorbevik loads
        /// "Table-alignment-test_Up-Down_ctx.png". Any unmatched value falls back to the plain test
        /// image.
        /// </summary>
        private void SelectTableAlignmentImage(ArrowDirection leftArrow, ArrowDirection rightArrow)
        {
            // In the designer it returns without touching the image.
            if (this.InDesignMode())
            {
                return;
            }

            var skinPostFix = Scan.Settings.InstallSettings.Skin == Scan.DataTypes.Enums.SkinType.Lorbevik
                ? "_clt.png"
                : "_ctx.png";

            string fileName;
            switch (leftArrow)
            {
                case ArrowDirection.Off:
                    switch (rightArrow)
                    {
                        case ArrowDirection.Off:
                            fileName = "Table-alignment-test" + skinPostFix;
                            break;
                        case ArrowDirection.Up:
                            fileName = "Table-alignment-test_No-Up" + skinPostFix;
                            break;
                        case ArrowDirection.Down:
                            fileName = "Table-alignment-test_No-Down" + skinPostFix;
                            break;
                        default:
                            fileName = "Table-alignment-test" + skinPostFix;
                            break;
                    }
                    break;
                case ArrowDirection.Up:
                    switch (rightArrow)
                    {
                        case ArrowDirection.Off:
                            fileName = "Table-alignment-test_Up-no" + skinPostFix;
                            break;
                        case ArrowDirection.Up:
                            fileName = "Table-alignment-test_Up-Up" + skinPostFix;
                            break;
                        case ArrowDirection.Down:
                            fileName = "Table-alignment-test_Up-Down" + skinPostFix;
                            break;
                        default:
                            fileName = "Table-alignment-test" + skinPostFix;
                            break;
                    }
                    break;
                case ArrowDirection.Down:
                    switch (rightArrow)
                    {
                        case ArrowDirection.Off:
                            fileName = "Table-alignment-test_Down-no" + skinPostFix;
                            break;
                        case ArrowDirection.Up:
                            fileName = "Table-alignment-test_Down-Up" + skinPostFix;
                            break;
                        case ArrowDirection.Down:
                            fileName = "Table-alignment-test_Down-Down" + skinPostFix;
                            break;
                        default:
                            fileName = "Table-alignment-test" + skinPostFix;
                            break;
                    }
                    break;
                default:
                    fileName = "Table-alignment-test" + skinPostFix;
                    break;
            }

            // The name is resolved as a pack URI into the application's embedded Resources folder.
            var imagePath = "pack://application:,,,/Resources/" + fileName;
            this.TableAlignmentImage.Source = new BitmapImage(new Uri(imagePath, UriKind.Absolute));
        }

        /// <summary>
        /// Each side fills only the label that matches its arrow and clears the other one. The text
        /// itself is empty unless the measurement is valid and that side is out of limits. An
        /// unknown direction is logged, and then both labels of that side are cleared.
        /// </summary>
        private void ChangeDistanceTexts(ArrowDirection leftArrow, ArrowDirection rightArrow)
        {
            var leftDistanceText = GetLeftDistanceText();
            switch (leftArrow)
            {
                case ArrowDirection.Off:
                    this.LeftUpDistanceLabel.Text = "";
                    this.LeftDownDistanceLabel.Text = "";
                    break;
                case ArrowDirection.Up:
                    this.LeftUpDistanceLabel.Text = leftDistanceText;
                    this.LeftDownDistanceLabel.Text = "";
                    break;
                case ArrowDirection.Down:
                    this.LeftUpDistanceLabel.Text = "";
                    this.LeftDownDistanceLabel.Text = leftDistanceText;
                    break;
                default:
                    Log.WriteLine(Log.Level.Error, $"Invalid rightArrow: {leftArrow}");
                    goto case ArrowDirection.Off;
            }

            var rightDistanceText = GetRightDistanceText();
            switch (rightArrow)
            {
                case ArrowDirection.Off:
                    this.RightUpDistanceLabel.Text = "";
                    this.RightDownDistanceLabel.Text = "";
                    break;
                case ArrowDirection.Up:
                    this.RightUpDistanceLabel.Text = rightDistanceText;
                    this.RightDownDistanceLabel.Text = "";
                    break;
                case ArrowDirection.Down:
                    this.RightUpDistanceLabel.Text = "";
                    this.RightDownDistanceLabel.Text = rightDistanceText;
                    break;
                default:
                    Log.WriteLine(Log.Level.Error, $"Invalid rightArrow: {rightArrow}");
                    goto case ArrowDirection.Off;
            }
        }

        /// <summary>
        /// Centers the dialog on its owner and starts the 100 ms poll. It also checks once
        /// immediately, so a correct lever position needs no wait for the first tick. The final
        /// Update draws whichever state that check left.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Owner.Center(this);

            this.checkLampLeverPositionsTimer.Interval = TimeSpan.FromMilliseconds(100);
            // Each tick starts its own asynchronous check. A tick does not wait for the previous
            // check to finish.
            this.checkLampLeverPositionsTimer.Tick += async (_, _) => await this.CheckLampLeverPositions().ConfigureAwait(true);
            this.checkLampLeverPositionsTimer.Start();
            await this.CheckLampLeverPositions().ConfigureAwait(true);

            this.Update();
        }

        /// <summary>
        /// Returns early while the levers are not ready. Once ready, it stops the poll, switches to
        /// Idle and redraws.
        /// </summary>
        private async Task CheckLampLeverPositions()
        {
            if (this.state.Scanner.IsDemoScanner)
            {
                if (this.demoLampLeverTest-- > 0)
                {
                    return;
                }
            }
            else
            {
                var lampLeverPosition = await this.state.Scanner.GetLampLeverPosition().ConfigureAwait(true);
                // Only UpUp counts as ready. Every other position keeps the dialog in
                // CheckLampLevers.
                if (lampLeverPosition != LampLeverPosition.UpUp)
                {
                    return;
                }
            }

            this.checkLampLeverPositionsTimer.Stop();
            this.dialogState = DialogState.Idle;
            this.Update();
        }

        /// <summary>
        /// The only place where controls are changed from state. Handlers change dialogState,
        /// measurement or cancel first, then call this method.
        /// </summary>
        private void Update()
        {
            switch (this.dialogState)
            {
                // Only Close is offered. The warning background and the lever instructions replace
                // the alignment image.
                case DialogState.CheckLampLevers:
                    this.MeasureButton.SetButtonState(ButtonState.Collapsed);
                    this.CancelButton.SetButtonState(ButtonState.Collapsed);
                    this.CloseButton.SetButtonState(ButtonState.Secondary);

                    this.InfoTextBox.Text = Scan.Properties.Resources.TableAlignmentDialog_AdjustLampLeversText;

                    this.ImageGrid.Background = this.warningBrush;
                    this.LampLeverUpUpContent.Visibility = Visibility.Visible;
                    this.TableAlignmentImage.Visibility = Visibility.Hidden;
                    this.SelectTableAlignmentImage(ArrowDirection.Off, ArrowDirection.Off);
                    this.ChangeDistanceTexts(ArrowDirection.Off, ArrowDirection.Off);
                    break;
                // Measure stays primary until the measurement succeeds, and then Close becomes
                // primary. For example, with ctxResult 0, both sides within limits and no cancel,
                // Measure is collapsed and both arrows are Off.
                case DialogState.Idle:
                    var success = this.IsSuccess;
                    this.MeasureButton.SetButtonState(success ? ButtonState.Collapsed : ButtonState.Primary);
                    this.CancelButton.SetButtonState(ButtonState.Collapsed);
                    this.CloseButton.SetButtonState(success ? ButtonState.Primary : ButtonState.Secondary);

                    this.InfoTextBox.Text = this.GetInfoText();

                    var (leftArrow, rightArrow) = this.GetArrowDirections();

                    this.ImageGrid.Background = this.imageBackgroundBrush;
                    this.LampLeverUpUpContent.Visibility = Visibility.Hidden;
                    this.TableAlignmentImage.Visibility = Visibility.Visible;
                    this.SelectTableAlignmentImage(leftArrow, rightArrow);
                    this.ChangeDistanceTexts(leftArrow, rightArrow);
                    break;
                // Only Cancel is available while the native routine runs.
                case DialogState.Running:
                    this.MeasureButton.SetButtonState(ButtonState.Collapsed);
                    this.CancelButton.SetButtonState(ButtonState.Secondary);
                    this.CloseButton.SetButtonState(ButtonState.Collapsed);
                    this.InfoTextBox.Text = Scan.Properties.Resources.TableAlignmentDialog_MeasureText;

                    this.ImageGrid.Background = this.imageBackgroundBrush;
                    this.LampLeverUpUpContent.Visibility = Visibility.Hidden;
                    this.TableAlignmentImage.Visibility = Visibility.Visible;
                    this.SelectTableAlignmentImage(ArrowDirection.Off, ArrowDirection.Off);
                    this.ChangeDistanceTexts(ArrowDirection.Off, ArrowDirection.Off);

                    break;
                default:
                    Log.WriteLine(Log.Level.Error, $"Unknown state: {this.dialogState}");
                    break;
            }
        }

        /// <summary>
        /// Returns canned results in a fixed order, and reset restarts the order at the first one.
        /// Because of the post-increment, calls 1 to 8 return the eight offset cases, and every
        /// call after that returns Success.
        /// </summary>
        private ART_CALIBRATE_API_TABLE_ALIGNMENT_RESULT FakeDemoResult(bool reset)
        {
            if (reset)
            {
                this.fakeDemoResultState = 0;
            }

            switch (this.fakeDemoResultState++)
            {
                case 0:
                    return ART_CALIBRATE_API_TABLE_ALIGNMENT_RESULT.LeftToFrontAndRightToBack;
                case 1:
                    return ART_CALIBRATE_API_TABLE_ALIGNMENT_RESULT.LeftToFrontAndRightToFront;
                case 2:
                    return ART_CALIBRATE_API_TABLE_ALIGNMENT_RESULT.LeftToBackAndRightToBack;
                case 3:
                    return ART_CALIBRATE_API_TABLE_ALIGNMENT_RESULT.LeftToBackAndRightToFront;
                case 4:
                    return ART_CALIBRATE_API_TABLE_ALIGNMENT_RESULT.LeftToFront;
                case 5:
                    return ART_CALIBRATE_API_TABLE_ALIGNMENT_RESULT.LeftToBack;
                case 6:
                    return ART_CALIBRATE_API_TABLE_ALIGNMENT_RESULT.RightToFront;
                case 7:
                    return ART_CALIBRATE_API_TABLE_ALIGNMENT_RESULT.RightToBack;
                default:
                    return ART_CALIBRATE_API_TABLE_ALIGNMENT_RESULT.Success;
            }
        }

        /// <summary>
        /// Each 5-second tick replaces the demo measurement with the next canned result and
        /// redraws, so every arrow image gets shown.
        /// </summary>
        private void RotateFakeResultTimer_Tick(object? sender, EventArgs e)
        {
            this.measurement = this.FakeDemoResult(false);
            this.Update();
        }

        /// <summary>
        /// Ignored unless Idle, so clicks during Running or the lever check cannot start a second
        /// run. After the awaited work it returns to Idle with the new result.
        /// </summary>
        private async void MeasureButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.state == null)
            {
                return;
            }

            if (this.dialogState != DialogState.Idle)
            {
                return;
            }

            this.rotateFakeResultTimer.Stop();

            // Empties the folder that is passed below as logPath, so the routine writes into a
            // fresh folder.
            FileUtility.CleanFolder(PathHelper.TableAlignmentPath());

            this.cancel = false;
            this.dialogState = DialogState.Running;
            this.Update();

            // The bridge is moved before the native routine is given the scanner handle.
            await this.state.Scanner.MoveBridge(
                BridgeMoveType.ToPosition
                , 0
                , 2
                , 0).ConfigureAwait(true);

            // Fills the setup from its defaults. The scanner handle is the current one, and scans
            // are saved only when verbose logging is on.
            var taSetup = ART_CALIBRATE_API_TABLE_ALIGNMENT_SETUP.Default;
            taSetup.iniPath = "";
            taSetup.logPath = PathHelper.TableAlignmentPath();
            taSetup.scanner = this.state.Scanner.CurrentScannerHandle;
            taSetup.saveScans = LogHelper.Verbose;

            var result = await NativeMethods.TableAlignment(this.state.Scanner, taSetup).ConfigureAwait(true);
            // A nonzero error is only logged. result.Result is still stored, and GetInfoText
            // builds its message from its ctxResult.
            if (result.Error != 0)
            {
                Log.WriteLine(Log.Level.Error, $"error: {result.Error}");
            }
            // The demo result replaces the native one, and the canned sequence restarts at its
            // first entry.
            if (this.state.Scanner.IsDemoScanner)
            {
                result.Result = this.FakeDemoResult(true);
            }

            this.measurement = result.Result;
            this.dialogState = DialogState.Idle;
            this.Update();

            // Rotation begins only after the first demo result has been drawn.
            if (this.state.Scanner.IsDemoScanner)
            {
                this.rotateFakeResultTimer.Start();
            }
        }

        /// <summary>
        /// True only when not cancelled, a measurement exists, its ctxResult is 0, and both sides
        /// are within limits. A null measurement gives false. It controls the Idle buttons and the
        /// dialog result.
        /// </summary>
        private bool IsSuccess
        {
            get
            {
                return !this.cancel
                    && this.measurement is { ctxResult: 0, left_within_limits: true, right_within_limits: true };
            }
        }

        /// <summary>
        /// The order of checks matters. With no measurement it reports "not started", even if
        /// Cancel was pressed. A cancelled run reports cancellation rather than its result, and
        /// only an uncancelled run is judged by ctxResult.
        /// </summary>
        private string GetInfoText()
        {
            if (this.measurement == null)
            {
                return Scan.Properties.Resources.TableAlignmentDialog_NotStartedText;
            }

            if (this.cancel)
            {
                return Scan.Properties.Resources.TableAlignmentDialog_MeasurementCancelled;
            }

            if (this.measurement.Value.ctxResult == 0)
            {
                // ctxResult 0 means the measurement ran. Being out of limits on either side shows
                // the adjustment text instead of success.
                if (!this.measurement.Value.right_within_limits || !this.measurement.Value.left_within_limits)
                {
                    return Scan.Properties.Resources.TableAlignmentDialog_ResultText;

                }
                return Scan.Properties.Resources.TableAlignmentDialog_SuccessText;
            }
            else
            {
                // A nonzero ctxResult is translated by the scanner into a message, which is
                // appended after a blank line.
                var errorMessage = this.state.Scanner.GetErrorMessage(this.measurement.Value.ctxResult);
                return Scan.Properties.Resources.TableAlignmentDialog_MeasurementFailed + Environment.NewLine + Environment.NewLine + errorMessage;
            }
        }

        /// <summary>
        /// Arrows are set only for a measurement with ctxResult 0, and a side within limits stays
        /// Off. For the right side, a positive move_right_to_back gives Up. For the left side, a
        /// positive move_left_to_front gives Down. Zero yields Down on the right and Up on the
        /// left.
        /// </summary>
        private Tuple<ArrowDirection, ArrowDirection> GetArrowDirections()
        {
            var leftArrow = ArrowDirection.Off;
            var rightArrow = ArrowDirection.Off;

            if (this.measurement is { ctxResult: 0})
            {
                if (!this.measurement.Value.right_within_limits)
                {
                    rightArrow = this.measurement.Value.move_right_to_back > 0
                        ? ArrowDirection.Up
                        : ArrowDirection.Down;
                }
                if (!this.measurement.Value.left_within_limits)
                {
                    leftArrow = this.measurement.Value.move_left_to_front > 0
                        ? ArrowDirection.Down
                        : ArrowDirection.Up;
                }
            }

            return Tuple.Create(leftArrow, rightArrow);
        }

        /// <summary>
        /// Uses move_left_to_front, but only when the left side is out of limits in a valid
        /// measurement. Otherwise it returns an empty string.
        /// </summary>
        private string GetLeftDistanceText()
        {
            return this.measurement is { ctxResult: 0, left_within_limits: false }
                ? this.GetAbsoluteDistanceText(this.measurement.Value.move_left_to_front)
                : "";
        }

        /// <summary>
        /// Same rule for the right side, using move_right_to_back.
        /// </summary>
        private string GetRightDistanceText()
        {
            return this.measurement is { ctxResult: 0, right_within_limits: false }
                ? this.GetAbsoluteDistanceText(this.measurement.Value.move_right_to_back)
                : "";
        }

        /// <summary>
        /// The sign is dropped because the arrow already shows the direction. For example, -2.5 mm
        /// becomes 2.5 mm, is converted to the user's unit setting, and is shown with that unit's
        /// text.
        /// </summary>
        private string GetAbsoluteDistanceText(double distance_mm)
        {
            var absoluteDistance = Math.Abs(distance_mm);
            var convertedDistance = UnitsHelper.ChangeUnits((float)absoluteDistance, UnitType.mm, this.state.Settings.System.Units);

            return $"{convertedDistance.FormatAutoThreeDigits()} {this.state.Settings.System.Units.Text()}";
        }

        /// <summary>
        /// Sets cancel in every state. While Running it asks the native routine to stop. The
        /// awaited call in MeasureButton_Click then finishes and draws Idle with the cancelled
        /// text. An unknown state is logged and handled like Idle, which sets dialogState to Idle
        /// and redraws.
        /// </summary>
        private void CancelButton_Click(object? sender, RoutedEventArgs e)
        {
            this.cancel = true;

            switch (this.dialogState)
            {
                case DialogState.Idle:
                    this.dialogState = DialogState.Idle;
                    this.Update();
                    break;
                case DialogState.Running:
                    NativeMethods.Cancel();
                    break;
                default:
                    Log.WriteLine(Log.Level.Error, $"Unknown state: {this.dialogState}");
                    goto case DialogState.Idle;
            }
        }

        /// <summary>
        /// Disables the window so nothing else can be clicked while the table moves to the neutral
        /// position from settings. The dialog result is taken from IsSuccess only after the move
        /// completes.
        /// </summary>
        private async void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.IsEnabled = false;

            var neutralTablePosition = this.state.Settings.System.NeutralTablePosition;
            var tableMoveType = neutralTablePosition.ToTableMoveType();
            await this.state.Scanner.MoveTable(tableMoveType, 0).ConfigureAwait(true);

            this.DialogResult = this.IsSuccess;
            this.Close();
        }

        /// <summary>
        /// Both timers are stopped, so no later tick updates a closed window.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            this.checkLampLeverPositionsTimer.Stop();
            this.rotateFakeResultTimer.Stop();
            base.OnClosed(e);
        }
    }
}
