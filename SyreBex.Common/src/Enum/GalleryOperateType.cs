/*
 * Recover through Share take 0–9 in order, which makes Recover the default. Each alias points at
 * Delete, DeleteDirect or Recover, so a switch can list only one name per value.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 图库操作类型 (同义的名字取同一个值: 移入回收站 Delete, 彻底删除 DeleteDirect, 恢复 Recover)
    /// </summary>
    public enum GalleryOperateType
    {
        Recover,
        Delete,
        SyncDelete,
        DeleteDirect,
        Clear,
        Upload,
        Download,
        DownloadAll,
        Move,
        Share,

        #region 同义的取值
        DELETE = Delete,
        RecycleAndDelete = Delete,
        DEL_ALL_ALBUMS = DeleteDirect,
        CompleteDelete = DeleteDirect,
        DeleteEntity = DeleteDirect,
        RESTORE_ALBUMS = Recover,
        FileRestore = Recover,
        RestoreRecycle = Recover,
        GalleryDelete = Delete,
        #endregion
    }
}
