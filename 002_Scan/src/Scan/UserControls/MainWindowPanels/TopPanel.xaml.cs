/*
 * The top bar of the main window. It passes the shared state to four child panels, forwards
 * settings updates to them, and offers a close drop-down. Each drop-down entry carries an enum
 * value. Choosing one either minimizes the main window or raises the close, sleep or shutdown
 * event, and the selection is then cleared. Whether a file is open decides whether the preset
 * panel or the close-file button is shown.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CtxLog;
using Scan.DataTypes;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Properties;
using Scan.State;

namespace Scan.UserControls.MainWindowPanels;

public partial class TopPanel : IUpdatingPanel
{
    /// <summary>
    /// These values are stored as ints in the CloseEntries items and matched back to actions in
    /// CloseComboBox_DropDownClosed.
    /// </summary>
    private enum SpecialCloseEntry
    {
        Minimize = -10,
        Close = -20,
        Sleep = -30,
        ShutDown = -40
    }

    private SharedState? state;

    public TopPanel()
    {
        InitializeComponent();

        // Bindings such as CloseEntries resolve against this control.
        DataContext = this;

        // This runs before State is set. The children update, the combo box is disabled because
        // state is null, and the method returns early.
        OnSettingsUpdated(this, EventArgs.Empty);
        UpdateCloseEntries();
    }

    public SharedState? State
    {
        get => state;
        set
        {
            // The setter does not refresh anything. Visibility and enabled states stay as they
            // were until the next OnSettingsUpdated.
            state = value;
            PresetPanel.State = state;
            HistoryPanel.State = state;
            FileActionPanel.State = state;
            SystemActionPanel.State = state;
        }
    }

    public ObservableCollection<ValueTextEntry<int>> CloseEntries { get; } = [];

    private void UpdateCloseEntries()
    {
        // The entry texts come from localized resources.
        CloseEntries.SetRange(
        [
            new ValueTextEntry<int> { Value = (int)SpecialCloseEntry.Minimize, Text = Properties.Resources.TopPanel_MinimizeEntry },
            new ValueTextEntry<int> { Value = (int)SpecialCloseEntry.Close, Text = Properties.Resources.Button_Exit },
            new ValueTextEntry<int> { Value = (int)SpecialCloseEntry.Sleep, Text = Properties.Resources.Button_Sleep },
            new ValueTextEntry<int> { Value = (int)SpecialCloseEntry.ShutDown, Text = Properties.Resources.Button_ShutDown }
        ]);
    }

    /// <summary>
    /// This is async void so it can serve as an event handler. The children are updated
    /// synchronously first, then the await runs. ConfigureAwait(true) resumes on the UI context so
    /// that control properties can be set afterwards.
    /// </summary>
    public async void OnSettingsUpdated(object sender, EventArgs e)
    {
        PresetPanel.OnSettingsUpdated(sender, e);
        HistoryPanel.OnSettingsUpdated(sender, e);
        FileActionPanel.OnSettingsUpdated(sender, e);
        SystemActionPanel.OnSettingsUpdated(sender, e);

        // Short-circuits: with no state there is no await and the combo box is disabled.
        CloseComboBox.IsEnabled = state != null && await state.ActionState.ShouldEnableMainWindow(state.Scanner, state.StopPressed)
                                                                  .ConfigureAwait(true);

        // Re-reads the field after the await. The following lines then use whatever state is
        // current at that point.
        if (state == null)
            return;

        // Hidden rather than collapsed, so the preset panel keeps its layout space while a file is
        // open.
        PresetPanel.Visibility = state.Data.IsFileOpen() ? Visibility.Hidden : Visibility.Visible;
        CloseFileButton.Visibility = state.Data.IsFileOpen() ? Visibility.Visible : Visibility.Hidden;
        // Disabled while the settings panel is in the Position state.
        CloseFileButton.IsEnabled = state.SettingsPanelState != SettingsPanelState.Position;
    }

    private void CloseComboBox_DropDownClosed(object sender, EventArgs e)
    {
        // A null or non-int SelectedValue, as when the list closes with no choice, returns without
        // acting.
        if (CloseComboBox.SelectedValue is not int value)
            return;

        switch (value)
        {
            case (int)SpecialCloseEntry.Minimize:
                Minimize();
                break;

            case (int)SpecialCloseEntry.Close:
                CloseProgram();
                break;

            case (int)SpecialCloseEntry.Sleep:
                Sleep();
                break;

            case (int)SpecialCloseEntry.ShutDown:
                ShutDown();
                break;

            default:
                Log.WriteLine(Log.Level.Warning, $"Unknown value: {value}");
                break;
        }

        // DropDownClosed fires on every closing. Clearing the selection stops a later close
        // without a choice from repeating the last action.
        CloseComboBox.SelectedIndex = -1;
    }

    private static void Minimize()
    {
        // Acts on the application's main window, which may not be the window hosting this panel.
        Application.Current.MainWindow.WindowState = WindowState.Minimized;
    }

    private void CloseProgram()
    {
        State?.Events.SendCloseProgramPressed(this);
    }

    private void Sleep()
    {
        State?.Events.SendSleepPressed(this);
    }

    private void ShutDown()
    {
        State?.Events.SendShutDownPressed(this);
    }

    private void CloseFileButton_Click(object sender, RoutedEventArgs e)
    {
        State?.Events.SendCloseImagePressed(this);
    }
}
