/*
 * Shows a modal prompt only when ObsoletePresetsHandler reports obsolete user presets, and updates
 * them through that handler when the user confirms.
 */
using System.Windows;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.State;

namespace Scan.Windows
{
    public partial class PresetsUpdateNeededDialog : Window
    {
        private readonly Presets presets;

        private PresetsUpdateNeededDialog(Presets presets)
        {
            this.presets = presets;
            InitializeComponent();
        }

        private static bool Show(Window owner, Presets presets)
        {
            var dialog = new PresetsUpdateNeededDialog(presets) { Owner = owner };

            return dialog.ShowDialogWithDisabledMainWindow() == true;
        }

        /// <summary>
        /// Returns false without showing anything when no user preset is obsolete; otherwise
        /// returns the dialog's result, which the Update button sets to true.
        /// </summary>
        public static bool ShowIfNeeded(Window owner, Presets presets)
        {
            if (!ObsoletePresetsHandler.HasObsoleteUserPresets(presets))
            {
                return false;
            }

            return Show(owner, presets);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Owner.Center(this);
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Owner.Center(this);
        }

        /// <summary>
        /// Updates the presets before closing, so a true result means the update call has already
        /// returned.
        /// </summary>
        private void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            ObsoletePresetsHandler.UpdateObsoleteUserPresets(presets);

            HandleClose(true);
        }

        private void HandleClose(bool success)
        {
            DialogResult = success;
            Close();
        }
    }
}
