/*
 * Runs program startup. It first clears temporary files, then shows the startup dialogs one after
 * another in a fixed order on the owner window. The scanner search dialog is a gate: if it returns
 * false, the program closes and the remaining dialogs are skipped. Connection, firmware, table
 * alignment and calibration dialogs all come after the scanner search.
 */
using Scan.State;
using Scan.Windows;

namespace Scan.Helpers;

public static class StartUpHelper
{
    public static async Task Run(Window owner, SharedState state, bool demo)
    {
        ClearTemporaryFiles();
        await ShowDialogs(owner, state, demo).ConfigureAwait(true);
    }

    private static void ClearTemporaryFiles()
    {
        // The temp folder is cleaned, while the temporary support files folder is removed.
        TELSALIA.Logic.IO.FileSystem.FileUtility.CleanFolder(PathHelper.TempPath());
        TELSALIA.Logic.IO.FileSystem.FileUtility.RemoveFolder(PathHelper.TemporarySupportFiles(), true);
    }

    private static async Task ShowDialogs(Window owner, SharedState state, bool demo)
    {
        DisplaySettingsWarningDialog.ShowIfNeeded(owner, state.Settings.System);
        RegionSettingsDialog.ShowOnce(owner, state);
        ProductImprovementDataDialog.ShowIfNeeded(owner, state.Settings.System);
        if (!SoftwareActivationDialog.ShowIfNeeded(owner))
        {
            await ShutdownHelper.CloseProgram(state.Scanner).ConfigureAwait(true);
        }

        // A false result ends startup here: the program closes and none of the later dialogs are
        // shown.
        if (!await ScannerSearchDialog.ShowIfNeeded(owner, state, demo).ConfigureAwait(true))
        {
            await ShutdownHelper.CloseProgram(state.Scanner).ConfigureAwait(true);
            return;
        }

        ConnectionWarningDialog.ShowIfNeeded(owner, state.Scanner);
        FirmwareUpdateNeededDialog.ShowIfNeeded(owner, state.Scanner);
        TableAlignmentDialog.ShowOnce(owner, state);
        await CalibrateDialog.ShowOnce(owner, state).ConfigureAwait(true);
        PresetsUpdateNeededDialog.ShowIfNeeded(owner, state.Presets);
    }
}
