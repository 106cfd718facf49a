// Stand-in for the maker's CtxLog logging assembly, which can't be had: a small working
// replacement that writes each line, with its time and level, to the log file that
// LogFileSettings names (or to the temporary folder when none is named).
using System.Runtime.CompilerServices;

namespace CtxLog
{
    public static class LogFileSettings
    {
        public static string FileFullPath { get; set; } = Path.Combine(Path.GetTempPath(), "CtxLog.log");

        public static long MaxFileSize { get; set; } = 5L * 1024 * 1024;
    }

    public static class Log
    {
        public enum Level
        {
            Always, Error, Warning, Notice, Info, Normal, Torriro, Debug, Detail, Trace, Verbose,
        }

        public static Level TraceLevel { get; set; } = Level.Normal;

        public static bool IsLogLevelEnabled(Level level) => level <= TraceLevel;

        public static void WriteLine(string text, [CallerMemberName] string memberName = "") => WriteLine(Level.Normal, text, memberName);

        public static void WriteLine(Level level, string text, [CallerMemberName] string memberName = "")
        {
            if (IsLogLevelEnabled(level))
                Write(level, memberName, text);
        }

        public static void AlwaysWriteLine(string text, [CallerMemberName] string memberName = "") => Write(Level.Always, memberName, text);

        public static void AlwaysWriteLine(Level level, string text, [CallerMemberName] string memberName = "") => Write(level, memberName, text);

        public static void Error(string text, [CallerMemberName] string memberName = "") => WriteLine(Level.Error, text, memberName);

        public static void Info(string text, [CallerMemberName] string memberName = "") => WriteLine(Level.Info, text, memberName);

        public static void LogException(Exception ex, [CallerMemberName] string memberName = "") => Write(Level.Error, memberName, ex.ToString());

        public static string FormatCallerInfo(string memberName, string sourceFilePath, int sourceLineNumber) =>
            $"{memberName} ({Path.GetFileName(sourceFilePath)}:{sourceLineNumber})";

        private static void Write(Level level, string memberName, string text) =>
            Core.LogFile.Append($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {memberName}: {text}{Environment.NewLine}");
    }
}

namespace CtxLog.Core
{
    internal static class LogFile
    {
        private static readonly object sync = new();

        public static void Append(string line)
        {
            lock (sync)
            {
                try
                {
                    var file = new FileInfo(LogFileSettings.FileFullPath);
                    file.Directory?.Create();
                    if (file.Exists && file.Length > LogFileSettings.MaxFileSize)
                        File.Move(file.FullName, file.FullName + ".old", true);
                    File.AppendAllText(file.FullName, line);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }
}
