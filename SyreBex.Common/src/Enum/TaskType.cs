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
        DriveCloudDiskUpload,
        FamilyAlbumDownload,
        FamilyAlbumUpload,
        云盘文件外链,
        Album,
        CollectionUpload,
        FilesUpload,
        DriverUpload,
        AckUpload,
        GalleryOrDriverUpload,
        #endregion

        #region 同义的取值 (下载地址按 DownloadViewModel.GetServerPath 的类型取得)
        FILE = GalleryDownload,
        下载云相册文件 = GalleryDownload,
        DownloadCloudDisk = CloudDiskDownload,
        下载云盘文件 = CloudDiskDownload,
        // SoundRecording's recordings: a cloud disk path, looked up as GetSoundUrl looks it up
        OrignDownload = CloudDiskDownload,
        // DownloadViewModel's name for the drive download TransferWindowViewModel queues
        下载文件 = DriveCloudDiskDownload,
        #endregion
    }
}
