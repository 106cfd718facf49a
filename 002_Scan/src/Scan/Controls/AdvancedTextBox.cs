/*
 * A TextBox that debounces validation: each text change restarts a DispatcherTimer, and
 * RequestValidation fires when the timer ticks after Timeout of quiet, or at once when focus is
 * lost.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Scan.Controls
{
    public class AdvancedTextBox : TextBox
    {
        private readonly DispatcherTimer timer = new DispatcherTimer();

        private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(2);
        /// <summary>
        /// The callback copies each new Timeout into the timer's Interval. The constructor copies
        /// the initial value, because the callback does not run for the default.
        /// </summary>
        public static readonly DependencyProperty TimeoutProperty = DependencyProperty.Register(nameof(Timeout), typeof(TimeSpan), typeof(AdvancedTextBox), new PropertyMetadata(DefaultTimeout, (d, e) => ((AdvancedTextBox)d).timer.Interval = (TimeSpan)e.NewValue));

        public AdvancedTextBox()
        {
            timer.Interval = Timeout;
            timer.Tick += Timer_Tick;
        }

        public TimeSpan Timeout
        {
            get => (TimeSpan)GetValue(TimeoutProperty);
            set => SetValue(TimeoutProperty, value);
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            timer.Stop();

            RequestValidation?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler RequestValidation;

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);

            // Stop then Start restarts the countdown. For example, edits at 0.0s, 1.5s and 3.0s
            // with a 2s timeout raise only one tick, at 5.0s.
            timer.Stop();

            timer.Start();
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);

            // Stopping first keeps a pending tick from raising a second validation after this
            // immediate one.
            timer.Stop();

            RequestValidation?.Invoke(this, EventArgs.Empty);
        }
    }
}
