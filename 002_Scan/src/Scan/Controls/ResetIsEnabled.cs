/*
 * A ContentControl whose IsEnabled coercion keeps its own value, so a disabled ancestor no longer
 * disables it or its content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Scan.Controls
{
    public class ResetIsEnabled : ContentControl
    {
        static ResetIsEnabled()
        {
            IsEnabledProperty.OverrideMetadata(typeof(ResetIsEnabled), new UIPropertyMetadata(true, (_, __) => { }, (_, x) => { return x; }));
        }
    }
}
