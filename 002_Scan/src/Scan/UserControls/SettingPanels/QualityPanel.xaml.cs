/*
 * Mirrors three quality settings of the current task into controls and writes user changes back:
 * 16-bit scanning (quality or speed), exposures per line, and saving the output as 16 bit.
 * OnSettingsUpdated pushes the Current.Task values into the radio buttons and the check box. It
 * enables each reset button only when its value differs from Preset.Task. Each change handler
 * writes Current.Task only when the value really differs, then sends a settings update. Because of
 * this, setting a control to the value already stored, as the refresh methods do, sends no further
 * update. The exposure and output controls are enabled only while 16-bit scanning is on.
 */
using System;
using System.Windows;
using Scan.DataTypes.Enums;
using Scan.State;
using Scan.UserControls.MainWindowPanels;
using Scan.ExtensionMethods;
using Scan.Settings;
using CtxLog;

namespace Scan.UserControls.SettingPanels
{
    /// <summary>
    /// Interaction logic for QualityPanel.xaml
    /// </summary>
    public partial class QualityPanel : IUpdatingPanel
    {
        #region Constructors

        public QualityPanel()
        {
            InitializeComponent();
            DataContext = this;

            // State is unset during construction, so this returns without touching the controls.
            OnSettingsUpdated(this, EventArgs.Empty);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Null until the owner assigns it, and every handler checks for that first.
        /// </summary>
        public SharedState State { get; set; }

        #endregion

        #region Event Handlers

        public void OnSettingsUpdated(object sender, EventArgs e)
        {
            // Design-time?
            if (this.InDesignMode())
            {
                return;
            }

            // Debug state?
            if (State == null)
            {
                // Shouldn't happen
                return;
            }

            // Get shortcuts
            var currentScan = State.Settings.Current.Task.Scan;
            var presetScan = State.Settings.Preset.Task.Scan;

            // Update for each setting
            UpdateOptimizeFor(currentScan, presetScan);
            UpdateExposuresPerLine(currentScan, presetScan);
            UpdateSaveAs16Bit(State.Settings.Current.Task.OutputFile, State.Settings.Preset.Task.OutputFile, currentScan);
        }
        #endregion

        #region Optimize For - Event Handlers

        /// <summary>
        /// Setting IsChecked raises the button's Checked handler if the button was unchecked.
        /// OptimizeForChanged then finds the stored value equal and sends nothing.
        /// </summary>
        private void UpdateOptimizeFor(ScanSettings current, ScanSettings preset)
        {
            // Records in settings
            if (current.ScanAs16Bit)
            {
                QualityRadioButton.IsChecked = true;
            }
            else
            {
                SpeedRadioButton.IsChecked = true;
            }
            ResetOptimizeForButton.IsEnabled = current.ScanAs16Bit != preset.ScanAs16Bit;
        }

        private void QualityRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            OptimizeForChanged(true);
        }

        private void SpeedRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            OptimizeForChanged(false);
        }

        /// <summary>
        /// true means optimize for quality (a 16-bit scan), and false means optimize for speed.
        /// </summary>
        private void OptimizeForChanged(bool value)
        {
            // Debug state?
            if (State == null)
            {
                // Shouldn't happen
                return;
            }

            if (State.Settings.Current.Task.Scan.ScanAs16Bit != value)
            {
                State.Settings.Current.Task.Scan.ScanAs16Bit = value;
                State.Update.SendSettingsUpdated(UpdateType.Setting, "ScanAs16Bit");
            }
        }

        /// <summary>
        /// Restores the preset value and sends an update even when the value already matched.
        /// </summary>
        private void ResetOptimizeForButton_Click(object sender, RoutedEventArgs e)
        {
            // Debug state?
            if (State == null)
            {
                // Shouldn't happen
                return;
            }

            State.Settings.Current.Task.Scan.ScanAs16Bit = State.Settings.Preset.Task.Scan.ScanAs16Bit;
            State.Update.SendSettingsUpdated(UpdateType.Setting, "ScanAs16Bit");
        }
        #endregion

        #region Exposures Per Line - Event Handlers

        /// <summary>
        /// Only powers of two from 1 to 128 have a button. Any other stored value is logged, and
        /// the 1 button is checked while the stored value is left as it is. Example: a stored 3
        /// logs an error and shows 1, and the reset button still compares that 3 against the
        /// preset.
        /// </summary>
        private void UpdateExposuresPerLine(ScanSettings current, ScanSettings preset)
        {
            // Records in settings
            switch (current.ExposuresPerLine)
            {
                case 1:
                    ExposuresPerLine1RadioButton.IsChecked = true;
                    break;
                case 2:
                    ExposuresPerLine2RadioButton.IsChecked = true;
                    break;
                case 4:
                    ExposuresPerLine4RadioButton.IsChecked = true;
                    break;
                case 8:
                    ExposuresPerLine8RadioButton.IsChecked = true;
                    break;
                case 16:
                    ExposuresPerLine16RadioButton.IsChecked = true;
                    break;
                case 32:
                    ExposuresPerLine32RadioButton.IsChecked = true;
                    break;
                case 64:
                    ExposuresPerLine64RadioButton.IsChecked = true;
                    break;
                case 128:
                    ExposuresPerLine128RadioButton.IsChecked = true;
                    break;
                default:
                    Log.WriteLine(Log.Level.Error, $"Unsupported exposures per line: {current.ExposuresPerLine}");
                    goto case 1;
            }

            // Exposure choices apply only to 16-bit scans, so in speed mode the group is disabled
            // but still shows the stored value.
            NoiseReductionLabel.IsEnabled = current.ScanAs16Bit;
            ExposuresPerLineLabel.IsEnabled = current.ScanAs16Bit;
            ExposuresPerLineRow1Panel.IsEnabled = current.ScanAs16Bit;
            ExposuresPerLineRow2Panel.IsEnabled = current.ScanAs16Bit;
            ExposuresPerLineRow3Panel.IsEnabled = current.ScanAs16Bit;
            ResetExposuresPerLineButton.IsEnabled = current.ExposuresPerLine != preset.ExposuresPerLine;
        }

