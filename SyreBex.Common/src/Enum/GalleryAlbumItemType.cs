namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 相簿列表项类型，与 GalleryAlbum.ItemType 比较：0 为标题行（“更多相册”及新建），1 为用户相册，2 为系统相册；
    /// “全部设备文件”“全部云端文件”两项各有自己的取值，不与系统相册的 2 相同
    /// </summary>
    public enum GalleryAlbumItemType
    {
        /// <summary>
        /// 全部设备文件
        /// </summary>
        AllDeviceFiles = 3,

        /// <summary>
        /// 全部云端文件
        /// </summary>
        AllCloudFiles,

        /// <summary>
        /// 标题行，其上有新建相册
        /// </summary>
        CreateAlbum = 0
    }
}
