/*
 * Album operation kinds; InsertAlbum equals Add, so comparisons and switches cannot tell them
 * apart.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 相簿操作类型
    /// </summary>
    public enum AlbumOperateType
    {
        CreateAlbum,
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
        Sync,
        InsertAlbum = Add
    }
}
