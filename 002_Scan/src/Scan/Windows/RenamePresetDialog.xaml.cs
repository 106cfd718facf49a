/*
 * Asks for a new preset name, starting from the current one, and returns it, or null when
 * cancelled. On load it collects the existing preset names. Every edit calls UpdateSave, which
 * enables Save only for an edited, non-empty name that matches no existing name ignoring case. A
 * duplicate turns the text and a warning message to the warning brush, and the brushes captured in
 * the constructor restore the normal colours.
 */
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.Properties;
using Scan.State;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Scan.Windows
{
    public partial class RenamePresetDialog : Window
    {
        private readonly SharedState state;
        /// <summary>
        /// Captured after InitializeComponent so they hold the foregrounds defined in XAML, which
        /// UpdateSave restores.
        /// </summary>
        private readonly Brush presetNameTextBoxForegroundBrush;
        private readonly Brush warningTextBlockForegroundBrush;
        private readonly Brush warningBrush;

        private List<string> presets = new();
        /// <summary>
        /// Keeps Save disabled until the user has edited the name.
        /// </summary>
        private bool unchanged = true;

        private RenamePresetDialog(SharedState state, string currentPresetName)
        {
            this.state = state;

            InitializeComponent();
            DataContext = this;

            presetNameTextBoxForegroundBrush = PresetNameTextBox.Foreground;
            warningTextBlockForegroundBrush = WarningTextBlock.Foreground;
            warningBrush = ResourceHelper.WarningBrush;

            // Setting the text here raises TextChanged and sets unchanged to false, so
            // Window_Loaded resets it.
            PresetNameTextBox.Text = currentPresetName;
        }

        public static string Show(Window owner, SharedState state, string currentPresetName)
        {
            var dialog = new RenamePresetDialog(state, currentPresetName) { Owner = owner };
            if (!(dialog.ShowDialogWithDisabledMainWindow() ?? false))
            {
                return null;
            }

            // Read from the text box after the dialog has closed, only when it returned true.
            return dialog.PresetNameTextBox.Text;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Owner.Center(this);
            unchanged = true;
            GetPresetNames();
            UpdateSave();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Owner.Center(this);
        }

        private void GetPresetNames()
        {
            presets = state.Presets.Get().Select(x => x.Preset).ToList();
        }

        private void UpdateSave()
        {
            // An untouched or empty name disables Save without showing a warning.
            if (unchanged || PresetNameTextBox.Text.Length == 0)
            {
                PresetNameTextBox.Foreground = presetNameTextBoxForegroundBrush;
                WarningTextBlock.Foreground = warningTextBlockForegroundBrush;
                WarningTextBlock.Text = "";
                SaveButton.IsEnabled = false;
                return;
            }

            // With presets "Photo" and "Document", typing "photo" matches under OrdinalIgnoreCase,
            // so Save stays disabled and the warning appears.
            var isDuplicate = presets.Any(x => x.Equals(PresetNameTextBox.Text, System.StringComparison.OrdinalIgnoreCase));
            if (isDuplicate)
            {
                PresetNameTextBox.Foreground = warningBrush;
                WarningTextBlock.Foreground = warningBrush;
                WarningTextBlock.Text = Properties.Resources.RenamePresetDialog_PresetExists;
                SaveButton.IsEnabled = false;
                return;
            }

            PresetNameTextBox.Foreground = presetNameTextBoxForegroundBrush;
            WarningTextBlock.Foreground = warningTextBlockForegroundBrush;
            WarningTextBlock.Text = "";
            SaveButton.IsEnabled = true;
        }

        private void PresetNameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            unchanged = false;
            UpdateSave();
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            HandleClose(true);
        }

        private void HeaderPanel_CloseClick(object sender, RoutedEventArgs e)
        {
            HandleClose(false);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            HandleClose(false);
        }

        private void HandleClose(bool success)
        {
            // Only SaveButton passes true, so Show returns the text only on Save.
            DialogResult = success;
            Close();
        }
    }
}
