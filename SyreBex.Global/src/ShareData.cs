/*
 * Holds process-wide static state shared across the client: fixed limits and sizes, login and user
 * data, storage-space counters, cached device and language lookups, cache folder paths, and many
 * UI and sync flags that any code reads and writes. Only AllSpace, UsedSpace, LocalUsedSpace,
 * UserSpaceFromServer and LockToken wrap their fields in locks; every other member is a plain
 * static field or auto-property. Several getters do work on each read. The cache folder properties
 * create their directories, and MacAddressEncrypt, CurrentDeviceType and SyncDiskDocumentation
 * fill their cached value on the first successful lookup and retry while it is still empty. The
 * transfer manager reads the space counters, PcclientProperties and TaskCancelToken from here.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SyreBex.Model;
using SyreBex.Common.Enum;
using System.Threading;
using System.Collections;
using SyreBex.Model.OM;
using System.IO;
using SyreBex.Utils.Helpers;
using Microsoft.Win32;
using SyreBex.Common.EventParameter;
using System.Management;
using SyreBex.Common;
using System.Windows;
using System.Windows.Controls;
using SyreBex.Model.ServiceModel;

namespace SyreBex.Global
{
    public class ShareData
    {
        //线程的CancellationTokenSource
        public static CancellationTokenSource TaskCancelToken = new CancellationTokenSource();

        //需要cancel的Task
        public static string[] TaskId = null;

        public const int RequestTimeOut = 100000;
        public const int GrsRequestTimeOut = 10000;
        public const int UpOneTime = 4194304;
        public const int FirstLoadTaskCount = 10000;
        public const int PageLoadTakCount = 100;

        #region C&S注入 变量
        /// <summary>
        /// _mainPort and _syncPort are public, so code can write them directly as well as through
        /// MainPort and SyncPort. Both paths share the same storage, and neither checks the port
        /// range.
        /// </summary>
        public static int _mainPort;
        public static int _syncPort;

        /// <summary>
        /// C&S主接口端口号
        /// </summary>
        public static int MainPort
        {
            get { return ShareData._mainPort; }
            set { ShareData._mainPort = value; }
        }
        /// <summary>
        /// C&S文件端口
        /// </summary>
        public static int SyncPort
        {
            get { return ShareData._syncPort; }
            set { ShareData._syncPort = value; }
        }
        #endregion

        #region 公共变量

         //描述：用户信息
        public static UserInfoModel UserInfo;        
        public static string TaskType;
        public static string haveRecycle;
        public static bool IsFirstLogin { get; set; }
        public static string AcceptId { get; set; }
        public static PcclientProperties PcclientProperties { get; set; }
        public static DateTime LoginTime { get; set; }
        public static DateTime CheckAgreementTime { get; set; }
        public static string ILocalIPv4 = "";
        private static object allSpace_lock = new object();
        private static long _allSpace = 0;
        /// <summary>
        /// 总大小
        /// </summary>
        public static long AllSpace
        {
            // Each get and set takes allSpace_lock, so a read never overlaps a write of this
            // value. An expression such as AllSpace - UsedSpace - LocalUsedSpace still takes its
            // locks one at a time, so the three values need not come from the same moment.
            get {
                lock (allSpace_lock)
                {
                    return _allSpace;
                }                
            }
            set {
                lock (allSpace_lock)
                {
                    _allSpace = value;
                }                
            }
        }

        /// <summary>
        /// used_lock guards both UsedSpace and LocalUsedSpace, so a write to one waits on a read of
        /// the other. It does not turn the two into a single combined read.
        /// </summary>
        private static object used_lock = new object();

        private static long _usedSpace = 0;
        private static long _localUsedSpace = 0;

        /// <summary>
        /// 已使用大小
        /// </summary>
        public static long UsedSpace
        {
            get {
                lock (used_lock)
                {
                    return _usedSpace;
                }                
            }
            set {
                lock (used_lock)
                {
                    _usedSpace = value;
                }                
            }
        }

        /// <summary>
        /// 本地已使用大小
        /// </summary>
        public static long LocalUsedSpace
        {
            get
            {
                lock (used_lock)
                {
                    return _localUsedSpace;
                }
            }
            set
            {
                lock (used_lock)
                {
                    _localUsedSpace = value;
                }
            }
        }


        private static object userSpace_lock = new object();
        /// <summary>
        /// Starts as an empty UserSpaceResponse rather than null. userSpace_lock guards only
        /// swapping the reference, not reads or writes of the object's own members.
        /// </summary>
        private static UserSpaceResponse _userSpaceFromServer = new UserSpaceResponse();

        public static UserSpaceResponse UserSpaceFromServer
        {
            get {
                lock (userSpace_lock)
                {
                    return ShareData._userSpaceFromServer;
                }
                
            }
            set {
                lock (userSpace_lock)
                {
                    ShareData._userSpaceFromServer = value;
                }
            }
        }
       
        public static int Position = 0;

        /// <summary>
        /// 用户目录
        /// </summary>
        public static UserPropertiesShow UserPropertiesShow = new UserPropertiesShow();

        /// <summary>
        /// 搜索使用用户目录显示
        /// </summary>
        public static OtherUserProperties OtherUserProperties = new OtherUserProperties();
       
        /// <summary>
        /// 缓存文件缩略图
        /// </summary>
        public static string CacheThumbNailFolder
        {
            get {
                // Each read calls Directory.CreateDirectory, which creates the folder and any
                // missing parents or simply returns an existing one. A separator is then appended
                // so callers can add a file name directly. Example: a CacheFileRealFolder of
                // C:\cache yields C:\cache\Thumbnail\.
                string folder = Directory.CreateDirectory(UserPropertiesShow.CacheFileRealFolder + "\\" + "Thumbnail").FullName;
                return folder + Path.DirectorySeparatorChar;
            }
        }

        /// <summary>
        /// 缓存文件LCD缩略图
        /// </summary>
        public static string CacheLcdThumbNailFolder
        {
            get {
                // Same pattern as CacheThumbNailFolder, under the LcdThumbNail subfolder; the
                // directory exists once this returns.
                string folder = Directory.CreateDirectory(UserPropertiesShow.CacheFileRealFolder + "\\" + "LcdThumbNail").FullName;
                return folder + Path.DirectorySeparatorChar;
            }
        }

        /// <summary>
        /// 缓存文件原图
        /// </summary>
        public static string CacheOriginallImagesFolder
        {
            get {
                // Same pattern again for full images, under the OriginalImages subfolder.
                string folder = Directory.CreateDirectory(UserPropertiesShow.CacheFileRealFolder + "\\" + "OriginalImages").FullName;
                return folder + Path.DirectorySeparatorChar;
            }
        }
        #region 图库变量

        /// <summary>
        /// 默认不传“0”
        /// </summary>
        public static string SiteId = "1";
        private static int _albumRemainDay;

        public static int AlbumRemainDay
        {
            get { return _albumRemainDay; }
            set { 
                // Every assignment, even of an unchanged value, invokes AlbumStatusChange with the
                // new day count and the current AlbumsStatus. Callers that change both should set
                // AlbumsStatus first so the listener sees the two values together.
                _albumRemainDay = value;
                AlbumStatusChange?.Invoke(_albumRemainDay, AlbumsStatus);
            }
        }
        
        /// <summary>
        /// 第一次进入相册由于状态包接口请求失败，而导致首次显示的剩余天数为0,由此而来
        /// </summary>
        public static bool isAllDiskNotEnough = false;

        /// <summary>
        /// 图库总开关
        /// </summary>
        public static int AlbumsStatus { get; set; } = 0;

        /// <summary>
        /// A public delegate field, not an event: assigning it replaces any earlier listener. While
        /// it is null, changes to AlbumRemainDay notify nobody.
        /// </summary>
        public static Action<int, int> AlbumStatusChange = null;

        #endregion
        #endregion

        #region Home窗口变量

        #region 当前页统计

        /// <summary>
        /// 首页访问页面类型
        /// </summary>
        private static PageType _currentPageType = PageType.DiskPage;

        public static PageType CurrentPageType
        {
            get { return _currentPageType; }
            set { _currentPageType = value; }
        }

        /// <summary>
        /// 首页访问页面类型
        /// </summary>
        public static PageType OriginalPageType { get; set; } = PageType.DiskPage;

        #endregion

        #region 设备型号

        private static string _macAddressEncrypt;
        /// <summary>
        /// Mac地址加密
        /// </summary>
        public static string MacAddressEncrypt
        {
            get
            {
                // The value comes from OSHelper.GetBiosSerialNumber on first use and is kept
                // afterwards. While that lookup returns null or empty, every read tries again.
                // There is no lock, so two threads can both run the lookup.
                if (string.IsNullOrEmpty(_macAddressEncrypt))
                {
                    _macAddressEncrypt = OSHelper.GetBiosSerialNumber();
                }
                return _macAddressEncrypt;
            }
        }

        private static string _currentDeviceType;
        /// <summary>
        /// 用户的设备型号（如果获取不到默认为“PC”）
        /// </summary>
        public static string CurrentDeviceType
        {
            get
            {
                try
                {
                    // The whole lookup runs only while no non-empty model is cached; a successful
                    // result is kept for all later reads.
                    if (string.IsNullOrEmpty(_currentDeviceType))
                    {
                        RegistryKey rKey = null;

                        // On a 64-bit OS the 64-bit registry view is opened explicitly, so a
                        // 32-bit process is not redirected to the WOW6432Node copy of
                        // OEMInformation.
                        if (System.Environment.Is64BitOperatingSystem)
                        {
                            rKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64)
                                   .OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\OEMInformation");
                        }
                        else
                        {
                            rKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)
                                   .OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\OEMInformation");
                        }

                        if (rKey != null)
                        {
                            // Despite its name, count holds the OEM Model value. An empty string
                            // is treated like a missing value and falls through to the WMI query.
                            var count = rKey.GetValue("Model");
                            if (count != null &&!string.IsNullOrEmpty(count.ToString()))
                            {
                                _currentDeviceType = count.ToString();
                                return _currentDeviceType;
                            }
                        }

                        // Fallback: the first Win32_ComputerSystemProduct instance with a
                        // non-empty Name supplies the model.
                        ManagementClass mc = new ManagementClass("Win32_ComputerSystemProduct");
                        var moc = mc.GetInstances();
                        foreach (ManagementObject moy in moc)
                        {
                            if (moy["Name"] != null && !string.IsNullOrEmpty(moy["Name"].ToString()))
                            {
                                _currentDeviceType = moy["Name"].ToString();
                                break;
                            }
                        }

                        // An empty result is only logged, not cached, so the next read repeats
                        // both lookups; this read then returns null.
                        if (string.IsNullOrEmpty(_currentDeviceType))
                        {
                            LogHelper.WriteErrorLog("_currentDeviceType is empty");
                        }
                    }
                }
                catch (Exception e)
                {
                    // Registry and WMI errors are logged and swallowed. The getter then returns
                    // whatever was cached, which may be null.
                    LogHelper.WriteErrorLog("Get CurrentDeviceType Exception:" + e.Message);
                }

                return _currentDeviceType;
            }
        }

        #endregion

        public static PromptModel LoginInPrompt;
        public static PromptModel LoginOutPrompt;
        public static PromptModel ChangeUserPrompt;

        public const int RTEffectiveDays = 30;

        #region 数据库与配置文件同步

        private static string _lockToken;
        private static Object _tokenLocker = new Object();

        /// <summary>
        /// Each read and write takes _tokenLocker, so every access sees a whole reference. It does
        /// not make a read followed by a write atomic across callers.
        /// </summary>
        public static string LockToken
        {
            get
            {
                lock (_tokenLocker)
                {
                    return _lockToken;
                }
            }
            set
            {
                lock (_tokenLocker)
                {
                    _lockToken = value;
                }
            }
        }


        #endregion

        #region 回收站
        /// <summary>回收站文件保留天数，默认30天 </summary>
        public static int RecycleFileReservedDays = 30;

        #endregion

        #endregion        
        
        public const int MinSpace = 5242880;// 5 * 1024 * 1024
        public const double FullSpace = 16106127.36;//空间满的值
        public const double FullSpaceActual = 10485760;//10M*1024*1024

        public static string CloudDiskPath;
        public const string DOWNLOAD_EXTENSION = ".download";

        public static string LogServerDomain { get; set; }

        public static IList<string> dragData;


        public static Policies NoticeConfig;
        public static NoticeTriggerType TriggerType;

        public static string GetAppFilePath()
        {
           // Returns the folder that contains this assembly's file, which is the application
           // folder only when the assembly sits beside the executable.
           return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }
       
        #region 其他属性
        /// <summary>
        /// 所有线程都需要断点处理
        /// </summary>
        public static bool IsDriveTransfering = false;

        private static bool _isFirstDown = true;

        public static bool IsFirstDown
        {
            get { return _isFirstDown; }

            set
            {
                // Logs only when the value actually changes, and logs the old value because the
                // message is built before the assignment. Example: setting true while it is false
                // logs "IsFirstDown Changed :False".
                if (value != _isFirstDown)
                {
                    LogHelper.WriteSyncLog("IsFirstDown Changed :" + _isFirstDown.ToString());
                }

                _isFirstDown = value;
            }
        }
        public static string OriginSyncFolder = String.Empty;

        public static string Sqlite3DBPwd { get; set; }

        public static bool HasTransferTasks { get; set; } = false;
        public static bool HasDownloadTasks { get; set; } = false;

        public static bool IsChangeCacheFolder = false;

        public static bool IsRestartDatabase = false;

        public static bool IsDriveSyncing = false;

        public static bool HasFirstOpen = false;

        public static bool HasOpenSyncInCloudView = false;
        /// <summary>桌面是否转移</summary>
        public static bool HasDesktopChanged = false;
        /// <summary>文档是否转移</summary>
        public static bool HasDocumentChanged = false;
        public static bool isRegisteredWithShell = false;
        public static bool HasSpecialFolderCaculated = true;
        public static long ServerTime = 0;
        /// <summary>
        /// A shared monitor object; it only serializes code that explicitly locks on it.
        /// </summary>
        public static object LocalFileLocker = new object();
        public static bool IsCheckArgeementStatus { get; set; } = false;

        public static bool IsMainwindow { get; set; } = false;

        public static bool IsSqliteInitSuccess { get; set; } = false;

        /// <summary>
        /// Reads through on every access, and throws NullReferenceException if PcclientProperties
        /// has not been assigned yet.
        /// </summary>
        public static string CpRsaPublicKey { get { return PcclientProperties.CpRsaSignKey; } }

        /// <summary>
        /// 全局文件锁
        /// </summary>
        public static Dictionary<string, int> CloudDiskTaskFileLock { get; set; } = new Dictionary<string, int>();

        public static string VersionId { get; set; }

        /// <summary>
        /// 首页滚动条状态
        /// </summary>
        
        public static double ScrollViewerOffset { get; set; } = 0.0;

        public static double ScrollViewerExtendHeight { get; set; } = 0.0;

        public static double ScrollViewerScrollableHeight { get; set; } = 0.0;

        /// <summary>
        /// Kept in an int field: a static field of a WPF type would stop ShareData from loading
        /// where WPF is absent (the services run under Mono in the tests).
        /// </summary>
        public static ScrollBarVisibility ScrollViewerVerticalScrollBarVisibility
        {
            // The int field is private and written only here and by its initializer, so the cast
            // always yields a ScrollBarVisibility member.
            get { return (ScrollBarVisibility)_scrollViewerVerticalScrollBarVisibility; }
            set { _scrollViewerVerticalScrollBarVisibility = (int)value; }
        }
        private static int _scrollViewerVerticalScrollBarVisibility = (int)ScrollBarVisibility.Visible;

        #endregion

        #region 双向同步 变量
        /// <summary>
        /// C&S客户端是否正在等待窗口
        /// </summary>
        public static bool hasWaitingWindow { get; set; } = false;//是否有等待窗口
        /// <summary>
        /// C&S是否在盘内迁移中
        /// </summary>
        public static bool hasDataMigratingWindow { get; set; } = false;
        /// <summary>
        /// C&S diff包本地迁移完成标识
        /// </summary>
        public static bool hasSyncMigrateDone { get; set; } = true;
        /// <summary>
        /// C&S 是否判断盘内迁移标识
        /// </summary>
        public static bool IsNeedCheckDataMigratingState { get; set; } = true;
        /// <summary>
        /// 与中心计算统计数据完毕
        /// </summary>
        public static bool hasCaculatedDone { get; set; } = false;
        /// <summary>
        /// 双向同步开启完成标识
        /// </summary>
        public static bool hasOpenSyncDiskDone { get; set; } = false;
        #endregion

        #region 启动与退出重要变量
        /// <summary>
        /// 退出syrebex是否将云盘上传下载全部中断
        /// </summary>
        public static int isChooseCheckDel { get; set; } = 0;
        /// <summary>
        /// 是否点了盘内迁移界面的 不再提醒
        /// </summary>
        public static int isChooseNotRemind { get; set; } = 0;
        /// <summary>
        /// 语言是否更改
        /// </summary>
        public static bool IsChangeLanguage { get; set; } = false;

        /// <summary>
        /// 登录失败之前判断授权是否已经通过
        /// </summary>
        public static bool OnBeforeBrowseFlag { get; set; } = false;

        /// <summary>
        /// 登录页面已加载标志
        /// </summary>
        public static bool LoginPageLoaded { get; set; } = false;

        /// <summary>
        /// 登录入口页加载标识
        /// </summary>
        public static bool LoginPortalPageLoaded { get; set; } = false;

        /// <summary>
        /// 图库操作是否按下CTRL键
        /// </summary>
        public static bool isPressCtrl { get; set; } = false;

        /// <summary>
        /// 全屏查看图片界面是否显示
        /// </summary>
        public static bool isAlbumFullScreenVisibility { get; set; } = false;

        /// <summary>
        /// 图库移动弹框是否显示
        /// </summary>
        public static bool isAlbumDetailVisibility { get; set; } = false;
        #endregion

        #region 休眠计时标识 变量
        /// <summary>
        /// 操作时间（休眠计时标识）
        /// </summary>
        public static DateTime LastTime { get; set; } = DateTime.Parse("1900-01-01");

        /// <summary>
        /// 休眠间隔
        /// </summary>
        public static int LimitingSleepTime { get; set; } = 30 * 60;

        /// <summary>
        /// 休眠退出登录时间
        /// </summary>
        public static DateTime LimitedTime { get; set; } = DateTime.MinValue;
        #endregion

        #region 查询容容量相关 变量
        /// <summary>
        /// 标识间隔查询空间时间
        /// </summary>
        public static DateTime LastRefaceSpaceTime = DateTime.MinValue;

        /// <summary>
        /// 时间检查点
        /// </summary>
        public static double SpaceCheckTime = 20;


        /// <summary>
        /// 判断容容量的原因：上传检查容量不足 和 主页空间显示不正确导致查询空间
        /// </summary>
        public static bool ShowSpaceMessageInHome = false;
        #endregion

        public static string UserStatus = String.Empty;

        #region [Notice相关变量]
        public static bool HasShowTop = false;
        public static bool HasShowNotice = false;
        public static DateTime NoticeShowTime = DateTime.MinValue;
        public static int NoticeShowCount = 0;
        #endregion

        #region Home Page

        /// <summary>
        /// 问题反馈次数限制
        /// </summary>
        public static int ProblemFeedbackWindowLimitCount = 5;

        #endregion

        #region 问题反馈
        public static List<string> errorInterfaceName = new List<string>();
        #endregion

        #region 内测版本
        public static bool IsSyreBexConnectToDrive = false;
        public static bool IsNotifyLogOut = false;
        #endregion

        #region PC管家新增
        public static string PCManagerUserid = String.Empty;
        public static bool PCManagerIsLogin = false;
        public static string SyncDriveSubscribeChannelId = String.Empty;

        #endregion

        #region Cookie设置

        public static string CookieString = String.Empty;

        #endregion

        private static string syncDiskDocumentation;

        /// <summary>同步盘帮助文档链接</summary>
        public static string SyncDiskDocumentation
        {
            get
            {
                // The language resource is loaded only while no non-empty link is cached. A failed
                // or empty load leaves it empty, so the next read tries again.
                if (string.IsNullOrEmpty(syncDiskDocumentation))
                {
                    // The setting is read before the try block, so a failure while reading the ini
                    // file at FileHelper.SettingPath is not caught here.
                    string _languageType = new IniFileHelper(FileHelper.SettingPath).IniReadValue("Setting", "InstallLanguage");

                    try
                    {
                        // The resource file name comes from the InstallLanguage setting, e.g.
                        // "en-US" loads "/RalvaNia.Language;component/en-US.xaml". An empty or
                        // unknown setting throws inside the try and is only logged.
                        ResourceDictionary rd = Application.LoadComponent(new Uri(string.Format("/RalvaNia.Language;component/{0}.xaml", _languageType), UriKind.RelativeOrAbsolute)) as ResourceDictionary;
                        // A non-string value yields null through the as cast. A component that is
                        // not a ResourceDictionary leaves rd null, so the indexer throws into the
                        // catch below.
                        syncDiskDocumentation = rd["SyncDiskDocumentation"] as string;
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged, and the getter then returns null.
                        LogHelper.WriteErrorLog(ex);
                    }
                }
                return syncDiskDocumentation;
            }
        }

        public static bool HasInit = false;

        /// <summary>
        /// 迁移确认框_不在提醒_是否选择
        /// </summary>
        public static bool RemberContontHide = false;

        public static string ServerConfigHash = "1A14C4463C3947C5D3E100997DD685CBFCE47BF2"; //线上环境

        public static string CertFileHash = "85CEC3BA01E7F2FCD70078D8A44A048ED4649EE9";

        //表示自动验证浏览器中是否登录
        public static bool ButlerLogin = false;

        //表示PC设备型号
        public static string PCModel = "PC";

        //接口请求限速限流参数限制的限制时间
        public static DateTime ErrorLimitingTime = DateTime.MinValue;

    }
}
