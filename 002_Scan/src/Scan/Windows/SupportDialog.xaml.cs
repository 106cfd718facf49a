/*
 * Shows a modal support-information dialog. When the window loads, it fills in the product version
 * and build from the install settings, the installed driver version and build, and the connected
 * scanner's name and firmware from SharedState. Its export button opens SupportPackageDialog, and
 * the header close sets DialogResult to false.
 */
using Scan.ExtensionMethods;
using Scan.State;
using System.Windows;

namespace Scan.Windows;

public partial class SupportDialog
{
    private readonly SharedState state;

    private SupportDialog(SharedState state)
    {
        this.state = state;
        InitializeComponent();
    }

    /// <summary>
    /// Returns true only when the modal call yields true; a false or null result both give false.
    /// </summary>
    public static bool Show(Window owner, SharedState sharedState)
    {
        var dialog = new SupportDialog(sharedState)
        {
            Owner = owner,
        };

        return dialog.ShowDialogWithDisabledMainWindow() == true;
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        SoftwareTextBlock.Text = Settings.InstallSettings.Product +
            Environment.NewLine +
            Settings.InstallSettings.Version +
            " (build " + Settings.InstallSettings.Build + ")";

        var installedDrivers = VelnoTia.VelnoTiaModule.WideSystem;
        DriverTextBlock.Text = installedDrivers.Version +
            " (build " + installedDrivers.InstallBuild + ")";

        ScannerTextBlock.Text = state.Scanner.CurrentScannerName +
            Environment.NewLine +
            state.Scanner.FirmwareRelease +
            " (build " + state.Scanner.FirmwareVersion + ")";

        Owner.Center(this);
    }

    private void ExportButton_Click(object sender, RoutedEventArgs e)
    {
        // Whether the package is built for remote diagnostics comes from the RD settings.
        SupportPackageDialog.Show(this, state, state.Settings.RD.Enabled);
    }

    private void HeaderPanel_CloseClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }
}
