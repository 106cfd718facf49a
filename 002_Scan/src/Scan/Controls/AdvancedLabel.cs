/*
 * A Label with a bindable IsSettingChanged flag that defaults to false; the class never reads the
 * flag and adds no other behaviour.
 */
using System.Windows;
using System.Windows.Controls;

namespace Scan.Controls
{
    public class AdvancedLabel : Label
    {
        public static readonly DependencyProperty IsSettingChangedProperty = DependencyProperty.Register(nameof(IsSettingChanged), typeof(bool), typeof(AdvancedLabel), new PropertyMetadata(false));

        public bool IsSettingChanged
        {
            get => (bool)GetValue(IsSettingChangedProperty);
            set => SetValue(IsSettingChangedProperty, value);
        }
    }
}
