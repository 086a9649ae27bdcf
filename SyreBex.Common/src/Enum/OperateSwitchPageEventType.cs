/*
 * Lists page-switch operation events, each tagged with an OperateEvent attribute holding a display
 * text and a BaseCmd category, and for some members a currentModule or PushModule. The first
 * regions group members by area: Home, transfer management, settings, gallery, about, space
 * management and other. The last region holds caller values whose attribute text repeats the
 * member name and which set neither currentModule nor PushModule. No member sets an explicit
 * value, so values run from 0 to 85 in declaration order, and inserting or reordering a member
 * renumbers every member after it. GALLERY_DETAIL is the one member with no OperateEvent
 * attribute.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 操作事件--切换大页面
    /// </summary>
    public enum OperateSwitchPageEventType
    {
        #region Home
        /// <summary>
        /// 前往云空间网站
        /// </summary>
        [OperateEvent("前往云空间网站", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        AccessPortal,
        /// <summary>
        /// 打开在线帮助
        /// </summary>
        [OperateEvent("打开在线帮助", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        OnlineHelp,
        /// <summary>
        /// 打开我的华为账号
        /// </summary>
        [OperateEvent("打开我的华为账号", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        MyGalvoRioAccount,

        /// <summary>
        /// 打开导航页面
        /// </summary>
        [OperateEvent("打开导航页", currentModule = "Home", BaseType = BaseCmd.PCOperate)]
        openguideWindow,
        #endregion

        #region 传输管理
        /// <summary>
        /// 正在下载
        /// </summary>
        [OperateEvent("正在下载", BaseType = BaseCmd.DownloadManagement)]
        DownloadManagement_DownloadingList,

        /// <summary>
        /// 完成列表
        /// </summary>
        [OperateEvent("完成列表", BaseType = BaseCmd.DownloadManagement)]
        DownloadManagement_CompleteList,

        /// <summary>
        /// 上传管理显示
        /// </summary>
        [OperateEvent("显示上传管理", PushModule = "UploadManagement", BaseType = BaseCmd.UploadManagement)]
        UploadManagement_Show,
        #endregion

        #region  设置
        /// <summary>
        /// 打开设置--常规
        /// </summary>
        [OperateEvent("常规", BaseType = BaseCmd.Setting)]
        Setting_common,
        /// <summary>
        /// 打开设置--网络
        /// </summary>
        [OperateEvent("网络", BaseType = BaseCmd.Setting)]
        Setting_network,
        /// <summary>
        /// 打开设置--其他
        /// </summary>
        [OperateEvent("其他", BaseType = BaseCmd.Setting)]
        Setting_others,
        /// <summary>
        /// 打开设置--华为云盘
        /// </summary>
        [OperateEvent("华为云盘", BaseType = BaseCmd.Setting)]
        Setting_GalvorioDrive,
        #endregion

        #region 云相册
        /// <summary>
        /// 打开图库--所有照片
        /// </summary>
        [OperateEvent("所有照片", BaseType = BaseCmd.GalleryOther)]
        Gallery_AllPhotos,
        /// <summary>
        /// 打开图库--最近上传
        /// </summary>
        [OperateEvent("最近上传", BaseType = BaseCmd.GalleryOther)]
        Gallery_Recentlyuploaded,
        /// <summary>
        /// 打开图库--系统相册
        /// </summary>
        [OperateEvent("访问系统相册", BaseType = BaseCmd.GalleryOther)]
        Gallery_AccesSystemAlbum,
        /// <summary>
        /// 打开图库--用户相册
        /// </summary>
        [OperateEvent("访问用户相册", BaseType = BaseCmd.GalleryOther)]
        Gallery_AccesUserAlbum,
        /// <summary>
        /// 打开图片详情
        /// </summary>
        [OperateEvent("图片详情", BaseType = BaseCmd.GalleryOther)]
        Gallery_Detail,
        /// <summary>
        /// 打开图片详情--返回
        /// </summary>
        [OperateEvent("图片详情返回", BaseType = BaseCmd.GalleryOther)]
        Gallery_DetailBack,
        /// <summary>
        /// 打开图片全屏
        /// </summary>
        [OperateEvent("图片全屏", BaseType = BaseCmd.GalleryOther)]
        Gallery_FullScreen,
        /// <summary>
        /// 打开图片--还原
        /// </summary>
        [OperateEvent("图片还原", BaseType = BaseCmd.GalleryOther)]
        Gallery_Restore,
        /// <summary>
        /// 打开连拍
        /// </summary>
        [OperateEvent("连拍", BaseType = BaseCmd.GalleryOther)]
        Gallery_Burst,

        /// <summary>
        /// 打开连拍--返回
        /// </summary>
        [OperateEvent("连拍返回", BaseType = BaseCmd.GalleryOther)]
        Gallery_BurstBack,
        #endregion

        #region 关于
        /// <summary>
        /// 打开关于--消费者官网
        /// </summary>
        [OperateEvent("打开官方网站", currentModule = "About", BaseType = BaseCmd.About)]
        About_Consumer,
        /// <summary>
        /// 打开官方论坛
        /// </summary>
        [OperateEvent("打开官方论坛", currentModule = "About", BaseType = BaseCmd.About)]
        About_Club,
        /// <summary>
        /// 打开关于--联系我们
        /// </summary>
        [OperateEvent("联系我们", currentModule = "About", BaseType = BaseCmd.About)]
        About_Mail,
        /// <summary>
        /// 打开关于--华为云空间用户协议
        /// </summary>
        [OperateEvent("打开华为云空间用户协议", currentModule = "About", BaseType = BaseCmd.About)]
        About_Agreement,
        /// <summary>
        /// 打开关于--华为云空间隐私声明
        /// </summary>
        [OperateEvent("打开关于华为云空间隐私声明", currentModule = "About", BaseType = BaseCmd.About)]
        About_PrivacyStatement,
        #endregion

        #region  空间管理
        /// <summary>
        /// 打开云备份
        /// </summary>
        [OperateEvent("空间管理_云备份", BaseType = BaseCmd.SpaceManagement)]
        SpaceManagement_CloudBackup,

        /// <summary>
        /// 打开图库
        /// </summary>
        [OperateEvent("空间管理_图库", BaseType = BaseCmd.SpaceManagement)]
        SpaceManagement_Gallery,

        /// <summary>
        /// 打开云盘
        /// </summary>
        [OperateEvent("空间管理_云盘", BaseType = BaseCmd.SpaceManagement)]
        SpaceManagement_Collection,

        /// <summary>
        /// 打开备忘录
        /// </summary>
        [OperateEvent("空间管理_备忘录", BaseType = BaseCmd.SpaceManagement)]
        SpaceManagement_Notepad,

        /// <summary>
        /// 打开录音
        /// </summary>
        [OperateEvent("空间管理_录音", BaseType = BaseCmd.SpaceManagement)]
        SpaceManagement_Recorder,

        /// <summary>
        /// 打开骚扰拦截
        /// </summary>
        [OperateEvent("空间管理_骚扰拦截", BaseType = BaseCmd.SpaceManagement)]
        SpaceManagement_HarassIntercept,

        /// <summary>
        /// 打开联系人
        /// </summary>
        [OperateEvent("空间管理_联系人", BaseType = BaseCmd.SpaceManagement)]
        SpaceManagement_Contact,

        /// <summary>
        /// 打开Wlan
        /// </summary>
        [OperateEvent("空间管理_WLAN", BaseType = BaseCmd.SpaceManagement)]
        SpaceManagement_WLAN,

        /// <summary>
        /// 打开浏览器
        /// </summary>
        [OperateEvent("空间管理_浏览器", BaseType = BaseCmd.SpaceManagement)]
        SpaceManagement_Browser,

        /// <summary>
        /// 打开日程
        /// </summary>
        [OperateEvent("空间管理_日历", BaseType = BaseCmd.SpaceManagement)]
        SpaceManagement_Calendar,


        /// <summary>
        /// 打开短信
        /// </summary>
        [OperateEvent("空间管理_信息", BaseType = BaseCmd.SpaceManagement)]
        SpaceManagement_Message,

        /// <summary>
        /// 打开通话记录
        /// </summary>
        [OperateEvent("空间管理_通话记录", BaseType = BaseCmd.SpaceManagement)]
        SpaceManagement_CallRecords,
        /// <summary>
        /// 打开其它
        /// </summary>
        [OperateEvent("空间管理_其他", BaseType = BaseCmd.SpaceManagement)]
        SpaceManagement_Others,
        #endregion

        #region 其他

        /// <summary>
        /// 空间不足弹框
        /// </summary>
        [OperateEvent("空间不足弹框", BaseType = BaseCmd.Other)]
        Other_ShortOfSpace,
        #endregion

        #region 调用方使用的取值
        /// <summary>
        /// Value 40, the first caller value; it is a separate number from
        /// DownloadManagement_DownloadingList (4) and is filed under PCOperate, not
        /// DownloadManagement.
        /// </summary>
        [OperateEvent("SwitchDownLoadList", BaseType = BaseCmd.PCOperate)]
        SwitchDownLoadList,
        /// <summary>
        /// Value 41, a separate number from DownloadManagement_CompleteList (5).
        /// </summary>
        [OperateEvent("SwitchCompleteList", BaseType = BaseCmd.PCOperate)]
        SwitchCompleteList,
        /// <summary>
        /// Value 42, a separate number from openguideWindow (3), which also carries currentModule
        /// Home.
        /// </summary>
        [OperateEvent("GoGuideWindow", BaseType = BaseCmd.PCOperate)]
        GoGuideWindow,
        /// <summary>
        /// Value 43.
        /// </summary>
        [OperateEvent("USER_CENTER", BaseType = BaseCmd.PCOperate)]
        USER_CENTER,
        /// <summary>
        /// Value 44.
        /// </summary>
        [OperateEvent("HM_SERVICE", BaseType = BaseCmd.PCOperate)]
        HM_SERVICE,
        /// <summary>
        /// Value 45.
        /// </summary>
        [OperateEvent("OUTER_LINK", BaseType = BaseCmd.PCOperate)]
        OUTER_LINK,
        /// <summary>
        /// Value 46; the attribute text repeats the member spelling exactly, NOMAL included.
        /// </summary>
        [OperateEvent("VIEWSETTINGSNOMALTAB", BaseType = BaseCmd.PCOperate)]
        VIEWSETTINGSNOMALTAB,
        /// <summary>
        /// Value 47.
        /// </summary>
        [OperateEvent("VIEWSETTINGSWEBTAB", BaseType = BaseCmd.PCOperate)]
        VIEWSETTINGSWEBTAB,
        /// <summary>
        /// Value 48.
        /// </summary>
        [OperateEvent("VIEWSETTINGSABOUT", BaseType = BaseCmd.PCOperate)]
        VIEWSETTINGSABOUT,
        /// <summary>
        /// Value 49.
        /// </summary>
        [OperateEvent("VIEWSETTINGSENCLOUDTAB", BaseType = BaseCmd.PCOperate)]
        VIEWSETTINGSENCLOUDTAB,
        /// <summary>
        /// Value 50, a separate number from SpaceManagement_Contact (32) and from Contacts (74).
        /// </summary>
        [OperateEvent("Contact", BaseType = BaseCmd.PCOperate)]
        Contact,
        /// <summary>
        /// Value 51.
        /// </summary>
        [OperateEvent("DeviceClub", BaseType = BaseCmd.PCOperate)]
        DeviceClub,
        [OperateEvent("Sg", BaseType = BaseCmd.PCOperate)]
        Sg,
        /// <summary>
        /// Value 53, a separate number from About_Agreement (24), which is filed under About.
        /// </summary>
        [OperateEvent("Agreement", BaseType = BaseCmd.PCOperate)]
        Agreement,
        /// <summary>
        /// Value 54, a separate number from About_PrivacyStatement (25).
        /// </summary>
        [OperateEvent("PrivacyStatement", BaseType = BaseCmd.PCOperate)]
        PrivacyStatement,
        /// <summary>
        /// Value 55, the first caller value filed under BaseCmd.Gallery; that category holds
        /// through BasicHidePicture (66).
        /// </summary>
        [OperateEvent("CLOSE_PHOTO_ON_MP_PG", BaseType = BaseCmd.Gallery)]
        CLOSE_PHOTO_ON_MP_PG,
        /// <summary>
        /// Value 56.
        /// </summary>
        [OperateEvent("GALLERY_INIT", BaseType = BaseCmd.Gallery)]
        GALLERY_INIT,
        /// <summary>
        /// Value 57; the non-ASCII identifier and its attribute text are the same string.
        /// </summary>
        [OperateEvent("相册详情", BaseType = BaseCmd.Gallery)]
        相册详情,
        /// <summary>
        /// Value 58.
        /// </summary>
        [OperateEvent("相簿管理", BaseType = BaseCmd.Gallery)]
        相簿管理,
        /// <summary>
        /// Value 59.
        /// </summary>
        [OperateEvent("全屏", BaseType = BaseCmd.Gallery)]
        全屏,
        /// <summary>
        /// Value 60.
        /// </summary>
        [OperateEvent("GALLERY_ALBUM_LOAD_CAMERA_CONTINUOUS", BaseType = BaseCmd.Gallery)]
        GALLERY_ALBUM_LOAD_CAMERA_CONTINUOUS,
        /// <summary>
        /// Value 61.
        /// </summary>
        [OperateEvent("GALLERY_ALBUM_CAMERA_BACK_PICTURE", BaseType = BaseCmd.Gallery)]
        GALLERY_ALBUM_CAMERA_BACK_PICTURE,
        /// <summary>
        /// Value 62, a separate number from Gallery_Detail (15) and GALLERY_DETAIL (85).
        /// </summary>
        [OperateEvent("PICTURE_DETAIL", BaseType = BaseCmd.Gallery)]
        PICTURE_DETAIL,
        /// <summary>
        /// Value 63, a separate number from Gallery_AllPhotos (11), which is filed under
        /// GalleryOther.
        /// </summary>
        [OperateEvent("BasicAllPictures", BaseType = BaseCmd.Gallery)]
        BasicAllPictures,
        /// <summary>
        /// Value 64, a separate number from Gallery_Recentlyuploaded (12).
        /// </summary>
        [OperateEvent("BasicRecentlyUpload", BaseType = BaseCmd.Gallery)]
        BasicRecentlyUpload,
        /// <summary>
        /// Value 65.
        /// </summary>
        [OperateEvent("BasicHideAlbum", BaseType = BaseCmd.Gallery)]
        BasicHideAlbum,
        /// <summary>
        /// Value 66, the last caller value filed under Gallery.
        /// </summary>
        [OperateEvent("BasicHidePicture", BaseType = BaseCmd.Gallery)]
        BasicHidePicture,
        /// <summary>
        /// Value 67; the category is PCOperate from here to the end of the region.
        /// </summary>
        [OperateEvent("EventTypeNotify", BaseType = BaseCmd.PCOperate)]
        EventTypeNotify,
        /// <summary>
        /// Value 68, a separate number from UploadManagement_Show (6), whose category is
        /// UploadManagement.
        /// </summary>
        [OperateEvent("UploadMgmt", BaseType = BaseCmd.PCOperate)]
        UploadMgmt,
        /// <summary>
        /// Value 69.
        /// </summary>
        [OperateEvent("Cloudhomeblank", BaseType = BaseCmd.PCOperate)]
        Cloudhomeblank,
        /// <summary>
        /// Value 70, a separate number from SpaceManagement_Browser (34).
        /// </summary>
        [OperateEvent("BrowserData", BaseType = BaseCmd.PCOperate)]
        BrowserData,
        /// <summary>
        /// Value 71, a separate number from SpaceManagement_Calendar (35).
        /// </summary>
        [OperateEvent("CalendarData", BaseType = BaseCmd.PCOperate)]
        CalendarData,
        /// <summary>
        /// Value 72, a separate number from SpaceManagement_CloudBackup (26).
        /// </summary>
        [OperateEvent("Backup", BaseType = BaseCmd.PCOperate)]
        Backup,
        /// <summary>
        /// Value 73.
        /// </summary>
        [OperateEvent("YunBan", BaseType = BaseCmd.PCOperate)]
        YunBan,
        /// <summary>
        /// Value 74, a separate number from Contact (50).
        /// </summary>
        [OperateEvent("Contacts", BaseType = BaseCmd.PCOperate)]
        Contacts,
        /// <summary>
        /// Value 75; the name matches BaseCmd.Gallery, but this member is filed under PCOperate.
        /// </summary>
        [OperateEvent("Gallery", BaseType = BaseCmd.PCOperate)]
        Gallery,
        /// <summary>
        /// Value 76.
        /// </summary>
        [OperateEvent("HomeOperation", BaseType = BaseCmd.PCOperate)]
        HomeOperation,
        /// <summary>
        /// Value 77.
        /// </summary>
        [OperateEvent("InformationData", BaseType = BaseCmd.PCOperate)]
        InformationData,
        /// <summary>
        /// Value 78, a separate number from SpaceManagement_Notepad (29).
        /// </summary>
        [OperateEvent("Notepad", BaseType = BaseCmd.PCOperate)]
        Notepad,
        /// <summary>
        /// Value 79.
        /// </summary>
        [OperateEvent("PhoneData", BaseType = BaseCmd.PCOperate)]
        PhoneData,
        /// <summary>
        /// Value 80, a separate number from SpaceManagement_Recorder (30).
        /// </summary>
        [OperateEvent("Recorder", BaseType = BaseCmd.PCOperate)]
        Recorder,
        /// <summary>
        /// Value 81, spelled Wlan and a separate number from SpaceManagement_WLAN (33).
        /// </summary>
        [OperateEvent("Wlan", BaseType = BaseCmd.PCOperate)]
        Wlan,
        /// <summary>
        /// Value 82.
        /// </summary>
        [OperateEvent("SwitchMainWindow2CloudWindow", BaseType = BaseCmd.PCOperate)]
        SwitchMainWindow2CloudWindow,
        /// <summary>
        /// Value 83.
        /// </summary>
        [OperateEvent("StorageDiskLessThan100MB", BaseType = BaseCmd.PCOperate)]
        StorageDiskLessThan100MB,
        /// <summary>
        /// Value 84; GALLERY_DETAIL follows at 85.
        /// </summary>
        [OperateEvent("选择同步盘不足", BaseType = BaseCmd.PCOperate)]
        选择同步盘不足,
        // AlbumDetailFullScreenViewModel 以 GALLERY_DETAIL.ToString() 作下一页名: 自有取值, 名字才确定
        GALLERY_DETAIL,
        #endregion
    }
}
