namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 同步状态
    /// </summary>
    public enum SyncStatus
    {
        /// <summary>
        /// 成功
        /// </summary>
        Success,

        /// <summary>
        /// 下载中
        /// </summary>
        IsDownload,

        /// <summary>
        /// 上传中
        /// </summary>
        IsUpload,

        /// <summary>
        /// 等待中
        /// </summary>
        Waiting,

        /// <summary>
        /// 暂停
        /// </summary>
        Pause,

        /// <summary>
        /// 错误
        /// </summary>
        Error,
        /// <summary>
        /// Cancel is last and has value 6. No member is explicit, so adding one above it changes
        /// that number.
        /// </summary>
        Cancel,

        #region 调用方使用的取值
        Synced,
        Uploading,
        UpdateAlbums,
        PendingSync,
        NotSupport,
        SyncFaild,
        Syncing,
        SyncReady,
        SyncSuccess,
        downloading,
        uploading = Uploading,
        #endregion

    }
}
