/*
 * A viewer toolbar for zoom, crop and alignment. It is shown only when the shared state is idle
 * and data is loaded. Its buttons raise shared events, the crop toggle requests a settings
 * refresh, and ZoomChanged shows the zoom as a whole percentage.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.State;

namespace Scan.UserControls.MainWindowPanels;

public partial class ViewerActionPanel : IUpdatingPanel
{
    public ViewerActionPanel()
    {
        InitializeComponent();
        OnSettingsUpdated(this, EventArgs.Empty);
    }

    public SharedState? State { get; set; }

    /// <summary>
    /// Hidden when there is no state, when any action is running, or when no data is loaded.
    /// </summary>
    private bool ShouldShow()
    {
        if (State == null)
            return false;

        if (State.ActionState != ActionState.Idle)
            return false;

        return State.Data.HasData();
    }

    public void OnSettingsUpdated(object sender, EventArgs e)
    {
        if (this.InDesignMode())
            return;

        // Hidden rather than collapsed, so the panel keeps its layout space.
        Visibility = ShouldShow() ? Visibility.Visible : Visibility.Hidden;

        if (State == null)
            return;

        IsEnabled = State.SettingsPanelState != SettingsPanelState.Position;
        // Crop and align exclude each other: each is disabled while the other is checked. This is
        // recomputed only when the settings are updated.
        CropCheckBox.IsEnabled = !AlignCheckBox.IsChecked.GetValueOrDefault(false);
        AlignCheckBox.IsEnabled = !CropCheckBox.IsChecked.GetValueOrDefault(false);
    }

    private void Zoom100Button_Click(object sender, RoutedEventArgs e)
    {
        // 1f is 100%, matching the factor that ZoomChanged formats.
        State?.Events.SendZoomChanged(this, 1f);
    }

    private void ZoomFitButton_Click(object sender, RoutedEventArgs e)
    {
        State?.Events.SendZoomRequested(this, ZoomType.Selection);
    }

    private void AlignCheckBox_CheckedChanged(object sender, RoutedEventArgs e)
    {
        State?.Events.SendAlignmentChanged(this);
    }

    private void CropCheckBox_CheckedChanged(object sender, RoutedEventArgs e)
    {
        State?.Update.SendSettingsUpdated(UpdateType.Refresh, "");
    }

    public void ZoomChanged(float zoom)
    {
        // Math.Round rounds halves to even. A zoom of 0.125 gives 12.5 and shows 12%, while 0.335
        // shows 34%.
        int zoomPercentage = (int)Math.Round(zoom * 100);
        PercentageTextBlock.Text = $"{zoomPercentage}%";
    }
    private void CropExtendButton_Click(object sender, RoutedEventArgs e)
    {
        State?.Events.SendCropExtendRequested(this);
    }

    private void CropRetractButton_Click(object sender, RoutedEventArgs e)
    {
        State?.Events.SendCropRetractRequested(this);
    }
}
