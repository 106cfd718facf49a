/*
 * Shows and edits the resize target size for the current task. The panel holds width and length
 * text boxes in the user's display units, an automatic check box for each of them, reset buttons,
 * and a scale-to combo box. The combo box offers an options dialog, an automatic entry and a list
 * of paper sizes. OnSettingsUpdated copies the current and preset resize settings into the
 * controls. Each handler writes one change into State.Settings.Current and calls
 * State.Update.SendSettingsUpdated, but only when the value really differs. This means that
 * controls being set to the value already stored send no update. Nothing happens until State is
 * assigned.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Scan.DataTypes;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.Settings;
using Scan.State;
using Scan.UserControls.MainWindowPanels;
using Scan.Windows;
using TELSALIA.Logic.OS;
using Scan.Properties;

namespace Scan.UserControls.SettingPanels
{
    /// <summary>
    /// Interaction logic for ResizePanel.xaml
    /// </summary>
    public partial class ResizePanel : UserControl, IUpdatingPanel
    {
        /// <summary>
        /// Items for the scale-to combo box, reached through DataContext and rebuilt on every
        /// refresh by UpdateScaleTo.
        /// </summary>
        public ObservableCollection<ValueTextEntry<int>> ScaleToEntries { get; } = new ObservableCollection<ValueTextEntry<int>>();

        /// <summary>
        /// Paper sizes from the last UpdateScaleTo. A paper-size entry's value is its index here,
        /// so OnPaperSizeSelected relies on this list matching the entries currently shown.
        /// </summary>
        private List<PaperSize> sizeList = new List<PaperSize>();

        public ResizePanel()
        {
            InitializeComponent();
            // XAML bindings such as ScaleToEntries resolve against the panel itself.
            DataContext = this;

            // State is still null here, so this call returns early; the controls are filled by a
            // later call once State is set.
            OnSettingsUpdated(this, EventArgs.Empty);
        }

        /// <summary>
        /// The values are negative so they cannot collide with paper-size entries, whose values are
        /// list indexes starting at 0.
        /// </summary>
        private enum SpecialEntry
        {
            Options = -10,
            Auto = -20,
        }

        public SharedState State { get; set; }

        public void OnSettingsUpdated(object sender, EventArgs e)
        {
            if (this.InDesignMode())
            {
                return;
            }

            if (State == null)
            {
                return;
            }

            AutoWidthCheckBox.IsChecked = State.Settings.Current.Task.Resize.AutoWidth;
            AutoLengthCheckBox.IsChecked = State.Settings.Current.Task.Resize.AutoLength;

            // The stored width is converted to display units and shown with two decimals in the UI
            // culture; the validation handler reverses this conversion.
            float width = UnitsHelper.ToUnits(State.Settings.Current.Task.Resize.Width, State.Settings.System.Units);
            WidthTextBox.Text = width.ToString("F2", Culture.UICulture);
            float length = UnitsHelper.ToUnits(State.Settings.Current.Task.Resize.Length, State.Settings.System.Units);
            LengthTextBox.Text = length.ToString("F2", Culture.UICulture);

            // UpdateEnabling reads the check boxes set just above, so it must run after them.
            UpdateUnit(State.Settings.System.Units);
            UpdateEnabling(State.Settings.Current.Task.Resize, State.Settings.Preset.Task.Resize);
            UpdateScaleTo(State.PaperSizes, State.Settings.Current.Task.Resize);
        }

        private void UpdateUnit(UnitType units)
        {
            string text = units.Text();
            WidthUnitLabel.Text = text;
            LengthUnitLabel.Text = text;
        }

        private void UpdateEnabling(ResizeSettings current, ResizeSettings preset)
        {
            // Scale to
            WidthTextBox.IsEnabled = !(AutoWidthCheckBox.IsChecked ?? false);
            LengthTextBox.IsEnabled = !(AutoLengthCheckBox.IsChecked ?? false);

            // Reset is enabled when the auto flag differs from the preset, or when auto is off and
            // the explicit width differs. A different width while auto is on is ignored: current
            // auto with 210 and preset auto with 200 leaves reset disabled.
            ResetWidthButton.IsEnabled = (current.AutoWidth != preset.AutoWidth)
                || !(current.AutoWidth) && (current.Width != preset.Width);
            ResetLengthButton.IsEnabled = (current.AutoLength != preset.AutoLength)
                || !(current.AutoLength) && (current.Length != preset.Length);
            // The combined reset is available whenever either dimension can be reset.
            ResetScaleToButton.IsEnabled = ResetWidthButton.IsEnabled || ResetLengthButton.IsEnabled;
        }

        private void UpdateScaleTo(PaperSizeHandler paperSizes, ResizeSettings current)
        {
            sizeList = paperSizes.Get();

            // Entry order: Options (-10), a null entry, Auto (-20), then one entry per paper size
            // with its index as value.
            var entryList = new List<ValueTextEntry<int>>
            {
                new ValueTextEntry<int>
                {
                    Value = (int)SpecialEntry.Options,
                    Text = Scan.Properties.Resources.ResizePanel_OptionsText,
                },
                null,
                new ValueTextEntry<int>
                {
                    Value = (int)SpecialEntry.Auto,
                    Text = Scan.Properties.Resources.PaperSize_Input,
                },
            };

            for (int i = 0; i < sizeList.Count; i++)
            {
                entryList.Add(
                    new ValueTextEntry<int>
                    {
                        Value = i,
                        Text = sizeList[i].Name,
                    }
                );
            }

            ScaleToEntries.SetNullableRange(entryList);

            // Auto is selected only when both dimensions are automatic; with AutoWidth on and
            // AutoLength off, the paper sizes are searched instead.
            if (current.AutoLength && current.AutoWidth)
            {
                ScaleToComboBox.SelectedValue = (int)SpecialEntry.Auto;
            }
            else
            {
                for (int i = 0; i < sizeList.Count; i++)
                {
                    if (current.IsPaperSize(sizeList[i]))
                    {
                        ScaleToComboBox.SelectedValue = i;
                        return;
                    }
                }

                // No paper size matches, so the selection is cleared and the combo box shows the
                // custom text instead of an item.
                ScaleToComboBox.SelectedIndex = -1;
                ScaleToComboBox.EmptyText = Scan.Properties.Resources.PaperSize_Custom;
            }
        }

        private void ScaleToComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (State == null)
            {
                return;
            }

            // A cleared selection, as set when no size matches, yields no int, so nothing is
            // written.
            if (ScaleToComboBox.SelectedValue is not int selected)
            {
                return;
            }

            // Any value other than -10 or -20 falls to default and is treated as an index into
            // sizeList.
            switch ((SpecialEntry)selected)
            {
                case SpecialEntry.Options:
                    OnOptionsSelected();
                    break;

                case SpecialEntry.Auto:
                    OnAutoSizeSelected();
                    break;

                default:
                    OnPaperSizeSelected(selected);
                    break;
            }
        }

        /// <summary>
        /// Opening the dialog leaves Options selected in the combo box; the refresh afterwards
        /// rebuilds the entries and selects the entry that matches the settings again.
        /// </summary>
        private void OnOptionsSelected()
        {
            if (State == null)
            {
                return;
            }

            // Show options
            SizeOptionsDialog.ShowResize(System.Windows.Application.Current.MainWindow, State);

            OnSettingsUpdated(this, EventArgs.Empty);
        }

        private void OnAutoSizeSelected()
        {
            if (State == null)
            {
                return;
            }

            var current = State.Settings.Current.Task.Resize;

            // Both flags are set together; the update is sent only if at least one of them was
            // off.
            if (!current.AutoWidth || !current.AutoLength)
            {
                current.AutoWidth = true;
                current.AutoLength = true;

                State.Update.SendSettingsUpdated(UpdateType.Setting, "ScaleTo");
            }
        }
        
        private void OnPaperSizeSelected(int selected)
        {
            if (State == null)
            {
                return;
            }

            var current = State.Settings.Current.Task.Resize;

            // The settings are changed only when they do not already match this size, which avoids
            // an update when the refresh re-selects the current size.
            if (!current.IsPaperSize(sizeList[selected]))
            {
                current.SetPaperSize(sizeList[selected]);

                State.Update.SendSettingsUpdated(UpdateType.Setting, "ScaleTo");
            }
        }

        private void ResetScaleToButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (State == null)
            {
                return;
            }

            // The four values are restored together and a single update is sent, instead of one
            // per dimension.
            ResizeSettings current = State.Settings.Current.Task.Resize;
            ResizeSettings preset = State.Settings.Preset.Task.Resize;

            current.AutoWidth = preset.AutoWidth;
            current.Width = preset.Width;
            current.AutoLength = preset.AutoLength;
            current.Length = preset.Length;

            State.Update.SendSettingsUpdated(UpdateType.Setting, "ResetScaleTo");
        }

        private void WidthTextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Marking the event handled discards typed text that IsDecimalInput rejects, so it
            // never reaches the box.
            e.Handled = !e.Text.IsDecimalInput();
        }

        private void AutoWidthCheckBox_CheckedChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (State == null)
            {
                return;
            }

            // An indeterminate check box counts as unchecked.
            bool isChecked = AutoWidthCheckBox.IsChecked ?? false;

            if (State.Settings.Current.Task.Resize.AutoWidth != isChecked)
            {
                State.Settings.Current.Task.Resize.AutoWidth = isChecked;

                State.Update.SendSettingsUpdated(UpdateType.Setting, "ResizeAutoWidth");
            }
        }

        private void ResetWidthButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (State == null)
            {
                return;
            }

            ResizeSettings current = State.Settings.Current.Task.Resize;
            ResizeSettings preset = State.Settings.Preset.Task.Resize;

            current.AutoWidth = preset.AutoWidth;
            current.Width = preset.Width;

            State.Update.SendSettingsUpdated(UpdateType.Setting, "ResetResizeWidth");
        }

        private void WidthTextBox_RequestValidation(object sender, EventArgs e)
        {
            if (State == null)
            {
                return;
            }

            // The text is parsed, passed through Default() and converted from display units back
            // to the stored unit before comparing.
            float width = UnitsHelper.FromUnits(WidthTextBox.Text.ParseFloat().Default(), State.Settings.System.Units);

            // A value that DistanceEquals1200 treats as equal to the stored width is not written,
            // so validating unchanged text after a refresh sends no update.
            if (!State.Settings.Current.Task.Resize.Width.DistanceEquals1200(width))
            {
                State.Settings.Current.Task.Resize.Width = width;

                State.Update.SendSettingsUpdated(UpdateType.Setting, "ResizeWidth");
            }
        }

        private void LengthTextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            e.Handled = !e.Text.IsDecimalInput();
        }

        private void AutoLengthCheckBox_CheckedChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (State == null)
            {
                return;
            }

            bool isChecked = AutoLengthCheckBox.IsChecked ?? false;

            // As with width, the comparison keeps a refresh-driven check change from sending an
            // update.
            if (State.Settings.Current.Task.Resize.AutoLength != isChecked)
            {
                State.Settings.Current.Task.Resize.AutoLength = isChecked;

                State.Update.SendSettingsUpdated(UpdateType.Setting, "ResizeAutoLength");
            }
        }

        private void ResetLengthButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (State == null)
            {
                return;
            }

            ResizeSettings current = State.Settings.Current.Task.Resize;
            ResizeSettings preset = State.Settings.Preset.Task.Resize;

            current.AutoLength = preset.AutoLength;
            current.Length = preset.Length;

            State.Update.SendSettingsUpdated(UpdateType.Setting, "ResetResizeLength");
        }

        private void LengthTextBox_RequestValidation(object sender, EventArgs e)
        {
            if (State == null)
            {
                return;
            }

            // Same parse and conversion as for width, applied to the length box.
            float length = UnitsHelper.FromUnits(LengthTextBox.Text.ParseFloat().Default(), State.Settings.System.Units);

            if (!State.Settings.Current.Task.Resize.Length.DistanceEquals1200(length))
            {
                State.Settings.Current.Task.Resize.Length = length;

                State.Update.SendSettingsUpdated(UpdateType.Setting, "ResizeLength");
            }
        }
    }
}
