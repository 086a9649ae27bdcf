/*
 * Holds the SQL text, as public constants, for the local SQLite store behind the gallery, album
 * and transfer features. The statements cover listing albums by merging server albums with local
 * edits, soft deletion and recycling of gallery files, version and offset bookkeeping, and byte
 * totals over the DownloadTask and UploadTask tables. Nearly every statement uses positional ?
 * parameters, bound in the order they appear in the text, so callers must pass values in that
 * order. Statements on AlbumLocalVersion carry no WHERE clause and so change every row of that
 * table.
 */
namespace SyreBex.Global
{
    /// <summary>
    /// SelectAlbumSQL first takes the Album rows whose AlbumId has no AlbumLocalOperation entry. It
    /// then takes, for each AlbumId in AlbumLocalOperation, only the row with the highest rowid,
    /// and skips any AlbumId that has an Operation '2' row anywhere. UNION drops exact duplicate
    /// rows. Example: an album with local Operation '1' rows at rowid 5 and 9 appears once, as row
    /// 9. Adding any '2' row for it hides it from both halves of the query.
    /// </summary>
    public class SQLManager
    {
        #region 图库

        /// <summary>
        /// 查询所有相册数据
        /// </summary>
        public const string SelectAlbumSQL = @"SELECT AlbumId, AlbumName, CreateTime, Lpath, AlbumType FROM Album A WHERE A.AlbumId NOT IN(
                                    SELECT B.AlbumId FROM AlbumLocalOperation B) UNION SELECT * FROM(
                                    SELECT AlbumId, AlbumName, CreateTime, Lpath, AlbumType FROM AlbumLocalOperation C WHERE AlbumId
                                    NOT IN (SELECT DISTINCT AlbumId FROM AlbumLocalOperation WHERE Operation = '2')
                                    AND C.rowid = (SELECT MAX(D.rowid) FROM AlbumLocalOperation D WHERE D.AlbumId = C.AlbumId) ORDER BY Operation DESC);";

        /// <summary>
        /// 根据全局唯一编号更新对象为已下载
        /// </summary>
        public const string UpDateHasDownSQL = @"UPDATE GalleryFile SET HasDown = 1 WHERE UniqueId = ?;";

        /// <summary>
        /// 根据相册id重新修改相册名称的sql语句
        /// </summary>
        public const string UpdateAlbum = @"Update AlbumLocalOperation Set AlbumName = ?Where AlbumId =?And Operation = '1';";

        /// <summary>
        /// 根据相册id删除本地相册的sql语句
        /// </summary>
        public const string DeleteLocalAlbum = @"UPDATE Album Set IsDelete = 1 WHERE AlbumId = ?;";

        /// <summary>
        /// 根据GalleryFileUniqueId更新已上传文件
        /// </summary>
        public const string UpdateUploadedFile = @"UPDATE GalleryFile SET UniqueId = ?,FileId = ?,FileName = ?,ServerAlbumId = ?,ThumbFileId = ?, LcdFileId = ?,OriginalAlbumId = NULL WHERE UniqueId = ?;";


        /// <summary>
        /// 上传成功后，将状态为1的修改成0
        /// </summary>
        public const string UpdateUploadState = @"UPDATE GalleryFile SET GalleryState = 0 WHERE UniqueId =? AND GalleryState = 1;";

        /// <summary>提前修改云数据的SQL</summary>
        public const string UpdateModfiyFile = @"UPDATE GalleryFile SET GalleryState = ?,ServerAlbumId = ? WHERE UniqueId = ?;";

        /// <summary>
        /// 删除的sql
        /// </summary>
        public const string DeleteFile = @"Delete From GalleryFile Where UniqueId = ?;";

        /// <summary>
        /// 更新文件版本的sql
        /// </summary>
        public const string UpdateFileVersion = @"UPDATE AlbumLocalVersion SET LatestVersion = {0}, UpdateTime = {1}";

