/*
 * Ends the program, or puts the machine into sleep, hibernation or shutdown, after first telling
 * the scanner to stop scanning and then to enter sleep mode. Each public method logs its caller.
 * Every method except CloseProgramNoScanner awaits CloseScanner with both options before the
 * system action, so the scanner commands finish before the app or machine goes down. If a scanner
 * command throws, the exception propagates and the system action is never reached. Caller
 * information is passed on to CloseScanner, so its log line names the original caller.
 */
using TELSALIA.Logic.TaskWrapper.Scanner;
using Scan.PropertyInterface;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;

namespace Scan.Helpers
{
    public static class ShutdownHelper
    {
        /// <summary>
        /// These are flags, so options combine with |. CloseScanner tests each bit on its own: None
        /// sends nothing, and StopScan | Sleep sends both commands.
        /// </summary>
        [Flags]
        private enum CloseOptions
        {
            None = 0,
            StopScan = 1,
            Sleep = 2,
        }
        
        private const CloseOptions DefaultCloseOptions = CloseOptions.StopScan | CloseOptions.Sleep;
        
        /// <summary>
        /// ShutdownApplication sets this to true just before calling Application.Current.Shutdown,
        /// so code that runs while WPF shuts down sees true. Nothing in this class sets it back.
        /// </summary>
        public static bool IsClosingProgram { get; set; }

        private static void ShutdownApplication()
        {
            IsClosingProgram = true;
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Uses Windows Forms Library to place the machine in Sleep mode
        /// </summary>
        public static async Task SuspendWindows(ScannerInterface scanner, 
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0
        )
        {
            CtxLog.Log.AlwaysWriteLine(CtxLog.Log.Level.Trace, 
                $"Called from {CtxLog.Log.FormatCallerInfo(memberName, sourceFilePath, sourceLineNumber)}");
            
            // ConfigureAwait(true) resumes on the captured context, so SetSuspendState runs only
            // after both scanner commands have completed, on the caller's context.
            await CloseScanner(scanner, DefaultCloseOptions, memberName, sourceFilePath, sourceLineNumber)
                .ConfigureAwait(true);
            System.Windows.Forms.Application.SetSuspendState(System.Windows.Forms.PowerState.Suspend, false, false);
        }

        /// <summary>
        /// Uses Windows Forms Library to place the machine in Hibernate mode
        /// </summary>
        public static async Task HibernateWindows(ScannerInterface scanner, 
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0
        )
        {
            CtxLog.Log.AlwaysWriteLine(CtxLog.Log.Level.Trace, 
                $"Called from {CtxLog.Log.FormatCallerInfo(memberName, sourceFilePath, sourceLineNumber)}");
            
            await CloseScanner(scanner, DefaultCloseOptions, memberName, sourceFilePath, sourceLineNumber)
                .ConfigureAwait(true);
            // The two false arguments are SetSuspendState's force and disableWakeEvent parameters.
            System.Windows.Forms.Application.SetSuspendState(System.Windows.Forms.PowerState.Hibernate, false, false);
        }

        /// <summary>
        /// Uses WPF to shut down the application
        /// </summary>
        public static async Task CloseProgram(ScannerInterface scanner, 
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0
        )
        {
            CtxLog.Log.AlwaysWriteLine(CtxLog.Log.Level.Trace, 
                $"Called from {CtxLog.Log.FormatCallerInfo(memberName, sourceFilePath, sourceLineNumber)}");
            
            await CloseScanner(scanner, DefaultCloseOptions, memberName, sourceFilePath, sourceLineNumber)
                .ConfigureAwait(true);
            // ShutdownApplication runs after the awaited scanner commands, back on the captured
            // context.
            ShutdownApplication();
        }

        /// <summary>
        /// Uses WPF to shut down the application without shutting down the scanner
        /// </summary>
        public static void CloseProgramNoScanner(
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0
        )
        {
            CtxLog.Log.AlwaysWriteLine(CtxLog.Log.Level.Trace, 
                $"Called from {CtxLog.Log.FormatCallerInfo(memberName, sourceFilePath, sourceLineNumber)}");

            ShutdownApplication();
        }

        /// <summary>
        /// Uses WPF to shut down the application and Process.Start to shut down Windows
        /// </summary>
        public static async Task ShutdownWindows(ScannerInterface scanner, 
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0
)
        {
            CtxLog.Log.AlwaysWriteLine(CtxLog.Log.Level.Trace, 
                $"Called from {CtxLog.Log.FormatCallerInfo(memberName, sourceFilePath, sourceLineNumber)}");
            
            await CloseScanner(scanner, DefaultCloseOptions, memberName, sourceFilePath, sourceLineNumber)
                .ConfigureAwait(true);
            // Starts "shutdown /s /t 0", a Windows shutdown with a zero-second delay, without
            // waiting for it. The app then shuts itself down.
            Process.Start("shutdown", "/s /t 0");
            ShutdownApplication();
        }

        private static async Task CloseScanner(ScannerInterface scanner, CloseOptions options, 
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            CtxLog.Log.AlwaysWriteLine(CtxLog.Log.Level.Trace, 
                $"options: {options}, Called from {CtxLog.Log.FormatCallerInfo(memberName, sourceFilePath, sourceLineNumber)}");

            // When both flags are set, StopScan is sent and awaited before StartSleepMode, so the
            // sleep command waits until the stop command has finished.
            if (options.HasFlag(CloseOptions.StopScan))
            {
                await scanner.SendCommand(ScannerCommandType.StopScan)
                    .ConfigureAwait(true);
            }

            if (options.HasFlag(CloseOptions.Sleep)) 
            {
                await scanner.SendCommand(ScannerCommandType.StartSleepMode)
                    .ConfigureAwait(true);
            }
        }
    }
}
