/*
 * Lets a WPF content control ask, through DesignerProperties, whether it is running inside a
 * designer.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace Scan.ExtensionMethods
{
    public static class ContentControlExtensions
    {
        public static bool InDesignMode(this ContentControl control)
        {
            return DesignerProperties.GetIsInDesignMode(control);
        }
    }
}
