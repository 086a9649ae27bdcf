/*
 * Holds shared constants and lookup tables: album ids and phone-album paths, cache subfolder
 * names, width thresholds, storage limits, accepted upload extensions, and the names of the app,
 * its process and its shortcuts. Several arrays and the dictionary repeat the values of constants
 * declared above them as literal strings rather than referencing them, so changing one value means
 * updating each copy by hand. The arrays and the dictionary are public static fields that are not
 * readonly, so their references and contents can be changed at run time.
 */
namespace SyreBex.Common
{
    using SyreBex.Common.Enum;
    using System.Collections.Generic;
    using System.Windows;

    public class GlobalConstDescription
    {
        /// <summary>
        /// The defaule album header.
        /// </summary>
        public const string DEFAULEALBUM_HEADER = "default-album";

        /// <summary>
        /// The defaule album photo.
        /// </summary>
        public const string DEFAULEALBUM_PHOTO = "default-album-1";

        /// <summary>
        /// The defaule album screenshots.
        /// </summary>
        public const string DEFAULEALBUM_SCREENSHOTS = "default-album-2";
        /// <summary>
        /// The defaule album recentlydeleted.
        /// </summary>
        public const string DEFAULEALBUM_RECENTLYDELETED = "default-album-3";

        /// <summary>
        /// The defaule album allvideos.
        /// </summary>
        public const string DEFAULEALBUM_ALLVIDEOS = "default-album-virtual-video";

        /// <summary>
        /// The defaule album myfavorites.
        /// </summary>
        public const string DEFAULEALBUM_MYFAVORITES = "default-album-virtual-favorite";

        /// <summary>
        /// The defaule album lpath bluethooth.
        /// </summary>
        public const string DEFAULEALBUM_LPATH_BLUETHOOTH = "/bluetooth";

        /// <summary>
        /// The defaule album lpath huaweishare.
        /// </summary>
        public const string DEFAULEALBUM_LPATH_HUAWEISHARE = "/Galvorio Share";

        /// <summary>
        /// The phone album lpath magazineunlock.
        /// </summary>
        public const string PHONEALBUM_LPATH_MAGAZINEUNLOCK = "/Galvorio/MagazineUnlock";

        /// <summary>
        /// The phone album lpath weixin.
        /// </summary>
        public const string PHONEALBUM_LPATH_WEIXIN = "/tencent/MicroMsg/WeiXin";

        /// <summary>
        /// The phone album lpath weibo.
        /// </summary>
        public const string PHONEALBUM_LPATH_WEIBO = "/sina/weibo/weibo";

        /// <summary>
        /// Each cache subfolder name starts with a backslash so it can be appended straight to a
        /// base folder path, for example a base of C:\Cache gives C:\Cache\Thumbnail.
        /// </summary>
        public const string CACHETHUMBNAILRELATEDPATH = "\\Thumbnail";

        public const string CACHELCDTHUMBNAILRELATEDPATH = "\\LcdThumbNail";

        public const string CACHEORIGINALIMAGESRELATEDPATH = "\\OriginalImages";

        /// <summary>
        /// The window width node 1.
        /// </summary>
        public const double WINDOWWIDTHNODE1 = 1000;

        /// <summary>
        /// The window width node 2.
        /// </summary>
        public const double WINDOWWIDTHNODE2 = 1400;

        /// <summary>
        /// The album list width node 1.
        /// </summary>
        public const double ALBUMLISTWIDTHNODE1 = 180;

        /// <summary>
        /// The album list width node 2.
        /// </summary>
        public const double ALBUMLISTWIDTHNODE2 = 200;

        /// <summary>
        /// The album list width node 3.
        /// </summary>
        public const double ALBUMLISTWIDTHNODE3 = 240;

        /// <summary>
        /// The warn not enough user storage.
        /// </summary>
        public const double WARNNOTENOUGHUSERSTORAGE = 1.610612736e+07;

