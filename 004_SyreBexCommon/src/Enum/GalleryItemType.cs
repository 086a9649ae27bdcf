namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 图库项类型
    /// </summary>
    public enum GalleryItemType
    {
        Image,
        Picture,
        Day,
        Month,
        PhotoSetFile,
        Item,
        ContentItem,
        AlbumItem,
        DateHead,
        DateTag,
        DescriptionBar,
        DateNOHead,
        Date,
        Photos
    }
}
