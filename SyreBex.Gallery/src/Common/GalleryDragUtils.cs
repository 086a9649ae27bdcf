/*
 * Walks the WPF visual tree up or down from a given element to find the nearest element of a given
 * type. Both helpers return null when the start is null or no match exists.
 */
using System.Windows;
using System.Windows.Media;

namespace SyreBex.Gallery.Common
{
    /// <summary>
    /// 拖拽时在可视树中查找元素
    /// </summary>
    public static class GalleryDragUtils
    {
        /// <summary>
        /// 从 child 向上查找最近的 T 类型元素（不含 child 自身），找不到返回 null
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = child == null ? null : VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            return parent as T;
        }

        /// <summary>
        /// 在 parent 之下深度优先查找第一个 T 类型元素，找不到返回 null
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                // Each child is tested before its own subtree, so the first match in child order
                // is returned, even when a shallower match sits under a later sibling.
                T found = child as T ?? FindVisualChild<T>(child);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
    }
}
