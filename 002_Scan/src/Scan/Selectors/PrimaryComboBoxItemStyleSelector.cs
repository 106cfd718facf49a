/*
 * Chooses the primary combo box style for each item: a null item gets the separator style and any
 * other item gets the normal item style, both from ResourceHelper.
 */
using Scan.Helpers;
using System.Windows;
using System.Windows.Controls;

namespace Scan.Selectors
{
    public class PrimaryComboBoxItemStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object? item, DependencyObject container)
        {
            if (item is null)
            {
                return ResourceHelper.PrimaryComboBoxSeparatorStyle;
            }
            else
            {
                return ResourceHelper.PrimaryComboBoxItemStyle;
            }
        }
    }
}
