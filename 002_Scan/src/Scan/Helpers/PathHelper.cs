/*
 * Builds the folder and file paths the program uses from three roots: the running program's folder
 * for predefined data, a per-user local application data folder named after the brand and product
 * for user data, and a machine-wide common application data folder. PathType chooses the root
 * through GetPath. CreatePath creates missing folders only for user paths, so predefined folders
 * are returned whether or not they exist. The file getters combine these folders with fixed file
 * names.
 */
using AMS.Profile;
using TELSALIA.Logic.IO.FileSystem;
using Scan.DataTypes.Enums;
using Scan.Settings;
using System;
using System.IO;

namespace Scan.Helpers
{
    public static class PathHelper
    {
        /// <summary>
        /// Returns the folder of the running executable; if the process path or its parent cannot
        /// be found, the shutdown helper is called and an empty string is returned.
        /// </summary>
        public static string ProgramPath()
        {
            string? fullpath = Environment.ProcessPath;
            if (fullpath != null)
            {
                DirectoryInfo? parent = Directory.GetParent(fullpath);
                if (parent != null)
                {
                    return parent.FullName;
                }
            }

            ShutdownHelper.CloseProgramNoScanner();
            return "";
        }

        /// <summary>
        /// Returns the full executable path, not just the file name, with the same shutdown
        /// fallback as ProgramPath.
        /// </summary>
        public static string ProgramName()
        {
            string? path = Environment.ProcessPath;
            if (path != null)
            {
                return path;
            }

            ShutdownHelper.CloseProgramNoScanner();
            return "";
        }

        /// <summary>
        /// Creates the per-user folder on first use, so callers can write into it at once.
        /// </summary>
        private static string UserDataPath()
        {
            string folder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                InstallSettings.Brand,
                InstallSettings.Product
                );

            if (!Directory.Exists(folder))
            {
                FileUtility.CreateFolder(folder, true);
            }

            return folder;
        }

