using System;
using System.Windows;
using System.Windows.Controls;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.State;

namespace Scan.UserControls.MainWindowPanels;

public partial class HistoryPanel : IUpdatingPanel
{
    public SharedState? State { get; set; }

    public HistoryPanel()
    {
        InitializeComponent();
        // State is unset here, so outside the designer the panel starts collapsed.
        OnSettingsUpdated(this, EventArgs.Empty);
    }

    /// <summary>
    /// Decide whether the panel should be shown.
    /// </summary>
    /// <returns>True if the panel should be shown, false if not.</returns>
    public bool ShouldShow()
    {
        if (State is null)
        {
            return false;
        }

        // Shown when the current task names a preset or a file is open, even if there is nothing
        // to undo or redo.
        return !string.IsNullOrEmpty(State.Settings.Current.Task.Preset) || State.Data.IsFileOpen();
    }

    /// <summary>
    /// Update the enabling and visibility of items on the panel.
    /// </summary>
    public void OnSettingsUpdated(object? sender, EventArgs e)
    {
        if (this.InDesignMode())
        {
            return;
        }

        // set ourselves visibile/invisible
        Visibility = ShouldShow() ? Visibility.Visible : Visibility.Collapsed;

        if (State is null)
        {
            return;
        }

        // disable ourselves if the focus is in the Position panel
        IsEnabled = State.SettingsPanelState != SettingsPanelState.Position;

        // set Undo and Redo enable states
        UndoButton.IsEnabled = State.History.HasUndo;
        RedoButton.IsEnabled = State.History.HasRedo;
    }

    private void UndoButton_Click(object sender, RoutedEventArgs e)
    {
        // Without State the click does nothing.
        State?.Events.SendHistoryEvent(this, HistoryEventType.Undo);
    }

    private void RedoButton_Click(object sender, RoutedEventArgs e)
    {
        State?.Events.SendHistoryEvent(this, HistoryEventType.Redo);
    }
}
