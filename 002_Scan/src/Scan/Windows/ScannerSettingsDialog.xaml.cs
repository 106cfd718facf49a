/*
 * Shows read-only details of the current scanner, each with a copy-to-clipboard button, and lets
 * the user change its power-down timer. Window_Loaded fills the text blocks, reads the timer and
 * sets up the timer control, and OK writes the timer back only if the value changed. Every close
 * path saves the printer settings before setting the dialog result.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Scan.DataTypes;
using Scan.ExtensionMethods;
using Scan.State;

namespace Scan.Windows
{
    /// <summary>
    /// Interaction logic for ScannerSettingsDialog.xaml
    /// </summary>
    public partial class ScannerSettingsDialog : Window
    {
        readonly SharedState state;
        /// <summary>
        /// Used when the scanner reports a negative timer value, and as the control's default.
        /// </summary>
        readonly int defaultSleepTimer = 15;
        /// <summary>
        /// The value read at load; OK compares against it to skip an unneeded write.
        /// </summary>
        int currentSleepTimer = 15;

        ScannerSettingsDialog(SharedState state)
        {
            this.state = state;
            InitializeComponent();
        }

        public static bool Show(Window owner, SharedState state)
        {
            ScannerSettingsDialog dialog = new(state)
            {
                Owner = owner
            };
            return dialog.ShowDialogWithDisabledMainWindow() == true;
        }

        async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Owner!.Center(this);
            // scanner:
            ScannerTextBlock.Text = state.Scanner.CurrentScannerName + Environment.NewLine +
                                    state.Scanner.FirmwareRelease + " (build " + state.Scanner.FirmwareVersion + ")";
            // The IP address is awaited first, so the remaining fields fill in only after it
            // returns.
            IpAddressTextBlock.Text = await state.Scanner.GetIpAddress().ConfigureAwait(true);
            MacAddressTextBlock.Text = state.Scanner.MacAddress;
            SerialNumberTextBlock.Text = state.Scanner.SerialNumber;
            HardwareIdTextBlock.Text = state.Scanner.HardwareId;
            ServiceIdTextBlock.Text = state.Scanner.ServiceId;
            currentSleepTimer = await state.Scanner.GetPowerDownTimerMinutes().ConfigureAwait(true);
            // A negative reading is replaced by the default, so the control shows 15 instead of,
            // say, -1.
            if (currentSleepTimer < 0)
            {
                currentSleepTimer = defaultSleepTimer;
            }

            // The control offers 5 to 60 minutes in steps of 1.
            SleepTimerControl.InitAsInt(new SettingControlOptionsAsInt
            {
                Default = defaultSleepTimer,
                Value = currentSleepTimer,
                Min = 5,
                Max = 60,
                Inc = 1
            });
        }

        async void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Only a changed value reaches the scanner, and OK still returns true when nothing was
            // written.
            if (SleepTimerControl.ValueAsInt != currentSleepTimer)
            {
                await state.Scanner.SetPowerDownTimerMinutes(SleepTimerControl.ValueAsInt).ConfigureAwait(true);
            }
            HandleClose(true);
        }

        void HeaderPanel_CloseClick(object sender, RoutedEventArgs e)
        {
            HandleClose(false);
        }

        void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            HandleClose(false);
        }

        void HandleClose(bool success)
        {
            // Runs on OK, Cancel and the header close button alike, so printer settings are saved
            // even when the dialog is cancelled.
            state.Settings.Printer.Serialize();
            DialogResult = success;
            Close();
        }

        void CopyScannerTextButton_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(ScannerTextBlock.Text);
        }

        void CopyIpAddressTextButton_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(IpAddressTextBlock.Text);
        }

        void CopyMacAddressTextButton_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(MacAddressTextBlock.Text);
        }

        void CopySerialNumberTextButton_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(SerialNumberTextBlock.Text);
        }

        void CopyHardwareIdTextButton_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(HardwareIdTextBlock.Text);
        }

        void CopyServiceIdTextButton_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(ServiceIdTextBlock.Text);
        }
    }
}
