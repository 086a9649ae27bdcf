namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 同步方式
    /// </summary>
    public enum SyncMode
    {
        /// <summary>
        /// 未知
        /// </summary>
        Unknow,

        /// <summary>
        /// 不同步
        /// </summary>
        None,

        /// <summary>
        /// 全量同步
        /// </summary>
        All,

        /// <summary>
        /// 增量同步
        /// </summary>
        Continue,

        /// <summary>
        /// 简报同步
        /// </summary>
        Briefring,

        #region 调用方使用的取值
        Init,
        Offline,
        OnlineAlbum,
        OnlineQueueAlbum,
        Sync,
        UploadDownloadGalleryAlbum,
        NotifyQueryData,
        SyncGalleryAlbum,
        DownloadGalleryAlbum,
        #endregion

    }
}
