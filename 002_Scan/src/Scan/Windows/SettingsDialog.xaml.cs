/*
 * Hub dialog that opens the separate settings dialogs, each owned by this window and given the
 * shared state where it takes it. Only the region settings report back: when
 * RegionSettingsDialog.Show returns true, a refresh notice goes out through state.Update. Closing
 * through the header sets DialogResult to false, so Show returns false on that path.
 */
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.State;
using System.Windows;

namespace Scan.Windows;

public partial class SettingsDialog
{
    private readonly SharedState state;

    private SettingsDialog(SharedState state)
    {
        this.state = state;
        InitializeComponent();
    }

    public static bool Show(Window owner, SharedState state)
    {
        var dialog = new SettingsDialog(state)
        {
            Owner = owner,
        };

        return dialog.ShowDialogWithDisabledMainWindow() == true;
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        Owner.Center(this);
    }

    private void ScannerSettingsButton_Click(object sender, RoutedEventArgs e) => ScannerSettingsDialog.Show(this, state);

    private void NetworkScannerButton_Click(object sender, RoutedEventArgs e) => NetworkScannerDialog.Show(this);

    private void SmtpButton_Click(object sender, RoutedEventArgs e) => SmtpSettingsDialog.Show(this, state);

    private void RegionButton_Click(object sender, RoutedEventArgs e)
    {
        if (RegionSettingsDialog.Show(this, state))
        {
            state.Update.SendSettingsUpdated(UpdateType.Refresh, "");
        }
    }

    private void ProductImprovementButton_Click(object sender, RoutedEventArgs e) => ProductImprovementDataDialog.Show(this, state.Settings.System);

    private void SupportButton_Click(object sender, RoutedEventArgs e) => SupportDialog.Show(this, state);

    private void ChangelogButton_Click(object sender, RoutedEventArgs e) => WebsiteHelper.OpenLocal(PathHelper.ChangelogFile());

    /// <summary>
    /// The handler is async void so that the calibration dialog's task can be awaited here.
    /// ConfigureAwait(true) resumes on the UI thread, and an exception from the task is rethrown on
    /// that thread's context instead of being lost.
    /// </summary>
    private async void CalibrateButton_Click(object sender, RoutedEventArgs e) => await CalibrateDialog.Show(this, state).ConfigureAwait(true);

    private void TableAlignmentButton_Click(object sender, RoutedEventArgs e) => TableAlignmentDialog.Show(this, state);

    private void HeaderPanel_CloseClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }
}
