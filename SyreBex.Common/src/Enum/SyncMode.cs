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

        #region 进入图库时选定的方式 (MainPlugin)
        /// <summary>
        /// 已全部下载，只同步
        /// </summary>
        Init,
        Offline,
        /// <summary>
        /// 首次下载未完成，继续下载
        /// </summary>
        OnlineAlbum,
        /// <summary>
        /// 本地数据已重置，全量下载
        /// </summary>
        OnlineQueueAlbum,
        /// <summary>
        /// 保留本地数据，简报同步
        /// </summary>
        Sync,
        UploadDownloadGalleryAlbum = OnlineQueueAlbum,
        NotifyQueryData = Sync,
        SyncGalleryAlbum = OnlineAlbum,
        DownloadGalleryAlbum = Init,
        #endregion

    }
}
