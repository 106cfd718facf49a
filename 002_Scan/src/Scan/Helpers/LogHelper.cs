/*
 * Points the log at its file with a 5 MiB size limit, sets the trace level and writes the product,
 * version and build line. Verbose maps directly onto Log.TraceLevel: Verbose when true, Normal
 * otherwise.
 */
using System;
using CtxLog;
using Scan.DataTypes.Enums;
using Scan.Settings;

namespace Scan.Helpers
{
    public static class LogHelper
    {
        public static void Setup(bool verbose)
        {
            LogFileSettings.FileFullPath = PathHelper.LogFile();
            LogFileSettings.MaxFileSize = 5L * 1024 * 1024;

            Verbose = verbose;

            Log.AlwaysWriteLine($"{InstallSettings.Product} {InstallSettings.Version} (build {InstallSettings.Build})");
        }

        public static bool Verbose
        {
            get => Log.TraceLevel == Log.Level.Verbose;
            set => Log.TraceLevel = value ? Log.Level.Verbose : Log.Level.Normal;
        }
    }
}
