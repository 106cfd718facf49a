/*
 * Refreshes a MemoryViewer's data from the dispatcher thread every 20 ms while enabled. While the
 * timer is on, the viewer's own update sleep is raised to 500 ms, and turning it off restores the
 * viewer's default.
 */
using System;
using GS.GUI.Viewer;
using System.Windows.Threading;

namespace Scan.Viewer
{
    public class ViewerUpdateTimer
    {
        private readonly DispatcherTimer timer;
        private readonly MemoryViewer viewer;

        private bool enabled;

        public ViewerUpdateTimer(MemoryViewer viewer)
        {
            this.viewer = viewer;
            timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(20),
            };

            timer.Tick += this.Timer_Tick;
        }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                viewer.SleepBetweenUpdates = value ? TimeSpan.FromMilliseconds(500) : viewer.DefaultSleepBetweenUpdates;
                timer.IsEnabled = enabled = value;
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Stopping first makes the 20 ms interval count from the end of each UpdateData
                // call, not from its start.
                timer.Stop();

                viewer.UpdateData(true, false);
            }
            finally
            {
                // Restarting in finally keeps the timer running when UpdateData throws, as long as
                // Enabled is still true.
                if (Enabled)
                {
                    timer.Start();
                }
            }
        }
    }
}
