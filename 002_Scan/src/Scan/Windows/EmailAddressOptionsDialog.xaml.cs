/*
 * Lets the user manage the list of stored email addresses: add the typed address, remove or export
 * the selected ones, and import addresses from an XML file picked in a file dialog. Each change
 * writes the whole list through StoredEmailAddressesHelper and then calls Update. Update reloads
 * the list from storage into the bound AddressEntries, re-evaluates the Save button and warning,
 * and clears the selection. The typed text and lastSaved together decide whether Save is enabled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CtxLog;
using Scan.ExtensionMethods;
using Scan.Properties;
using Scan.Helpers;

namespace Scan.Windows;

public partial class EmailAddressOptionsDialog
{
    #region " Constuctor(s) "
    
    private EmailAddressOptionsDialog(string currentAddress) {
        InitializeComponent();
        DataContext = this;
        
        // The original foreground brushes are kept so UpdateSave can restore them after showing
        // the warning brush.
        addressTextBoxForegroundBrush = AddressTextBox.Foreground;
        warningTextBlockForegroundBrush = WarningTextBlock.Foreground;

        warningBrush = ResourceHelper.WarningBrush;
        
        // Setting the text raises TextChanged before the stored list is loaded, so UpdateSave
        // first runs against an empty list; Window_Loaded calls Update to evaluate it again.
        AddressTextBox.Text = currentAddress;
    }
    
    #endregion
    #region " Internal fields "
    
    private readonly Brush addressTextBoxForegroundBrush;
    private readonly Brush warningTextBlockForegroundBrush;
    private readonly Brush warningBrush;
    private List<string> storedAddresses = new();
    /// <summary>
    /// Text of the address just saved; while the box still holds it, Save stays disabled without
    /// the duplicate warning.
    /// </summary>
    private string lastSaved = "";
    #endregion
    #region " Public properties "
    
    public ObservableCollection<string> AddressEntries { get; set; } = new();
    
    public string CurrentAddress => AddressTextBox.Text;
    #endregion
    #region " Public methods "
    
    public static bool Show(Window owner, string currentAddress) {
        var dialog = new EmailAddressOptionsDialog(currentAddress) {
            Owner = owner
        };
        return dialog.ShowDialogWithDisabledMainWindow() == true;
    }
    #endregion
    #region " Private properties "
    
    #endregion
    #region " Private methods "
    
    private void Window_Loaded(object sender, RoutedEventArgs e) {
        Owner.Center(this);
        Update();
    }

    private void Window_SizeChanged(object sender, SizeChangedEventArgs e) {
        Owner.Center(this);
    }

    private void Update() {
        GetStoredAddresses();
        UpdateSave();
        UpdateModifyButtons();
        AddressListBox.SelectedItems.Clear();
    }

    private void GetStoredAddresses() {
        storedAddresses = StoredEmailAddressesHelper.Deserialize();
        AddressEntries.Clear();
        storedAddresses.ForEach(AddressEntries.Add);
    }

    private void UpdateSave() {
        var current = AddressTextBox.Text;
        if(lastSaved != current) {
            lastSaved = "";
        }

        // An empty box also lands here, since lastSaved is then empty too.
        if(lastSaved == current) {
            AddressTextBox.Foreground = addressTextBoxForegroundBrush;
            WarningTextBlock.Foreground = warningTextBlockForegroundBrush;
            WarningTextBlock.Text = "";
            SaveButton.IsEnabled = false;
        } else if(storedAddresses.Any(x => x.Equals(current, StringComparison.OrdinalIgnoreCase))) {
            AddressTextBox.Foreground = warningBrush;
            WarningTextBlock.Foreground = warningBrush;
            WarningTextBlock.Text = Properties.Resources.EmailAddressOptionsDialog_AddressAlreadyExists;
            SaveButton.IsEnabled = false;
        } else if(!AddressTextBox.Text.IsEmail()) {
            AddressTextBox.Foreground = addressTextBoxForegroundBrush;
            WarningTextBlock.Foreground = warningTextBlockForegroundBrush;
            WarningTextBlock.Text = "";
            SaveButton.IsEnabled = false;
        } else {
            AddressTextBox.Foreground = addressTextBoxForegroundBrush;
            WarningTextBlock.Foreground = warningTextBlockForegroundBrush;
            WarningTextBlock.Text = "";
            SaveButton.IsEnabled = true;
        }
    }

    private void UpdateModifyButtons() {
        RemoveButton.IsEnabled = AddressListBox.SelectedItems.Count > 0;
        ExportButton.IsEnabled = AddressListBox.SelectedItems.Count > 0;
    }
    
    private void AddressTextBox_TextChanged(object sender, TextChangedEventArgs e) {
        Dispatcher.Invoke(() => {
            UpdateSave();
        });
    }

    private void SaveButton_Click(object sender, RoutedEventArgs e) {
        storedAddresses.Add(AddressTextBox.Text);
        // The list is sorted with the default string comparer before saving, and lastSaved is set
        // before Update so the refresh leaves Save disabled.
        storedAddresses.Sort();
        StoredEmailAddressesHelper.Serialize(storedAddresses);
        lastSaved = AddressTextBox.Text;

        Update();
    }

    private void AddressListBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
        UpdateModifyButtons();
    }

    private void RemoveButton_Click(object sender, RoutedEventArgs e) {
        var selected = AddressListBox.SelectedItems.Cast<string>().ToList();
        if(selected.Count == 0) {
            return;
        }
        // Removes every stored entry equal to a selected one, matching case exactly.
        storedAddresses = storedAddresses.Where(x => !selected.Contains(x)).ToList();
        StoredEmailAddressesHelper.Serialize(storedAddresses);
        Update();
    }

    private static List<string> Import(string filename) {
        try {
            return StoredEmailAddressesHelper.Deserialize(filename);
        } catch(Exception e) {
            Log.WriteLine(Log.Level.Error, "Unable to import: " + filename);
            // On failure the error is logged and an empty list is returned, so the merge in
            // ImportButton_Click proceeds with the stored entries alone.
            Log.LogException(e);
            return new List<string>();
        }
    }

    private void ImportButton_Click(object sender, RoutedEventArgs e) {
        var filename = FileDialogHelper.ShowLoadXmlFile(this, Properties.Resources.EmailAddressOptionsDialog_ExportFilename);
        // The user cancelled.
        if(filename == null) {
            return;
        }
        var imports = Import(filename);
        storedAddresses = storedAddresses
            .Concat(imports)
            .GroupBy(x => x.ToUpperInvariant())
            .Select(x => x.First())
            .ToList();

        StoredEmailAddressesHelper.Serialize(storedAddresses);

        Update();
    }

    private void ExportButton_Click(object sender, RoutedEventArgs e) {
        var filename = FileDialogHelper.ShowSaveXmlFile(this, Properties.Resources.EmailAddressOptionsDialog_ExportFilename);
        // The user cancelled.
        if(filename == null) {
            return;
        }
        // Only the selected addresses are written to the chosen file; the stored list is left
        // untouched.
        var exports = AddressListBox.SelectedItems.Cast<string>().ToList();
        StoredEmailAddressesHelper.Serialize(filename, exports);
    }

    private void HeaderPanel_CloseClick(object sender, RoutedEventArgs e) {
        DialogResult = false;
        Close();
    }
    
    #endregion
}
