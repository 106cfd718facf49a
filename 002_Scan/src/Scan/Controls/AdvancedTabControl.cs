/*
 * A TabControl that gives UI automation a plain FrameworkElementAutomationPeer instead of its
 * usual TabControlAutomationPeer.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Scan.Controls
{
    public class AdvancedTabControl : TabControl
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new FrameworkElementAutomationPeer(this);
        }
    }
}