        /// <summary>
        /// The exposure buttons use Click rather than Checked. Setting IsChecked in
        /// UpdateExposuresPerLine does not raise Click, so those refreshes never reach
        /// ExposuresPerLineChanged.
        /// </summary>
        private void ExposuresPerLine1RadioButton_Click(object sender, RoutedEventArgs e)
        {
            ExposuresPerLineChanged(1);
        }

        private void ExposuresPerLine2RadioButton_Click(object sender, RoutedEventArgs e)
        {
            ExposuresPerLineChanged(2);
        }

        private void ExposuresPerLine4RadioButton_Click(object sender, RoutedEventArgs e)
        {
            ExposuresPerLineChanged(4);
        }

        private void ExposuresPerLine8RadioButton_Click(object sender, RoutedEventArgs e)
        {
            ExposuresPerLineChanged(8);
        }

        private void ExposuresPerLine16RadioButton_Click(object sender, RoutedEventArgs e)
        {
            ExposuresPerLineChanged(16);
        }

        private void ExposuresPerLine32RadioButton_Click(object sender, RoutedEventArgs e)
        {
            ExposuresPerLineChanged(32);
        }

        private void ExposuresPerLine64RadioButton_Click(object sender, RoutedEventArgs e)
        {
            ExposuresPerLineChanged(64);
        }

        private void ExposuresPerLine128RadioButton_Click(object sender, RoutedEventArgs e)
        {
            ExposuresPerLineChanged(128);
        }

        /// <summary>
        /// Writes and broadcasts only on a real change, so clicking the button that is already
        /// selected does nothing.
        /// </summary>
        private void ExposuresPerLineChanged(int value)
        {
            // Debug state?
            if (State == null)
            {
                // Shouldn't happen
                return;
            }

            if (State.Settings.Current.Task.Scan.ExposuresPerLine != value)
            {
                State.Settings.Current.Task.Scan.ExposuresPerLine = value;
                State.Update.SendSettingsUpdated(UpdateType.Setting, "ExposuresPerLine");
            }
        }

        /// <summary>
        /// Sends an update even when the value already matched the preset.
        /// </summary>
        private void ResetExposuresPerLineButton_Click(object sender, RoutedEventArgs e)
        {
            // Debug state?
            if (State == null)
            {
                // Shouldn't happen
                return;
            }

            State.Settings.Current.Task.Scan.ExposuresPerLine = State.Settings.Preset.Task.Scan.ExposuresPerLine;
            State.Update.SendSettingsUpdated(UpdateType.Setting, "ExposuresPerLine");
        }
        #endregion

        #region SaveAs16Bit - Event Handlers

        /// <summary>
        /// The output option matters only for 16-bit scans. Its reset button needs both a 16-bit
        /// scan and a value that differs from the preset, so in speed mode the reset stays disabled
        /// whatever the values are.
        /// </summary>
        private void UpdateSaveAs16Bit(OutputFileSettings current, OutputFileSettings preset, ScanSettings scan)
        {
            // Records in settings
            SaveAs16BitCheckBox.IsChecked = current.SaveAs16Bit;

            OutputLabel.IsEnabled = scan.ScanAs16Bit;
            SaveAs16BitLabel.IsEnabled = scan.ScanAs16Bit;
            SaveAs16BitCheckBox.IsEnabled = scan.ScanAs16Bit;
            ResetSaveAs16BitButton.IsEnabled = scan.ScanAs16Bit;
            ResetSaveAs16BitButton.IsEnabled = scan.ScanAs16Bit && (current.SaveAs16Bit != preset.SaveAs16Bit);
        }

        /// <summary>
        /// Setting IsChecked in UpdateSaveAs16Bit can reach this handler too. The equality check
        /// below keeps such refreshes from sending an update.
        /// </summary>
        private void SaveAs16BitCheckBox_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // Debug state?
            if (State == null)
            {
                // Shouldn't happen
                return;
            }

            // An indeterminate (null) check state counts as false.
            bool value = SaveAs16BitCheckBox.IsChecked ?? false;

            if (State.Settings.Current.Task.OutputFile.SaveAs16Bit != value)
            {
                State.Settings.Current.Task.OutputFile.SaveAs16Bit = value;
                State.Update.SendSettingsUpdated(UpdateType.Setting, "SaveAs16Bit");
            }
        }

        /// <summary>
        /// Like the other resets, this sends an update unconditionally.
        /// </summary>
        private void ResetSaveAs16BitButton_Click(object sender, RoutedEventArgs e)
        {
            // Debug state?
            if (State == null)
            {
                // Shouldn't happen
                return;
            }

            State.Settings.Current.Task.OutputFile.SaveAs16Bit = State.Settings.Preset.Task.OutputFile.SaveAs16Bit;
            State.Update.SendSettingsUpdated(UpdateType.Setting, "SaveAs16Bit");
        }
        #endregion
    }
}
