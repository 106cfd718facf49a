/*
 * Each property fetches the application resource whose key is the property's own name, and it
 * looks the resource up again on every read.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

namespace Scan.Helpers;

/// <summary>Reads the application's resources (App.xaml and the skin dictionaries) by key.</summary>
public static class ResourceHelper
{
    public static double LeftPanelWidth => Get<double>();
    public static double RightPanelWidth => Get<double>();
    public static double TopPanelHeight => Get<double>();

    public static Brush WarningBrush => Get<Brush>();
    public static Brush RdBrush => Get<Brush>();
    public static Brush Rd2Brush => Get<Brush>();
    public static Brush DisabledForegroundBrush => Get<Brush>();
    public static Brush DisabledBackgroundBrush => Get<Brush>();
    public static Brush DisabledBorderBrush => Get<Brush>();

    /// <summary>
    /// A style property's name must match a Style resource key exactly.
    /// </summary>
    public static Style PrimaryTextButtonStyle => Get<Style>();
    public static Style SecondaryTextButtonStyle => Get<Style>();
    public static Style WarningTextButtonStyle => Get<Style>();
    public static Style CloseSettingButtonStyle => Get<Style>();
    public static Style CloseSettingRadioButtonStyle => Get<Style>();
    public static Style ImageType1ButtonStyle => Get<Style>();
    public static Style ImageType8ButtonStyle => Get<Style>();
    public static Style ImageType24ButtonStyle => Get<Style>();
    public static Style Rotate0RadioButtonStyle => Get<Style>();
    public static Style Rotate90RadioButtonStyle => Get<Style>();
    public static Style Rotate180RadioButtonStyle => Get<Style>();
    public static Style Rotate270RadioButtonStyle => Get<Style>();
    public static Style SpeedSlowRadioButtonStyle => Get<Style>();
    public static Style SpeedMediumRadioButtonStyle => Get<Style>();
    public static Style SpeedFastRadioButtonStyle => Get<Style>();
    public static Style SettingLabelTextBlockStyle => Get<Style>();
    public static Style PrimaryComboBoxItemStyle => Get<Style>();
    public static Style PrimaryComboBoxSeparatorStyle => Get<Style>();
    public static Style SecondaryComboBoxItemStyle => Get<Style>();
    public static Style SecondaryComboBoxSeparatorStyle => Get<Style>();

    /// <summary>
    /// CallerMemberName makes the key the calling property's name, so renaming a property changes
    /// the key it looks up. FindResource throws when no resource has that key, and the cast throws
    /// when the resource is of another type. Because the lookup runs on every read, it returns
    /// whatever the merged dictionaries hold at that moment.
    /// </summary>
    private static T Get<T>([CallerMemberName] string key = "") => (T)Application.Current.FindResource(key);
}
