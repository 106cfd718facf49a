/*
 * Panels holding a SharedState, with an OnSettingsUpdated method whose signature fits
 * EventHandler.
 */
using System;
using Scan.State;

namespace Scan.UserControls.MainWindowPanels
{
    public interface IUpdatingPanel
    {
        SharedState State { get; set; }
        void OnSettingsUpdated(object sender, EventArgs e);
    }
}
