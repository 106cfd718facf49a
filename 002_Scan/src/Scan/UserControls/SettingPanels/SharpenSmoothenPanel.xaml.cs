/*
 * Shows and edits the five sharpen and smoothen settings of the current task through numeric
 * setting controls bound to SharedState. OnSettingsUpdated re-initialises each control from the
 * current value, its preset default and limits taken from SettingsHelper. Sharpen radius is the
 * only fractional setting; the other four use the integer variants. Each ValueChanged handler
 * reads its control and writes the value into Settings.Current only when it differs from what is
 * stored. It then announces the change by setting name through State.Update.SendSettingsUpdated.
 * Nothing happens until State has been assigned.
 */
using System;
using System.Windows;
using Scan.Dialogs;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.State;
using Scan.DataTypes.Enums;
using Scan.DataTypes;
using Scan.Settings;

namespace Scan.UserControls.SettingPanels
{
    public partial class SharpenSmoothenPanel
    {
        public SharpenSmoothenPanel()
        {
            InitializeComponent();
            OnSettingsUpdated(this, EventArgs.Empty);
        }
        
        public SharedState? State { get; set; }

        public void OnSettingsUpdated(object sender, EventArgs e)
        {
            if (this.InDesignMode())
            {
                return;
            }

            // The constructor's call always arrives here with State still null, so it initialises
            // no control.
            if (State is null)
            {
                return;
            }

            var defaults = State.Settings.Preset.Task.SharpenSmoothen;
            var settings = State.Settings.Current.Task.SharpenSmoothen;

            // Radius is set up with Inc 0.1 and one decimal, unlike the integer controls below,
            // which use Inc 1.
            SharpenRadiusControl.Init(new SettingControlOptions
            {
                Default = defaults.SharpenRadius,
                Value = settings.SharpenRadius,
                Min = SettingsHelper.SharpenRadiusMin,
                Max = SettingsHelper.SharpenRadiusMax,
                Inc = 0.1,
                Decimals = 1,
            });

            // The remaining four use the integer form, so the handlers read them back through
            // ValueAsInt rather than Value.
            SharpenAmountControl.InitAsInt(new SettingControlOptionsAsInt
            {
                Default = defaults.SharpenAmount,
                Value = settings.SharpenAmount,
                Min = SettingsHelper.SharpenAmountMin,
                Max = SettingsHelper.SharpenAmountMax,
                Inc = 1,
            });

            SharpenThresholdControl.InitAsInt(new SettingControlOptionsAsInt
            {
                Default = defaults.SharpenThreshold,
                Value = settings.SharpenThreshold,
                Min = SettingsHelper.SharpenThresholdMin,
                Max = SettingsHelper.SharpenThresholdMax,
                Inc = 1,
            });

            SmoothenRadiusControl.InitAsInt(new SettingControlOptionsAsInt
            {
                Default = defaults.SmoothenRadius,
                Value = settings.SmoothenRadius,
                Min = SettingsHelper.SmoothenRadiusMin,
                Max = SettingsHelper.SmoothenRadiusMax,
                Inc = 1,
            });

            SmoothenAmountControl.InitAsInt(new SettingControlOptionsAsInt
            {
                Default = defaults.SmoothenAmount,
                Value = settings.SmoothenAmount,
                Min = SettingsHelper.SmoothenAmountMin,
                Max = SettingsHelper.SmoothenAmountMax,
                Inc = 1,
            });
        }
        
        private void SharpenRadiusControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (State is null)
            {
                return;
            }
            
            
            // Radius is a double, so equality is judged with a 1e-6 tolerance: a stored 1.0
            // against a control value of 1.0000001 counts as equal and sends nothing. A stored 1.0
            // against 1.1 differs by 0.1 and is written and announced.
            if (Math.Abs(State.Settings.Current.Task.SharpenSmoothen.SharpenRadius - SharpenRadiusControl.Value) > 1e-6)
            {
                State.Settings.Current.Task.SharpenSmoothen.SharpenRadius = SharpenRadiusControl.Value;
                State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(State.Settings.Current.Task.SharpenSmoothen.SharpenRadius));
            }
        }
        
        private void SharpenAmountControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (State is null)
            {
                return;
            }
            
            // Integer settings compare exactly against ValueAsInt; the double values carried in
            // the event arguments are not used.
            if (State.Settings.Current.Task.SharpenSmoothen.SharpenAmount != SharpenAmountControl.ValueAsInt)
            {
                State.Settings.Current.Task.SharpenSmoothen.SharpenAmount = SharpenAmountControl.ValueAsInt;
                State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(State.Settings.Current.Task.SharpenSmoothen.SharpenAmount));
            }
        }
        
        private void SharpenThresholdControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (State is null)
            {
                return;
            }
            
            if (State.Settings.Current.Task.SharpenSmoothen.SharpenThreshold != SharpenThresholdControl.ValueAsInt)
            {
                State.Settings.Current.Task.SharpenSmoothen.SharpenThreshold = SharpenThresholdControl.ValueAsInt;
                State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(State.Settings.Current.Task.SharpenSmoothen.SharpenThreshold));
            }
        }
        
        /// <summary>
        /// Same compare-then-write step as the sharpen handlers, so a ValueChanged that repeats the
        /// stored radius sends no notification.
        /// </summary>
        private void SmoothenRadiusControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (State is null)
            {
                return;
            }
            
            if (State.Settings.Current.Task.SharpenSmoothen.SmoothenRadius != SmoothenRadiusControl.ValueAsInt)
            {
                State.Settings.Current.Task.SharpenSmoothen.SmoothenRadius = SmoothenRadiusControl.ValueAsInt;
                State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(State.Settings.Current.Task.SharpenSmoothen.SmoothenRadius));
            }
        }
        
        /// <summary>
        /// Last of the five handlers, and the same pattern applies: an unchanged amount is neither
        /// written nor announced.
        /// </summary>
        private void SmoothenAmountControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (State is null)
            {
                return;
            }
            
            if (State.Settings.Current.Task.SharpenSmoothen.SmoothenAmount != SmoothenAmountControl.ValueAsInt)
            {
                State.Settings.Current.Task.SharpenSmoothen.SmoothenAmount = SmoothenAmountControl.ValueAsInt;
                State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(State.Settings.Current.Task.SharpenSmoothen.SmoothenAmount));
            }
        }
    }
}
