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
        Error
    }
}
