/*
 * A ToggleButton with a bindable CornerRadius property that defaults to square corners; the class
 * stores the value but never reads it.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Scan.Controls
{
    public class AdvancedToggleButton : ToggleButton
    {
        /// <summary>
        /// Zero on every corner, kept as one shared static default.
        /// </summary>
        private static readonly CornerRadius DefaultCornerRadius = new(0, 0, 0, 0);
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(AdvancedToggleButton), new PropertyMetadata(DefaultCornerRadius));

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
    }
}
