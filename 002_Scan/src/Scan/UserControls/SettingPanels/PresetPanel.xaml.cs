/*
 * Fills a preset combo box from the shared state's preset list and applies the chosen preset to
 * the task settings. OnSettingsUpdated refreshes the panel from SharedState and rebuilds the
 * entries through UpdatePresetEntries. That rebuild also caches the list in presetList, so that
 * when the drop-down closes, an entry's value can be mapped back to a preset by index. Negative
 * values mark special entries, and the only one defined opens the options dialog. Until State is
 * assigned, every handler returns without doing anything.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Markup;
using Scan.DataTypes;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Settings;
using Scan.State;
using Scan.UserControls.MainWindowPanels;
using Scan.Windows;
using CtxLog;
using Scan.Properties;

namespace Scan.UserControls.SettingPanels
{
    /// <summary>
    /// Interaction logic for PresetPanel.xaml
    /// </summary>
    public partial class PresetPanel : IUpdatingPanel
    {
        #region Fields
        /// <summary>
        /// Snapshot of presets.Get() from the last entry rebuild. Entry values 0 to Count-1 index
        /// into it, so it must stay in step with PresetEntries.
        /// </summary>
        private List<TaskSettings> presetList = new List<TaskSettings>();
        #endregion

        #region Constructors

        public PresetPanel()
        {
            InitializeComponent();
            DataContext = this;

            // State is still null while the constructor runs, so this call returns at once. The
            // first real refresh comes when OnSettingsUpdated is called after State is set.
            OnSettingsUpdated(this, EventArgs.Empty);
        }

        #endregion

        #region Properties
        /// <summary>
        /// Bound through DataContext = this. It may hold a null item, which UpdatePresetEntries
        /// adds as a separator.
        /// </summary>
        public ObservableCollection<ValueTextEntry<int>> PresetEntries { get; } = new ObservableCollection<ValueTextEntry<int>>();
        public SharedState? State { get; set; }
        #endregion

        #region Event Handlers
        public void OnSettingsUpdated(object? sender, EventArgs e)
        {
            // Debug state?
            if (State is null)
            {
                return;
            }

            // Preset only updated on complete settings refresh
            IsEnabled = State.SettingsPanelState != SettingsPanelState.Position;
            // Choosing another preset is blocked while a file is open, even when the panel itself
            // is enabled.
            PresetComboBox.IsEnabled = !State.Data.IsFileOpen();
            UpdatePresetEntries(State.Presets, State.Settings.Current.Task.Preset);

            // Add indicator, if changed
            PresetComboBox.ShowExtraText = !string.IsNullOrEmpty(State.Settings.Current.Task.Preset)
                && !State.Settings.Preset.Task.PresetEquals(State.Settings.Current.Task, State.Data.Has16BitInput());
        }

        /// <summary>
        /// Builds the whole item list first and then swaps it in with SetNullableRange. When a
        /// preset is already set, the list starts with Options (value -10) and a separator.
        /// Example: with presets A and B, the list is Options(-10), separator, A(0), B(1). A
        /// therefore sits at position 2 but keeps value 0, so it is the value, not the position,
        /// that carries the preset index.
        /// </summary>
        private void UpdatePresetEntries(Presets presets, string selected)
        {
            // Debug state?
            bool showOptions = !string.IsNullOrEmpty(State?.Settings.Current.Task.Preset);

            // Create entries
            List<ValueTextEntry<int>> entries = new List<ValueTextEntry<int>>();
            if (showOptions)
            {
                entries.Add(new ValueTextEntry<int> { Value = (int)SpecialEntry.Options, Text = Properties.Resources.PresetPanel_OptionsEntry });
                entries.Add(null!); // Separator
            }

            // Add simple presets
            presetList = presets.Get();
            for (int i = 0; i < presetList.Count; i++)
            {
                entries.Add(new ValueTextEntry<int> { Value = i, Text = presetList[i].Preset });
            }

            // Update entries
            PresetEntries.SetNullableRange(entries);
            // Shows the selected preset's name as text instead of selecting an item by value.
            PresetComboBox.Text = selected;
        }

        private void PresetComboBox_DropDownClosed(object sender, EventArgs e)
        {
            // Debug state?
            if (State == null)
            {
                // Shouldn't happen
                return;
            }

            // Debug selected value?
            if (PresetComboBox.SelectedValue == null)
            {
                return;
            }

            // Got selected value
            var index = (int)PresetComboBox.SelectedValue;
            // Negative values are special entries and never preset indices.
            if (index < 0)
            {
                OnSpecialEntrySelected(index);
                return;
            }

            // Got actual preset entry
            bool wasEstablished = !string.IsNullOrEmpty(State.Settings.Current.Task.Preset);
            // The chosen preset is cloned into Preset.Task and its tags are replaced for the
            // scanner family. A second clone of that result then becomes Current.Task, which
            // OnSettingsUpdated compares against Preset.Task to show the changed indicator.
            State.Settings.Preset.Task = presetList[index].Clone();
            State.Settings.Preset.Task.ReplaceTags(State.Scanner.Family); // Not in OnSettingsUpdated()
            State.Settings.Current.Task = State.Settings.Preset.Task.Clone();

            // If a preset was already in effect, the switch is sent as a setting change under a
            // unique history entry name. When starting from no preset, the update state is reset
            // instead.
            if (wasEstablished)
            {
                State.Update.SendSettingsUpdated(UpdateType.Setting, History.GetUniquePresetEntry());
            }
            else
            {
                // Just show current
                State.Update.Reset();
            }
        }

        /// <summary>
        /// Unknown negative values are logged as errors and otherwise ignored.
        /// </summary>
        private void OnSpecialEntrySelected(int index)
        {
            switch (index)
            {
                case (int)SpecialEntry.Options:
                    OnOptionsSelected();
                    break;
                default:
                    Log.WriteLine(Log.Level.Error, $"Unsupported index: {index}");
                    break;
            }
        }

        private void OnOptionsSelected()
        {
            if (State == null)
            {
                return;
            }

            // Show options and broadcast update even if only simple save
            PresetOptionsDialog.Show(Application.Current.MainWindow, State);
            // Sent after Show returns, whatever was done in the dialog.
            State.Update.SendSettingsUpdated(UpdateType.Setting, History.GetUniquePresetEntry());
        }
        #endregion

        #region Helper Definitions
        private enum SpecialEntry
        {
            /// <summary>
            /// Negative, so it cannot collide with preset indices, which start at 0.
            /// </summary>
            Options = -10,
        }
        #endregion
    }
}
