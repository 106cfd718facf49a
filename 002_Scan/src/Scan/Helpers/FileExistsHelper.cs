/*
 * Chooses the output path for a save from the output file settings and resolves a clash with an
 * existing file by asking, numbering or overwriting. DetermineName builds and formats the path and
 * makes sure its folder exists. It returns the path with CtxResult.OK, except that the ask dialog
 * supplies its own path and result. AutoRename probes numbered names until it finds one that is
 * free.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows;
using Ctx.Errors;
using CtxLog;
using TELSALIA.Logic.IO.FileSystem;
using TELSALIA.Logic.OS;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Settings;
using Scan.Windows;

namespace Scan.Helpers; 

public static class FileExistsHelper
{
    /// <summary>
    /// Used to determine if resolution is required to compensate for an existing path.
    /// If so, resolve the conflict appropriately.
    /// </summary>
    /// <param name="currentPath">The currently image path, used for no renaming to occur when saving the same image again.</param>
    /// <param name="firstSave">If <see langword="true"/> no file existence resolution will occur, regardless of the settings.</param>
    public static Tuple<string, CtxResult> DetermineName(OutputFileSettings settings, string currentPath = "", bool firstSave = false)
    {
        string path = Path.Combine(settings.Folder, settings.Filename + settings.FileFormat.Extension());

        path = PathTags.FormatString(path, 1).FirstOrDefault("");

        FileUtility.CreateFolder(Path.GetDirectoryName(path), true);

        if (!File.Exists(path))
            return Tuple.Create(path, CtxResult.OK);

        // Saving again to the image's own current path is not treated as a clash, so that file is
        // overwritten without asking.
        if (!firstSave && path == currentPath) 
            return Tuple.Create(path, CtxResult.OK);

        switch (settings.IfFileExists)
        {
            case IfFileExistsType.Ask:
                return AskRename(path, settings.FileFormat);
            case IfFileExistsType.Rename:
                path = AutoRename(path, "001");
                return Tuple.Create(path, CtxResult.OK);
            case IfFileExistsType.Overwrite:
                return Tuple.Create(path, CtxResult.OK);
            default:
                Log.WriteLine(Log.Level.Error, $"Unsupported if file exists: {settings.IfFileExists}");
                goto case IfFileExistsType.Rename;
        }
    }

    [SuppressMessage("Microsoft.Performance", "CA1903:UseOnlyApiFromTargetedFramework", Justification = "false positive")]
    private static Tuple<string, CtxResult> AskRename(string path, FileFormatType fileFormat)
    {
        return FileExistsDialog.Show(Application.Current.MainWindow, fileFormat, path);
    }

    private static string AutoRename(string path, string numericalSuffix)
    {
        const string token = "<COUNT>";

        // Inserts a space and a placeholder before the extension, so "D:\out\scan.tif" becomes
        // "D:\out\scan <COUNT>.tif".
        path = Path.Combine(Path.GetDirectoryName(path) ?? "", $"{Path.GetFileNameWithoutExtension(path) ?? ""} {token}{Path.GetExtension(path) ?? ""}");

        // The suffix length sets the zero padding. "001" gives format D3, so the names tried are
        // "scan 001.tif", "scan 002.tif" and so on. From 1000 on, the number simply grows wider.
        string format = $"D{numericalSuffix.Length}";

        int index = numericalSuffix.ParseInt().Default(1);

        // There is no upper bound; the loop runs until it finds a name that does not exist.
        for (; ; index++)
        {
            string formatted = index.ToString(format, Culture.NeutralCulture);
            string suggestion = path.Replace(token, formatted, StringComparison.OrdinalIgnoreCase);
            if (!File.Exists(suggestion)) return suggestion;
        }
    }
}
