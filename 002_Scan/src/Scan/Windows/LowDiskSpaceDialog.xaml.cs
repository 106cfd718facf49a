/*
 * Warns when the drive holding a path has less than 20 GB free. ShowIfNeeded converts the free
 * bytes to gigabytes and returns true at once when there is enough space. Otherwise it opens a
 * modal dialog owned by the given window, showing the path and the free space. Both close controls
 * set the result to true, so the caller gets true unless the dialog result comes back null.
 */
using System;
using System.Windows;
using TELSALIA.Logic.IO.FileSystem;
using TELSALIA.Logic.OS;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.Properties;

namespace Scan.Windows;

public partial class LowDiskSpaceDialog
{
    readonly string path;

    const int MinGB = 20;


    LowDiskSpaceDialog(string path, string availableSpace)
    {
        InitializeComponent();

        // Save parameters

        this.path = path;

        // Update UI

        WarningText.Text = string.Format(
            Culture.UICulture,
            CompositeFormatResources.LowDiskSpaceDialog_Text,
            path,
            availableSpace);
    }


    public static bool ShowIfNeeded(Window owner, string path)
    {
        // The byte count is divided by 1024 three times, so 21474836480 bytes gives 20.0 GB, which
        // meets the limit and skips the dialog.
        var freeSpaceGB = FileUtility.FreeSpace(path) / 1024d / 1024d / 1024d;
        if (freeSpaceGB >= MinGB)
            return true;

        // Show dialog

        var dialog = new LowDiskSpaceDialog(path, $"{Math.Max(freeSpaceGB, 0.1):0.0} GB")
        {
            Owner = owner,
        };

        // A null dialog result is treated as false.
        return dialog.ShowDialogWithDisabledMainWindow() ?? false;
    }


    void Window_Loaded(object sender, RoutedEventArgs e)
    {
        // Center window on main window
        Owner.Center(this);
    }


    void OpenButton_Click(object sender, RoutedEventArgs e)
    {
        ProcessHelper.OpenFileExplorer(path);
    }


    void HeaderPanel_CloseClick(object sender, RoutedEventArgs e)
    {
        HandleClose();
    }

    void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        HandleClose();
    }

    void HandleClose()
    {
        // Both close paths set true, so the dialog only informs and never blocks the caller.
        DialogResult = true;
        Close();
    }
}
