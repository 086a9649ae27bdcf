namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 同步类型
    /// </summary>
    public enum SyncType
    {
        /// <summary>
        /// 不同步
        /// </summary>
        NoSync,

        /// <summary>
        /// 打开图库
        /// </summary>
        OpenGallery,

        /// <summary>
        /// 打开回收站
        /// </summary>
        OpenRecycle,

        /// <summary>
        /// 相册修改 
        /// </summary>
        UpdateAlbum,

        /// <summary>
        /// 相册或文件删除 
        /// </summary>
        DeleteAlbum,


        /// <summary>
        /// 照片修改下载 
        /// </summary>
        FileChanged,

        /// <summary>
        /// 彻底删除 
        /// </summary>
        DeleteThoroughly,

        /// <summary>
        /// 上传文件 
        /// </summary>
        UploadFile,

        /// <summary>
        /// 上线 
        /// </summary>
        Online,

        /// <summary>
        /// 收到push 
        /// </summary>
        GetPush,

        /// <summary>
        /// 定时重试机制 
        /// </summary>
        Retry,

        /// <summary>
        /// 轮询
        /// </summary>
        Automatic,

        /// <summary>
        /// 简报同步结束
        /// </summary>
        BriefingEnd,

        #region 调用方使用的取值
        CheckServer,
        Open,
        AlbumListVersion,
        FileInfoVersion,
        ClearVersion,
        CreateAlbum,
        BriefingFinishSync,
        GalleryHome,
        DeviceFilesUpload,
        Gallery,
        Gallery_Delete,
        AllImageChange,
        Clear,
        Download,
        Upload,
        EditAlbum,
        UploadDownloadGalleryAlbum,
        AlbumUpdated,
        #endregion
    }
}
