/*
 * Drives the main window's right-hand panel: the scan button, the speed and position toggle
 * buttons and the batch checkbox, all read from and written to a shared SharedState.
 * OnSettingsUpdated redraws every control from that state and passes the refresh on to the
 * embedded ViewerActionPanel. The click handlers change SettingsPanelState on the state and then
 * call SendSettingsUpdated with Refresh. Until State is assigned, the scan button is disabled and
 * every handler returns without doing anything.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CtxLog;
using Scan.DataTypes;
using Scan.Helpers;
using Scan.State;

namespace Scan.UserControls.MainWindowPanels;

/// <summary>
///     Interaction logic for RightPanel.xaml
/// </summary>
public partial class RightPanel : UserControl, IUpdatingPanel
{
  // ReSharper disable once UseBitwiseNegationOnBooleans
  // ReSharper disable once RedundantCheckBeforeAssignment
  private SharedState? state;

  /// <summary>
  /// Style the Position button gets from XAML, captured in the constructor so it can be put back
  /// after the close style has replaced it.
  /// </summary>
  private readonly Style positionButtonStyle;

  public RightPanel()
  {
    InitializeComponent();

    ScanButton.ToolTip = string.Format(TELSALIA.Logic.OS.Culture.UICulture, Helpers.CompositeFormatResources.KeyboardShortcut, "F2");
    positionButtonStyle = PositionButton.Style;
  }

  public SharedState? State
  {
    get => state;

    set
    {
      state = value;
      // The child viewer panel must share the same state, so every assignment is forwarded to it.
      ViewerActionPanel.State = value;
    }
  }

  public void OnSettingsUpdated(object? sender, EventArgs e)
  {
    if (State == null)
    {
      ScanButton.IsEnabled = false;
      return;
    }

    bool presetNull = string.IsNullOrEmpty(State.Settings.Current.Task.Preset);

    // Scanning is allowed only when a preset name is set and no action is running; for example, an
    // empty preset or a non-Idle ActionState disables the button.
    ScanButton.IsEnabled = !presetNull && State.ActionState == Enums.ActionState.Idle;

    ViewerActionPanel.OnSettingsUpdated(sender, e);

    // The batch row is shown only when RD is enabled, and the checkbox mirrors RD.Batch.
    BatchStackPanel.Visibility = State.Settings.RD.Enabled ? Visibility.Visible : Visibility.Collapsed;
    BatchCheckBox.IsChecked    = State.Settings.RD.Batch;

    SpeedButton.Style           = GetSpeedButtonStyle(State.SettingsPanelState, State.Settings.Current.Task.Scan.SpeedLimit);
    // Marks the button when the current speed limit differs from the value stored in the preset.
    SpeedButton.IsSettingChanged = State.Settings.Current.Task.Scan.SpeedLimit != State.Settings.Preset.Task.Scan.SpeedLimit;
    // While the position panel is open, its button shows the close style; otherwise the captured
    // XAML style is restored.
    PositionButton.Style        = State.SettingsPanelState == Enums.SettingsPanelState.Position ? ResourceHelper.CloseSettingButtonStyle : positionButtonStyle;
  }

  public void ScanButtonClick(object sender, RoutedEventArgs e)
  {
    if (State == null)
    {
      return;
    }

    // Any open settings panel is closed and a refresh is sent before the scan event is raised.
    State.SetSettingsPanelState(Enums.SettingsPanelState.Off);

    State.Update.SendSettingsUpdated(Enums.UpdateType.Refresh);

    State.Events.SendScanPressed(this);
  }

  /// <summary>
  /// The open Speed panel takes priority and shows the close style; otherwise the style follows the
  /// speed limit, and an unknown value is logged and falls back to the fast style.
  /// </summary>
  private static Style GetSpeedButtonStyle(Enums.SettingsPanelState panelState, Enums.SpeedLimitType speedLimit)
  {
    if (panelState == Enums.SettingsPanelState.Speed)
    {
      return ResourceHelper.CloseSettingRadioButtonStyle;
    }

    switch (speedLimit)
    {
      case Enums.SpeedLimitType.Slow: return ResourceHelper.SpeedSlowRadioButtonStyle;
      case Enums.SpeedLimitType.Medium: return ResourceHelper.SpeedMediumRadioButtonStyle;
      case Enums.SpeedLimitType.Fast: return ResourceHelper.SpeedFastRadioButtonStyle;
      default:
        Log.WriteLine(Log.Level.Error, $"Unknown speed limit: {speedLimit}");
        return ResourceHelper.SpeedFastRadioButtonStyle;
    }
  }

  private void SpeedButton_Click(object sender, RoutedEventArgs e)
  {
    if (State == null)
    {
      return;
    }

    // Acts as a toggle: if Speed is already open the panel closes, and otherwise Speed replaces
    // whatever panel was open.
    State.SetSettingsPanelState(State.SettingsPanelState == Enums.SettingsPanelState.Speed ? Enums.SettingsPanelState.Off : Enums.SettingsPanelState.Speed);

    State.Update.SendSettingsUpdated(Enums.UpdateType.Refresh);
  }

  private void PositionButton_Click(object sender, RoutedEventArgs e)
  {
    if (State == null)
    {
      return;
    }

    State.SetSettingsPanelState(State.SettingsPanelState == Enums.SettingsPanelState.Position ? Enums.SettingsPanelState.Off : Enums.SettingsPanelState.Position);

    State.Update.SendSettingsUpdated(Enums.UpdateType.Refresh);
  }

  private void BatchCheckBox_CheckedChanged(object sender, RoutedEventArgs e)
  {
    if (State == null)
    {
      return;
    }

    // An indeterminate (null) check state is stored as false; the setting is written directly and
    // no update is sent.
    State.Settings.RD.Batch = BatchCheckBox.IsChecked ?? false;
  }
}
