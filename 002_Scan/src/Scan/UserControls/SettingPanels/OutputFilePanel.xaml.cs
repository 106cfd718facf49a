/*
 * Lets the user edit the output-file part of the current task settings: destination folder and
 * filename, file format, what to do when the file already exists, saving as 16-bit, and the
 * compression options for each format. OnSettingsUpdated is the single refresh path. It copies
 * State.Settings.Current.Task.OutputFile into the controls and enables each reset button only
 * while its value differs from the same setting in State.Settings.Preset. It also shows only the
 * compression rows that apply to the selected format. The event handlers work the other way: they
 * write the changed value into the current settings and call State.Update.SendSettingsUpdated, but
 * only when the value actually differs. Until State is assigned, every handler and the refresh
 * return without doing anything.
 */
using CtxLog;
using Scan.DataTypes;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.Properties;
using Scan.Settings;
using Scan.State;
using Scan.UserControls.MainWindowPanels;
using Scan.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Scan.UserControls.SettingPanels
{
	/// <summary>
	/// Interaction logic for OutputFilePanel.xaml
	/// </summary>
	public partial class OutputFilePanel : IUpdatingPanel
	{
		/// <summary>
		/// Items for the combo boxes, bound from XAML through DataContext. Each Value holds either
		/// an enum value cast to int or, for FolderEntries, a stored-folder index or a
		/// SpecialFolderEntry value. Handlers turn it back into the setting.
		/// </summary>
		public ObservableCollection<ValueTextEntry<int>> FolderEntries { get; } = [];
		public ObservableCollection<ValueTextEntry<int>> FilenameEntries { get; } = [];
		public ObservableCollection<ValueTextEntry<int>> SaveAsTypeEntries { get; } = [];
		public ObservableCollection<ValueTextEntry<int>> IfFileExistsEntries { get; } = [];
		public ObservableCollection<ValueTextEntry<int>> DwfBlackWhiteCompressionEntries { get; } = [];
		public ObservableCollection<ValueTextEntry<int>> Jpeg2000CompressionEntries { get; } = [];
		public ObservableCollection<ValueTextEntry<int>> TiffColorGrayscaleCompressionEntries { get; } = [];
		public ObservableCollection<ValueTextEntry<int>> TiffBlackWhiteCompressionEntries { get; } = [];

		/// <summary>
		/// Shared settings and update channel. It is not set by the constructor, so it stays null
		/// until the owner assigns it. Every method checks it first.
		/// </summary>
		public SharedState? State { get; set; }

		/// <summary>
		/// Set once the label column has been fitted while the panel was visible. From then on,
		/// UpdateLabelColumnWidth no longer calls UpdateLayout on each refresh.
		/// </summary>
		private bool labelColumnWidthInitialized;

		/// <summary>
		/// Builds the folder and filename drop-downs right away because they do not depend on
		/// State. All settings-driven content waits for OnSettingsUpdated.
		/// </summary>
		public OutputFilePanel()
		{
			InitializeComponent();
			// Binding paths in the XAML resolve against this panel's own collection properties.
			DataContext = this;

			UpdateFolderDropDown();
			UpdateFilenameDropDown();

			// State is still null here, so this call returns early. Controls are filled on the
			// first refresh after State is assigned.
			OnSettingsUpdated(this, EventArgs.Empty);
		}

		/// <summary>
		/// The values are negative, so they never collide with stored-folder entries, whose Values
		/// are the indices 0, 1, 2 and so on. InsertField is also reused as the only entry of the
		/// filename drop-down.
		/// </summary>
		private enum SpecialFolderEntry
		{
			Options = -10,
			Pictures = -20,
			InsertField = -30,
		}

		/// <summary>
		/// Refreshes every control from the current and preset output-file settings. Visibility is
		/// decided last, inside UpdateCompression, so it reflects the newly loaded file format.
		/// </summary>
		public void OnSettingsUpdated(object? sender, EventArgs e)
		{
			if (this.InDesignMode())
				return;

			if (State == null)
				return;

			// While the panel has never been visible, the whole refresh is skipped. Controls keep
			// stale values until a refresh arrives after the panel is shown.
			if (!UpdateLabelColumnWidth())
				return;

			// Current holds the values being edited. Preset holds the values the reset buttons
			// restore and compare against.
			var current = State.Settings.Current.Task.OutputFile;
			var preset = State.Settings.Preset.Task.OutputFile;

			FolderTextBox.Text = current.Folder;
			FileNameTextBox.Text = current.Filename;

			UpdateEnabling(current, preset);
			UpdateSaveAsType(current.FileFormat);
			UpdateIfFileExists(current.IfFileExists);
			UpdateSaveAs16Bit(current, preset, State.Data.Has16BitInput());
			UpdateCompression(current, preset);
		}

		/// <summary>
		/// Returns true once the label column has been fitted. It returns false while the panel is
		/// not visible, because the column width can only be measured when the panel is visible.
		/// </summary>
		private bool UpdateLabelColumnWidth()
		{
			if (labelColumnWidthInitialized)
				return true;

			// Forces a layout pass so IsVisible and the grid's measured sizes are up to date
			// before they are read.
			UpdateLayout();
			if (!IsVisible)
				return false;

			LabelColumnHelper.FitWidth(LabelColumn, RootGrid);
			labelColumnWidthInitialized = true;
			return true;
		}

		/// <summary>
		/// A reset button is enabled exactly when its setting differs from the preset. For example,
		/// Folder "D:\out" against a preset of "C:\scans" enables ResetFolderButton.
		/// </summary>
		private void UpdateEnabling(OutputFileSettings current, OutputFileSettings preset)
		{
			ResetFolderButton.IsEnabled = current.Folder != preset.Folder;
			ResetFileNameButton.IsEnabled = current.Filename != preset.Filename;
			ResetSaveAsTypeButton.IsEnabled = current.FileFormat != preset.FileFormat;
			ResetIfFileExistsButton.IsEnabled = current.IfFileExists != preset.IfFileExists;
		}

		/// <summary>
		/// Rebuilds the folder drop-down: the fixed commands first, then one entry per stored
		/// folder. It is called again after the options dialog closes, because that dialog can
		/// change the stored list.
		/// </summary>
		private void UpdateFolderDropDown()
		{
			// The null item sits between the Options and Pictures entries. That null is why
			// SetNullableRange is used below instead of SetRange.
			List<ValueTextEntry<int>> list = [
				new ValueTextEntry<int> { Value = (int)SpecialFolderEntry.InsertField, Text = Properties.Resources.OutputFilePanel_InsertFieldEntry },
				new ValueTextEntry<int> { Value = (int)SpecialFolderEntry.Options, Text = Properties.Resources.OutputFilePanel_FolderOptionsEntry },
				null!,
				new ValueTextEntry<int> { Value = (int)SpecialFolderEntry.Pictures, Text = Properties.Resources.OutputFilePanel_FolderPicturesEntry }
			];

			// Each stored folder gets its position in the deserialized list as its Value. For
			// example, the third stored folder has Value 2, which falls into the default branch of
			// FolderComboBox_DropDownClosed.
			var storedFolders = StoredFoldersHelper.Deserialize();
			for (var i = 0; i < storedFolders.Count; i++)
			{
				list.Add(new() { Value = i, Text = storedFolders[i] });
			}

			FolderEntries.SetNullableRange(list);
		}

		/// <summary>
		/// Marking the event handled discards the typed text. Only input accepted by
		/// IsPathOrTagInput reaches the folder box.
		/// </summary>
		private void FolderTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			e.Handled = !e.Text.IsPathOrTagInput();
		}

		private void ShowFolderOptions()
		{
			if (State == null)
				return;

			// The dialog is modal to the main window, so the drop-down is rebuilt only after the
			// dialog closes.
			OutputFolderOptionsDialog.Show(Application.Current.MainWindow, State);
			UpdateFolderDropDown();
		}

		/// <summary>
		/// Applies a folder picked from the drop-down. Null or empty text is ignored, and an
		/// unchanged folder sends no update.
		/// </summary>
		private void FolderSelected(OutputFileSettings current, string? text)
		{
			if (State == null)
				return;

			if (!string.IsNullOrEmpty(text) && current.Folder != text)
			{
				current.Folder = text;
				State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(OutputFileSettings.Folder));
			}
		}

		/// <summary>
		/// Commands in the folder drop-down act when it closes, not on selection change. Closing
		/// without picking anything leaves SelectedValue null, and the method returns at the next
		/// check.
		/// </summary>
		private void FolderComboBox_DropDownClosed(object? sender, EventArgs e)
		{
			if (State == null)
				return;

			if (FolderComboBox.SelectedValue is not int v)
				return;

			switch ((SpecialFolderEntry)v)
			{
				case SpecialFolderEntry.InsertField:
					InsertField(folder: true);
					break;

				case SpecialFolderEntry.Options:
					ShowFolderOptions();
					break;

				case SpecialFolderEntry.Pictures:
					FolderSelected(State.Settings.Current.Task.OutputFile, Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
					break;

				// Stored-folder entries reach this branch because their Values are non-negative
				// indices. The folder is taken from the combo box Text rather than looked up by
				// index.
				default:
					Log.WriteLine(Log.Level.Error, $"Unknown value: {FolderComboBox.SelectedValue}");
					FolderSelected(State.Settings.Current.Task.OutputFile, FolderComboBox.Text);
					break;
			}

			// Clearing the selection lets the same entry, such as Options, trigger again the next
			// time it is picked.
			FolderComboBox.SelectedIndex = -1;
		}

		/// <summary>
		/// Commits typed folder text when the box requests validation. Typing alone does not change
		/// the settings.
		/// </summary>
		private void FolderTextBox_RequestValidation(object? sender, EventArgs? e)
		{
			if (State == null)
				return;

			// If the user changed the text, apply the new setting
			if (State.Settings.Current.Task.OutputFile.Folder != FolderTextBox.Text)
			{
				State.Settings.Current.Task.OutputFile.Folder = FolderTextBox.Text;
				State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(OutputFileSettings.Folder));
			}
		}

		/// <summary>
		/// Copies the preset folder back into the current settings. It sends an update only if the
		/// two differ.
		/// </summary>
		private void ResetFolderButton_Click(object sender, RoutedEventArgs e)
		{
			if (State == null)
				return;

			if (State.Settings.Current.Task.OutputFile.Folder != State.Settings.Preset.Task.OutputFile.Folder)
			{
				State.Settings.Current.Task.OutputFile.Folder = State.Settings.Preset.Task.OutputFile.Folder;
				State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(OutputFileSettings.Folder));
			}
		}

		/// <summary>
		/// The filename drop-down has a single command, insert field, and no stored entries.
		/// </summary>
		private void UpdateFilenameDropDown()
		{
			List<ValueTextEntry<int>> list = [
				new() { Value = (int)SpecialFolderEntry.InsertField, Text = Properties.Resources.OutputFilePanel_InsertFieldEntry },
			];

			FilenameEntries.SetRange(list);
		}

		private void FilenameComboBox_DropDownClosed(object? sender, EventArgs e)
		{
			if (State == null)
				return;

			if (FilenameComboBox.SelectedValue is not int v)
				return;

			// Only InsertField is expected here. Any other value is logged and nothing is changed.
			if ((SpecialFolderEntry)v == SpecialFolderEntry.InsertField)
			{
				InsertField(folder: false);
			}
			else
			{
				Log.WriteLine(Log.Level.Error, $"Unknown value: {FilenameComboBox.SelectedValue}");
			}

			// Need to clear value otherwise selecting same item won't send an event
			FilenameComboBox.SelectedIndex = -1;
		}

		/// <summary>
		/// Same filtering as the folder box, but with filename rules from IsFilenameOrTagInput.
		/// </summary>
		private void FileNameTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			e.Handled = !e.Text.IsFilenameOrTagInput();
		}

		/// <summary>
		/// Commits typed filename text on validation, in the same way
		/// FolderTextBox_RequestValidation does for the folder.
		/// </summary>
		private void FileNameTextBox_RequestValidation(object? sender, EventArgs? e)
		{
			if (State == null)
				return;

			// If the user changed the text, apply the new setting
			if (State.Settings.Current.Task.OutputFile.Filename != FileNameTextBox.Text)
			{
				State.Settings.Current.Task.OutputFile.Filename = FileNameTextBox.Text;
				State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(OutputFileSettings.Filename));
			}
		}

		private void ResetFileNameButton_Click(object sender, RoutedEventArgs e)
		{
			if (State == null)
				return;

			if (State.Settings.Current.Task.OutputFile.Filename != State.Settings.Preset.Task.OutputFile.Filename)
			{
				State.Settings.Current.Task.OutputFile.Filename = State.Settings.Preset.Task.OutputFile.Filename;
				State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(OutputFileSettings.Filename));
			}
		}

		/// <summary>
		/// Opens a save dialog seeded from a copy of the output settings. Folder, filename and
		/// format are written back only if the user confirms and something differs.
		/// </summary>
		private void BrowseButton_Click(object sender, RoutedEventArgs e)
		{
			if (State == null)
				return;

			// Copy so if settings change do not match, otherwise only a few settings are copies to prevent updating task settings that don't work
			var currentFileSettings = State.Settings.Current.Task.OutputFile.Clone();

			// If we have a current path, update default save to use that (may differ if imported)
			if (!string.IsNullOrEmpty(State.Settings.Temporary.CurrentFile.Path))
			{
				// ExportedCurrent is compared against the copy. If the current path settings still
				// match it, the default is replaced with the input file's location.
				var exported = State.Settings.ExportedCurrent.Task.OutputFile;
				var currentInputFile = State.Settings.Temporary.CurrentFile.Path;

				if (currentFileSettings.PathEquals(exported))
				{
					// For an input path like C:\scans\page.tif, this seeds folder C:\scans and
					// filename page. A null result becomes "".
					currentFileSettings.Folder = Path.GetDirectoryName(currentInputFile) ?? "";
					currentFileSettings.Filename = Path.GetFileNameWithoutExtension(currentInputFile) ?? "";
				}
			}

			var result = FileDialogHelper.Save(Application.Current.MainWindow, currentFileSettings);
			// A null result means the dialog was cancelled, and the settings stay as they were.
			if (result == null)
				return;

			// Find actual settings to update
			var actual = State.Settings.Current.Task.OutputFile;
			// All three values are written together and announced in a single update named
			// "OutputBrowse", instead of one update per setting.
			if (actual.Folder != result.Value.Folder || actual.Filename != result.Value.Filename || actual.FileFormat != result.Value.Format)
			{
				actual.Folder = result.Value.Folder;
				actual.Filename = result.Value.Filename;
				actual.FileFormat = result.Value.Format;
				State.Update.SendSettingsUpdated(UpdateType.Setting, "OutputBrowse");
			}
		}

		/// <summary>
		/// Commits the text of whichever path box is being edited, so the insert-field dialog
		/// starts from what the user typed rather than the last validated value.
		/// </summary>
		private void UpdatePathSettings()
		{
			if (State == null)
				return;

			var fileSettings = State.Settings.Current.Task.OutputFile;

			// Folder text is committed only when the folder box has focus. Otherwise the filename
			// box is committed, even if neither box is focused.
			if (FolderTextBox.IsFocused)
			{
				if (fileSettings.Folder != FolderTextBox.Text)
				{
					fileSettings.Folder = FolderTextBox.Text;
					State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(OutputFileSettings.Folder));
				}
			}
			else
			{
				if (fileSettings.Filename != FileNameTextBox.Text)
				{
					fileSettings.Filename = FileNameTextBox.Text;
					State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(OutputFileSettings.Filename));
				}
			}
		}

		/// <summary>
		/// Opens the insert-field dialog for the folder or the filename and stores the returned
		/// string. A null result means nothing was chosen, and no update is sent.
		/// </summary>
		private void InsertField(bool folder)
		{
			if (State == null)
				return;

			var fileSettings = State.Settings.Current.Task.OutputFile;
			// Must run before the dialog opens. Otherwise any uncommitted text in the focused box
			// would be missing from the settings passed to the dialog.
			UpdatePathSettings();

			var initialState = folder ? InsertFieldDialog.DialogState.Folder : InsertFieldDialog.DialogState.Filename;
			// The dialog receives both the current and preset output settings. Its initial state
			// is decided by the folder flag.
			var result = InsertFieldDialog.Show(Application.Current.MainWindow, initialState, State.Settings.Current.Task.OutputFile, State.Settings.Preset.Task.OutputFile);
			if (result != null)
			{
				if (folder)
					fileSettings.Folder = result;
				else
					fileSettings.Filename = result;

				State.Update.SendSettingsUpdated(UpdateType.Setting, Guid.NewGuid().ToString());
			}
		}

		/// <summary>
		/// Acts only while one of the two path boxes has keyboard focus. The focused box decides
		/// whether the folder or the filename is edited.
		/// </summary>
		private void InsertFieldButton_Click(object sender, RoutedEventArgs e)
		{
			if (!FolderTextBox.IsFocused && !FileNameTextBox.IsFocused)
				return;

			InsertField(FolderTextBox.IsFocused);
		}

		private void UpdateSaveAsType(FileFormatType format)
		{
			// Lists every FileFormatType sorted by its display text, so the order follows the text
			// shown and not the numeric enum values.
			var list = Enum.GetValues<FileFormatType>().Select(x => new ValueTextEntry<int> { Value = (int)x, Text = x.Text() }).OrderBy(x => x.Text).ToList();
			SaveAsTypeEntries.SetRange(list);
			// Setting SelectedValue can raise SelectionChanged. The handler then finds the value
			// equal to the setting and sends no update, which keeps a refresh from triggering
			// another update.
			SaveAsTypeComboBox.SelectedValue = (int)format;
		}

		/// <summary>
		/// Maps a combo box value back to a format. An undefined value, for example 999, is logged
		/// and falls back to Tiff.
		/// </summary>
		private static FileFormatType GetSaveAsType(int value)
		{
			if (Enum.IsDefined(typeof(FileFormatType), value))
				return (FileFormatType)value;

			Log.WriteLine(Log.Level.Error, $"Unknown value: {value}");
			return FileFormatType.Tiff;
		}

		/// <summary>
		/// SelectedValue can be null when the selection is empty, for example while the entries are
		/// replaced. The pattern check below returns in that case.
		/// </summary>
		private void SaveAsTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (State == null)
				return;

			if (SaveAsTypeComboBox.SelectedValue is not int v)
				return;

			var format = GetSaveAsType(v);

			// Only a real change is written, so re-selecting the current format does nothing.
			if (State.Settings.Current.Task.OutputFile.FileFormat != format)
			{
				State.Settings.Current.Task.OutputFile.FileFormat = format;
				State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(OutputFileSettings.FileFormat));
			}
		}

		/// <summary>
		/// Restores the preset format. This also changes which compression rows a later refresh
		/// shows.
		/// </summary>
		private void ResetSaveAsTypeButton_Click(object sender, RoutedEventArgs e)
		{
			if (State == null)
				return;

			if (State.Settings.Current.Task.OutputFile.FileFormat != State.Settings.Preset.Task.OutputFile.FileFormat)
			{
				State.Settings.Current.Task.OutputFile.FileFormat = State.Settings.Preset.Task.OutputFile.FileFormat;
				State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(OutputFileSettings.FileFormat));
			}
		}

		/// <summary>
		/// The three policies are listed in a fixed order, Ask, Rename, Overwrite, not sorted by
		/// text.
		/// </summary>
		private void UpdateIfFileExists(IfFileExistsType ifExists)
		{
			List<ValueTextEntry<int>> list = [
				new() { Value = (int)IfFileExistsType.Ask, Text = IfFileExistsType.Ask.Text() },
				new() { Value = (int)IfFileExistsType.Rename, Text = IfFileExistsType.Rename.Text() },
				new() { Value = (int)IfFileExistsType.Overwrite, Text = IfFileExistsType.Overwrite.Text() },
			];

			IfFileExistsEntries.SetRange(list);
			IfFileExistsComboBox.SelectedValue = (int)ifExists;
		}

		/// <summary>
		/// An undefined value is logged and falls back to Ask.
		/// </summary>
		private static IfFileExistsType GetIfFileExistsType(int value)
		{
			if (Enum.IsDefined(typeof(IfFileExistsType), value))
				return (IfFileExistsType)value;

			Log.WriteLine(Log.Level.Error, $"Unknown value: {value}");
			return IfFileExistsType.Ask;
		}

		/// <summary>
		/// Same pattern as the format box: return on no selection, map back to the enum, write and
		/// notify only on change.
		/// </summary>
		private void IfFileExistsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (State == null)
				return;

			if (IfFileExistsComboBox.SelectedValue is not int v)
				return;

			var setting = GetIfFileExistsType(v);

			if (State.Settings.Current.Task.OutputFile.IfFileExists != setting)
			{
				State.Settings.Current.Task.OutputFile.IfFileExists = setting;
				State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(OutputFileSettings.IfFileExists));
			}
		}

		private void ResetIfFileExistsButton_Click(object sender, RoutedEventArgs e)
		{
			if (State == null)
				return;

			if (State.Settings.Current.Task.OutputFile.IfFileExists != State.Settings.Preset.Task.OutputFile.IfFileExists)
			{
				State.Settings.Current.Task.OutputFile.IfFileExists = State.Settings.Preset.Task.OutputFile.IfFileExists;
				State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(OutputFileSettings.IfFileExists));
			}
		}

		/// <summary>
		/// Loads every format's compression controls, even though only one format's rows end up
		/// visible. Each numeric control gets the preset as its default, the current value, its
		/// range and a step of 1.
		/// </summary>
		private void UpdateCompression(OutputFileSettings current, OutputFileSettings preset)
		{
			// DWF colour/grayscale quality uses the JPEG compression range.
			DwfColorGrayscaleQualityControl.InitAsInt(
				new()
				{
					Default = preset.DwfCompression,
					Value = current.DwfCompression,
					Min = SettingsHelper.JpegCompressionMin,
					Max = SettingsHelper.JpegCompressionMax,
					Inc = 1
				}
			);

			UpdateDwfBlackWhiteEntries(current);

			JpgQualityControl.InitAsInt(
				new()
				{
					Default = preset.JpegCompression,
					Value = current.JpegCompression,
					Min = SettingsHelper.JpegCompressionMin,
					Max = SettingsHelper.JpegCompressionMax,
					Inc = 1
				}
			);

			UpdateJpeg2000CompressionEntries(current);
			// The enabling for the JPEG 2000 reset button is set here rather than in
			// UpdateCompressionEnabling.
			ResetJpeg2000CompressionButton.IsEnabled = current.Jpeg2000Compression != preset.Jpeg2000Compression;

			Jpg2000RatioControl.InitAsInt(
				new()
				{
					Default = preset.Jpeg2000Ratio,
					Value = current.Jpeg2000Ratio,
					Min = SettingsHelper.Jpeg2000RatioMin,
					Max = SettingsHelper.Jpeg2000RatioMax,
					Inc = 1
				}
			);

			Jpg2000SizeControl.InitAsInt(
				new()
				{
					Default = preset.Jpeg2000Size,
					Value = current.Jpeg2000Size,
					Min = SettingsHelper.Jpeg2000SizeMin,
					Max = SettingsHelper.Jpeg2000SizeMax,
					Inc = 1
				}
			);

			// The checkbox must hold the current value before UpdateCompressionEnabling runs,
			// because that method reads the checkbox to decide whether the lossy quality control
			// is enabled.
			PdfColorGrayscaleLosslessCheckBox.IsChecked = current.PdfUseLosslessCompression;
			ResetPdfColorGrayscaleLosslessButton.IsEnabled = current.PdfUseLosslessCompression != preset.PdfUseLosslessCompression;

			// PDF lossy quality also uses the JPEG compression range.
			PdfColorGrayscaleQualityControl.InitAsInt(
				new()
				{
					Default = preset.PdfLossyCompression,
					Value = current.PdfLossyCompression,
					Min = SettingsHelper.JpegCompressionMin,
					Max = SettingsHelper.JpegCompressionMax,
					Inc = 1
				}
			);

			PngCompressionControl.InitAsInt(
				new() {
					Default = preset.PngCompression,
					Value = current.PngCompression,
					Min = SettingsHelper.PngCompressionMin,
					Max = SettingsHelper.PngCompressionMax,
					Inc = 1
				}
			);

			UpdateTiffColorGrayscaleEntries(current);
			UpdateTiffBlackWhiteEntries(current);

			// Enabling depends on the values just loaded, and visibility depends only on the file
			// format, so both come after all controls are filled.
			UpdateCompressionEnabling(current, preset);
			UpdateCompressionVisibility(current);
		}

		/// <summary>
		/// Enables reset buttons that differ from the preset, and disables options that do not
		/// apply to the chosen mode.
		/// </summary>
		private void UpdateCompressionEnabling(OutputFileSettings current, OutputFileSettings preset)
		{
			ResetDwfBlackWhiteCompressionButton.IsEnabled = current.DwfBwCompression != preset.DwfBwCompression;

			// Only the control that matches the JPEG 2000 mode is editable. FixedRatio enables the
			// ratio row, FixedSize enables the size row, and any other mode disables both.
			Jpg2000RatioLabel.IsEnabled = current.Jpeg2000Compression == Jpeg2000CompressionType.FixedRatio;
			Jpg2000RatioControl.IsEnabled = current.Jpeg2000Compression == Jpeg2000CompressionType.FixedRatio;

			Jpg2000SizeLabel.IsEnabled = current.Jpeg2000Compression == Jpeg2000CompressionType.FixedSize;
			Jpg2000SizeControl.IsEnabled = current.Jpeg2000Compression == Jpeg2000CompressionType.FixedSize;

			ResetPdfColorGrayscaleLosslessButton.IsEnabled = current.PdfUseLosslessCompression != preset.PdfUseLosslessCompression;

			// Check if checked, if so disable lossy control
			var isLossless = PdfColorGrayscaleLosslessCheckBox.IsChecked ?? false;
			// An indeterminate checkbox counts as unchecked, so the quality row stays enabled in
			// that case.
			PdfColorGrayscaleQualityLabel.IsEnabled = !isLossless;
			PdfColorGrayscaleQualityControl.IsEnabled = !isLossless;

			ResetTiffColorGrayscaleCompressionButton.IsEnabled = current.TiffCompression != preset.TiffCompression;
			ResetTiffBlackWhiteCompressionButton.IsEnabled = current.TiffBwCompression != preset.TiffBwCompression;
		}

		/// <summary>
		/// Collapsed rather than hidden, so rows for other formats take no space. Each row's
		/// margin, label, control and reset button switch together.
		/// </summary>
		private void UpdateCompressionVisibility(OutputFileSettings current)
		{
			// The group headings depend on the format's capabilities, as reported by extension
			// methods. The rows below depend on the exact format.
			var hasUniversalVisible = current.FileFormat.HasUniversalCompression() ? Visibility.Visible : Visibility.Collapsed;
			CompressionSeparatorMargin.Visibility = hasUniversalVisible;
			CompressionSeparator.Visibility = hasUniversalVisible;
			CompressionTitle.Visibility = hasUniversalVisible;

			var hasColorGrayscaleVisible = current.FileFormat.HasColorGrayscaleCompression() ? Visibility.Visible : Visibility.Collapsed;
			CompressionColorGrayscaleSeparatorMargin.Visibility = hasColorGrayscaleVisible;
			CompressionColorGrayscaleSeparator.Visibility = hasColorGrayscaleVisible;
			CompressionColorGrayscaleTitle.Visibility = hasColorGrayscaleVisible;

			var hasBlackWhiteVisible = current.FileFormat.HasBlackWhiteCompression() ? Visibility.Visible : Visibility.Collapsed;
			CompressionBlackWhiteSeparatorMargin.Visibility = hasBlackWhiteVisible;
			CompressionBlackWhiteSeparator.Visibility = hasBlackWhiteVisible;
			CompressionBlackWhiteTitle.Visibility = hasBlackWhiteVisible;

			// The DWF rows cover both the colour/grayscale quality and the black/white
			// compression.
			var isDwfVisible = current.FileFormat == FileFormatType.Dwf ? Visibility.Visible : Visibility.Collapsed;
			DwfColorGrayscaleQualityMargin.Visibility = isDwfVisible;
			DwfColorGrayscaleQualityLabel.Visibility = isDwfVisible;
			DwfColorGrayscaleQualityControl.Visibility = isDwfVisible;
			DwfBlackWhiteCompressionMargin.Visibility = isDwfVisible;
			DwfBlackWhiteCompressionLabel.Visibility = isDwfVisible;
			DwfBlackWhiteCompressionComboBox.Visibility = isDwfVisible;
			ResetDwfBlackWhiteCompressionButton.Visibility = isDwfVisible;

			var isJpegVisible = current.FileFormat == FileFormatType.Jpeg ? Visibility.Visible : Visibility.Collapsed;
			JpgQualityMargin.Visibility = isJpegVisible;
			JpgQualityLabel.Visibility = isJpegVisible;
			JpgQualityControl.Visibility = isJpegVisible;

			var isJpeg2000Visible = current.FileFormat == FileFormatType.Jpeg2000 ? Visibility.Visible : Visibility.Collapsed;
			Jpg2000CompressionMargin.Visibility = isJpeg2000Visible;
			Jpg2000CompressionLabel.Visibility = isJpeg2000Visible;
			Jpg2000CompressionComboBox.Visibility = isJpeg2000Visible;
			ResetJpeg2000CompressionButton.Visibility = isJpeg2000Visible;
			Jpg2000RatioMargin.Visibility = isJpeg2000Visible;
			Jpg2000RatioLabel.Visibility = isJpeg2000Visible;
			Jpg2000RatioControl.Visibility = isJpeg2000Visible;
			Jpg2000SizeMargin.Visibility = isJpeg2000Visible;
			Jpg2000SizeLabel.Visibility = isJpeg2000Visible;
			Jpg2000SizeControl.Visibility = isJpeg2000Visible;

			// PDF and TIFF rows use IsPdf and IsTiff, so any format those methods accept shows the
			// rows. The other formats are compared to a single value.
			var isPdfVisible = current.FileFormat.IsPdf() ? Visibility.Visible : Visibility.Collapsed;
			PdfColorGrayscaleLosslessMargin.Visibility = isPdfVisible;
			PdfColorGrayscaleLosslessLabel.Visibility = isPdfVisible;
			PdfColorGrayscaleLosslessCheckBox.Visibility = isPdfVisible;
			ResetPdfColorGrayscaleLosslessButton.Visibility = isPdfVisible;
			PdfColorGrayscaleQualityMargin.Visibility = isPdfVisible;
			PdfColorGrayscaleQualityLabel.Visibility = isPdfVisible;
			PdfColorGrayscaleQualityControl.Visibility = isPdfVisible;

			var isPngVisible = current.FileFormat == FileFormatType.Png ? Visibility.Visible : Visibility.Collapsed;
			PngCompressionMargin.Visibility = isPngVisible;
			PngCompressionLabel.Visibility = isPngVisible;
			PngCompressionControl.Visibility = isPngVisible;

			var isTiffVisible = current.FileFormat.IsTiff() ? Visibility.Visible : Visibility.Collapsed;
			TiffColorGrayscaleCompressionMargin.Visibility = isTiffVisible;
			TiffColorGrayscaleCompressionLabel.Visibility = isTiffVisible;
			TiffColorGrayscaleCompressionComboBox.Visibility = isTiffVisible;
			ResetTiffColorGrayscaleCompressionButton.Visibility = isTiffVisible;
			TiffBlackWhiteCompressionMargin.Visibility = isTiffVisible;
			TiffBlackWhiteCompressionLabel.Visibility = isTiffVisible;
			TiffBlackWhiteCompressionComboBox.Visibility = isTiffVisible;
			ResetTiffBlackWhiteCompressionButton.Visibility = isTiffVisible;
		}

		/// <summary>
		/// Compares ValueAsInt instead of the raw double. Moving the control within the same whole
		/// number sends no update.
		/// </summary>
		private void DwfColorGrayscaleQualityControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (State == null)
				return;

			if (State.Settings.Current.Task.OutputFile.DwfCompression != DwfColorGrayscaleQualityControl.ValueAsInt)
			{
				State.Settings.Current.Task.OutputFile.DwfCompression = DwfColorGrayscaleQualityControl.ValueAsInt;
				State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(OutputFileSettings.DwfCompression));
			}
		}

		/// <summary>
		/// Rebuilt on every refresh and sorted by display text, like the other enum-backed lists.
		/// </summary>
		private void UpdateDwfBlackWhiteEntries(OutputFileSettings current)
		{
			var list = Enum.GetValues<DwfBwCompressionType>().Select(x => new ValueTextEntry<int> { Value = (int)x, Text = x.Text() }).OrderBy(x => x.Text).ToList();
			DwfBlackWhiteCompressionEntries.SetRange(list);
			DwfBlackWhiteCompressionComboBox.SelectedValue = (int)current.DwfBwCompression;
		}

		/// <summary>
		/// An undefined value is logged and falls back to Uncompressed.
		/// </summary>
		private static DwfBwCompressionType GetDwfBlackWhiteCompressionType(int value)
		{
			if (Enum.IsDefined(typeof(DwfBwCompressionType), value))
				return (DwfBwCompressionType)value;

			Log.WriteLine(Log.Level.Error, $"Unknown value: {value}");
			return DwfBwCompressionType.Uncompressed;
		}

		private void DwfBlackWhiteCompressionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (State == null)
				return;

			if (DwfBlackWhiteCompressionComboBox.SelectedValue is not int v)
				return;

			var setting = GetDwfBlackWhiteCompressionType(v);

			if (State.Settings.Current.Task.OutputFile.DwfBwCompression != setting)
			{
				State.Settings.Current.Task.OutputFile.DwfBwCompression = setting;
				State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(OutputFileSettings.DwfBwCompression));
			}
		}

		/// <summary>
		/// This reset writes the preset and sends an update without first comparing it to the
		/// current value.
		/// </summary>
		private void ResetDwfBlackWhiteCompressionButton_Click(object sender, RoutedEventArgs e)
		{
			if (State == null)
				return;

			State.Settings.Current.Task.OutputFile.DwfBwCompression = State.Settings.Preset.Task.OutputFile.DwfBwCompression;
			State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(OutputFileSettings.DwfBwCompression));
		}

		private void JpgQualityControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (State == null)
				return;

			if (State.Settings.Current.Task.OutputFile.JpegCompression != JpgQualityControl.ValueAsInt)
			{
				State.Settings.Current.Task.OutputFile.JpegCompression = JpgQualityControl.ValueAsInt;
				State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(OutputFileSettings.JpegCompression));
			}
		}

		/// <summary>
		/// The selected JPEG 2000 mode also decides which of the ratio and size rows
		/// UpdateCompressionEnabling enables.
		/// </summary>
		private void UpdateJpeg2000CompressionEntries(OutputFileSettings current)
		{
			var list = Enum.GetValues<Jpeg2000CompressionType>().Select(x => new ValueTextEntry<int> { Value = (int)x, Text = x.Text() }).OrderBy(x => x.Text).ToList();
			Jpeg2000CompressionEntries.SetRange(list);
			Jpg2000CompressionComboBox.SelectedValue = (int)current.Jpeg2000Compression;
		}

		/// <summary>
		/// An undefined value is logged and falls back to FixedRatio.
		/// </summary>
		private static Jpeg2000CompressionType GetJpeg2000CompressionType(int value)
		{
			if (Enum.IsDefined(typeof(Jpeg2000CompressionType), value))
				return (Jpeg2000CompressionType)value;

			Log.WriteLine(Log.Level.Error, $"Unknown value: {value}");
			return Jpeg2000CompressionType.FixedRatio;
		}

		private void Jpeg2000CompressionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (State == null)
				return;

			if (Jpg2000CompressionComboBox.SelectedValue is not int v)
				return;

			var setting = GetJpeg2000CompressionType(v);

			if (State.Settings.Current.Task.OutputFile.Jpeg2000Compression != setting)
			{
				State.Settings.Current.Task.OutputFile.Jpeg2000Compression = setting;
				State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(OutputFileSettings.Jpeg2000Compression));
			}
		}

		private void ResetJpeg2000CompressionButton_Click(object sender, RoutedEventArgs e)
		{
			if (State == null)
				return;

			State.Settings.Current.Task.OutputFile.Jpeg2000Compression = State.Settings.Preset.Task.OutputFile.Jpeg2000Compression;
			State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(OutputFileSettings.Jpeg2000Compression));
		}

		/// <summary>
		/// Only takes effect for saving when the mode is FixedRatio, because the control is
		/// disabled otherwise.
		/// </summary>
		private void Jpg2000RatioControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (State == null)
				return;

			if (State.Settings.Current.Task.OutputFile.Jpeg2000Ratio != Jpg2000RatioControl.ValueAsInt)
			{
				State.Settings.Current.Task.OutputFile.Jpeg2000Ratio = Jpg2000RatioControl.ValueAsInt;
				State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(OutputFileSettings.Jpeg2000Ratio));
			}
		}

		/// <summary>
		/// The update is sent under the name "Jpg2000Size", not the property name.
		/// </summary>
		private void Jpg2000SizeControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (State == null)
				return;

			if (State.Settings.Current.Task.OutputFile.Jpeg2000Size != Jpg2000SizeControl.ValueAsInt)
			{
				State.Settings.Current.Task.OutputFile.Jpeg2000Size = Jpg2000SizeControl.ValueAsInt;
				State.Update.SendSettingsUpdated(UpdateType.Setting, "Jpg2000Size");
			}
		}

		private void PdfColorGrayscaleLosslessCheckBox_CheckedChanged(object sender, RoutedEventArgs e)
		{
			if (State == null)
				return;

			// An indeterminate state is stored as false.
			var isChecked = PdfColorGrayscaleLosslessCheckBox.IsChecked ?? false;
			if (State.Settings.Current.Task.OutputFile.PdfUseLosslessCompression != isChecked)
			{
				State.Settings.Current.Task.OutputFile.PdfUseLosslessCompression = isChecked;
				State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(OutputFileSettings.PdfUseLosslessCompression));
			}
		}

		private void ResetPdfColorGrayscaleLosslessButton_Click(object sender, RoutedEventArgs e)
		{
			if (State == null)
				return;

			State.Settings.Current.Task.OutputFile.PdfUseLosslessCompression = State.Settings.Preset.Task.OutputFile.PdfUseLosslessCompression;
			State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(OutputFileSettings.PdfUseLosslessCompression));
		}

		private void PdfColorGrayscaleQualityControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (State == null)
				return;

			if (State.Settings.Current.Task.OutputFile.PdfLossyCompression != PdfColorGrayscaleQualityControl.ValueAsInt)
			{
				State.Settings.Current.Task.OutputFile.PdfLossyCompression = PdfColorGrayscaleQualityControl.ValueAsInt;
				State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(OutputFileSettings.PdfLossyCompression));
			}
		}

		private void PngCompressionControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (State == null)
				return;

			if (State.Settings.Current.Task.OutputFile.PngCompression != PngCompressionControl.ValueAsInt)
			{
				State.Settings.Current.Task.OutputFile.PngCompression = PngCompressionControl.ValueAsInt;
				State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(OutputFileSettings.PngCompression));
			}
		}

		/// <summary>
		/// Lists the TIFF colour/grayscale compression types sorted by display text and selects the
		/// current one.
		/// </summary>
		private void UpdateTiffColorGrayscaleEntries(OutputFileSettings current)
		{
			var list = Enum.GetValues<TiffCompressionType>().Select(x => new ValueTextEntry<int> { Value = (int)x, Text = x.Text() }).OrderBy(x => x.Text).ToList();
			TiffColorGrayscaleCompressionEntries.SetRange(list);
			TiffColorGrayscaleCompressionComboBox.SelectedValue = (int)current.TiffCompression;
		}

		/// <summary>
		/// An undefined value is logged and falls back to Uncompressed.
		/// </summary>
		private static TiffCompressionType GetTiffColorGrayscaleCompressionType(int value)
		{
			if (Enum.IsDefined(typeof(TiffCompressionType), value))
				return (TiffCompressionType)value;

			Log.WriteLine(Log.Level.Error, $"Unknown value: {value}");
			return TiffCompressionType.Uncompressed;
		}

		private void TiffColorGrayscaleCompressionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (State == null)
				return;

			if (TiffColorGrayscaleCompressionComboBox.SelectedValue is not int v)
				return;

			var setting = GetTiffColorGrayscaleCompressionType(v);

			if (State.Settings.Current.Task.OutputFile.TiffCompression != setting)
			{
				State.Settings.Current.Task.OutputFile.TiffCompression = setting;
				State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(OutputFileSettings.TiffCompression));
			}
		}

		private void ResetTiffColorGrayscaleCompressionButton_Click(object sender, RoutedEventArgs e)
		{
			if (State == null)
				return;

			State.Settings.Current.Task.OutputFile.TiffCompression = State.Settings.Preset.Task.OutputFile.TiffCompression;
			State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(OutputFileSettings.TiffCompression));
		}

		/// <summary>
		/// The black/white TIFF list is separate from the colour/grayscale one and is saved to
		/// TiffBwCompression.
		/// </summary>
		private void UpdateTiffBlackWhiteEntries(OutputFileSettings current)
		{
			var list = Enum.GetValues<TiffBwCompressionType>().Select(x => new ValueTextEntry<int> { Value = (int)x, Text = x.Text() }).OrderBy(x => x.Text).ToList();
			TiffBlackWhiteCompressionEntries.SetRange(list);
			TiffBlackWhiteCompressionComboBox.SelectedValue = (int)current.TiffBwCompression;
		}

		/// <summary>
		/// An undefined value is logged and falls back to Uncompressed.
		/// </summary>
		private static TiffBwCompressionType GetTiffBlackWhiteCompressionType(int value)
		{
			if (Enum.IsDefined(typeof(TiffBwCompressionType), value))
				return (TiffBwCompressionType)value;

			Log.WriteLine(Log.Level.Error, $"Unknown value: {value}");
			return TiffBwCompressionType.Uncompressed;
		}

		private void TiffBlackWhiteCompressionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (State == null)
				return;

			if (TiffBlackWhiteCompressionComboBox.SelectedValue is not int v)
				return;

			var setting = GetTiffBlackWhiteCompressionType(v);

			if (State.Settings.Current.Task.OutputFile.TiffBwCompression != setting)
			{
				State.Settings.Current.Task.OutputFile.TiffBwCompression = setting;
				State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(OutputFileSettings.TiffBwCompression));
			}
		}

		private void ResetTiffBlackWhiteCompressionButton_Click(object sender, RoutedEventArgs e)
		{
			if (State == null)
				return;

			State.Settings.Current.Task.OutputFile.TiffBwCompression = State.Settings.Preset.Task.OutputFile.TiffBwCompression;
			State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(OutputFileSettings.TiffBwCompression));
		}

		/// <summary>
		/// The checkbox always shows the stored value, even when it is disabled.
		/// </summary>
		private void UpdateSaveAs16Bit(OutputFileSettings current, OutputFileSettings preset, bool input16Bit)
		{
			SaveAs16BitCheckBox.IsChecked = current.SaveAs16Bit;

			// Editable only when the loaded input has 16-bit data and the chosen format supports
			// 16-bit. For example, a 16-bit input with a format that lacks support keeps the row
			// disabled.
			var enable = input16Bit && current.FileFormat.Supports16Bit();
			SaveAs16BitLabel.IsEnabled = enable;
			SaveAs16BitCheckBox.IsEnabled = enable;
			ResetSaveAs16BitButton.IsEnabled = enable;
			ResetSaveAs16BitButton.IsEnabled = enable && current.SaveAs16Bit != preset.SaveAs16Bit;
		}

		private void SaveAs16BitCheckBox_CheckedChanged(object sender, RoutedEventArgs e)
		{
			if (State == null)
				return;

			// An indeterminate state counts as false before it is compared with the stored value.
			var isChecked = SaveAs16BitCheckBox.IsChecked ?? false;
			if (State.Settings.Current.Task.OutputFile.SaveAs16Bit != isChecked)
			{
				State.Settings.Current.Task.OutputFile.SaveAs16Bit = isChecked;
				State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(OutputFileSettings.SaveAs16Bit));
			}
		}

		/// <summary>
		/// Restores the preset value and notifies without comparing it to the current value first.
		/// </summary>
		private void ResetSaveAs16BitButton_Click(object sender, RoutedEventArgs e)
		{
			if (State == null)
				return;

			State.Settings.Current.Task.OutputFile.SaveAs16Bit = State.Settings.Preset.Task.OutputFile.SaveAs16Bit;
			State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(OutputFileSettings.SaveAs16Bit));
		}
	}
}
