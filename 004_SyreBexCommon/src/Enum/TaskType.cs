namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 上传下载任务类型
    /// </summary>
    public enum TaskType
    {
        /// <summary>
        /// 无
        /// </summary>
        None,
        /// <summary>
        /// 图库下载
        /// </summary>
        GalleryDownload,
        /// <summary>
        /// 录音下载
        /// </summary>
        RecorderDownload,
        /// <summary>
        /// 图库上传
        /// </summary>
        GalleryUpload,
        /// <summary>
        /// 云盘下载
        /// </summary>
        CloudDiskDownload,
        /// <summary>
        /// 云盘上传
        /// </summary>
        CloudDiskUpload,
        /// <summary>
        /// 上传
        /// </summary>
        Upload,
        /// <summary>
        /// 下载
        /// </summary>
        Download,
        /// <summary>
        /// 华为云盘上传
        /// </summary>
        UploadCloudDrive,
        /// <summary>
        /// 华为云盘下载
        /// </summary>
        DriveCloudDiskDownload,

        #region 调用方使用的取值
        OrignDownload,
        DownloadCloudDisk,
        DriveCloudDiskUpload,
        FamilyAlbumDownload,
        FamilyAlbumUpload,
        下载云相册文件,
        下载云盘文件,
        云盘文件外链,
        Album,
        CollectionUpload,
        FilesUpload,
        FILE,
        DriverUpload,
        AckUpload,
        GalleryOrDriverUpload,
        // DownloadViewModel's name for the drive download TransferWindowViewModel queues
        下载文件 = DriveCloudDiskDownload,
        #endregion
    }
}
