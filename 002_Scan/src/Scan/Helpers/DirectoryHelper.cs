/*
 * Checks, before output is written, that the destination directory exists and has enough disk
 * space, showing a message to the owner window when it does not. The directory comes from
 * resolving the output file name on a clone with tags removed and overwrite forced. A failed
 * resolution yields an empty path, which Check treats as success, skipping both checks.
 */
using Scan.ExtensionMethods;
using Scan.Properties;
using Scan.Settings;
using Scan.Windows;
using System;
using System.IO;
using System.Windows;

namespace Scan.Helpers;

public static class DirectoryHelper
{
    public static bool Check(Window owner, OutputFileSettings output)
    {
        var outputDir = GetDirectory(output);

        if (string.IsNullOrEmpty(outputDir))
        {
            return true;
        }

        if (!CheckValid(owner, outputDir))
        {
            return false;
        }

        if (!LowDiskSpaceDialog.ShowIfNeeded(owner, outputDir))
        {
            return false;
        }

        return true;
    }

    private static string GetDirectory(OutputFileSettings output)
    {
        // Working on a clone keeps the caller's tags and file-exists choice unchanged.
        var outputClone = output.Clone();

        outputClone.IfFileExists = DataTypes.Enums.IfFileExistsType.Overwrite;
        outputClone.Folder = outputClone.Folder.RemoveTags();

        var nameRes = FileExistsHelper.DetermineName(outputClone);

        if (!nameRes.Item2.IsOK())
        {
            return "";
        }

        var file = nameRes.Item1;

        return Path.GetDirectoryName(file) ?? "";
    }

    private static bool CheckValid(Window owner, string directory)
    {
        if (Directory.Exists(directory))
        {
            return true;
        }

        var message = $"{Resources.DirectoryHelper_InvalidOutputPathText}{Environment.NewLine}{Environment.NewLine}{directory}";

        _ = StyledMessageBox.Show(owner, message, Resources.DirectoryHelper_InvalidOutputPathTitle);

        return false;
    }
}
