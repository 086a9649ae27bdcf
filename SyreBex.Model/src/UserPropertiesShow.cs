/*
 * Holds the user's preference settings as bindable properties, each backed by a private field and
 * assigned through the inherited SetProperty. Many of the stored switches are int codes rather
 * than bool, and each property comment gives what its codes mean. Properties without the SqlData
 * mark start each new instance at null, false or 0 until the ini file, the registry or the server
 * fills them.
 */
using SyreBex.Common.Mvvm;

namespace SyreBex.Model
{
    /// <summary>
    /// 用户偏好设置（ShareData.UserPropertiesShow）。Properties marked [SqlData(IsSave = true)] are
    /// stored as rows of the UserProperties table, key = property name, value = the value's
    /// ToString(); the others are filled each run from the ini file, the registry or the server.
    /// Every property is read/write, because PropertyHelper.CloneModel copies them all.
    /// </summary>
    public class UserPropertiesShow : BindableBase
    {
        /// <summary>
        /// 缓存根目录
        /// </summary>
        [SqlData(IsSave = true)]
        public string CacheFolder { get { return _cacheFolder; } set { SetProperty(ref _cacheFolder, value); } }
        /// <summary>
        /// Null until a value is loaded. The per-user folder below is derived from it and is not
        /// stored itself.
        /// </summary>
        private string _cacheFolder;

        /// <summary>
        /// 当前用户的缓存目录：CacheFolder 加用户ID的MD5，每次登录重新计算
        /// </summary>
        public string CacheFileRealFolder { get { return _cacheFileRealFolder; } set { SetProperty(ref _cacheFileRealFolder, value); } }
        /// <summary>
        /// Has no SqlData mark, so it starts null in every new instance until the login step
        /// computes it again.
        /// </summary>
        private string _cacheFileRealFolder;

        /// <summary>
        /// 修改缓存目录前的旧缓存目录，清理完成后置空
        /// </summary>
        [SqlData(IsSave = true)]
        public string OriginalCacheFileRealFolder { get { return _originalCacheFileRealFolder; } set { SetProperty(ref _originalCacheFileRealFolder, value); } }
        /// <summary>
        /// Stored so that a pending cleanup of the previous folder is still known after a restart.
        /// Null means nothing is left to clean.
        /// </summary>
        private string _originalCacheFileRealFolder;

        /// <summary>
        /// 下载目录
        /// </summary>
        [SqlData(IsSave = true)]
        public string DownLoadFolder { get { return _downLoadFolder; } set { SetProperty(ref _downLoadFolder, value); } }
        /// <summary>
        /// Null until a value is loaded or chosen.
        /// </summary>
        private string _downLoadFolder;

        /// <summary>
        /// 1：已确认使用默认下载目录
        /// </summary>
        [SqlData(IsSave = true)]
        public int IsDefaultDownLoadFolder { get { return _isDefaultDownLoadFolder; } set { SetProperty(ref _isDefaultDownLoadFolder, value); } }
        /// <summary>
        /// Int code: 1 means the default folder was confirmed, and 0, the starting value, means it
        /// was not.
        /// </summary>
        private int _isDefaultDownLoadFolder;

        /// <summary>
        /// 同步盘目录
        /// </summary>
        [SqlData(IsSave = true)]
        public string SyncCloudFolder { get { return _syncCloudFolder; } set { SetProperty(ref _syncCloudFolder, value); } }
        /// <summary>
        /// Stored on its own. The desktop and documents folders below keep their own full paths and
        /// are not derived from this value here.
        /// </summary>
        private string _syncCloudFolder;

        /// <summary>
        /// 同步盘中的桌面目录
        /// </summary>
        [SqlData(IsSave = true)]
        public string DeskTopSyncFolder { get { return _deskTopSyncFolder; } set { SetProperty(ref _deskTopSyncFolder, value); } }
        /// <summary>
        /// A separate stored path that is not recomputed from SyncCloudFolder in this class.
        /// </summary>
        private string _deskTopSyncFolder;

        /// <summary>
        /// 同步盘中的文档目录
        /// </summary>
        [SqlData(IsSave = true)]
        public string DocumentsSyncFolder { get { return _documentsSyncFolder; } set { SetProperty(ref _documentsSyncFolder, value); } }
        /// <summary>
        /// A separate stored path, kept in the same way as the desktop folder.
        /// </summary>
        private string _documentsSyncFolder;

