/*
 * Runs queued calls on background threads, highest priority first and in queue order within a
 * priority; the reversed comparer on _queues puts Highest (4) ahead of Normal (2). Enqueue wraps
 * each call in a WorkItem under _locker, then either pulses one waiting worker or, if none is idle
 * and fewer than MaxThreads exist, starts a new one. Each worker loops in Work, takes the first
 * item from the highest non-empty queue under the same lock, and runs it outside the lock. Threads
 * are created on demand and never exit; idle ones block in Monitor.Wait. The returned WorkItem
 * lets a caller cancel an item only while it is still queued.
 */
using System.Collections.Generic;
using System.Threading;
using SyreBex.Utils.Helpers;

namespace SyreBex.Utils.STP
{
    /// <summary>
    /// 线程池：工作项按优先级排队，由至多MaxThreads个后台线程执行，线程按需创建、空闲时等待
    /// </summary>
    public class SmartThreadPool
    {
        #region private members

        /// <summary>
        /// One queue per priority; workers always take from the highest non-empty one.
        /// </summary>
        private readonly SortedDictionary<WorkItemPriority, Queue<WorkItem>> _queues =
            new SortedDictionary<WorkItemPriority, Queue<WorkItem>>(Comparer<WorkItemPriority>.Create((a, b) => b.CompareTo(a)));

        /// <summary>
        /// Guards the queues, _threadCount and _idleCount; workers also wait on this object and are
        /// pulsed through it.
        /// </summary>
        private readonly object _locker = new object();

        /// <summary>
        /// Threads started so far. It only grows because workers never exit, so once it reaches
        /// MaxThreads, new items wait for a running worker.
        /// </summary>
        private int _threadCount;

        /// <summary>
        /// Workers waiting for an item and not yet woken.
        /// </summary>
        private int _idleCount;

        #endregion

        /// <summary>
        /// maxThreads must be at least 1 for any item to run; the default allows up to 25 workers.
        /// </summary>
        public SmartThreadPool(int maxThreads = 25)
        {
            MaxThreads = maxThreads;
        }

        /// <summary>
        /// 最大工作线程数
        /// </summary>
        public int MaxThreads { get; }

        #region QueueWorkItem

        /// <summary>
        /// Each overload binds the action and its argument values into a parameterless closure when
        /// the item is queued, so every item is stored the same way.
        /// </summary>
        public IWorkItemResult QueueWorkItem<T>(Action<T> action, T arg, WorkItemPriority priority)
        {
            return Enqueue(() => action(arg), priority);
        }

        public IWorkItemResult QueueWorkItem<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2, WorkItemPriority priority)
        {
            return Enqueue(() => action(arg1, arg2), priority);
        }

        public IWorkItemResult QueueWorkItem<T1, T2, T3>(Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3, WorkItemPriority priority)
        {
            return Enqueue(() => action(arg1, arg2, arg3), priority);
        }

        #endregion

        #region private methods

        private IWorkItemResult Enqueue(System.Action work, WorkItemPriority priority)
        {
            var item = new WorkItem(work);
            lock (_locker)
            {
                if (!_queues.TryGetValue(priority, out var queue))
                {
                    // A priority's queue is created on first use and kept afterwards, even when it
                    // is empty.
                    _queues[priority] = queue = new Queue<WorkItem>();
                }
                queue.Enqueue(item);
                if (_idleCount > 0)
                {
                    // The waker counts the worker as busy, so a second item queued before it wakes
                    // starts another thread instead of waiting behind the first.
                    _idleCount--;
                    Monitor.Pulse(_locker);
                }
                else if (_threadCount < MaxThreads)
                {
                    _threadCount++;
                    // Background threads do not keep the process alive. The new thread finds this
                    // item on its first pass through Work.
                    new Thread(Work) { IsBackground = true, Name = "SmartThreadPool" }.Start();
                }
            }
            return item;
        }

        private void Work()
        {
            while (true)
            {
                WorkItem item = null;
                lock (_locker)
                {
                    while (item == null)
                    {
                        // Values are returned in comparer order, so the first non-empty queue is
                        // the highest priority that has work.
                        foreach (var queue in _queues.Values)
                        {
                            if (queue.Count > 0)
                            {
                                item = queue.Dequeue();
                                break;
                            }
                        }
                        if (item == null)
                        {
                            _idleCount++;
                            // Wait releases _locker while blocked and takes it back before the
                            // rescan; the waker has already removed this worker from _idleCount.
                            Monitor.Wait(_locker);
                        }
                    }
                }
                // Runs outside the lock so that other workers can dequeue while this item
                // executes.
                item.Run();
            }
        }

        #endregion

        /// <summary>
        /// A queued call and its state: 0 queued, 1 started, 2 cancelled.
        /// </summary>
        private class WorkItem : IWorkItemResult
        {
            private readonly System.Action _work;

            private int _state;

            public WorkItem(System.Action work)
            {
                _work = work;
            }

            /// <summary>
            /// Only an item still in state 0 can be cancelled. A cancelled item stays in its queue
            /// and is thrown away when a worker reaches it.
            /// </summary>
            public bool Cancel(bool abortExecution)
            {
                return Interlocked.CompareExchange(ref _state, 2, 0) == 0;
            }

            public void Run()
            {
                // Claims the item atomically and skips a cancelled (2) one; once this succeeds,
                // Cancel's compare-exchange fails.
                if (Interlocked.CompareExchange(ref _state, 1, 0) != 0)
                {
                    return;
                }
                try
                {
                    _work();
                }
                catch (System.Exception ex)
                {
                    // Exceptions are logged and swallowed so the worker survives to take the next
                    // item.
                    LogHelper.WriteErrorLog(ex);
                }
            }
        }
    }
}
