namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 相簿操作类型
    /// </summary>
    public enum AlbumOperateType
    {
        CreateAlbum,
        InsertAlbum,
        CommonOperate,
        Move,
        Detail,
        Delete,
        Restore,
        DeleteGallery,
        DeleteAlbum,
        Normal,
        Add,
        Rename,
        Sync
    }
}
