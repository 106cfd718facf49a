/*
 * Applies the installed UI language to the process and switches it to another language by running
 * an external switcher program. SetCulture builds a culture from the installed language's ISO name
 * and sets it on the current thread and as the default for new threads. ChangeLanguage stops other
 * processes through ProcessHelper, unloads the scanner library, runs the switcher and waits for
 * it, then asks whether to restart. If the user cancels, the scanner is reopened in its earlier
 * demo or real mode. Any exception is logged and the program is closed.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Ctx.Errors;
using CtxLog;
using CtxLog.Core;
using VelnoTia;
using Scan.ExtensionMethods;
using Scan.Settings;
using Scan.State;

namespace Scan.Helpers
{
    public static class LanguageHelper
    {
        public static void SetCulture()
        {
            Log.WriteLine($"Language: {InstallSettings.Language}");

            var culture = new System.Globalization.CultureInfo(LanguageExtensions.IsoName(InstallSettings.Language));

            System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
            // Setting the default as well means threads started later also get this UI culture,
            // not only the calling thread.
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = culture;
            TELSALIA.Logic.OS.Culture.Set();
        }

        public static async Task ChangeLanguage(Window owner, SharedState state, DataTypes.Enums.LanguageType language)
        {
            // Choosing the language already installed does nothing: no processes are stopped and
            // the library stays loaded.
            if (InstallSettings.Language == language)
                return;

            try
            {
                Log.WriteLine($"language: {language}");

                await ProcessHelper.KillAllUsingScan2000();

                // Read before unloading, so the same demo or real scanner can be reopened if the
                // restart is cancelled.
                var isDemoScanner = state.Scanner.IsDemoScanner;

                await state.Scanner.UnloadLibrary();

                await RunLanguageSwitcher(owner, language);

                var result = await RestartHelper.AskForRestartNoScanner(owner);

                // Only Cancel reopens the scanner; for any other answer this method does nothing
                // more.
                if (result == MessageBoxResult.Cancel)
                {
                    await state.Scanner.ReopenScannerAfterUnloadingLibrary(owner, state, isDemoScanner);
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex);
                ShutdownHelper.CloseProgramNoScanner("ChangeLanguage");
            }
        }

        private static async Task RunLanguageSwitcher(Window owner, DataTypes.Enums.LanguageType language)
        {
            Log.WriteLine($"language: {language}");

            // The RegionDisable is disposed when the method returns, which is after the awaited
            // switcher run has finished.
            using var _ = new RegionDisable(owner, true);

            var owningWindow = new WindowInteropHelper(owner).Handle;
            // The owner handle is passed as a 64-bit integer, and each path is quoted so that
            // spaces in it stay within one argument.
            var arguments = $"-o:{owningWindow.ToInt64()} -l:{language.IsoName()} -log:\"{PathHelper.LanguageSwitcherLogFile()}\" \"{PathHelper.ProgramPath()}\" \"{PathHelper.CalibrationPath(DataTypes.Enums.PathType.Predefined)}\" \"{VelnoTiaModule.WideSystem.Path}\"";

            await ProcessHelper.Run(PathHelper.LanguageSwitcherExe(), arguments, ProcessWindowStyle.Normal, true, true);    
        }
    }
}
