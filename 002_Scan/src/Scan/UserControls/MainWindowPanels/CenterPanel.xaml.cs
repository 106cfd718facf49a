/*
 * Hosts a settings panel and a viewer panel side by side in a two-column grid and passes state and
 * settings notifications down to both. Assigning State hands the same SharedState to each child,
 * and OnSettingsUpdated forwards each notification with its sender and arguments unchanged. The
 * settings panel's SizeChangeRequested event drives the layout, choosing which column each child
 * sits in and how wide each column is.
 */
using System;
using System.Windows.Controls;
using Scan.DataTypes.Enums;
using Scan.DataTypes.CustomEventArgs;
using Scan.ExtensionMethods;
using Scan.State;

namespace Scan.UserControls.MainWindowPanels
{
    public partial class CenterPanel : IUpdatingPanel
    {
        public CenterPanel()
        {
            InitializeComponent();
            OnSettingsUpdated(this, EventArgs.Empty);
            SettingsPanel.SizeChangeRequested += SettingsPanel_SizeChangeRequested;
        }
        
        private SharedState? state;
        
        /// <summary>
        /// The setter hands the same reference to both children, so replacing the state here
        /// replaces it in both at once.
        /// </summary>
        public SharedState? State
        {
            get => state;
            set
            {
                state = value;
                SettingsPanel.State = value;
                ViewerPanel.State = value;
            }
        }

        /// <summary>
        /// Left puts settings in an auto-width column 0 and lets the viewer fill column 1; Right
        /// mirrors that; Fill gives column 0 all the star width and sets column 1 to zero pixels,
        /// so the viewer in column 1 gets no space.
        /// </summary>
        private void SettingsPanel_SizeChangeRequested(object? sender, SettingPanelSizeChangeEventArgs args)
        {
            switch (args.Position)
            {
                case SettingPanelPositionType.Left:
                    SettingsPanel.SetValue(Grid.ColumnProperty, 0);
                    ViewerPanel.SetValue(Grid.ColumnProperty, 1);
                    Column0.Width = System.Windows.GridLength.Auto;
                    Column1.Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);
                    break;
                case SettingPanelPositionType.Right:
                    SettingsPanel.SetValue(Grid.ColumnProperty, 1);
                    ViewerPanel.SetValue(Grid.ColumnProperty, 0);
                    Column0.Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);
                    Column1.Width = System.Windows.GridLength.Auto;
                    break;
                case SettingPanelPositionType.Fill:
                    SettingsPanel.SetValue(Grid.ColumnProperty, 0);
                    ViewerPanel.SetValue(Grid.ColumnProperty, 1);
                    Column0.Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);
                    Column1.Width = new System.Windows.GridLength(0, System.Windows.GridUnitType.Pixel);
                    break;
                // An unrecognised position is logged as an error and then laid out as Left.
                default:
                    CtxLog.Log.WriteLine(CtxLog.Log.Level.Error, $"Unknown position: {args.Position}");
                    goto case SettingPanelPositionType.Left;
            }
        }
        
        public void OnSettingsUpdated(object? sender, EventArgs e)
        {
            // Inside the designer nothing is forwarded to the children.
            if (this.InDesignMode())
            {
                return;
            }

            SettingsPanel.OnSettingsUpdated(sender, e);
            ViewerPanel.OnSettingsUpdated(sender, e);
        }
    }
}
