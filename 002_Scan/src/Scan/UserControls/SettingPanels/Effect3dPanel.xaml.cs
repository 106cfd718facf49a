/*
 * Keeps a slider and label showing the current task's 3D illumination effect in step with the
 * shared settings, and writes user changes back to them. OnSettingsUpdated reads the current and
 * preset values, shows the current one, marks the label and enables the reset button when the two
 * differ, then sets the slider's range and position. Moving the slider or clicking reset stores a
 * new value in State.Settings.Current and sends a settings update tagged "Effect3D". Nothing
 * happens until State is assigned.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.State;

namespace Scan.UserControls.SettingPanels
{
    /// <summary>
    /// Interaction logic for Effect3dPanel.xaml
    /// </summary>
    public partial class Effect3dPanel : UserControl
    {
        public Effect3dPanel()
        {
            InitializeComponent();
            // State has no initializer, so this call normally returns at the null check and only
            // runs its body if State is later set and the method is called again.
            OnSettingsUpdated(this, EventArgs.Empty);
        }

        public SharedState State { get; set; }

        public void OnSettingsUpdated(object sender, EventArgs e)
        {
            if (this.InDesignMode())
            {
                return;
            }

            if (this.State == null)
            {
                return;
            }

            var presetIllumination = State.Settings.Preset.Task.IlluminationEffect;
            var currentIllumination = State.Settings.Current.Task.IlluminationEffect;

            bool isSettingChanged = currentIllumination.Effect3D != presetIllumination.Effect3D;
            EffectLabel.Content = $"{currentIllumination.Effect3D}";
            EffectLabel.IsSettingChanged = isSettingChanged;
            EffectResetButton.IsEnabled = isSettingChanged;

            // The range is set before the value so the new value is not clamped to the old bounds;
            // a current value outside the range is still clamped by the slider.
            EffectSlider.Minimum = SettingsHelper.Effect3dMin;
            EffectSlider.Maximum = SettingsHelper.Effect3dMax;
            EffectSlider.SmallChange = 1;
            EffectSlider.LargeChange = 1;
            // Setting the value raises ValueChanged, but the handler sees the value already equals
            // Current and sends nothing.
            EffectValueAsInt = currentIllumination.Effect3D;
        }

        private int EffectValueAsInt
        {
            // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
            // neighbour: 3.6 gives 4, 2.5 gives 2.
            get { return Convert.ToInt32(EffectSlider.Value); }
            set { EffectSlider.Value = value; }
        }

        // Called when user clicks reset button
        private void EffectResetButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.State == null)
            {
                return;
            }

            this.State.Settings.Current.Task.IlluminationEffect.Effect3D = this.State.Settings.Preset.Task.IlluminationEffect.Effect3D;
            this.State.Update.SendSettingsUpdated(UpdateType.Setting, "Effect3D");
        }

        // Called when user changes slider position
        private void EffectSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.State == null)
            {
                return;
            }

            // Skips the store and the notification when the rounded slider value already matches,
            // as happens when OnSettingsUpdated positions the slider itself.
            if (this.State.Settings.Current.Task.IlluminationEffect.Effect3D != EffectValueAsInt)
            {
                this.State.Settings.Current.Task.IlluminationEffect.Effect3D = EffectValueAsInt;
                this.State.Update.SendSettingsUpdated(UpdateType.Setting, "Effect3D");
            }
        }
    }
}