        /// <summary>
        /// Sets LatestVersion, UpdateTime and BriefingTime together in one statement, bound in that
        /// order. UpdateFileVersion above differs: it takes composite-format slots {0} and {1}
        /// rather than ? parameters, so its values must be placed into the text before it runs.
        /// </summary>
        public const string UpdateBriefingVersion = @"UPDATE AlbumLocalVersion SET LatestVersion = ?, UpdateTime = ?, BriefingTime = ?;";

        /// <summary>
        /// 更新相册版本的sql
        /// </summary>
        public const string UpdateAlbumVersion = @"UPDATE AlbumLocalVersion SET AlbumListVersion = ?, UpdateTime = ?;";

        /// <summary>
        /// 将所有全量请求过的求片完整性校验 的offset值归0
        /// </summary>
        public const string UpdateGalleryOffset = @"UPDATE GalleryFile SET Offset = 0;";

        /// <summary>
        /// 查询GalleryFile表offset的最小值
        /// </summary>
        public const string SelectMinOffset = @"SELECT Min(Offset) FROM GalleryFile;";

        /// <summary>
        /// 查询GalleryFile表Offset的最大值
        /// </summary>
        public const string SelectMaxOffset = @"SELECT Max(Offset) FROM GalleryFile;";

        /// <summary>
        /// 根据offset删除旧数据
        /// </summary>
        public const string DeleteOldFiles = @"Delete From GalleryFile Where Offset != 0 And GalleryState = 0;";

        /// <summary>
        /// 更新AlbumLocalVersion 表的HasDownAll字段为1
        /// </summary>
        public const string UpdateHasDownAll = @"UPDATE AlbumLocalVersion SET HasDownAll = 1;";

        /// <summary>
        /// 更新AlbumLocalVersion表的UpdateTime字段
        /// </summary>
        public const string UpdateUpdateTime = @"UPDATE AlbumLocalVersion SET UpdateTime = ?;";
        /// <summary>
        /// Changes only BriefingTime and leaves UpdateTime as UpdateUpdateTime set it. Both
        /// statements apply to every AlbumLocalVersion row.
        /// </summary>
        public const string UpdataBriefingTime = @"UPDATE AlbumLocalVersion SET BriefingTime = ?;";

        /// <summary>
        /// 根据下载的文件修改本地数据的sql
        /// </summary>
        public const string UpdateGalleryFormCloud = @"UPDATE GalleryFile SET AlbumId =?,IsFavorite = ?,RecycleAlbumId = ?,RecycleTime = ?,FileName = ?,Sdsctime = ? WHERE UniqueId == ?;";

        /// <summary>
        /// 查找所有HasDown不为1的数据（缩略图下载任务，从数据库获取的数据都是加密的）
        /// </summary>
        public const string SelectNeedDownThumb = @"SELECT * FROM GalleryFile WHERE HasDown != 1 AND GalleryState != 3 limit 100 offset ?;";

        /// <summary>
        /// 文件移动到回收站的SQL
        /// </summary>
        public const string DeleteFileToRecycle = @"UPDATE GalleryFile SET RecycleAlbumId=?,RecycleTime=?,OperateTime=? where AlbumId=? and (RecycleTime is null or RecycleTime='') and IsDeleted=0;";
        /// <summary>
        /// Soft-deletes recycled files whose RecycleTime is above zero and below the second
        /// parameter; OperateTime is the first value bound. Rows stay in the table with IsDeleted
        /// set to 1. A zero or negative RecycleTime never matches, and NULL fails both comparisons,
        /// so files never moved by DeleteFileToRecycle are left untouched.
        /// </summary>
        public const string DeleteRecycleOutdayFiles = @"UPDATE GalleryFile SET IsDeleted=1,OperateTime=? where RecycleTime>0 and RecycleTime<?;";
        /// <summary>重置每个相册封面的SQL</summary>
        public const string UpdateContinuous = @"UPDATE GalleryFile SET CoverUniqueId=? where UniqueId=?;";
        /// <summary>清空回收站 执行</summary>
        public const string ClearAllRecycle = @"Update GalleryFile Set IsDeleted=1 where RecycleAlbumId=?;"; //需求变更，不删除本地

