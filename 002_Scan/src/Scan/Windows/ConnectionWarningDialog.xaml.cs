/*
 * Shows a modal warning when a real, non-demo scanner reports a USB 2.0 connection; ShowIfNeeded
 * is the public entry and the dialog keeps itself centered on its owner.
 */
using Scan.ExtensionMethods;
using Scan.PropertyInterface;
using System.Windows;

namespace Scan.Windows {

  /// <summary>
  /// Warning dialog for the USB 2.0 connection.
  /// The dialog is shown when a real scanner is connected with USB 2.0.
  /// </summary>
  public partial class ConnectionWarningDialog : Window {
    private ConnectionWarningDialog() {
      InitializeComponent();
    }

    private static void Show(Window owner) {
      // The dialog result is discarded because the warning offers only acknowledgement.
      _ = new ConnectionWarningDialog { Owner = owner }.ShowDialogWithDisabledMainWindow();
    }

    public static void ShowIfNeeded(Window owner, ScannerInterface scanner) {
      if (scanner.IsDemoScanner) {
        return;
      }

      if (scanner.Connection == Scan.DataTypes.Enums.ConnectionType.Usb2) {
        Show(owner);
      }
    }

    private void Window_Loaded(object sender, RoutedEventArgs e) {
      Owner.Center(this);
    }

    private void Window_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e) {
      // Re-centers on every size change, so the window stays centered when its content resizes
      // after loading.
      Owner.Center(this);
    }

    private void OKButton_Click(object sender, RoutedEventArgs e) {
      HandleClose(true);
    }

    private void HandleClose(bool success) {
      DialogResult = success;
      Close();
    }
  }
}
