/*
 * Gets a reference file with a given name to a target path, either by downloading it or by copying
 * a copy the user picks locally. Show runs the dialog modally and returns true only after one of
 * these succeeds. The download and copy handlers both log source and target, show a message box on
 * failure and keep the dialog open so the user can try again or take the other route. Cancel and
 * the header close end it with false.
 */
using CtxLog;
using TELSALIA.Logic.IO.FileSystem;
using TELSALIA.Logic.OS;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.Properties;
using System.Windows;
using System.Windows.Input;
using Button = System.Windows.Controls.Button;

namespace Scan.Windows;

public partial class FindIt8ReferenceDialog
{
    /// <summary>
    /// Expected file name; OKButton_Click compares the picked file against it ignoring case.
    /// </summary>
    private readonly string it8filename;
    private readonly string url;
    private readonly string target;

    private FindIt8ReferenceDialog(string it8filename, string target)
        /**************************************************************/
    {
        InitializeComponent();
        this.it8filename = it8filename;
        // Download address is a fixed base address with the file name appended.
        url = "https://files.example/supportfiles/software/it8files/" + it8filename;
        this.target = target;
        // Inserts the expected file name into the localised info text, formatted with the UI
        // culture.
        InfoTextBlock.Text = string.Format(Culture.UICulture, CompositeFormatResources.FindIt8ReferenceDialog_InfoText, it8filename);
    }

    public static bool Show(Window owner, string it8filename, string target)
        /******************************************************************/
    {
        FindIt8ReferenceDialog dialog = new(it8filename, target)
        {
            Owner = owner
        };
        // Cancelling or closing gives false, so callers can only rely on the target after true.
        return dialog.ShowDialogWithDisabledMainWindow() == true;
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
        /**********************************************************/
    {
        Owner.Center(this);
    }

    private void PathTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        /*********************************************************************************/
    {
        e.Handled = !e.Text.IsPathInput();
    }

    private void BrowseButton_Click(object sender, RoutedEventArgs e)
        /***************************************************************/
    {
        string? result = FileDialogHelper.ShowLoadIt8File(Application.Current.MainWindow, PathTextBox.Text);
        if (result == null)
        {
            return;
        }

        PathTextBox.Text = result;
    }

    private async void DownloadButton_Click(object sender, RoutedEventArgs e)
        /********************************************************************/
    {
        using RegionDisable d = new(this, true);
        Log.WriteLine(Log.Level.Debug, $"source: {url}, target: {target}");

        CancellationTokenSource cts = new();
        // ConfigureAwait(true) resumes on the UI thread, which the message box and HandleClose
        // below need.
        bool success = await HttpClientHelper.Download(url, target, cts.Token).ConfigureAwait(true);
        // On failure the dialog stays open, so the user can retry or pick a local file instead.
        if (!success)
        {
            Log.WriteLine(Log.Level.Debug, "Failed");
            StyledMessageBox.Show(this, Properties.Resources.FindIt8ReferenceDialog_DownloadFailed, Properties.Resources.FindIt8ReferenceDialog_Title);
            return;
        }

        Log.WriteLine(Log.Level.Debug, "Success");
        HandleClose(true);
    }

    private void OKButton_Click(object sender, RoutedEventArgs e)
        /**********************************************************/
    {
        // Only the file name part is compared, so any folder works; for example a picked
        // "C:\Data\REF.TXT" passes when the expected name is "ref.txt".
        if (!Path.GetFileName(PathTextBox.Text).Equals(it8filename, StringComparison.OrdinalIgnoreCase))
        {
            StyledMessageBox.Show(this, Properties.Resources.FindIt8ReferenceDialog_InvalidFileSelected, Properties.Resources.FindIt8ReferenceDialog_Title);
            return;
        }

        Log.WriteLine(Log.Level.Debug, $"source: {PathTextBox.Text}, target: {target}");
        // A failed copy is reported and the dialog stays open; success closes it with true.
        if (!FileUtility.CopyFile(PathTextBox.Text, target, true))
        {
            Log.WriteLine(Log.Level.Debug, "Failed");
            StyledMessageBox.Show(this, Properties.Resources.FindIt8ReferenceDialog_CopyFailed, Properties.Resources.FindIt8ReferenceDialog_Title);
            return;
        }

        Log.WriteLine(Log.Level.Debug, "Success");
        HandleClose(true);
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
        /****************************************************************/
    {
        HandleClose(false);
    }

    private void HeaderPanel_CloseClick(object sender, RoutedEventArgs e)
        /********************************************************************/
    {
        HandleClose(false);
    }

    private void HandleClose(bool success)
        /***************************************/
    {
        DialogResult = success;
        Close();
    }
}
