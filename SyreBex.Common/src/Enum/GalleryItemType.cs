/*
 * Only two values exist: Image is 0 and Picture is 1, so a default value is an Image item and each
 * alias maps to one of them.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 图库项类型: Image 照片或视频项, Picture 日期分组标题 (同义的名字取同一个值)
    /// </summary>
    public enum GalleryItemType
    {
        Image,
        Picture,
        Day = Picture,
        Month = Picture,
        PhotoSetFile = Picture,
        Item = Image,
        ContentItem = Image,
        AlbumItem = Image,
        DateHead = Picture,
        DateTag = Picture,
        DescriptionBar = Picture,
        DateNOHead = Picture,
        Date = Picture,
        Photos = Image
    }
}
