namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 上传下载状态定义
    /// </summary>
    public enum TaskStatus
    {
        /// <summary>
        /// 暂停
        /// </summary>
        Pause,
        /// <summary>
        /// 处理中
        /// </summary>
        Progressing,
        /// <summary>
        /// 等待
        /// </summary>
        Waiting,
        /// <summary>
        /// 成功
        /// </summary>
        Successed,
        /// <summary>
        /// 删除
        /// </summary>
        Deleted,
        /// <summary>
        /// 错误
        /// </summary>
        Error,

        #region 调用方使用的取值
        WaitNetwork,
        Started,
        Execute,
        CanWaiting,
        Prepare,
        TagaingOnPauseTasks,
        QUEUE,
        STOPED,
        Ready,
        Running = Progressing,
        Paused = Pause,
        Complete = Successed,
        Faulted = Error,
        Success = Successed,
        Wait = Waiting,
        Completed = Successed,
        WAITING = Waiting,
        ERROR = Error,
        PAUSE = Pause,
        Stop = Pause,
        Stoptask = STOPED,
        #endregion
    }
}