        /// <summary>
        /// Evaluates to 1,073,741,824, which is 1024 to the third power.
        /// </summary>
        public const long WARNDOWNLOADFOLDERSTORAGE = 1024L * 1024L * 1024L;

        /// <summary>
        ///  新建文件夹时的提示语言
        /// </summary>
        public const string ALBUMNAMEVALIDATESTRING = " \" . \\ / : * ? < > | [ ] { }";

        /// <summary>
        /// The transfer bubble maxcount.
        /// </summary>
        public const int TRANSFERBUBBLEMAXCOUNT = 9999;

        public const int CLOUTSUITEFORMALYEAR = 2019;

        public const int SYSTEMDISKFREELIMITSPACE = 200;

        public const long THUMBNAILLCDWARNNINGSIZE = 200L;

        public const long SYNCPATHMAXLENGTH = 100L;

        /// <summary>
        /// AppName and CacheAppName hold the same value, so code reading either one gets the same
        /// name.
        /// </summary>
        public const string AppName = "RalvaNia";

        public const string CacheAppName = "RalvaNia";

        /// <summary>
        /// Holds a single key, which is the last segment of PHONEALBUM_LPATH_MAGAZINEUNLOCK.
        /// </summary>
        public static string[] CANNOTEDITALBUMNAMEKEY = new string[1]
        {
      "MagazineUnlock"
        };

        /// <summary>
        /// Repeats the values of the Bluetooth, share and magazine-unlock path constants as
        /// literals, in that order.
        /// </summary>
        public static string[] DICPHONEALBUMLPATHS = new string[3]
        {
      "/bluetooth",
      "/Galvorio Share",
      "/Galvorio/MagazineUnlock"
        };

        /// <summary>
        /// Repeats the values of PHONEALBUM_LPATH_WEIXIN and PHONEALBUM_LPATH_WEIBO.
        /// </summary>
        public static string[] DICPHONEALBUMLPATHSCANRENAME = new string[2]
        {
      "/tencent/MicroMsg/WeiXin",
      "/sina/weibo/weibo"
        };

        /// <summary>
        /// Mixes enum member names from ToString, such as "Pictures", with literal album ids and
        /// local paths, giving eleven entries.
        /// </summary>
        public static string[] DEFAULTSYSTEMALBUMIDS = new string[11]
        {
      DefaultSystemAlbumType.Pictures.ToString(),
      DefaultSystemAlbumType.RecentlyUpload.ToString(),
      DefaultSystemAlbumType.Image.ToString(),
      DefaultSystemAlbumType.Video.ToString(),
      "default-album-1",
      "default-album-2",
      "default-album-virtual-favorite",
      DefaultSystemAlbumType.Favorite.ToString(),
      "/bluetooth",
      "/Galvorio Share",
      "default-album-3"
        };

        /// <summary>
        /// Holds the first two entries of DICPHONEALBUMLPATHS.
        /// </summary>
        public static string[] DEFAULTSYSTEMALBUMLPATHS = new string[2]
        {
      "/bluetooth",
      "/Galvorio Share"
        };

        /// <summary>
        /// Maps an album id or local path to its enum value. The collection initializer calls Add
        /// for each pair, so a duplicate key would throw while the type is being initialized.
        /// </summary>
        public static Dictionary<string, DefaultSystemAlbumType> DICDEFAYLTSYSTEMALBUMSIGH = new Dictionary<string, DefaultSystemAlbumType>
        {
      {
        DefaultSystemAlbumType.Pictures.ToString(),
        DefaultSystemAlbumType.Pictures
      },
      {
        "default-album-1",
        DefaultSystemAlbumType.Photo
      },
      {
        "default-album-2",
        DefaultSystemAlbumType.ScreenShots
      },
      {
        "default-album-virtual-favorite",
        DefaultSystemAlbumType.Favorite
      },
      {
        "default-album-3",
        DefaultSystemAlbumType.RecentlyDeleted
      },
      {
        "/bluetooth",
        DefaultSystemAlbumType.Bluetooth
      },
      {
        "/Galvorio Share",
        DefaultSystemAlbumType.GalvorioShare
      }
        };

