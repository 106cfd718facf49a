/*
 * Builds a support package zip by launching SupportPackage.exe from the program directory with a
 * predefined settings XML picked by the installed skin and the output path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Scan.DataTypes.Enums;
using Scan.Settings;

namespace Scan.Helpers
{
    public static class ServicePackageHelper
    {
        public static string GetDefaultDirectory()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        }

        public static string GetDefaultFileName()
        {
            // The seconds-level timestamp keeps repeated exports distinct, and HHmmss avoids
            // colons, which Windows file names cannot contain.
            return $"{InstallSettings.Product} support package {DateTime.Now:yyyy-MM-dd HHmmss}.zip";
        }

        public static async Task Export(string output, bool showWindow = false)
        {
            string supportPackageExe = Path.Combine(PathHelper.ProgramPath(), "SupportPackage.exe");
            string variant = InstallSettings.Skin == SkinType.Lorbevik ? "Lorbevik" : "Belmetor";

            string settingsPath = Path.Combine(PathHelper.XmlPath(PathType.Predefined), "SupportPackage_" + variant + ".xml");

            // Paths are quoted so spaces survive argument splitting; -silent is always passed,
            // while showWindow only sets the window style.
            string arguments = $"\"{settingsPath}\" \"{output}\" -silent";
            ProcessWindowStyle style = showWindow ? ProcessWindowStyle.Normal : ProcessWindowStyle.Hidden;

            await ProcessHelper.Run(supportPackageExe, arguments, style, false, false).ConfigureAwait(true);
        }
    }
}
