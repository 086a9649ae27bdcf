/*
 * The explicit values 0–3 match the stored integers; RecycleFromSafe continues at 4, up to
 * RecycleBinDeleted at 9.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 图库文件状态 (数据库以整数保存: 0 已同步, 1 待上传, 2 本地修改待同步, 3 已删除; 同义的名字取同一个值)
    /// </summary>
    public enum GalleryState
    {
        Sync = 0,
        Thumbnail = 1,
        Modfiy = 2,
        Deleted = 3,
        RecycleFromSafe,
        Downloading,
        DeleteFake,
        Failed,
        RemoverFail,
        RecycleBinDeleted,

        #region 同义的取值
        /// <summary>
        /// Aliases name only 0, 1 or 2; a default GalleryState is Sync.
        /// </summary>
        Normal = Sync,
        SyncNormal = Sync,
        Cloud = Sync,
        Online = Sync,
        Local = Thumbnail,
        IsAdded = Thumbnail,
        IsUpdated = Modfiy,
        Wait_Update = Modfiy,
        UpdateGalleryFile = Modfiy,
        #endregion
    }
}
