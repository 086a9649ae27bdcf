namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 相簿列表项类型
    /// </summary>
    public enum GalleryAlbumItemType
    {
        AllDeviceFiles,
        AllCloudFiles,
        CreateAlbum
    }
}
