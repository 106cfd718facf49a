/*
 * Shows a column of settings buttons. Each button toggles one settings panel in the shared state,
 * and OnSettingsUpdated redraws the column from that state: visibility, labels, button styles, the
 * changed markers against the preset, and which buttons are enabled. The constructor copies each
 * button's XAML style into a dictionary before any update replaces it, so a button can show the
 * close style while its panel is open and return to its own style afterwards. Lamp lever events
 * from the shared state refresh only the illumination warning, without a full redraw.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CtxLog;
using Scan.Controls;
using Scan.DataTypes.CustomEventArgs;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.Settings;
using Scan.State;

namespace Scan.UserControls.MainWindowPanels;

public partial class LeftPanel : IUpdatingPanel
{
    /// <summary>
    /// Backing field for State; the State setter also hooks the lamp lever event.
    /// </summary>
    private SharedState? state;
    /// <summary>
    /// Each button's style as loaded from XAML, keyed by the panel it opens; GetButtonStyle falls
    /// back to these once UpdateStyles has put the close style on a button.
    /// </summary>
    private readonly Dictionary<SettingsPanelState, Style> styleDictionary = new();
    /// <summary>
    /// Last physical lever position reported by the event; until the first event arrives it holds
    /// the enum's default value.
    /// </summary>
    private LampLeverPosition physicalLampLeverPosition;

    public LeftPanel()
    {
        InitializeComponent();
        // Needs InitializeComponent first so the buttons exist, and must read their styles before
        // any UpdateStyles call overwrites them.
        InitializeStyleDictionary();
        // State is still null here, so outside design mode this only collapses SettingsPanel.
        OnSettingsUpdated(this, EventArgs.Empty);
    }

    public SharedState? State
    {
        get => state;

        set
        {
            state = value;
            if (state is not null)
            {
                // Subscribes on every non-null assignment, so lever changes reach this panel from
                // the assigned state onward.
                state.Events.LampLeverPositionChanged += Events_LampLeverPositionChanged;
            }
        }
    }

    private void Events_LampLeverPositionChanged(object? sender, LampLeverPositionChangedEventArgs e)
    {
        if (State is null)
        {
            return;
        }

        // Remember the physical lamp lever position and re-evaluate the
        // illumination warning without triggering a full settings update.
        physicalLampLeverPosition = e.Position;
        // Refreshes only the illumination Tag against the current task; styles and changed markers
        // are left as they were.
        UpdateIlluminationWarning(State.Settings.Current.Task);
    }

    private void InitializeStyleDictionary()
    {
        styleDictionary[SettingsPanelState.Illumination] = IlluminationButton.Style;
        styleDictionary[SettingsPanelState.Resolution] = ResolutionButton.Style;
        styleDictionary[SettingsPanelState.InputSize] = InputSizeButton.Style;
        styleDictionary[SettingsPanelState.Quality] = QualityButton.Style;
        styleDictionary[SettingsPanelState.Rd] = RdButton.Style;
        styleDictionary[SettingsPanelState.ImageType] = ImageTypeButton.Style;
        styleDictionary[SettingsPanelState.Levels] = LevelsButton.Style;
        styleDictionary[SettingsPanelState.Color] = ColorButton.Style;
        styleDictionary[SettingsPanelState.SharpenSmoothen] = SharpenSmoothenButton.Style;
        styleDictionary[SettingsPanelState.RotateFlip] = RotateFlipButton.Style;
        styleDictionary[SettingsPanelState.Resize] = ResizeButton.Style;
        styleDictionary[SettingsPanelState.Output] = OutputButton.Style;
        styleDictionary[SettingsPanelState.Effect3d] = Effect3dButton.Style;
    }
    
    public void OnSettingsUpdated(object? sender, EventArgs e)
    {
        if (this.InDesignMode())
        {
            return;
        }

        // Don't make ourselves visible if none of the data is valid.
        if (State is null)
        {
            // make ourselves invisible
            SettingsPanel.Visibility = Visibility.Collapsed;
            return;
        }

        // Current holds the live task settings; preset is the baseline that UpdateIsChanged
        // compares against to mark edited buttons.
        var current = State.Settings.Current.Task;
        var preset = State.Settings.Preset.Task;

        // Show/Hide ourselves based on whether an image is open or not
        var currentTaskIsEmpty = string.IsNullOrEmpty(current.Preset);
        // Hidden only when the current task has no preset name and no file is open; either one
        // alone makes it visible.
        SettingsPanel.Visibility = currentTaskIsEmpty && !State.Data.IsFileOpen() ? Visibility.Collapsed : Visibility.Visible;

        // only show the Rd button if RD is enabled
        RdButton.Visibility = State.Settings.RD.Enabled ? Visibility.Visible : Visibility.Collapsed;


        // update text based on the state
        ResolutionButton.Content = $"{current.Scan.Resolution}";

        // The following steps are independent of each other; each sets one aspect of the buttons
        // from the same current settings.
        UpdateIlluminationWarning(current);
        
        UpdateStyles(current);

        UpdateIsChanged(current, preset, State.Settings.RD);

        UpdateOutputFileText(current.OutputFile.FileFormat);

        UpdateEnabling(current, State.Data.IsFileOpen());

        RdButton.ApplyRdColors();
    }

    private void UpdateIlluminationWarning(TaskSettings current)
    {
        // Tag is "1" when the task's lamp lever setting differs from the last reported physical
        // position and "0" when they match.
        IlluminationButton.Tag = current.Scan.Illumination.LampLeverPosition == physicalLampLeverPosition ? 
            "0" : "1";
    }

    /// <summary>
    /// Picks the close style for whichever button's panel is open and the normal style for all the
    /// others.
    /// </summary>
    public void UpdateStyles(TaskSettings current)
    {
        if (this.State == null)
        {
            return;
        }

        // update text based on the state
        IlluminationButton.Style = GetButtonStyle(State.SettingsPanelState, SettingsPanelState.Illumination);
        ResolutionButton.Style = GetButtonStyle(State.SettingsPanelState, SettingsPanelState.Resolution);

        QualityButton.Style = GetButtonStyle(State.SettingsPanelState, SettingsPanelState.Quality);
        QualityButton.Tag = GetQualityTag(current.Scan);

        InputSizeButton.Style = GetButtonStyle(State.SettingsPanelState, SettingsPanelState.InputSize);

        RdButton.Style = GetButtonStyle(State.SettingsPanelState, SettingsPanelState.Rd);

        // Unlike the plain buttons, ImageType and RotateFlip styles also show the current image
        // type or rotation.
        ImageTypeButton.Style = GetImageTypeButtonStyle(State.SettingsPanelState, current.ImageType);

        LevelsButton.Style = GetButtonStyle(State.SettingsPanelState, SettingsPanelState.Levels);

        ColorButton.Style = GetButtonStyle(State.SettingsPanelState, SettingsPanelState.Color);

        SharpenSmoothenButton.Style = GetButtonStyle(State.SettingsPanelState, SettingsPanelState.SharpenSmoothen);

        RotateFlipButton.Style = GetRotateButtonStyle(State.SettingsPanelState, current.RotateFlip.Rotation);

        ResizeButton.Style = GetButtonStyle(State.SettingsPanelState, SettingsPanelState.Resize);

        OutputButton.Style = GetButtonStyle(State.SettingsPanelState, SettingsPanelState.Output);

        Effect3dButton.Style = GetButtonStyle(State.SettingsPanelState, SettingsPanelState.Effect3d);
    }

    private void UpdateIsChanged(TaskSettings current, TaskSettings preset, RdSettings rd)
    {
        if (state is null)
        {
            return;
        }

        // update IsChanged properties
        IlluminationButton.IsSettingChanged = !current.Scan.Illumination.PresetEquals(preset.Scan.Illumination);
        ResolutionButton.IsSettingChanged = !current.Scan.ResolutionEquals(preset.Scan);
        // Quality counts as changed if the scan quality or the 16-bit save option differs from the
        // preset; the 16-bit comparison depends on whether the loaded data has 16-bit input.
        QualityButton.IsSettingChanged = !current.Scan.QualityEquals(preset.Scan) ||
                                         !current.OutputFile.SaveAs16BitEquals(preset.OutputFile, state.Data.Has16BitInput());
        InputSizeButton.IsSettingChanged = !current.Scan.InputSize.PresetEquals(preset.Scan.InputSize);
        // RD is compared with its own panel defaults, not with the preset task.
        RdButton.IsSettingChanged = !rd.IsRdPanelDefault();
        ImageTypeButton.IsSettingChanged = !(current.ImageType.Equals(preset.ImageType));
        // Levels and Color comparisons take the current image type, so the same values can count
        // as changed or unchanged depending on that type.
        LevelsButton.IsSettingChanged = !current.Levels.PresetEquals(preset.Levels, current.ImageType);
        ColorButton.IsSettingChanged = !current.Color.PresetEquals(preset.Color, current.ImageType);
        SharpenSmoothenButton.IsSettingChanged = !current.SharpenSmoothen.PresetEquals(preset.SharpenSmoothen);
        RotateFlipButton.IsSettingChanged = !current.RotateFlip.PresetEquals(preset.RotateFlip);
        ResizeButton.IsSettingChanged = !current.Resize.PresetEquals(preset.Resize);
        OutputButton.IsSettingChanged = !current.OutputFile.PresetEquals(preset.OutputFile, state.Data.Has16BitInput());
        Effect3dButton.IsSettingChanged = !current.IlluminationEffect.PresetEquals(preset.IlluminationEffect);
    }

    private void UpdateEnabling(TaskSettings current, bool isFileOpen)
    {
        // Color is usable only for colour-group image types.
        ColorButton.IsEnabled = current.ImageType.IsColorGroup();
        // While a file is open the whole dock panel is disabled, whatever the individual buttons
        // are set to.
        LeftDockPanel.IsEnabled = !isFileOpen;
        // Effect3d needs TABX illumination mode and no open file.
        Effect3dButton.IsEnabled = current.Scan.Illumination.Mode == IlluminationMode.TABX && !isFileOpen;
    }

    private Style GetButtonStyle(SettingsPanelState current, SettingsPanelState panel)
    {
        if (current == panel)
        {
            return ResourceHelper.CloseSettingButtonStyle;
        }
        else
        {
            // Throws KeyNotFoundException for any panel not registered in
            // InitializeStyleDictionary.
            return styleDictionary[panel];
        }
    }

    private static string GetQualityTag(ScanSettings current)
    {
        // For example, ScanAs16Bit true with ExposuresPerLine 2 gives the tag "2"; with
        // ScanAs16Bit false the tag is "0" whatever the exposure count.
        var mode = current.ScanAs16Bit ? current.ExposuresPerLine : 0; 
        return $"{mode}";
    }

    private static Style GetImageTypeButtonStyle(SettingsPanelState panelState, ImageType imageType)
    {
        // show the colour of the current image type, or the cross if the panel is open
        if (panelState == SettingsPanelState.ImageType)
        {
            return ResourceHelper.CloseSettingButtonStyle;
        }
        else if (imageType.IsBwGroup())
        {
            return ResourceHelper.ImageType1ButtonStyle;
        }
        else if (imageType.IsGrayscaleGroup())
        {
            return ResourceHelper.ImageType8ButtonStyle;
        }
        else if (imageType.IsColorGroup())
        {
            return ResourceHelper.ImageType24ButtonStyle;
        }
        else
        {
            // Logs the unexpected value and falls back to the colour style so the button still has
            // a style.
            Log.WriteLine(Log.Level.Error, $"Unknown image type: {imageType}");
            // return anything
            return ResourceHelper.ImageType24ButtonStyle;
        }
    }

    private static Style GetRotateButtonStyle(SettingsPanelState panelState, RotationType rotation)
    {
        // show the combined rotation if there is one, or the cross if the panel is open
        if (panelState == SettingsPanelState.RotateFlip)
        {
            return ResourceHelper.CloseSettingRadioButtonStyle;
        }
        else
        {
            // Each rotation has its own radio button style; an unknown value is logged and shown
            // as no rotation.
            switch (rotation)
            {
                case RotationType.None:
                    return ResourceHelper.Rotate0RadioButtonStyle;
                case RotationType.Right:
                    return ResourceHelper.Rotate90RadioButtonStyle;
                case RotationType.Half:
                    return ResourceHelper.Rotate180RadioButtonStyle;
                case RotationType.Left:
                    return ResourceHelper.Rotate270RadioButtonStyle;
                default:
                    Log.WriteLine(Log.Level.Error, $"Unknown rotation type: {rotation}");
                    return ResourceHelper.Rotate0RadioButtonStyle;
            }
        }
    }

    private void ChangePanelState(SettingsPanelState panelState)
    {
        if (state is null)
        {
            return;
        }

        // Toggles the panel: with Levels open, clicking Levels sets Off, while clicking Color
        // switches straight to Color.
        state.SetSettingsPanelState(state.SettingsPanelState == panelState ? SettingsPanelState.Off : panelState);

        // Broadcasts a refresh so the panels redraw, which is how this panel's own UpdateStyles
        // swaps in the close style.
        state.Update.SendSettingsUpdated(UpdateType.Refresh);
    }

    /// <summary>
    /// Chooses the appropriate button text for an output file.
    /// </summary>
    private void UpdateOutputFileText(FileFormatType format)
    {
        // updating from settings, so no need to update settings here.
        OutputButton.Content = format.ButtonText();
    }

    /// <summary>
    /// Every button handler below passes its own panel to ChangePanelState, so all of them share
    /// the same toggle behaviour.
    /// </summary>
    private void IlluminationButton_Click(object sender, RoutedEventArgs e)
    {
        ChangePanelState(SettingsPanelState.Illumination);
    }

    private void ResolutionButton_Click(object sender, RoutedEventArgs e)
    {
        ChangePanelState(SettingsPanelState.Resolution);
    }

    private void InputSizeButton_Click(object sender, RoutedEventArgs e)
    {
        ChangePanelState(SettingsPanelState.InputSize);
    }

    private void QualityButton_Click(object sender, RoutedEventArgs e)
    {
        ChangePanelState(SettingsPanelState.Quality);
    }

    private void RdButton_Click(object sender, RoutedEventArgs e)
    {
        ChangePanelState(SettingsPanelState.Rd);
    }

    private void ImageTypeButton_Click(object sender, RoutedEventArgs e)
    {
        ChangePanelState(SettingsPanelState.ImageType);
    }

    private void LevelsButton_Click(object sender, RoutedEventArgs e)
    {
        ChangePanelState(SettingsPanelState.Levels);
    }

    private void ColorButton_Click(object sender, RoutedEventArgs e)
    {
        ChangePanelState(SettingsPanelState.Color);
    }


    private void SharpenSmoothenButton_Click(object sender, RoutedEventArgs e)
    {
        ChangePanelState(SettingsPanelState.SharpenSmoothen);
    }

    private void RotateFlipButton_Click(object sender, RoutedEventArgs e)
    {
        ChangePanelState(SettingsPanelState.RotateFlip);
    }

    private void ResizeButton_Click(object sender, RoutedEventArgs e)
    {
        ChangePanelState(SettingsPanelState.Resize);
    }

    private void OutputButton_Click(object sender, RoutedEventArgs e)
    {
        ChangePanelState(SettingsPanelState.Output);
    }
    
    private void Effect3dButton_Click(object sender, RoutedEventArgs e)
    {
        ChangePanelState(SettingsPanelState.Effect3d);
    }
}
