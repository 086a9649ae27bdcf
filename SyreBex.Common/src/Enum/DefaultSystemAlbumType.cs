/*
 * Twenty-three distinct kinds numbered 0 to 22 by position; an alias here would make ToString
 * ambiguous.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 系统默认相册类型 (ToString() 即相册id, 所以每个值只有一个名字)
    /// </summary>
    public enum DefaultSystemAlbumType
    {
        AllAlbum,
        Video,
        Image,
        Unknown,
        Media,
        PhotoStream,
        Favorite,
        dateAlbum,
        videoAlbum,
        photoAlbum,
        capturesAlbum,
        favoriteAlbum,
        DefaultGallery,
        Pictures,
        RecentlyUpload,
        All,
        Photo,
        AllPictures,
        AllVideos,
        ScreenShots,
        RecentlyDeleted,
        Bluetooth,
        GalvorioShare
    }
}
