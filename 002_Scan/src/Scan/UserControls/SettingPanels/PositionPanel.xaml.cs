/*
 * Drives a settings panel for positioning a scanner's table and bridge while lasers stream live
 * height data. A private ScanState machine (Off, Initialize, On, ScanFailed, TableMovement,
 * AutoHeight) decides which buttons are enabled. Every state change goes through SetScanState,
 * which re-runs the enabling logic. OnSettingsUpdated starts or stops the panel as the selected
 * settings page changes. While the panel is shown, a 100 ms focus timer polls laser metadata and
 * feeds UpdateLaserMetaData, which updates the per-laser height slots, the moving height average,
 * the clearance label and any running automatic bridge adjustment. Button handlers queue table and
 * bridge moves on the scanner and re-check enabling around each move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using TELSALIA.Logic.TaskWrapper.ImageTransfer;
using Scan.Controls;
using Scan.DataTypes;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.Properties;
using Scan.PropertyInterface;
using Scan.Settings;
using Scan.State;
using Scan.UserControls.MainWindowPanels;
using CtxLog;

// ReSharper disable ImplicitlyCapturedClosure

namespace Scan.UserControls.SettingPanels
{
    public partial class PositionPanel : IUpdatingPanel
    {
        /// <summary>
        /// Panel-local scan mode; the enabling methods compare against it to decide which controls
        /// the user may press.
        /// </summary>
        private enum ScanState
        {
            Off,
            Initialize,
            ScanFailed,
            On,
            TableMovement,
            AutoHeight,
        }

        private ScanState scanState;

        private int laserCount;

        /// <summary>
        /// Polls laser metadata while the panel is shown. Timer_Tick stops it during each poll, so
        /// ticks never overlap.
        /// </summary>
        private readonly DispatcherTimer focusTimer = new DispatcherTimer();

        /// <summary>
        /// One height slot per laser index; UpdateHeightData refreshes all eight from each metadata
        /// sample.
        /// </summary>
        private readonly HeightData[] heightData = new HeightData[8];

        private readonly AutoBridgeMovementHelper autoBridgeMovement = new AutoBridgeMovementHelper();

        /// <summary>
        /// Lasers chosen when the automatic bridge adjustment starts; they are passed to the helper
        /// on every adjustment step.
        /// </summary>
        private List<int> lasersUsedForAutoBridgeMovement = new List<int>();

        /// <summary>
        /// Averages the last 10 samples of the selected lasers' mean height, in inches. It is reset
        /// to 0 when the selection changes or an automatic adjustment finishes.
        /// </summary>
        private readonly MovingAverage movingAverageHeightInch = new MovingAverage(10);

        public PositionPanel()
        {
            InitializeComponent();
            InitializeTablePositionImage();
            // State is still null at this point, so this call returns early; the real start
            // happens when the owner calls it again after assigning State.
            OnSettingsUpdated(this, EventArgs.Empty);

            focusTimer.Tick += Timer_Tick;
            focusTimer.Interval = TimeSpan.FromMilliseconds(100.0);

        }

        #region Global settings

        public SharedState State { get; set; }

        /// <summary>
        /// Set outside this class when an image transfer begins. OnSettingsUpdated then marks the
        /// scan as failed unless in oscilloscope or demo mode, and clears the flag when the panel
        /// is left.
        /// </summary>
        public bool TransferStarting { get; set; }

        #endregion

        #region Initialization

        private void InitializeTablePositionImage()
        {
            // Skipped in the designer, where the pack resource loading is not wanted.
            if (this.InDesignMode())
            {
                return;
            }

            var fileName = InstallSettings.Skin == SkinType.Belmetor
                ? "Scanner_HD-Torriro-42_frontview.png"
                : "Scanner_SmartLF-ivo-6000_frontview.png";

            // Pack URI pointing at an image compiled into this application's Resources folder.
            var imageUri = new Uri("pack://application:,,,/Resources/" + fileName, UriKind.Absolute);

            TablePositionImage.Source = new BitmapImage(imageUri);
        }

        #endregion

        // Called on dispatcher thread
        public async void OnSettingsUpdated(object sender, EventArgs e)
        {
            if (this.InDesignMode())
            {
                return;
            }

            if (State == null)
            {
                return;
            }

            var settingsPanelState = State.SettingsPanelState;

            if (settingsPanelState != SettingsPanelState.Position)
            {
                // Leaving the page resets to Off, so the next visit reinitialises the laser
                // selection and restarts polling.
                await SetScanState(ScanState.Off).ConfigureAwait(true);

                focusTimer.Stop();

                TransferStarting = false;

                return;
            }

            // Runs only on the first update after entering the page. It clears the laser
            // selection, shows default metadata, and starts polling only if the scanner family
            // supports focus adjustment.
            if (scanState == ScanState.Off)
            {
                ScanModuleControl.ClearLaserSelection();

                await SetScanState(ScanState.Initialize).ConfigureAwait(true);

                if (State.Scanner.Family.IsFocusAdjustmentSupported)
                {
                    focusTimer.Start();
                }

                await UpdateLaserMetaData(LaserMetaData.Default, false).ConfigureAwait(true);
            }

            // True in oscilloscope mode or with the demo scanner, where a starting transfer does
            // not count as a failed scan.
            var scanImageTransferState = State.ActionState == ActionState.Oscilloscope || State.Scanner.IsDemoScanner;

            // The ScanFailed check makes this run once per failure; it stops polling and blanks
            // the laser display.
            if (TransferStarting && !scanImageTransferState && scanState != ScanState.ScanFailed)
            {
                focusTimer.Stop();

                await SetScanState(ScanState.ScanFailed).ConfigureAwait(true);

                await UpdateLaserMetaData(LaserMetaData.Default, false).ConfigureAwait(true);
            }

            // Mirrors the stored neutral table position into the radio-style loading-side buttons.
            var tablePosition = State.Settings.System.NeutralTablePosition;

            if (tablePosition == NeutralTablePosition.Left)
            {
                LeftLoadingSideButton.IsChecked = true;
            }
            else
            {
                RightLoadingSideButton.IsChecked = true;
            }
        }

        private async Task SetScanState(ScanState scanState)
        {
            if (State == null)
            {
                return;
            }

            // The refresh notification is sent only on a real change, but enabling is always
            // recomputed, because scanner flags may have changed even when the state has not.
            var scanStateChanged = (this.scanState != scanState);

            this.scanState = scanState;

            await UpdateButtonEnabling().ConfigureAwait(true);

            if (scanStateChanged)
            {
                State.Update.SendSettingsUpdated(UpdateType.Refresh, "");
            }
        }

        /// <summary>
        /// Reports whether a table-step or bridge repeat button is held. Passing a button excludes
        /// it, so a held button does not disable itself while still blocking the others.
        /// </summary>
        bool IsAnyRepeatButtonPressed(AdvancedRepeatButton ignoreButton)
        {
            var repeatButtons = new[] { TableStepLeftButton, TableStepRightButton, BridgeUpButton, BridgeDownButton };

            if (ignoreButton == null)
            {
                return repeatButtons.Any(x => x.IsPressed);
            }

            return repeatButtons.Where(x => x != ignoreButton).Any(x => x.IsPressed);
        }

        async Task UpdateButtonEnabling()
        {
            if (State == null)
            {
                return;
            }

            // ScanFailed greys out the whole laser module; AutoHeight tells the module to restrict
            // its own enabling during the automatic adjustment.
            ScanModuleControl.IsEnabled = scanState != ScanState.ScanFailed;

            ScanModuleControl.UpdateEnabling(scanState == ScanState.AutoHeight);

            await UpdateTableEnabling(State.Scanner).ConfigureAwait(true);
            await UpdateBridgeEnabling(State.Scanner, State.Settings.RD).ConfigureAwait(true);
        }

        private async Task UpdateTableEnabling(ScannerInterface scanner)
        {
            var originalFlags = await scanner.GetOriginalStatus102Flags().ConfigureAwait(true);
            var sensorFlags = await scanner.GetSensor27Flags().ConfigureAwait(true);

            var anyRepeatButtonPressed = IsAnyRepeatButtonPressed(null);
            // Table moves remain allowed after a failed scan, unlike bridge moves, which require
            // On.
            var stateOk = scanState == ScanState.On || scanState == ScanState.ScanFailed;
            var tablePositionKnown = originalFlags.HasFlag(OriginalStatus102Type.TablePositionKnown);
            var tableInputBlocked = sensorFlags.HasFlag(Sensor27Type.TableInput);

            TableToLeftButton.IsEnabled = (stateOk && !anyRepeatButtonPressed);
            // Each step adds a requirement. Left needs only an OK state and no held repeat button.
            // Middle also needs a known table position. Right also needs the TableInput sensor
            // flag.
            TableToMiddleButton.IsEnabled = stateOk && !anyRepeatButtonPressed && tablePositionKnown;
            TableToRightButton.IsEnabled = stateOk && !anyRepeatButtonPressed && tablePositionKnown && tableInputBlocked;

            // Stop is usable only while MoveTable has the state set to TableMovement.
            TableStopButton.IsEnabled = (scanState == ScanState.TableMovement);

            TableStepLeftButton.IsEnabled = stateOk && !IsAnyRepeatButtonPressed(TableStepLeftButton);
            // Step-right normally needs the TableInput sensor flag, but stays enabled while it is
            // being held even if the flag clears.
            TableStepRightButton.IsEnabled = stateOk && !IsAnyRepeatButtonPressed(TableStepRightButton) && (tableInputBlocked || TableStepRightButton.IsPressed);
        }

        private async Task UpdateBridgeEnabling(ScannerInterface scanner, RdSettings rd)
        {
            var bridgePosition = await scanner.GetBridgePosition().ConfigureAwait(true);

            var anyRepeatButtonPressed = IsAnyRepeatButtonPressed(null);
            var stateOk = scanState == ScanState.On;

            LeftLoadingSideButton.IsEnabled = stateOk && !anyRepeatButtonPressed;
            RightLoadingSideButton.IsEnabled = stateOk && !anyRepeatButtonPressed;

            // Up is disabled at the top end position and down at the bottom, so a held button
            // cannot keep pushing past the limit.
            BridgeUpButton.IsEnabled = stateOk && !IsAnyRepeatButtonPressed(BridgeUpButton) && bridgePosition != BridgePositionType.Top;
            BridgeDownButton.IsEnabled = stateOk && !IsAnyRepeatButtonPressed(BridgeDownButton) && bridgePosition != BridgePositionType.Bottom;

            BridgeStopButton.IsEnabled = scanState == ScanState.AutoHeight;

            // Passes 0 as the average height; the next UpdateLaserMetaData call re-evaluates the
            // auto button with the real moving average.
            UpdateBridgeAutoEnabling(0f);

            HeightMmPanel.Visibility = rd.Enabled ? Visibility.Visible : Visibility.Collapsed;
            // The height entry panel is shown only when RD settings are enabled, and is usable
            // only in the On state with no repeat button held.
            HeightMmPanel.IsEnabled = HeightMmPanel.Visibility == Visibility.Visible && stateOk && !anyRepeatButtonPressed;
        }

        private void UpdateBridgeAutoEnabling(float averageMeasuredHeightInch)
        {
            // The incoming average is in inches; FinalLimit is compared in millimetres.
            var averageMeasuredHeightMm = averageMeasuredHeightInch.ChangeUnits(UnitType.inch, UnitType.mm);

            var stateOk = scanState == ScanState.On && !IsAnyRepeatButtonPressed(null);
            var lasersSelected = (ScanModuleControl.GetLaserSelection().Count > 0);
            // Auto adjustment is offered only when the averaged deviation from zero exceeds
            // FinalLimit in either direction; the sign is dropped by Math.Abs.
            var correctionNeeded = Math.Abs(averageMeasuredHeightMm) > AutoBridgeMovementHelper.FinalLimit;

            BridgeAutoButton.IsEnabled = stateOk && lasersSelected && correctionNeeded;
        }

        private async void Timer_Tick(object sender, EventArgs e)
        {
            if (State == null)
            {
                return;
            }

            try
            {
                // Stopped before the awaited scanner call so a slow response cannot let ticks pile
                // up; the 100 ms interval therefore runs from the end of one poll to the next.
                focusTimer.Stop();

                if (State.SettingsPanelState == SettingsPanelState.Position)
                {
                    // GetLaserMetaData must be performed even when (scanState == ScanState.Off) BUG #13218
                    var metaData = await State.Scanner.GetLaserMetaData().ConfigureAwait(true);

                    // Heights are treated as live only in oscilloscope mode; otherwise the
                    // metadata is passed on as not running.
                    var running = (State.ActionState == ActionState.Oscilloscope);

                    await UpdateLaserMetaData(metaData, running).ConfigureAwait(true);
                }
            }
            finally
            {
                // Restarted only if the panel is still shown, so leaving the page during an await
                // ends polling.
                if (State.SettingsPanelState == SettingsPanelState.Position)
                {
                    focusTimer.Start();
                }
            }
        }

        private void UpdateClearanceHeight(float maxMeasuredHeightInch)
        {
            if (State == null)
            {
                return;
            }

            // ignore values not better than "not a number" term
            if (maxMeasuredHeightInch > -1000)
            {
                // 120 mm - max. position (get by measuring clearance)
                var maxMeasuredHeightMm = maxMeasuredHeightInch.ChangeUnits(UnitType.inch, UnitType.mm);

                // Clearance is 120 mm minus the highest measured height. For example, a maximum of
                // 0.5 inch converts to 12.7 mm, giving 107.3 mm, which is then converted to the
                // user's unit for display.
                var clearanceMm = 120.0f - maxMeasuredHeightMm;

                // measuring in different units
                var unit = State.Settings.System.Units;

                var clearance = clearanceMm.ChangeUnits(UnitType.mm, unit);

                var clearanceString = unit.FormatSize1D(clearance);

                ScanModuleFooterLabel.Content = Properties.Resources.PositionPanel_ClearanceText + ": " + clearanceString;
            }
            else
            {
                // print not a number
                ScanModuleFooterLabel.Content = Properties.Resources.PositionPanel_ClearanceText + ": ???";
            }
        }

        private async Task UpdateLaserMetaData(LaserMetaData metaData, bool running)
        {
            if (State == null)
            {
                return;
            }

            // The demo scanner replaces the metadata with fixed values and forces running to true.
            if (State.Scanner.IsDemoScanner)
            {
                running = AddDemoLaserMetaData(ref metaData);
            }

            // Must run before UpdateHeightData, because a transition from Off or Initialize to On
            // changes how the following steps treat the data.
            await CheckIfScanningStarted(metaData, running).ConfigureAwait(true);

            // Decoded sequence number, used by the auto-height helper to relate each step to a
            // metadata sample.
            var sequenceNumber = SequenceNumberHelper.Decode(metaData.SequenceNumber);

            UpdateHeightData(metaData, running);

            var statistics = ScanModuleControl.UpdateLaserGui(running, heightData);

            // Statistics come from the laser module's GUI update over heightData; only the
            // selected lasers' average feeds the moving average.
            movingAverageHeightInch.Add(statistics.AverageSelected);

            UpdateBridgeAutoEnabling(movingAverageHeightInch.GetAverage());

            UpdateClearanceHeight(statistics.Max);

            // Advances an automatic bridge adjustment by one step per metadata update; it does
            // nothing outside AutoHeight.
            await UpdateAutoHeightAdjustment(State.Scanner, sequenceNumber).ConfigureAwait(true);
        }

        private async Task CheckIfScanningStarted(LaserMetaData metaData, bool running)
        {
            // Requires both the caller's running flag and the scanner's own scanRunning flag
            // before leaving Off or Initialize.
            if (!running || !metaData.scanRunning)
            {
                return;
            }

            switch (scanState)
            {
                case ScanState.Off:
                case ScanState.Initialize:
                    await SetScanState(ScanState.On).ConfigureAwait(true);
                    break;
                case ScanState.ScanFailed:
                case ScanState.On:
                case ScanState.TableMovement:
                case ScanState.AutoHeight:
                    break;
                default:
                    Log.WriteLine(Log.Level.Error, $"Unknown state: {scanState}");
                    break;
            }
        }

        /// <summary>
        /// Fills four lasers with fixed trusted heights (given in mm, stored in inches), one of
        /// them negative. It marks the scan as running so the UI behaves as if data were live.
        /// </summary>
        private static bool AddDemoLaserMetaData(ref LaserMetaData metaData)
        {
            metaData.Count = 4;
            metaData.MeasuredHeightTrusted[0] = true;
            metaData.MeasuredHeightTrusted[1] = true;
            metaData.MeasuredHeightTrusted[2] = true;
            metaData.MeasuredHeightTrusted[3] = true;
            metaData.MeasuredHeight[0] = 1.1f.ChangeUnits(UnitType.mm, UnitType.inch);
            metaData.MeasuredHeight[1] = 0.09f.ChangeUnits(UnitType.mm, UnitType.inch);
            metaData.MeasuredHeight[2] = 20.0f.ChangeUnits(UnitType.mm, UnitType.inch);
            metaData.MeasuredHeight[3] = (-50.0f).ChangeUnits(UnitType.mm, UnitType.inch);
            metaData.scanRunning = true; // pass demo data into UI
            return true;
        }

        private void UpdateHeightData(LaserMetaData metaData, bool running)
        {
            if (!running)
            {
                return;
            }

            // Keeps the highest laser count reported so far; it never shrinks within a visit.
            laserCount = Math.Max(laserCount, metaData.Count);

            // After a failed scan, every slot is marked untrusted instead of taking the new
            // sample.
            if (scanState == ScanState.ScanFailed)
            {
                for (var i = 0; i < heightData.Length; i++)
                {
                    heightData[i].SetUntrusted();
                }

                return;
            }

            for (var i = 0; i < heightData.Length; i++)
            {
                heightData[i].Update(metaData, i);
            }
        }

        private async Task UpdateAutoHeightAdjustment(ScannerInterface scanner, ushort sequenceNumber)
        {
            if (scanState != ScanState.AutoHeight)
            {
                return;
            }

            // The helper reports true once the bridge adjustment is complete; until then the state
            // stays AutoHeight and each tick calls it again.
            var finished = await autoBridgeMovement.Do(scanner, sequenceNumber, heightData, lasersUsedForAutoBridgeMovement).ConfigureAwait(true);

            if (finished)
            {
                // Clears the average so the auto button is not re-enabled by heights measured
                // before the move.
                movingAverageHeightInch.Reset(0f);

                UpdateBridgeAutoEnabling(0f);

                await SetScanState(ScanState.On).ConfigureAwait(true);
            }
        }

        async Task MoveTable(ScannerInterface scanner, TableMoveType moveType)
        {
            // Remembers the prior state so it can be restored after the move; during the move only
            // the stop button is enabled.
            var oldState = scanState;

            await SetScanState(ScanState.TableMovement).ConfigureAwait(true);
            // Clears any queued step moves first, so the absolute move is not mixed with leftover
            // steps.
            await scanner.ClearMoveTableQueue().ConfigureAwait(true);
            await scanner.MoveTable(moveType).ConfigureAwait(true);
            await SetScanState(oldState).ConfigureAwait(true);
        }

        #region Events

        private async void TableToLeftButton_Click(object sender, RoutedEventArgs e)
        {
            if (State == null)
            {
                return;
            }

            await MoveTable(State.Scanner, TableMoveType.ToLeftWhileScanning).ConfigureAwait(true);
        }

        private async void TableToMiddleButton_Click(object sender, RoutedEventArgs e)
        {
            if (State == null)
            {
                return;
            }

            await MoveTable(State.Scanner, TableMoveType.ToMiddleWhileScanning).ConfigureAwait(true);
        }

        private async void TableToRightButton_Click(object sender, RoutedEventArgs e)
        {
            if (State == null)
            {
                return;
            }

            await MoveTable(State.Scanner, TableMoveType.ToRightWhileScanning).ConfigureAwait(true);
        }

        private async void TableStopButton_Click(object sender, RoutedEventArgs e)
        {
            await FullStop().ConfigureAwait(true);
        }

        private async void TableStepLeftButton_Click(object sender, RoutedEventArgs e)
        {
            if (State == null)
            {
                return;
            }

            // Click repeats while held; this ignores a click that arrives after release, so no
            // step is queued after the stop.
            if (! TableStepLeftButton.IsPressed)
            {
                return;
            }

            // Re-enabling first disables the other buttons while this one is held.
            await UpdateButtonEnabling().ConfigureAwait(true);

            await State.Scanner.QueueMoveTable(TableMoveType.StepLeftWhileScanning).ConfigureAwait(true);
        }

        private async void TableStepLeftButton_Stop(object sender, EventArgs e)
        {
            await TableStop().ConfigureAwait(true);
        }

        private async void TableStepRightButton_Click(object sender, RoutedEventArgs e)
        {
            if (State == null)
            {
                return;
            }

            if (! TableStepRightButton.IsPressed)
            {
                return;
            }

            await UpdateButtonEnabling().ConfigureAwait(true);

            await State.Scanner.QueueMoveTable(TableMoveType.StepRightWhileScanning).ConfigureAwait(true);
        }

        private async void TableStepRightButton_Stop(object sender, EventArgs e)
        {
            await TableStop().ConfigureAwait(true);
        }

        private async void BridgeUpButton_Click(object sender, RoutedEventArgs e)
        {
            if (State == null)
            {
                return;
            }

            // Refreshing first lets the end-position check disable the button. The IsEnabled test
            // then stops a held button from queuing moves past top.
            await UpdateButtonEnabling().ConfigureAwait(true);

            if (! BridgeUpButton.IsEnabled)
            {
                return;
            }

            if (! BridgeUpButton.IsPressed)
            {
                return;
            }

            await State.Scanner.QueueMoveBridge(BridgeMoveType.TowardsTop).ConfigureAwait(true);
        }

        private async void BridgeUpButton_Stop(object sender, EventArgs e)
        {
            await BridgeStop().ConfigureAwait(true);
        }

        private async void BridgeStopButton_Click(object sender, RoutedEventArgs e)
        {
            await FullStop().ConfigureAwait(true);
        }

        private async void BridgeDownButton_Click(object sender, RoutedEventArgs e)
        {
            if (State == null)
            {
                return;
            }

            await UpdateButtonEnabling().ConfigureAwait(true);

            if (! BridgeDownButton.IsEnabled)
            {
                return;
            }

            if (! BridgeDownButton.IsPressed)
            {
                return;
            }

            await State.Scanner.QueueMoveBridge(BridgeMoveType.TowardsBottom).ConfigureAwait(true);
        }

        private async void BridgeDownButton_Stop(object sender, EventArgs e)
        {
            await BridgeStop().ConfigureAwait(true);
        }

        /// <summary>
        /// Used when a step button is released: queues a stop, then re-enables the controls that
        /// were blocked while it was held.
        /// </summary>
        private async Task TableStop()
        {
            if (State == null)
            {
                return;
            }

            await State.Scanner.QueueMoveTable(TableMoveType.Stop).ConfigureAwait(true);

            await UpdateButtonEnabling().ConfigureAwait(true);
        }

        /// <summary>
        /// Stop variant used by FullStop; it does not recompute enabling itself.
        /// </summary>
        private async Task TableStopRewind()
        {
            if (State == null)
            {
                return;
            }

            await State.Scanner.QueueMoveTable(TableMoveType.StopMoveWhileScanning).ConfigureAwait(true);
        }

        private async Task BridgeStop()
        {
            if (State == null)
            {
                return;
            }

            await State.Scanner.QueueMoveBridge(BridgeMoveType.Stop).ConfigureAwait(true);

            // Stopping during automatic adjustment also cancels the helper and returns to On;
            // SetScanState re-runs enabling in that path.
            if (scanState == ScanState.AutoHeight)
            {
                autoBridgeMovement.Stop();
                await SetScanState(ScanState.On).ConfigureAwait(true);
            }
            else
            {
                await UpdateButtonEnabling().ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Shared by both stop buttons; it halts the bridge, including any auto adjustment, and
        /// then the table.
        /// </summary>
        private async Task FullStop()
        {
            await BridgeStop().ConfigureAwait(true);
            await TableStopRewind().ConfigureAwait(true);
        }

        private void HeightMmTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled rejects any typed text that is not decimal input.
            e.Handled = !e.Text.IsDecimalInput();
        }

        private async void BridgeToButton_Click(object sender, RoutedEventArgs e)
        {
            if (State == null)
            {
                return;
            }

            var parsedText = HeightMmTextBox.Text.ParseFloat().Default(0);

            // Empty or unparseable text becomes 0. The value is clamped to 0–250 and sent in
            // hundredths: "300" becomes 25000, and "7.5" becomes 750.
            var height = Convert.ToInt32(parsedText.Clamp(0, 250) * 100.0f);

            // Writes the clamped, rounded value back so the box shows what was actually sent.
            HeightMmTextBox.Text = (height / 100.0f).ToString();

            await State.Scanner.MoveBridge(BridgeMoveType.ToPosition, height).ConfigureAwait(true);
        }

        private async void BridgeAutoButton_Click(object sender, RoutedEventArgs e)
        {
            if (State == null)
            {
                return;
            }

            // Captures the selection at start; it is used for every step of this adjustment.
            lasersUsedForAutoBridgeMovement = ScanModuleControl.GetLaserSelection();

            await autoBridgeMovement.Start(State.Scanner).ConfigureAwait(true);

            // Entering AutoHeight makes UpdateLaserMetaData drive the helper on each metadata
            // update.
            await SetScanState(ScanState.AutoHeight).ConfigureAwait(true);
        }

        private async void AutoFocusCheckBox_CheckedChanged(object sender, RoutedEventArgs e)
        {
            await UpdateButtonEnabling().ConfigureAwait(true);
        }

        private async void ScanModuleControl_LaserSelectionChanged(object sender, EventArgs e)
        {
            // Resets the average so heights from previously selected lasers do not decide whether
            // auto adjustment is offered.
            movingAverageHeightInch.Reset(0f);

            await UpdateButtonEnabling().ConfigureAwait(true);
        }

        #endregion

        private void LeftLoadingSideButton_Click(object sender, RoutedEventArgs e)
        {
            LoadingSideButtonChanged();
        }

        private void RightLoadingSideButton_Click(object sender, RoutedEventArgs e)
        {
            LoadingSideButtonChanged();
        }

        private void LoadingSideButtonChanged()
        {
            if (State == null)
            {
                return;
            }

            var value = (LeftLoadingSideButton.IsChecked.GetValueOrDefault(false)) ? NeutralTablePosition.Left : NeutralTablePosition.Right;

            // Writes and serializes the system settings only when the chosen side actually differs
            // from the stored one.
            if (State.Settings.System.NeutralTablePosition != value)
            {
                State.Settings.System.NeutralTablePosition = value;
                State.Settings.System.Serialize();
            }
        }

    }
}
