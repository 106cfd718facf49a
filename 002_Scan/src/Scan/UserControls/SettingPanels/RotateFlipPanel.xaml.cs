/*
 * Shows and edits the rotation and flip settings of the current task, keeping four rotation radio
 * buttons, two flip check boxes and two reset buttons in step with SharedState. OnSettingsUpdated
 * copies the current values onto the controls and enables each reset button only when its values
 * differ from the preset. The control handlers write a changed value into Settings.Current and
 * announce it through State.Update.SendSettingsUpdated under the changed setting's name. Each one
 * compares first, so a handler run with the value already stored sends nothing. Nothing happens
 * until State has been assigned.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.State;
using Scan.UserControls.MainWindowPanels;

namespace Scan.UserControls.SettingPanels
{
    public partial class RotateFlipPanel : IUpdatingPanel
    {
        public RotateFlipPanel()
        {
            InitializeComponent();
            OnSettingsUpdated(this, EventArgs.Empty);
        }
        
        public SharedState? State { get; set; }

        public void OnSettingsUpdated(object sender, EventArgs e)
        {
            if (this.InDesignMode())
            {
                return;
            }

            // The constructor's call always arrives here with State still null, so it changes no
            // control.
            if (State is null)
            {
                return;
            }

            var settings = State.Settings.Current.Task.RotateFlip;
            var defaults = State.Settings.Preset.Task.RotateFlip;

            GetMatchingRotateButton(settings.Rotation).IsChecked = true;
            FlipHorizontalCheckBox.IsChecked = settings.FlipHorizontal;
            FlipVerticalCheckBox.IsChecked = settings.FlipVertical;
            // Reset rotation is enabled when Current and Preset differ, e.g. Right against a
            // preset of None enables it; reset flip is enabled if either flag differs.
            ResetRotationButton.IsEnabled = settings.Rotation != defaults.Rotation;
            ResetFlipButton.IsEnabled = settings.FlipHorizontal != defaults.FlipHorizontal || settings.FlipVertical != defaults.FlipVertical;
        }

        /// <summary>
        /// Left maps to the 270 button and Right to the 90 button; any value not listed falls back
        /// to the 0 button.
        /// </summary>
        private RadioButton GetMatchingRotateButton(RotationType rotation)
        {
            return rotation switch
            {
                RotationType.None => Rotate0RadioButton,
                RotationType.Left => Rotate270RadioButton,
                RotationType.Half => Rotate180RadioButton,
                RotationType.Right => Rotate90RadioButton,
                _ => Rotate0RadioButton
            };
        }

        /// <summary>
        /// The equality check keeps a Checked event for the rotation already stored from sending a
        /// redundant update.
        /// </summary>
        private void SelectRotate(RotationType rotation)
        {
            if (State is null)
            {
                return;
            }

            if (State.Settings.Current.Task.RotateFlip.Rotation != rotation)
            {
                State.Settings.Current.Task.RotateFlip.Rotation = rotation;
                State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(State.Settings.Current.Task.RotateFlip.Rotation));
            }
        }

        private void Rotate0RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            SelectRotate(RotationType.None);
        }

        private void Rotate180RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            SelectRotate(RotationType.Half);
        }

        private void Rotate90RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            SelectRotate(RotationType.Right);
        }

        private void Rotate270RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            SelectRotate(RotationType.Left);
        }

        /// <summary>
        /// Unlike the Checked handlers, this writes and notifies without comparing, so each click
        /// sends an update.
        /// </summary>
        private void ResetRotationButton_Click(object sender, RoutedEventArgs e)
        {
            if (State is null)
            {
                return;
            }

            State.Settings.Current.Task.RotateFlip.Rotation = State.Settings.Preset.Task.RotateFlip.Rotation;
            State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(State.Settings.Current.Task.RotateFlip.Rotation));
        }

        private void FlipHorizontalCheckBox_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (State is null)
            {
                return;
            }

            // A null, indeterminate IsChecked counts as unchecked.
            var isChecked = FlipHorizontalCheckBox.IsChecked ?? false;
            if (State.Settings.Current.Task.RotateFlip.FlipHorizontal != isChecked)
            {
                State.Settings.Current.Task.RotateFlip.FlipHorizontal = isChecked;
                State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(State.Settings.Current.Task.RotateFlip.FlipHorizontal));
            }
        }

        private void FlipVerticalCheckBox_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (State is null)
            {
                return;
            }

            var isChecked = FlipVerticalCheckBox.IsChecked ?? false;
            if (State.Settings.Current.Task.RotateFlip.FlipVertical != isChecked)
            {
                State.Settings.Current.Task.RotateFlip.FlipVertical = isChecked;
                State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(State.Settings.Current.Task.RotateFlip.FlipVertical));
            }
        }

        /// <summary>
        /// Both flags are restored together and announced in one notification named FlipBoth rather
        /// than one per flag.
        /// </summary>
        private void ResetFlipButton_Click(object sender, RoutedEventArgs e)
        {
            if (State is null)
            {
                return;
            }

            State.Settings.Current.Task.RotateFlip.FlipHorizontal = State.Settings.Preset.Task.RotateFlip.FlipHorizontal;
            State.Settings.Current.Task.RotateFlip.FlipVertical = State.Settings.Preset.Task.RotateFlip.FlipVertical;
            State.Update.SendSettingsUpdated(UpdateType.Setting, "FlipBoth");
        }
    }
}
