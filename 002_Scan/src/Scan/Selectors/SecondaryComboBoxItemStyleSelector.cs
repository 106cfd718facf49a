/*
 * Chooses the secondary combo box style for each item: a null item gets the secondary separator
 * style and any other item gets the secondary item style, both from ResourceHelper.
 */
using Scan.Helpers;
using System.Windows;
using System.Windows.Controls;

namespace Scan.Selectors
{
    public class SecondaryComboBoxItemStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object? item, DependencyObject container)
        {
            if (item is null)
            {
                return ResourceHelper.SecondaryComboBoxSeparatorStyle;
            }
            else
            {
                return ResourceHelper.SecondaryComboBoxItemStyle;
            }
        }
    }
}
