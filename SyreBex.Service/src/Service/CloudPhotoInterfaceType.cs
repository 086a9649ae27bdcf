using SyreBex.Common.Enum;

namespace SyreBex.Service
{
    /// <summary>
    /// CloudPhoto接口类型
    /// </summary>
    public enum CloudPhotoInterfaceType
    {
        /// <summary>
        /// 获取清空回收站时间
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetServerTime)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhotoRecycle")]
        GetServerTime = 0,

        /// <summary>
        /// 获取下载地址
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetDownLoadUrl)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        GetDownLoadUrl = 1,

        /// <summary>
        /// 获取上传地址
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.FileGetUploadAddr)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/BaseAPI")]
        GetUpLoadUri = 2,

        /// <summary>
        /// 获取相册列表
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetAlbumFileList)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        GetAlbums = 3,

        /// <summary>
        /// 创建相册
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.CreateAlbum)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        CreateAlbums = 4,

        /// <summary>
        /// 修改相册
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.CreateAlbum)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        UpdateAlbums = 5,

        /// <summary>
        /// 删除相册
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.DeleteAlbum)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        DeleteAlbums = 6,

        /// <summary>
        /// 获取相册封面
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetAlbumFileList)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto4Web")]
        QueryCoverFile = 7,

        /// <summary>
        /// 查询相册
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetAlbumFileList)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        QueryAlbumFiles = 8,

        /// <summary>
        /// 创建文件夹
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.CreateAlbum)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        CreateFile = 9,

        /// <summary>
        /// 浏览文件列表
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetAlbumFileList)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        QueryFile = 10,

        /// <summary>
        /// 浏览文件列表
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetAlbumFileList)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        QueryFileTest = 11,

        /// <summary>
        /// 查询相册状态
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetAlbumFileList)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        AlbumStatus = 12,

        /// <summary>
        /// 查询目标类型对象最大版本号
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetAlbumFileList)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        QueryVersion = 13,

        /// <summary>
        /// 查询变化文件
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetAlbumFileList)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        QueryChange = 14,

        /// <summary>
        /// 获取用户空间信息
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetSpace)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/BaseAPI")]
        QueryUserSpace = 15,

        /// <summary>
        /// 查询共享关系
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetAlbumFileList)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        QueryShare = 16,

        /// <summary>
        /// 获取资源锁
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetAlbumFileList)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        GetLock = 17,

        /// <summary>
        /// 保持资源锁
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetAlbumFileList)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        KeepLock = 18,

        /// <summary>
        /// 释放资源锁
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetAlbumFileList)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        ReleaseLock = 19,

        /// <summary>
        /// 修改文件信息（移动文件夹、重命名文件夹）
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.FileGetUploadAddr)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        ChangeFiles = 20,

        /// <summary>
        /// 删除文件夹
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.DeleteAlbum)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        DeleteFiles = 21,

        /// <summary>
        /// 回收站删除
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.RecycleDelete)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhotoRecycle")]
        RecycleDelete = 22,

        /// <summary>
        /// 回收站清空
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.RecycleDeleteAll)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhotoRecycle")]
        RecycleDeleteAll = 23,

        /// <summary>
        /// 回收站恢复
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.RecycleRestore)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhotoRecycle")]
        RecycleRestore = 24,

        /// <summary>
        /// 设置收藏
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetAlbumFileList)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto4Web")]
        SetFavorite = 25,

        /// <summary>
        /// 获取相册首页简报
        /// </summary>
         [BaseUplogType(UpLogType = UpLogType.GetStreamFlow)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto/querymodifyinfos")]
        GetCloudBriefing = 26,
        
        /// <summary>
        /// 获取相册首页简报（cycle）
        /// </summary>
         [BaseUplogType(UpLogType = UpLogType.GetStreamFlow)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto/cycle/querymodifyinfos")]
        CycleGetCloudBriefing = 27,

        /// <summary>
        /// 获取简报详情
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetBriefingDetail)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        GetBriefingDetail = 28,

        #region 调用方使用的名称（与上面的成员同值、同地址）

        /// <summary>
        /// 同 GetDownLoadUrl
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetDownLoadUrl)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        GetUrl = GetDownLoadUrl,

        /// <summary>
        /// 同 GetDownLoadUrl
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetDownLoadUrl)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        getUrl = GetDownLoadUrl,

        /// <summary>
        /// 同 GetDownLoadUrl
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetDownLoadUrl)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        DownLoadUrl = GetDownLoadUrl,

        /// <summary>
        /// 同 GetDownLoadUrl
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetDownLoadUrl)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        GalleryImgUrl = GetDownLoadUrl,

        /// <summary>
        /// 同 GetAlbums
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetAlbumFileList)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        QueryAlbum = GetAlbums,

        /// <summary>
        /// 同 QueryAlbumFiles
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetAlbumFileList)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        QueryAlbumFile = QueryAlbumFiles,

        /// <summary>
        /// 同 QueryAlbumFiles
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetAlbumFileList)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        queryPhotosByAlbumId = QueryAlbumFiles,

        /// <summary>
        /// 同 GetServerTime
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetServerTime)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhotoRecycle")]
        GALLERY_GETSERVERTIME = GetServerTime,

        /// <summary>
        /// 同 QueryVersion
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetAlbumFileList)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        QUERYVERSION = QueryVersion,

        /// <summary>
        /// 同 GetCloudBriefing
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetStreamFlow)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto/querymodifyinfos")]
        GetAllbumGroup = GetCloudBriefing,

        /// <summary>
        /// 同 CycleGetCloudBriefing
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetStreamFlow)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto/cycle/querymodifyinfos")]
        GetAllbumGroupV2 = CycleGetCloudBriefing,

        /// <summary>
        /// 同 QueryUserSpace
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetSpace)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/BaseAPI")]
        GET_NEW_USER_SPACE = QueryUserSpace,

        #endregion

        /// <summary>
        /// 批量修改相册（cloudphoto.album.batchcreate/batchupdate/batchdelete）
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.CreateAlbum)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        AlbumChange = 29,

        /// <summary>
        /// 批量修改文件（cloudphoto.file.batchupdate）
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.FileGetUploadAddr)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        FileChange = 30,

        /// <summary>
        /// 批量删除文件（cloudphoto.file.batchdelete）
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.DeleteAlbum)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        FileDelete = 31,

        /// <summary>
        /// 批量查询文件（cloudphoto.file.batchquery）
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetAlbumFileList)]
        [InterfaceDescriptionType(InterfaceAddress = "/JPJX/CloudPhoto")]
        BatchQueryFiles = 32
    }
}
