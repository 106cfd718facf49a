/*
 * Sizes a grid label column to the widest descendant TextBlock that uses the setting label style.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Scan.ExtensionMethods;

namespace Scan.Helpers; 

public static class LabelColumnHelper
{
    public static void FitWidth(ColumnDefinition column, DependencyObject parent)
    {
        double width = GetMaximumSettingLabelWidth(parent);
        // IsNormal is false for zero, so when there are no matching labels, or none has been
        // measured yet, the column keeps its width.
        if (double.IsNormal(width)) column.Width = new GridLength(width);
    }

    private static double GetMaximumSettingLabelWidth(DependencyObject parent)
    {
        return GetSettingLabels(parent).Select(x => x.ActualWidth).DefaultIfEmpty(0).Max();
    }

    private static IEnumerable<TextBlock> GetSettingLabels(DependencyObject parent)
    {
        // Only TextBlocks whose Style is the very same shared setting-label style object are
        // yielded.
        foreach (TextBlock label in parent.DescendantsOf<TextBlock>())

            if (label.Style == ResourceHelper.SettingLabelTextBlockStyle)
                yield return label;
    }
}
