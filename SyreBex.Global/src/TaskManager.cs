/*
 * Runs transfer actions of one task type T with a cap on how many run at once, with one shared
 * instance per T. Init must come first: it sets the cap, creates the running list and starts a
 * once-a-second speed loop, and before it the list is null. Start admits an action while the list
 * is under the cap and queues StartHandle on a SmartThreadPool; otherwise it only marks the action
 * QUEUE. When an action finishes, it reports through OnRemoveTask, and RemoveTask then drops it
 * from the list, updates its timing and status, and raises TaskCompelete. All list access goes
 * through locker, and the space checks combine ShareData's space counters with the sizes of
 * running tasks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SyreBex.Utils.STP;
using SyreBex.Interface;
using SyreBex.Utils.Helpers;
using SyreBex.Model;
using SyreBex.Common.Enum;
using TaskStatus = SyreBex.Common.Enum.TaskStatus;

namespace SyreBex.Global
{
    /// <summary>传输任务管理类</summary>
    public class TaskManager<T> where T : CloudTask, new()
    {
        /// <summary>
        /// Records whether the list held more actions than the new cap during the last
        /// SetTaskCount. It decides whether TaskCountChanged is raised once the lock is released.
        /// </summary>
        private bool _taskCountBool;

        /// <summary>
        /// Runs on a pool thread and, being async void, returns to the caller before the new cap
        /// applies. Lowering the cap below the running count pauses the surplus actions from the
        /// end of the list but does not remove them; removal happens when each action reports back.
        /// Example: with 7 running, a cap of 5 pauses indices 6 and 5 and raises no
        /// TaskCountChanged, while a cap of 8 pauses nothing and raises it.
        /// </summary>
        public async void SetTaskCount(int taskCount)
        {
            await Task.Run(() =>
            {
                lock (locker)
                {
                    this._taskCount = taskCount;
                    this._taskCountBool = this.taskList.Count > this._taskCount;
                    if (this._taskCountBool)
                    {
                        for (int i = this.taskList.Count - 1; i >= this._taskCount; i--)
                        {
                            ITaskAction<T> action = this.taskList[i];
                            if (action != null)
                            {
                                action.Pause(false, true);
                            }
                        }
                    }
                }
                // Checked after the lock is released, so TaskCountChanged handlers run without
                // holding locker.
                if (!_taskCountBool)
                {
                    TaskCountChanged?.Invoke();
                }
            });
        }

        #region 事件
        public event System.Action<ITaskAction<T>> TaskCompelete;
        public event System.Action TaskCountChanged;
        //总速度更新
        public event System.Action<long> UpdateAllSpeed;
        #endregion

        #region 属性
        public int TaskCount
        {
            get { return this._taskCount; }
        }

        public int TaskListCount
        {
            get
            {
                lock (locker)
                {
                    return taskList.Count;
                }
            }
        }

        /// <summary>
        /// Negative when the cap was lowered below the running count. Example: 7 running with a cap
        /// of 5 gives -2 until the paused actions are removed.
        /// </summary>
        public int CanStartCount
        {
            get
            {
                lock (locker)
                {
                    return this._taskCount - taskList.Count;
                }
            }
        }
        #endregion

        /// <summary>
        /// Keeps the speed loop alive. UnInit clears it, and the loop exits at its next check,
        /// within about a second.
        /// </summary>
        private bool isInit;   
        private int _taskCount = 5;
        private object locker = new object();
        //正在执行的任务
        private List<ITaskAction<T>> taskList;
        //单列
        private static TaskManager<T> _taskManager;

        private TaskManager() { }
        /// <summary>
        /// A static field in a generic class exists once per closed type, so each T gets its own
        /// singleton. Creation is lazy and takes no lock.
        /// </summary>
        public static TaskManager<T> Instance
        {
            get
            {
                if (_taskManager == null)
                {
                    _taskManager = new TaskManager<T>();
                }
                return _taskManager;
            }
        }

        /// <summary>
        /// Each call creates a fresh list, dropping any actions still tracked, and starts another
        /// speed loop.
        /// </summary>
        public void Init(int taskCount)
        {
            _taskCount = taskCount;
            isInit = true;
            taskList = new List<ITaskAction<T>>();            
            MathSpeed();
        }

        /// <summary>
        /// Clears the list without pausing or stopping its actions and without raising
        /// TaskCompelete. A later OnRemoveTask from one of them still sets its status and notifies,
        /// because RemoveTask only skips the list removal.
        /// </summary>
        public void UnInit()
        {
            isInit = false;
            lock (locker)
            {
                if (taskList != null)
                {
                    taskList.Clear();
                }
            }           
        }

        public void LoadToThreadPool()
        {
        }

        public bool HasEnoughSpace()
        {
            return HasEnoughSpaceWithOutCurrentTask();
        }

        /// <summary>
        /// The test is strictly greater, so free space equal to UploadMinSpace counts as not
        /// enough. PcclientProperties must already be set.
        /// </summary>
        private bool HasEnough(long space)
        {
            return space > ShareData.PcclientProperties.UploadMinSpace;
        }
        /// <summary>
        /// Refreshes the server figures if due, then subtracts the sizes already reserved by other
        /// checked tasks. With a current action it also requires room for that task and records the
        /// outcome in IsCheckedSpace, so GetLeaveSpace reserves its size from then on. Example: 100
        /// total, 40 used, 10 local and one other checked task of 20 leave 30. With a minimum of 5,
        /// a current task of 25 passes (30 - 25 = 5) and one of 35 fails.
        /// </summary>
        public bool HasEnoughSpaceWithOutCurrentTask(ITaskAction<T> currentAction = null)
        {
            lock (locker)
            {
                // Runs inside locker, so a server query here holds up Start and RemoveTask until
                // it returns.
                if (!RefaceSpace())
                {
                    return false;
                }
                long totalSpace = GetLeaveSpace(currentAction);

                bool hasEnoughSpace = HasEnough(totalSpace);

                if (currentAction != null && currentAction.GetTask() != null)
                {
                    if (!hasEnoughSpace)
                    {
                        currentAction.IsCheckedSpace = false;
                    }
                    else if (totalSpace - currentAction.GetTask().TotalLength < 0)
                    {
                        currentAction.IsCheckedSpace = false;
                    }
                    else
                    {
                        currentAction.IsCheckedSpace = true;
                    }

                    return currentAction.IsCheckedSpace;
                }

                return hasEnoughSpace;
            }
        }

        public long GetLeaveSpace(ITaskAction<T> currentAction = null)
        {
            long totalSpace = 0;
            // locker is reentrant, so taking it again here while HasEnoughSpaceWithOutCurrentTask
            // already holds it does not deadlock.
            lock (locker)
            {
                foreach (ITaskAction<T> ta in taskList)
                {
                    // Only tasks already marked IsCheckedSpace reserve space. The action being
                    // checked is left out so its own size is not counted twice.
                    if (ta != null && ta.GetTask() != null && ta != currentAction && ta.IsCheckedSpace)
                    {
                        totalSpace = totalSpace + ta.GetTask().TotalLength;
                    }
                }
            }
            // Can go negative when reservations exceed the reported free space.
            return ShareData.AllSpace - ShareData.UsedSpace - ShareData.LocalUsedSpace - totalSpace;
        }

        /// <summary>
        /// Queries the server when free space is below SpaceCheckPoint, or when SpaceCheckTime
        /// minutes have passed since the last query. A null time from QuerySpace counts as failure
        /// and returns false. LastRefaceSpaceTime starts at DateTime.MinValue, so the first call
        /// always queries. Example: with SpaceCheckTime at 20, a last query 25 minutes ago triggers
        /// another.
        /// </summary>
        private bool RefaceSpace()
        {
            //空间监测  -》》 强制  做空间查询  
            if (ShareData.AllSpace - ShareData.UsedSpace - ShareData.LocalUsedSpace < ShareData.PcclientProperties.SpaceCheckPoint)
            {
                DateTime? spaceTime = AppManager.Instance.QuerySpace.QuerySpace(false);

                if (!spaceTime.HasValue)
                {
                    return false;
                }

                // Stores the time QuerySpace returned, not DateTime.Now, as the base for the next
                // interval.
                ShareData.LastRefaceSpaceTime = spaceTime.Value;
            }
            else if ((DateTime.Now - ShareData.LastRefaceSpaceTime).TotalMinutes >= ShareData.SpaceCheckTime)
            {
                //时间检查点处于0-20内，则20  对应 ShareData全局变量SpaceCheckTime
                DateTime? spaceTime = AppManager.Instance.QuerySpace.QuerySpace(false);

                if (!spaceTime.HasValue)
                {
                    return false;
                }

                ShareData.LastRefaceSpaceTime = spaceTime.Value;
            }
            return true;
        }

        /// <summary>
        /// Unlike the check above, this reserves every running task's size whether or not it is
        /// marked IsCheckedSpace. It also subtracts wantUploadLength and never refreshes the server
        /// figures.
        /// </summary>
        public bool HasEnoughSpace(long wantUploadLength)
        {
            long totalSpace = 0;
            lock (locker)
            {
                foreach (ITaskAction<T> ta in taskList)
                {
                    if (ta != null && ta.GetTask() != null)
                    {
                        totalSpace = totalSpace + ta.GetTask().TotalLength;
                    }
                }
            }
            return HasEnough(ShareData.AllSpace - ShareData.UsedSpace - ShareData.LocalUsedSpace - totalSpace - wantUploadLength);
        }

        #region 下载速度
        /// <summary>
        /// 每秒统计已完成大小的增量，并通知总速度更新
        /// </summary>
        private void MathSpeed()
        {
            // Runs on its own Task until isInit is false or ShareData.TaskCancelToken is
            // cancelled. A CancellationTokenSource cannot be reset, so once that token is
            // cancelled, loops started by later Init calls exit at once. Each tick first copies
            // Position into OldPosition for every running task under locker.
            Task.Factory.StartNew(() =>
            {
                while (isInit && !ShareData.TaskCancelToken.IsCancellationRequested)
                {
                    long addLength = 0;
                    try
                    {
                        lock (locker)
                        {
                            if (taskList.Count > 0)
                            {
                                foreach (ITaskAction<T> task in taskList)
                                {
                                    if (task != null)
                                    {
                                        T model = task.GetTask();
                                        if (model != null)
                                        {
                                            model.OldPosition = model.Position;//旧值重置
                                        }
                                    }
                                }
                            }
                        }
                      
                        long doneSize = 0;
                        Type type = typeof(T);
                        // The branch is chosen by T's simple name; any other T leaves doneSize at
                        // 0 and reports 0 every tick. A rise from 5000 to 7000 reports 2000. A
                        // drop, for example from 7000 to 3000, reports 0 and resets the baseline
                        // to 3000.
                        if (type.Name.Equals("DownloadTask"))
                        {
                            doneSize = AppManager.Instance.TransferManager.GetDownLoadSuccessedSize();
                            addLength = doneSize - lastDoneSize > 0 ? doneSize - lastDoneSize : 0;
                        }
                        else if (type.Name.Equals("UploadTask"))
                        {
                            doneSize = AppManager.Instance.TransferManager.GetUploadSuccessedSize();
                            addLength = doneSize - lastDoneSize > 0 ? doneSize - lastDoneSize : 0;
                        }

                        // Raised on every tick, including with 0, so listeners also see idle
                        // seconds.
                        if (UpdateAllSpeed != null)
                        {
                            UpdateAllSpeed(addLength);
                        }
                        
                        // An exception before this line keeps the old baseline, so the next tick's
                        // increase spans both seconds.
                        lastDoneSize = doneSize;
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteErrorLog(ex);
                    }

                    System.Threading.Thread.Sleep(1000);
                }
            });
        }
        #endregion

        #region 下载任务处理

        /// <summary>[线程安全]开始任务</summary>
        public void Start(ITaskAction<T> action)
        {
            try
            {
                // The check and the add run under locker, so two threads starting the same action
                // cannot both queue it, and Start never lets the list grow past the cap.
                lock (locker)
                {
                    if (action == null)
                    {
                        return;
                    }
                    T task = action.GetTask();
                    if (task == null)
                    {
                        return;
                    }
                    //相同任务存在
                    if (taskList.Contains(action))
                    {
                        // An action that is already running is only marked WAITING again; it is
                        // not queued a second time.
                        task.TaskStatus = TaskStatus.WAITING;
                        return;
                    }

                    //正在运行的任务小于任务设置上限才会运行
                    if (taskList.Count < _taskCount)
                    {
                        task.TaskStatus = TaskStatus.WAITING;
                        // EndTime marks when this run began; RemoveTask later adds the seconds
                        // since then to RealTime.
                        task.EndTime = DateTime.Now;

                        // The pool is fetched once, on first use, and reused after that.
                        if (pool == null)
                        {
                            pool = ThreadManager.GetSmartThreadPool();
                        }
                        pool.QueueWorkItem<ITaskAction<T>>(new SyreBex.Utils.STP.Action<ITaskAction<T>>(t =>
                        {
                            StartHandle(t);
                        }), action, WorkItemPriority.Normal);

                        // Added after queueing but still under locker. RemoveTask also needs
                        // locker, so a worker that finishes at once cannot remove the action
                        // before it is listed.
                        taskList.Add(action);
                    }
                    else
                    {
                        // Not tracked here; a queued action runs only if Start is called for it
                        // again.
                        task.TaskStatus = TaskStatus.QUEUE;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }
        }

        /// <summary>[线程安全]停止任务</summary>
        public void Stop(ITaskAction<T> action, bool isNotify = true)
        {
            try
            {
                // Only removes the action from the list and marks it STOPED; it does not call into
                // the action to halt its work.
                RemoveTask(action, TaskStatus.STOPED, isNotify);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }
        }

        private SmartThreadPool pool;
        private long lastDoneSize = 0;

        private void StartHandle(ITaskAction<T> action)
        {
            try
            {
                if (action != null)
                {
                    // Subscribing before Start lets a removal raised during Start reach
                    // RemoveTask. A throw from Start marks the action ERROR and notifies.
                    action.OnRemoveTask += Action_OnRemoveTask;
                    action.Start();
                }
            }
            catch (Exception ex)
            {
                RemoveTask(action, TaskStatus.ERROR, true);
                LogHelper.WriteErrorLog(ex);
            }
        }

        private void Action_OnRemoveTask(ITaskAction<T> action, TaskStatus status, TaskException taskException)
        {
            bool _isNotify = true;
            // Cancelled uploads and DomainReservedPath failures are removed silently, without
            // raising TaskCompelete.
            if(taskException == TaskException.Upload_Cancellation || taskException == TaskException.DomainReservedPath)
            {
                _isNotify = false;
            }
            RemoveTask(action, status, _isNotify);
        }

        #region 事件监听
        private void RemoveTask(ITaskAction<T> action, TaskStatus status, bool isNotify = true)
        {
            try
            {
                if (action == null)
                {
                    return;
                }

                lock (locker)
                {
                    // Unsubscribing under locker stops further reports from this action reaching
                    // here. Clearing IsCheckedSpace releases its reserved size from GetLeaveSpace.
                    action.OnRemoveTask -= Action_OnRemoveTask;

                    if (taskList.Contains(action))
                    {
                        action.IsCheckedSpace = false;
                        taskList.Remove(action);
                    }
                }

                // A null task ends here with no status change and no notification.
                T model = action.GetTask();
                if (model == null)
                {
                    return;
                }



                // Adds the seconds since EndTime; for example, removal 30 seconds after Start adds
                // 30 to RealTime. EndTime is then reset so a later run counts from now.
                model.RealTime = (DateTime.Now-model.EndTime).TotalSeconds + model.RealTime;
                model.EndTime = DateTime.Now;
                model.TaskStatus = status;
                if (status == TaskStatus.PAUSE)//可能存在双向同步的情况
                {
                    // A PAUSE removal waits one second on the calling thread before notifying.
                    System.Threading.Thread.Sleep(1000);
                }
               
                // Notification happens outside locker, so handlers do not run while the list is
                // locked.
                if (isNotify && TaskCompelete != null)
                {
                    TaskCompelete.Invoke(action);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }
        }
        #endregion
        #endregion
    }
}
