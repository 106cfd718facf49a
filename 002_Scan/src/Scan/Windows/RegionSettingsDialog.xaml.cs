/*
 * Lets the user choose measurement units, which paper-size families (ISO, ANSI, Arch) are shown,
 * and the interface language. Show wraps the modal dialog in a disposable object built from the
 * scanner polling state, and ShowOnce runs it only while the RegionSettings startup flag is set.
 * Window_Loaded copies the system settings into the controls. OK writes them back, serializes them
 * and then changes the language through LanguageHelper, while Cancel and the header close discard
 * the edits.
 */
using Scan.DataTypes;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.Properties;
using Scan.State;
using CtxLog;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Scan.Windows
{
    public partial class RegionSettingsDialog : Window
    {
        private readonly SharedState state;

        /// <summary>
        /// Source for the language combo box, bound through DataContext = this and filled once in
        /// the constructor.
        /// </summary>
        public ObservableCollection<ValueTextEntry<int>> LanguageEntries { get; } = new();

        private RegionSettingsDialog(SharedState state)
        {
            this.state = state;
            DataContext = this;

            InitializeComponent();

            // Must follow InitializeComponent because it sets LanguageComboBox.SelectedValue.
            UpdateLanguage();
        }

        public static bool Show(Window owner, SharedState state)
        {
            // The using declaration disposes this object when Show returns, that is, after the
            // modal dialog has closed.
            using var disableScannerPolling = new RegionDisableScannerPolling(state.ScannerPolling);

            var dialog = new RegionSettingsDialog(state) { Owner = owner };
            return dialog.ShowDialogWithDisabledMainWindow() ?? false;
        }

        public static bool ShowOnce(Window owner, SharedState state)
        {
            // Returns false without showing anything once the flag has been cleared.
            if (!state.Settings.System.StartupDialogs.HasFlag(StartupDialogType.RegionSettings))
            {
                return false;
            }

            // The flag is cleared and saved before showing, so cancelling the dialog still
            // prevents it from appearing at a later startup.
            state.Settings.System.StartupDialogs &= ~StartupDialogType.RegionSettings;
            state.Settings.System.Serialize();

            return Show(owner, state);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Owner.Center(this);

            switch (state.Settings.System.Units)
            {
                case UnitType.inch:
                    UnitInchButton.IsChecked = true;
                    break;
                case UnitType.cm:
                    UnitCmButton.IsChecked = true;
                    break;
                case UnitType.mm:
                    UnitMmButton.IsChecked = true;
                    break;
                default:
                    Log.WriteLine(Log.Level.Error, $"Unknown unit: {state.Settings.System.Units}");
                    // An unknown stored unit is logged and falls back to checking the inch button.
                    goto case UnitType.inch;
            }

            IsoCheckBox.IsChecked = state.Settings.System.ShowIso;
            AnsiCheckBox.IsChecked = state.Settings.System.ShowAnsi;
            ArchCheckBox.IsChecked = state.Settings.System.ShowArch;
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Owner.Center(this);
        }

        private void UpdateLanguage()
        {
            // Every LanguageType except None, stored as int so the comparison with the combo box's
            // SelectedValue is int to int.
            var languages = Enum.GetValues<LanguageType>()
                .Where(x => x is not LanguageType.None)
                .Select(x => new ValueTextEntry<int>
                {
                    Value = (int)x,
                    Text = x.Text()
                })
                .ToList();
            LanguageEntries.SetRange(languages);

            // The initial selection comes from the install settings, not the system settings.
            LanguageComboBox.SelectedValue = (int)Scan.Settings.InstallSettings.Language;
        }

        private void UpdateSystemSettings()
        {
            var system = state.Settings.System;

            system.Units = GetSelectedUnit();
            system.ShowIso = IsoCheckBox.IsChecked ?? false;
            system.ShowAnsi = AnsiCheckBox.IsChecked ?? false;
            system.ShowArch = ArchCheckBox.IsChecked ?? false;

            system.Serialize();
        }

        private async Task SaveSettings()
        {
            UpdateSystemSettings();
            // ConfigureAwait(true) resumes on the UI thread, where HandleClose then sets
            // DialogResult and calls Close.
            await LanguageHelper.ChangeLanguage(this, state, (LanguageType)LanguageComboBox.SelectedValue).ConfigureAwait(true);
        }

        private UnitType GetSelectedUnit()
        {
            if(UnitInchButton.IsChecked ?? false)
            {
                return UnitType.inch;
            }
            else if (UnitCmButton.IsChecked ?? false)
            {
                return UnitType.cm;
            }
            else if (UnitMmButton.IsChecked ?? false)
            {
                return UnitType.mm;
            }

            // If no radio button is checked, the stored unit is kept unchanged.
            Log.WriteLine(Log.Level.Error, "Unknown unit selected");
            return state.Settings.System.Units;
        }

        private async void OkButton_Click(object sender, RoutedEventArgs e)
        {
            await HandleClose(true).ConfigureAwait(true);
        }

        private async void HeaderPanel_CloseClick(object sender, RoutedEventArgs e)
        {
            await HandleClose(false).ConfigureAwait(true);
        }

        private async void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            await HandleClose(false).ConfigureAwait(true);
        }

        private async Task HandleClose(bool success)
        {
            // Settings are saved only on OK, and the save finishes before the dialog closes.
            if (success)
            {
                await SaveSettings().ConfigureAwait(true);
            }

            DialogResult = success;
            Close();
        }
    }
}
