/*
 * Collects the recipient, subject and message for emailing the current file, and writes them into
 * the temporary email settings of the shared state only when Send is clicked. The address combo
 * box offers two fixed actions, opening the address options dialog or an Active Directory search,
 * followed by the stored addresses. Picking an entry either runs the action or copies that address
 * into the text box. Send stays enabled only while the text box holds something IsEmail accepts.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using TELSALIA.Logic.OS;
using Scan.DataTypes;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.Properties;
using Scan.Settings;
using Scan.State;

namespace Scan.Windows;

public partial class EmailSettingsDialog
{
    #region " Constuctor(s) "
    
    private EmailSettingsDialog(SharedState state) {
        this.state = state;
        InitializeComponent();
        DataContext = this;
    }
    
    #endregion
    #region " Internal fields "

    private readonly SharedState state;
    private List<string> storedAddresses = [];
    #endregion
    #region " Public properties "
    
    // ReSharper disable once MemberCanBePrivate.Global
    public ObservableCollection<ValueTextEntry<int>> AddressEntries { get; } = [];

    #endregion
    #region " Public methods "
    
    public static bool Show(Window owner, SharedState state) {
        var dialog = new EmailSettingsDialog(state) {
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
        UpdateAddress();
        // The subject is filled with a default that includes the product name each time the window
        // loads.
        SubjectTextBox.Text = string.Format(
            Culture.UICulture,
            CompositeFormatResources.EmailSettingsDialog_DefaultSubject,
            InstallSettings.Product);
        FileSizeTextBlock.Text = GetFileSizeText();
        UpdateEnabling();
    }

    private void Window_SizeChanged(object sender, SizeChangedEventArgs e) {
        Owner.Center(this);
    }

    private string GetFileSizeText() {
        return state.Settings.Temporary.CurrentFile.SizeMb.MbToText();
    }

    private void AddressTextBox_TextChanged(object sender, TextChangedEventArgs e) {
        UpdateEnabling();
    }

    private void UpdateEnabling() {
        SendButton.IsEnabled = AddressTextBox.Text.IsEmail();
    }
    
    /// <summary>
    /// Negative values keep the two actions apart from stored-address entries, whose values are
    /// their list indices starting at zero.
    /// </summary>
    private enum SpecialAddressEntry { Options = -10, FromAD = -20 }
    private void UpdateAddress() {
        storedAddresses = StoredEmailAddressesHelper.Deserialize();
        var addressEntries = new List<ValueTextEntry<int>> {
            new() { Value = (int)SpecialAddressEntry.Options, Text = Properties.Resources.EmailSettingsDialog_OptionsEntry },
            new() { Value = (int)SpecialAddressEntry.FromAD, Text = Properties.Resources.EmailSettingsDialog_SearchADEntry }
        };
        if(storedAddresses.Count > 0) {
            // A null item is placed between the two actions and the stored addresses, and only
            // when there are stored addresses.
            addressEntries.Add(null!);
            for(var i = 0; i < storedAddresses.Count; i++) {
                addressEntries.Add(new ValueTextEntry<int> { Value = i, Text = storedAddresses[i] });
            }
        }
        AddressEntries.SetNullableRange(addressEntries);
    }

    private void AddressComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
        if(AddressComboBox.SelectedValue is not int index) {
            return;
        }
        switch (index) {
            case (int)SpecialAddressEntry.FromAD:
                SearchActiveDirectory();
                break;
            case (int)SpecialAddressEntry.Options:
                ShowOptions();
                break;
            default:
                // The value indexes storedAddresses, which is why UpdateAddress rebuilds both
                // lists together.
                AddressTextBox.Text = storedAddresses[index];
                break;
        }

        // Clearing the selection lets the same entry be picked again; the SelectionChanged this
        // raises has no int value and returns early.
        AddressComboBox.SelectedIndex = -1;
    }

    private void ShowOptions() {
        EmailAddressOptionsDialog.Show(this, AddressTextBox.Text);
        // The options dialog can change the stored list, so the entries and their indices are
        // rebuilt afterwards.
        UpdateAddress();
    }

    private void SearchActiveDirectory() {
        var address = SearchActiveDirectoryDialog.Show(this);
        if(address != null) {
            AddressTextBox.Text = address;
        }
    }
    private void SendButton_Click(object sender, RoutedEventArgs e) {
        // Settings are written only here; closing or cancelling leaves them unchanged and makes
        // Show return false.
        state.Settings.Temporary.Email.ToAddress = AddressTextBox.Text;
        state.Settings.Temporary.Email.Subject = SubjectTextBox.Text;
        state.Settings.Temporary.Email.Message = MessageTextBox.Text;
        HandleClose(true);
    }

    private void HeaderPanel_CloseClick(object sender, RoutedEventArgs e) {
        HandleClose(false);
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e) {
        HandleClose(false);
    }

    private void HandleClose(bool success) {
        DialogResult = success;
        Close();
    }
    
    #endregion
}
