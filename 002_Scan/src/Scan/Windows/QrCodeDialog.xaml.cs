/*
 * Shows a URL together with a QR code image generated from it in a modal dialog. The image is
 * built in the constructor, and the text and image are assigned to their controls when the window
 * loads. Show disposes the dialog once it has closed; Dispose only suppresses finalization.
 */
using Scan.ExtensionMethods;
using Scan.Helpers;
using QRCoder.Xaml;
using System.Windows;
using System;
using System.Windows.Media;

namespace Scan.Windows
{
    public partial class QrCodeDialog : Window, IDisposable
    {
        private readonly string url;
        private readonly DrawingImage qrImage;

        private QrCodeDialog(string url)
        {
            this.url = url;
            qrImage = QrHelper.CreateImage(url);
            InitializeComponent();
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        public static bool Show(Window owner, string url)
        {
            using var dialog = new QrCodeDialog(url) { Owner = owner };
            // Neither close handler sets DialogResult; a null result is mapped to false.
            return dialog.ShowDialogWithDisabledMainWindow() ?? false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Owner.Center(this);
            QrUrlTextBlock.Text = url;
            // The image was created in the constructor, so loading only assigns it.
            QrImage.Source = qrImage;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e) => Close();

        private void HeaderPanel_CloseClick(object sender, RoutedEventArgs e) => Close();
    }
}
