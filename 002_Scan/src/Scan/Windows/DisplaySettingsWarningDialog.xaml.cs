/*
 * Warns when the owner window's primary display settings differ from the recommended ones, and
 * keeps the user's answer in the system settings. ShowIfNeeded compares the primary display with
 * the stored accepted value and returns at once on a match. Otherwise it shows the modal warning
 * only when the display also differs from the recommended settings, and then serializes the
 * settings.
 */
using System.Windows;
using System.Windows.Controls;
using TELSALIA.Logic.OS;
using Scan.DataTypes;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.Settings;

namespace Scan.Windows;

public partial class DisplaySettingsWarningDialog
{
    #region " Constuctor(s) "
    
    private DisplaySettingsWarningDialog() {
        InitializeComponent();
        InitializeWarningLabel();
    }
    
    #endregion
    #region " Internal fields "
    
    #endregion
    #region " Public properties "
    
    #endregion
    #region " Public methods "

    private static bool Show(Window owner) {
        var dialog = new DisplaySettingsWarningDialog {
            Owner = owner
        };
        dialog.ShowDialogWithDisabledMainWindow();
        // Returns the checkbox state however the dialog was closed; an indeterminate (null) value
        // counts as unchecked.
        return dialog.DontShowAgainCheckBox.IsChecked.GetValueOrDefault(false);
    }
    
    public static void ShowIfNeeded(Window owner, SystemSettings settings) {
        var primary = DisplaySettings.GetPrimary(owner);
        if(primary == settings.AcceptedDisplaySettings) {
            return;
        }
        // Reset to the recommended value first, so the current display is remembered only when the
        // user ticks the checkbox; left unticked, the next call warns again.
        settings.AcceptedDisplaySettings = DisplaySettings.Recommended;
        if(primary != settings.AcceptedDisplaySettings && Show(owner)) {
            settings.AcceptedDisplaySettings = primary;
        }
        settings.Serialize();
    }
    #endregion
    #region " Private properties "
    
    #endregion
    #region " Private methods "
    
    private void Window_Loaded(object sender, RoutedEventArgs e) {
        Owner.Center(this);
    }

    private void Window_SizeChanged(object sender, SizeChangedEventArgs e) {
        Owner.Center(this);
    }

    private void InitializeWarningLabel() {
        WarningLabel.Content = string.Format(
            Culture.UICulture,
            CompositeFormatResources.DisplaySettingsWarningDialog_WarningText,
            InstallSettings.Product,
            DisplaySettings.Recommended.ResolutionX,
            DisplaySettings.Recommended.ResolutionY);
    }
    
    private void OKButton_Click(object sender, RoutedEventArgs e) {
        HandleClose(true);
    }
    
    private void HandleClose(bool success) {
        DialogResult = success;
        Close();
    }
    
    #endregion
}