        /// <summary>
        /// 同步桌面
        /// </summary>
        [SqlData(IsSave = true)]
        public bool IsDeskTopChecked { get { return _isDeskTopChecked; } set { SetProperty(ref _isDeskTopChecked, value); } }
        /// <summary>
        /// Starts false, so the desktop is not synced until the switch is turned on or a stored
        /// value is loaded.
        /// </summary>
        private bool _isDeskTopChecked;

        /// <summary>
        /// 同步文档
        /// </summary>
        [SqlData(IsSave = true)]
        public bool IsDocumentsChecked { get { return _isDocumentsChecked; } set { SetProperty(ref _isDocumentsChecked, value); } }
        /// <summary>
        /// Starts false, the same as the desktop switch.
        /// </summary>
        private bool _isDocumentsChecked;

        /// <summary>
        /// 同步盘开关
        /// </summary>
        [SqlData(IsSave = true)]
        public bool IsSyncSwitchOpen { get { return _isSyncSwitchOpen; } set { SetProperty(ref _isSyncSwitchOpen, value); } }
        /// <summary>
        /// Starts false, so sync is closed in a new instance.
        /// </summary>
        private bool _isSyncSwitchOpen;

        /// <summary>
        /// 同步盘开关是否打开过（SyncFolderFirstStatus）
        /// </summary>
        [SqlData(IsSave = true)]
        public int IsSyncSwitchFirstOpen { get { return _isSyncSwitchFirstOpen; } set { SetProperty(ref _isSyncSwitchFirstOpen, value); } }
        /// <summary>
        /// An int rather than a bool, starting at 0, so it can hold more than two states.
        /// </summary>
        private int _isSyncSwitchFirstOpen;

        /// <summary>
        /// 显示同步盘页签
        /// </summary>
        public bool IsSyncDiskTabShow { get { return _isSyncDiskTabShow; } set { SetProperty(ref _isSyncDiskTabShow, value); } }
        /// <summary>
        /// Not stored, so it starts false on every run.
        /// </summary>
        private bool _isSyncDiskTabShow;

        /// <summary>
        /// 下载线程数（1-10）
        /// </summary>
        [SqlData(IsSave = true)]
        public int DownloadThreadCount { get { return _downloadThreadCount; } set { SetProperty(ref _downloadThreadCount, value); } }
        /// <summary>
        /// The setter accepts any int. Whoever assigns it keeps the value in the 1-10 range, and 0
        /// is only the starting value.
        /// </summary>
        private int _downloadThreadCount;

        /// <summary>
        /// 上传线程数（1-10）
        /// </summary>
        [SqlData(IsSave = true)]
        public int UploadThreadCount { get { return _uploadThreadCount; } set { SetProperty(ref _uploadThreadCount, value); } }
        /// <summary>
        /// The same rule as the download thread count: any int is accepted, and it starts at 0.
        /// </summary>
        private int _uploadThreadCount;

        /// <summary>
        /// 0：第一次登录成功
        /// </summary>
        [SqlData(IsSave = true)]
        public int isFirstLogin { get { return _isFirstLogin; } set { SetProperty(ref _isFirstLogin, value); } }
        /// <summary>
        /// Starts at 0, the value the property comment gives for a first successful login.
        /// </summary>
        private int _isFirstLogin;

        /// <summary>
        /// 1：第一次进入相册
        /// </summary>
        [SqlData(IsSave = true)]
        public int IsFirstEnterAlbum { get { return _isFirstEnterAlbum; } set { SetProperty(ref _isFirstEnterAlbum, value); } }
        /// <summary>
        /// The only field given a non-default starting value. It starts at 1, which by its property
        /// comment means first entry into the album, so a new instance counts as a first entry
        /// until a stored value replaces it.
        /// </summary>
        private int _isFirstEnterAlbum = 1;

        /// <summary>
        /// 0：第一次进入云空间
        /// </summary>
        [SqlData(IsSave = true)]
        public int IsFirstEnterCloudView { get { return _isFirstEnterCloudView; } set { SetProperty(ref _isFirstEnterCloudView, value); } }
        /// <summary>
        /// Here 0 means first entry, the opposite of the album flag, and a new instance starts at
        /// 0.
        /// </summary>
        private int _isFirstEnterCloudView;

