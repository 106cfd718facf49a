/*
 * Asks whether product-improvement data may be collected and stores the answer in the system
 * settings. ShowIfNeeded skips the dialog when Yes or No is already stored and otherwise calls
 * Show, which opens it modally with the main window disabled. Every button and the header close go
 * through HandleClose, which writes the choice, serializes the settings and closes with a true
 * result only for Yes or No.
 */
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Settings;
using System.Windows;

namespace Scan.Windows
{
    public partial class ProductImprovementDataDialog : Window
    {
        private readonly SystemSettings settings;

        private ProductImprovementDataDialog(SystemSettings settings)
        {
            this.settings = settings;
            InitializeComponent();

            // Marks the button matching the stored choice; any value other than Yes or No maps to
            // the Later button through GetButton.
            GetButton(settings.AllowPip).IsSettingChanged = true;
        }

        public static bool Show(Window owner, SystemSettings settings)
        {
            var dialog = new ProductImprovementDataDialog(settings) { Owner = owner };
            return dialog.ShowDialogWithDisabledMainWindow() ?? false;
        }

        /// <summary>
        /// Returns true when an answer is already stored; otherwise the dialog's result, where
        /// false means the user is still undecided.
        /// </summary>
        public static bool ShowIfNeeded(Window owner, SystemSettings settings)
        {
            /// User has set it
            return settings.AllowPip switch
            {
                AllowPipType.No or AllowPipType.Yes => true,
                _ => Show(owner, settings),
            };
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Owner.Center(this);
        }

        private Controls.AdvancedButton GetButton(AllowPipType type) => type switch
        {
            AllowPipType.No => NoButton,
            AllowPipType.Yes => YesButton,
            _ => LaterButton,
        };

        private void HeaderPanel_CloseClick(object sender, RoutedEventArgs e)
        {
            // Closing from the header counts as Later, so ShowIfNeeded will ask again next time.
            HandleClose(AllowPipType.Later);
        }

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            HandleClose(AllowPipType.Yes);
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            HandleClose(AllowPipType.No);
        }

        private void LaterButton_Click(object sender, RoutedEventArgs e)
        {
            HandleClose(AllowPipType.Later);
        }

        private void HandleClose(AllowPipType allowPip)
        {
            settings.AllowPip = allowPip;
            // Later is also written and saved, not only Yes or No.
            settings.Serialize();

            DialogResult = allowPip is not AllowPipType.Later;
            Close();
        }
    }
}
