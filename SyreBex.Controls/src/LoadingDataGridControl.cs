/*
 * Turns selection changes into UXEvent, passing a freshly built typed list of the selected items
 * as the sender.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;

namespace SyreBex.Controls
{
    /// <summary>
    /// 传输列表的表格。选中项变化时发出 UXEvent：sender 为选中项的 List&lt;T&gt;（T 为选中项的类型），
    /// 没有选中项时为 null
    /// </summary>
    public class LoadingDataGridControl : DataGrid
    {
        /// <summary>
        /// 选中项变化
        /// </summary>
        public event EventHandler UXEvent;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (UXEvent == null)
            {
                return;
            }
            if (SelectedItems.Count == 0)
            {
                UXEvent(null, e);
                return;
            }
            // The list's element type is the runtime type of the first selected item, and later
            // items not assignable to it are left out. For example, a Derived item followed by a
            // Base item gives a list holding only the Derived one.
            Type itemType = SelectedItems[0].GetType();
            IList selected = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
            foreach (object item in SelectedItems)
            {
                if (itemType.IsInstanceOfType(item))
                {
                    selected.Add(item);
                }
            }
            UXEvent(selected, e);
        }
    }
}
