/*
 * A ComboBox with extra bindable dependency properties: two texts, two visibility flags and a
 * corner radius for the drop-down button. The class only stores these values and reacts to none of
 * them, since no property here has a change callback.
 */
using System.Windows;
using System.Windows.Controls;

namespace Scan.Controls
{
    public class AdvancedComboBox : ComboBox
    {
        /// <summary>
        /// Both text properties default to an empty string rather than null, so readers get a
        /// usable string unless a caller sets null explicitly.
        /// </summary>
        public static readonly DependencyProperty EmptyTextProperty = DependencyProperty.Register(nameof(EmptyText), typeof(string), typeof(AdvancedComboBox), new PropertyMetadata(""));
        public static readonly DependencyProperty ExtraTextProperty = DependencyProperty.Register(nameof(ExtraText), typeof(string), typeof(AdvancedComboBox), new PropertyMetadata(""));
        public static readonly DependencyProperty ShowExtraTextProperty = DependencyProperty.Register(nameof(ShowExtraText), typeof(bool), typeof(AdvancedComboBox), new PropertyMetadata(false));
        /// <summary>
        /// ShowText starts true and ShowExtraText starts false; both are plain flags with no
        /// callback.
        /// </summary>
        public static readonly DependencyProperty ShowTextProperty = DependencyProperty.Register(nameof(ShowText), typeof(bool), typeof(AdvancedComboBox), new PropertyMetadata(true));

        /// <summary>
        /// Zero on all four corners. CornerRadius is a struct, so each instance gets its own copy
        /// of this shared default.
        /// </summary>
        private static readonly CornerRadius DefaultDropDownButtonCornerRadius = new(0, 0, 0, 0);
        public static readonly DependencyProperty DropDownButtonCornerRadiusProperty = DependencyProperty.Register(nameof(DropDownButtonCornerRadius), typeof(CornerRadius), typeof(AdvancedComboBox), new PropertyMetadata(DefaultDropDownButtonCornerRadius));

        public string EmptyText
        {
            get => (string)GetValue(EmptyTextProperty);
            set => SetValue(EmptyTextProperty, value);
        }

        public string ExtraText
        {
            get => (string)GetValue(ExtraTextProperty);
            set => SetValue(ExtraTextProperty, value);
        }

        public bool ShowExtraText
        {
            get => (bool)GetValue(ShowExtraTextProperty);
            set => SetValue(ShowExtraTextProperty, value);
        }

        public bool ShowText
        {
            get => (bool)GetValue(ShowTextProperty);
            set => SetValue(ShowTextProperty, value);
        }

        public CornerRadius DropDownButtonCornerRadius
        {
            get => (CornerRadius)GetValue(DropDownButtonCornerRadiusProperty);
            set => SetValue(DropDownButtonCornerRadiusProperty, value);
        }
    }
}
