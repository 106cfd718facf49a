/*
 * Shows either the logo or the image viewer, switching on each settings update based on the action
 * state and whether data is loaded. The logo image is chosen once, at construction, from the
 * install skin.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Settings;
using Scan.State;

namespace Scan.UserControls.MainWindowPanels;

public partial class ViewerPanel : IUpdatingPanel
{
    public ViewerPanel()
    {
        InitializeComponent();
        InitializeLogo();
        OnSettingsUpdated(this, EventArgs.Empty);
    }

    public SharedState? State { get; set; }

    private void InitializeLogo()
    {
        if (this.InDesignMode())
            return;

        // One skin value selects the first packed image; any other skin gets the second.
        string iconName = InstallSettings.Skin == SkinType.Belmetor ? "Logo_Contex.png" : "Logo_Lorbevik.png";
        string logoUri = $"pack://application:,,,/Resources/{iconName}";
        LogoImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(logoUri, UriKind.Absolute));
    }

    public void OnSettingsUpdated(object sender, EventArgs e)
    {
        // Until State is set, both controls keep the visibility defined in XAML, so the call from
        // the constructor returns here.
        if (State == null)
            return;

        bool shouldShowLogo = State.ActionState.ShouldShowLogo(State.Data.HasData());

        // Collapsed, so only one of the two controls takes up space at a time.
        LogoControl.Visibility = shouldShowLogo ? Visibility.Visible : Visibility.Collapsed;
        ViewerControl.Visibility = shouldShowLogo ? Visibility.Collapsed : Visibility.Visible;
    }
}
