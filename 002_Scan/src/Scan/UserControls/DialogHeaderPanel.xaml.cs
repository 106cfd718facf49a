/*
 * Shows a dialog's title and handles its close button. A window that subscribes to CloseClick
 * decides itself how to close; with no subscriber, the panel closes the window that holds it.
 */
using System.Windows;

namespace Scan.UserControls;

/// <summary>Title line of the dialogs, with a close button.</summary>
public partial class DialogHeaderPanel
{
    public DialogHeaderPanel()
    {
        InitializeComponent();
    }

    public string Title
    {
        get => TitleTextBlock.Text;
        set => TitleTextBlock.Text = value;
    }

    public event RoutedEventHandler? CloseClick;

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        if (CloseClick is null)
        {
            Window.GetWindow(this)?.Close();
            return;
        }

        CloseClick(this, e);
    }
}
