/*
 * Starts external programs and waits for them, ends other processes that have Scan2000 loaded, and
 * opens Explorer or a web address through the shell.
 */
using System.Diagnostics;
using CtxLog;

namespace Scan.Helpers;

public static class ProcessHelper
{
    /// <summary>Starts a program and waits until it has ended.</summary>
    public static async Task Run(string fileName, string arguments, ProcessWindowStyle windowStyle, bool useShellExecute, bool runAsAdministrator)
    {
        Log.WriteLine($"fileName: {fileName}, arguments: {arguments}");
        // The runas verb needs shell execution, so running as administrator forces UseShellExecute
        // on.
        var info = new ProcessStartInfo(fileName, arguments)
        {
            WindowStyle = windowStyle,
            CreateNoWindow = windowStyle == ProcessWindowStyle.Hidden,
            UseShellExecute = useShellExecute || runAsAdministrator,
            Verb = runAsAdministrator ? "runas" : "",
        };
        // Start can return null when no new process is created, and the wait is then skipped.
        using var process = Process.Start(info);
        if (process != null)
            await process.WaitForExitAsync().ConfigureAwait(true);
    }

    /// <summary>Ends the other programs that have the maker's Scan2000 library loaded, so that it can be replaced.</summary>
    public static async Task KillAllUsingScan2000()
    {
        // Skips this program itself so that it isn't killed.
        foreach (var process in Process.GetProcesses().Where(x => x.Id != Environment.ProcessId))
        {
            try
            {
                // Reading another process's modules can fail because of access rights or because
                // the process has exited; the empty catch skips such processes.
                if (process.Modules.Cast<ProcessModule>().Any(x => x.ModuleName.Contains("Scan2000", StringComparison.OrdinalIgnoreCase)))
                {
                    Log.WriteLine($"Kill: {process.ProcessName}");
                    process.Kill();
                    await process.WaitForExitAsync().ConfigureAwait(true);
                }
            }
            catch (Exception ex) when (ex is System.ComponentModel.Win32Exception or InvalidOperationException or NotSupportedException)
            {
            }
            finally
            {
                // Each Process object is disposed, whether it was killed or not.
                process.Dispose();
            }
        }
    }

    public static void OpenFileExplorer(string path)
    {
        // Quotes the path so that a path with spaces stays a single argument.
        Process.Start(new ProcessStartInfo("explorer.exe", $"\"{path}\"") { UseShellExecute = true })?.Dispose();
    }

    public static void OpenWebsite(string url)
    {
        Process.Start(new ProcessStartInfo(url) { UseShellExecute = true })?.Dispose();
    }
}
