/*
 * Declares the CalibrateLoader.dll entry points and wraps the long-running ones in tasks that skip
 * the loader for the demo scanner. Cancel and GenerateServiceFiles are called directly, without
 * that check.
 */
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Scan.PropertyInterface;

namespace Scan.PInvoke.CalibrateLoader
{
    internal static class NativeMethods
    {
        private const string dll = @"CalibrateLoader.dll";

        /// <summary>
        /// Each setup is passed by reference as input only, and Calibrate's result is marshalled
        /// from a Win32 BOOL.
        /// </summary>
        [DllImport(dll, EntryPoint = "Calibrate")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool Calibrate([In] ref ART_CALIBRATE_API_SETUP setup);

        /// <summary>
        /// Returns the loader's error code and fills the alignment result through the out
        /// parameter.
        /// </summary>
        [DllImport(dll, EntryPoint = "TableAlignment")]
        private static extern uint TableAlignment([In] ref ART_CALIBRATE_API_TABLE_ALIGNMENT_SETUP setup, out ART_CALIBRATE_API_TABLE_ALIGNMENT_RESULT result);

        [DllImport(dll, EntryPoint = "SetSerial")]
        private static extern int SetSerial([In] ref ART_CALIBRATE_API_SET_SERIAL_SETUP setup);

        [DllImport(dll, EntryPoint = "GenerateServiceFiles")]
        internal static extern uint GenerateServiceFiles([In] ref ART_CALIBRATE_API_GENERATE_SERVICE_FILES_SETUP setup);

        [DllImport(dll, EntryPoint = "Cancel")]
        internal static extern void Cancel();

        [DllImport(dll, EntryPoint = "GetErrorMessage", CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private static extern void GetErrorMessage([In] int scanner, [In] uint ctxResult, [Out] StringBuilder text, [In] int size);

        internal static string GetErrorMessage(int scanner, uint ctxResult)
        {
            // Gives the loader a 1024-character buffer and passes its capacity as the size limit.
            var text = new StringBuilder(1024);
            GetErrorMessage(scanner, ctxResult, text, text.Capacity);
            return text.ToString();
        }

        // The demo scanner has no device behind it, so the loader is not called for it.
        internal static Task<bool> Calibrate(ScannerInterface scanner, ART_CALIBRATE_API_SETUP setup)
            => scanner.IsDemoScanner ? Task.FromResult(true) : Task.Run(() => Calibrate(ref setup));

        /// <summary>
        /// Runs the blocking native call on the thread pool and returns its error code together
        /// with the result it wrote; the demo scanner gets 0 and Success at once.
        /// </summary>
        internal static Task<(uint Error, ART_CALIBRATE_API_TABLE_ALIGNMENT_RESULT Result)> TableAlignment(ScannerInterface scanner, ART_CALIBRATE_API_TABLE_ALIGNMENT_SETUP setup)
            => scanner.IsDemoScanner
                ? Task.FromResult((0u, ART_CALIBRATE_API_TABLE_ALIGNMENT_RESULT.Success))
                : Task.Run(() => (TableAlignment(ref setup, out var result), result));

        /// <summary>
        /// The demo scanner gets 0 at once, and no serial is written.
        /// </summary>
        internal static Task<int> SetSerial(ScannerInterface scanner, ART_CALIBRATE_API_SET_SERIAL_SETUP setup)
            => scanner.IsDemoScanner ? Task.FromResult(0) : Task.Run(() => SetSerial(ref setup));
    }
}
