/*
 * Shows the scan resolution either as one of six fixed DPI radio buttons or as a manual value
 * typed into a text box, chosen by a check box. OnSettingsUpdated copies the current scan settings
 * into the controls and enables the reset button when they differ from the preset. Handlers write
 * to State.Settings.Current.Task.Scan and send a settings update only when a value changes.
 * lastManualDpi is the last manual value that was accepted. It refills the text box when manual
 * mode is off, and it becomes the resolution whenever manual mode is toggled.
 */
using System;
using Scan.ExtensionMethods;
using Scan.State;
using Scan.UserControls.MainWindowPanels;
using System.Windows.Controls;
using Scan.DataTypes.Enums;
using Scan.Controls;

namespace Scan.UserControls.SettingPanels
{
    /// <summary>
    /// Interaction logic for ResolutionPanel.xaml
    /// </summary>
    public partial class ResolutionPanel : UserControl, IUpdatingPanel
    {
        /// <summary>
        /// Starts at 300 and changes only when a typed manual value parses.
        /// </summary>
        private int lastManualDpi = 300;

        public ResolutionPanel()
        {
            InitializeComponent();

            // State is still null at construction, so this returns early; the controls are filled
            // by a later call.
            OnSettingsUpdated(this, EventArgs.Empty);
        }

        public SharedState State { get; set; }

        public void OnSettingsUpdated(object sender, EventArgs e)
        {
            if (this.InDesignMode())
            {
                return;
            }

            if (State == null)
            {
                return;
            }

            // Update button states
            if (!State.Settings.Current.Task.Scan.ManualResolution)
            {
                // A resolution outside the six fixed values, such as 250, checks the 600 button.
                GetMatchingDpiButton(State.Settings.Current.Task.Scan.Resolution).IsChecked = true;
            }

            ManualCheckBox.IsChecked = State.Settings.Current.Task.Scan.ManualResolution;
            if (State.Settings.Current.Task.Scan.ManualResolution)
            {
                ManualTextBox.Text = $"{State.Settings.Current.Task.Scan.Resolution}";
            }
            else
            {
                // Just put in the previous, or default one
                ManualTextBox.Text = $"{lastManualDpi}";
            }
            UpdateEnabling(State.Settings.Current.Task.Scan.ManualResolution);

            ResetButton.IsEnabled = !State.Settings.Current.Task.Scan.ResolutionEquals(
                State.Settings.Preset.Task.Scan);
        }

        /// <summary>
        /// The fixed buttons and the manual box are mutually exclusive: exactly one side is
        /// enabled.
        /// </summary>
        private void UpdateEnabling(bool isManual)
        {
            Dpi100RadioButton.IsEnabled = !isManual;
            Dpi200RadioButton.IsEnabled = !isManual;
            Dpi300RadioButton.IsEnabled = !isManual;
            Dpi400RadioButton.IsEnabled = !isManual;
            Dpi600RadioButton.IsEnabled = !isManual;
            Dpi1200RadioButton.IsEnabled = !isManual;

            ManualTextBox.IsEnabled = isManual;
        }

        private AdvancedRadioButton GetMatchingDpiButton(int dpi)
        {
            return dpi switch
            {
                100 => Dpi100RadioButton,
                200 => Dpi200RadioButton,
                300 => Dpi300RadioButton,
                400 => Dpi400RadioButton,
                600 => Dpi600RadioButton,
                1200 => Dpi1200RadioButton,
                _ => Dpi600RadioButton,
            };
        }

        private void SelectDpi(int dpi)
        {
            if (State == null)
            {
                return;
            }

            if (State.Settings.Current.Task.Scan.Resolution != dpi)
            {
                State.Settings.Current.Task.Scan.Resolution = dpi;

                State.Update.SendSettingsUpdated(UpdateType.Setting, "Resolution");
            }
        }

        private void SelectManualDpi()
        {
            if (State == null)
            {
                return;
            }

            // Empty or unparsable text restores the last accepted value, e.g. "300", instead of
            // writing anything.
            if (int.TryParse(ManualTextBox.Text, out int value))
            {
                SelectDpi(value);

                // Read back from settings after SelectDpi, which leaves the stored value equal to
                // value once State is set.
                lastManualDpi = State.Settings.Current.Task.Scan.Resolution;
            }
            else
            {
                ManualTextBox.Text = $"{lastManualDpi}";
            }
        }

        private void Dpi100RadioButton_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            SelectDpi(100);
        }

        private void Dpi200RadioButton_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            SelectDpi(200);
        }

        private void Dpi300RadioButton_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            SelectDpi(300);
        }

        private void Dpi400RadioButton_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            SelectDpi(400);
        }

        private void Dpi600RadioButton_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            SelectDpi(600);
        }

        private void Dpi1200RadioButton_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            SelectDpi(1200);
        }

        private void DpiManualRadioButton_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            SelectManualDpi();
        }

        private void ManualTextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Discards typed text that IsUIntInput rejects.
            e.Handled = !e.Text.IsUIntInput();
        }

        private void ManualTextBox_RequestValidation(object sender, EventArgs e)
        {
            SelectManualDpi();
        }

        private void ResetButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (State == null)
            {
                return;
            }

            // Both the mode and the value are restored before a single update is sent.
            State.Settings.Current.Task.Scan.ManualResolution = State.Settings.Preset.Task.Scan.ManualResolution;
            State.Settings.Current.Task.Scan.Resolution = State.Settings.Preset.Task.Scan.Resolution;

            State.Update.SendSettingsUpdated(UpdateType.Setting, "ResetResolution");
        }

        private void ManualCheckBox_CheckedChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (State == null)
            {
                return;
            }

            bool isChecked = ManualCheckBox.IsChecked ?? false;
            // Toggling in either direction sets the resolution to lastManualDpi. With
            // lastManualDpi 300, turning manual off after 600 selects the 300 button on refresh,
            // and a value of 250 would check the 600 button.
            if (State.Settings.Current.Task.Scan.ManualResolution != isChecked)
            {
                State.Settings.Current.Task.Scan.ManualResolution = isChecked;

                State.Settings.Current.Task.Scan.Resolution = lastManualDpi;

                State.Update.SendSettingsUpdated(UpdateType.Setting, "ManualResolution");
            }
        }
    }
}
