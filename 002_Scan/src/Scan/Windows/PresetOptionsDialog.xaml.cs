/*
 * Manages task presets. The user types a name to save the current task settings under it, and can
 * rename, remove, export and import user presets. Names come from state.Presets in two lists:
 * predefined names, which can't be reused, and custom names, which can be overwritten. After each
 * change, Update re-reads both lists, refreshes the bound UserPresetEntries, recomputes the Save
 * and Overwrite buttons and clears the selection. Export zips the selected preset files flat by
 * file name. Import extracts zip entries into the user preset folder, then clears the current
 * task's preset reference and reloads the custom list.
 */
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.Properties;
using Scan.Settings;
using Scan.State;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CtxLog;
using TELSALIA.Logic.IO.FileSystem;

namespace Scan.Windows
{
    public partial class PresetOptionsDialog : Window
    {
        private readonly SharedState state;

        /// <summary>
        /// Both name lists are re-read on every Update. UpdateSave compares the typed name against
        /// both, ignoring case.
        /// </summary>
        private List<string> predefinedPresets = new List<string>();
        private List<string> userPresets = new List<string>();

        public ObservableCollection<string> UserPresetEntries { get; set; } = new ObservableCollection<string>();
        
        /// <summary>
        /// Name that was just saved. While it equals the typed text, the name is shown as saved
        /// instead of as an existing custom preset that could be overwritten.
        /// </summary>
        private string lastSaved = "";
        
        private readonly System.Windows.Media.Brush presetNameTextBoxForegroundBrush;
        private readonly System.Windows.Media.Brush warningTextBlockForegroundBrush;
        private readonly System.Windows.Media.Brush warningBrush;
        
        /// <summary>
        /// The default foreground brushes are read after InitializeComponent so that UpdateSave can
        /// put them back after a warning.
        /// </summary>
        private PresetOptionsDialog(SharedState sharedState)
        {
            state = sharedState;
            InitializeComponent();
            DataContext = this;

            presetNameTextBoxForegroundBrush = PresetNameTextBox.Foreground;
            warningTextBlockForegroundBrush = WarningTextBlock.Foreground;
            warningBrush = ResourceHelper.WarningBrush;
        }

