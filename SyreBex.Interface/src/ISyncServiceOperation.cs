using System.Collections.Generic;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.ServiceModel.CloudPhoto;

namespace SyreBex.Interface
{
    /// <summary>
    /// Cloud side of sync. Uploads need a token from GetLock that is kept alive with KeepLock and
    /// freed with ReleaseLock.
    /// </summary>
    public interface ISyncServiceOperation
    {
        /// <summary>
        /// 时候限流中
        /// </summary>
        /// <returns></returns>
        bool IsLimiting();

        /// <summary>
        /// 获取云端的版本信息
        /// </summary>
        /// <returns></returns>
        QueryVersionResponse GetCloudVersion();
        /// <summary>
        /// 获取云端的相册
        /// </summary>
        /// <returns></returns>
        List<AlbumInfo> GetCloudAlbums();
        /// <summary>
        /// 获取云端的增量文件
        /// </summary>
        /// <param name="lastVersion">用户的版本</param>
        /// <param name="albums">变化的相册</param>
        /// <param name="cursor">增量标记 第一次不能为null</param>
        /// <param name="changeFiles">本地变化的增量文件</param>
        /// <returns></returns>
        bool GetCloudIncrementFiles(long lastVersion,string[] albums, ref string cursor, ref List<FileInfo> changeFiles);

        #region 上传
        /// <summary>
        ///  上传之前客户端调用锁机制接口从云端获取同步令牌Token 
        /// </summary>
        /// <param name="exit">是否不执行</param>
        /// <returns></returns>
        GetLockResponse GetLock(ref bool exit);

        /// <summary>
        /// 客户端获取同步令牌成功后，为确保从获取同步令牌到同步结束过程一直持有锁，需要定期上报同步的心跳。
        /// (客户端定时上报间隔为15秒，最大等待超时时间为30秒)
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        KeepLockResponse KeepLock(string token);

        /// <summary>
        /// 客户端同步完毕后，主动调用释放锁接口去释放锁，并结束上报心跳机制
        /// </summary>
        /// <param name="token">The token.</param>
        /// <returns></returns>
        ReleaseLockResponse ReleaseLock(string token);

        /// <summary>
        /// Every upload call needs the token from GetLock and should run while KeepLock still holds
        /// the lock.
        /// </summary>
        UploadAlbumsResponse UploadCreateAlbum(List<AlbumInfo> createdAlbums, string token);

        /// <summary>
        /// Uses the same token rule as UploadCreateAlbum.
        /// </summary>
        UploadAlbumsResponse UploadModifyAlbum(List<AlbumInfo> modifydAlbums, string token);

        /// <summary>
        /// Takes album ids, not album objects.
        /// </summary>
        UploadAlbumsResponse UploadDeleteAlbum(string[] deletedAlbums, string token);
        /// <summary>
        /// 文件操作移动，修改，标记收藏
        /// </summary>
        /// <param name="changedFiles">The create list.</param>
        /// <param name="token">The token.</param>
        /// <returns></returns>
        UpdataFilesResponse UploadModifyFile(List<FileInfo> changedFiles, string token);
        /// <summary>
        ///  批量文件删除
        /// </summary>
        /// <param name="deleteFiles">The delete list.</param>
        /// <param name="token">The token.</param>
        /// <returns></returns>
        OldUploadFilesResponse UploadDeleteFile(List<DeleteFile> deleteFiles, string token);
        /// <summary>
        /// 文件可以上传的上限
        /// </summary>
        /// <returns></returns>
        int GetFileLimit();
        /// <summary>
        /// 相册可以上传上限
        /// </summary>
        /// <returns></returns>
        int GetAlbumLimit();
        #endregion
    }

}
