/*
 * A modal WPF dialog for editing an output folder or filename path and appending placeholder tags
 * picked from combo boxes. Show builds it from the current and preset settings, takes the folder
 * or filename values according to the state, and returns the edited text only when OK sets
 * DialogResult to true. On load, the text box is filled, the four tag lists are populated with a
 * default selection, and then the example and control enabling are refreshed. Edits and tag
 * insertions re-run both refreshes, while reset re-runs only the enabling.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using CtxLog;
using TELSALIA.Logic.IO.FileSystem;
using TELSALIA.Logic.IO.FileSystem.ExtensionMethods;
using TELSALIA.Logic.OS;
using Scan.DataTypes;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.Properties;
using Scan.Settings;

namespace Scan.Windows;

public partial class InsertFieldDialog
{
    /// <summary>
    /// Chooses which settings path is edited, and with it the title, the label, the input filter
    /// and whether counter tags may be inserted.
    /// </summary>
    public enum DialogState
    {
        Filename,
        Folder,
    }


    /// <summary>
    /// Exposed to bindings through DataContext = this. Each entry's Value is the tag text that gets
    /// appended, and its Text is the label shown in the list.
    /// </summary>
    public ObservableCollection<ValueTextEntry<string>> CounterEntries { get; } = [];

    public ObservableCollection<ValueTextEntry<string>> DateEntries { get; } = [];

    public ObservableCollection<ValueTextEntry<string>> TimeEntries { get; } = [];

    public ObservableCollection<ValueTextEntry<string>> PcEntries { get; } = [];


    readonly DialogState state;
    readonly string     initialPath;
    readonly string     resetPath;

    /// <summary>
    /// Captured before any change so that UpdateExample can restore the normal colour after showing
    /// a warning.
    /// </summary>
    readonly Brush exampleTextBlockForegroundBrush;
    readonly Brush warningBrush;


    /// <summary>
    /// The constructor is private, so instances are created only through Show.
    /// </summary>
    InsertFieldDialog(DialogState state, OutputFileSettings current, OutputFileSettings preset)
    {
        InitializeComponent();
        DataContext = this;

        // Save foreground brush for later when we change the color
        exampleTextBlockForegroundBrush = ExampleTextBlock.Foreground;
        warningBrush                    = ResourceHelper.WarningBrush;

        this.state = state;
        // The text box starts from initialPath. resetPath is the preset that the reset button
        // restores and compares against.
        initialPath = state == DialogState.Folder ?
            current.Folder :
            current.Filename;
        resetPath = state == DialogState.Folder ?
            preset.Folder :
            preset.Filename;

        // Update UI

        HeaderPanel.Title = state == DialogState.Folder ?
            Properties.Resources.InsertFieldDialog_FolderTitle :
            Properties.Resources.InsertFieldDialog_FilenameTitle;

        PathLabel.Text = state == DialogState.Folder ?
            Properties.Resources.InsertFieldDialog_FolderLabel :
            Properties.Resources.InsertFieldDialog_FilenameLabel;
    }


    public static string? Show(Window owner, DialogState state, OutputFileSettings current, OutputFileSettings preset)
    {
        var dialog = new InsertFieldDialog(state, current, preset)
        {
            Owner = owner,
        };

        // Any result other than true, such as Cancel or the header close, yields null so the
        // caller keeps its setting.
        if (dialog.ShowDialogWithDisabledMainWindow() != true)
            return null;

        return dialog.PathTextBox.Text;
    }


    void Window_Loaded(object sender, RoutedEventArgs e)
    {
        Owner.Center(this);

        PathTextBox.Text = initialPath; // Set text before adding event handlers

        UpdateCounter();
        UpdateDate();
        UpdateTime();
        UpdatePc();

        UpdateExample();
        UpdateEnabling();
    }

    void Window_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Keep centered
        Owner.Center(this);
    }


    /// <summary>
    /// Wraps a counter pattern in angle brackets. For example, "001" gives Value "&lt;001&gt;" and
    /// Text "001".
    /// </summary>
    static ValueTextEntry<string> CreateStringEntry(string counter)
    {
        return new ValueTextEntry<string>
        {
            Value = "<" + counter + ">",
            Text  = counter ?? "",
        };
    }

    /// <summary>
    /// The Value is the tag's own text, and the label prefixes that text with its description.
    /// </summary>
    static ValueTextEntry<string> CreateStringEntry(PathTagType tag)
    {
        return new ValueTextEntry<string>
        {
            Value = tag.Text(),
            Text  = tag.Description() + " " + tag.Text(),
        };
    }


    void UpdateCounter()
    {
        CounterEntries.SetRange([
            CreateStringEntry("1"),
            CreateStringEntry("01"),
            CreateStringEntry("001"),
            CreateStringEntry("0001"),
        ]);
        // Index 2 preselects "<001>", the third entry.
        CounterComboBox.SelectedIndex = 2;
    }

    void UpdateDate()
    {
        DateEntries.SetRange([
            CreateStringEntry(PathTagType.Date),
            CreateStringEntry(PathTagType.YearWithoutCentury),
            CreateStringEntry(PathTagType.Year),
            CreateStringEntry(PathTagType.MonthNumeric),
            CreateStringEntry(PathTagType.MonthAbbreviated),
            CreateStringEntry(PathTagType.MonthFull),
            CreateStringEntry(PathTagType.DayNumeric),
            CreateStringEntry(PathTagType.DayAbbreviated),
            CreateStringEntry(PathTagType.DayFull),
        ]);
        DateComboBox.SelectedIndex = 0;
    }

    void UpdateTime()
    {
        TimeEntries.SetRange([
            CreateStringEntry(PathTagType.Time),
            CreateStringEntry(PathTagType.Hour24),
            CreateStringEntry(PathTagType.Hour12),
            CreateStringEntry(PathTagType.Minute),
            CreateStringEntry(PathTagType.Second),
        ]);
        TimeComboBox.SelectedIndex = 0;
    }

    void UpdatePc()
    {
        PcEntries.SetRange([
            CreateStringEntry(PathTagType.Machine),
            CreateStringEntry(PathTagType.Domain),
            CreateStringEntry(PathTagType.User),
        ]);
        PcComboBox.SelectedIndex = 0;
    }


    void UpdateEnabling()
    {
        // Counter controls are usable only for filenames that do not yet contain a counter tag, so
        // these buttons cannot add a second counter.
        var enabled = state == DialogState.Filename &&
            !PathCounterTag.HasTag(PathTextBox.Text);

        CounterLabel.IsEnabled        = enabled;
        CounterComboBox.IsEnabled     = enabled;
        CounterInsertButton.IsEnabled = enabled;

        // Reset is offered only while the text differs from the preset.
        ResetPathButton.IsEnabled = PathTextBox.Text != resetPath;
    }


    void PathTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        // This runs before the text changes, and setting Handled to true discards typed characters
        // that fail the folder or filename rule.
        if (state == DialogState.Folder)
            e.Handled = !e.Text.IsPathOrTagInput();
        else
            e.Handled = !e.Text.IsFilenameOrTagInput();
    }

    void ResetPathButton_Click(object sender, RoutedEventArgs e)
    {
        PathTextBox.Text = resetPath;
        UpdateEnabling();
    }

    void PathTextBox_RequestValidation(object? sender, EventArgs e)
    {
        UpdateExample();
        UpdateEnabling();
    }


    void InsertTag(System.Windows.Controls.ComboBox comboBox)
    {
        // If nothing is selected, or the selection is not a string, the path is left unchanged.
        if (comboBox.SelectedValue is not string entryText)
            return;

        // Tags are always appended to the end of the text, not inserted at the caret.
        PathTextBox.Text += entryText;
        UpdateExample();
        UpdateEnabling();
    }

    void CounterInsertButton_Click(object sender, RoutedEventArgs e)
    {
        InsertTag(CounterComboBox);
    }

    void DateInsertButton_Click(object sender, RoutedEventArgs e)
    {
        InsertTag(DateComboBox);
    }

    void TimeInsertButton_Click(object sender, RoutedEventArgs e)
    {
        InsertTag(TimeComboBox);
    }

    void PcInsertButton_Click(object sender, RoutedEventArgs e)
    {
        InsertTag(PcComboBox);
    }


    void UpdateExample()
    {
        try
        {
            // Formats the path for a single item and shows the first result, or an empty string if
            // there is none.
            ExampleTextBlock.Text = PathTags.FormatString(PathTextBox.Text, 1).FirstOrDefault() ?? "";
            // Restores the normal colour in case an earlier error had switched it to the warning
            // brush.
            ExampleTextBlock.Foreground = exampleTextBlockForegroundBrush;
        }
        catch (PathTagsException exception)
        {
            Log.LogException(exception);
            Log.WriteLine(Log.Level.Warning, $"Exception caused by, Text: {PathTextBox.Text}");

            // Tag errors show their own message in the warning colour. Any other exception shows
            // the generic unknown error, so formatting failures are logged and displayed instead
            // of propagating.
            ExampleTextBlock.Text       = exception.Error.Text();
            ExampleTextBlock.Foreground = warningBrush;
        }
        catch (Exception exception)
        {
            Log.LogException(exception);
            Log.WriteLine(Log.Level.Warning, $"Exception caused by, Text: {PathTextBox.Text}");

            ExampleTextBlock.Text       = PathTagsError.Unknown.Text();
            ExampleTextBlock.Foreground = warningBrush;
        }
    }


    void HeaderPanel_CloseClick(object sender, RoutedEventArgs e)
    {
        // A false result makes Show return null.
        DialogResult = false;
        Close();
    }

    void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    void OKButton_Click(object sender, RoutedEventArgs e)
    {
        // A true result makes Show return the current text box text.
        DialogResult = true;
        Close();
    }
}
