/*
 * Applies a ButtonState to a WPF Button by setting its visibility, style and enabled flag
 * together, so the three always match. Only Primary and Warning get their own styles; every other
 * state uses the secondary text style.
 */
using System.Windows.Controls;
using Scan.DataTypes.Enums;
using Scan.Helpers;

namespace Scan.ExtensionMethods;

public static class ButtonExtensions
{
    public static void SetButtonState(this Button button, ButtonState buttonState)
    {
        switch (buttonState)
        {
            // A collapsed button is also disabled, not just hidden.
            case ButtonState.Collapsed:
                button.Visibility = Visibility.Collapsed;
                button.Style = ResourceHelper.SecondaryTextButtonStyle;
                button.IsEnabled = false;
                break;

            case ButtonState.Disabled:
                button.Visibility = Visibility.Visible;
                button.Style = ResourceHelper.SecondaryTextButtonStyle;
                button.IsEnabled = false;
                break;

            case ButtonState.Enabled:
            // Unknown values fall through to the Enabled look: visible, secondary style,
            // clickable.
            default:
                button.Visibility = Visibility.Visible;
                button.Style = ResourceHelper.SecondaryTextButtonStyle;
                button.IsEnabled = true;
                break;

            case ButtonState.Primary:
                button.Visibility = Visibility.Visible;
                button.Style = ResourceHelper.PrimaryTextButtonStyle;
                button.IsEnabled = true;
                break;
            case ButtonState.Warning:
                button.Visibility = Visibility.Visible;
                button.Style = ResourceHelper.WarningTextButtonStyle;
                button.IsEnabled = true;
                break;
        }
    }
}
