/*
 * Lets the user save the current scan input size or resize settings as a named custom paper size,
 * and remove, import or export custom sizes. Show builds the dialog for one SizeType, and that
 * choice decides which settings SaveButton_Click copies. Each change to the stored sizes goes
 * through state.PaperSizes and is followed by Update. Update reloads the predefined and custom
 * lists, rebuilds SizeEntries from the custom names, recomputes the Save and Overwrite buttons,
 * and clears the selection. Typing in the name box only reruns UpdateSave against the cached
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CtxLog;
using Scan.DataTypes;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.Settings;
using Scan.State;
using Scan.UserControls;
using Resources = Scan.Properties.Resources;

namespace Scan.Windows;

public partial class SizeOptionsDialog
{
    /// <summary>
    /// Chooses whether SaveButton_Click copies the scan input size settings or the resize settings
    /// into the new paper size.
    /// </summary>
    private enum SizeType
    {
        Input,
        Resize
    }

    private readonly SharedState state;
    /// <summary>
    /// Both default foregrounds are captured once so UpdateSave can restore them after it has shown
    /// the warning brush.
    /// </summary>
    private readonly Brush sizeNameTextBoxForegroundBrush;
    private readonly Brush warningTextBlockForegroundBrush;
    private readonly Brush warningBrush;
    private readonly SizeType sizeType;
    /// <summary>
    /// Both lists are caches refreshed by GetSizes. customSizes has the same order as SizeEntries,
    /// and ExportButton_Click relies on that order.
    /// </summary>
    private List<PaperSize> predefinedSizes = [];
    private List<PaperSize> customSizes = [];
    public ObservableCollection<string> SizeEntries { get; set; } = [];
    /// <summary>
    /// Holds the name of the most recent save. While the text box still equals it, Save stays
    /// disabled so the same settings are not saved twice in a row.
    /// </summary>
    private string lastSaved = "";


    private SizeOptionsDialog(SharedState sharedState, SizeType sizeType)
    {
        state = sharedState;
        this.sizeType = sizeType;
        InitializeComponent();
        DataContext = this;

        // Read after InitializeComponent, because the named controls exist only once it has run.
        sizeNameTextBoxForegroundBrush = SizeNameTextBox.Foreground;
        warningTextBlockForegroundBrush = WarningTextBlock.Foreground;
        warningBrush = ResourceHelper.WarningBrush;
    }

    public static bool ShowInput(Window owner, SharedState sharedState) => Show(owner, sharedState, SizeType.Input);

    public static bool ShowResize(Window owner, SharedState sharedState) => Show(owner, sharedState, SizeType.Resize);

    private static bool Show(Window owner, SharedState sharedState, SizeType sizeType)
    {
        SizeOptionsDialog window = new(sharedState, sizeType) { Owner = owner };
        // A null dialog result is treated as false.
        return window.ShowDialogWithDisabledMainWindow() ?? false;
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        Owner.Center(this);
        Update();
    }

    private void Window_SizeChanged(object sender, SizeChangedEventArgs e) => Owner.Center(this);

    private void Update()
    {
        GetSizes();
        UpdateSave();
        UpdateModifyButtons();
        // Clearing a non-empty selection raises SelectionChanged, which reruns UpdateModifyButtons
        // and disables Remove and Export.
        SizeListBox.SelectedItems.Clear();
    }

    private void GetSizes()
    {
        predefinedSizes = state.PaperSizes.GetAllPredefined();
        customSizes = state.PaperSizes.GetCustom();
        // Names are taken in customSizes order, so a list index maps straight back to a PaperSize.
        var names = customSizes.Select(p => p.Name).ToList();
        SizeEntries.Clear();
        names.ForEach(SizeEntries.Add);
    }

    private void UpdateSave()
    {
        string current = SizeNameTextBox.Text;
        // Typing any change forgets the last save. For example, after saving "Wide", typing
        // "Wide2" resets lastSaved; retyping "Wide" then matches a custom size and offers
        // Overwrite. An empty name equals the empty lastSaved, so it falls into the first branch
        // and Save stays disabled.
        if (lastSaved != current) lastSaved = "";
        if (lastSaved == current)
        {
            SizeNameTextBox.Foreground = sizeNameTextBoxForegroundBrush;
            WarningTextBlock.Foreground = warningTextBlockForegroundBrush;
            WarningTextBlock.Text = "";
            SaveButton.Visibility = Visibility.Visible;
            SaveButton.IsEnabled = false;
            OverwriteButton.Visibility = Visibility.Collapsed;
            OverwriteButton.IsEnabled = false;
        }
        else if (predefinedSizes.Any(x => x.Name.Equals(current, StringComparison.OrdinalIgnoreCase)))
        {
            SizeNameTextBox.Foreground = warningBrush;
            WarningTextBlock.Foreground = warningBrush;
            WarningTextBlock.Text = Properties.Resources.SizeOptionsDialog_PredefinedSizeExists;
            SaveButton.Visibility = Visibility.Visible;
            SaveButton.IsEnabled = false;
            OverwriteButton.Visibility = Visibility.Collapsed;
            OverwriteButton.IsEnabled = false;
        }
        else if (customSizes.Any(x => x.Name.Equals(current, StringComparison.OrdinalIgnoreCase)))
        {
            SizeNameTextBox.Foreground = warningBrush;
            WarningTextBlock.Foreground = warningTextBlockForegroundBrush;
            WarningTextBlock.Text = Properties.Resources.SizeOptionsDialog_CustomSizeExists;
            SaveButton.Visibility = Visibility.Collapsed;
            SaveButton.IsEnabled = false;
            OverwriteButton.Visibility = Visibility.Visible;
            OverwriteButton.IsEnabled = true;
        }
        else
        {
            SizeNameTextBox.Foreground = sizeNameTextBoxForegroundBrush;
            WarningTextBlock.Foreground = warningTextBlockForegroundBrush;
            WarningTextBlock.Text = "";
            SaveButton.Visibility = Visibility.Visible;
            SaveButton.IsEnabled = true;
            OverwriteButton.Visibility = Visibility.Collapsed;
            OverwriteButton.IsEnabled = false;
        }

        // The default button follows whichever button is enabled, so Enter triggers only the
        // active action.
        SaveButton.IsDefault = SaveButton.IsEnabled;
        OverwriteButton.IsDefault = OverwriteButton.IsEnabled;
    }

    private void UpdateModifyButtons()
    {
        RemoveButton.IsEnabled = SizeListBox.SelectedItems.Count > 0;
        ExportButton.IsEnabled = SizeListBox.SelectedItems.Count > 0;
    }

    private void SizeNameTextBox_TextChanged(object sender, TextChangedEventArgs e) => Dispatcher.Invoke(UpdateSave);

    private void SaveButton_Click(object sender, RoutedEventArgs e)
    {
        // The size is stored in the system units, and the lengths below are converted into those
        // units.
        PaperSize size = new()
        {
            Name = SizeNameTextBox.Text,
            Units = state.Settings.System.Units
        };

        switch (sizeType)
        {
            case SizeType.Input:
            {
                InputSizeSettings inputSize = state.Settings.Current.Task.Scan.InputSize;
                size.AutoLength = inputSize.AutoLength;
                size.AutoWidth = inputSize.AutoWidth;
                size.Length = inputSize.Length.ToUnits(size.Units);
                size.Width = inputSize.Width.ToUnits(size.Units);
                break;
            }
            case SizeType.Resize:
            {
                ResizeSettings resizeSize = state.Settings.Current.Task.Resize;
                size.AutoLength = resizeSize.AutoLength;
                size.AutoWidth = resizeSize.AutoWidth;
                size.Length = resizeSize.Length.ToUnits(size.Units);
                size.Width = resizeSize.Width.ToUnits(size.Units);
                break;
            }
                
        default:
            Log.WriteLine(Log.Level.Error, $"Invalid size type: {sizeType}");
            // An unknown type is logged and then handled as an input size.
            goto case SizeType.Input;
        }

        state.PaperSizes.Add(size);
        // Set before Update so UpdateSave sees the text equal to lastSaved and disables Save.
        // Otherwise the name, now listed among the custom sizes, would offer Overwrite.
        lastSaved = SizeNameTextBox.Text;
        Update();
    }

    private void SizeListBox_SelectionChanged(object sender, SelectionChangedEventArgs e) => UpdateModifyButtons();

    private void RemoveButton_Click(object sender, RoutedEventArgs e)
    {
        // Selected items are the name strings, and Remove takes them by name.
        List<string> customs = SizeListBox.SelectedItems.Cast<string>().ToList();
        if (customs.Count == 0) return;
        state.PaperSizes.Remove(customs);
        Update();
    }

    private void ImportButton_Click(object sender, RoutedEventArgs e)
    {
        // The export file name resource also serves as the suggested name when loading.
        string? fileName = FileDialogHelper.ShowLoadXmlFile(this, Properties.Resources.SizeOptionsDialog_ExportFilename);
        if (fileName is null) return;
        PaperSeries series = PaperSeries.Deserialize(fileName);
        // Each imported size is added on its own through the same Add used by Save.
        foreach (PaperSize size in series.Sizes)
        {
            state.PaperSizes.Add(size);
        }
        Update();
    }

    private void ExportButton_Click(object sender, RoutedEventArgs e)
    {
        List<string> exports = SizeListBox.SelectedItems.Cast<string>().ToList();
        if (exports.Count == 0) return;
        string? fileName = FileDialogHelper.ShowSaveXmlFile(this, Properties.Resources.SizeOptionsDialog_ExportFilename);
        if (fileName is null) return;
        // Maps each selected name to its index in the list box and then to customSizes at that
        // index. For example, with Items ["Card", "Label"], selecting "Label" gives index 1 and
        // exports customSizes[1].
        List<PaperSize> sizes = exports.Select(x => SizeListBox.Items.IndexOf(x)).Select(x => customSizes[x]).ToList();
        PaperSeries series = new() { Sizes = sizes };
        series.Serialize(fileName);
    }

    private void HeaderPanel_CloseClick(object sender, RoutedEventArgs e)
    {
        // Closing from the header always reports false to Show.
        DialogResult = false;
        Close();
    }
}
