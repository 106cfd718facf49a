/*
 * Shows and edits two RD flags, modified gamma and descreen, which live in State.Settings.RD
 * rather than in the task settings. Because of that, there is no preset comparison or reset button
 * here. OnSettingsUpdated copies both flags into the check boxes. Each check box handler writes
 * its flag and sends a settings update only when the value changed, so refreshing the boxes from
 * settings sends nothing.
 */
using System;
using System.Windows;
using Scan.DataTypes.Enums;
using Scan.State;
using Scan.ExtensionMethods;
using Scan.Settings;
using CtxLog;

namespace Scan.UserControls.SettingPanels
{
    /// <summary>
    /// Interaction logic for RdPanel.xaml
    /// </summary>
    public partial class RdPanel
    {
        #region Constructors

        public RdPanel()
        {
            InitializeComponent();

            // State is still null during construction, so this returns at once.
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
            RdSettings rd = State.Settings.RD;
            
            // Records in settings
            UseModifiedGammaCheckBox.IsChecked = rd.UseModifiedGamma;
            DescreenCheckBox.IsChecked = rd.Descreen;
        }
        #endregion

        #region Use Modified Gamma - Event Handlers

        private void UseModifiedGammaCheckBox_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // Debug state?
            if (State == null)
            {
                // Shouldn't happen
                return;
            }

            // An indeterminate (null) check state counts as false.
            bool value = UseModifiedGammaCheckBox.IsChecked ?? false;

            if (State.Settings.RD.UseModifiedGamma != value)
            {
                State.Settings.RD.UseModifiedGamma = value;
                State.Update.SendSettingsUpdated(UpdateType.Setting, "UseModifiedGamma");
            }
        }
        #endregion

        #region Descreen - Event Handlers

        private void DescreenCheckBox_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // Debug state?
            if (State == null)
            {
                // Shouldn't happen
                return;
            }

            // Comparing before writing keeps refreshes from OnSettingsUpdated from sending
            // updates.
            bool value = DescreenCheckBox.IsChecked ?? false;

            if (State.Settings.RD.Descreen != value)
            {
                State.Settings.RD.Descreen = value;
                State.Update.SendSettingsUpdated(UpdateType.Setting, "Descreen");
            }
        }
        #endregion
    }
}
