/*
 * Shows a custom-styled replacement for the standard WPF message box. The constructor fills in the
 * text and caption, then decides which of the four buttons (OK, Cancel, Yes, No) are visible,
 * which one is the default and which one answers Escape. Each button click stores the matching
 * MessageBoxResult in Result and closes the window. The header's close control maps to the
 * dismissing answer for the button set shown. The caller reads Result after the dialog has closed.
 */
using Ctx.Errors;
using Scan.ExtensionMethods;
using Scan.Helpers;
using System.Windows;
using System.Windows.Input;

namespace Scan.Windows
{
    public partial class StyledMessageBoxDialog
    {
        /// <summary>
        /// Kept so HeaderPanel_CloseClick can pick a result that fits the button set that was
        /// shown.
        /// </summary>
        private readonly MessageBoxButton button;

        public StyledMessageBoxDialog(
            string messageBoxText,
            string caption,
            MessageBoxButton button,
            MessageBoxImage icon,
            MessageBoxResult defaultResult,
            MessageBoxOptions options)
        {
            InitializeComponent();

            MessageTextBlock.Text = messageBoxText;
            HeaderPanel.Title = caption;
            this.button = button;

            // Each case makes one button the default and collapses the buttons its set does not
            // use. For YesNo there is no Cancel button, so No becomes the Escape button.
            switch (button)
            {
                case MessageBoxButton.OK:
                    SetDefaultButton(OKButton);
                    CancelButton.IsCancel = true;
                    CancelButton.Visibility = Visibility.Collapsed;
                    YesButton.Visibility = Visibility.Collapsed;
                    NoButton.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.OKCancel:
                    SetDefaultButton(OKButton);
                    CancelButton.IsCancel = true;
                    YesButton.Visibility = Visibility.Collapsed;
                    NoButton.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.YesNoCancel:
                    SetDefaultButton(YesButton);
                    CancelButton.IsCancel = true;
                    OKButton.Visibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.YesNo:
                    SetDefaultButton(YesButton);
                    NoButton.IsCancel = true;
                    OKButton.Visibility = Visibility.Collapsed;
                    CancelButton.Visibility = Visibility.Collapsed;
                    break;
                // Any other enum value is logged and then shown as a plain OK box.
                default:
                    CtxLog.Log.WriteLine(CtxLog.Log.Level.Error, $"Unknown buttons: {button}");
                    goto case MessageBoxButton.OK;
            }
        }

        /// <summary>
        /// Overrides the default chosen in the constructor. None leaves the current default
        /// unchanged, and an unknown value is only logged.
        /// </summary>
        public void SetDefaultButton(MessageBoxResult defaultResult)
        {
            switch (defaultResult)
            {
                case MessageBoxResult.OK:
                    SetDefaultButton(OKButton);
                    break;
                case MessageBoxResult.Cancel:
                    SetDefaultButton(CancelButton);
                    break;
                case MessageBoxResult.Yes:
                    SetDefaultButton(YesButton);
                    break;
                case MessageBoxResult.No:
                    SetDefaultButton(NoButton);
                    break;
                case MessageBoxResult.None:
                    break;
                default:
                    CtxLog.Log.WriteLine(CtxLog.Log.Level.Error, $"Unknown buttons: {defaultResult}");
                    break;
            }
        }

        /// <summary>
        /// All four buttons are first reset to non-default with the secondary style, and only then
        /// is the chosen one marked. After each call at most one button is default and styled as
        /// primary.
        /// </summary>
        private void SetDefaultButton(System.Windows.Controls.Button defaultButton)
        {
            System.Collections.Generic.List<System.Windows.Controls.Button> defaultButtons =
                [YesButton, NoButton, OKButton, CancelButton];
            foreach (var button in defaultButtons)
            {
                button.IsDefault = false;
                button.Style = Helpers.ResourceHelper.SecondaryTextButtonStyle;
            }

            defaultButton.IsDefault = true;
            defaultButton.Style = Helpers.ResourceHelper.PrimaryTextButtonStyle;
        }

        /// <summary>
        /// Runs on Loaded, when the window has been laid out. It relies on the caller having set
        /// Owner.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Owner.Center(this);
        }

        /// <summary>
        /// Stays at MessageBoxResult.None, the enum's default value, if the window closes without
        /// any of the click handlers below setting it.
        /// </summary>
        public MessageBoxResult Result { get; private set; }

        private void HeaderPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove only works while the left mouse button is pressed, so other mouse buttons
            // are ignored.
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.OK;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.Cancel;
            Close();
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.No;
            Close();
        }

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            Result = MessageBoxResult.Yes;
            Close();
        }

        /// <summary>
        /// Closing from the header counts as the dismissing answer. An OK box gives OK, a box with
        /// a Cancel button gives Cancel, and YesNo gives No. An unknown set is logged and gives
        /// Cancel.
        /// </summary>
        private void HeaderPanel_CloseClick(object sender, RoutedEventArgs e)
        {
            switch (button)
            {
                case MessageBoxButton.OK:
                    Result = MessageBoxResult.OK;
                    break;
                case MessageBoxButton.OKCancel:
                case MessageBoxButton.YesNoCancel:
                    Result = MessageBoxResult.Cancel;
                    break;
                case MessageBoxButton.YesNo:
                    Result = MessageBoxResult.No;
                    break;
                default:
                    CtxLog.Log.WriteLine(CtxLog.Log.Level.Error, $"Unknown buttons: {button}");
                    Result = MessageBoxResult.Cancel;
                    break;
            }

            Close();
        }
    }
}
