using System.Collections.Generic;
using SyreBex.Common.Enum;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.ServiceModel.CloudPhoto;
using SyreBex.Model.SqlTable.Gallery;

namespace SyreBex.Interface
{
    /// <summary>
    /// 同步本地操作合同
    /// </summary>
    public interface ISyncLocalOperation
    {
        /// <summary>
        /// 获取本地改变时间大于pclastSyncTime的相册
        /// </summary>
        /// <returns></returns>
        List<AlbumInfo> GetLocalAlbums();
        /// <summary>
        /// 在云端版本和本地版本相比较的时候，获取需要处理的相册
        /// </summary>
        /// <param name="changedAlbums">云端改变相册</param>
        /// <returns></returns>
        Dictionary<Album, int> GetCloudChangedAlbums(List<AlbumInfo> changedAlbums);

        /// <summary>
        /// 同步相册完成抽取时间差最早相册的时间戳PCLastSyncTable
        /// </summary>
        /// <returns></returns>
        bool SetLocalAlbums(Dictionary<Album, int> changedAlbums);
        /// <summary>
        /// 获取本地最近一次版本号之后修改的文件
        /// </summary>
        /// <returns></returns>
        List<FileInfo> GetLocalGeneralFiles();

        /// <summary>
        /// 更新本地文件里的云端值，丢弃同步错误的文件，收集成功的文件对应的本地文件及回收站相册并返回
        /// </summary>
        /// <param name="changedFiles">The changed files.</param>
        /// <returns></returns>
        bool SetLocalGeneralFiles(List<FileInfo> changedFiles);
        /// <summary>
        /// 获取本地已下载的回收站相册的相册id
        /// </summary>
        /// <returns></returns>
        string[] GetRecycleAblumIds();
        /// <summary>
        /// 获取最近一次本地已下载的回收站相册修改的文件
        /// </summary>
        /// <returns></returns>
        List<FileInfo> GetRecycleFiles();
        /// <summary>
        /// 更新本地文件里的云端值，丢弃同步错误的文件
        /// </summary>
        /// <param name="changedFiles">The changed files.</param>
        /// <returns></returns>
        bool SetRecycleFiles(List<FileInfo> changedFiles);
        /// <summary>
        /// 获取本地需要同步的相册
        /// 返回有本地相册cloudid为空 或者cloudid不为空，markdelete为1两种情况的list
        /// </summary>
        /// <returns></returns>
        bool IsNeedUpload();
        /// <summary>
        /// 获取本地需要新建的相册 返回有本地相册cloudid为空分页大小 默认20 无本地新建数据返回0
        /// </summary>
        /// <returns></returns>
        List<Album> GetCreatedAlbums();
        /// <summary>
        /// 云端返回创建相册处理操作失败后，修改 PCNewUpSynDB 字段值为 false
        /// </summary>
        /// <param name="failedRet"></param>
        void UploadCreatedAlbumsFailed(List<AlbumFailRet> failedRet);

        /// <summary>
        /// 云端返回更新相册处理操作失败后，修改 PCNewUpSynDB 字段值为 false
        /// </summary>
        /// <param name="failedRet">The failed list.</param>
        void UploadModifyAlbumsFailed(List<AlbumFailRet> failedRet);
        /// <summary>
        /// 云端返回删除相册处理操作失败后，修改 PCNewUpSynDB 字段值为 false
        /// </summary>
        /// <param name="failedRet">The failed list.</param>
        void UploadDeleteAlbumsFailed(List<AlbumFailRet> failedRet);
        /// <summary>
        ///  云端返回处理成功后，根据操作修改 PCNewUpSynDB和cloudid 字段值
        /// </summary>
        /// <param name="successAlbums"></param>
        /// <param name="type"></param>
        void UploadAlbumsSuccess(string[] successAlbums, string type);
        /// <summary>
        /// 获取修改相册
        /// </summary>
        /// <returns></returns>
        List<Album> GetModifyAlbums();
        /// <summary>
        /// 获取删除相册
        /// </summary>
        /// <returns></returns>
        List<Album> GetDeleteAlbums();
        /// <summary>
        /// 获取需要上传的文件 
        /// </summary>
        /// <returns>返回有本地文件更新状态为1-变化,2-新增,3-删除并且PCNewSynUpDB为true， 文件状态为0-同步完成，相册的状态不为3的list</returns>
        List<GalleryFile> GetChangedFiles();
        /// <summary>
        /// 云端返回处理成功后，根据操作修改 PCNewUpSynDB和cloudid 字段值
        /// </summary>
        /// <param name="successFiles">The success list.</param>
        void UploadFilesSuccess(List<SuccessRet> successFiles);
        /// <summary>
        /// 云端返回更新文件处理操作失败后，修改 PCNewUpSynDB 字段值为 false
        /// </summary>
        /// <param name="failList">The failed list.</param>
        void UploadModifyFilesFailed(List<FailRet> failList);
        /// <summary>
        /// 获取需要删除的文件
        /// </summary>
        /// <returns>返回本地文件更新状态为3-删除并且PCNewSynUpDB为true,文件状态为0-同步完成，相册的状态不为3的list</returns>
        List<GalleryFile> GetDeleteFiles();
        /// <summary>
        /// 云端返回删除文件处理操作失败后，文件状态修改为 0 并 PCNewUpSynDB 字段设置为false
        /// </summary>
        /// <param name="failList">The failed files.</param>
        void UploadDeleteFilesFailed(List<FailRet> failList);
        /// <summary>
        /// 批量返回处理成功后，根据操作更新 PCNewUpSynDB字段值
        /// </summary>
        /// <param name="successFiles">The success files.</param>
        void OldUploadFilesSuccess(string[] successFiles);
        /// <summary>
        /// 获取本地相册版本和本地文件版本
        /// </summary>
        /// <returns></returns>
        string GetLocalAlbumVersion();

        /// <summary>
        /// Gets the local file version.
        /// </summary>
        /// <returns></returns>
        long GetLocalFileVersion();
        /// <summary>
        /// 设置本地相册版本
        /// </summary>
        /// <param name="albumVersion"></param>
        void SetLocalAlbumVersion(string albumVersion);
        /// <summary>
        /// Stores the file version, the long counterpart of GetLocalFileVersion.
        /// </summary>
        void SetLocalFileVersion(long fileVersion);

        /// <summary>
        /// Registers the handler called with the sync type when a push arrives.
        /// </summary>
        void GetPush(System.Action<SyncType> processingMethod);

        /// <summary>
        /// Checked before a sync run starts.
        /// </summary>
        bool CanSync();

        /// <summary>
        /// Local gallery files waiting to be uploaded.
        /// </summary>
        List<GalleryFile> GetUploadFiles();

        /// <summary>
        /// Local version data used to compare with the cloud version.
        /// </summary>
        AlbumLocalVersion GetLocalVersion();
        /// <summary>
        /// Saves a temporary version together with the incremental cursors for files and for the
        /// recycle bin.
        /// </summary>
        void UpDataTempVersion(long tempVersion, string cursor, string recyCursor);

        /// <summary>
        /// Gets the local offical local album version.
        /// OfficalLocalAlbumVersion 代表本地版本号
        /// </summary>
        /// <returns></returns>
        string GetLocalClearVersion();

        /// <summary>
        /// Stores the sync token obtained for the current sync.
        /// </summary>
        void SetLocalSyncToken(string syncToken);
    }
}
