/*
 * Asks the user to restart and, if they agree, starts a new instance and closes this one.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using Scan.Properties;

namespace Scan.Helpers;

public static class RestartHelper
{
    public static Task<MessageBoxResult> AskForRestartNoScanner(Window owner)
    {
        MessageBoxResult result = StyledMessageBox.Show(owner, Resources.RestartHelper_RestartNeededText, Resources.RestartHelper_RestartNeededTitle, MessageBoxButton.OKCancel);
        if (result == MessageBoxResult.OK)
        {
            // Index 0 of the arguments is the program path, so only the arguments after it are
            // passed on.
            Process.Start(Environment.ProcessPath!, Environment.GetCommandLineArgs()[1..]);
            ShutdownHelper.CloseProgramNoScanner();
        }

        return Task.FromResult(result);
    }
}
