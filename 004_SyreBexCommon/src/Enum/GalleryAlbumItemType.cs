namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 相簿列表项类型，取值即 GalleryAlbum.ItemType：0 为标题行（“更多相册”及新建），1 为用户相册，2 为系统相册
    /// </summary>
    public enum GalleryAlbumItemType
    {
        /// <summary>
        /// 系统相册（全部照片等）
        /// </summary>
        AllDeviceFiles = 2,
        AllCloudFiles = 2,

        /// <summary>
        /// 标题行，其上有新建相册
        /// </summary>
        CreateAlbum = 0
    }
}
