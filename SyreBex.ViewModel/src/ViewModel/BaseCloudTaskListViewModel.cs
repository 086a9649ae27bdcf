/*
 * Backs a list of cloud transfer tasks of one kind (view models T wrapping tasks V) and keeps the
 * list, its toolbar state and the SQLite table named after V in step with the TaskManager<V>
 * singleton. The constructor subscribes to that singleton's speed, completion and count events.
 * Speed ticks recompute totals, switch the start/pause button text and handle offline and
 * network-failure states. Completion events route each task by status and, when isAuto is set,
 * start one waiting task. Bulk start, pause and delete run under locker with isAuto cleared, so
 * completion callbacks do not start extra tasks while a bulk pass is walking CloudTaskCacheSource.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Service.OperationLog;
using SyreBex.ViewModel;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 基本ViewModel
    /// </summary>
    public abstract class BaseCloudTaskListViewModel<T, V,M> : BaseListViewModel<T,V>
         where T : CloudTaskViewModel<V>
        where V : CloudTask, new()
    {
        // <summary>
        /// 劫持事件到完成界面
        /// </summary>
        public event Action<ITaskAction<V>, bool> TaskToCompleteList;

        /// <summary>
        /// 当前总速度
        /// </summary>
        private long _allSpeed;
        /// <summary>
        /// Total transfer speed shown to the user; in this class it is written only by
        /// Instance_UpdateAllSpeed with the value the TaskManager reports.
        /// </summary>
        public long AllSpeed
        {
            get { return _allSpeed; }
            set { SetProperty(ref _allSpeed, value); }
        }

        /// <summary>
        /// 当前总完成百分比
        /// </summary>
        private double _totalSuccessedPercent;
        /// <summary>
        /// Percentage of tasks finished, rounded to two decimals by the speed handler; for example
        /// 3 of 8 tasks gives 3 * 100.0 / 8 = 37.5.
        /// </summary>
        public double TotalSuccessedPercent
        {
            get { return _totalSuccessedPercent; }
            set
            {
                // With no tasks the speed handler computes 0 * 100.0 / 0, which is NaN, so the
                // bound value is forced to 0 instead.
                if (double.IsNaN(value))
                {
                    SetProperty(ref _totalSuccessedPercent, 0);
                }
                else
                {
                    SetProperty(ref _totalSuccessedPercent, value);
                }
            }
        }


        /// <summary>
        /// 当前任务错误数
        /// </summary>
        private int _errorCount;
        /// <summary>
        /// Number of tasks reported with Error status; this class only ever adds one per such
        /// completion callback and never lowers it.
        /// </summary>
        public int ErrotCount
        {
            get { return _errorCount; }
            set
            {
                SetProperty(ref _errorCount, value);
            }
        }


        /// <summary>
        /// 设置未完成提示框
        /// </summary>
        protected override void SetPromptModel()
        {
            // Each caption is formatted with DownloadOrUpload, so the same resource text names the
            // transfer direction of the concrete list.
            PromptModel.Caption = string.Format(System.Windows.Application.Current.FindResource("CancelAllPrompt_Caption") as string, DownloadOrUpload);
            DeleteAllText = string.Format(System.Windows.Application.Current.FindResource("CancelAllPrompt") as string, DownloadOrUpload);
            DeleteSelectedText = string.Format(System.Windows.Application.Current.FindResource("CancelSelectedPrompt") as string, DownloadOrUpload);
            PromptModel.BtnOkContent = System.Windows.Application.Current.FindResource("CancelAllPrompt_OkButton") as string;
            PromptModel.BtnCancelContent = System.Windows.Application.Current.FindResource("CancelAllPrompt_CancelButton") as string;
        }

        /// <summary>
        /// Passed to SQLite reads and writes after an 'as ITransObject&lt;V&gt;' cast, so if M does
        /// not implement that interface the helper receives null.
        /// </summary>
        public M trans;

        /// <summary>
        /// 构造函数
        /// </summary>
        public BaseCloudTaskListViewModel()
        {
            // The TaskManager<V> singleton keeps a reference to this instance through these three
            // handlers, so every list over the same V receives every event.
            TaskManager<V>.Instance.UpdateAllSpeed += Instance_UpdateAllSpeed;
            TaskManager<V>.Instance.TaskCompelete += Instance_TaskCompelete;
            TaskManager<V>.Instance.TaskCountChanged += Instance_TaskCountChanged;

            StartListCommand = new RelayCommand<object>(StartList);
            PauseListCommand = new RelayCommand<object>(PauseList);
            ExcuteAllCommand = new RelayCommand(ExcuteAll);
            // The button starts with the "all pause" label, the text shown while tasks are treated
            // as running.
            ExcuteAllName = System.Windows.Application.Current.FindResource("MainWindowButton_AllPause") as string;
        }

        /// <summary>
        /// 当前任务完成时回调关闭任务界面事件
        /// </summary>
        /// <param name="action"></param>
        void Instance_TaskCompelete(ITaskAction<V> action)
        {
            try
            {
                // Shares locker with the bulk operations and the count-change handler, so a
                // completion is never handled while another pass is changing statuses.
                lock (this.locker)
                {
                    // Events come from the shared TaskManager<V>, so actions that are not this
                    // list's view-model type are ignored here.
                    if (!(action is T))
                    {
                        return;
                    }
                    V task = action.GetTask();
                    T tasktemp = null;
                    // The next waiting task is chosen before the finished task is removed, and
                    // only while isAuto is set; bulk passes clear isAuto and start tasks
                    // themselves.
                    if (isAuto)
                    {
                        tasktemp = CloudTaskCacheSource<T, V>.Instance.FirstOrDefault(x => x != null && x.Task != null && x.Task.TaskStatus == Common.Enum.TaskStatus.Waiting );
                    }
                    if (task.TaskStatus == Common.Enum.TaskStatus.Successed)
                    {
                        // IsSuccessed makes the success path run once per action; a repeated
                        // Successed callback only writes a trace line.
                        if (action.IsSuccessed)
                        {
                            LogHelper.WriteTraceLog(task.TaskType + ":" + task.Id + "->Successed");
                        }
                        else
                        {
                            this.TaskSuccessed(action);
                            action.IsSuccessed = true;
                        }
                    }
                    else if (task.TaskStatus == Common.Enum.TaskStatus.Stoptask)
                    {
                        // A stopped task is removed with isSuccess false, so it does not go to the
                        // completed list.
                        this.RemoveTask(action);
                    }
                    else if (task.TaskStatus == Common.Enum.TaskStatus.Error)
                    {
                        // A failed task stays in the list; its counter is raised and its row is
                        // updated so the stored status matches.
                        this.ErrotCount++;
                        ITransObject<V> transV = this.trans as ITransObject<V>;
                        SQLiteDBHelper.Instance.UpdateObject(task, transV);
                    }
                    // Starting exactly one waiting task per finished task keeps the number of
                    // active transfers steady.
                    if (isAuto && tasktemp != null)
                    {
                        tasktemp.StartToThreadPool();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is passed back to the code that raised the completion event.
                throw ex;
            }
        }

        /// <summary>
        /// 删除任务
        /// </summary>
        /// <param name="action"></param>
        protected virtual void RemoveTask(ITaskAction<V> action)
        {
            // The cast throws InvalidCastException for a non-T action; Instance_TaskCompelete
            // checks the type before it gets here.
            T model = (T)action;
            Remove(model, false);
        }

        /// <summary>
        /// 任务数变化后处理回调
        /// </summary>
        void Instance_TaskCountChanged()
        {
            // Unlike the completion handler, which starts one task, a change in task count starts
            // every waiting task; isAuto is cleared during the pass so completions raised
            // meanwhile do not pick tasks too.
            lock (this.locker)
            {
                isAuto = false;
                //开启新任务
                if (CloudTaskCacheSource<T, V>.Instance.Count > 0)
                {
                    foreach (T item1 in CloudTaskCacheSource<T, V>.Instance)
                    {
                        if (item1.Task != null && item1.Task.TaskStatus == Common.Enum.TaskStatus.Waiting)
                        {
                            item1.StartToThreadPool();
                        }
                    }
                }
                isAuto = true;
            }
        }


        /// <summary>
        /// 任务成功处理
        /// </summary>
        /// <param name="action"></param> 
        protected virtual void TaskSuccessed(ITaskAction<V> action)
        {
            // The item leaves this list first, then TaskComplete hands it to the completed list
            // and writes the logs.
            T model = (T)action;
            this.Remove(model,true);
            this.TaskComplete(action, true);
        }

        /// <summary>
        /// 文件传输结束的处理
        /// </summary>
        protected void TaskComplete(ITaskAction<V> action, bool isAddToTaskCompleteList)
        {
            // Subscribers receive the action and the flag that tells them whether to add it to the
            // completed list.
            if (this.TaskToCompleteList != null)
            {
                this.TaskToCompleteList(action, isAddToTaskCompleteList);
            }

            V task = action.GetTask();
            // For example TransferId "abc" and TotalLength 1024 give FileId = "abc" and Size =
            // 1024.
            Dictionary<string, object> kv = new Dictionary<string, object> { { "FileId", task.TransferId }, { "Size", task.TotalLength } };
            if (task.ServerPath != null)
            {
                kv.Add("Domain", new Uri(task.ServerPath).Authority);
            }
            // Maps by name: the text of TaskType must match an UpLogType member, otherwise
            // Enum.Parse throws ArgumentException.
            UpLogType type = (UpLogType)Enum.Parse(typeof(UpLogType), task.TaskType.ToString());
            Service.BiLogManager.Instance.OperateLog(type, kv);

            // A file-transfer record is written for every task that reaches this method, whether
            // or not it was added to the completed list.
            OperationLogManger.Instance.OperateFileTransLog(task);
        }

        /// <summary>
        /// 更新当前速度
        /// </summary>
        /// <param name="speed"></param>
        private void Instance_UpdateAllSpeed(long speed)
        {
            // Speed and percentage are updated before taking the lock, so the bound numbers
            // refresh even while a bulk pass holds locker.
            this.AllSpeed = speed;
            this.TotalSuccessedPercent = Math.Round(this.SuccessedCount * 100.0 / this.TotalCount, 2);
            // Status checks and restarts below run under locker so they do not overlap a bulk
            // start, pause or delete.
            lock (this.locker)
            {
                //  在线时
                if (CheckNetHelper.Instance.OnlineStatus)
                {
                    //已经无任务可取时说明已经下载完成
                    if (CloudTaskCacheSource<T, V>.Instance.All(x => x != null && (x.Task.TaskStatus == Common.Enum.TaskStatus.Pause || x.Task.TaskStatus == Common.Enum.TaskStatus.Error || x.Task.TaskStatus == Common.Enum.TaskStatus.Successed)))
                    {
                        // Reached when every task is paused, failed or succeeded, which also holds
                        // for an empty list, so the button offers "all start".
                        this.ExcuteAllName = System.Windows.Application.Current.FindResource("MainWindowButton_AllStart") as string;
                        // Tasks that failed because the network dropped are reset to Normal and
                        // restarted, and the button goes back to "all pause".
                        if (CloudTaskCacheSource<T, V>.Instance.Any(x => x != null && x.TaskException == Common.Enum.TaskException.NetException))
                        {
                            this.ExcuteAllName = System.Windows.Application.Current.FindResource("MainWindowButton_AllPause") as string;
                            foreach (var item in CloudTaskCacheSource<T, V>.Instance.Where(x => x != null && x.TaskException == Common.Enum.TaskException.NetException))
                            {
                                item.TaskException = Common.Enum.TaskException.Normal;
                                item.StartToThreadPool();
                            }
                        }
                        // IsExcutedAll turns true here only when the list is empty or every item
                        // reports IsExcuted; PauseAllAsync waits on this flag.
                        if (!this.IsExcutedAll)
                        {
                            if (CloudTaskCacheSource<T, V>.Instance.Count <= 0 || CloudTaskCacheSource<T, V>.Instance.All(x => x != null && x.IsExcuted))
                            {
                                this.IsExcutedAll = true;
                            }
                        }
                    }
                    else
                    {
                        // Some task is in another state, so the button shows "all pause" if
                        // anything is running or waiting.
                        if (CloudTaskCacheSource<T, V>.Instance.Any(x => x != null && (x.Task.TaskStatus == Common.Enum.TaskStatus.Running || x.Task.TaskStatus == Common.Enum.TaskStatus.Waiting)))
                        {
                            this.ExcuteAllName = System.Windows.Application.Current.FindResource("MainWindowButton_AllPause") as string;
                        }
                        if (CloudTaskCacheSource<T, V>.Instance.Any(x => x != null && x.TaskException == Common.Enum.TaskException.NetException))
                        {
                            this.ExcuteAllName = System.Windows.Application.Current.FindResource("MainWindowButton_AllPause") as string;
                            foreach (var item in CloudTaskCacheSource<T, V>.Instance.Where(x => x != null && x.TaskException == Common.Enum.TaskException.NetException))
                            {
                                item.TaskException = Common.Enum.TaskException.Normal;
                                item.StartToThreadPool();
                            }
                        }
                        // With tasks still active, IsExcutedAll is set at once, which releases a
                        // waiting PauseAllAsync.
                        this.IsExcutedAll = true;
                    }

                    // Upload quota is refreshed only for the type named UploadTask, from the
                    // summed positions of the cached tasks.
                    if (typeof(V).Name.Equals("UploadTask"))//如果是上传的任务，则根据速率更新配额大小
                    {
                        var uploadedInSeconds = CloudTaskCacheSource<T, V>.Instance.GetPositionSum();
                        AppManager.Instance.TransferManager.RefreshUploadSize(uploadedInSeconds);
                    }
                }
                else //无网络时修改正在执行中的任务的状态为等待
                {
                    // While offline every running task is marked NetException and Error; after
                    // reconnection the online branch finds these marks and restarts those tasks.
                    this.ExcuteAllName = System.Windows.Application.Current.FindResource("MainWindowButton_AllStart") as string;
                    foreach (var item in CloudTaskCacheSource<T, V>.Instance.Where(x => x != null && x.Task.TaskStatus == Common.Enum.TaskStatus.Running))
                    {
                        item.TaskException = Common.Enum.TaskException.NetException;
                        item.Task.TaskStatus = Common.Enum.TaskStatus.Error;
                    }
                    // Set here so a PauseAllAsync started while offline does not wait forever.
                    this.IsExcutedAll = true;
                }
            }
        }

        /// <summary>
        /// 判断全部或恢复
        /// </summary>
        public virtual void ExcuteAll()
        {
            // Runs on the thread pool so the UI thread is not blocked; it starts everything when
            // nothing is active or some task failed from the network, otherwise it pauses
            // everything, and logs Status 1 or 0 with TotalCount.
            Task.Run(() => {
                lock (locker)
                {
                    this.isAuto = false;
                    if (CloudTaskCacheSource<T, V>.Instance.All(x => x != null && (x.Task.TaskStatus == Common.Enum.TaskStatus.Pause || x.Task.TaskStatus == Common.Enum.TaskStatus.Error || x.Task.TaskStatus == Common.Enum.TaskStatus.Successed))
                              || CloudTaskCacheSource<T, V>.Instance.Any(x => x != null && x.TaskException == Common.Enum.TaskException.NetException))
                    {
                        this.ExcuteAllName = System.Windows.Application.Current.FindResource("MainWindowButton_AllPause") as string;
                        this.StartAll();
                        this.SaveTaskStatus(UpLogType.allstart);
                        OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.TotalPause, OperateType.Toggle, 1, OperationLogManger.GetExtend(Pairing.PairedWith("Status", 1), Pairing.PairedWith("num", TotalCount)));
                    }
                    else
                    {
                        this.ExcuteAllName = System.Windows.Application.Current.FindResource("MainWindowButton_AllStart") as string;
                        this.PauseAll();
                        this.SaveTaskStatus(UpLogType.allpause);
                        OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.TotalPause, OperateType.Toggle, 1, OperationLogManger.GetExtend(Pairing.PairedWith("Status", 0), Pairing.PairedWith("num", TotalCount)));
                    }
                    // Completion callbacks may start waiting tasks again only after the whole
                    // toggle has finished.
                    isAuto = true;
                }
            });
        }

        /// <summary>
        /// 异步开始所有
        /// </summary>
        public async Task StartAllAsync()
        {
            // StartAll(true) first resets every task to Waiting, then the statuses are written to
            // the database after the background pass ends.
            await Task.Run(() => { this.StartAll(true); });
            this.SaveTaskStatus(UpLogType.allstart);
        }

        /// <summary>
        /// 开始所有等待中的任务
        /// </summary>
        public void StartAllWaitingAsync()
        {
            // Starts only tasks already in Waiting and leaves paused or failed ones alone.
            Task.Run(() => {
                lock (locker)
                {
                    this.isAuto = false;
                    foreach (var item in CloudTaskCacheSource<T, V>.Instance)
                    {
                        if (item.Task.TaskStatus.Equals(Common.Enum.TaskStatus.Waiting))
                        {
                            item.StartToThreadPool();
                        }
                    }
                    isAuto = true;
                }
            });
        }

        /// <summary>
        /// 开始所有
        /// </summary>
        public virtual void StartAll(bool isFirstStart = false)
        {
            // Cleared before the lock, so only a later speed tick, not this method, sets it true
            // again.
            this.IsExcutedAll = false;
            lock (locker)
            {
                isAuto = false;
                foreach (T item in CloudTaskCacheSource<T, V>.Instance)
                {
                    if (isFirstStart)
                    {
                        // On the first start every task is reset to Waiting before
                        // StartToThreadPool is called on it.
                        item.Task.TaskStatus = Common.Enum.TaskStatus.Waiting;
                    }
                    item.StartToThreadPool();
                }
                isAuto = true;
            }
        }

        /// <summary>
        /// 异步暂停所有
        /// </summary>
        public async Task PauseAllAsync(bool isFirstStart = false)
        {
            // Pauses everything, then polls every 10 ms until IsExcutedAll is true; that happens
            // only in Instance_UpdateAllSpeed, so this wait ends only after a speed tick arrives.
            await Task.Factory.StartNew(() =>
            {
                PauseAll(isFirstStart);
                while (!IsExcutedAll)
                {
                    Thread.Sleep(10);
                }
            }, CancellationToken.None, TaskCreationOptions.PreferFairness, TaskScheduler.Current);
            this.SaveTaskStatus(UpLogType.allpause);
        }

        /// <summary>
        /// 暂停所有
        /// </summary>
        public virtual void PauseAll(bool isFirstStart = false)
        {
            // Cleared so PauseAllAsync waits until the speed handler confirms the new state.
            this.IsExcutedAll = false;
            lock (locker)
            {
                isAuto = false;
                foreach (T item in CloudTaskCacheSource<T, V>.Instance)
                {
                    if (isFirstStart)
                    {
                        item.Task.TaskStatus = Common.Enum.TaskStatus.Waiting;
                    }
                    // Every cached item is paused, with or without the Waiting reset on the first
                    // start.
                    item.Pause(true,false);
                }
                isAuto = true;
            }
        }

        #region 批量暂停/恢复

        /// <summary>
        /// 开始选中项任务
        /// </summary>
        /// <param name="items"></param>
        private void StartList(object items)
        {
            // Resumes the selected items on the thread pool; entries that are not T are skipped
            // and each resumed item is counted by type, with the download log written in
            // preference if both counts are above zero.
            Task.Run(() => {
                lock (locker)
                {
                    isAuto = false;
                    // items must be an IEnumerable<object>; otherwise list is null and the loop
                    // throws inside the background task.
                    IEnumerable<object> list = items as IEnumerable<object>;
                    int downNum = 0; int upNum = 0;
                    foreach (var item in list)
                    {
                        T model = item as T;
                        model?.Resume(false);
                        if (model is DownloadViewModel)
                        {
                            downNum++;
                        }
                        else if (model is UploadViewModel)
                        {
                            upNum++;
                        }
                    }
                    if (downNum > 0)
                    {
                        Service.OperationLog.OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.DownloadRestore, OperateType.MultiSelect, new Dictionary<string, object> { { "Status", 1 }, { "num", downNum } });
                    }
                    else if (upNum > 0)
                    {
                        Service.OperationLog.OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.UploadRestore, OperateType.MultiSelect, new Dictionary<string, object> { { "Status", 1 }, { "num", upNum } });
                    }
                    isAuto = true;
                }
            });
        }

        /// <summary>
        /// 暂停选中项任务
        /// </summary>
        /// <param name="items"></param>
        private void PauseList(object items)
        {
            // Pauses the selected items and counts them by type in the same way as StartList, but
            // logs Status 0.
            Task.Run(() => {
                lock (locker)
                {
                    isAuto = false;
                    IEnumerable<object> list = items as IEnumerable<object>;
                    int downNum = 0; int upNum = 0;
                    foreach (var item in list)
                    {
                        T model = item as T;
                        if (model != null)
                        {
                            if (model is DownloadViewModel)
                            {
                                downNum++;
                            }
                            else if (model is UploadViewModel)
                            {
                                upNum++;
                            }
                            model.Pause(false);
                        }
                    }
                    if (downNum > 0)
                    {
                        Service.OperationLog.OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.DownloadRestore, OperateType.MultiSelect, new Dictionary<string, object> { { "Status", 0 }, { "num", downNum } });
                    }
                    else if (upNum > 0)
                    {
                        Service.OperationLog.OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.UploadRestore, OperateType.MultiSelect, new Dictionary<string, object> { { "Status", 0 }, { "num", upNum } });
                    }

                    // Pausing frees transfer slots, so every task still in Waiting is started
                    // afterwards.
                    if (CloudTaskCacheSource<T, V>.Instance.Count > 0)
                    {
                        foreach (var item in CloudTaskCacheSource<T, V>.Instance)
                        {
                            if (item.Task.TaskStatus == Common.Enum.TaskStatus.Waiting)
                            {
                                item.StartToThreadPool();
                            }
                        }
                    }
                    isAuto = true;
                }
            });
        }
        #endregion

        /// <summary>
        /// Writes the bulk action to the log, then stores the matching status in the table named
        /// after V, for example UploadTask for uploads.
        /// </summary>
        private void SaveTaskStatus(UpLogType type)
        {
            Service.BiLogManager.Instance.OperateLog(type, null, null);
            // allpause stores the integer value of Pause; any other type stores the value of
            // Waiting.
            int status = (type == UpLogType.allpause ? (int)Common.Enum.TaskStatus.Pause : (int)Common.Enum.TaskStatus.Waiting);
            // Rows with TaskStatus 3 are left unchanged; ExecuteNonQueryAsync is not awaited, so
            // the update may finish after this method returns.
            string sql = string.Format("update {0} set TaskStatus={1} where TaskStatus<>3", typeof(V).Name, status);
            SQLiteDBHelper.Instance.ExecuteNonQueryAsync(sql);
        }

        /// <summary>
        /// 确定删除
        /// </summary>
        protected override void ConfirmDelete(bool isdelete)
        {
            // Deletes only after confirmation: pause all, stop each task, clear the list, then
            // delete rows; locker is reentrant for the same thread, so PauseAll can lock it again
            // inside.
            if (isdelete)
            {
                lock (this.locker)
                {
                    this.isAuto = false;
                    this.PauseAll(false);//暂停所有任务
                    foreach (var item in CloudTaskCacheSource<T, V>.Instance)
                    {
                        item.Stop();
                    }
                    this.ClearAll();
                    DeleteData();
                    this.isAuto = true;
                }
            }
        }


        /// <summary>
        /// 删除数据
        /// </summary>
        protected virtual void DeleteData()
        {
            // Removes every row of V's table except those whose TaskStatus is 3, without waiting
            // for the query to finish.
            string sql = string.Format("delete from {0} where TaskStatus<>'3'", typeof(V).Name);
            SQLiteDBHelper.Instance.ExecuteNonQueryAsync(sql);
        }

        /// <summary>
        /// 抽象分页方法
        /// </summary>
        /// <param name="lastTask"></param>
        /// <param name="pageCount"></param>
        protected override void GetPageList(V lastTask, int pageCount)
        {
            // A null lastTask means no task has been loaded yet, so there is no Id to page from.
            if (lastTask == null)
            {
                return;
            }
            ITransObject<V> transV = this.trans as ITransObject<V>;
            // Pages by Id: with lastTask.Id 40 and pageCount 20 it reads up to 20 rows with Id
            // above 40, skipping TaskStatus 3, and adds them through LoadMoreTask.
            var taskList = SQLiteDBHelper.Instance.ExecuteReaderList<V>(string.Format("SELECT * FROM {0} where Id > {1} and TaskStatus !=3 limit 0 , {2}", typeof(V).Name, lastTask.Id, pageCount), transV);
            LoadMoreTask(taskList);
        }

        /// <summary>
        /// Passes straight to the base list removal; both callers above rely on the isSuccess flag
        /// it receives.
        /// </summary>
        public override void Remove(T item, bool isSuccess)
        {
            base.Remove(item, isSuccess);
        }

        /// <summary>
        /// 全部开始/暂停命令
        /// </summary>
        public RelayCommand ExcuteAllCommand
        {
            get;
            set;
        }

        /// <summary>
        /// 加载页面可见性
        /// </summary>
        private Visibility _loadingVisibility = Visibility.Collapsed;
        /// <summary>
        /// Starts collapsed; nothing in this class changes it, so any other state comes from
        /// outside code.
        /// </summary>
        public Visibility LoadingVisibility
        {
            get { return _loadingVisibility; }
            set
            {
                SetProperty(ref _loadingVisibility, value);
            }
        }


        /// <summary>
        /// 全部开始/暂停按钮文本
        /// </summary>
        private string _excuteAllName;
        /// <summary>
        /// Button label, changed by ExcuteAll and the speed handler between the "all start" and
        /// "all pause" resources.
        /// </summary>
        public string ExcuteAllName
        {
            get { return _excuteAllName; }
            set
            {
                SetProperty(ref _excuteAllName, value);
            }
        }

        /// <summary>
        /// 是否已经执行完成
        /// </summary>
        private bool _isExcutedAll = true;
        /// <summary>
        /// Starts true, so a PauseAllAsync call returns once PauseAll finishes if nothing has
        /// cleared the flag before the check.
        /// </summary>
        public bool IsExcutedAll
        {
            get { return _isExcutedAll; }
            set
            {
                SetProperty(ref _isExcutedAll, value);
            }
        }

        /// <summary>
        /// Bound to StartList; the command parameter is the selected item collection.
        /// </summary>
        public RelayCommand<object> StartListCommand { get; set; }

        /// <summary>
        /// Bound to PauseList with the same selected item collection as its parameter.
        /// </summary>
        public RelayCommand<object> PauseListCommand { get; set; }

        readonly object excuteAllLocker = new object();

    }
}
