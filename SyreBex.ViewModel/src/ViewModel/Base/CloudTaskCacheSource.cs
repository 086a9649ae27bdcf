/*
 * Holds one shared list of task view models per closed generic type. Every read and write goes
 * through Locker, so paging, counting and edits from different threads don't interleave.
 */
using SyreBex.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 传输任务视图模型的缓存，每种任务一份；虚拟化列表按页从这里读取。
    /// 枚举取加锁时的快照，其他线程增删不影响正在进行的遍历
    /// </summary>
    public class CloudTaskCacheSource<T, V> : IEnumerable<T> where T : CloudTaskViewModel<V> where V : CloudTask, new()
    {
        /// <summary>
        /// The static field is per closed type, so each T,V pair gets its own separate singleton.
        /// </summary>
        private static readonly CloudTaskCacheSource<T, V> _instance = new CloudTaskCacheSource<T, V>();

        private readonly List<T> _items = new List<T>();

        /// <summary>
        /// Private, so Instance is the only way to reach the cache.
        /// </summary>
        private CloudTaskCacheSource() { }

        public static CloudTaskCacheSource<T, V> Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// 缓存锁，列表视图模型的增删与分页读取共用
        /// </summary>
        public object Locker { get; } = new object();

        /// <summary>
        /// 批量获取下载地址时的锁
        /// </summary>
        public object PathGetLocker { get; } = new object();

        public int Count
        {
            get { lock (Locker) { return _items.Count; } }
        }

        public void Add(T item)
        {
            lock (Locker) { _items.Add(item); }
        }

        public void Insert(int index, T item)
        {
            lock (Locker) { _items.Insert(index, item); }
        }

        public bool Remove(T item)
        {
            lock (Locker) { return _items.Remove(item); }
        }

        public int IndexOf(T item)
        {
            lock (Locker) { return _items.IndexOf(item); }
        }

        public bool Contains(T item)
        {
            lock (Locker) { return _items.Contains(item); }
        }

        public void Clear()
        {
            lock (Locker) { _items.Clear(); }
        }

        /// <summary>
        /// 所有任务已传输字节数之和
        /// </summary>
        public long GetPositionSum()
        {
            lock (Locker)
            {
                // Null entries and entries without a Task are skipped; an empty cache sums to 0.
                return _items.Where(x => x != null && x.Task != null).Sum(x => x.Task.Position);
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            lock (Locker)
            {
                // Copies the list inside the lock and enumerates the copy after the lock is
                // released. Callers hold no lock while iterating and see the items as they were at
                // this call.
                return _items.ToList().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
