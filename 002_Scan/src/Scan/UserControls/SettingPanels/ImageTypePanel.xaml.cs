/*
 * Shows the current task's image type as one checked radio button among seven and stores the
 * user's choice back in the shared settings. OnSettingsUpdated checks the button that
 * GetMatchingImageTypeButton maps to the current type and enables reset only when that type
 * differs from the preset. Each radio button's Checked handler passes a fixed ImageType to
 * SelectImageType. SelectImageType stores the value and sends an "ImageType" settings update only
 * when it changes. Reset uses the same SelectImageType path with the preset's type. Every handler
 * does nothing while State is null.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.State;
using Scan.UserControls.MainWindowPanels;

namespace Scan.UserControls.SettingPanels
{
    /// <summary>
    /// Interaction logic for ImageTypePanel.xaml
    /// </summary>
    public partial class ImageTypePanel : UserControl, IUpdatingPanel
    {
        public ImageTypePanel()
        {
            InitializeComponent();
            OnSettingsUpdated(this, EventArgs.Empty);
        }

        public SharedState State { get; set; }

        public void OnSettingsUpdated(object sender, EventArgs e)
        {
            if (this.InDesignMode())
            {
                return;
            }

            if (this.State == null)
            {
                return;
            }

            RadioButton imageTypeRadioButton = GetMatchingImageTypeButton(this.State.Settings.Current.Task.ImageType);
            // Checking a button that was unchecked raises its Checked handler, which reaches
            // SelectImageType; when the mapped type equals the current one, nothing is stored or
            // sent.
            imageTypeRadioButton.IsChecked = true;
            
            ResetButton.IsEnabled = this.State.Settings.Current.Task.ImageType != this.State.Settings.Preset.Task.ImageType;
        }

        private RadioButton GetMatchingImageTypeButton(ImageType imageType)
        {
            switch (imageType)
            {
                case ImageType.Color:
                    return ColorRadioButton;
                case ImageType.ColorIndexed:
                    return IndexedColorRadioButton;
                case ImageType.Grayscale:
                    return GrayscaleRadioButton;
                case ImageType.BwAdaptive2006:
                    return BwAdaptive2006RadioButton;
                case ImageType.BwAdaptive2012:
                    return BwAdaptive2012RadioButton;
                case ImageType.BwErrorDiffused:
                    return BwDitherRadioButton;
                case ImageType.BwThreshold:
                    return BwThresholdRadioButton;
                default:
                    // Any value not listed shows the Color button. Checking it then runs
                    // ColorRadioButton_Checked, which stores Color as the current type and sends
                    // an update.
                    return ColorRadioButton;
            }
        }

        private void SelectImageType(ImageType imageType)
        {
            if (this.State == null)
            {
                return;
            }

            // This guard stops the programmatic check in OnSettingsUpdated from storing the same
            // value again and sending a repeat update.
            if (this.State.Settings.Current.Task.ImageType != imageType)
            {
                this.State.Settings.Current.Task.ImageType = imageType;
                this.State.Update.SendSettingsUpdated(UpdateType.Setting, "ImageType");
            }
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.State == null)
            {
                return;
            }

            // Reset sets no radio button itself. It only stores the preset type and sends the
            // update, and does nothing when the current type already equals the preset.
            SelectImageType(this.State.Settings.Preset.Task.ImageType);
        }

        private void ColorRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            SelectImageType(ImageType.Color);
        }

        private void IndexedColorRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            SelectImageType(ImageType.ColorIndexed);
        }

        private void GrayscaleRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            SelectImageType(ImageType.Grayscale);
        }

        private void BwAdaptive2012RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            SelectImageType(ImageType.BwAdaptive2012);
        }

        private void BwAdaptive2006RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            SelectImageType(ImageType.BwAdaptive2006);
        }

        private void BwThresholdRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            SelectImageType(ImageType.BwThreshold);
        }

        private void BwDitherRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            SelectImageType(ImageType.BwErrorDiffused);
        }
    }
}
