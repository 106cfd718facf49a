/*
 * Lets the user pick one e-mail address from the contacts that ADContacts.Search returns. The
 * search runs on a worker thread once the window has loaded. Each change of the search text
 * filters the contacts into shown, and the list box items are built from shown in the same order,
 * so OK reads the address from shown at the selected index. Show returns that address, or null
 * when the dialog ends any other way.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CtxLog;
using Scan.ExtensionMethods;
using TELSALIA.Logic.IO.Email;

namespace Scan.Windows;

public partial class SearchActiveDirectoryDialog
{
    private List<ADContact> contacts = [];
    private List<ADContact> shown = [];
    private string? address;

    private SearchActiveDirectoryDialog()
    {
        InitializeComponent();
    }

    public static string? Show(Window owner)
    {
        var dialog = new SearchActiveDirectoryDialog { Owner = owner };
        return dialog.ShowDialogWithDisabledMainWindow() == true ? dialog.address : null;
    }

    private async void Window_Loaded(object sender, RoutedEventArgs e)
    {
        Owner.Center(this);
        try
        {
            contacts = await Task.Run(ADContacts.Search).ConfigureAwait(true);
        }
        catch (Exception ex)
        {
            // A failed search is only logged, and contacts keeps its empty start value, so the
            // list shows nothing.
            Log.LogException(ex);
        }

        UpdateList();
    }

    private static string Text(ADContact contact) => $"{contact.firstName} {contact.lastName} <{contact.mail}>";

    private void UpdateList()
    {
        shown = contacts.Where(c => Text(c).Contains(SearchTextBox.Text, StringComparison.OrdinalIgnoreCase)).ToList();
        ContactListBox.ItemsSource = shown.Select(Text).ToList();
    }

    private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e) => UpdateList();

    private void OKButton_Click(object sender, RoutedEventArgs e)
    {
        if (ContactListBox.SelectedIndex < 0) return;
        address = shown[ContactListBox.SelectedIndex].mail;
        DialogResult = true;
        Close();
    }

    private void HeaderPanel_CloseClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }
}
