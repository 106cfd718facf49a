using System.Diagnostics;

namespace TELSALIA.Logic.OS.Management
{
    static class CommandLine
    {
        /// <summary>Runs a command through the command interpreter, hidden, and returns its exit code.</summary>
        public static int Run(string command)
        {
            var info = new ProcessStartInfo("cmd.exe", "/c " + command) { CreateNoWindow = true, UseShellExecute = false };
            using (var process = Process.Start(info))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