        /// <summary>
        /// Shows the dialog modally while the main window is disabled, and returns true only when
        /// the dialog ends with DialogResult true.
        /// </summary>
        public static bool Show(Window owner, SharedState state)
        {
            var dialog = new PresetOptionsDialog(state) { Owner = owner };

            return dialog.ShowDialogWithDisabledMainWindow() == true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {   
            Owner.Center(this);
            Update();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Owner.Center(this);
        }

        private void Update()
        {
            GetPresetNames();

            UpdateSave();

            UpdateModifyButtons();
            UserPresetsListBox.SelectedItems.Clear();
        }

        private void GetPresetNames()
        {
            predefinedPresets = state.Presets.GetPredefinedPresets().Select(x => x.Preset).ToList();

            userPresets = state.Presets.GetCustomPresets().Select(x => x.Preset).ToList();

            UserPresetEntries.Clear();
            userPresets.ForEach(UserPresetEntries.Add);
        }

        /// <summary>
        /// Picks one of four states. A just-saved name disables Save. A predefined name is blocked,
        /// with the text and the warning in the warning brush. An existing custom name hides Save
        /// and shows an enabled Overwrite, with only the name in the warning brush. Any other name
        /// enables Save. lastSaved only counts while it equals the text: after saving "Color",
        /// typing "Colors" resets it to "" and the name is judged afresh. An empty name matches the
        /// empty lastSaved, so Save stays disabled.
        /// </summary>
        private void UpdateSave()
        {
            var current = PresetNameTextBox.Text;

            if (lastSaved != current) 
            {
                lastSaved = "";
            }

            if (lastSaved == current)
            {
                PresetNameTextBox.Foreground = presetNameTextBoxForegroundBrush;
                WarningTextBlock.Foreground = warningTextBlockForegroundBrush;
                WarningTextBlock.Text = "";

                SaveButton.Visibility = Visibility.Visible;
                SaveButton.IsEnabled = false;

                OverwriteButton.Visibility = Visibility.Hidden;
                OverwriteButton.IsEnabled = false;
            }
            else if (predefinedPresets.Any(x => x.Equals(current, StringComparison.OrdinalIgnoreCase)))
            {
                PresetNameTextBox.Foreground = warningBrush;
                WarningTextBlock.Foreground = warningBrush;
                WarningTextBlock.Text = Properties.Resources.PresetOptionsDialog_PredefinedPresetExists;

                SaveButton.Visibility = Visibility.Visible;
                SaveButton.IsEnabled = false;

                OverwriteButton.Visibility = Visibility.Hidden;
                OverwriteButton.IsEnabled = false;
            }
            else if (userPresets.Any(x => x.Equals(current, StringComparison.OrdinalIgnoreCase)))
            {
                PresetNameTextBox.Foreground = warningBrush;
                WarningTextBlock.Foreground = warningTextBlockForegroundBrush;
                WarningTextBlock.Text = Properties.Resources.PresetOptionsDialog_CustomPresetExists;

                SaveButton.Visibility = Visibility.Hidden;
                SaveButton.IsEnabled = false;

                OverwriteButton.Visibility = Visibility.Visible;
                OverwriteButton.IsEnabled = true;
            }
            else
            {
                PresetNameTextBox.Foreground = presetNameTextBoxForegroundBrush;
                WarningTextBlock.Foreground = warningTextBlockForegroundBrush;
                WarningTextBlock.Text = "";

                SaveButton.Visibility = Visibility.Visible;
                SaveButton.IsEnabled = true;

                OverwriteButton.Visibility = Visibility.Hidden;
                OverwriteButton.IsEnabled = false;
            }

            // Only an enabled button becomes the Enter default; when both are disabled, neither
            // is.
            SaveButton.IsDefault = SaveButton.IsEnabled;
            OverwriteButton.IsDefault = OverwriteButton.IsEnabled;
        }

        private void UpdateModifyButtons()
        {
            RemoveButton.IsEnabled = UserPresetsListBox.SelectedItems.Count > 0;
            // Rename needs exactly one selected preset; remove and export accept several.
            RenameButton.IsEnabled = UserPresetsListBox.SelectedItems.Count == 1;
            ExportButton.IsEnabled = UserPresetsListBox.SelectedItems.Count > 0;
        }

        private void PresetNameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Dispatcher.Invoke runs UpdateSave on the dialog's dispatcher thread and waits for it
            // before the handler returns.
            Dispatcher.Invoke(() =>
            {
                UpdateSave();
            });
        }

        /// <summary>
        /// Stores the typed name as the current task's preset, serializes the task under that name
        /// and copies a clone into Settings.Preset.Task. ClearUserPresets runs before Update, which
        /// re-reads the custom names through GetPresetNames. lastSaved is set before Update, so
        /// UpdateSave shows the new name as saved rather than offering to overwrite it.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            state.Settings.Current.Task.Preset = PresetNameTextBox.Text;
            state.Settings.Current.Task.Serialize(PresetNameTextBox.Text);
            state.Settings.Preset.Task = state.Settings.Current.Task.Clone();
            state.Presets.ClearUserPresets();

            lastSaved = PresetNameTextBox.Text;
            Update();
        }

