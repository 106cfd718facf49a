/*
 * Hosts the tabbed settings panels and shows the single tab chosen by
 * SharedState.SettingsPanelState, or collapses when that state is Off. OnSettingsUpdated first
 * forces the state to Off when ShouldPanelClose says so, then sets visibility, calls SelectTab,
 * and finally forwards the update to every child panel. SelectTab picks the tab and a placement
 * (Left, Right or Fill), trims the border for that placement and reports the placement through
 * SizeChangeRequested. Only when the panel state differs from the one seen on the previous call
 * does it also start or stop the oscilloscope and request a zoom, with lastPanelState carrying
 * that memory between calls. The State setter hands the same state object to all child panels.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CtxLog;
using Scan.DataTypes;
using Scan.DataTypes.CustomEventArgs;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.Settings;
using Scan.State;

namespace Scan.UserControls.MainWindowPanels;

/// <summary>
///     Interaction logic for SettingsPanel.xaml
/// </summary>
public partial class SettingsPanel : UserControl, IUpdatingPanel
{
  /// <summary>
  /// Zoom action sent when the selected tab changes: Percent100 sets zoom to 1, Selection requests
  /// a selection zoom, and None sends nothing.
  /// </summary>
  private enum PanelZoomType
  {
    None = 0,
    Percent100,
    Selection
  }

  /// <summary>
  /// True only for one skin; when false, UpdateBorderThickness leaves the XAML border untouched.
  /// </summary>
  private readonly bool fixDoubleBorders;

  // ReSharper disable once UseBitwiseNegationOnBooleans
  // ReSharper disable once RedundantCheckBeforeAssignment
  private SharedState? state;

  /// <summary>
  /// Border thickness from XAML, used as the base from which sides are removed for each placement.
  /// </summary>
  private readonly Thickness panelBorderThickness;

  /// <summary>
  /// Starts as Off, so the first switch to any open tab counts as a change and triggers the
  /// oscilloscope and zoom updates.
  /// </summary>
  private Enums.SettingsPanelState lastPanelState = Enums.SettingsPanelState.Off;

  public SettingsPanel()
  {
    InitializeComponent();

    // State is still null at this point, so this call only collapses the panel (or does nothing in
    // design mode) and returns before SelectTab reads the border fields assigned below.
    OnSettingsUpdated(this, EventArgs.Empty);

    panelBorderThickness = PanelBorder.BorderThickness;
    fixDoubleBorders     = InstallSettings.Skin == Enums.SkinType.Lorbevik;
  }

  public SharedState? State
  {
    get => state;

    set
    {
      state                = value;
      IlluminationPanel.State        = value;
      ResolutionPanel.State          = value;
      InputSizePanel.State           = value;
      QualityPanel.State             = value;
      RdPanel.State                  = value;
      ImageTypePanel.State           = value;
      LevelsPanel.State              = value;
      ColorPanel.State               = value;
      SharpenSmoothenPanel.State     = value;
      RotateFlipPanel.State          = value;
      ResizePanel.State              = value;
      OutputFilePanel.State          = value;
      this.Effect3dPanel.State       = value;
      this.SpeedPanel.State          = value;
      this.PositionPanel.State       = value;
    }
  }

  /// <summary>
  /// Raised on every SelectTab call, even when the placement has not changed.
  /// </summary>
  public event EventHandler<SettingPanelSizeChangeEventArgs>? SizeChangeRequested;

  private void SendSizeChangeRequested(object? sender, Enums.SettingPanelPositionType position)
  {
    SizeChangeRequested?.Invoke(sender, new SettingPanelSizeChangeEventArgs
    {
      Position = position
    });
  }

  /// <summary>
  /// Returns true for a null state; otherwise closes when there is no preset and no open file,
  /// unless Speed or Position is showing. For example, an empty preset, no file and the Speed state
  /// give false.
  /// </summary>
  public bool ShouldPanelClose()
  {
    // Null state can't be shown
    if (state == null)
    {
      return true;
    }

    // New images are allowed to display the image type tab
    bool presetNull = string.IsNullOrEmpty(state.Settings.Current.Task.Preset);
    bool close      = presetNull && !state.Data.IsFileOpen();

    // Keep some panels open when creating new images
    switch (state.SettingsPanelState)
    {
      case Enums.SettingsPanelState.Speed:
      case Enums.SettingsPanelState.Position:
        close = false;
        break;
    }

    return close;
  }

  public void OnSettingsUpdated(object? sender, EventArgs e)
  {
    if (this.InDesignMode())
    {
      return;
    }

    if (state == null)
    {
      Visibility = Visibility.Collapsed;
      return;
    }

    // Writes Off only when the state is not already Off, so a state that is already closed is left
    // as it is.
    if (ShouldPanelClose() && state.SettingsPanelState != Enums.SettingsPanelState.Off)
    {
      state.SetSettingsPanelState(Enums.SettingsPanelState.Off);
    }

    // Visibility is decided after the possible forced close above, so a panel that has just been
    // closed collapses in the same pass.
    Visibility = state.SettingsPanelState == Enums.SettingsPanelState.Off ? Visibility.Collapsed : Visibility.Visible;

    // The tab is selected before the children are refreshed.
    SelectTab();

    // Each child panel receives the same sender and event args that arrived here.
    IlluminationPanel.OnSettingsUpdated(sender, e);
    ResolutionPanel.OnSettingsUpdated(sender, e);
    InputSizePanel.OnSettingsUpdated(sender, e);
    QualityPanel.OnSettingsUpdated(sender, e);
    RdPanel.OnSettingsUpdated(sender, e);
    ImageTypePanel.OnSettingsUpdated(sender, e);
    LevelsPanel.OnSettingsUpdated(sender, e);
    ColorPanel.OnSettingsUpdated(sender, e);
    SharpenSmoothenPanel.OnSettingsUpdated(sender, e);
    RotateFlipPanel.OnSettingsUpdated(sender, e);
    ResizePanel.OnSettingsUpdated(sender, e);
    OutputFilePanel.OnSettingsUpdated(sender, e);
    this.Effect3dPanel.OnSettingsUpdated(sender, e);
    this.SpeedPanel.OnSettingsUpdated(sender, e);
    this.PositionPanel.OnSettingsUpdated(sender, e);
  }

  private void SelectTab()
  {
    if (state == null)
    {
      return;
    }

    // Defaults are Selection zoom and Left placement; the cases below override them.
    PanelZoomType zoom = PanelZoomType.Selection;

    // Decide panel tab
    Enums.SettingPanelPositionType position = Enums.SettingPanelPositionType.Left;
    switch (state.SettingsPanelState)
    {
      case Enums.SettingsPanelState.Illumination:
        position                              = Enums.SettingPanelPositionType.Fill;
        IlluminationTabItem.IsSelected = true;
        break;
      case Enums.SettingsPanelState.Resolution:
        ResolutionTabItem.IsSelected = true;
        break;
      case Enums.SettingsPanelState.Quality:
        QualityTabItem.IsSelected = true;
        break;
      case Enums.SettingsPanelState.Rd:
        RdTabItem.IsSelected = true;
        break;
      case Enums.SettingsPanelState.InputSize:
        InputSizeTabItem.IsSelected = true;
        break;
      case Enums.SettingsPanelState.ImageType:
        ImageTypeTabItem.IsSelected = true;
        break;
      case Enums.SettingsPanelState.Levels:
        LevelsTabItem.IsSelected = true;
        break;
      case Enums.SettingsPanelState.Color:
        ColorTabItem.IsSelected = true;
        break;
      case Enums.SettingsPanelState.SharpenSmoothen:
        SharpenSmoothenTabItem.IsSelected = true;
        zoom                              = PanelZoomType.Percent100;
        break;
      case Enums.SettingsPanelState.RotateFlip:
        RotateFlipTabItem.IsSelected = true;
        break;
      case Enums.SettingsPanelState.Resize:
        ResizeTabItem.IsSelected = true;
        break;
      case Enums.SettingsPanelState.Output:
        OutputFileTabItem.IsSelected = true;
        break;
      case Enums.SettingsPanelState.Effect3d:
        Effect3dTabItem.IsSelected = true;
        zoom                       = PanelZoomType.Percent100;
        break;
      case Enums.SettingsPanelState.Speed:
        position = Enums.SettingPanelPositionType.Right;
        SpeedTabItem.IsSelected = true;
        break;
      case Enums.SettingsPanelState.Position:
        position = Enums.SettingPanelPositionType.Fill;
        this.PositionTabItem.IsSelected  = true;
        break;
      case Enums.SettingsPanelState.Off:
        break;
      default:
        Log.WriteLine(Log.Level.Error, $"Unsupported panel state: {state.SettingsPanelState}");
        break;
    }

    // Border and size request are refreshed on every call, while the oscilloscope and zoom below
    // run only on a state change, so repeated refreshes with the same tab do not resend them. For
    // example, going from Off to Speed gives Right placement and a selection zoom request.
    UpdateBorderThickness(position);
    SendSizeChangeRequested(this, position);

    if (lastPanelState != state.SettingsPanelState)
    {
      UpdateOscilloscope(state.ActionState, state.SettingsPanelState, state.Scanner.Family, state.Events);
      UpdateZoom(state.Events, zoom);
    }

    lastPanelState = state.SettingsPanelState;
  }

  /// <summary>
  /// Top and bottom are always removed, and the side facing the placement is removed too; for
  /// example, a 1,1,1,1 border (left, top, right, bottom) with Right placement becomes 1,0,0,0.
  /// Thickness is a struct, so the stored original is never modified.
  /// </summary>
  private void UpdateBorderThickness(Enums.SettingPanelPositionType position)
  {
    if (!fixDoubleBorders)
    {
      return;
    }

    Thickness thickness = panelBorderThickness;
    thickness.Top    = 0;
    thickness.Bottom = 0;

    switch (position)
    {
      case Enums.SettingPanelPositionType.Left:
        thickness.Left = 0;
        break;
      case Enums.SettingPanelPositionType.Right:
        thickness.Right = 0;
        break;
      case Enums.SettingPanelPositionType.Fill:
        thickness.Left  = 0;
        thickness.Right = 0;
        break;
    }

    PanelBorder.BorderThickness = thickness;
  }

  private void UpdateOscilloscope(Enums.ActionState actionState, Enums.SettingsPanelState panelState, ScannerFamilyHelper scannerFamily, Events events)
  {
    if (this.state == null)
    {
      return;
    }

    // Disable scanner polling when using position panel (because calling TellMePosition while some outputs Oscilloscope data causes image glitches)
    this.state.ScannerPolling.IsEnabled = panelState != Enums.SettingsPanelState.Position;

    // The oscilloscope starts only when Position is open, nothing else is running and the scanner
    // family supports focus adjustment.
    if (panelState == Enums.SettingsPanelState.Position && actionState == Enums.ActionState.Idle && scannerFamily.IsFocusAdjustmentSupported)
    {
      events.SendStartOscilloscope(this);
    }
    else if (panelState != Enums.SettingsPanelState.Position && actionState == Enums.ActionState.Oscilloscope)
    {
      events.SendStopScanPressed(this);
    }
  }

  private void UpdateZoom(Events events, PanelZoomType zoom)
  {
    switch (zoom)
    {
      case PanelZoomType.Selection:
        events.SendZoomRequested(this, Enums.ZoomType.Selection);
        break;
      case PanelZoomType.Percent100:
        events.SendZoomChanged(this, 1);
        break;
    }
  }
}
