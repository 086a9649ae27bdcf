namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 图库文件状态 (数据库以整数保存: 0 已同步, 1 待上传, 3 已删除)
    /// </summary>
    public enum GalleryState
    {
        RecycleFromSafe,
        Local,
        Cloud,
        Thumbnail,
        Online,
        RecycleBinDeleted,
        UpdateGalleryFile,
        SyncNormal,
        RemoverFail,
        Normal = 0,
        Downloading,
        DeleteFake,
        Failed,
        Deleted = 3,
        Wait_Update,
        Modfiy,
        Sync,
        IsAdded = 1,
        IsUpdated = 2
    }
}