        /// <summary>
        /// 不再提醒
        /// </summary>
        [SqlData(IsSave = true)]
        public int IsRemindLater { get { return _isRemindLater; } set { SetProperty(ref _isRemindLater, value); } }
        /// <summary>
        /// An int code that starts at 0.
        /// </summary>
        private int _isRemindLater;

        /// <summary>
        /// 1：退出时删除缓存
        /// </summary>
        [SqlData(IsSave = true)]
        public int IsDelCacheFile { get { return _isDelCacheFile; } set { SetProperty(ref _isDelCacheFile, value); } }
        /// <summary>
        /// Set to 1 to delete the cache on exit. It starts at 0, which keeps the cache.
        /// </summary>
        private int _isDelCacheFile;

        /// <summary>
        /// 自动登录
        /// </summary>
        [SqlData(IsSave = true)]
        public bool IsAutoLogin { get { return _isAutoLogin; } set { SetProperty(ref _isAutoLogin, value); } }
        /// <summary>
        /// Stored in this class. UserInfoModel also has an IsAutoLogin property, which is kept
        /// separately.
        /// </summary>
        private bool _isAutoLogin;

        /// <summary>
        /// 本次运行已弹出过自动登录提示
        /// </summary>
        public bool IsAppearAutomaticLoginWindow { get { return _isAppearAutomaticLoginWindow; } set { SetProperty(ref _isAppearAutomaticLoginWindow, value); } }
        /// <summary>
        /// Not stored, so the prompt can appear again on the next run.
        /// </summary>
        private bool _isAppearAutomaticLoginWindow;

        /// <summary>
        /// 开机启动（取自注册表Run项）
        /// </summary>
        public bool IsAutoStartUp { get { return _isAutoStartUp; } set { SetProperty(ref _isAutoStartUp, value); } }
        /// <summary>
        /// Read from the registry Run entry, not from the table.
        /// </summary>
        private bool _isAutoStartUp;

        /// <summary>
        /// 自动检查更新（取自ini）
        /// </summary>
        public bool IsAutoCheckUpdate { get { return _isAutoCheckUpdate; } set { SetProperty(ref _isAutoCheckUpdate, value); } }
        /// <summary>
        /// Filled from the ini file on each run.
        /// </summary>
        private bool _isAutoCheckUpdate;

        /// <summary>
        /// 加入用户体验计划（取自ini）
        /// </summary>
        public bool IsJoinUserExperiencePlan { get { return _isJoinUserExperiencePlan; } set { SetProperty(ref _isJoinUserExperiencePlan, value); } }
        /// <summary>
        /// Filled from the ini file on each run.
        /// </summary>
        private bool _isJoinUserExperiencePlan;

        /// <summary>
        /// 日志上报开关（取自服务端）
        /// </summary>
        public bool LogSwitchState { get { return _logSwitchState; } set { SetProperty(ref _logSwitchState, value); } }
        /// <summary>
        /// Set from the server's reply and not stored locally.
        /// </summary>
        private bool _logSwitchState;

        /// <summary>
        /// 语言（取自ini）
        /// </summary>
        public string Language { get { return _language; } set { SetProperty(ref _language, value); } }
        /// <summary>
        /// Filled from the ini file and not stored in the table.
        /// </summary>
        private string _language;

        /// <summary>
        /// 版本号（取自ini）
        /// </summary>
        public string Version { get { return _version; } set { SetProperty(ref _version, value); } }
        /// <summary>
        /// Filled from the ini file.
        /// </summary>
        private string _version;

        /// <summary>
        /// 版本类型（取自ini）
        /// </summary>
        public string VersionType { get { return _versionType; } set { SetProperty(ref _versionType, value); } }
        /// <summary>
        /// Filled from the ini file.
        /// </summary>
        private string _versionType;

        /// <summary>
        /// 同步盘目录提示文字
        /// </summary>
        public string WarningText { get { return _warningText; } set { SetProperty(ref _warningText, value); } }
        /// <summary>
        /// Text for display only and not stored.
        /// </summary>
        private string _warningText;
    }
}
