/*
 * Base view model for one transfer task; it wraps the task model and moves it through pause,
 * resume, stop and delete. Resume and StartToThreadPool hand the item to TaskManager. Start runs
 * the subclass's StartTask under a per-item lock, then always runs DisposeHelper, appends the
 * outcome to TaskMessage and raises OnRemoveTask with the final status. Single-item pause and
 * resume also send a record to TaskObserber, while the pause-all and resume-all variants leave
 * that to the caller.
 */
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Controls;
using SyreBex.Common.Enum;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 普通任务基类
    /// </summary>
    public abstract class CloudTaskViewModel<T> : BindableBase, ITaskAction<T> where T : CloudTask, new()
    {
        protected T _task;

        public T Task
        {
            get { return _task; }
        }
        private string _taskMessage;
        public bool IsExcuted
        {
            get { return _isExcuted; }
            set
            {
                SetProperty(ref _isExcuted, value);
            }
        }

        /// <summary>
        /// Per-item lock, so one item's Start never runs twice at once while different items can
        /// run side by side.
        /// </summary>
        private object locker = new object();
        /// <summary>
        /// True whenever Start is not running; Start sets it false for the duration.
        /// </summary>
        private bool _isExcuted = true;

        public TaskException TaskException
        {
            get { return _taskException; }
            set
            {
                SetProperty(ref _taskException, value);
            }
        }

        /// <summary>
        /// 任务错误信息
        /// </summary>
        public string TaskMessage
        {
            get { return _taskMessage; }
            set
            {
                SetProperty(ref _taskMessage, value);
            }
        }

        /// <summary>
        /// Starts as the unknown-error value; Excepted replaces it with the checked error.
        /// </summary>
        private TaskException _taskException = TaskException.TaskUnknownError;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="task"></param>
        public CloudTaskViewModel(T task)
        {
            SetTask(task);
            IsSuccessed = false;
            IsCheckedSpace = false;
        }

        /// <summary>
        /// Replaces the wrapped task and creates fresh command objects for Excute and Delete, which
        /// act on whatever _task holds when invoked.
        /// </summary>
        public void SetTask(T task)
        {
            this._task = task;
            ExcuteCommand = new RelayCommand(Excute);
            DeleteCommand = new RelayCommand(Delete);
        }

        /// <summary>
        /// 预留接口 开始准备任务时调用
        /// </summary>
        /// <returns></returns>
        protected abstract Common.Enum.TaskStatus StartTask();

        protected abstract void DisposeHelper();

        public SyreBex.Common.Mvvm.RelayCommand ExcuteCommand { get; set; }

        public SyreBex.Common.Mvvm.RelayCommand DeleteCommand { get; set; }

        /// <summary>
        /// 任务处理结束后调用
        /// </summary>
        public event Action<ITaskAction<T>, Common.Enum.TaskStatus, Common.Enum.TaskException> OnRemoveTask;

        /// <summary>
        /// 是否成功
        /// </summary>
        public bool IsSuccessed { get; set; }

        /// <summary>
        /// 是否检查空间
        /// </summary>
        /// <returns></returns>
        public bool IsCheckedSpace { get; set; }

        /// <summary>
        /// Toggle behind the item's button: a Paused or Faulted task resumes (status 1 in the log),
        /// any other state pauses (status 0). The log record is chosen by the runtime type name of
        /// the task, so task types other than DownloadTask and UploadTask log nothing.
        /// </summary>
        private void Excute()
        {
            int status = 1;
            if(Task.TaskStatus==Common.Enum.TaskStatus.Paused || Task.TaskStatus == Common.Enum.TaskStatus.Faulted)
            {
                status = 1;
                Resume(false);
            }
            else
            {
                status = 0;
                Pause(false);
                IsExcuted = true;
            }
            if (this._task.GetType().Name.Equals(typeof(DownloadTask).Name))
            {
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.UploadAndDownload_Opreation, OperateType.Click, new Dictionary<string, object> { { "Status", status }, { "num", 1 } });
            }
            else if (this._task.GetType().Name.Equals(typeof(UploadTask).Name))
            {
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.UpLoad_Opreation, OperateType.Click, new Dictionary<string, object> { { "Status", status }, { "num", 1 } });
            }
        }

        /// <summary>
        /// 暂停
        /// </summary>
        /// <param name="isAllPause">是否暂停全部任务</param>
        public virtual void Pause(bool isAllPause,bool isPauseToWait = false)
        {
            // Faulted, Paused or Success tasks are left unchanged, so pausing twice does nothing
            // the second time.
            if (Task.TaskStatus == Common.Enum.TaskStatus.Faulted || Task.TaskStatus == Common.Enum.TaskStatus.Paused || Task.TaskStatus == Common.Enum.TaskStatus.Success)
            {
                return;
            }

            // isPauseToWait marks the task as waiting for the network rather than paused.
            Task.TaskStatus = isPauseToWait ? Common.Enum.TaskStatus.WaitNetwork : Common.Enum.TaskStatus.Paused;
            // Only a single-item pause is reported to the task observer.
            if (isAllPause==false)
            {
                TaskObserber.Operate(_task, new CloudTask.SqliteEventArgs(UpLogType.PAUSE));
            }
        }

        /// <summary>
        /// 继续
        /// </summary>
        public virtual void Resume(bool isAllResume)
        {
            // Queues the task unless it is already Started or Success; for a single resume, START
            // is recorded even when queuing was skipped.
            StartToThreadPool();

            if ( isAllResume == false)
            {
                TaskObserber.Operate(_task, new CloudTask.SqliteEventArgs(UpLogType.START));
            }
        }

        public virtual void Delete()
        {
            TaskObserber.Operate(_task, new CloudTask.SqliteEventArgs(UpLogType.DELETE));
            TaskManager<T>.Instance.Stop(this, true);
        }

        /// <summary>
        /// Successful tasks are not stopped; others go to TaskManager with false, where Delete
        /// passes true.
        /// </summary>
        public virtual void Stop()
        {
            if (Task.TaskStatus == Common.Enum.TaskStatus.Success)
            {
                return;
            }
            TaskManager<T>.Instance.Stop(this, false);
        }



        public T GetTask()
        {
            return _task;
        }

        /// <summary>
        /// 加入线程池
        /// </summary>
        public void StartToThreadPool()
        {
            // A task that is already running or finished is not queued again.
            if (Task.TaskStatus == Common.Enum.TaskStatus.Success || Task.TaskStatus == Common.Enum.TaskStatus.Started)
            {
                return;
            }

            TaskManager<T>.Instance.Start(this);

        }

        public void Start()
        {
            lock (locker)
            {
                Common.Enum.TaskStatus end = Common.Enum.TaskStatus.WaitNetwork;
                try
                {
                    // Marked busy while the work runs; the finally block sets it back even if
                    // StartTask throws.
                    IsExcuted = false;
                    end = StartTask();
                }
                catch (Exception ex)
                {
                    // Any exception ends the task as Faulted with the unknown-error value.
                    LogHelper.WriteErrorLog(ex);
                    TaskException = TaskException.TaskUnknownError;
                    end = Common.Enum.TaskStatus.Faulted;
                }
                finally
                {
                    // DisposeHelper and OnRemoveTask run on both paths, so listeners always get
                    // the final status, such as Faulted with TaskUnknownError after a throw.
                    DisposeHelper();
                    TaskMessage += "Status:" + end + ",TaskException:" + TaskException;
                    OnRemoveTask?.Invoke(this, end, TaskException);
                    // Outside family-album transfers, a task that ended because the user no longer
                    // exists is deleted.
                    if(!(this.Task.TaskType == Common.Enum.TaskType.FamilyAlbumDownload || this.Task.TaskType == Common.Enum.TaskType.FamilyAlbumUpload))
                    {
                        if (TaskException == TaskException.UserNotExist)
                        {
                            Delete();
                        }
                    }
                    IsExcuted = true;
                }
            }

        }

        /// <summary>
        /// Lets subclasses report an error: NetErrorHelper maps it to the stored value, and the raw
        /// error is appended to TaskMessage on its own line.
        /// </summary>
        protected void Excepted(TaskException exception)
        {
            TaskException = NetErrorHelper.CheckNetError(exception);
            TaskMessage += exception.ToString() + Environment.NewLine;
        }
    }
}
