/*
 * Shows and edits the scan speed limit of the current task as three radio buttons plus a reset
 * button, kept in step with SharedState. OnSettingsUpdated checks the button for the current value
 * and enables reset only when it differs from the preset. Each button's Checked handler routes
 * through SelectSpeedLimit, which writes and announces only a real change, under the name
 * SpeedLimit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Scan.DataTypes;
using Scan.DataTypes.Enums;
using Scan.Dialogs;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.State;
using Scan.UserControls.MainWindowPanels;

namespace Scan.UserControls.SettingPanels
{
    public partial class SpeedPanel : IUpdatingPanel
    {
        public SpeedPanel()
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

            // State is still null during the constructor's call, so that call changes no control.
            if (State is null)
            {
                return;
            }

            var settings = State.Settings.Current.Task.Scan;
            var defaults = State.Settings.Preset.Task.Scan;

            GetMatchingSpeedLimitButton(settings.SpeedLimit).IsChecked = true;
            ResetSpeedLimitButton.IsEnabled = settings.SpeedLimit != defaults.SpeedLimit;
        }

        /// <summary>
        /// Slow and Medium have their own buttons; Fast and any other value show the Fast button.
        /// </summary>
        private RadioButton GetMatchingSpeedLimitButton(SpeedLimitType speedLimit)
        {
            return speedLimit switch
            {
                SpeedLimitType.Slow => SpeedLimitSlowButton,
                SpeedLimitType.Medium => SpeedLimitMediumButton,
                _ => SpeedLimitFastButton
            };
        }

        /// <summary>
        /// Reset writes the preset and notifies without comparing, so each click sends an update.
        /// </summary>
        private void ResetSpeedLimitButton_Click(object sender, RoutedEventArgs e)
        {
            if (State is null)
            {
                return;
            }

            State.Settings.Current.Task.Scan.SpeedLimit = State.Settings.Preset.Task.Scan.SpeedLimit;
            State.Update.SendSettingsUpdated(UpdateType.Setting, "SpeedLimit");
        }

        /// <summary>
        /// Comparing first means a Checked event for the limit already stored sends nothing.
        /// </summary>
        private void SelectSpeedLimit(SpeedLimitType speedLimit)
        {
            if (State is null)
            {
                return;
            }

            if (State.Settings.Current.Task.Scan.SpeedLimit != speedLimit)
            {
                State.Settings.Current.Task.Scan.SpeedLimit = speedLimit;
                State.Update.SendSettingsUpdated(UpdateType.Setting, "SpeedLimit");
            }
        }

        private void SpeedLimitSlowButton_Checked(object sender, RoutedEventArgs e)
        {
            SelectSpeedLimit(SpeedLimitType.Slow);
        }

        private void SpeedLimitMediumButton_Checked(object sender, RoutedEventArgs e)
        {
            SelectSpeedLimit(SpeedLimitType.Medium);
        }

        private void SpeedLimitFastButton_Checked(object sender, RoutedEventArgs e)
        {
            SelectSpeedLimit(SpeedLimitType.Fast);
        }
    }
}
