/*
 * A Button carrying a bindable IsSettingChanged flag, default false, that can repaint itself with
 * the Rd brushes from ResourceHelper when enabled or with the disabled brushes otherwise.
 */
using System.Windows;
using System.Windows.Controls;

namespace Scan.Controls
{
    public class AdvancedButton : Button
    {
        public static readonly DependencyProperty IsSettingChangedProperty = DependencyProperty.Register(nameof(IsSettingChanged), typeof(bool), typeof(AdvancedButton), new PropertyMetadata(false));

        public bool IsSettingChanged
        {
            get => (bool)GetValue(IsSettingChangedProperty);
            set => SetValue(IsSettingChangedProperty, value);
        }

        /// <summary>
        /// Colors are assigned as local values once per call, so the method must run again after
        /// IsEnabled or IsSettingChanged changes. A changed setting draws the border in Rd2Brush,
        /// matching the foreground, instead of RdBrush.
        /// </summary>
        public void ApplyRdColors()
        {
            if (IsEnabled)
            {
                Foreground = Helpers.ResourceHelper.Rd2Brush;
                Background = Helpers.ResourceHelper.RdBrush;
                BorderBrush = IsSettingChanged ? Helpers.ResourceHelper.Rd2Brush : Helpers.ResourceHelper.RdBrush;
            }
            else
            {
                Foreground = Helpers.ResourceHelper.DisabledForegroundBrush;
                Background = Helpers.ResourceHelper.DisabledBackgroundBrush;
                BorderBrush = Helpers.ResourceHelper.DisabledBorderBrush;
            }
        }
    }
}
