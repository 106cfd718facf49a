/*
 * Maps the current ActionState to user-interface decisions: the stop button's text and enabled
 * state, whether a timer should run, whether the scanning overlay shows, whether the main window
 * is enabled, and whether the logo is shown. Overlay visibility comes from StopButtonText, since
 * any state with non-empty stop text shows the overlay. Oscilloscope is the exception and asks the
 * scanner instead. ShouldEnableMainWindow builds on the overlay result. The async methods query
 * the scanner's IsScanRunning and resume on the captured context.
 */
using Scan.DataTypes.Enums;
using Scan.PropertyInterface;

namespace Scan.ExtensionMethods;

public static class ActionStateExtensions
{
    public static string StopButtonText(this ActionState state)
    {
        // Oscilloscope and MovingTable share the wait text. Unlisted states such as Idle get an
        // empty string, which ScanningOverlayIsVisible reads as "no overlay".
        return state switch
        {
            ActionState.Oscilloscope => Properties.Resources.ActionState_PleaseWait,
            ActionState.MovingTable => Properties.Resources.ActionState_PleaseWait,
            ActionState.Scanning => Properties.Resources.ActionState_EndScanning,
            ActionState.Opening => Properties.Resources.ActionState_EndOpenFile,
            ActionState.Printing => Properties.Resources.ActionState_EndPrinting,
            ActionState.Saving => Properties.Resources.ActionState_EndSaving,
            ActionState.Emailing => Properties.Resources.ActionState_EndEmailing,
            _ => ""
        };
    }

    public static async Task<bool> StopButtonIsEnabled(this ActionState actionState
        , ScannerInterface scanner)
    {
        // While scanning, the button is enabled only as long as the scanner still reports a
        // running scan. Unlisted states are always enabled.
        return actionState switch
        {
            ActionState.MovingTable => false,
            ActionState.Scanning => await scanner.IsScanRunning().ConfigureAwait(true),
            ActionState.Oscilloscope => false,
            _ => true
        };
    }

    public static bool ShouldStartTimer(this ActionState actionState)
    {
        return actionState switch
        {
            ActionState.MovingTable => true,
            ActionState.Scanning => true,
            _ => false
        };
    }

    public static async Task<Visibility> ScanningOverlayVisibility(this ActionState state
        , ScannerInterface scanner, bool stopButtonPressed)
    {
        return await state.ScanningOverlayIsVisible(scanner, stopButtonPressed).ConfigureAwait(true)
            ? Visibility.Visible
            : Visibility.Collapsed;
    }

    private static async Task<bool> ScanningOverlayIsVisible(this ActionState state
        , ScannerInterface scanner, bool stopButtonPressed)
    {
        // While the oscilloscope is live and stop has not been pressed, the overlay stays hidden.
        // It appears once stop is pressed or the scan has ended.
        if (state == ActionState.Oscilloscope)
        {
            return stopButtonPressed || !await scanner.IsScanRunning().ConfigureAwait(true);
        }

        return !string.IsNullOrEmpty(state.StopButtonText());
    }

    public static async Task<bool> ShouldEnableMainWindow(this ActionState state
        , ScannerInterface scanner, bool stopButtonPressed)
    {
        // Idle short-circuits, so no scanner query is made.
        if (state == ActionState.Idle)
        {
            return true;
        }

        return await state.ScanningOverlayVisibility(scanner, stopButtonPressed).ConfigureAwait(true)
            == Visibility.Collapsed;
    }

    public static bool ShouldShowLogo(this ActionState state, bool hasData)
    {
        // The logo shows during initialization, and when idle only if no data is loaded.
        return state switch
        {
            ActionState.Initializing => true,
            ActionState.Idle => !hasData,
            _ => false
        };
    }
}