        private static string CommonWideSystemPath()
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Examplecorp",
                "WIDEsystem"
                );
        }

        public static string TempPath()
        {
            string folder = Path.Combine(
                UserDataPath(),
                "Temp"
                );

            if (!Directory.Exists(folder))
            {
                FileUtility.CreateFolder(folder, true);
            }

            return folder;
        }

        public static string IcmWindowsPath()
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.System),
                "spool\\drivers\\color"
                );
        }

        private static string MyDocumentsPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        }

        /// <summary>
        /// Only Predefined maps to the program folder; User and any other value map to the per-user
        /// folder.
        /// </summary>
        public static string GetPath(PathType pathType)
        {
            return pathType switch
            {
                PathType.Predefined => ProgramPath(),
                _ => UserDataPath(),
            };
        }

        private static string CreatePath(string path, PathType pathType)
        {
            // Predefined folders live under the program folder and are never created here.
            if (pathType == PathType.User && !Directory.Exists(path))
            {
                FileUtility.CreateFolder(path, true);
            }

            return path;
        }

        public static string CalibrationPath(PathType pathType)
        {
            return CreatePath(
                Path.Combine(GetPath(pathType), "Calibration"),
                pathType);
        }

        public static string CalibrationFailedPath(PathType pathType)
        {
            return CreatePath(
                Path.Combine(GetPath(pathType), "CalibrationLastFailed"),
                pathType
                );
        }

        public static string CalibrationResourcePath()
        {
            return Path.Combine(CalibrationPath(PathType.Predefined), "Language");
        }

        public static string CLCPath(PathType pathType)
        {
            return CreatePath(
                Path.Combine(GetPath(pathType), "CLC"),
                pathType
                );
        }

        public static string IcmPath()
        {
            return Path.Combine(ProgramPath(), "ICM");
        }

        /// <summary>
        /// Predefined IT8 data sits inside the calibration folder, while user IT8 data sits
        /// directly under the user folder: program\Calibration\IT8 versus user\IT8.
        /// </summary>
        private static string It8ParentPath(PathType pathType)
        {
            return pathType switch
            {
                PathType.Predefined => CalibrationPath(pathType),
                _ => GetPath(pathType),
            };
        }

        public static string It8Path(PathType pathType)
        {
            return CreatePath(
                Path.Combine(It8ParentPath(pathType), "IT8"),
                pathType);
        }

        /// <summary>
        /// The log folder is the per-user folder itself, which UserDataPath has already created.
        /// </summary>
        public static string LogPath()
        {
            return CreatePath(
                UserDataPath(),
                PathType.User);
        }

        public static string PaperSizePath(PathType pathType)
        {
            return CreatePath(
                Path.Combine(XmlPath(pathType), "PaperSizes"),
                pathType);
        }

        public static string PresetsPath(PathType pathType)
        {
            return CreatePath(
                Path.Combine(XmlPath(pathType), "Presets"),
                pathType);
        }

        /// <summary>
        /// Printer presets exist only as predefined data, under the program's XML folder.
        /// </summary>
        public static string PrinterPresetsPath()
        {
            return CreatePath(
                Path.Combine(XmlPath(PathType.Predefined), "Printers"),
                PathType.Predefined);
        }

        public static string TemporarySupportFiles()
        {
            return CreatePath(
                Path.Combine(UserDataPath(), "SupportPackage"),
                PathType.User
                );
        }

        public static string TableAlignmentPath()
        {
            return CreatePath(Path.Combine(UserDataPath(), "TableAlignment"), PathType.User);
        }

        public static string XmlPath(PathType pathType)
        {
            return CreatePath(
                Path.Combine(GetPath(pathType), "XML"),
                pathType);
        }

        /// <summary>
        /// Passing User makes CreatePath create the service folder under the common data folder if
        /// it is missing.
        /// </summary>
        public static string ServicePath()
        {
            return CreatePath(
                Path.Combine(CommonWideSystemPath(), "service"),
                PathType.User);
        }

        public static string ExportPath()
        {
            return MyDocumentsPath();
        }

        public static string ApplicationIniFile()
        {
            return Path.Combine(ProgramPath(), "application.ini");
        }

        public static string ChangelogFile()
        {
            return Path.Combine(ProgramPath(), "readme.htm");
        }

        public static string ClcGrayBalanceFile()
        {
            return Path.Combine(CLCPath(PathType.Predefined), "GrayBalance.tif");
        }

        public static string ClcLayoutFile()
        {
            return Path.Combine(CLCPath(PathType.Predefined), "SheetLayout.txt");
        }

        public static string LanguageSwitcherExe()
        {
            return Path.Combine(ProgramPath(), "Language.exe");
        }

        public static string LanguageSwitcherLogFile()
        {
            return Path.Combine(LogPath(), "Language.log");
        }

        public static string LogFile()
        {
            return Path.Combine(LogPath(), InstallSettings.Product + ".log");
        }

        public static string PrinterSettingsFile()
        {
            return Path.Combine(XmlPath(PathType.User), "Printer.xml");
        }

        public static string SmtpSettingsFile()
        {
            return Path.Combine(XmlPath(PathType.User), "SMTP.xml");
        }

        public static string StoredEmailAddressesFile()
        {
            return Path.Combine(XmlPath(PathType.User), "StoredEmailAddresses.xml");
        }

        public static string StoredFoldersFile()
        {
            return Path.Combine(XmlPath(PathType.User), "StoredFolders.xml");
        }

        public static string SystemSettingsFile()
        {
            return Path.Combine(XmlPath(PathType.User), "System.xml");
        }

        /// <summary>
        /// The INI file sits in the common data folder, so the scanner list kept by
        /// NetworkScannerHelper is shared by every user of the machine.
        /// </summary>
        public static string NetworkScannerIniFile()
        {
            return Path.Combine(CommonWideSystemPath(), "Settings.ini");
        }

        /// <summary>
        /// True when the VisualStudioEdition environment variable is non-empty; each true result
        /// also logs a notice.
        /// </summary>
        public static bool IsProgramRunFromWithinVisualStudio()
        {
            bool result = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("VisualStudioEdition"));
            if (result)
            {
                CtxLog.Log.WriteLine(CtxLog.Log.Level.Info, "THE PROGRAM IS RUN FROM WITHIN VISUAL STUDIO !!!");
            }
            return result;
        }

        /// <summary>
        /// Starts from the predefined calibration folder, which the Setup/Path value in
        /// CalibrateLoader.ini overrides when present.
        /// </summary>
        public static string ServiceExe()
        {
            string path = CalibrationPath(PathType.Predefined);
            path = new Ini(Path.Combine(ProgramPath(), "CalibrateLoader.ini"))
                .GetValue("Setup", "Path", path);

            if (IsProgramRunFromWithinVisualStudio())
            {
                // When that environment variable is set, every "\Calibration" segment is removed,
                // so program\Calibration becomes program.
                path = path.Replace(@"\Calibration", "");
            }

            return Path.Combine(path, "ArtCalibrateServiceGui.exe");
        }
    }
}
