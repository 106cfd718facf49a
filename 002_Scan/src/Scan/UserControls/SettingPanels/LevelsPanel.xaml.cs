/*
 * Shows the levels part of the shared task settings in a row of setting controls and writes the
 * user's edits back into the current settings. OnSettingsUpdated loads each control with the
 * preset value as its default and the current value as its shown value, then runs
 * UpdateVisibilityAndEnabling to show only the rows that fit the current image type. Each change
 * handler compares the control with the stored setting. Only when they differ does it store the
 * new value and send a settings-updated notice that names the changed LevelsSettings property.
 * State is set from outside after construction, and until then every handler and the refresh
 * return without doing anything.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CtxLog;
using Scan.DataTypes;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.Settings;
using Scan.State;
using Scan.UserControls.MainWindowPanels;

namespace Scan.UserControls.SettingPanels;

/// <summary>
/// Interaction logic for LevelsPanel.xaml
/// </summary>
public partial class LevelsPanel : UserControl, IUpdatingPanel
{
    /// <summary>
    /// Shared settings and update hub for this panel, assigned by the owner after construction;
    /// every method here checks it for null first, so the panel stays inert until it is set.
    /// </summary>
    public SharedState State { get; set; }

    public LevelsPanel()
    {
        InitializeComponent();

        // At construction State is still null, so this call returns at once; the controls receive
        // real values only when OnSettingsUpdated runs again after State has been assigned.
        OnSettingsUpdated(this, EventArgs.Empty);
    }

    public void OnSettingsUpdated(object sender, EventArgs e)
    {
        // In the designer there is no live settings state to read, so nothing is loaded.
        if(this.InDesignMode())
            return;

        if(State == null)
            return;

        // Preset values become each control's default and current values become its shown value,
        // so a control can tell when it differs from the preset.
        LevelsSettings presetSettings = State.Settings.Preset.Task.Levels;
        LevelsSettings currentSettings = State.Settings.Current.Task.Levels;
        // Each integer control gets its allowed range from SettingsHelper and a step of 1, so
        // these settings only ever hold whole numbers inside those bounds.
        ContrastControl.InitAsInt(new SettingControlOptionsAsInt { Default = presetSettings.Contrast, Value = currentSettings.Contrast, Min = SettingsHelper.ContrastMin, Max = SettingsHelper.ContrastMax, Inc = 1 });
        BrightnessControl.InitAsInt(new SettingControlOptionsAsInt { Default = presetSettings.Brightness, Value = currentSettings.Brightness, Min = SettingsHelper.BrightnessMin, Max = SettingsHelper.BrightnessMax, Inc = 1 });
        BwAdaptiveLevel2006Control.InitAsInt(new SettingControlOptionsAsInt { Default = presetSettings.BwAdaptiveLevel2006, Value = currentSettings.BwAdaptiveLevel2006, Min = SettingsHelper.BwAdaptiveLevel2006Min, Max = SettingsHelper.BwAdaptiveLevel2006Max, Inc = 1 });
        BwAdaptiveLevel2012Control.InitAsInt(new SettingControlOptionsAsInt { Default = presetSettings.BwAdaptiveLevel2012, Value = currentSettings.BwAdaptiveLevel2012, Min = SettingsHelper.BwAdaptiveLevel2012Min, Max = SettingsHelper.BwAdaptiveLevel2012Max, Inc = 1 });
        BwThresholdControl.InitAsInt(new SettingControlOptionsAsInt { Default = presetSettings.BwThreshold, Value = currentSettings.BwThreshold, Min = SettingsHelper.BwThresholdMin, Max = SettingsHelper.BwThresholdMax, Inc = 1 });
            
        DespeckleControl.InitAsInt(new SettingControlOptionsAsInt { Default = presetSettings.Despeckle, Value = currentSettings.Despeckle, Min = SettingsHelper.DespeckleMin, Max = SettingsHelper.DespeckleMax, Inc = 1 });
        HolefillControl.InitAsInt(new SettingControlOptionsAsInt { Default = presetSettings.Holefill, Value = currentSettings.Holefill, Min = SettingsHelper.HolefillMin, Max = SettingsHelper.HolefillMax, Inc = 1 });
            
        // Gamma is the only non-integer setting here: it moves in steps of 0.1 and shows one
        // decimal place.
        GammaControl.Init(new SettingControlOptions { Default = presetSettings.Gamma, Value = currentSettings.Gamma, Min = SettingsHelper.GammaMin, Max = SettingsHelper.GammaMax, Inc = 0.1, Decimals = 1 });
        // The second options object carries the setting's auto flag, with its current value and
        // preset default, alongside the numeric value.
        WhitePointControl.InitAsInt(new SettingControlOptionsAsInt { Default = presetSettings.WhitePoint, Value = currentSettings.WhitePoint, Min = SettingsHelper.WhitePointMin, Max = SettingsHelper.WhitePointMax, Inc = 1 }, new SettingControlAutoOptions { Value = currentSettings.AutoWhitePoint, Default = presetSettings.AutoWhitePoint });
        BlackPointControl.InitAsInt(new SettingControlOptionsAsInt { Default = presetSettings.BlackPoint, Value = currentSettings.BlackPoint, Min = SettingsHelper.BlackPointMin, Max = SettingsHelper.BlackPointMax, Inc = 1 }, new SettingControlAutoOptions { Value = currentSettings.AutoBlackPoint, Default = presetSettings.AutoBlackPoint });
        EnhanceWhiteControl.InitAsInt(new SettingControlOptionsAsInt { Default = presetSettings.EnhanceWhite, Value = currentSettings.EnhanceWhite, Min = SettingsHelper.EnhanceWhiteMin, Max = SettingsHelper.EnhanceWhiteMax, Inc = 1 }, new SettingControlAutoOptions { Value = currentSettings.AutoEnhanceWhite, Default = presetSettings.AutoEnhanceWhite });
        EnhanceBlackControl.InitAsInt(new SettingControlOptionsAsInt { Default = presetSettings.EnhanceBlack, Value = currentSettings.EnhanceBlack, Min = SettingsHelper.EnhanceBlackMin, Max = SettingsHelper.EnhanceBlackMax, Inc = 1 }, new SettingControlAutoOptions { Value = currentSettings.AutoEnhanceBlack, Default = presetSettings.AutoEnhanceBlack });

        // The invert flag has no setting control, so the checkbox is set directly from the current
        // value.
        NegativeOriginalCheckBox.IsChecked = currentSettings.Invert;
        // Visibility depends on the image type and the reset button depends on Invert, so both are
        // refreshed after every reload.
        UpdateVisibilityAndEnabling();
    }

    #region UI Event Handlers

    private void ContrastControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Double> e)
    {
        if(State == null)
            return;

        // The equality check means a control that already shows the stored value sends no notice,
        // for example when OnSettingsUpdated writes the stored value back into it.
        if(State.Settings.Current.Task.Levels.Contrast == ContrastControl.ValueAsInt)
            return;

        State.Settings.Current.Task.Levels.Contrast = ContrastControl.ValueAsInt;
        // The property name tells listeners which single setting changed, rather than signalling a
        // reload of everything.
        State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(LevelsSettings.Contrast));
    }

    private void BrightnessControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Double> e)
    {
        if(State == null)
            return;

        if(State.Settings.Current.Task.Levels.Brightness == BrightnessControl.ValueAsInt)
            return;

        State.Settings.Current.Task.Levels.Brightness = BrightnessControl.ValueAsInt;
        State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(LevelsSettings.Brightness));
    }

    private void BwAdaptiveLevel2006Control_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Double> e)
    {
        if(State == null)
            return;

        if(State.Settings.Current.Task.Levels.BwAdaptiveLevel2006 == BwAdaptiveLevel2006Control.ValueAsInt)
            return;

        State.Settings.Current.Task.Levels.BwAdaptiveLevel2006 = BwAdaptiveLevel2006Control.ValueAsInt;
        State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(LevelsSettings.BwAdaptiveLevel2006));
    }

    private void BwAdaptiveLevel2012Control_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Double> e)
    {
        if(State == null)
            return;

        if(State.Settings.Current.Task.Levels.BwAdaptiveLevel2012 == BwAdaptiveLevel2012Control.ValueAsInt)
            return;

        State.Settings.Current.Task.Levels.BwAdaptiveLevel2012 = BwAdaptiveLevel2012Control.ValueAsInt;
        State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(LevelsSettings.BwAdaptiveLevel2012));
    }

    private void BwThresholdControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Double> e)
    {
        if(State == null)
            return;

        if(State.Settings.Current.Task.Levels.BwThreshold == BwThresholdControl.ValueAsInt)
            return;

        State.Settings.Current.Task.Levels.BwThreshold = BwThresholdControl.ValueAsInt;
        State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(LevelsSettings.BwThreshold));
    }

    private void DespeckleControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Double> e)
    {
        if(State == null)
            return;

        if(State.Settings.Current.Task.Levels.Despeckle == DespeckleControl.ValueAsInt)
            return;

        State.Settings.Current.Task.Levels.Despeckle = DespeckleControl.ValueAsInt;
        State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(LevelsSettings.Despeckle));
    }

    private void HolefillControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Double> e)
    {
        if(State == null)
            return;

        if(State.Settings.Current.Task.Levels.Holefill == HolefillControl.ValueAsInt)
            return;

        State.Settings.Current.Task.Levels.Holefill = HolefillControl.ValueAsInt;
        State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(LevelsSettings.Holefill));
    }

    private void GammaControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Double> e)
    {
        if(State == null)
            return;

        // Gamma is a double, so a tolerance is used instead of ==; for example 1.0 stored and
        // 1.0000001 shown count as equal, and no update is sent.
        if(Math.Abs(State.Settings.Current.Task.Levels.Gamma - GammaControl.Value) < 0.000001)
            return;

        State.Settings.Current.Task.Levels.Gamma = GammaControl.Value;
        State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(LevelsSettings.Gamma));
    }

    private void WhitePointControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Double> e)
    {
        if(State == null)
            return;

        // if the whitepoint is now less than the blackpoint
        if(WhitePointControl.ValueAsInt <= BlackPointControl.ValueAsInt)
        {
            // The white point must stay above the black point. For example, with black at 40,
            // choosing white 40 pushes the control to 41 and returns without storing anything. The
            // stored setting changes only if that assignment raises this handler again, and the
            // second pass then finds 41 > 40 and stores it.
            WhitePointControl.ValueAsInt = BlackPointControl.ValueAsInt + 1;
            return;
        }

        // Reached only when the white point is strictly above the black point, so the stored white
        // point never goes down to the black point through this handler.
        if(State.Settings.Current.Task.Levels.WhitePoint == WhitePointControl.ValueAsInt)
            return;

        State.Settings.Current.Task.Levels.WhitePoint = WhitePointControl.ValueAsInt;
        State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(LevelsSettings.WhitePoint));
    }

    private void WhitePointControl_AutoChanged(object sender, RoutedEventArgs e)
    {
        if(State == null)
            return;

        // The auto flag is stored on its own, separately from the numeric white point, so
        // switching auto on or off leaves the numeric value as it was.
        if(State.Settings.Current.Task.Levels.AutoWhitePoint == WhitePointControl.AutoValue)
            return;

        State.Settings.Current.Task.Levels.AutoWhitePoint = WhitePointControl.AutoValue;
        State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(LevelsSettings.AutoWhitePoint));
    }

    private void BlackPointControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Double> e)
    {
        if(State == null)
            return;

        // if the blackpoint is now greater than the whitepoint
        if(WhitePointControl.ValueAsInt <= BlackPointControl.ValueAsInt)
        {
            // This is the mirror of the white point rule. For example, with white at 200, choosing
            // black 205 pulls the control back to 199 and returns without storing anything.
            BlackPointControl.ValueAsInt = WhitePointControl.ValueAsInt - 1;
            return;
        }

        if(State.Settings.Current.Task.Levels.BlackPoint == BlackPointControl.ValueAsInt)
            return;

        State.Settings.Current.Task.Levels.BlackPoint = BlackPointControl.ValueAsInt;
        State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(LevelsSettings.BlackPoint));
    }

    private void BlackPointControl_AutoChanged(object sender, RoutedEventArgs e)
    {
        if(State == null)
            return;

        // The auto black point flag follows the same compare-then-store pattern as the other auto
        // flags, with its own notice name.
        if(State.Settings.Current.Task.Levels.AutoBlackPoint == BlackPointControl.AutoValue)
            return;

        State.Settings.Current.Task.Levels.AutoBlackPoint = BlackPointControl.AutoValue;
        State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(LevelsSettings.AutoBlackPoint));
    }

    private void EnhanceWhiteControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Double> e)
    {
        if(State == null)
            return;

        // The enhance white amount and its auto flag are stored by separate handlers and sent as
        // separate notices.
        if(State.Settings.Current.Task.Levels.EnhanceWhite == EnhanceWhiteControl.ValueAsInt)
            return;

        State.Settings.Current.Task.Levels.EnhanceWhite = EnhanceWhiteControl.ValueAsInt;
        State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(LevelsSettings.EnhanceWhite));
    }

    private void EnhanceWhiteControl_AutoChanged(object sender, RoutedEventArgs e)
    {
        if(State == null)
            return;

        if(State.Settings.Current.Task.Levels.AutoEnhanceWhite == EnhanceWhiteControl.AutoValue)
            return;

        State.Settings.Current.Task.Levels.AutoEnhanceWhite = EnhanceWhiteControl.AutoValue;
        State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(LevelsSettings.AutoEnhanceWhite));
    }

    private void EnhanceBlackControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Double> e)
    {
        if(State == null)
            return;

        // The enhance black amount follows the same compare-then-store rule as the other integer
        // controls.
        if(State.Settings.Current.Task.Levels.EnhanceBlack == EnhanceBlackControl.ValueAsInt)
            return;

        State.Settings.Current.Task.Levels.EnhanceBlack = EnhanceBlackControl.ValueAsInt;
        State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(LevelsSettings.EnhanceBlack));
    }

    private void EnhanceBlackControl_AutoChanged(object sender, RoutedEventArgs e)
    {
        if(State == null)
            return;

        if(State.Settings.Current.Task.Levels.AutoEnhanceBlack == EnhanceBlackControl.AutoValue)
            return;

        State.Settings.Current.Task.Levels.AutoEnhanceBlack = EnhanceBlackControl.AutoValue;
        State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(LevelsSettings.AutoEnhanceBlack));
    }

    private void NegativeOriginalCheckBox_CheckedChanged(object sender, RoutedEventArgs e)
    {
        if(State == null)
            return;

        // IsChecked is a nullable bool, so an indeterminate checkbox is treated as not inverted.
        Boolean newValue = NegativeOriginalCheckBox.IsChecked ?? false;
        if(State.Settings.Current.Task.Levels.Invert == newValue)
            return;

        State.Settings.Current.Task.Levels.Invert = newValue;
        State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(LevelsSettings.Invert));
    }

    private void ResetNegativeOriginalButton_Click(object sender, RoutedEventArgs e)
    {
        if(State == null)
            return;

        // This handler changes only the stored setting to the preset value; it does not touch the
        // checkbox or the button's enabled state, which follow only when OnSettingsUpdated runs
        // again.
        if(State.Settings.Current.Task.Levels.Invert == State.Settings.Preset.Task.Levels.Invert)
            return;

        State.Settings.Current.Task.Levels.Invert = State.Settings.Preset.Task.Levels.Invert;
        State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(LevelsSettings.Invert));
    }

    #endregion UI Event Handlers

    #region Private Methods

    /// <summary>
    /// Update the visibility and enabling of settings controls
    /// </summary>
    private void UpdateVisibilityAndEnabling()
    {
        // Both the image type and the preset comparison come from State, so nothing can be worked
        // out before it is set.
        if(State == null)
            return;

        // Visibility follows the current task's image type, so changing the image type only shows
        // up here after a reload.
        UpdateBrightnessVisibility(State.Settings.Current.Task.ImageType);
        UpdateDespeckleHolefillVisibility(State.Settings.Current.Task.ImageType);

        // The reset button is enabled only while the current invert flag differs from the preset,
        // so clicking it can never be a no-op while it is enabled.
        ResetNegativeOriginalButton.IsEnabled = State.Settings.Current.Task.Levels.Invert != State.Settings.Preset.Task.Levels.Invert;
    }

    /// <summary>
    /// Update the visibility of brightness settings controls
    /// </summary>
    /// <param name="imageType">current image type setting</param>
    private void UpdateBrightnessVisibility(ImageType imageType)
    {
        // All four rows start hidden, and each image type turns on exactly one of them.
        Boolean visibleBrightness = false;
        Boolean visibleDefaultBwLevel = false;
        Boolean visibleAdaptiveBwLevel = false;
        Boolean visibleBwThreshold = false;
        // Colour, indexed colour and grayscale show brightness. Each adaptive black-and-white mode
        // shows its own level row, and error-diffused and threshold modes share the threshold row.
        switch(imageType)
        {
            case ImageType.Color:
            case ImageType.ColorIndexed:
            case ImageType.Grayscale:
                visibleBrightness = true;
                break;

            case ImageType.BwAdaptive2006:
                visibleDefaultBwLevel = true;
                break;

            case ImageType.BwAdaptive2012:
                visibleAdaptiveBwLevel = true;
                break;

            case ImageType.BwErrorDiffused:
            case ImageType.BwThreshold:
                visibleBwThreshold = true;
                break;

            // An unrecognised image type is logged as an error and then treated like Color, so the
            // brightness row is still shown rather than leaving all four hidden.
            default:
                Log.WriteLine(Log.Level.Error, $"Unknown image type: {imageType}");
                goto case ImageType.Color;
        }

        // Collapsed rather than Hidden makes the margin, label and control take no layout space,
        // so the visible rows close up without gaps.
        BrightnessMargin.Visibility = visibleBrightness ? Visibility.Visible : Visibility.Collapsed;
        BrightnessLabel.Visibility = visibleBrightness ? Visibility.Visible : Visibility.Collapsed;
        BrightnessControl.Visibility = visibleBrightness ? Visibility.Visible : Visibility.Collapsed;

        BwAdaptiveLevel2006Margin.Visibility = visibleDefaultBwLevel ? Visibility.Visible : Visibility.Collapsed;
        BwAdaptiveLevel2006Label.Visibility = visibleDefaultBwLevel ? Visibility.Visible : Visibility.Collapsed;
        BwAdaptiveLevel2006Control.Visibility = visibleDefaultBwLevel ? Visibility.Visible : Visibility.Collapsed;

        BwAdaptiveLevel2012Margin.Visibility = visibleAdaptiveBwLevel ? Visibility.Visible : Visibility.Collapsed;
        BwAdaptiveLevel2012Label.Visibility = visibleAdaptiveBwLevel ? Visibility.Visible : Visibility.Collapsed;
        BwAdaptiveLevel2012Control.Visibility = visibleAdaptiveBwLevel ? Visibility.Visible : Visibility.Collapsed;

        BwThresholdMargin.Visibility = visibleBwThreshold ? Visibility.Visible : Visibility.Collapsed;
        BwThresholdLabel.Visibility = visibleBwThreshold ? Visibility.Visible : Visibility.Collapsed;
        BwThresholdControl.Visibility = visibleBwThreshold ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// Update the visibility of despeckle/holefill settings controls
    /// </summary>
    /// <param name="imageType">current active image type</param>
    private void UpdateDespeckleHolefillVisibility(ImageType imageType)
    {
        // Despeckle and hole fill are shown together, and only for image types that IsBwGroup
        // reports as black-and-white.
        Boolean bwGroup = imageType.IsBwGroup();

        // The margin, label and control of each row are switched together so a row is never partly
        // visible.
        DespeckleMargin.Visibility = bwGroup ? Visibility.Visible : Visibility.Collapsed;
        DespeckleLabel.Visibility = bwGroup ? Visibility.Visible : Visibility.Collapsed;
        DespeckleControl.Visibility = bwGroup ? Visibility.Visible : Visibility.Collapsed;

        HolefillMargin.Visibility = bwGroup ? Visibility.Visible : Visibility.Collapsed;
        HolefillLabel.Visibility = bwGroup ? Visibility.Visible : Visibility.Collapsed;
        HolefillControl.Visibility = bwGroup ? Visibility.Visible : Visibility.Collapsed;
    }

    #endregion Private Methods
}
