namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 图库操作类型
    /// </summary>
    public enum GalleryOperateType
    {
        GalleryDelete,
        Recover,
        Delete,
        SyncDelete,
        DELETE = Delete,
        DEL_ALL_ALBUMS,
        RESTORE_ALBUMS,
        CompleteDelete,
        RecycleAndDelete,
        FileRestore,
        Clear,
        Upload,
        Download,
        DownloadAll,
        DeleteEntity,
        RestoreRecycle,
        DeleteDirect,
        Move,
        Share
    }
}
