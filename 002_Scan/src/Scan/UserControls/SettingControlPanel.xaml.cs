/*
 * Combines a slider, an optional auto checkbox, a value label and a reset button into one setting
 * editor. Callers configure it through Init or InitAsInt, which first apply the auto options and
 * then set the range, step, default and current value. Update then derives enabling, the label
 * text, and whether the current state differs from its default. Slider, checkbox and reset actions
 * each rerun Update or change the slider before raising ValueChanged, AutoChanged or ResetClick.
 */
using TELSALIA.Logic.OS;
using Scan.DataTypes;
using Scan.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Scan.UserControls;

public partial class SettingControlPanel
{
    public event EventHandler<RoutedPropertyChangedEventArgs<double>> ValueChanged;
    public event EventHandler<RoutedEventArgs> AutoChanged;
    public event EventHandler<RoutedEventArgs> ResetClick;

    public double Default { get; private set; }
    public bool DefaultAuto { get; private set; }
    public int Decimals { get; private set; }
    public double Value { get => this.SettingSlider.Value; set => this.SettingSlider.Value = value; }
    /// <summary>
    /// Convert.ToInt32 rounds to the nearest integer with ties to even, so 2.5 reads as 2 and 3.5
    /// as 4.
    /// </summary>
    public int ValueAsInt { get => Convert.ToInt32(this.Value); set => this.Value = value; }
    public bool AutoValue => this.AutoCheckBox.IsChecked.GetValueOrDefault(defaultValue: false);

    public SettingControlPanel()
    {
        this.InitializeComponent();
        // Before any Init call, Default is 0 and DefaultAuto is false.
        this.Update();
    }

    public void InitAsInt(SettingControlOptionsAsInt options, SettingControlAutoOptions? autoOptions = null)
    {
        this.Init(autoOptions);
        this.Decimals = 0;
        this.Default = options.Default;
        this.SettingSlider.Minimum = options.Min;
        this.SettingSlider.Maximum = options.Max;
        // Small and large steps and tick spacing all use Inc, so each keyboard or click step moves
        // by one increment.
        this.SettingSlider.SmallChange = options.Inc;
        this.SettingSlider.LargeChange = options.Inc;
        this.SettingSlider.TickFrequency = options.Inc;
        // Update is still called explicitly afterwards, because assigning an unchanged value
        // raises no ValueChanged while Default or Decimals may have changed.
        this.SettingSlider.Value = options.Value;

        this.Update();
    }

    public void Init(SettingControlOptions options, SettingControlAutoOptions? autoOptions = null)
    {
        this.Init(autoOptions);
        this.Decimals = options.Decimals;
        this.Default = options.Default;
        this.SettingSlider.Minimum = options.Min;
        this.SettingSlider.Maximum = options.Max;
        this.SettingSlider.SmallChange = options.Inc;
        this.SettingSlider.LargeChange = options.Inc;
        this.SettingSlider.TickFrequency = options.Inc;
        this.SettingSlider.Value = options.Value;

        this.Update();
    }

    private void Init(SettingControlAutoOptions? autoOptions)
    {
        // Without auto options the checkbox row is hidden and DefaultAuto is false, so a reset
        // then restores only the slider.
        this.AutoStackPanel.Visibility = autoOptions.HasValue ? Visibility.Visible : Visibility.Collapsed;
        if (autoOptions.HasValue)
        {
            this.AutoCheckBox.IsChecked = autoOptions.Value.Value;
            this.DefaultAuto = autoOptions.Value.Default;
        }
        else
        {
            this.DefaultAuto = false;
        }
    }

    private void ResetButton_Click(object sender, RoutedEventArgs e)
    {
        // IsVisible is false when the auto row is collapsed, and the checkbox is then left
        // untouched.
        if (this.AutoCheckBox.IsVisible)
        {
            this.AutoCheckBox.IsChecked = this.DefaultAuto;
        }

        this.SettingSlider.Value = this.Default;
        // Fires after both values are restored, so handlers see the reset state.
        this.ResetClick?.Invoke(this, e);
    }

    private void SettingSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        this.Update();
        this.ValueChanged?.Invoke(this, e);
    }

    private void Update()
    {
        // The state equals the default when the auto state matches DefaultAuto and, unless the
        // default is auto, the slider is within 1e-6 of Default. For example, Default 5 with value
        // 5.0000001 counts as unchanged.
        bool isDefault = this.DefaultAuto == this.AutoValue && (this.DefaultAuto || Math.Abs(this.SettingSlider.Value - this.Default) < 0.000001);
        bool sliderEnabled = this.IsEnabled && !this.AutoValue;
        this.SettingSlider.IsEnabled = sliderEnabled;
        this.SettingLabel.IsEnabled = sliderEnabled;
        this.SettingLabel.IsSettingChanged = !isDefault;
        // In auto mode, or when the control is disabled, the label shows "---" instead of the
        // value formatted to Decimals places.
        this.SettingLabel.Content = sliderEnabled ? this.SettingSlider.Value.ToString($"N{this.Decimals}", Culture.UICulture) : "---";
        this.ResetButton.IsEnabled = !isDefault;
    }

    private void AutoCheckBox_CheckedChanged(object sender, RoutedEventArgs e)
    {
        this.Update();
        this.AutoChanged?.Invoke(this, e);
    }
    /// <summary>
    /// Re-derives slider enabling when the whole control is enabled or disabled.
    /// </summary>
    private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e) => this.Update();
}
