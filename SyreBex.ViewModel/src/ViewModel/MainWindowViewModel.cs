/*
 * Backs the main window after login. It owns the embedded portal view model and the navigation bar
 * view model. It turns portal navigation, download and error callbacks into visibility changes on
 * the shared LoginWindowModel and into popup requests, and it raises plain events that the view
 * handles to open windows and dialogs or to log out. The constructor wires Messenger keys,
 * commands and service events, sets the first visibility state and starts the timing and update
 * checks, so it must finish before any handler runs. Background work (device list fetch, contact
 * export, sync switch request, update check) runs off the UI thread. Each of these goes back
 * through DispatcherHelper before it touches bound collections or popups, and much of the state is
 * read from and written to the static ShareData.
 */
using SyreBex.Common;
using SyreBex.Common.EventParameter;
using SyreBex.Common.Mvvm;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Model.Basic;
using SyreBex.Service;
using SyreBex.Service.SyncCommunicate;
using SyreBex.Utils.Helpers;
using SyreBex.Service.OperationLog;
using SyreBex.Service.Static;
using System.Collections.Generic;
using SyreBex.Gallery.ViewModel.Sync;
using SyreBex.Common.Enum;
using SyreBex.Service.Sync;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using SyreBex.Global;
using System.Collections.ObjectModel;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// Most members that other modules call, such as ChangeUser, On_LogInOrOut, ExportContacts,
    /// SkipToPage and the sync-disk methods, only raise events or forward to PortalViewModel. The
    /// actual windows and dialogs are left to whoever handles those events.
    /// </summary>
    public class MainWindowViewModel : BindableBase, IGlobal, IContactsManager
    {
        public static int syncSwitchStatus;

        /// <summary>
        /// Parameterless delegate type, so that ExportFolderBrowserDialogCallBack can run the
        /// export through BeginInvoke with a completion callback.
        /// </summary>
        public delegate void AsyncDelegate();

        /// <summary>
        /// Holds the most recent export delegate; each call of ExportFolderBrowserDialogCallBack
        /// replaces it.
        /// </summary>
        private AsyncDelegate asyncDl;

        #region Property

        /// <summary>
        /// 主窗口登录前覆盖层可见性属性
        /// </summary>
        private Visibility _mainModuleUIVisibility;

        /// <summary>
        /// 主窗口登录前覆盖层可见性属性
        /// </summary>
        public Visibility MainModuleUIVisibility
        {
            get
            {
                return _mainModuleUIVisibility;
            }
            // FirstSetVisibility sets this to Visible in the constructor. NavigteError reads it to
            // choose between two ways of handling a failed page load: a popup plus a reload, or an
            // inline error notice.
            set { SetProperty(ref _mainModuleUIVisibility, value); }
        }

        /// <summary>
        /// 传输窗口可见性属性
        /// </summary>
        private Visibility _transferPotVisibility = Visibility.Collapsed;

        /// <summary>
        /// 传输窗口可见性属性
        /// </summary>
        public Visibility TransferPotVisibility
        {
            get
            {
                return _transferPotVisibility;
            }
            set { SetProperty(ref _transferPotVisibility, value); }
        }

        /// <summary>
        /// /传输任务总数 
        /// </summary>
        /// 
        private int _totalCount;

        public int TotalCount
        {
            get
            {
                return _totalCount;
            }
            set { SetProperty(ref _totalCount, value); }
        }

        /// <summary>
        /// 已完成的传输任务数
        /// </summary>
        private int _successedCount;

        public int SuccessedCount
        {
            get
            {
                return _successedCount;
            }
            set { SetProperty(ref _successedCount, value); }
        }

        /// <summary>
        /// 传输总进度
        /// </summary>
        private double _totalSuccessedPercent;

        public double TotalSuccessedPercent
        {
            get
            {
                return _totalSuccessedPercent;
            }
            set { SetProperty(ref _totalSuccessedPercent, value); }
        }

        /// <summary>
        /// 传输总大小属性，用来完成传输窗口关闭前弹框的判断
        /// </summary>
        private double _transferTotalCount;

        public double TransferTotalCount
        {
            get
            {
                return _transferTotalCount;
            }
            set { SetProperty(ref _transferTotalCount, value); }
        }

        /// <summary>
        /// 退出事件
        /// </summary>
        public event Action<bool> ConfirmLogOut;

        /// <summary>
        /// 退出到登录页
        /// </summary>
        public event Action<bool, bool> LogOut;

        /// <summary>
        /// 窗口位置大小属性
        /// </summary>
        public Rect MyWindow { get; set; }

        /// <summary>
        /// 窗口状态属性
        /// </summary>
        private WindowState windowState;

        public WindowState WindowStates
        {
            get
            {
                return windowState;
            }
            set { SetProperty(ref windowState, value); }
        }

        /// <summary>
        /// 缩略列表标签属性
        /// </summary>
        private int _listViewIndex;

        /// <summary>
        /// 缩略列表标签属性
        /// </summary>
        public int ListViewIndex
        {
            get
            {
                return _listViewIndex;
            }
            set
            {
                // Only acts when SetProperty reports an actual change. Index 0 shows the upload
                // tab and hides the download tab, and 1 does the reverse. Any other value leaves
                // both tab visibilities as they were.
                if (SetProperty(ref _listViewIndex, value))
                {
                    if (_listViewIndex == 0)
                    {
                        DownloadTabVisibility = Visibility.Collapsed;
                        UploadTabVisibility = Visibility.Visible;
                    }
                    else if (_listViewIndex == 1)
                    {
                        DownloadTabVisibility = Visibility.Visible;
                        UploadTabVisibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// 下载标签页可视属性
        /// </summary>
        private Visibility _downloadTabVisibility = Visibility.Collapsed;

        /// <summary>
        /// 下载标签页可视属性
        /// </summary>
        public Visibility DownloadTabVisibility
        {
            get
            {
                return _downloadTabVisibility;
            }
            set { SetProperty(ref _downloadTabVisibility, value); }
        }

        /// <summary>
        /// 上传标签页可视化属性
        /// </summary>
        private Visibility _uploadTabVisibility;

        /// <summary>
        /// 上传标签页可视化属性
        /// </summary>
        public Visibility UploadTabVisibility
        {
            get
            {
                return _uploadTabVisibility;
            }
            set { SetProperty(ref _uploadTabVisibility, value); }
        }

        /// <summary>
        /// /传输中下载项
        /// </summary>
        private int _downloadingCount;

        /// <summary>
        /// /传输中下载项
        /// </summary>
        public int DownloadingCount
        {
            get
            {
                return _downloadingCount;
            }
            set { SetProperty(ref _downloadingCount, value); }
        }

        /// <summary>
        /// 传输中上传项
        /// </summary>
        private int _uploadingCount;

        /// <summary>
        /// 传输中上传项
        /// </summary>
        public int UploadingCount
        {
            get
            {
                return _uploadingCount;
            }
            set { SetProperty(ref _uploadingCount, value); }
        }

        /// <summary>
        ///  PortalView储存对象
        /// </summary>
        private PortalControlViewModel _portalViewModel;

        /// <summary>
        /// Created once in the constructor. Calls into the web page go through PCCallPortal on this
        /// object, with a module type, a method name and a value.
        /// </summary>
        public PortalControlViewModel PortalViewModel
        {
            get
            {
                return _portalViewModel;
            }
            set { SetProperty(ref _portalViewModel, value); }
        }
        private bool _isRefresh;
        /// <summary>
        /// 刷新按钮属性
        /// </summary>
        public bool IsRefresh
        {
            get
            {
                return _isRefresh;
            }
            set { SetProperty(ref _isRefresh, value); }
        }
        private Dictionary<string, Cookie> _dicCookies = null;

        /// <summary>
        /// Sent as the cookies of the contact export download in ExportFolderBrowserDialogCallBack;
        /// it stays null until something assigns it.
        /// </summary>
        public Dictionary<string, Cookie> DicCookies
        {
            get
            {
                return _dicCookies;
            }
            set { SetProperty(ref _dicCookies, value); }
        }
        private int _deviceCount;

        /// <summary>
        /// Number of entries the last completed fetch put into Devices, counting the current
        /// device. It is zeroed at the start of every fetch.
        /// </summary>
        public int DeviceCount
        {
            get
            {
                return _deviceCount;
            }
            set { SetProperty(ref _deviceCount, value); }
        }

        /// <summary>
        /// 主界面切换导航栏属性
        /// </summary>
        private MainWindowIndexControlViewModel _mainWindowIndexControlViewModel;

        /// <summary>
        /// 主界面切换导航栏属性
        /// </summary>
        public MainWindowIndexControlViewModel MainWindowIndexControlViewModel
        {
            get
            {
                return _mainWindowIndexControlViewModel;
            }
            set { SetProperty(ref _mainWindowIndexControlViewModel, value); }
        }

        /// <summary>
        /// 传输窗口的ViewModel类
        /// </summary>
        private TransferWindowViewModel transferWindowViewModel;

        /// <summary>
        /// 传输窗口的ViewModel类
        /// </summary>
        public TransferWindowViewModel TransferWindowViewModel
        {
            get
            {
                return transferWindowViewModel;
            }
            set { SetProperty(ref transferWindowViewModel, value); }
        }

        /// <summary>
        /// 用户模型
        /// </summary>
        private UserInfoModel _userInfoModel = ShareData.UserInfo;

        /// <summary>
        /// 用户模型
        /// </summary>
        public UserInfoModel UserInfoModel
        {
            get
            {
                return _userInfoModel;
            }
            set { SetProperty(ref _userInfoModel, value); }
        }

        /// <summary>
        /// 其他模块跳转相关属性
        /// </summary>
        private LoginWindowModel _model;

        /// <summary>
        /// 其他模块跳转相关属性
        /// </summary>
        public LoginWindowModel Model
        {
            get
            {
                return _model;
            }
            set { SetProperty(ref _model, value); }
        }

        /// <summary>
        /// 遮盖层可见性属性
        /// </summary>
        private Visibility _maskVisibility = Visibility.Collapsed;

        public Visibility MaskVisibility
        {
            get
            {
                return _maskVisibility;
            }
            set { SetProperty(ref _maskVisibility, value); }
        }

        /// <summary>
        /// 打开退出等待弹出框的遮盖层可见属性
        /// </summary>
        private Visibility _maskOpenWaitingWindowVisibility = Visibility.Collapsed;

        public Visibility MaskOpenWaitingWindowVisibility
        {
            get
            {
                return _maskOpenWaitingWindowVisibility;
            }
            set { SetProperty(ref _maskOpenWaitingWindowVisibility, value); }
        }

        private SpaceReturn _spaceReturn = null;

        public SpaceReturn SpaceReturn
        {
            get
            {
                return _spaceReturn;
            }
            // Unlike the other properties, this setter raises no change notification for
            // SpaceReturn itself. It copies usedSpace and allSpace into Userspacemodel, so it
            // needs a non-null value and a Userspacemodel that the constructor has already
            // created.
            set
            {
                _spaceReturn = value;
                Userspacemodel.UserSpace = value.usedSpace;
                Userspacemodel.AllStorage = value.allSpace;
            }
        }

        private ObservableCollection<DeviceModel> _devices;
        /// <summary>
        /// Filled by GetLastOperationDevicesCallBack with at most 20 entries, current device first.
        /// GetListBoxActualHeight counts its items to size the scroll area.
        /// </summary>
        public ObservableCollection<DeviceModel> Devices
        {
            get { return _devices; }
            // The change notification is raised as "Devices".
            set { _devices = value; OnPropertyChanged("Devices"); }
        }
        /// <summary>
        /// 缩略栏整体滚动条可见性属性
        /// </summary>
        private ScrollBarVisibility _verticalScrollBarVisibility = ScrollBarVisibility.Hidden;

        /// <summary>
        /// 缩略栏整体滚动条可见性属性
        /// </summary>
        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get
            {
                return _verticalScrollBarVisibility;
            }
            set { SetProperty(ref _verticalScrollBarVisibility, value); }
        }


        /// <summary>
        /// 嵌入传输任务的页面弹出传输页面的事件
        /// </summary>
        public event Action TaskFromPortalAction;

        /// <summary>
        /// 显示传输的事件
        /// </summary>
        public event Action ShowTransferWindowAction;

        /// <summary>
        /// 显示设置的事件
        /// </summary>
        public event Action ShowSetupWindowAction;

        /// <summary>
        /// 通知Index模块变化的方法
        /// </summary>
        public event Action<PageType> ChangeModulesAction;

        /// <summary>
        /// 网页模块加载完成的方法
        /// </summary>
        public event Action<PageType> WebModulesLoadedAction;

        /// <summary>
        /// 显示导出文件路径选择的方法
        /// </summary>
        public event Action<Action<string>> ShowExportFolderBrowserDialogAction;

        /// <summary>
        /// 导出联系人loadingAction
        /// </summary>
        public event Action<PopupType.PopupEnum, string> ExportLoadingAction;

        /// <summary>
        /// 传输任务中，跳转页面时显示信息弹窗
        /// </summary>
        public event Action StopTaskShowMessageWindowAction;
        /// <summary>
        /// Raised by OpenSyncFolder instead of opening the folder, when the sync switch is off and
        /// migration is done.
        /// </summary>
        public event Action ActiveOpenSyncDiskWindowAction;
        /// <summary>
        /// Raised by OpenSyncFolder when starting the shell folder throws.
        /// </summary>
        public event Action ActiveSyncDiskToastAction;
        #endregion

        #region Command

        /// <summary>
        /// 显示传输窗口的Command
        /// </summary>
        public RelayCommand ShowTransferWindowCommand { get; set; }

        /// <summary>
        /// 显示设置窗口的Command
        /// </summary>
        public RelayCommand ShowSetupWindowCommand { get; set; }

        /// <summary>
        /// 跨效应Webview刷新动行为的Command
        /// </summary>
        public RelayCommand RequestRefreshPCCommand { get; set; }

        #region WebDownload
        /// <summary>
        /// WebView工具开始下载触发的命令
        /// </summary>
        public RelayCommand<RoutedEventArgs> WebDownLoadBeginCommand { get; private set; }

        /// <summary>
        /// WebView的工具下载完成后触发的命令
        /// </summary>
        public RelayCommand<DownLoadedArgs> WebDownLoadCompletedCommand { get; private set; }

        /// <summary>
        /// 弹窗请求属性
        /// </summary>
        public InteractionRequest<Notification> PopupRequest { get; private set; }

        /// <summary>
        /// 下载出错后触发的命令
        /// </summary>
        public RelayCommand<DownloadErrorArgs> WebDownLoadErrorCommand { get; private set; }

        public RelayCommand MainWindowDropCommand { get; set; }
        #endregion

        /// <summary>
        /// 刷新动行为的Command和行为
        /// </summary>
        public RelayCommand Refresh { get; private set; }

        /// <summary>
        /// Carries "Refresh" notifications (with a URL to load) and "InitLanguage" notifications
        /// (with a lowercase language code) to the view.
        /// </summary>
        public InteractionRequest<Notification> RefreshRequest { get; private set; }

        /// <summary>
        /// Portal导航开始的Command
        /// </summary>
        public RelayCommand<NavigateEventArgs> NavigatingCommand { get; private set; }

        /// <summary>
        /// Portal导航完成的Command
        /// </summary>
        public RelayCommand<NavigateEventArgs> NavigatedCommand { get; private set; }

        /// <summary>
        /// Portal导航错误的Command
        /// </summary>
        public RelayCommand<NavigateErrorEventArgs> NavigateErrorCommand { get; private set; }

        /// <summary>
        /// View中缩略模块退出的Command
        /// </summary>
        public RelayCommand<RoutedEventArgs> LogoutCommand { get; private set; }

        /// <summary>
        /// listbox滚动条显性事件
        /// </summary>
        public RelayCommand<object> ListBoxScrollMouseEnterCommand { get; set; }

        /// <summary>
        /// listbox滚动条隐藏事件
        /// </summary>
        public RelayCommand ListBoxScrollMouseLeaveCommand { get; set; }

        /// <summary>
        /// 跳转到帮助页事件
        /// </summary>
        public RelayCommand OpenHelpCommand { get; set; }

        /// <summary>
        /// 传输任务中，需要回调该方法判断是否执行跳转页面操作
        /// </summary>
        public event Action PauseTasksNotificationEnabledAction;
        /// <summary>
        /// Raised by LoginOrOutPrompt in place of logging out while a transfer is still running.
        /// </summary>
        public event Action LogOutHasTransferTaskAction;
        #endregion

        /// <summary>
        /// Order matters here: Model must exist before FirstSetVisibility and the portal callbacks
        /// touch it, and Userspacemodel must exist before SpaceReturn is assigned. The Messenger
        /// keys let other modules reach this instance by string name without holding a reference to
        /// it.
        /// </summary>
        public MainWindowViewModel()
        {
            Model = new LoginWindowModel();
            Messenger.Instance().Register("StartTaskFromPortalAction", StartTaskFromPoralAction);
            Messenger.Instance().Register("MainWindowChangeLanguageCommand", ChangeLanguage);
            Messenger.Instance().Register("RefreshButtonText", RefreshText);
            Messenger.Instance().Register("MyDevicesDisplay", MyDevicesLanguageChange);
            // the gallery (RalvaNia.Gallery.ViewModel) asks for another module
            Messenger.Instance().Register<PageType>("ChangeModulesCommand", SkipToPage);

            ShowTransferWindowCommand = new RelayCommand(ShowTransferWindow);
            ShowSetupWindowCommand = new RelayCommand(ShowSetupWindow);
            Refresh = new RelayCommand(RefreshPage);

            // The portal starts on about:blank. Its visibility, page type and navigation error
            // callbacks are routed into this class before any real page is loaded.
            _portalViewModel = new PortalControlViewModel("about:blank");
            _portalViewModel.VisibilityChanged += _portalViewModel_VisibilityChanged;
            _portalViewModel.PageTypeChanged += _portalViewModel_PageTypeChanged;
            _portalViewModel.NavigteErrorAction += NavigteError;
            _mainWindowIndexControlViewModel = new MainWindowIndexControlViewModel();
            WebDownLoadBeginCommand = new RelayCommand<RoutedEventArgs>(WebDownLoadBeign);
            WebDownLoadCompletedCommand = new RelayCommand<DownLoadedArgs>(WebDownLoadCompleted);
            WebDownLoadErrorCommand = new RelayCommand<DownloadErrorArgs>(WebDownLoadError);
            NavigatingCommand = new RelayCommand<NavigateEventArgs>(Navigating);
            NavigatedCommand = new RelayCommand<NavigateEventArgs>(OnNavigated);
            NavigateErrorCommand = new RelayCommand<NavigateErrorEventArgs>(NavigteError);
            LogoutCommand = new RelayCommand<RoutedEventArgs>(Logout);
            PopupRequest = new InteractionRequest<Notification>();
            RefreshRequest = new InteractionRequest<Notification>();

            ListBoxScrollMouseEnterCommand = new RelayCommand<object>(ListBoxScrollMouseEnter);
            ListBoxScrollMouseLeaveCommand = new RelayCommand(ListBoxScrollMouseLeave);
            OpenHelpCommand = new RelayCommand(OpenHelpUrl);

            GetAlbumsStatus.GetStatus(true);

            Userspacemodel = new UserSpaceModel();

            // The check runs once here, before its LostAt and NeedReStart events are subscribed,
            // so anything it raised synchronously during this call would not reach these handlers.
            // SetNotice.ATLost is routed to the same handler as LostAt, so both show the same
            // timeout message.
            DataTimingCheck.CheckATAndUpdate();
            DataTimingCheck.LostAt += DataTimingCheck_LostAt;
            DataTimingCheck.NeedReStart += DataTimingCheck_NeedReStart;
            SyreBex.Service.Static.SetNotice.ATLost += DataTimingCheck_LostAt;

            // Hands SyncHelper new local and service operation objects, once for each construction
            // of this view model.
            SyncHelper.Init((ISyncLocalOperation)new SyncLocalOperation(), (ISyncServiceOperation)new SyncServiceOperation());

            FirstSetVisibility();
            // The update check runs on a thread-pool task, so the constructor returns without
            // waiting for it.
            Task.Run(() => CheckSoftwareUpdate());
        }

        /// <summary>
        /// Re-fetches the device list when the "MyDevicesDisplay" message arrives. The names,
        /// labels and time text are then rebuilt with the current language's resources and culture.
        /// </summary>
        private void MyDevicesLanguageChange()
        {
            LogHelper.WriteTraceLog("[GetLastOperation]: MyDevicesLanguageChange");
            GetLastOperationDevices();
        }

        private void RefreshText()
        {
            // Asks the portal's settings module to refresh its refresh-button text; this is
            // triggered by the Messenger key of the same name.
            PortalViewModel.PCCallPortal(ModuleType.Module_Setting, "RefreshButtonText", true);
        }

        /// <summary>
        /// 检查更新
        /// </summary>
        private void CheckSoftwareUpdate()
        {
            UpdateSoftwareManager.Instance.CheckUpdateAfterLogin();
        }

        /// <summary>
        /// 帮助页面跳转
        /// </summary>
        private void OpenHelpUrl()
        {
            // Process.Start with a URL string hands it to the system's default handler for that
            // scheme.
            Process.Start(InterfaceDescription.PortalUrl + "/help");
        }

        /// <summary>
        /// Estimates the list height as 60 per device, so 5 devices give 300. A null Devices gives
        /// 0, and an exception during enumeration is logged while the height counted so far is
        /// returned.
        /// </summary>
        private double GetListBoxActualHeight()
        {
            double listBoxHeight = 0;
            if (null == Devices)
            {
                return listBoxHeight;
            }
            try
            {
                foreach (DeviceModel rowviewmodel in Devices)
                {
                    listBoxHeight += 60;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.MyDevices_Error_LogKey, new Dictionary<string, object> { { "GetListBoxActualHeight", ex.Message } });
            }
            return listBoxHeight;
        }

        /// <summary>
        /// 缩略栏进入事件处理方法
        /// </summary>
        /// <param name="obj">述Status窗口下边框的距离</param>
        private void ListBoxScrollMouseEnter(object sender)
        {
            //获取缩略列表当前总高度，计算缩略栏大于设备列表时触发滚动条的限制条件
            double listBoxHeight = GetListBoxActualHeight();
            // An empty list never shows the scroll bar.
            if (0 == listBoxHeight)
            {
                return;
            }
            double statusTotalHeight = 0;
            // The sender's text is parsed as the status area height and stays 0 if it isn't a
            // number; 360 is then taken off. For example, "600" gives 240, and 5 devices (300)
            // exceed it, so the bar shows. Only ListBoxScrollMouseLeave hides it again.
            double.TryParse($"{sender}", out statusTotalHeight);
            statusTotalHeight -= 360;
            if (listBoxHeight > statusTotalHeight)
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            }
        }

        /// <summary>
        /// 缩略栏离开事件处理方法
        /// </summary>
        private void ListBoxScrollMouseLeave()
        {
            VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
        }

        /// <summary>
        /// Pauses running transfers through PauseTasksNotificationEnabledAction, then asks the view
        /// for a connection error message box. Both steps run on the UI dispatcher via RunAsync,
        /// whatever thread raised the event.
        /// </summary>
        private void DataTimingCheck_NeedReStart()
        {
            DispatcherHelper.RunAsync(() =>
            {
                PauseTasksNotificationEnabledAction?.Invoke();
                PopupRequest.Raise(new Notification { Method = "MessageBox", Parameter = new object[] { "ErrorMessage_Connect" } });
            });
        }

        /// <summary>
        /// Guards only the queuing of the work, so concurrent LostAt and ATLost notifications are
        /// queued one at a time. Each one still produces its own timeout message box.
        /// </summary>
        private readonly object at_lock = new object();
        public void DataTimingCheck_LostAt()
        {
            lock (at_lock)
            {
                DispatcherHelper.RunAsync(() =>
                {
                    PauseTasksNotificationEnabledAction?.Invoke();
                    PopupRequest.Raise(new Notification { Method = "MessageBox", Parameter = new object[] { "ErrorMessage_TimeOut" } });

                });
            }
        }

        private void _portalViewModel_PageTypeChanged(PageType pageType)
        {
            // Forwards the portal's page type to WebModulesLoadedAction, which is invoked without
            // a null check and so needs a subscriber.
            WebModulesLoadedAction.Invoke(pageType);
        }

        /// <summary>
        /// Showing the portal hides the wait indicator and the inline message. Hiding it shows the
        /// wait indicator and reports LoginView, which is the same state Logout and RefreshPage
        /// set.
        /// </summary>
        public void _portalViewModel_VisibilityChanged(bool isShow)
        {
            if (isShow)
            {
                Model.ShowInterMessage = Visibility.Collapsed;
                Model.WaitVisibility = Visibility.Collapsed;
                Model.BrowserVisibility = Visibility.Visible;
            }
            else
            {
                Model.ShowInterMessage = Visibility.Collapsed;
                Model.WaitVisibility = Visibility.Visible;
                Model.BrowserVisibility = Visibility.Hidden;
                //在PC端退出操作时，回到登录页
                WebModulesLoadedAction.Invoke(PageType.LoginView);
            }
        }

        /// <summary>
        /// 退出登录，回到登录页
        /// </summary>
        /// <param name="e">路由事件参数（空）</param>
        private void Logout(RoutedEventArgs e)
        {
            // Same visibility change as the hidden branch of _portalViewModel_VisibilityChanged;
            // the event argument is not read.
            Model.ShowInterMessage = Visibility.Collapsed;
            Model.WaitVisibility = Visibility.Visible;
            //在PC端退出操作时，回到登录页
            Model.BrowserVisibility = Visibility.Hidden;
            WebModulesLoadedAction.Invoke(PageType.LoginView);
        }

        /// <summary>
        /// Initial state: the wait indicator and browser are Hidden rather than Collapsed, and the
        /// main UI is Visible. NavigteError tests for this Visible state when a load fails.
        /// </summary>
        private void FirstSetVisibility()
        {
            Model.ShowInterMessage = Visibility.Collapsed;
            Model.WaitVisibility = Visibility.Hidden;
            Model.BrowserVisibility = Visibility.Hidden;
            MainModuleUIVisibility = Visibility.Visible;
        }

        /// <summary>
        /// 刷新动行为。
        /// </summary>
        private void RefreshPage()
        {
            LogHelper.WriteTraceLog("RefreshPage:Start");

            Model.ShowInterMessage = Visibility.Collapsed;
            Model.WaitVisibility = Visibility.Visible;
            Model.BrowserVisibility = Visibility.Hidden;
            //为保证跨效应时动行为处于可刷新状态，所以清除掉登录标识
            WebModulesLoadedAction.Invoke(PageType.LoginView);

            // IsRefresh and CanClick set to false mark a refresh in progress; NavigteError sets
            // CanClick back to true at its end. The Refresh notification carries the portal's
            // current Url, so the same page is reloaded.
            IsRefresh = true;
            Model.CanClick = false;
            RefreshRequest.Raise(new Notification { Method = "Refresh", Parameter = new object[] { _portalViewModel.Url } });

            LogHelper.WriteTraceLog("RefreshPage:Raise");

            //区分刷新操作和常规页面跳转操作
            BiLogManager.Instance.OperateLog(UpLogType.Refresh);

            LogHelper.WriteTraceLog("RefreshPage:Success");

            LogHelper.WriteTraceLog("RefreshPage:End");
        }

        /// <summary>
        /// NavigatingCommand命令响应，根据页面请求显示或隐藏
        /// </summary>
        /// <param name="e">事件参数</param>
        private void OnNavigating(NavigateEventArgs e)
        {
        }

        /// <summary>
        /// Portal导航异常时执行的方法
        /// </summary>
        /// <param name="obj">事件参数</param>
        protected void NavigteError(NavigateErrorEventArgs e)
        {
            // A null argument skips every branch and only re-enables clicking at the end.
            if (null != e)
            {
                // A failed URL that is empty or uses the error-page scheme is treated as a page
                // that did not load at all. Error codes are not examined in this branch.
                if (string.IsNullOrEmpty(e.FailedUrl) || e.FailedUrl.Contains("chrome-error://"))
                {
                    //登录成功Web视图加载失败时Portal再重试加载之后的异常返回
                    //登录成功以后网络断开时，Web视图加载失败
                    if (Visibility.Visible == MainModuleUIVisibility)
                    {
                        // While the main UI is visible, the popup request and the reset of the
                        // portal to about:blank are queued on the UI thread. The navigation bar's
                        // loading indicator is hidden right away, without waiting for them.
                        DispatcherHelper.RunAsync(() =>
                        {
                            PopupRequest.Raise(new Notification { Method = "PopupWindow" });
                            RefreshRequest.Raise(new Notification { Method = "Refresh", Parameter = new object[] { "about:blank" } });
                        });

                        MainWindowIndexControlViewModel.HideModuleItemloading();
                    }
                    else
                    {
                        // Otherwise the failure is shown inline: the wait indicator and browser
                        // are hidden, the NetSkipErrorNotice resource text is displayed, and
                        // LoginView is reported.
                        Model.WaitVisibility = Visibility.Collapsed;
                        Model.BrowserVisibility = Visibility.Hidden;
                        Model.Error_Notice = Application.Current.FindResource("NetSkipErrorNotice").ToString();
                        Model.ShowInterMessage = Visibility.Visible;

                        WebModulesLoadedAction.Invoke(PageType.LoginView);
                    }
                }
                else if (-3 != (e.ErrorCode) && 0 != (e.ErrorCode))
                {
                    // Codes other than -3 and 0 show the notice with the code appended; every such
                    // code except 906 also calls RTChangeAT.DeleteRT. For example, code 500 yields
                    // the NetSkipErrorNotice text, then the ErrorCodeNotice text, then "500".
                    // Codes -3 and 0 change nothing here.
                    if (e.ErrorCode != 906)
                    {
                        RTChangeAT.DeleteRT();
                    }
                    Model.WaitVisibility = Visibility.Collapsed;
                    Model.BrowserVisibility = Visibility.Hidden;
                    string errorCode = Application.Current.FindResource("ErrorCodeNotice").ToString() + e.ErrorCode.ToString();
                    Model.Error_Notice = Application.Current.FindResource("NetSkipErrorNotice").ToString() + errorCode;
                    Model.ShowInterMessage = Visibility.Visible;
                    WebModulesLoadedAction.Invoke(PageType.LoginView);
                }
            }

            // Runs on every path, including null input, so clicking is re-enabled after each call
            // of this handler.
            this.Model.CanClick = true;
        }

        /// <summary>
        /// 驱动动行为弹出框关闭的方法
        /// </summary>
        /// <param name="obj">通知对象</param>
        private void WebDownLoadError(DownloadErrorArgs obj)
        {
            // A cancelled download asks the view to close the popup with an "Error" status and
            // then goes through HasClosed, which raises the "Error" popup. A non-cancelled error
            // only closes the popup, with no callback.
            if (obj.IsCancel)
            {
                PopupRequest.Raise(new Notification { Method = "Close", Parameter = new string[] { "", "Error" } },
                    HasClosed);
            }
            else
            {
                PopupRequest.Raise(new Notification { Method = "Close" });
            }
        }

        /// <summary>
        /// 驱动下载开始的方法
        /// </summary>
        /// <param name="e">路由事件参数（空）</param>
        private void WebDownLoadBeign(RoutedEventArgs e)
        {
            // Queues the loading popup on the UI thread instead of raising it directly.
            DispatcherHelper.RunAsync(() =>
            {
                PopupRequest.Raise(new Notification { Method = "Loading" });
            });
        }

        /// <summary>
        /// 驱动下载完成后关闭动行为弹出框
        /// </summary>
        /// <param name="e">下载成功通知参数</param>
        private void WebDownLoadCompleted(DownLoadedArgs e)
        {
            // The file path and "Completed" travel in the Parameter array, so HasClosed can pass
            // the path on to the "Completed" popup.
            PopupRequest.Raise(new Notification { Method = "Close", Parameter = new string[] { e.FilePath, "Completed" } },
                HasClosed);
        }

        /// <summary>
        /// 驱动关闭回调方法
        /// </summary>
        /// <param name="e">驱动的标志位</param>
        public void HasClosed(Notification e)
        {
            // Parameter must be an array of at least two items; the string arrays built by the
            // Close requests cast to object[] through array covariance. A status other than
            // "Completed" or "Error" raises nothing.
            string status = ((object[])e.Parameter)[1].ToString();
            if (status.Equals("Completed"))
            {
                PopupRequest.Raise(new Notification { Method = "Completed", Parameter = (object[])e.Parameter });
            }
            else if (status.Equals("Error"))
            {
                PopupRequest.Raise(new Notification { Method = "Error" });
            }
        }


        /// <summary>
        /// 从嵌入任务页面跳转到传输列表的事件
        /// </summary>
        private void StartTaskFromPoralAction()
        {
            // The task is accepted only when a task id is present and the MD5 of the current user
            // id matches AcceptId. Otherwise the pending task id and type are cleared, so a task
            // meant for a different account is dropped.
            var flag = false;
            if (ShareData.TaskId != null &&
                EncryptHelper.MD5Encrypt(ShareData.UserInfo.UserId) == ShareData.AcceptId)
            {
                flag = true;
                TaskFromPortalAction?.Invoke();
            }

            if (!flag)
            {
                ShareData.TaskId = null;
                ShareData.TaskType = null;
            }
        }

        public UserSpaceModel Userspacemodel { get; set; }

        /// <summary>
        /// 刷新PC端状态数据，网盘入口布局调用
        /// </summary>
        /// <param name="json"></param>
        public void RefreshPC(string json)
        {
        }

        /// <summary>
        /// 退出或扫码登录弹框
        /// </summary>
        /// <param name="promptModel"></param>
        /// <param name="action"></param>
        /// <param name="isLogout"></param>
        private void LoginOrOutPrompt(PromptModel promptModel, Action<bool> action, bool isLogout = true)
        {
            if (isLogout)
            {
                bool isTranferTaskNoEnd = false;
                // Asks the other process over IPC whether a file transfer is still running. Either
                // that answer or ShareData.HasTransferTasks blocks the logout and raises
                // LogOutHasTransferTaskAction instead.
                isTranferTaskNoEnd = IPCClient.GetInstance().PushMessageCommand((int)SyreBex.Common.Enum.IPC.IPCMessageType.HasTranferTask, "GetFileTransStatus");
                if (ShareData.HasTransferTasks || isTranferTaskNoEnd)
                {
                    LogOutHasTransferTaskAction?.Invoke();
                    return;
                }

                // LogOut is raised here with false as its first argument, while ChangeLanguage
                // passes true.
                LogOut?.Invoke(false, true);
            }
            else
            {
                var param = new ShowBoxEventArgs(promptModel, action);
            }
        }

        /// <summary>
        /// 退出
        /// </summary>
        public void ChangeUser()
        {
            // Goes through the logout path with the change-user prompt, so the transfer check in
            // LoginOrOutPrompt applies here too.
            LoginOrOutPrompt(ShareData.ChangeUserPrompt, ConfirmLogOut);
        }

        public void On_LogInOrOut(bool isenable)
        {
            // Only a logged-in user, with UserInfo and UserId present, gets the prompt. The prompt
            // texts are looked up in the application resources on each call, so they follow the
            // current language.
            if (isenable && null != ShareData.UserInfo && null != ShareData.UserInfo.UserId)
            {
                ShareData.LoginOutPrompt = new PromptModel(System.Windows.Application.Current.FindResource("HasTransferTask_Title") as string,
                                                                           System.Windows.Application.Current.FindResource("Logout_Text") as string,
                                                                           System.Windows.Application.Current.FindResource("LoginInPrompt_OkButton") as string,
                                                                           System.Windows.Application.Current.FindResource("Prompt_CancelButton") as string);
                LoginOrOutPrompt(ShareData.LoginOutPrompt, ConfirmLogOut);
            }
        }

        /// <summary>
        /// 显示传输
        /// </summary>
        private void ShowTransferWindow()
        {
            ShowTransferWindowAction?.Invoke();
        }

        /// <summary>
        /// 显示设置
        /// </summary>
        private void ShowSetupWindow()
        {
            ShowSetupWindowAction?.Invoke();
        }

        private void ChangeLanguage()
        {
            // A language switch is handled as a logout with true as the first argument, and it
            // skips the transfer check of LoginOrOutPrompt.
            this.LogOut?.Invoke(true, true);
        }

        /// <summary>
        /// Portal导航开始的方法
        /// </summary>
        /// <param name="e"></param>
        private void Navigating(NavigateEventArgs e)
        {
            // Null, relative or malformed URLs are ignored, which also keeps the Uri constructor
            // below from throwing.
            if (null == e || !Uri.IsWellFormedUriString(e.Url, UriKind.Absolute))
            {
                return;

            }
            Uri uri = new Uri(e.Url);
            // The portal path configured for IndexView is compared with the path plus fragment:
            // path "/a" with fragment "#/b" must equal "/a#/b" exactly. On a match, the view is
            // told to set the user's language, lowercased.
            if (ShareData.PcclientProperties.GetPortalPath(PageType.IndexView).Equals(uri.AbsolutePath + uri.Fragment))
            {
                RefreshRequest.Raise(new Notification { Parameter = new object[] { ShareData.UserPropertiesShow.Language.ToLower() }, Method = "InitLanguage" });
            }
        }

        /// <summary>
        /// Portal导航完成触发
        /// </summary>
        /// <param name="e">时间参数</param>
        private void OnNavigated(NavigateEventArgs e)
        {
            if (null == e || !Uri.IsWellFormedUriString(e.Url, UriKind.Absolute))
            {
                return;
            }

            // Uses the same URL filter as Navigating before handing the event to the portal view
            // model.
            this._portalViewModel?.OnNavigated(e);
        }

        /// <summary>
        /// 通知Portal是否首次登录
        /// </summary>
        public void Init()
        {
            // Pushes ShareData.IsFirstLogin to the portal's settings module.
            PortalViewModel.PCCallPortal(ModuleType.Module_Setting, "FirstLogin", ShareData.IsFirstLogin);
        }
        /// <summary>
        /// PC端文件拖拽到上传页面，通知Portal
        /// </summary>
        public void DragMoveFileNotifyPortal()
        {
            // Tells the portal's cloud photo module about a drop, with an empty value.
            PortalViewModel.PCCallPortal(ModuleType.Module_Cloudphoto, "PCDragUpload", string.Empty);
        }

        /// <summary>
        /// 导航跳转到指定页
        /// </summary>
        public void SkipToPage(PageType pageType)
        {
            // Reached both by direct calls and by the "ChangeModulesCommand" Messenger key.
            ChangeModulesAction?.Invoke(pageType);
        }

        /// <summary>
        /// 传输任务中，跳转页面时显示信息弹窗
        /// </summary>
        public void StopTaskSyncShowMessageWindow()
        {
            StopTaskShowMessageWindowAction?.Invoke();
        }

        /// <summary>
        /// DeviceCount is zeroed synchronously on the UI thread first. The request then runs on a
        /// thread-pool thread through Func.BeginInvoke, and that Func also replaces Devices with an
        /// empty collection. The Func itself is passed as the async state, so the callback can call
        /// EndInvoke on it.
        /// </summary>
        public void GetLastOperationDevices()
        {
            try
            {
                DispatcherHelper.RunSync(() =>
                {
                    DeviceCount = 0;
                });
                Func<GetLastOperationResponse> func = new Func<GetLastOperationResponse>(() =>
                {
                    Devices = new ObservableCollection<DeviceModel>();
                    return PCInterfaceFactory.Instance.HttpRequest<GetLastOperationResponse>(BasicType.Basic_device_getLastOperation, new GetLastOperationRequest());
                });
                func.BeginInvoke(new AsyncCallback(GetLastOperationDevicesCallBack), func);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        public void GetLastOperationDevicesCallBack(IAsyncResult ar)
        {
            // EndInvoke yields the response. Building the list then happens on the UI thread,
            // because it adds to the bound Devices collection.
            GetLastOperationResponse devices = (ar.AsyncState as Func<GetLastOperationResponse>).EndInvoke(ar);
            DispatcherHelper.RunAsync(() =>
            {
                try
                {
                    // Only a non-null response with result 0 changes anything; otherwise Devices
                    // stays as the empty collection made at the start of the fetch, and
                    // DeviceCount stays 0.
                    if (null != devices && 0 == devices.result)
                    {
                        int num = 0;
                        List<DeviceModel> deviceList = new List<DeviceModel>();
                        DeviceModel currentDevice = null;
                        foreach (OpRecord record in devices.opRecordList)
                        {
                            // Records missing an id or a display name are logged and skipped.
                            if (string.IsNullOrEmpty(record.deviceId) || string.IsNullOrEmpty(record.devDisplayName))
                            {
                                LogHelper.WriteTraceLog("[GetLastOperation]:property is empty");
                                continue;
                            }
                            DeviceModel deviceModel = new DeviceModel();
                            // An empty category gets the phone icon, and "phone", "pc" and "pad"
                            // map to their own icons. Any other category skips the record
                            // entirely.
                            if (string.IsNullOrEmpty(record.deviceCategory))
                            {
                                deviceModel.Icon = Application.Current.FindResource("Svg_Phone") as System.Windows.Media.Geometry;
                            }
                            else if (record.deviceCategory.Equals("phone"))
                            {
                                deviceModel.Icon = Application.Current.FindResource("Svg_Phone") as System.Windows.Media.Geometry;
                            }
                            else if (record.deviceCategory.Equals("pc"))
                            {
                                deviceModel.Icon = Application.Current.FindResource("Svg_MateBook") as System.Windows.Media.Geometry;
                            }
                            else if (record.deviceCategory.Equals("pad"))
                            {
                                deviceModel.Icon = Application.Current.FindResource("Svg_Pad") as System.Windows.Media.Geometry;
                            }
                            else
                            {
                                continue;
                            }
                            deviceModel.DeviceName = string.IsNullOrEmpty(record.devDisplayName) ? string.Empty : record.devDisplayName;
                            if (!string.IsNullOrEmpty(record.lastUpdateTime))
                            {
                                // The timestamp must match the exact pattern, with a zone offset,
                                // and is parsed and formatted with the user's language culture;
                                // "tt" puts that culture's AM/PM designator before the hour. A
                                // parse failure lands in the outer catch, and since devices are
                                // added only after the loop, the list then stays empty.
                                DateTime con = DateTime.ParseExact(record.lastUpdateTime, "yyyy-MM-ddTHH:mm:sszzz", new System.Globalization.CultureInfo(ShareData.UserPropertiesShow.Language));
                                deviceModel.UpdateTime = record.opDesc + ": " + con.ToString("yyyy/MM/dd ttHH:mm", new System.Globalization.CultureInfo(ShareData.UserPropertiesShow.Language));
                                deviceModel.SortTime = con;
                            }
                            else
                            {
                                // Without a time, the text is "--" and SortTime keeps whatever
                                // value DeviceModel starts with.
                                deviceModel.UpdateTime = "--";
                            }
                            // The record whose id equals ShareData.MacAddressEncrypt is this
                            // machine. Its name is cut to 17 characters plus "..." before the
                            // current-device label is appended, and it is kept out of the sorted
                            // list. Other names are cut to 25. If several records match, the last
                            // one wins.
                            if (record.deviceId.Equals(ShareData.MacAddressEncrypt))
                            {
                                deviceModel.DeviceName = StringTruncat(deviceModel.DeviceName, 17, "...") + Application.Current.FindResource("MyDevice_CurrntDevice");
                                currentDevice = deviceModel;
                            }
                            else
                            {
                                deviceModel.DeviceName = StringTruncat(deviceModel.DeviceName, 25, "...");
                                deviceList.Add(deviceModel);
                            }
                        }

                        // Most recent first. The current device goes in first and counts toward
                        // the cap of 20, so at most 19 others follow it. num ends equal to the
                        // number of items added.
                        var results = deviceList.OrderByDescending(x => x.SortTime);
                        if (null != currentDevice)
                        {
                            Devices.Add(currentDevice);
                            num++;
                        }
                        foreach (DeviceModel device in results)
                        {
                            if (Devices.Count >= 20)
                            {
                                break;
                            }
                            Devices.Add(device);
                            num++;
                        }
                        DeviceCount = num;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog("[GetLastOperation]:" + ex.Message);
                }

            });
        }

        /// <summary>
        /// Null or empty input returns just endWith, before maxLength is checked, and maxLength
        /// below 1 throws. Longer strings are cut to maxLength, with endWith appended when it is
        /// non-empty: "ABCDEFGH" with 4 and "..." gives "ABCD...". Strings at or under maxLength
        /// come back unchanged, with no suffix.
        /// </summary>
        public string StringTruncat(string oldStr, int maxLength, string endWith)
        {
            if (String.IsNullOrEmpty(oldStr))
            {
                return oldStr + endWith;
            }
            if (maxLength < 1)
            {
                throw new Exception("返回的字符串长度必须大于[0] ");
            }
            if (oldStr.Length > maxLength)
            {
                string newStr = oldStr.Substring(0, maxLength);
                if (String.IsNullOrEmpty(endWith))
                {
                    return newStr;
                }
                return newStr + endWith;
            }
            else
            {
                return oldStr;
            }
        }

        public void ExportContacts()
        {
            // The view shows a folder picker and calls ExportFolderBrowserDialogCallBack with the
            // chosen path.
            ShowExportFolderBrowserDialogAction?.Invoke(ExportFolderBrowserDialogCallBack);
        }

        public void ExportFolderBrowserDialogCallBack(string folderPath)
        {
            // A null or empty path does nothing.
            if (string.IsNullOrEmpty(folderPath))
            {
                return;
            }
            //Loading消息窗口
            ExportContactsHelper contactsHelper = new ExportContactsHelper();
            bool downloadResult = false;
            // The loading notice and the download both run on the thread-pool thread used by
            // BeginInvoke. The download URL carries a fresh trace id, and DicCookies is sent with
            // the request.
            asyncDl = new AsyncDelegate(() =>
             {
                 ExportLoadingAction?.Invoke(PopupType.PopupEnum.Loading, folderPath);
                 downloadResult = contactsHelper.Download(InterfaceDescription.PortalUrl + "/contact/exportContacts?traceId=" + InterfaceTraceID.CreateTraceID(PortalInferfaceType.InterfaceType_ExportContacts),
                                                        folderPath,
                                                        DicCookies);
             });
            // The callback runs after the delegate finishes, so downloadResult, captured by both
            // lambdas, already holds the outcome. On success, the contact count read from the vcf
            // file in the folder goes into the operation log.
            AsyncCallback callback = new AsyncCallback((result) =>
            {
                if (downloadResult)
                {
                    ExportLoadingAction?.Invoke(PopupType.PopupEnum.Complete, folderPath);
                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.ExportContacts,
                           OperateType.Success,
                           extend: OperationLogManger.GetExtend(Pairing.PairedWith("num", ExportContactsHelper.GetContactNumFormVcfFile(folderPath))));
                }
                else
                {
                    ExportLoadingAction?.Invoke(PopupType.PopupEnum.Error, folderPath);
                }
            });
            asyncDl.BeginInvoke(callback, null);
        }
        /// <summary>
        /// 退出删除之前用户相关的本机缓存文件
        /// </summary>
        public void DeleteLocalUserInfoFiles()
        {
            try
            {
                // The user's folder is named by the MD5 of the user id under the roaming path. It
                // and the configured cache folder are both deleted recursively. An exception on
                // the first delete is logged and skips the second.
                string userRootPath = FileHelper.UserRoamingPath + EncryptHelper.MD5Encrypt(ShareData.UserInfo.UserId);
                if (System.IO.Directory.Exists(userRootPath))
                {
                    System.IO.Directory.Delete(userRootPath, true);
                }
                if (System.IO.Directory.Exists(ShareData.UserPropertiesShow.CacheFileRealFolder))
                {
                    System.IO.Directory.Delete(ShareData.UserPropertiesShow.CacheFileRealFolder, true);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        #region 同步盘

        public void SetDeviceSwitch(PageType page)
        {
            // Only AlbumView triggers the request; any other page returns at once.
            if (PageType.AlbumView != page)
            {
                return;
            }

            PostDeviceSwitchRequest req = new PostDeviceSwitchRequest();
            req.swStatusMap = new Dictionary<string, string>();
            req.swStatusMap["syncSwitch"] = "AUTO";

            // The request sets syncSwitch to AUTO on a background task, so the caller does not
            // wait for the reply.
            Task.Run(() =>
            {
                try
                {
                    BaseResponse resp = PCInterfaceFactory.Instance.HttpRequest<BaseResponse>(BasicType.Setting_syncswitch, req);
                    // A null response or a nonzero result counts as failure. Success, failure and
                    // exceptions are all logged under the same PostDeviceSwitch key, and nothing
                    // is retried.
                    if (null == resp || 0 != resp.result)
                    {
                        LogHelper.WriteErrorLog("[PostDeviceSwitch ERROR]{syncSwitch}:Failed");
                        BiLogManager.Instance.OperateLog(UpLogType.PostDeviceSwitch_Error_LogKey, new Dictionary<string, object> { { "PostDeviceSwitch ERROR", "Failed" } });
                        return;
                    }
                    else
                    {
                        LogHelper.WriteTraceLog("[PostDeviceSwitch]{syncSwitch}:" + resp.info);
                        BiLogManager.Instance.OperateLog(UpLogType.PostDeviceSwitch_Error_LogKey, new Dictionary<string, object> { { "syncSwitch", "AUTO" } });
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog("[PostDeviceSwitch ERROR]{syncSwitch}" + ex.Message);
                    BiLogManager.Instance.OperateLog(UpLogType.PostDeviceSwitch_Error_LogKey, new Dictionary<string, object> { { "PostDeviceSwitch ERROR", ex.Message } });
                }
            });
        }

        public void QuerySyncSwitchOpen()
        {
            if (ShareData.UserPropertiesShow.IsSyncDiskTabShow)
            {
                // Sends 1 when the switch is open and 0 when it is closed; nothing is sent while
                // the sync disk tab is hidden.
                PortalViewModel.PCCallPortal(ModuleType.Module_Setting, "NotifySyncSwitchStatus", Convert.ToInt32(ShareData.UserPropertiesShow.IsSyncSwitchOpen));
            }
        }

        public void OpenSyncFolder()
        {
            // Set first, on every path through this method.
            ShareData.HasOpenSyncInCloudView = true;
            // With the switch off and migration done, the sync disk window is requested and the
            // folder is not opened.
            if (!ShareData.UserPropertiesShow.IsSyncSwitchOpen && ShareData.hasSyncMigrateDone)
            {
                OperationLogManger.Instance.OperateBisicLog(Common.Enum.OperateBisicEventType.OpenSyncDiskWindowInCloudView, OperateType.Success);
                ActiveOpenSyncDiskWindowAction.Invoke();
                LogHelper.WriteTraceLog(ModuleType.Module_Common, UpLogType.Normal, GetType().Name, "Show SyncDiskWindow in CloudDisk");
                return;
            }
            OperationLogManger.Instance.OperateBisicLog(Common.Enum.OperateBisicEventType.OpenSyncFolderInCloudView, OperateType.Success);
            string syncDiskPath = NamespaceCLSIDHelper.getNamespaceCLSID();
            try
            {
                // "::" followed by a CLSID is the Windows shell syntax for a namespace folder, so
                // this opens the sync folder in the shell. If it throws, the view gets
                // ActiveSyncDiskToastAction and the error is logged.
                System.Diagnostics.Process.Start(string.Format("::{0}", syncDiskPath));
                LogHelper.WriteTraceLog(ModuleType.Module_UpLoad, UpLogType.Normal, GetType().Name, "Open SyncFolder in CloudDisk");
            }
            catch (System.Exception ex)
            {
                ActiveSyncDiskToastAction?.Invoke();
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        #endregion
    }
}
