/*
 * Enumerates the WPF visual tree lazily, either the direct children or all descendants, optionally
 * filtered by type. A null root yields an empty sequence, and null children are skipped. Since
 * these are iterators, nothing is walked until the result is enumerated.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Scan.ExtensionMethods
{
    public static class DependencyObjectExtensions
    {
        public static IEnumerable<DependencyObject> Children(this DependencyObject root)
        {
            if (root is null)
                yield break;

            // The child count is read again on every loop step, so enumeration follows the tree as
            // it is while it is being walked.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
            {
                var child = VisualTreeHelper.GetChild(root, i);
                if (child is not null)
                    yield return child;
            }
        }

        public static IEnumerable<T> ChildrenOf<T>(this DependencyObject root) where T : DependencyObject
        {
            foreach (var child in root.Children())
            {
                if (child is T childOfT)
                    yield return childOfT;
            }
        }

        /// <summary>
        /// Depth-first pre-order: each child is yielded before its own subtree, and siblings follow
        /// only after that subtree is finished.
        /// </summary>
        public static IEnumerable<DependencyObject> Descendants(this DependencyObject root)
        {
            if (root is null)
                yield break;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
            {
                var child = VisualTreeHelper.GetChild(root, i);
                if (child is not null)
                {
                    yield return child;

                    // Each level of depth adds a nested iterator, so deep trees cost one iterator
                    // per level for every yielded element.
                    foreach (var descendant in child.Descendants())
                        yield return descendant;
                }
            }
        }

        public static IEnumerable<T> DescendantsOf<T>(this DependencyObject root) where T : DependencyObject
        {
            foreach (var descendant in root.Descendants())
            {
                if (descendant is T descendantOfT)
                    yield return descendantOfT;
            }
        }
    }
}
