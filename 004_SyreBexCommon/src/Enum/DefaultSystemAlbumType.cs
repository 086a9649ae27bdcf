namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 系统默认相册类型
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
        all = All,
        AllPictures,
        AllVideos,
        ScreenShots,
        RecentlyDeleted,
        Bluetooth,
        GalvorioShare,
        Favourites = Favorite,
        Favorites = Favorite
    }
}
