/*
 * Shows the open and save file dialogs and returns the chosen path or result, or null when the
 * user cancels. Each public method passes a lambda to ShowFileDialog, which logs the calling
 * member and runs the lambda. It turns any exception into a log entry, a message box over the
 * owner window and a null result. Every lambda holds a sub-dialog manager for the owner while its
 * dialog is open. Open and Save build their filters from the FileFormatType enum, while the XML,
 * Zip and IT8 variants pass a fixed filter and default extension.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using CtxLog;
using TELSALIA.Logic.IO.FileSystem;
using Microsoft.Win32;
using Scan.DataTypes;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Properties;
using Scan.Settings;
using Scan.Windows;

namespace Scan.Helpers; 

/// <summary>
/// Wrapper for OpenFileDialog and SaveFileDialog providing filter strings and default extensions.
/// </summary>
public static class FileDialogHelper
{
    /// <summary>
    /// The caller attributes are filled in by the compiler at each call site, so the log names the
    /// helper method that called this one rather than this method. With T nullable, default gives
    /// every caller null.
    /// </summary>
    private static T? ShowFileDialog<T>(Window owner, Func<T?> func, [System.Runtime.CompilerServices.CallerMemberName] string memberName = "", [System.Runtime.CompilerServices.CallerFilePath] string sourceFilePath = "", [System.Runtime.CompilerServices.CallerLineNumber] int sourceLineNumber = 0)
    {
        try
        {
            Log.AlwaysWriteLine(Log.Level.Notice, "Called from " + Log.FormatCallerInfo(memberName, sourceFilePath, sourceLineNumber));

            return func();
        }
        catch (Exception ex)
        {
            // Any exception, including one from the dialog itself, is logged and shown to the user
            // rather than rethrown, so callers only ever see a null result.
            Log.LogException(ex);
            StyledMessageBox.Show(owner, ex.Message);
            return default;
        }
    }

    public static string? Open(Window owner)
    {
        return ShowFileDialog(owner, () =>
        {
            // The manager is disposed when the lambda returns or throws, so it spans exactly the
            // dialog's lifetime.
            using var _ = SubDialogManager.CreateFileDialogManager(owner);

            List<FileFormatType> knownFileFormatTypes = Enum.GetValues<FileFormatType>().Where(x => x != FileFormatType.Dwf) /* Bug 21675 - no Dwf import support */.ToList();
            // For two formats A (.a) and B (.b), this gives "*.a;*.b" for the combined entry and
            // "A|*.a", "B|*.b" for the single ones. The filter below then becomes
            // "<label>|*.a;*.b|A|*.a|B|*.b", with the combined entry first.
            string workflowFormatTypesFilter = string.Join(";", knownFileFormatTypes.Select(x => $"*{x.Extension()}"));
            List<string> individualKnownFormatTypesFilters = knownFileFormatTypes.Select(x => $"{x.Text()}|*{x.Extension()}").ToList();

            string filter = $"{Resources.OpenFileDialog_ImagesLabel}|" +
                            workflowFormatTypesFilter + "|" +
                            string.Join("|", individualKnownFormatTypesFilters);

            OpenFileDialog openFileDialog = new() { AddExtension = true, Filter = filter, FilterIndex = 0 };

            // The main window parents this dialog, not the owner that was passed in; only a true
            // result returns a path.
            return openFileDialog.ShowDialog(Application.Current.MainWindow) == true ? openFileDialog.FileName : null;
        });
    }

    public static SaveFileDialogResult? Save(Window owner, OutputFileSettings settings)
    {
        return ShowFileDialog<SaveFileDialogResult?>(owner, () =>
        {
            using var _ = SubDialogManager.CreateFileDialogManager(owner);

            // Unlike Open, every format is offered here, so a list index lines up with the filter
            // position used below.
            List<FileFormatType> knownFileFormatTypes = Enum.GetValues<FileFormatType>().ToList();

            List<string> individualKnownFormatTypesFilters = knownFileFormatTypes.Select(x => $"{x.Text()}|*{x.Extension()}").ToList();

            string filter = string.Join("|", individualKnownFormatTypesFilters);

            // If the configured folder does not exist, only the bare file name is used and the
            // initial directory comes out empty.
            string formattedPath = Path.Combine(Directory.Exists(settings.Folder) ? settings.Folder : "", settings.Filename + settings.FileFormat.Extension());

            // The path becomes the first string PathTags yields, or an empty string if it yields
            // none.
            formattedPath = PathTags.FormatString(formattedPath, 1).FirstOrDefault("");

            // Dialog filter indices are one-based, so format value n selects entry n+1. This
            // matches the list only when the enum values run 0, 1, 2 and so on in declaration
            // order.
            SaveFileDialog saveFileDialog = new() { OverwritePrompt = true, AddExtension = true, InitialDirectory = Path.GetDirectoryName(formattedPath), FileName = Path.GetFileNameWithoutExtension(formattedPath), Filter = filter, FilterIndex = (int)settings.FileFormat + 1 };

            if (saveFileDialog.ShowDialog(Application.Current.MainWindow) != true)
                return null;

            // FilterIndex holds the filter the user finally picked, so the returned Format follows
            // that choice even when it differs from the starting format.
            return new SaveFileDialogResult { Folder = Path.GetDirectoryName(saveFileDialog.FileName) ?? "", Filename = Path.GetFileNameWithoutExtension(saveFileDialog.FileName) ?? "", Format = knownFileFormatTypes[saveFileDialog.FilterIndex - 1] };
        });
    }

    public static string? Rename(Window owner, string path, FileFormatType format)
    {
        return ShowFileDialog(owner, () =>
        {
            using var _ = SubDialogManager.CreateFileDialogManager(owner);

            // Only the file's current format is offered, so a rename cannot change the file type.
            SaveFileDialog saveFileDialog = new() { OverwritePrompt = true, AddExtension = true, InitialDirectory = Path.GetDirectoryName(path), FileName = Path.GetFileNameWithoutExtension(path), Filter = $"{format.Text()}|*{format.Extension()}", FilterIndex = 0 };

            return saveFileDialog.ShowDialog(owner) == true ? saveFileDialog.FileName : null;
        });
    }


    public static string? ShowLoadXmlFile(Window owner, string initialFilename) => ShowLoadFile(owner, initialFilename, PathHelper.ExportPath(), "XML|*.xml", ".xml");
    public static string? ShowLoadZipFile(Window owner, string initialFilename) => ShowLoadFile(owner, initialFilename, PathHelper.ExportPath(), "Zip|*.zip", ".zip");
    public static string? ShowLoadIt8File(Window owner, string path) => ShowLoadFile(owner, Path.GetFileNameWithoutExtension(path) ?? "", Path.GetDirectoryName(path) ?? "", "IT8|*.it8", ".it8");

    private static string? ShowLoadFile(Window owner, string initialFilename, string initialDirectory, string filter, string defaultExt)
    {
        return ShowFileDialog(owner, () =>
        {
            using var _ = SubDialogManager.CreateFileDialogManager(owner);

            OpenFileDialog openFileDialog = new()
            {
                AddExtension = true,
                Filter = filter,
                DefaultExt = defaultExt,
                FileName = initialFilename,
                InitialDirectory = initialDirectory
            };

            return openFileDialog.ShowDialog(owner) == true ? openFileDialog.FileName : null;
        });
    }

    public static string? ShowSaveXmlFile(Window owner, string initialFilename) => ShowSaveFile(owner, initialFilename, PathHelper.ExportPath(), "XML|*.xml", ".xml");
    public static string? ShowSaveZipFile(Window owner, string initialFilename) => ShowSaveFile(owner, initialFilename, PathHelper.ExportPath(), "Zip|*.zip", ".zip");

    private static string? ShowSaveFile(Window owner, string initialFilename, string initialDirectory, string filter, string defaultExt)
    {
        return ShowFileDialog(owner, () =>
        {
            using var _ = SubDialogManager.CreateFileDialogManager(owner);

            SaveFileDialog saveFileDialog = new()
            {
                AddExtension = true,
                Filter = filter,
                DefaultExt = defaultExt,
                InitialDirectory = initialDirectory,
                FileName = initialFilename,
                OverwritePrompt = true
            }; 

            return saveFileDialog.ShowDialog(owner) == true ? saveFileDialog.FileName : null;
        });
    }
}