        /// <summary>
        /// Includes the recently-deleted album id "default-album-3" alongside four enum-derived ids
        /// and the Favorite name.
        /// </summary>
        public static string[] CANNOTUPLOADSYSTEMALBUMIDS = new string[6]
        {
      DefaultSystemAlbumType.Pictures.ToString(),
      DefaultSystemAlbumType.RecentlyUpload.ToString(),
      DefaultSystemAlbumType.Image.ToString(),
      DefaultSystemAlbumType.Video.ToString(),
      "default-album-3",
      DefaultSystemAlbumType.Favorite.ToString()
        };

        /// <summary>
        /// Every entry here also appears in CANNOTUPLOADSYSTEMALBUMIDS.
        /// </summary>
        public static string[] CANNOTMOVESYSTEMALBUMIDS = new string[4]
        {
      DefaultSystemAlbumType.Image.ToString(),
      DefaultSystemAlbumType.Video.ToString(),
      "default-album-3",
      DefaultSystemAlbumType.Favorite.ToString()
        };

        /// <summary>
        /// Index 0 is "Jan", so a month numbered from 1 needs 1 subtracted before indexing, for
        /// example month 3 reads index 2, which is "Mar".
        /// </summary>
        public static string[] MONTHS_EN = new string[12]
        {
      "Jan",
      "Feb",
      "Mar",
      "Apr",
      "May",
      "Jun",
      "Jul",
      "Aug",
      "Sep",
      "Oct",
      "Nov",
      "Dec"
        };

        /// <summary>
        /// The upload pic format.
        /// </summary>
        public static string[] UPLOADIMAGEFORMAT = new string[6]
        {
      ".jpg",
      ".jpeg",
      ".png",
      ".bmp",
      ".gif",
      ".heic"
        };

        /// <summary>
        /// Matches UPLOADVIDEOFORMAT except that ".m4v" is absent, so feedback uploads accept eight
        /// extensions and regular uploads accept nine.
        /// </summary>
        public static string[] FeedBackUPLOADVIDEOFORMAT = new string[8]
        {
      ".mp4",
      ".3g2",
      ".3gp",
      ".asf",
      ".avi",
      ".mkv",
      ".mov",
      ".wmv"
        };

        public static string[] UPLOADVIDEOFORMAT = new string[9]
        {
      ".mp4",
      ".3g2",
      ".3gp",
      ".asf",
      ".avi",
      ".m4v",
      ".mkv",
      ".mov",
      ".wmv"
        };

        /// <summary>
        /// Declared as a static field rather than a const, so its value can be reassigned at run
        /// time.
        /// </summary>
        public static string syncDiskName = "华为云盘";

        /// <summary>
        /// Culture names are written in lowercase.
        /// </summary>
        public static string[] LANGUAGE = new string[2]
        {
      "en-us",
      "zh-cn"
        };

        public const string NAMESPACENAME = "SyreBex";

        /// <summary>
        /// Holds the same value as AppName.
        /// </summary>
        public const string PROCESSNAME = "RalvaNia";

        /// <summary>
        /// The colon in this name and in DOCUMENTSFOLDERNAME is the full-width character, not the
        /// ASCII ':' listed in ALBUMNAMEVALIDATESTRING.
        /// </summary>
        public const string DESKTOPFOLDERNAME = "From：Desktop";

        public const string DOCUMENTSFOLDERNAME = "From：Documents";

        /// <summary>
        /// One shortcut name is in Chinese and the other in English, and both end in ".lnk".
        /// </summary>
        public const string RALVANIAINK = "华为云空间.lnk";

        public const string RALVANIAINKEN = "RalvaNia.lnk";

        public const string AUTOSETUP = "/background";
    }
}
