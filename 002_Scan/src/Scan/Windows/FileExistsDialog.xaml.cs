/*
 * Asks the user where to save an export whose proposed path already points at an existing file,
 * and returns either the final path or an aborted result. The static Show builds the dialog, runs
 * it modally through ShowDialogWithDisabledMainWindow and turns its DialogResult into a
 * path/result pair. UpdateSave runs once on load and again on every text change: it checks the
 * typed path on disk and shows either Save or Overwrite, making the visible one the default
 * button. The two brushes captured in the constructor let it switch the text colour to the warning
 * colour and back.
 */
using Ctx.Errors;
using TELSALIA.Logic.IO.FileSystem;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Button = System.Windows.Controls.Button;

namespace Scan.Windows;

public partial class FileExistsDialog
{
    /// <summary>
    /// Format of the file we want to export
    /// </summary>
    private readonly FileFormatType fileFormat;
    /// <summary>
    /// Foreground the text box has right after InitializeComponent, kept so UpdateSave can restore
    /// it once the path no longer names an existing file.
    /// </summary>
    private readonly Brush pathTextBoxForegroundBrush;
    private readonly Brush warningBrush;
    /// <summary>
    /// Creates a new instance of this dialog class
    /// </summary>
    /// <param name="fileFormat">Format of the file we want to export</param>
    /// <param name="currentPath">Path of the file that already exists</param>
    private FileExistsDialog(FileFormatType fileFormat, string currentPath)
    /*********************************************/
    {
        InitializeComponent();
        // Must follow InitializeComponent, because PathTextBox only exists after it.
        pathTextBoxForegroundBrush = PathTextBox.Foreground;
        warningBrush = ResourceHelper.WarningBrush;

        // Setting Text raises TextChanged here, but UpdateSave returns early until the window is
        // loaded, so the first real check happens in Window_Loaded.
        PathTextBox.Text = currentPath;
        this.fileFormat = fileFormat;
    }

    /// <summary>
    /// Creates a new instance of this dialog class and initial the property to use them.
    /// </summary>
    public static Tuple<string, CtxResult> Show(Window owner, FileFormatType fileFormat, string currentPath)
        /**********************************************************************************************/
    {
        FileExistsDialog dialog = new(fileFormat, currentPath)
        {
            Owner = owner
        };

        // Only an explicit true counts as success; false from Cancel or the header close, or null,
        // yields an empty path with an ExportAborted result.
        return dialog.ShowDialogWithDisabledMainWindow() == true
            ? new Tuple<string, CtxResult>( dialog.PathTextBox.Text, CtxResult.OK )
            : new Tuple<string, CtxResult>( "" , CtxLogicErrors.CreateCtxResult(CtxLogicErrors.CtxLogicErrorValue.ExportAborted) );
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
        /**********************************************************/
    {
        // Runs the first UpdateSave, since calls made during construction were skipped by its
        // IsLoaded guard.
        Owner.Center(this);
        UpdateSave();
    }

    private void PathTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        /*********************************************************************************/
    {
        // Marking the event handled stops the typed text from being inserted, so only text that
        // IsPathInput accepts reaches the box.
        e.Handled = !e.Text.IsPathInput();
    }

    private void PathTextBox_TextChanged(object sender, TextChangedEventArgs e)
        /******************************************************************************/
    {
        UpdateSave();
    }

    private void UpdateSave()
        /******************************************/
    {
        // Guards against TextChanged fired while the constructor fills in the initial path.
        if (!IsLoaded)
        {
            return;
        }

        // File.Exists also returns false for an empty or malformed path, so such text shows Save
        // rather than Overwrite.
        if(File.Exists(PathTextBox.Text))
        {
            PathTextBox.Foreground = warningBrush;
            SaveButton.Visibility = Visibility.Hidden;
            OverwriteButton.Visibility = Visibility.Visible;
            // With Overwrite visible and default, pressing Enter overwrites the existing file.
            OverwriteButton.IsDefault = true;
        }
        else
        {
            PathTextBox.Foreground = pathTextBoxForegroundBrush;
            SaveButton.Visibility = Visibility.Visible;
            OverwriteButton.Visibility = Visibility.Hidden;
            SaveButton.IsDefault = true;
        }
    }

    private void BrowseButton_Click(object sender, RoutedEventArgs e)
        /***************************************************************/
    {
        // A null result means the picker was cancelled, and the current path is kept; a new path
        // triggers TextChanged and therefore UpdateSave.
        string? result = FileDialogHelper.Rename(Application.Current.MainWindow, PathTextBox.Text, fileFormat);
        if (result == null)
        {
            return;
        }

        PathTextBox.Text = result;
    }

    private void SaveButton_Click(object sender, RoutedEventArgs e)
        /**************************************************************/
    {
        HandleClose(true);
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
        /****************************************************************/
    {
        HandleClose(false);
    }

    /// <summary>
    /// Closing from the header panel is treated the same as Cancel.
    /// </summary>
    private void HeaderPanel_CloseClick(object sender, RoutedEventArgs e)
        /********************************************************************/
    {
        HandleClose(false);
    }

    private void HandleClose(bool success)
        /***************************************/
    {
        // DialogResult becomes the return value of the modal show that Show reads.
        DialogResult = success;
        Close();
    }
}
