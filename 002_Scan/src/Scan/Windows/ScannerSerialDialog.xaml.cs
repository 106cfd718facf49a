/*
 * Modal prompt that writes a serial number to the current scanner through the native SetSerial
 * call. Typed input is limited to letters and digits, and Save stays disabled until the text
 * passes SerialNumberHelper validation. Save closes with true only on a success code, while Cancel
 * and the header close button give false.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ctx.Errors;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.PInvoke.CalibrateLoader;
using Scan.PropertyInterface;
using CtxLog;

namespace Scan.Windows
{
    /// <summary>
    /// Dialog box for entering a value for the serial number.
    /// </summary>
    public partial class ScannerSerialDialog : Window
    {
        readonly ScannerInterface scanner;
        /// <summary>
        /// Rebuilt from Default on each Save, so no field carries over from a failed attempt.
        /// </summary>
        private ART_CALIBRATE_API_SET_SERIAL_SETUP apiSetup = ART_CALIBRATE_API_SET_SERIAL_SETUP.Default;

        ScannerSerialDialog(ScannerInterface scanner)
        {
            InitializeComponent();
            this.scanner = scanner;
        }

        public static bool Show(Window owner, ScannerInterface scanner)
        {
            ScannerSerialDialog dialog = new(scanner)
            {
                Owner = owner
            };
            return dialog.ShowDialogWithDisabledMainWindow() == true;
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SaveButton.IsEnabled = false;
            Owner!.Center(this);
        }

        void SerialTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled drops any typed text that is not letters or digits.
            e.Handled = !e.Text.IsLetterOrDigitInput();
        }

        void SerialTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Re-evaluated on every text change, so Save turns off again as soon as the text stops
            // being a valid serial.
            SaveButton.IsEnabled = SerialNumberHelper.IsValidSerial(SerialTextBox.Text);
        }

        async void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // The window is disabled for the length of the native call so the serial cannot be
            // edited or sent twice.
            IsEnabled = false;
            Log.WriteLine(Log.Level.Debug, "Start");

            Stopwatch stopwatch = Stopwatch.StartNew();

            apiSetup = ART_CALIBRATE_API_SET_SERIAL_SETUP.Default;
            apiSetup.scanner = scanner.CurrentScannerHandle;
            apiSetup.logPath = PathHelper.LogPath();
            apiSetup.serial = SerialTextBox.Text;

            Log.WriteLine(Log.Level.Debug, "apiSetup.logPath: " + apiSetup.logPath + ", apiSetup.serial: " + apiSetup.serial);
            var errorCode = await NativeMethods.SetSerial(scanner, apiSetup).ConfigureAwait(true);

            Log.WriteLine(Log.Level.Debug, $"Stop, error: {errorCode}, elapsed: {stopwatch.Elapsed.TotalSeconds} seconds");
            CtxResult ret = CtxResult.OK;
            stopwatch.Stop();
            // The native error code is wrapped in a CtxResult, so the success check and the
            // message text come from the same code.
            ret = new CtxResult((uint)errorCode);

            if (ret.IsOK())
            {
                HandleClose(true);
            }
            else
            {
                StyledMessageBox.Show(scanner.GetErrorMessage(ret.Code));
                // On failure the dialog stays open and is re-enabled so the user can correct the
                // serial and retry.
                IsEnabled = true;
            }
        }

        void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            HandleClose(false);
        }

        void HeaderPanel_CloseClick(object sender, RoutedEventArgs e)
        {
            HandleClose(false);
        }

        void HandleClose(bool success)
        {
            DialogResult = success;
            Close();
        }
    }
}
