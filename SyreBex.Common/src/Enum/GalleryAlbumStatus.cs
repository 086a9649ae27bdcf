namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 图库状态（ShareData.AlbumsStatus 的取值）：0 为正常，其余为已停用
    /// </summary>
    public static class GalleryAlbumStatus
    {
        public const int NORMAL = 0;
    }
}
