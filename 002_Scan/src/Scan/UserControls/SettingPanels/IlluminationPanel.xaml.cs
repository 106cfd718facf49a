/*
 * Shows and edits the scan illumination mode and the lamp lever position stored in SharedState
 * settings, and warns when the stored lever position differs from the physical one.
 * OnSettingsUpdated copies the stored values into the radio buttons and check box. User clicks go
 * through OnModeSettingChanged or OnLampLeverSettingChanged, which write the setting back and call
 * SendSettingsUpdated only when the value actually changed. Physical lever positions arrive
 * through the LampLeverPositionChanged event, which is subscribed when State is assigned. Nothing
 * is read or written until State is set.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CtxLog;
using Scan.DataTypes.CustomEventArgs;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.State;
using Scan.UserControls.MainWindowPanels;

namespace Scan.UserControls.SettingPanels
{
    /// <summary>
    /// Interaction logic for IlluminationPanel.xaml
    /// </summary>
    public partial class IlluminationPanel : UserControl, IUpdatingPanel
    {
        /// <summary>
        /// Assigning a non-null state subscribes this panel to its lever-position events.
        /// </summary>
        private SharedState state;
        /// <summary>
        /// Last lever position reported by LampLeverPositionChanged; it holds the enum's default
        /// value until the first event arrives.
        /// </summary>
        private LampLeverPosition physicalLampLeverPosition;

        public IlluminationPanel()
        {
            InitializeComponent();
            // State is still null here, so this call returns early; the controls are only filled
            // once State is set and OnSettingsUpdated runs again.
            OnSettingsUpdated(this, EventArgs.Empty);
        }

        public SharedState State
        {
            get { return state; }
            set
            {
                state = value;

                if (state != null)
                {
                    state.Events.LampLeverPositionChanged += Events_LampLeverPositionChanged;
                }
            }
        }

        /// <summary>
        /// Skipped in the designer and while no State is assigned.
        /// </summary>
        public void OnSettingsUpdated(object sender, EventArgs e)
        {
            if (this.InDesignMode())
            {
                return;
            }

            if (this.State == null)
            {
                return;
            }

            UpdateMode(this.State.Settings.Current.Task.Scan.Illumination.Mode);
            UpdateLampLeverPosition();
        }

        private void Events_LampLeverPositionChanged(object sender, LampLeverPositionChangedEventArgs e)
        {
            // Stores the reported position, then recomputes the mismatch warning against the
            // stored setting.
            physicalLampLeverPosition = e.Position;
            UpdateLampLeverPosition();
        }
        
        /// <summary>
        /// Maps the stored mode onto the controls: A selects the plane option, shows its warning
        /// and disables the 3D box; AX selects uneven with 3D unchecked; TABX selects uneven with
        /// 3D checked.
        /// </summary>
        private void UpdateMode(IlluminationMode current)
        {
            switch (current)
            {
                case IlluminationMode.A:
                    PlaneRadioButton.IsChecked = true;
                    PlaneRadioButtonWarningTextBlock.Visibility = Visibility.Visible;
                    Post3dCheckBox.IsChecked = false;
                    Post3dCheckBox.IsEnabled = false;
                    break;

                case IlluminationMode.AX:
                    PlaneRadioButtonWarningTextBlock.Visibility = Visibility.Collapsed;
                    UnevenRadioButton.IsChecked = true;
                    Post3dCheckBox.IsEnabled = true;
                    Post3dCheckBox.IsChecked = false;
                    break;

                case IlluminationMode.TABX:
                    PlaneRadioButtonWarningTextBlock.Visibility = Visibility.Collapsed;
                    UnevenRadioButton.IsChecked = true;
                    Post3dCheckBox.IsEnabled = true;
                    Post3dCheckBox.IsChecked = true;
                    break;

                default:
                    Log.WriteLine(Log.Level.Warning, $"Unknown mode: {current}");
                    // An unrecognised mode is logged and then displayed as A.
                    goto case IlluminationMode.A;
            }

            // The 3D label is enabled or greyed out together with its check box.
            Post3dTextBlock.IsEnabled = Post3dCheckBox.IsEnabled;
        }

        /// <summary>
        /// Builds the mode from the controls: the plane option gives A whatever the check box says;
        /// uneven gives TABX if 3D is checked and AX otherwise. For example, uneven with 3D
        /// unchecked gives AX.
        /// </summary>
        private void OnModeSettingChanged()
        {
            if (this.State == null)
            {
                return;
            }

            IlluminationMode mode = IlluminationMode.A;
            if (UnevenRadioButton.IsChecked == true)
            {
                mode = Post3dCheckBox.IsChecked == true ? IlluminationMode.TABX : IlluminationMode.AX;
            }

            // Writing and notifying only on a real change means Checked events raised when the
            // controls are set from code do not resend a value that is already stored.
            if (this.State.Settings.Current.Task.Scan.Illumination.Mode != mode)
            {
                this.State.Settings.Current.Task.Scan.Illumination.Mode = mode;
                this.State.Update.SendSettingsUpdated(UpdateType.Setting, "IlluminationMode");
            }
        }

        private void PlaneRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            OnModeSettingChanged();
        }

        private void UnevenRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            OnModeSettingChanged();
        }

        private void Post3dCheckBox_CheckedChanged(object sender, RoutedEventArgs e)
        {
            OnModeSettingChanged();
        }

        /// <summary>
        /// Returns the radio button for a lever position; unknown values are logged and mapped to
        /// the UpUp button.
        /// </summary>
        private RadioButton GetLampLeverPositionRadioButton(LampLeverPosition current)
        {
            switch (current)
            {
                case LampLeverPosition.UpDown:
                    return LampLeverUpDownRadioButton;

                case LampLeverPosition.DownUp:
                    return LampLeverDownUpRadioButton;

                case LampLeverPosition.DownDown:
                    return LampLeverDownDownRadioButton;

                case LampLeverPosition.UpUp:
                    return LampLeverUpUpRadioButton;

                default:
                    Log.WriteLine(Log.Level.Warning, $"Unknown position: {current}");
                    goto case LampLeverPosition.UpUp;
            }
        }

        private static void UpdateLeverWarning(bool showWarning, RadioButton radioButton, ContentControl contentControl)
        {
            // Sets Tag to the string "1" or "0" on both the button and its content; nothing in
            // this file reads these values back.
            radioButton.Tag = showWarning ? "1" : "0";
            contentControl.Tag = showWarning ? "1" : "0";
        }

        private void UpdateLampLeverPosition()
        {
            if (this.State == null)
            {
                return;
            }

            // The stored setting, not the physical position, decides which button is checked.
            LampLeverPosition current = this.State.Settings.Current.Task.Scan.Illumination.LampLeverPosition;
            GetLampLeverPositionRadioButton(current).IsChecked = true;

            UpdateLampLeverColor(current);
        }

        private void UpdateLampLeverColor(LampLeverPosition current)
        {
            // Only the button for the stored position can be flagged. For example, if the stored
            // position is DownUp and the physical one is UpUp, the DownUp pair gets "1" and the
            // other three get "0"; when the two positions match, all four get "0".
            bool showLeverWarning = current != physicalLampLeverPosition;

            UpdateLeverWarning(showLeverWarning && (current == LampLeverPosition.UpDown), LampLeverUpDownRadioButton, LampLeverUpDownContent);
            UpdateLeverWarning(showLeverWarning && (current == LampLeverPosition.DownUp), LampLeverDownUpRadioButton, LampLeverDownUpContent);
            UpdateLeverWarning(showLeverWarning && (current == LampLeverPosition.DownDown), LampLeverDownDownRadioButton, LampLeverDownDownContent);
            UpdateLeverWarning(showLeverWarning && (current == LampLeverPosition.UpUp), LampLeverUpUpRadioButton, LampLeverUpUpContent);
        }

        private void OnLampLeverSettingChanged(LampLeverPosition position)
        {
            if (this.State == null)
            {
                return;
            }

            if (this.State.Settings.Current.Task.Scan.Illumination.LampLeverPosition != position)
            {
                this.State.Settings.Current.Task.Scan.Illumination.LampLeverPosition = position;
                // The warning is refreshed right away for the new position, before other listeners
                // are notified.
                UpdateLampLeverColor(position);
                this.State.Update.SendSettingsUpdated(UpdateType.Setting, "LampLeverPosition");
            }
        }

        private void LampLeverUpDownRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            OnLampLeverSettingChanged(LampLeverPosition.UpDown);
        }

        private void LampLeverDownUpRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            OnLampLeverSettingChanged(LampLeverPosition.DownUp);
        }

        private void LampLeverDownDownRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            OnLampLeverSettingChanged(LampLeverPosition.DownDown);
        }

        private void LampLeverUpUpRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            OnLampLeverSettingChanged(LampLeverPosition.UpUp);
        }
    }
}
