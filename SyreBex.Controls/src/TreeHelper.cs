/*
 * Depth-first searches of the visual tree under a given element, neither of which includes the
 * parent itself. FindChild returns the first match by type and Name, checking each child before
 * descending into it. FindChildren lazily yields every element of the type, each before its own
 * descendants.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace SyreBex.Controls
{
    /// <summary>
    /// 可视树查找
    /// </summary>
    public static class TreeHelper
    {
        /// <summary>
        /// 在 parent 的可视树中查找名为 childName 的 T 类型元素（含模板中的元素），找不到返回 null
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                FrameworkElement element = child as FrameworkElement;
                // Only FrameworkElements carry a Name, so an element of the right type without one
                // is skipped here but still searched below.
                if (child is T && element != null && element.Name == childName)
                {
                    return (T)child;
                }
                // Recursion goes all the way into child i before trying child i+1, so the first
                // hit in tree order wins, not the shallowest one.
                T found = FindChild<T>(child, childName);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// parent 可视树中所有 T 类型的元素
        /// </summary>
        public static IEnumerable<T> FindChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
            {
                yield break;
            }
            // As an iterator, this body runs only when enumerated, so it reads the tree as it
            // stands at that moment.
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T)
                {
                    yield return (T)child;
                }
                // A T yielded above is still descended into, so matches nested inside it are
                // yielded too.
                foreach (T descendant in FindChildren<T>(child))
                {
                    yield return descendant;
                }
            }
        }
    }
}
