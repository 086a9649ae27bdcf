namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 上传下载异常
    /// </summary>
    public enum TaskException
    {
        /// <summary>
        /// 未知
        /// </summary>
        UnKnow = 0,
        /// <summary>
        /// 无效命令
        /// </summary>
        Invalid,
        /// <summary>
        /// 网络错误
        /// </summary>
        Net,
        /// <summary>
        /// 服务器错误
        /// </summary>
        Server,
        /// <summary>
        /// 服务器文件不存在
        /// </summary>
        ServerFile,
        /// <summary>
        /// 服务器路径不存在
        /// </summary>
        ServerPath,
        /// <summary>
        /// 服务器保存失败
        /// </summary>
        ServerSave,
        /// <summary>
        /// 已续传完成
        /// </summary>
        Continue,
        /// <summary>
        /// 本地文件超4G
        /// </summary>
        LocalFileBig,
        /// <summary>
        /// 本地文件空
        /// </summary>
        LocalFileEmpty,
        /// <summary>
        /// 本地文件格式错误
        /// </summary>
        LocalFileFormat,
        /// <summary>
        /// 本地文件写失败
        /// </summary>
        LocalFileWrite,
        /// <summary>
        /// 本地目录空
        /// </summary>
        LocalDriveEmpty,
        /// <summary>
        /// 本地文件丢失
        /// </summary>
        LocalFileNotExist,
        /// <summary>
        /// 下载内部错误
        /// </summary>
        Download,
        /// <summary>
        /// 上传内部错误（本地）
        /// </summary>
        Upload,
        /// <summary>
        /// 空间不足
        /// </summary>
        NoEnoughSpace,
        /// <summary>
        /// 文件已存在
        /// </summary>
        FileExist,
        /// <summary>
        /// 文件不存在
        /// </summary>
        FileNotExist,
        /// <summary>
        /// 相册不存在
        /// </summary>
        AlbumNotExist,
        /// <summary>
        /// 文件名重复(相册名也可以重复)，重命名
        /// </summary>
        FileNameRepeat,
        /// <summary>
        /// 没有权限上传
        /// </summary>
        ReceiverWithoutPermissionToUpload,
        /// <summary>
        /// OBS中文件不存在
        /// </summary>
        FileIsNotExist,
        /// <summary>
        /// 验证失败
        /// </summary>
        FailureOfAuthentication,
        /// <summary>
        /// 服务器内部错误
        /// </summary>
        ServerInternalError,
        /// <summary>
        /// 写入数据库失败
        /// </summary>
        WriteDatabaseFailure,
        /// <summary>
        /// 超时
        /// </summary>
        Timeout,
        /// <summary>
        /// 相册关闭
        /// </summary>
        AlbumStop,
        /// <summary>
        /// 文件路径过长
        /// </summary>
        PathTooLong,
        /// <summary>
        /// cdss上行cloudDav协议错误
        /// </summary>
        ProtocolError,
        /// <summary>
        /// 文件已被锁定（有其他终端正在上传）
        /// </summary>
        LockTokenInvalid,
        /// <summary>
        /// 本地文件读取错误
        /// </summary>
        FileIO,
        /// <summary>
        /// 重新创建文件上传
        /// </summary>
        NeedReUpload,
        /// <summary>
        /// 图片分辨率过高
        /// </summary>
        HugeResolution,

        #region 调用方使用的取值
        UpLoadFail,
        Clouddownload_NetError,
        Clouddownload_ServerError,
        CloudSpaceLack,
        FileNotFoundError,
        PathError,
        ArgError,
        TaskUnknownError,
        UserNotExist,
        NetException,
        Normal,
        None,
        NetDisconnected,
        FileUnavailable,
        TransferFailed,
        IOPathFail,
        NetReadTimeOut,
        FileNameTooLong,
        ExceptionException,
        IODiskNotEnoughSpace,
        Success,
        OverQuota,
        AlubmsSatus,
        SameFileNameAlreadyExists,
        AuthServerError,
        RequestException,
        Fail,
        CloudErrorCode,
        FastUploadFail,
        GallerySpaceIsFull,
        UploadTimeExceed,
        NetworkError,
        ServerError,
        OverFileMaxSize,
        FileIsEmpty,
        FileTypeIsNotSupport,
        FileRead,
        UploadFileNoLongerExists,
        UploadNotSupportFormat,
        UploadDuplicateFile,
        UploadFileLength,
        UploadHeicNoneThumbnail,
        UploadNoneThumbnail,
        UploadFileCanNotOpen,
        Upload_Cancellation,
        DomainReservedPath,
        DownloadHasStorage,
        NormalError,
        LocalFIleNotExit = LocalFileNotExist,
        NONE = None,
        UserNotExists = UserNotExist,
        #endregion
    }
}
