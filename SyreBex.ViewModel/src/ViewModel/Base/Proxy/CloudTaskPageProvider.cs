/*
 * Answers count, membership, index and page requests for a virtualizing collection by forwarding
 * each one to the shared CloudTaskCacheSource<T, V>.Instance, so every provider instance sees the
 * same cached items. Each Async method runs the same call inside Task.Run on the thread pool. Only
 * the two page readers take the cache's Locker; Count, Contains and IndexOf read the cache without
 * it. Placeholders are default(T), and OnReset ignores its argument.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SyreBex.Common.VirtualizingCollection.Interfaces;
using SyreBex.Common.Virtualization.Pageing;
using SyreBex.Global;
using SyreBex.Model;


namespace SyreBex.ViewModel.Base.Proxy
{
    public class CloudTaskPageProvider<T, V> : IPagedSourceProvider<T> where T :CloudTaskViewModel<V> where V :CloudTask, new()
    {
        /// <summary>
        /// Read from the cache on each access, so it can change between calls if the cache is
        /// modified elsewhere.
        /// </summary>
        public int Count => CloudTaskCacheSource<T, V>.Instance.Count;
        /// <summary>
        /// Has no setter or initializer, so it always reads false.
        /// </summary>
        public bool IsSynchronized { get; }
        public object SyncRoot => this;


        public bool Contains(T item)
        {
            try
            {
                return CloudTaskCacheSource<T, V>.Instance.Contains(item);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Exceptions thrown inside the Task.Run delegate are stored in the returned task and
        /// surface when it is awaited, not through this catch.
        /// </summary>
        public Task<bool> ContainsAsync(T item)
        {
            try
            {
                return Task.Run(() =>
                {
                    return CloudTaskCacheSource<T, V>.Instance.Contains(item);
                });
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public Task<int> GetCountAsync()
        {
            try
            {
                return Task.Run(() =>
                {
                    return CloudTaskCacheSource<T, V>.Instance.Count;
                });
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// pageoffset is an item offset passed straight to Skip, not a page number: pageoffset 40
        /// with count 20 returns items 40 to 59, fewer near the end, and an empty list when the
        /// offset is past the last item.
        /// </summary>
        public PagedSourceItemsPacket<T> GetItemsAt(int pageoffset, int count, bool usePlaceholder)
        {
            try
            {
                // Skip and Take are lazy, so the page is copied to a list while the lock is held,
                // before the consumer iterates Items.
                lock (CloudTaskCacheSource<T, V>.Instance.Locker)
                {
                    return new PagedSourceItemsPacket<T>()
                    {
                        LoadedAt = DateTime.Now,
                        Items = CloudTaskCacheSource<T, V>.Instance.Skip(pageoffset).Take(count).ToList()
                    };
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public Task<PagedSourceItemsPacket<T>> GetItemsAtAsync(int pageoffset, int count, bool usePlaceholder)
        {
            try
            {
                return Task.Run(() =>
                {
                    lock (CloudTaskCacheSource<T, V>.Instance.Locker)
                    {
                        // Same locked copy as GetItemsAt, taken on a thread-pool thread so the
                        // caller does not wait for the lock.
                        return new PagedSourceItemsPacket<T>()
                        {
                            LoadedAt = DateTime.Now,
                            Items = CloudTaskCacheSource<T, V>.Instance.Skip(pageoffset).Take(count).ToList()
                        };
                    }
                });
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns default(T) whatever the index, page and offset.
        /// </summary>
        public T GetPlaceHolder(int index, int page, int offset)
        {
            T item = default(T);
            try
            {
                item = item;
            }
            catch (Exception ex)
            {
                throw;
            }
            return item;
        }

        public int IndexOf(T item)
        {
            try
            {
                return CloudTaskCacheSource<T, V>.Instance.IndexOf(item);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public Task<int> IndexOfAsync(T item)
        {
            try
            {
                return Task.Run(() =>
                {
                    return CloudTaskCacheSource<T, V>.Instance.IndexOf(item);
                });
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Does nothing; Count is read from the cache each time, so there is no stored count here
        /// to reset.
        /// </summary>
        public void OnReset(int count)
        {
        }

    }
}
