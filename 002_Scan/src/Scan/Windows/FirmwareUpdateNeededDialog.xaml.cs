/*
 * Checks a scanner's firmware status and, unless it is OK, shows a modal warning that either
 * requires or recommends an update. ShowIfNeeded is the public entry point and returns true when
 * the firmware is OK or the user chose to ignore the warning. When an update is required, the
 * Ignore button is removed, leaving installing and exiting the program as the offered actions.
 * Installing opens a web page and does not close the dialog; exiting hands the scanner to the
 * shutdown helper.
 */
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.Properties;
using Scan.PropertyInterface;
using System.Windows;
using Window = System.Windows.Window;

namespace Scan.Windows;

public partial class FirmwareUpdateNeededDialog : Window
{
    /// <summary>
    /// Passed to the shutdown helper when the user exits the program.
    /// </summary>
    private readonly ScannerInterface scanner;
    private readonly FirmwareStatus status;
    private FirmwareUpdateNeededDialog(ScannerInterface scanner, FirmwareStatus status)
    {
        this.scanner = scanner;
        this.status = status;
        InitializeComponent();
        // Runs after InitializeComponent because it writes to controls created there.
        Initialize();
    }

    private static bool Show(Window owner, ScannerInterface scanner, FirmwareStatus status)
        /*************************************************************************/
    {
        FirmwareUpdateNeededDialog dialog = new(scanner, status) { Owner = owner };
        return dialog.ShowDialogWithDisabledMainWindow() == true;
    }

    public static bool ShowIfNeeded(Window owner, ScannerInterface scanner)
        /*******************************************************************/
    {
        FirmwareStatus firmwareStatus = FirmwareHelper.GetFirmwareStatus(scanner);
        // An OK status skips the dialog entirely; any other status shows it with that status.
        return firmwareStatus == FirmwareStatus.OK
            ? true
            : Show(owner, scanner, firmwareStatus);
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
        /*********************************************************/
    {
        Owner.Center(this);
    }

    /// <summary>
    /// Keeps the dialog centred over its owner whenever its size changes after loading.
    /// </summary>
    private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        /*******************************************************************/
    {
        Owner.Center(this);
    }

    private void Initialize()
        /******************************/
    {
        // Any status other than UpdateRequired gets the recommended-update wording.
        WarningLabel.Content = status == FirmwareStatus.UpdateRequired
            ? Properties.Resources.FirmwareUpdateNeededDialog_UpdateRequiredText
            : Properties.Resources.FirmwareUpdateNeededDialog_UpdateRecommendedText;

        bool isUpdateOptional = status != FirmwareStatus.UpdateRequired;

        // Collapsed rather than Hidden, so the missing button and its margin label leave no gap in
        // the layout.
        IgnoreButton.Visibility = isUpdateOptional ? Visibility.Visible : Visibility.Collapsed;
        IgnoreMarginLabel.Visibility = isUpdateOptional ? Visibility.Visible : Visibility.Collapsed;
    }

    private async void InstallFirmwareButton_Click(object sender, RoutedEventArgs e)
        /******************************************************************************/
    {
        // The dialog stays open after the link is opened.
        await WebsiteHelper.Open(this, Properties.Resources.FirmwareUpdateNeededDialog_InstallFirmwareLink).ConfigureAwait(true);
    }

    private async void ExitButton_Click(object sender, RoutedEventArgs e)
        /**********************************************************************/
    {
        await ShutdownHelper.CloseProgram(scanner).ConfigureAwait(true);
    }

    private void IgnoreButton_Click(object sender, RoutedEventArgs e)
        /**************************************************************/
    {
        // The only path in this dialog that closes it with true.
        HandleClose(true);
    }

    private void HandleClose(bool success)
        /***************************************/
    {
        DialogResult = success;
        Close();
    }
}