        private void UserPresetsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateModifyButtons();
        }

        /// <summary>
        /// Does nothing unless exactly one preset is selected and the rename dialog returns a name.
        /// The current task's preset reference follows the rename when it named the old preset.
        /// </summary>
        private void RenameButton_Click(object sender, RoutedEventArgs e)
        {
            var selected = UserPresetsListBox.SelectedItems.Cast<string>().ToList();

            if (selected.Count != 1)
            {
                return;
            }

            var name = selected[0];

            var newName = RenamePresetDialog.Show(this, state, name);

            if (newName == null)
            {
                return;
            }

            state.Presets.RenameCustom(name, newName);

            if (state.Settings.Current.Task.Preset == name)
            {
                state.Settings.Current.Task.Preset = newName;
            }

            Update();
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            var selected = UserPresetsListBox.SelectedItems.Cast<string>().ToList();

            if (selected.Count == 0)
            {
                return;
            }

            state.Presets.RemoveCustom(selected);

            // The current preset name is cleared only when it is among the removed names, compared
            // case-sensitively.
            if (selected.Contains(state.Settings.Current.Task.Preset))
            {
                state.Settings.Current.Task.Preset = "";
            }
            
            Update();
        }

        /// <summary>
        /// Extracts one entry into the user preset folder, or into the current directory when
        /// UserPath is null or empty, overwriting any file already there. The resolved destination
        /// must start with the base folder plus a separator, ignoring case; otherwise the entry is
        /// logged and skipped. For example, with base "C:\P" the entry "..\x.xml" resolves to
        /// "C:\x.xml" and is skipped, and the added separator also rejects a sibling such as
        /// "C:\PX\a.xml". Each failure is logged for this entry alone.
        /// </summary>
        private void UnzipPreset(ZipArchiveEntry entry)
        {
            try
            {
                var userPath = state.Presets.UserPath;
                var basePath = Path.GetFullPath(string.IsNullOrEmpty(userPath) ? "." : userPath);
                var destination = Path.GetFullPath(Path.Combine(basePath, entry.FullName));
                var baseWithSeparator = Path.TrimEndingDirectorySeparator(basePath) + Path.DirectorySeparatorChar;

                if (!destination.StartsWith(baseWithSeparator, StringComparison.OrdinalIgnoreCase))
                {
                    Log.WriteLine(CtxLog.Log.Level.Error, "Unable to import: " + entry.FullName);
                    return;
                }

                entry.ExtractToFile(destination, true);
            }
            catch (Exception e)
            {
                Log.WriteLine(CtxLog.Log.Level.Error, "Unable to import: " + entry.FullName);
                Log.LogException(e);
            }
        }

        /// <summary>
        /// This catch covers opening and reading the archive. Each entry's own errors are caught
        /// inside UnzipPreset, so one failing entry does not stop the rest.
        /// </summary>
        private void UnzipPresets(string zipPath)
        {
            try
            {
                using (var archive = ZipFile.OpenRead(zipPath))
                {
                    foreach (var entry in archive.Entries)
                    {
                        UnzipPreset(entry);
                    }
                }
            }
            catch (Exception e)
            {
                Log.WriteLine(CtxLog.Log.Level.Error, "Unable to import: " + zipPath);
                Log.LogException(e);
            }
        }

        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            var filename = FileDialogHelper.ShowLoadZipFile(this, Properties.Resources.PresetOptionsDialog_ExportFilename);

            if (filename == null)
            {
                return;
            }

            // The current task's preset name is cleared and the custom presets are reloaded after
            // every import, whether or not any entry was extracted.
            UnzipPresets(filename);
            state.Settings.Current.Task.Preset = "";
            state.Presets.ClearUserPresets();
            Update();
        }

        /// <summary>
        /// Each entry is named by the file name alone, so exported archives are flat and their
        /// files extract straight into the user preset folder on import.
        /// </summary>
        private void AddPresetToZip(ZipArchive zip, string presetName)
        {
            var path = state.Presets.GetSavePath(presetName);
            
            zip.CreateEntryFromFile(path, Path.GetFileName(path));
        }

        /// <summary>
        /// Any existing file at zipPath is deleted first, so the archive is built from empty. The
        /// using declaration disposes the archive when the method returns, which finishes writing
        /// the zip file.
        /// </summary>
        private void ZipPresets(string zipPath)
        {
            FileUtility.DeleteFile(zipPath);
            
            using var archive = ZipFile.Open(zipPath, ZipArchiveMode.Create);

            var selected = UserPresetsListBox.SelectedItems.Cast<string>().ToList();

            foreach (var preset in selected)
            {
                AddPresetToZip(archive, preset);
            }        
        }
        
        private void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            var filename = FileDialogHelper.ShowSaveZipFile(this, Properties.Resources.PresetOptionsDialog_ExportFilename);

            if (filename == null)
            {
                return;
            }

            ZipPresets(filename);
        }

        private void HeaderPanel_CloseClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
