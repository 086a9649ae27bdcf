/*
 * Backs a paged, virtualized list of transfer tasks in which each item is a view model wrapping
 * one task model. Scrolling to the bottom calls LoadMore, which asks the subclass's GetPageList
 * for the page after the last shown task. LoadMoreTask wraps the returned models, and Add queues
 * each one onto the UI dispatcher, where it goes into both the shared CloudTaskCacheSource and
 * Tasks. Remove keeps the running totals in step as items leave. Deletion runs through DeleteList,
 * an optional confirmation prompt, ConfirmDeleteList and then de, and counter writes and list
 * changes are made under a lock object shared with the cache source for the same type pair.
 */
using SyreBex.Common.EventParameter;
using SyreBex.Common.Mvvm;
using SyreBex.Common.VirtualizingCollection.Interfaces;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.ViewModel.Base.Proxy;
using SyreBex.Common.Virtualization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using SyreBex.Utils.Helpers;
using SyreBex.Global;
using System.Windows.Controls.Primitives;
using System.Threading.Tasks;
using SyreBex.Service.OperationLog;
using SyreBex.Common.Enum;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// T is the item view model and V the task model it wraps; V must have a parameterless
    /// constructor.
    /// </summary>
    public abstract class BaseListViewModel<T,V> : BindableBase,IListAction<T> where T : CloudTaskViewModel<V> where V : CloudTask,new()
    {
        /// <summary>
        /// 所有的tasks
        /// </summary>
        public VirtualizingObservableCollection<T> Tasks { get; private set; }

        /// <summary>
        /// Number of tasks still counted; Remove lowers it by one for each item removed without
        /// success, and Tasks_CollectionChanged zeroes it when the list becomes empty.
        /// </summary>
        public int TotalCount
        {
            get { return _totalCount; }
            set
            {
                // Monitor locks are re-entrant, so setting this from code already inside
                // lock(locker), as ClearAll does, does not block itself.
                lock (locker)
                {
                    SetProperty(ref _totalCount, value);
                }
            }
        }

        /// <summary>
        /// Sum of task lengths; Remove subtracts the removed task's TotalLength, so 500 less a task
        /// of length 100 leaves 400.
        /// </summary>
        public long TotalSize
        {
            get { return _totalSize; }
            set
            {
                lock (locker)
                {
                    SetProperty(ref _totalSize, value);
                }
            }
        }

        /// <summary>
        /// Copy of TotalCount for the transfer window title, refreshed on each in-list Remove and
        /// zeroed by ClearAll.
        /// </summary>
        public int TransferWindowTitleTotalCount
        {
            get { return _transferWindowTitleTotalCount; }
            set
            {
                lock (locker)
                {
                    SetProperty(ref _transferWindowTitleTotalCount, value);
                }
            }
        }

        /// <summary>
        /// Raised by one for each task Remove receives with isSuccess true.
        /// </summary>
        public int SuccessedCount
        {
            get { return _successedCount; }
            set
            {
                lock (locker)
                {
                    SetProperty(ref _successedCount, value);
                }
            }
        }

        public int TransferWindowTitleSuccessedCount
        {
            get { return _transferWindowTitleSuccessedCount; }
            set
            {
                lock (locker)
                {
                    SetProperty(ref _transferWindowTitleSuccessedCount, value);
                }
            }
        }
        /// <summary>
        /// Plain field with no change notification, like the two prompt texts below.
        /// </summary>
        public string _downloadorupload;

        public string DownloadOrUpload
        {
            get { return _downloadorupload; }
            set { _downloadorupload = value; }
        }
        /// <summary>
        /// Read by DeletePrompt at call time, so it only has to be set before a delete-all is
        /// requested.
        /// </summary>
        private string _deleteAllText;
        public string DeleteAllText
        {
            get { return _deleteAllText; }
            set
            {
                _deleteAllText = value;
            }
        }
        private string _deleteSelectedText;
        public string DeleteSelectedText
        {
            get { return _deleteSelectedText; }
            set
            {
                _deleteSelectedText = value;
            }
        }

        /// <summary>
        /// Prompt used for delete confirmations; SetPromptModel runs before each prompt so the
        /// subclass can reset it, and DeletePrompt then overwrites its Text.
        /// </summary>
        public PromptModel PromptModel
        {
            get { return _promptModel; }
            set
            {
                SetProperty(ref _promptModel, value);
            }
        }

        /// <summary>
        /// Taken from the cache source singleton for this T and V pair, so the cache source and
        /// every list of the same pair lock one object.
        /// </summary>
        protected object locker = CloudTaskCacheSource<T, V>.Instance.Locker;

        /// <summary>
        /// Cleared while ClearAll queues its clear and set again straight after; this class only
        /// writes it, for subclasses to read.
        /// </summary>
        protected bool isAuto = true;

        private int _totalCount = 0;
        private long _totalSize = 0;
        private int _transferWindowTitleTotalCount = 0;
        private int _successedCount = 0;
        private int _transferWindowTitleSuccessedCount = 0;

        private PromptModel _promptModel;

        /// <summary>
        /// Last task model a page was requested after; LoadMore compares against it so scrolling
        /// again at the same bottom item requests nothing new.
        /// </summary>
        private V _lastTask;

        public BaseListViewModel()
        {
            // The page provider feeds the virtualized collection, and the handler resets the
            // totals whenever the list becomes empty.
            this.Tasks = new VirtualizingObservableCollection<T>(new CloudTaskPageProvider<T,V>(),null,null, 100, 100);
            this.Tasks.CollectionChanged += Tasks_CollectionChanged;
            DeleteAllCommand = new RelayCommand(DeleteAll);
            DeleteListCommand = new RelayCommand<object>(DeleteList);
            ScrollCommand = new RelayCommand<object>(OnScroll);
            _promptModel = new PromptModel{ };
            // This abstract call runs the subclass override before the subclass's own constructor
            // body, so the override cannot rely on fields that body sets.
            SetPromptModel();
        }

        /// <summary>
        /// Reads Count under the lock, then, only when the list is empty, zeroes the totals and
        /// calls the ClearDoneSize hook so a subclass can reset its own done-size figure.
        /// </summary>
        private void Tasks_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            int count = 0;
            lock (locker)
            {
                count = Tasks.Count;
            }
            if (count == 0)
            {
                TotalCount = 0;
                SuccessedCount = 0;
                TotalSize = 0;
                ClearDoneSize();
            }
        }

        /// <summary>
        /// Hook with no work here; called when the list becomes empty.
        /// </summary>
        public virtual void ClearDoneSize()
        {

        }

        //页面滚动
        private void OnScroll(object param)
        {
            var e = param as ScrollChangedEventArgs;
            if (e != null)
            {
                var scrollViewer = e.OriginalSource as ScrollViewer;
                // Loads only at the very bottom: with ScrollableHeight 900, an offset of 900
                // requests the next 100 tasks and 899 requests nothing.
                if (scrollViewer != null && e.VerticalOffset >= scrollViewer.ScrollableHeight)
                {
                    LoadMore(100);
                }
            }
        }

        /// <summary>
        /// Requests the next page unless all tasks fit within one page or the bottom item has not
        /// changed since the previous request.
        /// </summary>
        protected virtual void LoadMore(int count)
        {
            lock (locker)
            {
                // For example, TotalCount 80 with count 100 returns at once, while TotalCount 250
                // goes on to request a page.
                if (TotalCount <= count)
                {
                    return;
                }
                V lastTask = default(V);
                if (Tasks.Count > 0)
                {
                    lastTask = Tasks.Last<T>().Task;

                    // The same bottom item as last time means that page was already asked for, so
                    // nothing is requested again.
                    if (lastTask != null && _lastTask == lastTask)
                    {
                        return;
                    }

                    _lastTask = lastTask;
                }
                else
                {
                    lastTask = default(V);
                }

                GetPageList(_lastTask, count);
            }
        }

        /// <summary>
        /// Wraps each task model through T's constructor that takes one V; Activator.CreateInstance
        /// throws if T has no such constructor. Each wrapper goes through Add, so it reaches the
        /// list later on the dispatcher. A null list does nothing.
        /// </summary>
        protected void LoadMoreTask(List<V> tasks)
        {
            if (tasks == null)
            {
                return;
            }

            lock (locker)
            {
                foreach (var task in tasks)
                {
                    var ts = Activator.CreateInstance(typeof(T), new object[] { task }) as T;
                    if (ts != null)
                    {
                        this.Add(ts);
                    }
                }
            }
        }
        /// <summary>
        /// 清空任务
        /// </summary>
        public void ClearAll()
        {
            // Runs on a worker thread: clearing the cache source and Tasks is queued to the UI
            // dispatcher, while the title counters are zeroed here under the lock.
            Task.Run(() =>
            {
                lock (locker)
                {
                    isAuto = false;
                    DispatcherHelper.RunAsync((Action)(() =>
                    {
                        CloudTaskCacheSource<T, V>.Instance.Clear();
                        this.Tasks.Clear();
                    }));
                    isAuto = true;
                    TransferWindowTitleSuccessedCount = 0;
                    TransferWindowTitleTotalCount = 0;
                }
            });
        }

        protected void DeleteAll()
        {
            DeletePrompt(true);
        }

        /// <summary>
        /// Resets the prompt, puts in the matching text and pairs it with the answer handler:
        /// ConfirmDeleteList for a selection, the subclass's ConfirmDelete for delete-all.
        /// </summary>
        public void DeletePrompt(bool isDeleteALL = true)
        {
            if (isDeleteALL == false)
            {
                SetPromptModel();
                this.PromptModel.Text = DeleteSelectedText;
                new ShowBoxEventArgs(PromptModel, ConfirmDeleteList);
            }
            else
            {
                SetPromptModel();
                this.PromptModel.Text = DeleteAllText;
                new ShowBoxEventArgs(PromptModel, ConfirmDelete);

            }
        }

        /// <summary>
        /// Selection held between DeleteList and the answer to the prompt; ConfirmDeleteList reads
        /// it, and so does de on a thread-pool thread.
        /// </summary>
        private object[] deletetasks;

        protected virtual void DeleteList(object items)
        {
            // items must be an IEnumerable<object>, or ToArray throws on the null the cast yields;
            // one item or none deletes at once without a prompt, two or more ask first.
            var tasks = (items as IEnumerable<object>).ToArray();
            deletetasks = tasks;
            if (tasks.Length <= 1)
            {
                this.ConfirmDeleteList(true);
            }
            else
            {
                DeletePrompt(false);
            }
        }

        /// <summary>
        /// On confirmation runs de on the thread pool; on refusal only writes an operation record
        /// for the kind of the first item, with 0 where de writes 1, and deletes nothing.
        /// </summary>
        private void ConfirmDeleteList(bool isdelete)
        {
            if (isdelete)
            {
                Task.Run(de);
            }
            else
            {
                if (deletetasks.FirstOrDefault() is DownloadViewModel)
                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.Download_Manage, OperateType.Delete, 0, OperationLogManger.GetExtend(Pairing.PairedWith("num", deletetasks.Length)));
                else if (deletetasks.FirstOrDefault() is TransferTaskCompleteViewModel)
                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.Download_Manage_Success, OperateType.Delete, 0, OperationLogManger.GetExtend(Pairing.PairedWith("num", deletetasks.Length)));
            }
        }

        /// <summary>
        /// Subclass fetches up to pageCount tasks after lastTask; LoadMore calls it with the lock
        /// held.
        /// </summary>
        protected abstract void GetPageList(V lastTask, int pageCount);

        /// <summary>
        /// Subclass prepares PromptModel before each prompt and once during construction.
        /// </summary>
        protected abstract void SetPromptModel();

        /// <summary>
        /// Subclass handles the answer to the delete-all prompt.
        /// </summary>
        protected abstract void ConfirmDelete(bool isdelete);

        public SyreBex.Common.Mvvm.RelayCommand DeleteAllCommand { get; set; }

        public SyreBex.Common.Mvvm.RelayCommand<object> DeleteListCommand { get; set; }

        public SyreBex.Common.Mvvm.RelayCommand<object> ScrollCommand { get; set; }

        /// <summary>
        /// The lock covers only queuing to the dispatcher; the cache and list change later on the
        /// UI thread, so the catch sees only failures in queuing.
        /// </summary>
        public virtual void Add(T item)
        {
            lock (locker)
            {
                try
                {
                    DispatcherHelper.RunAsync((Action<T>)((T model) =>
                    {
                        CloudTaskCacheSource<T, V>.Instance.Add(model);
                        this.Tasks.Add(model);
                    }), item);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(ex);
                }
            }
        }

        /// <summary>
        /// Same as Add, but places the item at index in both the cache source and Tasks.
        /// </summary>
        public void Insert(int index,T item)
        {
            lock (locker)
            {
                try
                {
                    DispatcherHelper.RunAsync((Action<int, T>)((int i, T model) =>
                    {
                        CloudTaskCacheSource<T, V>.Instance.Insert(i, model);
                        this.Tasks.Insert(i, model);
                    }), index, item);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(ex);
                }
            }
        }

        /// <summary>
        /// Counters change on the UI thread only when the item is still listed, so removing the
        /// same item twice changes them once.
        /// </summary>
        public virtual void Remove(T item, bool isSuccess)
        {
            lock (locker)
            {
                try
                {
                    DispatcherHelper.RunAsync((Action<T>)((T model) =>
                    {
                        if (this.Tasks.Contains(model))
                        {
                            if (!isSuccess)
                            {
                                // A removal without success takes the task out of the totals: with
                                // TotalCount 5 and TotalSize 500, removing a task of length 100
                                // leaves 4 and 400, and the hook receives minus the task's
                                // OldPosition.
                                this.TotalCount = this.TotalCount - 1;
                                this.TotalSize = this.TotalSize - item.Task.TotalLength;
                                this.RemoveDoneSize(-item.Task.OldPosition);
                            }
                            else
                                this.SuccessedCount = this.SuccessedCount + 1;

                            // The title counters mirror the totals after every in-list removal.
                            TransferWindowTitleSuccessedCount = SuccessedCount;
                            TransferWindowTitleTotalCount = TotalCount;
                            this.Tasks.Remove(model);

                        }
                        // Runs whether or not the item was still in Tasks.
                        CloudTaskCacheSource<T, V>.Instance.Remove(item);
                    }), item);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(ex);
                }
            }
        }

        /// <summary>
        /// Hook with no work here; Remove passes it a negative amount to take off.
        /// </summary>
        public virtual void RemoveDoneSize(long size)
        {

        }

        /// <summary>
        /// Marks every selected task Deleted before any item's Delete runs; items that are not T
        /// are skipped.
        /// </summary>
        private void de()
        {
            foreach (var item in deletetasks)
            {
                var t = item as T;
                if (t != null)
                {
                    t.Task.TaskStatus = Common.Enum.TaskStatus.Deleted;
                }
            }
            // The first item's type picks which operation record is written and which
            // operation-log lock is taken for the whole batch.
            if (deletetasks.FirstOrDefault() is DownloadViewModel)
            {
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.Download_Manage, OperateType.Delete, 1, OperationLogManger.GetExtend(Pairing.PairedWith("num", deletetasks.Length)));
                OperationLogActionWithLock<OperateBisicEventType>.GetLocker(OperateBisicEventType.Download_Manage, true);
            }
            else if (deletetasks.FirstOrDefault() is TransferTaskCompleteViewModel)
            {
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.Download_Manage_Success, OperateType.Delete, 1, OperationLogManger.GetExtend(Pairing.PairedWith("num", deletetasks.Length)));
                OperationLogActionWithLock<OperateBisicEventType>.GetLocker(OperateBisicEventType.Download_Manage_Success, true);
            }
            // Each item's own Delete then removes it.
            foreach (var item in deletetasks)
            {
                T t;
                if ((t = item as T) != null)
                {
                    t.Delete();
                }
            }
            // Both locks are released whichever one was taken, or if neither was.
            OperationLogActionWithLock<OperateBisicEventType>.ReleaseLocker(OperateBisicEventType.Download_Manage);
            OperationLogActionWithLock<OperateBisicEventType>.ReleaseLocker(OperateBisicEventType.Download_Manage_Success);
        }
    }
}
