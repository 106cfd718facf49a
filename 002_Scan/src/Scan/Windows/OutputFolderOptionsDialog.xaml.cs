/*
 * Keeps a stored list of output folders. On load it shows the current task's output folder and
 * reads the stored list through StoredFoldersHelper. It offers to save that folder unless the list
 * already holds it, ignoring case. Each change (save, remove, import) rewrites the whole list with
 * StoredFoldersHelper.Serialize and then calls Update, which re-reads the list, refreshes the
 * bound FolderEntries, re-evaluates the Save button and clears the selection. Export writes only
 * the selected folders to a file the user picks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CtxLog;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.Properties;
using Scan.State;

namespace Scan.Windows
{
    public partial class OutputFolderOptionsDialog : Window
    {
        private readonly SharedState state;
        /// <summary>
        /// Working copy of the stored list. Every Update replaces it with what StoredFoldersHelper
        /// returns, so an edit must be serialized before Update runs or it is lost.
        /// </summary>
        private List<string> storedFolders = new List<string>();

        public ObservableCollection<string> FolderEntries { get; set; } = new ObservableCollection<string>();

        /// <summary>
        /// Folder text that was just saved. It keeps Save disabled and the warning hidden right
        /// after a save, when the text would otherwise match its own new entry as a duplicate.
        /// </summary>
        private string lastSaved = "";
        
        private readonly System.Windows.Media.Brush folderTextBlockForegroundBrush;
        private readonly System.Windows.Media.Brush warningTextBlockForegroundBrush;
        private readonly System.Windows.Media.Brush warningBrush;
        
        /// <summary>
        /// The default foreground brushes are read after InitializeComponent so that UpdateSave can
        /// put them back after showing the warning brush.
        /// </summary>
        private OutputFolderOptionsDialog(SharedState state)
        {
            this.state = state;
            InitializeComponent();
            // Makes the dialog's own properties, such as FolderEntries, the binding source.
            DataContext = this;

            folderTextBlockForegroundBrush = FolderTextBlock.Foreground;
            warningTextBlockForegroundBrush = WarningTextBlock.Foreground;
            warningBrush = ResourceHelper.WarningBrush;
        }

        /// <summary>
        /// Shows the dialog modally while the main window is disabled, and returns true only when
        /// the dialog ends with DialogResult true.
        /// </summary>
        public static bool Show(Window owner, SharedState state)
        {
            var dialog = new OutputFolderOptionsDialog(state) { Owner = owner };

            return dialog.ShowDialogWithDisabledMainWindow() == true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Owner.Center(this);
            FolderTextBlock.Text = state.Settings.Current.Task.OutputFile.Folder;
            Update();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Owner.Center(this);
        }

        /// <summary>
        /// The list is reloaded before UpdateSave checks for duplicates, so the check always runs
        /// against the stored data.
        /// </summary>
        private void Update()
        {
            GetStoredFolders();
            UpdateSave();
            UpdateModifyButtons();
            FoldersListBox.SelectedItems.Clear();
        }

        private void GetStoredFolders()
        {
            storedFolders = StoredFoldersHelper.Deserialize();
            FolderEntries.Clear();
            storedFolders.ForEach(FolderEntries.Add);
        }

        /// <summary>
        /// Chooses one of three states for the folder text. lastSaved is first dropped when it no
        /// longer equals the text, so it only counts for the text it was set from. For example,
        /// lastSaved "C:\Scans" with text "D:\Out" resets to "", the first test fails, and the
        /// duplicate check decides. An empty text equals the empty lastSaved, so it lands in the
        /// first branch with Save disabled.
        /// </summary>
        private void UpdateSave()
        {
            var current = FolderTextBlock.Text;

            if (lastSaved != current)
            {
                lastSaved = "";
            }

            if (lastSaved == current)
            {
                FolderTextBlock.Foreground = folderTextBlockForegroundBrush;
                WarningTextBlock.Foreground = warningTextBlockForegroundBrush;
                WarningTextBlock.Text = "";

                SaveButton.IsEnabled = false;
            }
            else if (storedFolders.Any(x => x.Equals(current, StringComparison.OrdinalIgnoreCase)))
            {
                FolderTextBlock.Foreground = warningBrush;
                WarningTextBlock.Foreground = warningBrush;
                WarningTextBlock.Text = Properties.Resources.OutputFolderOptionsDialog_FolderAlreadyExists;

                SaveButton.IsEnabled = false;
            }
            else
            {
                FolderTextBlock.Foreground = folderTextBlockForegroundBrush;
                WarningTextBlock.Foreground = warningTextBlockForegroundBrush;
                WarningTextBlock.Text = "";

                SaveButton.IsEnabled = true;
            }
        }

        private void UpdateModifyButtons()
        {
            RemoveButton.IsEnabled = FoldersListBox.SelectedItems.Count > 0;
            ExportButton.IsEnabled = FoldersListBox.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Adds the shown folder, sorts the list with the default string comparer and persists it.
        /// lastSaved is set before Update, so the folder, now in the list, shows as just saved
        /// instead of as a duplicate.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            storedFolders.Add(FolderTextBlock.Text);
            storedFolders.Sort();
            StoredFoldersHelper.Serialize(storedFolders);
            lastSaved = FolderTextBlock.Text;
            Update();
        }

        private void FoldersListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateModifyButtons();
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            var selected = FoldersListBox.SelectedItems.Cast<string>().ToList();
            
            if (selected.Count == 0)
            {
                return;
            }
            
            // Entries are removed by exact, case-sensitive match. This works because the selected
            // items are the same strings that were loaded into the list.
            storedFolders = storedFolders.Where(x => !selected.Contains(x)).ToList();
            StoredFoldersHelper.Serialize(storedFolders);
            Update();
        }

        /// <summary>
        /// Any failure reading the file is logged and yields an empty list, so a failed import
        /// leaves the stored folders as they were.
        /// </summary>
        private static List<string> Import(string filename)
        {
            try
            {
                return StoredFoldersHelper.Deserialize(filename);
            }
            catch (Exception e)
            {
                Log.WriteLine(CtxLog.Log.Level.Error, "Unable to import: " + filename);
                Log.LogException(e);

                return new List<string>();
            }
        }
        
        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            var filename = FileDialogHelper.ShowLoadXmlFile(this, Properties.Resources.OutputFolderOptionsDialog_ExportFilename);
            
            if (filename == null)
            {
                return;
            }

            var folders = Import(filename);

            // Merges without case-insensitive duplicates: grouping on the upper-cased text keeps
            // the first item of each group, and existing entries come first, so they win. For
            // example, stored "C:\Scans" plus imported "c:\scans" and "D:\Out" gives "C:\Scans",
            // "D:\Out" in that order, with no sort.
            storedFolders = storedFolders.Concat(folders).GroupBy(x => x.ToUpperInvariant()).Select(x => x.First()).ToList();
            StoredFoldersHelper.Serialize(storedFolders);
            Update();
        }

        private void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            var filename = FileDialogHelper.ShowSaveXmlFile(this, Properties.Resources.OutputFolderOptionsDialog_ExportFilename);

            if (filename == null)
            {
                return;
            }

            // Only the selected folders are exported, not the whole stored list.
            var selected = FoldersListBox.SelectedItems.Cast<string>().ToList();
            
            StoredFoldersHelper.Serialize(filename, selected);
        }

        private void HeaderPanel_CloseClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
