/*
 * Edits the SMTP settings used for email. Window_Loaded fills the fields from state.Settings.SMTP,
 * and GetSettings reads them back into a new SmtpSettings. OK stores and serializes that object,
 * while Test sends a test email with it without storing anything. The From combo box works as an
 * action list rather than a value. Two negative special entries open the address options or the
 * directory search, stored addresses are listed by index, and the selection is cleared after each
 * choice.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.Settings;
using Scan.State;

namespace Scan.Windows;

public partial class SmtpSettingsDialog
{
    private readonly SharedState state;
    public ObservableCollection<DataTypes.ValueTextEntry<int>> FromEntries { get; } = [];
    private List<string> storedAddresses = [];

    /// <summary>
    /// The values are negative so they never collide with stored-address indices, which start at 0.
    /// </summary>
    private enum SpecialAddressEntry
    {
        Options = -10,
        FromAD = -20
    }
        
    private SmtpSettingsDialog(SharedState sharedState)
    {
        state = sharedState;
        InitializeComponent();
        DataContext = this;
    }

    public static bool Show(Window owner, SharedState sharedState)
    {
        SmtpSettingsDialog window = new(sharedState) { Owner = owner };
        return window.ShowDialogWithDisabledMainWindow() ?? false;
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        Owner.Center(this);
        // Loads the stored addresses and builds FromEntries before the fields are filled.
        UpdateAddress();
        FromTextBox.Text = state.Settings.SMTP.FromAddress;
        ServerTextBox.Text = state.Settings.SMTP.Server;
        PortTextBox.Text = $"{state.Settings.SMTP.Port}";
        UsernameTextBox.Text = state.Settings.SMTP.Username;
        PasswordBox.Password = state.Settings.SMTP.Password;
        UseSslCheckBox.IsChecked = state.Settings.SMTP.UseSsl;
    }

    private void PortTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        // Rejects typed characters unless IsUIntInput accepts them.
        e.Handled = !e.Text.IsUIntInput();
    }

    private SmtpSettings GetSettings()
    {
        // Falls back to the default port when the text is empty or does not parse as an int, for
        // example a value above int.MaxValue.
        int port = int.TryParse(PortTextBox.Text, out int parsedPort) ? parsedPort : SettingsHelper.SmtpPortDefault;
        return new()
        {
            FromAddress = FromTextBox.Text,
            Server = ServerTextBox.Text,
            Port = port,
            Username = UsernameTextBox.Text,
            Password = PasswordBox.Password,
            UseSsl = UseSslCheckBox.IsChecked ?? false
        };
    }

    private async void TestButton_Click(object sender, RoutedEventArgs e)
    {
        // RegionDisable is held only while the test send runs and is disposed whether the send
        // finishes or throws.
        using (RegionDisable disableRegion = new(this, false))
        {
            // ConfigureAwait(true) resumes on the UI thread, so the disposal happens there.
            await EmailHelper.SendTest(GetSettings(), CancellationToken.None).ConfigureAwait(true);
        }
    }

    private void OKButton_Click(object sender, RoutedEventArgs e)
    {
        // The edited settings replace the stored object first, and that object is then serialized.
        state.Settings.SMTP = GetSettings();
        state.Settings.SMTP.Serialize();
        HandleClose(true);
    }

    private void HeaderPanel_CloseClick(object sender, RoutedEventArgs e) => HandleClose(false);

    private void CancelButton_Click(object sender, RoutedEventArgs e) => HandleClose(false);

    private void HandleClose(bool success)
    {
        DialogResult = success;
        Close();
    }

    private void UpdateAddress()
    {
        storedAddresses = StoredEmailAddressesHelper.Deserialize();
        List<DataTypes.ValueTextEntry<int>?> entries =
        [
            new DataTypes.ValueTextEntry<int>() { Value = (int)SpecialAddressEntry.Options, Text = Properties.Resources.EmailSettingsDialog_OptionsEntry },
            new DataTypes.ValueTextEntry<int>() { Value = (int)SpecialAddressEntry.FromAD, Text = Properties.Resources.EmailSettingsDialog_SearchADEntry }
        ];
        if (storedAddresses.Count > 0)
        {
            // A null entry separates the two special entries from the stored addresses. It is
            // added only when at least one address is stored.
            entries.Add(null);
            for (int i = 0; i < storedAddresses.Count; i++)
            {
                // Value is the index into storedAddresses, which FromComboBox_SelectionChanged
                // uses to look the address up.
                entries.Add(new DataTypes.ValueTextEntry<int>() { Value = i, Text = storedAddresses[i] });
            }
        }
        FromEntries.SetNullableRange(entries);
    }

    private void FromComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Having no selection ends here; this includes the reset at the end of this handler.
        if (FromComboBox.SelectedValue is not int selected) return;
        switch ((SpecialAddressEntry)selected)
        {
            case SpecialAddressEntry.Options:
                ShowOptions();
                break;
            case SpecialAddressEntry.FromAD:
                SearchActiveDirectory();
                break;
            default:
                FromTextBox.Text = storedAddresses[selected];
                break;
        }
        // Resetting lets the same entry be chosen again. The SelectionChanged this raises stops at
        // the guard above.
        FromComboBox.SelectedIndex = -1;
    }

    private void ShowOptions()
    {
        EmailAddressOptionsDialog.Show(this, FromTextBox.Text);
        // Reloads so the list reflects the stored addresses after the options dialog closes.
        UpdateAddress();
    }

    private void SearchActiveDirectory()
    {
        string? address = SearchActiveDirectoryDialog.Show(this);
        // A null result keeps the current From text.
        if (address is not null) FromTextBox.Text = address;
    }
}
