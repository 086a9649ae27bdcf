using SyreBex.Interface;

namespace SyreBex.Global
{
    /// <summary>
    /// 模块管理：各模块通过接口互相调用的服务定位器。Each window or view model registers itself
    /// into its slot when it is created (e.g. MainWindow sets App); a slot stays null until then.
    /// </summary>
    public class AppManager
    {
        public static AppManager Instance { get; } = new AppManager();

        private AppManager() { }

        #region 主程序
        /// <summary>
        /// 主窗口（MainWindow）
        /// </summary>
        public IApp App { get; set; }

        /// <summary>
        /// 主窗口视图模型（MainWindowViewModel）
        /// </summary>
        public IGlobal Global { get; set; }

        /// <summary>
        /// 登录（App）
        /// </summary>
        public ILoginFactory LoginFactory { get; set; }

        /// <summary>
        /// 升级提示（MainWindow / NewLoginWindow）
        /// </summary>
        public IUpgrade Upgrade { get; set; }

        /// <summary>
        /// 托盘菜单（NotifyIconWindow）
        /// </summary>
        public IMenuAction MenuAction { get; set; }

        /// <summary>
        /// 购买空间窗口
        /// </summary>
        public IPurchaseSpace PurchaseSpace { get; set; }

        /// <summary>
        /// 联系人导出（MainWindowViewModel）
        /// </summary>
        public IContactsManager ContactsManager { get; set; }

        /// <summary>
        /// 传输列表（TransferWindowViewModel）
        /// </summary>
        public ITransferManager TransferManager { get; set; }

        /// <summary>
        /// 录音播放
        /// </summary>
        public ISoundPlayManager SoundPlayManager { get; set; }
        #endregion

        #region 服务
        /// <summary>
        /// 空间查询（RefaceSpace）
        /// </summary>
        public IQuerySpace QuerySpace { get; set; }

        /// <summary>
        /// 空间加载完成通知（容量控件）
        /// </summary>
        public IPanCapacity PanCapacity { get; set; }

        /// <summary>
        /// BI日志（BiLogManager）
        /// </summary>
        public IBiLog Bilog { get; set; }

        /// <summary>
        /// 推送（PushProxyService）
        /// </summary>
        public IPushOperation Push { get; set; }
        #endregion

        #region 图库
        public IGallery Gallery { get; set; }

        public IGalleryAlbums GalleryAlbums { get; set; }

        public IAlbumDetailDisplay AlbumDetailManager { get; set; }

        public IAlbumDetailFullScreen AlbumDetailFullScreen { get; set; }

        public IVirtualPannel VirtualPannel { get; set; }

        public IGalleryZoom GalleryZoom { get; set; }

        public IVideoPlayManager VideoPlayManager { get; set; }
        #endregion
    }
}
