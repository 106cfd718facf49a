/*
 * Finds a scanner before the main work starts. ShowIfNeeded returns right away in demo mode, or
 * when a physical scanner is present, selected and activated; otherwise it opens this modal
 * window. Once loaded, the window polls about once a second until a physical scanner appears or a
 * button sets the shared stop field, which the loop checks at the top of each pass. The stop
 * reason then decides whether to show the network dialog and search again, fall back to the demo
 * scanner, or close with a result. Serial entry and activation run as part of selecting a scanner.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Ctx.Errors;
using CtxLog;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.PInvoke.CalibrateLoader;
using Scan.PropertyInterface;
using Scan.State;
using Scan.UserControls;

namespace Scan.Windows
{
    /// <summary>
    /// Interaction logic for ScannerSearchDialog.xaml
    /// </summary>
    public partial class ScannerSearchDialog : Window
    {
        /// <summary>
        /// Why the search loop stopped; Off means it keeps polling.
        /// </summary>
        private enum StopType
        {
            Off,
            Found,
            DemoScanner,
            NetworkScanner,
            Exit,
        }

        /// <summary>
        /// Captured on the constructing thread so OnFinished can post closing and restarting back
        /// to it; a default context stands in when none is current.
        /// </summary>
        readonly SynchronizationContext guiContext = SynchronizationContext.Current ?? new SynchronizationContext();
        StopType stop;
        readonly SharedState state;
        readonly bool demo;

        ScannerSearchDialog(SharedState state, bool demo)
        {
            this.state = state;
            this.demo = demo;
            InitializeComponent();
        }

        public static async Task<bool> ShowIfNeeded(Window owner, SharedState state, bool demo)
        {
            if (demo)
                return true;
            // A false result from SelectScanner means the serial prompt was cancelled, while a
            // selected but unactivated scanner falls through to the dialog.
            if (state.Scanner.PhysicalScannerFound)
            {
                if (!await SelectScanner(owner, state.Scanner, ScannerType.Physical).ConfigureAwait(true))
                {
                    return false;
                }
                else if (await state.Scanner.IsActivated().ConfigureAwait(true))
                {
                    return true;
                }
            }

            return ScannerSearchDialog.Show(owner, state, demo);
        }

        public static bool Show(Window owner, SharedState state, bool demo)
        {
            ScannerSearchDialog dialog = new(state, demo)
            {
                Owner = owner
            };
            return dialog.ShowDialogWithDisabledMainWindow() == true;
        }

        async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Owner!.Center(this);
            await StartSearch().ConfigureAwait(true);
        }

        async Task StartSearch()
        {
            IsEnabled = true;
            // In demo mode the stop reason is set up front, so the loop body never runs and
            // OnFinished selects the demo scanner at once.
            stop = demo ? StopType.DemoScanner : StopType.Off;
            // The native window handle serves as the parent for the activation wizard.
            IntPtr parentHandle = new WindowInteropHelper(this).EnsureHandle();
            await SearchForScanners(parentHandle).ConfigureAwait(true);
            await OnFinished().ConfigureAwait(true);
        }

        async Task SearchForScanners(IntPtr parentHandle)
        {
            Log.WriteLine(Log.Level.Debug, "Enter");
            // The button handlers only change stop, and the loop notices at its next check.
            while (stop == StopType.Off)
            {
                if (state.Scanner.PhysicalScannerFound)
                {
                    IsEnabled = false;

                    if (await SelectScanner(this, state.Scanner, ScannerType.Physical).ConfigureAwait(true))
                    {
                        stop = StopType.Found;
                        await ShowActivationWizardIfNeeded(parentHandle).ConfigureAwait(true);
                    }
                    else
                    {
                        stop = StopType.Exit;
                    }
                }
                else
                {
                    // Search again...
                    System.Threading.Thread.Sleep(1000);
                    await state.Scanner.RefreshScannerList(ScannerType.Demo).ConfigureAwait(true);
                }
            }
        }

        async Task ShowActivationWizardIfNeeded(IntPtr parentHandle)
        {
            // The window stays disabled while activation runs and is re-enabled in finally, even
            // if activation throws.
            IsEnabled = false;
            try
            {
                if (await state.Scanner.IsActivated().ConfigureAwait(true))
                {
                    return;
                }
                await CobraHelper.Activate(parentHandle, state).ConfigureAwait(true);
                await state.Scanner.TryReopenScanner().ConfigureAwait(true);
            }
            finally
            {
                IsEnabled = true;
            }
        }

        async Task OnFinished()
        {
            Log.WriteLine(Log.Level.Debug, $"Enter: {stop}");

            // After the network dialog closes the whole search restarts, and StartSearch resets
            // stop to Off and re-enables the window.
            if (stop == StopType.NetworkScanner)
            {
                guiContext.Post(async o =>
                {
                    NetworkScannerDialog.Show(this);
                    await StartSearch().ConfigureAwait(true);
                }, null);
            }
            else
            {
                // Every reason other than Found, Exit included, selects the demo scanner before
                // closing.
                if (stop != StopType.Found)
                {
                    await SelectScanner(this, state.Scanner, ScannerType.Demo).ConfigureAwait(true);
                }
                Log.AlwaysWriteLine(Log.Level.Debug, "Closed");
                guiContext.Post(o =>
                {
                    // Only Exit gives a false dialog result.
                    DialogResult = stop != StopType.Exit;
                    Close();
                }, null);
            }
        }

        static async Task<bool> SelectScanner(Window owner, ScannerInterface scanner, ScannerType scannerType)
        {
            await scanner.SelectScanner(scannerType).ConfigureAwait(true);
            // Only families that need a serial prompt for it; cancelling returns false, and
            // success reopens the scanner after the serial is set.
            if (scanner.Family.RequiresSerial)
            {
                if (!ScannerSerialDialog.Show(owner, scanner))
                {
                    return false;
                }
                await scanner.TryReopenScanner().ConfigureAwait(true);
            }
            return true;
        }

        void DemoScannerButton_Click(object sender, RoutedEventArgs e)
        {
            IsEnabled = false;
            stop = StopType.DemoScanner;
        }

        void NetworkScannerButton_Click(object sender, RoutedEventArgs e)
        {
            IsEnabled = false;
            stop = StopType.NetworkScanner;
        }

        void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            IsEnabled = false;
            stop = StopType.Exit;
        }

        void HeaderPanel_CloseClick(object sender, RoutedEventArgs e)
        {
            IsEnabled = false;
            stop = StopType.Exit;
        }
    }
}
