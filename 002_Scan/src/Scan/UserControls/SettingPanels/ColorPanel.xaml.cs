/*
 * A WPF settings panel that shows and edits the color part of the current task settings held in
 * the shared State. OnSettingsUpdated copies current and preset ColorSettings into the sliders,
 * check boxes and combo boxes, then UpdateEnabled decides which controls can be used. Each
 * control's event handler writes the user's change back into State.Settings.Current.Task.Color and
 * announces it through State.Update.SendSettingsUpdated. The scanner profile list is loaded
 * asynchronously once, the first time the panel refreshes while it is the active settings panel.
 * This load is guarded by initializedState and thisLock. State must be assigned by the owner
 * before anything happens; until then every entry point returns early.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CtxLog;
using TELSALIA.Logic.TaskWrapper;
using TELSALIA.Logic.OS;
using System.Windows.Media.Media3D;
using System.Threading.Tasks;
using Scan.UserControls.SettingPanels;
using Scan.Settings;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.DataTypes;
using Scan.DataTypes.Enums;
using Scan.State;
using VelnoTia;
using System.Windows.Media;
using System.Runtime.CompilerServices;
using GS.GUI.Viewer;
using Scan.Controls;

namespace Scan.UserControls.SettingPanels
{
    /// <summary>
    /// Interaction logic for ColorPanel.xaml
    /// </summary>
    public partial class ColorPanel : UserControl, MainWindowPanels.IUpdatingPanel
    {
        /// <summary>
        /// Progress of the one-time scanner profile load. No means not loaded yet or the last
        /// attempt failed, Working means a load is awaiting, and Yes means loaded; once Yes, the
        /// list is never fetched again.
        /// </summary>
        private enum InitializedState { No, Working, Yes }
        private InitializedState initializedState = InitializedState.No;

        /// <summary>
        /// Refilled in place by UpdateScannerProfiles through SetRange, so this collection instance
        /// stays the one the combo box is bound to.
        /// </summary>
        public ObservableCollection<ValueTextEntry<string>> ScannerProfileEntries { get; private set; } = new ObservableCollection<ValueTextEntry<string>>();
        /// <summary>
        /// Built once in the constructor from every ColorSpace value and never changed afterwards.
        /// </summary>
        public ObservableCollection<ValueTextEntry<ColorSpace>> ColorSpaceEntries { get; private set; } = new ObservableCollection<ValueTextEntry<ColorSpace>>();
        public ObservableCollection<ValueTextEntry<ColorSpaceIntent>> ColorSpaceIntentEntries { get; private set; } = new ObservableCollection<ValueTextEntry<ColorSpaceIntent>>();

        /// <summary>
        /// The profile values from the last successful load, with null values stored as empty
        /// strings. OnSettingsUpdated uses it to check whether the saved profile can be selected.
        /// It stays empty until a load succeeds.
        /// </summary>
        List<string> scannerList = new();

        public ColorPanel()
        {
            InitializeComponent();
            DataContext = this; // needed for ItemSources binding in combo boxes

            // These lists depend only on enum values, not on State, so they can be built before
            // State is assigned.
            UpdateColorSpaces();

            UpdateColorSpaceIntents();

            // State is still null here, so this call returns at the null check. The controls are
            // filled when the owner calls OnSettingsUpdated later, after setting State.
            OnSettingsUpdated(this, EventArgs.Empty);
        }

        /// <summary>
        /// Assigned by the owner after construction. The null-forgiving initializer only silences
        /// the nullable warning; the value really is null until the owner sets it, which is why
        /// every method checks it.
        /// </summary>
        public SharedState State { get; set; } = null!;

        /// <summary>
        /// Exceptions from the fetch are not caught here; they propagate to OnSettingsUpdated,
        /// which resets the load state. ConfigureAwait(true) resumes on the calling context, so the
        /// bound collection is changed on the UI thread.
        /// </summary>
        private async Task UpdateScannerProfiles(ManagedTask task, ScannerFamilyHelper scannerFamily)
        {
            var newerList = await IcmHelper.GetScannerEntries(task, scannerFamily).ConfigureAwait(true);

            // scannerList is replaced before the bound collection is refilled, so both hold the
            // same profiles by the time the selection is set.
            scannerList = newerList.Select(x => x.Value ?? "").ToList();

            Log.Info(string.Join(";", scannerList) ?? "");

            ScannerProfileEntries.SetRange(newerList);
        }

        private void UpdateColorSpaces()
        {
            // One entry per enum value, labelled by Text() and sorted by that label. The combo box
            // order is therefore alphabetical by display text rather than by numeric enum value.
            var newList = Enum.GetValues<ColorSpace>().Select(x => new ValueTextEntry<ColorSpace>() { Value = x, Text = x.Text() }).OrderBy(x => x.Text);

            ColorSpaceEntries = new ObservableCollection<ValueTextEntry<ColorSpace>>(newList);
        }

        private void UpdateColorSpaceIntents()
        {
            var newList = Enum.GetValues<ColorSpaceIntent>().Select(x => new ValueTextEntry<ColorSpaceIntent>() { Value = x, Text = x.Text() }).OrderBy(x => x.Text);

            ColorSpaceIntentEntries = new ObservableCollection<ValueTextEntry<ColorSpaceIntent>>(newList);
        }

        /// <summary>
        /// async void because this is an event handler; the only awaited call is wrapped in
        /// try/catch. It refreshes nothing in the designer, while State is null, or when another
        /// settings panel is active, so the controls reflect the settings only while the Color
        /// panel is shown.
        /// </summary>
        public async void OnSettingsUpdated(object sender, EventArgs e)
        {
            if (this.InDesignMode())
            {
                return;
            }
            else if (State == null)
            {
                return; // correctly called while still null
            }
            else if (State.SettingsPanelState != SettingsPanelState.Color)
            {
                return;
            }

            // related to combo box load issue
            if (initializedState != InitializedState.Yes)
            {
                // Only one caller can move the state from No to Working. A second call arriving
                // while the first is still awaiting sees Working and returns without refreshing
                // the controls; the first call refreshes them when its load finishes.
                lock (thisLock)
                {
                    if (initializedState == InitializedState.Working)
                    {
                        return;
                    }

                    if (initializedState == InitializedState.No)
                    {
                        initializedState = InitializedState.Working;
                    }
                }

                if (initializedState == InitializedState.Working)
                {
                    try
                    {
                        // The control values below are set only after this await, so the profile
                        // selection is matched against the freshly loaded list.
                        await UpdateScannerProfiles(State.Task, State.Scanner.Family).ConfigureAwait(true);

                        initializedState = InitializedState.Yes;
                    }
                    catch (Exception ex)
                    {
                        // Load the list again at the next update
                        Log.LogException(ex);
                        // Going back to No makes the next refresh retry the load. This call still
                        // continues and fills the controls, using whatever scannerList held
                        // before, which is empty if no load has succeeded yet.
                        initializedState = InitializedState.No;
                    }
                }
            }

            ColorSettings presetColor = State.Settings.Preset.Task.Color;
            ColorSettings currentColor = State.Settings.Current.Task.Color;

            // Each slider gets the preset value as Default and the current value as Value. Balance
            // sliders share the SettingsHelper balance range in steps of 1.
            RedBalanceControl.InitAsInt(
                new SettingControlOptionsAsInt()
                {
                    Default = presetColor.Red,
                    Value = currentColor.Red,
                    Min = SettingsHelper.BalanceMin,
                    Max = SettingsHelper.BalanceMax,
                    Inc = 1,
                }
            );

            GreenBalanceControl.InitAsInt(
                new SettingControlOptionsAsInt()
                {
                    Default = presetColor.Green,
                    Value = currentColor.Green,
                    Min = SettingsHelper.BalanceMin,
                    Max = SettingsHelper.BalanceMax,
                    Inc = 1,
                }
            );
            BlueBalanceControl.InitAsInt(
                new SettingControlOptionsAsInt()
                {
                    Default = presetColor.Blue,
                    Value = currentColor.Blue,
                    Min = SettingsHelper.BalanceMin,
                    Max = SettingsHelper.BalanceMax,
                    Inc = 1,
                }
            );

            SaturationControl.InitAsInt(
                new SettingControlOptionsAsInt()
                {
                    Default = presetColor.Saturation,
                    Value = currentColor.Saturation,
                    Min = SettingsHelper.SaturationMin,
                    Max = SettingsHelper.SaturationMax,
                    Inc = 1,
                }
            );

            // If these assignments raise the check box handlers, those handlers find the setting
            // already equal to the control and send no update.
            EnhanceGrayCheckbox.IsChecked = currentColor.EnhanceGray;
            EnableColorManagementCheckbox.IsChecked = currentColor.EnableColorManagement;
            AutoScannerProfileCheckbox.IsChecked = currentColor.AutoScannerProfile;
            // The saved profile is selected only if it is in the loaded list. Otherwise the first
            // entry is selected, and the selection handler then stores that profile as the current
            // one. With an empty list, the selection is left alone.
            if (scannerList.Contains(currentColor.ScannerProfile))
            {
                ScannerProfileComboBox.SelectedValue = currentColor.ScannerProfile;
            }
            else if (scannerList.Count > 0)
            {
                ScannerProfileComboBox.SelectedIndex = 0;
            }

            ColorSpaceComboBox.SelectedValue = currentColor.ColorSpace;
            ColorSpaceIntentComboBox.SelectedValue = currentColor.ColorSpaceIntent;

            // Enabled states are computed last because they depend on the settings values just
            // shown.
            UpdateEnabled();
        }

        /// <summary>
        /// Each Reset button is enabled only when its current value differs from the preset value.
        /// The color management controls are also gated by a chain of conditions.
        /// </summary>
        void UpdateEnabled()
        {
            if (State == null)
            {
                return; // correctly called while still null
            }

            ColorSettings currentColor = State.Settings.Current.Task.Color;
            ColorSettings presetColor = State.Settings.Preset.Task.Color;

            {
                ResetEnhanceGrayButton.IsEnabled = (currentColor.EnhanceGray != presetColor.EnhanceGray); // true: Changed, false: Default, Enable Reset
            }

            {
                // The chain runs as: no open file, then color management checked, then automatic
                // profile unchecked. Example: no file open, management on, auto profile on. The
                // profile label and Reset stay enabled, but the profile combo box is disabled.
                bool isCtspScan = (false == State.Data.IsFileOpen());
                bool isColorManagementOn = (isCtspScan && currentColor.EnableColorManagement);
                bool isScannerProfileManual = (isColorManagementOn && !currentColor.AutoScannerProfile);

                ColorManagementTitle.IsEnabled = isCtspScan;

                EnableColorManagementLabel.IsEnabled = isCtspScan;
                EnableColorManagementCheckbox.IsEnabled = isCtspScan;
                ResetEnableColorManagementButton.IsEnabled = isCtspScan && (currentColor.EnableColorManagement != presetColor.EnableColorManagement); // true: Changed, false: Default, Enable Reset

                AutoScannerProfileLabel.IsEnabled = isColorManagementOn;
                AutoScannerProfileCheckbox.IsEnabled = isColorManagementOn;

                ScannerProfileLabel.IsEnabled = isColorManagementOn;
                ScannerProfileComboBox.IsEnabled = isScannerProfileManual;

                // The profile comparison takes the current image type, so equality here is decided
                // by ScannerProfileEquals rather than by comparing the profile strings directly.
                ResetScannerProfileButton.IsEnabled = isColorManagementOn && (!currentColor.ScannerProfileEquals(presetColor, State.Settings.Current.Task.ImageType)); // true: Changed, false: Default, Enable Reset

                ColorSpaceLabel.IsEnabled = isColorManagementOn;
                ColorSpaceComboBox.IsEnabled = isColorManagementOn;
                ResetColorSpaceButton.IsEnabled = isColorManagementOn && (currentColor.ColorSpace != presetColor.ColorSpace); // true: Changed, false: Default, Enable Reset

                ColorSpaceIntentLabel.IsEnabled = isColorManagementOn;
                ColorSpaceIntentComboBox.IsEnabled = isColorManagementOn;
                ResetColorSpaceIntentButton.IsEnabled = isColorManagementOn && (currentColor.ColorSpaceIntent != presetColor.ColorSpaceIntent); // true: Changed, false: Default, Enable Reset
            }
        }

        // Thread synchronization
        private readonly object thisLock = new();

        /// <summary>
        /// The value handlers below all follow the same pattern. They ignore events while State is
        /// null, read the control, and write and announce the value only if it differs. That check
        /// keeps values pushed in by OnSettingsUpdated from sending updates.
        /// </summary>
        private void SaturationControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (State == null) return;

            ColorSettings currentColor = State.Settings.Current.Task.Color;

            var value = SaturationControl.ValueAsInt;

            if (currentColor.Saturation != value)
            {
                currentColor.Saturation = value;
                State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(currentColor.Saturation));
            }
        }

        private void RedBalanceControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (State == null) return;

            ColorSettings currentColor = State.Settings.Current.Task.Color;

            var value = RedBalanceControl.ValueAsInt;

            if (currentColor.Red != value)
            {
                currentColor.Red = value;
                // The update name is the literal "RedBalance", not nameof(Red), so listeners
                // receive this string for red balance changes. Green and blue follow the same
                // scheme.
                State.Update.SendSettingsUpdated(UpdateType.Setting, "RedBalance");
            }
        }

        private void GreenBalanceControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (State == null) return;

            ColorSettings currentColor = State.Settings.Current.Task.Color;

            var value = GreenBalanceControl.ValueAsInt;

            if (currentColor.Green != value)
            {
                currentColor.Green = value;
                State.Update.SendSettingsUpdated(UpdateType.Setting, "GreenBalance");
            }
        }

        private void BlueBalanceControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (State == null) return;

            ColorSettings currentColor = State.Settings.Current.Task.Color;

            var value = BlueBalanceControl.ValueAsInt;

            if (currentColor.Blue != value)
            {
                currentColor.Blue = value;
                State.Update.SendSettingsUpdated(UpdateType.Setting, "BlueBalance");
            }
        }

        private void EnhanceGrayCheckbox_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (State == null) return;

            ColorSettings currentColor = State.Settings.Current.Task.Color;

            // A null IsChecked, the indeterminate state, is stored as false.
            var value = EnhanceGrayCheckbox.IsChecked ?? false;

            if (currentColor.EnhanceGray != value)
            {
                currentColor.EnhanceGray = value;
                State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(currentColor.EnhanceGray));
            }
        }

        private void ResetEnhanceGrayButton_Click(object sender, RoutedEventArgs e)
        {
            if (State == null) return;

            ColorSettings currentColor = State.Settings.Current.Task.Color;
            ColorSettings presetColor = State.Settings.Preset.Task.Color;

            // Reset only writes and sends an update when the value actually differs from the
            // preset.
            if (currentColor.EnhanceGray != presetColor.EnhanceGray)
            {
                currentColor.EnhanceGray = presetColor.EnhanceGray;
                State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(currentColor.EnhanceGray));
            }
        }

        private void EnableColorManagementCheckbox_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (State == null) return;

            ColorSettings currentColor = State.Settings.Current.Task.Color;

            var value = EnableColorManagementCheckbox.IsChecked ?? false;

            if (currentColor.EnableColorManagement != value)
            {
                currentColor.EnableColorManagement = value;
                State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(currentColor.EnableColorManagement));
            }
        }

        private void ResetEnableColorManagementButton_Click(object sender, RoutedEventArgs e)
        {
            if (State == null) return;

            ColorSettings currentColor = State.Settings.Current.Task.Color;
            ColorSettings presetColor = State.Settings.Preset.Task.Color;

            if (currentColor.EnableColorManagement != presetColor.EnableColorManagement)
            {
                currentColor.EnableColorManagement = presetColor.EnableColorManagement;
                State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(currentColor.EnableColorManagement));
            }
        }

        private void AutoScannerProfileCheckbox_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (State == null) return;

            ColorSettings currentColor = State.Settings.Current.Task.Color;

            var value = AutoScannerProfileCheckbox.IsChecked ?? false;

            if (currentColor.AutoScannerProfile != value)
            {
                currentColor.AutoScannerProfile = value;
                State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(currentColor.AutoScannerProfile));
            }
        }

        private void ScannerProfileComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (State == null) return;

            // Ignores selections with no string value, such as a cleared selection while the
            // profile list is being refilled.
            if (!(ScannerProfileComboBox.SelectedValue is string)) return;

            ColorSettings currentColor = State.Settings.Current.Task.Color;

            var value = (string)ScannerProfileComboBox.SelectedValue;

            if (currentColor.ScannerProfile != value)
            {
                currentColor.ScannerProfile = value;
                State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(currentColor.ScannerProfile));
            }
        }

        private void ResetScannerProfileButton_Click(object sender, RoutedEventArgs e)
        {
            if (State == null) return; // correctly called while still null

            ColorSettings currentColor = State.Settings.Current.Task.Color;
            ColorSettings presetColor = State.Settings.Preset.Task.Color;

            // Restores both the automatic-profile flag and the profile name together. It always
            // sends an update, under the combined name "ResetScannerProfile", even when nothing
            // changed.
            currentColor.AutoScannerProfile = presetColor.AutoScannerProfile;
            currentColor.ScannerProfile = presetColor.ScannerProfile;

            State.Update.SendSettingsUpdated(UpdateType.Setting, "ResetScannerProfile");
        }

        private void ColorSpaceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (State == null) return;

            if (!(ColorSpaceComboBox.SelectedValue is ColorSpace)) return;

            ColorSettings currentColor = State.Settings.Current.Task.Color;

            var value = (ColorSpace)ColorSpaceComboBox.SelectedValue;

            if (currentColor.ColorSpace != value)
            {
                currentColor.ColorSpace = value;
                State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(currentColor.ColorSpace));
            }
        }

        private void ResetColorSpaceButton_Click(object sender, RoutedEventArgs e)
        {
            if (State == null) return; // correctly called while still null

            ColorSettings currentColor = State.Settings.Current.Task.Color;
            ColorSettings presetColor = State.Settings.Preset.Task.Color;

            // Unlike the EnhanceGray reset, there is no equality check here, so an update is sent
            // on every click.
            currentColor.ColorSpace = presetColor.ColorSpace;

            State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(currentColor.ColorSpace));
        }

        private void ColorSpaceIntentComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (State == null) return;

            if (!(ColorSpaceIntentComboBox.SelectedValue is ColorSpaceIntent)) return;

            ColorSettings currentColor = State.Settings.Current.Task.Color;

            var value = (ColorSpaceIntent)ColorSpaceIntentComboBox.SelectedValue;

            if (currentColor.ColorSpaceIntent != value)
            {
                currentColor.ColorSpaceIntent = value;
                State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(currentColor.ColorSpaceIntent));
            }
        }

        private void ResetColorSpaceIntentButton_Click(object sender, RoutedEventArgs e)
        {
            if (State == null) return; // correctly called while still null

            ColorSettings currentColor = State.Settings.Current.Task.Color;
            ColorSettings presetColor = State.Settings.Preset.Task.Color;

            // Same as the color space reset: the preset value is copied and an update is sent
            // unconditionally.
            currentColor.ColorSpaceIntent = presetColor.ColorSpaceIntent;

            State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(currentColor.ColorSpaceIntent));
        }
    }
}
