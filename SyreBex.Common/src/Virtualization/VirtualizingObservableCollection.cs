/*
 * Maps each index to a page number and offset, fetches a page from the provider on first use and
 * caches it, and evicts the least recently used page once more than _maxPages are held. Every
 * change drops all cached pages, adjusts the cached count and raises CollectionChanged through the
 * VirtualizationManager. Contains and IndexOf ask the provider directly, and enumeration walks the
 * indexer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using SyreBex.Common.VirtualizingCollection;
using SyreBex.Common.VirtualizingCollection.Interfaces;

namespace SyreBex.Common.Virtualization
{
    /// <summary>
    /// A list that reads its items page by page from a paged source provider and keeps at most
    /// maxPages pages in memory. The owner changes the provider's source first and then calls
    /// Add, Insert, Remove or Clear here, which adjust the count, drop the loaded pages and raise
    /// CollectionChanged through the VirtualizationManager.
    /// </summary>
    public class VirtualizingObservableCollection<T> : IList<T>, IList, INotifyCollectionChanged
    {
        private readonly IPagedSourceProvider<T> _provider;
        private readonly int _pageSize;
        private readonly int _maxPages;
        /// <summary>
        /// Cached pages keyed by page number; each list holds whatever the provider returned for
        /// that page's range.
        /// </summary>
        private readonly Dictionary<int, List<T>> _pages = new Dictionary<int, List<T>>();
        /// <summary>
        /// Cached page numbers ordered by last use, oldest first; it always lists the same pages as
        /// _pages.
        /// </summary>
        private readonly LinkedList<int> _touched = new LinkedList<int>();
        private readonly object _lock = new object();
        /// <summary>
        /// -1 means unknown; the Count getter then reads the provider.
        /// </summary>
        private int _count = -1;

        public VirtualizingObservableCollection(IPagedSourceProvider<T> provider, IPageReclaimer<T> reclaimer, IPageExpiryComparer expiryComparer, int pageSize, int maxPages)
        {
            _provider = provider;
            _pageSize = pageSize;
            _maxPages = maxPages;
            // read now: a later Add follows the provider's own add and counts from the count before it
            _count = provider.Count;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count
        {
            get
            {
                lock (_lock)
                {
                    if (_count < 0)
                    {
                        _count = _provider.Count;
                    }
                    return _count;
                }
            }
        }

        public T this[int index]
        {
            get
            {
                lock (_lock)
                {
                    if (index < 0 || index >= Count)
                    {
                        throw new ArgumentOutOfRangeException(nameof(index));
                    }
                    // Example: page size 50 and index 120 give page 2, offset 20.
                    var items = GetPage(index / _pageSize);
                    int offset = index % _pageSize;
                    // If the provider returned a short page, positions past its end read as
                    // default(T).
                    return offset < items.Count ? items[offset] : default(T);
                }
            }
            set { throw new NotSupportedException(); }
        }

        private List<T> GetPage(int page)
        {
            if (!_pages.TryGetValue(page, out var items))
            {
                // A null packet or null Items is cached as an empty page, so the provider is not
                // asked again until the next change clears the cache.
                items = _provider.GetItemsAt(page * _pageSize, _pageSize, false)?.Items?.ToList() ?? new List<T>();
                _pages[page] = items;
                // The new page is not in _touched yet, so the front entry is the least recently
                // used older page. Example: maxPages 2, with pages 0 then 1 used, reading page 5
                // evicts page 0.
                if (_pages.Count > _maxPages)
                {
                    _pages.Remove(_touched.First.Value);
                    _touched.RemoveFirst();
                }
            }
            _touched.Remove(page);
            _touched.AddLast(page);
            return items;
        }

        private void Changed(int delta, NotifyCollectionChangedEventArgs e)
        {
            // int.MinValue marks a reset; any other delta is added to the current count, e.g. 10
            // and -1 give 9. Indices shift after a change, so all cached pages are dropped rather
            // than patched.
            lock (_lock)
            {
                // a reset (Clear) takes the provider's count: empty after the source was emptied,
                // or what was loaded into it meanwhile
                _count = delta == int.MinValue ? _provider.Count : Count + delta;
                _pages.Clear();
                _touched.Clear();
            }
            // Raised outside the lock; the manager queues it for the UI thread, or runs it here
            // when UiThreadExcecuteAction is not set.
            VirtualizationManager.Instance.RunOnUi(() => CollectionChanged?.Invoke(this, e));
        }

        public void Add(T item) => Insert(Count, item);

        public void Insert(int index, T item) => Changed(1, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));

        public bool Remove(T item)
        {
            int index = IndexOf(item);
            // Not found by the provider: no count change and no event.
            if (index < 0)
            {
                return false;
            }
            Changed(-1, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
            return true;
        }

        /// <summary>
        /// Goes through the indexer, so an out-of-range index throws before anything changes.
        /// </summary>
        public void RemoveAt(int index) => Remove(this[index]);

        public void Clear() => Changed(int.MinValue, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

        public bool Contains(T item) => _provider.Contains(item);

        public int IndexOf(T item) => _provider.IndexOf(item);

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return this[i];
            }
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            foreach (var item in this)
            {
                array[arrayIndex++] = item;
            }
        }

        public bool IsReadOnly => false;

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        #region IList
        object IList.this[int index] { get { return this[index]; } set { throw new NotSupportedException(); } }
        bool IList.IsFixedSize => false;
        bool ICollection.IsSynchronized => false;
        object ICollection.SyncRoot => _lock;
        int IList.Add(object value) { Add((T)value); return Count - 1; }
        /// <summary>
        /// A null or non-T value is neither contained nor found.
        /// </summary>
        bool IList.Contains(object value) => value is T item && Contains(item);
        int IList.IndexOf(object value) => value is T item ? IndexOf(item) : -1;
        void IList.Insert(int index, object value) => Insert(index, (T)value);
        void IList.Remove(object value) => Remove((T)value);
        void ICollection.CopyTo(Array array, int index) { foreach (var item in this) array.SetValue(item, index++); }
        #endregion
    }
}
