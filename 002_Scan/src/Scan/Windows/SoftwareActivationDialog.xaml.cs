/*
 * Gates the program on a Full-edition licence. ShowIfNeeded returns true at once when the program
 * is already registered. Otherwise it shows the dialog and returns true if trial days remain or
 * registration succeeded. The constructor computes the remaining trial days before the dialog is
 * shown. OK validates and registers the entered serial through NativeMethods and closes only on
 * success.
 */
using System;
using System.Windows;
using Scan.DataTypes;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.PInvoke.CtxSMngr;
using ResourcesString = Scan.Properties.Resources;

namespace Scan.Windows;

public partial class SoftwareActivationDialog
{
    private bool freeTrial;

    private SoftwareActivationDialog()
    {
        InitializeComponent();
        UpdateDaysRunning();
    }

    private static bool Show(Window owner)
    {
        SoftwareActivationDialog w = new() { Owner = owner };
        // The dialog result is ignored; the outcome is recomputed from the trial flag and the
        // registration state.
        w.ShowDialogWithDisabledMainWindow();
        return w.freeTrial || IsRegistered();
    }

    public static bool ShowIfNeeded(Window owner)
    {
        if (IsRegistered()) return true;
        return Show(owner);
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        Owner.Center(this);
    }

    private static bool IsRegistered() => NativeMethods.IsRegistered(DataTypes.Enums.EditionType.Full);

    private void UpdateDaysRunning()
    {
        const int TotalSoftwareTrialDays = 30;

        int daysUsed = NativeMethods.DaysRunning(DataTypes.Enums.EditionType.Full);
        // A negative count gives 0, and the result is clamped at 0. For example, 12 days used
        // leaves 18, and 45 days used leaves 0.
        int daysLeft = (daysUsed < 0) ? 0 : Math.Max(0, TotalSoftwareTrialDays - daysUsed);

        freeTrial = daysLeft > 0;
        DaysRunningLabel.Content = string.Format(
            TELSALIA.Logic.OS.Culture.UICulture,
            CompositeFormatResources.SoftwareActivationDialog_DaysRunningText, daysLeft);

        // While trial days remain, Exit is relabelled as a postpone button.
        if (daysLeft > 0)
        {
            ExitButton.Content = ResourcesString.SoftwareActivationDialog_PostponeButtonText;
        }
    }

    private bool RegisterSerial()
    {
        string serial = LicenseKeyTextBox.Text;
        if (!NativeMethods.IsSerialValid(serial))
        {
            StyledMessageBox.Show(this, ResourcesString.SoftwareActivationDialog_InvalidLicenseKey, ResourcesString.SoftwareActivationDialog_Title);
            return false;
        }

        if (!RegisterSerialHelper(serial))
        {
            StyledMessageBox.Show(this, ResourcesString.SoftwareActivationDialog_ErrorWritingLicenseKey, ResourcesString.SoftwareActivationDialog_Title);
            return false;
        }
        return true;
    }

    private static bool RegisterSerialHelper(string serial)
    {
        // The serial is registered first, then the product; a failure in either step stops and
        // returns false.
        if (!NativeMethods.RegisterSerial(serial)) return false;
        if (!NativeMethods.RegisterProduct(DataTypes.Enums.EditionType.Full)) return false;
        return true;
    }

    private void OKButton_Click(object sender, RoutedEventArgs e)
    {
        // On failure RegisterSerial has already shown a message, and the dialog stays open.
        if (RegisterSerial()) HandleClose(true);
    }

    private void ExitButton_Click(object sender, RoutedEventArgs e) => HandleClose(false);

    private void HeaderPanel_CloseClick(object sender, RoutedEventArgs e) => HandleClose(false);

    private void HandleClose(bool success)
    {
        DialogResult = success;
        Close();
    }
}
