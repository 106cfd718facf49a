/*
 * A RadioButton with a bindable IsSettingChanged flag that defaults to false; the class never
 * reads the flag and adds no other behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Scan.Controls
{
    public class AdvancedRadioButton : RadioButton
    {
        public static readonly DependencyProperty IsSettingChangedProperty = DependencyProperty.Register(nameof(IsSettingChanged), typeof(bool), typeof(AdvancedRadioButton), new PropertyMetadata(false));

        public bool IsSettingChanged
        {
            get => (bool)GetValue(IsSettingChangedProperty);
            set => SetValue(IsSettingChangedProperty, value);
        }
    }
}
