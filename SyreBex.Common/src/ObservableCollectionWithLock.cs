using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SyreBex.Common
{
    /// <summary>
    /// An ObservableCollection whose changes take one lock and whose enumeration walks a copy, so
    /// one thread may query it while another changes it.
    /// </summary>
    public class ObservableCollectionWithLock<T> : ObservableCollection<T>, IEnumerable<T>
    {
        private readonly object _lock = new object();

        protected override void InsertItem(int index, T item)
        {
            lock (_lock) { base.InsertItem(index, item); }
        }

        protected override void RemoveItem(int index)
        {
            lock (_lock) { base.RemoveItem(index); }
        }

        protected override void SetItem(int index, T item)
        {
            lock (_lock) { base.SetItem(index, item); }
        }

        protected override void ClearItems()
        {
            lock (_lock) { base.ClearItems(); }
        }

        public new IEnumerator<T> GetEnumerator()
        {
            lock (_lock) { return Items.ToList().GetEnumerator(); }
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Removes every item that matches and returns the removed items.
        /// </summary>
        public IEnumerable<T> RemoveAllResult(Predicate<T> match)
        {
            var removed = new List<T>();
            lock (_lock)
            {
                for (int i = Count - 1; i >= 0; i--)
                {
                    if (match(this[i]))
                    {
                        removed.Insert(0, this[i]);
                        RemoveAt(i);
                    }
                }
            }
            return removed;
        }
    }
}
