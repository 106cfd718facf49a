/*
 * Drives the system action buttons: open file, settings and help. Open and Settings are disabled
 * while the position settings panel is showing. Open raises an event on the shared state, Settings
 * closes any settings panel and then shows the settings dialog, and Help opens a help URL chosen
 * by the install skin.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Scan.DataTypes;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.Settings;
using Scan.State;
using Scan.Windows;

namespace Scan.UserControls.MainWindowPanels;

/// <summary>
///     Interaction logic for SystemActionPanel.xaml
/// </summary>
public partial class SystemActionPanel : UserControl, IUpdatingPanel
{
  public SystemActionPanel()
  {
    InitializeComponent();

    // State is always null during construction, so this call returns without changing any button.
    OnSettingsUpdated(this, EventArgs.Empty);
  }

  public SharedState? State { get; set; }

  public void OnSettingsUpdated(object? sender, EventArgs e)
  {
    if (this.InDesignMode())
    {
      return;
    }

    if (State == null)
    {
      return;
    }

    // Both buttons depend only on whether the Position panel is open.
    OpenButton.IsEnabled = State.SettingsPanelState != Enums.SettingsPanelState.Position;

    SettingsButton.IsEnabled = State.SettingsPanelState != Enums.SettingsPanelState.Position;
  }

  private void OpenButton_Click(object sender, RoutedEventArgs e)
  {
    State?.Events.SendOpenFilePressed(this);
  }

  private void SettingsButton_Click(object sender, RoutedEventArgs e)
  {
    if (State == null)
    {
      return;
    }

    // Closes any settings panel and sends a refresh before the dialog opens; the dialog's return
    // value is discarded.
    State.SetSettingsPanelState(Enums.SettingsPanelState.Off);

    State.Update.SendSettingsUpdated(Enums.UpdateType.Refresh);

    _ = SettingsDialog.Show(Application.Current.MainWindow, State);
  }

  private async void HelpButton_Click(object sender, RoutedEventArgs e)
  {
    // Do NOT localise this URL
    string url = InstallSettings.Skin == Enums.SkinType.Lorbevik ? Properties.Resources.SystemActionPanel_HelpLinkLorbevik : Properties.Resources.SystemActionPanel_HelpLinkBelmetor;

    // ConfigureAwait(true) makes the method continue on the captured UI context after the URL is
    // opened.
    await WebsiteHelper.Open(Application.Current.MainWindow, url)
                       .ConfigureAwait(true);
  }
}
