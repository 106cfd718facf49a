/*
 * Lets the user pick one detected network scanner, or none. On load and on refresh,
 * InitializeScanners runs detection on a worker thread and stores the results in scanners. It then
 * rebuilds ScannerEntries as a None entry followed by one entry per scanner, whose value is that
 * scanner's list index. OK clears the helper's scanners and adds the selected one, unless None is
 * chosen, and returns true. Cancel and the header close return false.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Scan.DataTypes;
using Scan.ExtensionMethods;
using Scan.Helpers;

namespace Scan.Windows;

public partial class NetworkScannerDialog
{
    public ObservableCollection<ValueTextEntry<int>> ScannerEntries { get; } = [];


    /// <summary>
    /// Entry values index into this list, so it is replaced only in the same pass that rebuilds
    /// ScannerEntries.
    /// </summary>
    List<NetworkScannerInfo> scanners = [];


    enum SpecialScannerEntry
    {
        /// <summary>
        /// The value is negative so it can never equal a scanner index, which starts at 0.
        /// </summary>
        None = -10,
    }


    public NetworkScannerDialog()
    {
        InitializeComponent();
        DataContext = this;
    }


    public static bool Show(Window owner)
    {
        var dialog = new NetworkScannerDialog
        {
            Owner = owner,
        };

        return dialog.ShowDialogWithDisabledMainWindow() ?? false;
    }


    async void Window_Loaded(object sender, RoutedEventArgs e)
    {
        // Disable OKButton when opening
        OKButton.IsEnabled = false;

        // Center window on main window
        Owner.Center(this);

        // OK stays disabled until the list changes the selection.
        await InitializeScanners().ConfigureAwait(true);  // Run on UI thread
    }

    void Window_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Keep centered
        Owner.Center(this);
    }


    async Task InitializeScanners()
    {
        // The using declaration disposes the region when the method exits, including when
        // detection throws.
        using var disableRegion = new RegionDisable(this, true);

        // Note code after the await will run on the UI thread

        scanners = await Task.Run(async () =>
        {
            // CancellationToken.None means the dialog cannot stop a detection that is running.
            return await NetworkScannerHelper.Detect(5, CancellationToken.None).ConfigureAwait(true);
        }).ConfigureAwait(true); // Run on UI thread

        // The None entry lets the user select no scanner
        var entries = new List<ValueTextEntry<int>>
        {
            new ValueTextEntry<int>
            {
                Value = (int)SpecialScannerEntry.None,
                Text  = Properties.Resources.NetworkScannerDialog_NoneEntry,
            },
        };
        // With two scanners the values are -10 for None, then 0 and 1.
        for (var i = 0; i < scanners.Count; i++)
        {
            entries.Add(new ValueTextEntry<int>
            {
                Value = i,
                Text  = scanners[i].ShownText(),
            });
        }
        ObservableCollectionExtensions.SetRange(ScannerEntries, entries);
    }


    void ScannerListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // OK is enabled only when exactly one entry is selected.
        OKButton.IsEnabled = ScannerListBox.SelectedItems.Count == 1;
    }


    async void RefreshButton_Click(object sender, RoutedEventArgs e)
    {
        await InitializeScanners().ConfigureAwait(true);  // Run on UI thread
    }


    void OKButton_Click(object sender, RoutedEventArgs e)
    {
        // Handle selection
        if (ScannerListBox.SelectedValue is int index)
        {
            // If the selected value is not an int, the helper is left unchanged, but the dialog
            // still returns true.
            NetworkScannerHelper.Clear();

            // SpecialScannerEntry.None means no scanner is added
            if (index != (int)SpecialScannerEntry.None)
                NetworkScannerHelper.Add(scanners[index]);
        }

        // Close dialog
        HandleClose(true);
    }


    void HeaderPanel_CloseClick(object sender, RoutedEventArgs e)
    {
        HandleClose(false);
    }

    void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        HandleClose(false);
    }

    void HandleClose(bool success)
    {
        DialogResult = success;
        Close();
    }
}