        /// <summary>更新根目录userfilepath的SQL</summary>
        public const string UpdateUserProperties = @"Update UserProperties Set Value=? where Key=?;";
        /// <summary>根据老的相册的ID更新相册的新的ID</summary>
        public const string UpdataAlbumId = @"UPDATE Album Set AlbumId = ? WHERE AlbumId = ?;";
        /// <summary>根据相册Id更新其名称</summary>
        public const string UpdataAlbumName = @"UPDATE Album Set AlbumName = ? WHERE AlbumId = ?;";
        /// <summary>根据ID更新文件名称</summary>
        public const string UpdataFileName = @"Update GalleryFile Set FileName = ? WHERE UniqueId = ?;";
        /// <summary>根据老的相册的ID更新文件的相册的ID</summary>
        public const string UpdataFileAlbum = @"UPDATE GalleryFile Set AlbumId = ? WHERE AlbumId = ?;";
        /// <summary>根据相册ID删除相册</summary>
        public const string DeleteAlbum = @"Delete From Album WHERE AlbumId = ?;";
        /// <summary>更新根据新的相册ID更新操作列</summary>
        public const string UpdateAlbumOperation = @"UPDATE Album Set Operation = ? WHERE AlbumId = ?;";
        /// <summary>更新相册版本号</summary>
        public const string UpdataTempVersion = @"UPDATE AlbumLocalVersion SET TempVersion = ? , Cursor = ? , RecyCursor = ?;";
        //file 视频缓存
        public const string UpdataGalleryFileVideoPath = @"UPDATE GalleryFile SET VideoDownloadLocalPath = ? WHERE UniqueId = ?;";
        /// <summary>
        /// Returns at most one VideoDownloadLocalPath. No row for the UniqueId gives an empty
        /// result, while a row whose path was never set gives a single NULL value.
        /// </summary>
        public const string GetGalleryFileVideoPath = @"select VideoDownloadLocalPath from GalleryFile WHERE UniqueId = ? order by uniqueid LIMIT 1;";
        #endregion

        #region DriveRecord
        /// <summary>
        /// COUNT(*) always yields exactly one row: 0 when the UniqueId is absent, or more than 1 if
        /// the table holds several rows with it.
        /// </summary>
        public const string IsTaskExist = @"select count(*) from DownloadTask WHERE UniqueId = ? ;";
        #endregion

         #region 查询已传下载大小
        /// <summary>
        /// Sums OldPosition across every DownloadTask row under the column name value. In SQLite,
        /// SUM over an empty table returns NULL rather than 0, so readers must handle a NULL
        /// result.
        /// </summary>
        public const string GetDownLoadSizeInfo = @"select sum(OldPosition) value from DownloadTask;";
        #endregion

            #region 查询所有下载大小
        /// <summary>
        /// Totals TotalLength over all DownloadTask rows, also named value and also NULL when the
        /// table is empty.
        /// </summary>
        public const string GetDownLoadTotalSizeInfo = @"select sum(TotalLength) value from DownloadTask;";
        #endregion

            #region
        /// <summary>
        /// Upload counterpart of GetDownLoadSizeInfo, reading OldPosition from the UploadTask
        /// table.
        /// </summary>
        public const string GetUpLoadSizeInfo = @"select sum(OldPosition) value from UploadTask;";

        #endregion
            #region 
        /// <summary>
        /// Upload counterpart of GetDownLoadTotalSizeInfo. Like the other three sums it has no
        /// WHERE clause, so every row counts whatever its state.
        /// </summary>
        public const string GetUpLoadTotalSizeInfo = @"select sum(TotalLength) value from UploadTask;";
        #endregion
    }
}
