/*
 * A RepeatButton that raises Stop each time IsPressed changes.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Scan.Controls
{
    public class AdvancedRepeatButton : RepeatButton
    {
        protected override void OnIsPressedChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsPressedChanged(e);

            // e.NewValue is not checked, so both press and release raise Stop.
            Stop?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler Stop;
    }
}
