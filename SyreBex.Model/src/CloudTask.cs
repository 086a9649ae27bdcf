/*
 * Abstract bindable base for one transfer task, holding file identity and paths, byte counts,
 * timing, task type and status. Progress is tracked with Position and OldPosition, and Speed is
 * derived from them as the bytes moved between two OldPosition updates. Status changes are written
 * to the trace log only when a task leaves TagaingOnPauseTasks. The nested event args carry an
 * UpLogType for handlers of the declared delegate.
 */
using SyreBex.Common.Enum;
using SyreBex.Utils.Helpers;
using System;

// ReSharper disable once CheckNamespace

namespace SyreBex.Model
{
    #region 任务转移

    /// <summary>
    /// 基准传输任务
    /// </summary>
    public abstract class CloudTask : BaseModel
    {
        private string _fileName;
        private string relativePath;

        private string _albumId;
        private string _fileId;

        /// <summary>
        /// 唯一ID 每次上传后修改
        /// </summary>
        //新上传的文件，如果已经上传了，文件名不一样，但是md5一样，在这种情况下，页面有可能会不更新。所以在这里再加上一个属性，唯一标识，再去刷新页面
        private string _uniqueId;

        private long _totalLength;
        private long _speed;

        private long _oldPosition;
        private long _position;

        private string _localPath;
        private string _originalFileLocalPath;
        private string _serverPath;

        /// <summary>
        /// A new task starts in Prepare.
        /// </summary>
        private SyreBex.Common.Enum.TaskStatus _taskStatus = TaskStatus.Prepare;
        private TaskType _taskType;

        private DateTime _startTime;
        private DateTime _endTime;
        private double _realTime;

        private int isFastUpload;
        private string _transferId;
        private bool isLocalFileDownload;

        public string FileName
        {
            get { return _fileName; }
            set { SetProperty(ref _fileName, value); }
        }

        /// <summary>
        /// RelativePath assigns the field directly and raises no notification, unlike its
        /// neighbours.
        /// </summary>
        public string RelativePath
        {
            get { return relativePath; }
            set { relativePath = value; }
        }
        public string AlbumId
        {
            get { return _albumId; }
            set { SetProperty(ref _albumId, value); }
        }

        public string FileId
        {
            get { return _fileId; }
            set { SetProperty(ref _fileId, value); }
        }
        public string UniqueId
        {
            get { return _uniqueId; }
            set { SetProperty(ref _uniqueId, value); }
        }

        public long TotalLength
        {
            get { return _totalLength; }
            set { SetProperty(ref _totalLength, value); }
        }

        public long Speed
        {
            get { return _speed; }
            set { SetProperty(ref _speed, value); }
        }

        /// <summary>
        /// OldPosition is virtual and does not notify. It computes Speed only when a previous value
        /// exists and the new one is not smaller. Example: with OldPosition at 1000, setting it to
        /// 5000 gives Speed 4000; setting it to 300 afterwards leaves Speed at 4000 and just stores
        /// 300.
        /// </summary>
        public virtual long OldPosition
        {
            get { return _oldPosition; }
            set
            {
                // A stored zero means there is no sample yet, so the first nonzero assignment only
                // records a baseline.
                if (_oldPosition != 0 && value >= _oldPosition)
                {
                    Speed = value - _oldPosition;
                }
                _oldPosition = value;
            }
        }

        public long Position
        {
            get { return _position; }
            set
            {
                SetProperty(ref _position, value);
                // Position seeds OldPosition only while it is still zero, so later Position
                // changes leave it alone, and Speed then changes only when other code sets
                // OldPosition again.
                if (OldPosition == 0)
                {
                    OldPosition = value;
                }

            }
        }

        public string LocalPath
        {
            get { return _localPath; }
            set { SetProperty(ref _localPath, value); }
        }

        public string OriginalFileLocalPath
        {
            get { return _originalFileLocalPath; }
            set { SetProperty(ref _originalFileLocalPath, value); }
        }

        public string ServerPath
        {
            get { return _serverPath; }
            set { SetProperty(ref _serverPath, value); }
        }

        public SyreBex.Common.Enum.TaskStatus TaskStatus
        {
            get { return _taskStatus; }
            set
            {
                // The check reads the status before the assignment, so the trace records leaving
                // TagaingOnPauseTasks in the form TaskType:Id old->new, and it is written even
                // when the new value equals the old.
                if (_taskStatus == TaskStatus.TagaingOnPauseTasks)
                {
                    LogHelper.WriteTraceLog(TaskType.ToString() + ":" + Id + " " + _taskStatus + "->" + value);
                }
                SetProperty(ref _taskStatus, value);
            }
        }

        public TaskType TaskType
        {
            get { return _taskType; }
            set { SetProperty(ref _taskType, value); }
        }

        public DateTime StartTime
        {
            get { return _startTime; }
            set { SetProperty(ref _startTime, value); }
        }

        public DateTime EndTime
        {
            get { return _endTime; }
            set { SetProperty(ref _endTime, value); }
        }

        public double RealTime
        {
            get { return _realTime; }
            set { SetProperty(ref _realTime, value); }
        }
        /// <summary>
        /// 是否被秒传瞬传过，0为没有秒传瞬传过，1为已被秒传瞬传
        /// </summary>
        public int IsFastUpload
        {
            get { return isFastUpload; }
            set { SetProperty(ref isFastUpload, value); }
        }

        public string TransferId
        {
            get { return _transferId; }
            set { SetProperty(ref _transferId, value); }
        }

        public bool IsLocalFileDownload
        {
            get { return isLocalFileDownload; }
            set { SetProperty(ref isLocalFileDownload, value); }
        }

        /// <summary>
        /// The constructor is protected and the class abstract, so only derived task types can be
        /// created.
        /// </summary>
        protected CloudTask()
        { }

        /// <summary>开始传输</summary>
        public delegate void SqliteEventHandler(object sender, SqliteEventArgs e);

        /// <summary>加视频到操作记录 </summary>
        public class SqliteEventArgs : EventArgs
        {
            /// <summary>状态描述</summary>
            public readonly UpLogType _status;

            /// <summary>状态参数与抛出</summary>
            public SqliteEventArgs(UpLogType status)
            {
                // _status is readonly, so the constructor fixes it for the lifetime of the args.
                _status = status;
            }
        }
    }
    #endregion
}
