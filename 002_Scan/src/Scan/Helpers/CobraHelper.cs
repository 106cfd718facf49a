/*
 * Configures and runs a native activation wizard for the current scanner, parented to the given
 * window. Activate passes the scanner handle, serial number and product to the native setup calls,
 * which run before StartWizard. The blocking wizard then runs on a thread-pool thread and is
 * awaited, keeping the calling thread free while it is open.
 */
using CtxLog;
using Scan.PInvoke.ActivationWizard;
using Scan.Settings;
using Scan.State;
using System;
using System.Threading.Tasks;

namespace Scan.Helpers;

public static class CobraHelper
{
    public static async Task Activate(IntPtr parentHandle, SharedState state)
    {
        Log.WriteLine(Log.Level.Verbose, $"Enter, SerialNumber: {state.Scanner.SerialNumber}, Product: {InstallSettings.Product}");

        var showStartPage = false;
        var showErrors = false;
        var showScannerError = false;

        NativeMethods.SetupWizard(state.Scanner.CurrentScannerHandle, showStartPage, showErrors, state.Scanner.SerialNumber);
        NativeMethods.SetupOwnerEx(parentHandle, IntPtr.Zero, InstallSettings.Product);
        NativeMethods.SetupCodeFormat("", 36, 6);
        NativeMethods.SetupKeyFormat("", 20, 4);
        NativeMethods.SetupScannerWizard(false, ref showScannerError);

        await RunWizard().ConfigureAwait(true);
    }

    private static Task<System.Windows.Forms.DialogResult> RunWizard()
    {
        return Task.Run(() =>
        {
            var res = NativeMethods.StartWizard();

            // A native result of 0 maps to OK and 2 to Cancel; any other value becomes Abort.
            // Activate awaits this result but does not use it.
            var dlgRet = res switch
            {
                0 => System.Windows.Forms.DialogResult.OK,
                2 => System.Windows.Forms.DialogResult.Cancel,
                _ => System.Windows.Forms.DialogResult.Abort
            };

            return dlgRet;
        });
    }
}
