using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.State;

namespace Scan.UserControls.MainWindowPanels;

public partial class FileActionPanel : IUpdatingPanel
{
    public SharedState? State { get; set; }

    public FileActionPanel()
    {
        InitializeComponent();
        // Outside the designer State is still null here, so this call only collapses the panel
        // until a later update runs with State assigned.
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

        // don't show if we are actually doing something
        if (State.ActionState != ActionState.Idle)
        {
            return false;
        }

        return State.Data.HasData();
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

        // enable Save if we have data and unexported changes
        var hasData = State.Data.HasData();
        // Save needs both loaded data and settings that have not been exported yet; the check is
        // told whether the input is 16-bit.
        var hasUnexportedChanges = State.Settings.HasUnexportedSettings(State.Data.Has16BitInput());
        SaveFileButton.IsEnabled = hasData && hasUnexportedChanges;

        // enable Print, Close and Delete if we have data
        PrintButton.IsEnabled = hasData;
        CloseFileButton.IsEnabled = hasData;
        DeleteFileButton.IsEnabled = hasData;

        FileInfoLabel.Text = GetFilename() + Environment.NewLine +
                             GetImageSizeText() + Environment.NewLine +
                             GetFileSizeText();
    }

    /// <summary>
    /// Get the filename of the current file, with spaces replaced by non-breaking spaces.
    /// </summary>
    private string GetFilename()
    {
        if (State is null)
        {
            return "";
        }

        // Non-breaking spaces stop the label from wrapping the file name at its spaces, so the
        // name stays on its own line above the size lines.
        return Path.GetFileName(State.Settings.Temporary.CurrentFile.Path).Replace(" ", "\u00A0");
    }

    /// <summary>
    /// Get the image size text.
    /// </summary>
    private string GetImageSizeText()
    {
        if (State is null)
        {
            return "";
        }

        var res = State.Settings.ExportedCurrent.Task.Scan.Resolution;
        var units = State.Settings.System.Units;
        // Pixel counts are scaled by 1200 / resolution before unit conversion, e.g. 2400 px at
        // resolution 600 gives 4800. The product is float, so a zero resolution gives infinity
        // rather than an exception.
        var width = UnitsHelper.ToUnits(1200f * State.Settings.Temporary.CurrentFile.Width / res, units);
        var height = UnitsHelper.ToUnits(1200f * State.Settings.Temporary.CurrentFile.Height / res, units);

        return units.FormatSize2D(width, height);
    }

    /// <summary>
    /// Get the file size text.
    /// </summary>
    private string GetFileSizeText()
    {
        if (State is null)
        {
            return "";
        }

        return State.Settings.Temporary.CurrentFile.SizeMb.MbToText();
    }

    private void SaveFileButton_Click(object sender, RoutedEventArgs e)
    {
        if (State is null)
        {
            return;
        }

        // Any open settings panel is closed before the save event goes out, so handlers see the
        // panel state already Off.
        State.SetSettingsPanelState(SettingsPanelState.Off);
        State.Events.SendSavePressed(this);
    }

    private void PrintButton_Click(object sender, RoutedEventArgs e)
    {
        if (State is null)
        {
            return;
        }

        State.Events.SendPrintPressed(this);
    }

    private void EmailButton_Click(object sender, RoutedEventArgs e)
    {
        if (State is null)
        {
            return;
        }

        State.Events.SendEmailPressed(this);
    }

    private void CloseFileButton_Click(object sender, RoutedEventArgs e)
    {
        if (State is null)
        {
            return;
        }

        State.Events.SendCloseImagePressed(this);
    }

    private void DeleteFileButton_Click(object sender, RoutedEventArgs e)
    {
        if (State is null)
        {
            return;
        }

        // As with Save, the settings panel is closed before the delete event is sent.
        State.SetSettingsPanelState(SettingsPanelState.Off);
        State.Events.SendDeleteFilePressed(this);
    }
}
