/*
 * Walks up from an element one parent per recursive call and returns the first ancestor whose type
 * is T or derives from T, or null when the chain runs out.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace SyreBex.Gallery
{
    public static class DependencyObjectExtensions
    {
        public static T GetParentOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            Type type = typeof(T);

            if (element == null)
            {
                return null;
            }

            DependencyObject parent = VisualTreeHelper.GetParent(element);

            // When the visual tree gives no parent, the element's logical parent is tried instead,
            // so the walk can continue across content that is only in the logical tree.
            if (parent == null && ((FrameworkElement)element).Parent != null)
            {
                parent = ((FrameworkElement)element).Parent;
            }

            if (parent == null)
            {
                return null;
            }
            
            if (parent.GetType() == type ||  parent.GetType().IsSubclassOf(type) )
            {
                return parent as T;
            }

            return GetParentOfType<T>(parent);
        }
    }
}
