using System.Windows;
using System.Windows.Controls;
using Scan.Windows;

namespace Scan
{
    /// <summary>Texts that replace the buttons' default texts in the next message box.</summary>
    public class CustomButtonTexts
    {
        public string? Yes { get; set; }
        public string? No { get; set; }
        public string? OK { get; set; }
        public string? Cancel { get; set; }
    }

    /// <summary>MessageBox-like façade over <see cref="StyledMessageBoxDialog"/>.</summary>
    public static class StyledMessageBox
    {
        /// <summary>
        /// Applies to the next Show call only. It is cleared at the start of every call, even one
        /// that falls back to the system box, which ignores these texts.
        /// </summary>
        public static CustomButtonTexts? OneTimeButtonTexts { get; set; }

        public static MessageBoxResult Show(string messageBoxText, string caption = "", MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None)
        {
            // Uses the main window as owner. With no application or main window, the system
            // message box is shown.
            return Show(Application.Current?.MainWindow, messageBoxText, caption, button, icon);
        }

        public static MessageBoxResult Show(Window? owner, string messageBoxText, string caption = "", MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None)
        {
            var texts = OneTimeButtonTexts;
            OneTimeButtonTexts = null;

            // The styled dialog centres itself on its owner: with no shown window yet, use the system's box
            if (owner is not { IsLoaded: true })
            {
                return MessageBox.Show(messageBoxText, caption, button, icon);
            }

            var dialog = new StyledMessageBoxDialog(messageBoxText, caption, button, icon, MessageBoxResult.None, MessageBoxOptions.None)
            {
                Owner = owner
            };
            if (texts != null)
            {
                SetText(dialog.YesButton, texts.Yes);
                SetText(dialog.NoButton, texts.No);
                SetText(dialog.OKButton, texts.OK);
                SetText(dialog.CancelButton, texts.Cancel);
            }

            dialog.ShowDialog();
            return dialog.Result;
        }

        /// <summary>
        /// Null keeps the button's default text.
        /// </summary>
        private static void SetText(Button button, string? text)
        {
            if (text != null)
            {
                button.Content = text;
            }
        }
    }
}

// UnsavedChangesDialog names this namespace; its types live in Scan
namespace StyledXamlCSharpLib
{
}
