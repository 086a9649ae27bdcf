/*
 * Tray presence for the application, built from a Windows Forms NotifyIcon whose icon follows the
 * user's state, together with a WPF context menu opened on right-click. The constructor builds the
 * tray icon first, then creates the view model and subscribes this window's methods to its
 * callbacks, so that menu commands come back here to open the settings, transfer, about and
 * feedback windows or the portal. Callers attach login/logout and exit callbacks afterwards
 * through the Load methods. Settings, about and feedback windows are kept in fields so an open one
 * is reactivated instead of duplicated. LoadNotifyIcon recomputes the tray icon from shared state
 * each time it is called.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SyreBex
{
    using SyreBex.Controls;
    using System.IO;
    using SyreBex.Common.Enum;
    using SyreBex.Interface;
    using SyreBex.Service;
    using SyreBex.Global;
    using SyreBex.Utils.Extensions;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using SyreBex.Utils;
    using SyreBex.Common.Enum;
    using SyreBex.Model;
    using System.Threading;
    using System.Diagnostics;
    using SyreBex.ViewModel;
    using SyreBex.Utils.Helpers;
    using System.Windows.Media;
    using SyreBex.Service.OperationLog;
    using System.Windows.Media.Imaging;
    using Application = System.Windows.Application;
    using SyreBex.Service.Static;
    using SyreBex.Common.Mvvm;
    using SyreBex.Service.Sync;
    using System.Timers;

    public partial class NotifyIconWindow : BaseWindow, IMenuAction
    {
        private NotifyIconViewModel _notifyIconViewModel;
        public System.Windows.Forms.NotifyIcon notifyIcon;
        /// <summary>
        /// One tray icon per UserState value, keyed by the enum name; filled once in InitTrayMenu.
        /// </summary>
        private Dictionary<string, System.Drawing.Icon> dicIcons;
        /// <summary>
        /// The state whose icon is currently shown; LoadNotifyIcon compares against it so the icon
        /// is only reassigned on a change.
        /// </summary>
        private UserState currentUserState;

        /// <summary>
        /// 设置窗口
        /// </summary>
        public SetUpWindow setUpWindow;

        /// <summary>
        /// Public, so any code holding this window can serialize against the double-click handler.
        /// </summary>
        public readonly object lock_object = new object();
        //退出登陆信号机
        public  Action<bool> MainConfirmLogout;
        /// <summary>
        /// Cached so ShowAboutWindow and ShowProblemFeedbackWindow reuse an open window;
        /// ControlShowSingleWindow replaces them with fresh instances once they are no longer
        /// visible.
        /// </summary>
        private AboutWindow aboutWindow = null;
        private ProblemFeedbackWindow problemFeedbackWindow = null;
        public NotifyIconWindow()
        {
            InitializeComponent();
            // Runs before the view model exists; it only builds the tray icon, so it does not
            // depend on the DataContext.
            InitTrayMenu();
            _notifyIconViewModel = new NotifyIconViewModel();
            this.DataContext = _notifyIconViewModel;
            //这是设置一个action，在_notifyIconViewModel中进行回调执行，点击后打开SetupWindow
            _notifyIconViewModel.ShowSetUpWindow += ShowSetUpWindow;
            _notifyIconViewModel.ShowTransferWindow += ShowTransferWindow;
            _notifyIconViewModel.AccessPortal += AccessPortal;
            _notifyIconViewModel.ActiveWindow += ActiveWindow;
            // Registers this window as the application's menu-action target, so the most recently
            // constructed instance is the one used.
            AppManager.Instance.MenuAction = this;
        }

        /// <summary>
        /// 从主窗体添加传过来的LogOut Action
        /// </summary>
        /// <param name="LogInOrOut"></param>
        public void LoadLogInOrOut(Action<bool> LogInOrOut)
        {
            // Handlers are combined with +=, so calling this twice with the same delegate makes it
            // run twice.
            _notifyIconViewModel.LogInOrOut += LogInOrOut;
        }

        /// <summary>
        /// 从静态类ShareData中取出UserInfo,当UserInfo的AT和UserId都为空时，new一个新的。为_notifyIconViewModel赋值
        /// </summary>
        public void LoadUserInfo()
        {
            // The reset happens only when UserInfo exists with both AT and UserId null; a null
            // UserInfo is passed to the view model unchanged.
            if (ShareData.UserInfo != null && ShareData.UserInfo.AT == null && ShareData.UserInfo.UserId == null) ShareData.UserInfo = new UserInfoModel();
            _notifyIconViewModel.MainUserInfo = ShareData.UserInfo;
        }

        //托盘菜单中 "main窗口打开" 对应的方法  调用App.ActiveWindow();方法
        private void ActiveWindow()
        {
            App.ActiveWindow();
        }

        /// <summary>
        /// 回调AppShell中的ShutDownApp
        /// </summary>
        /// <param name="action"></param>
        public void LoadExitApplication(Action action)
        {
            _notifyIconViewModel.ExitApplication += action;
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="action"></param>
        public void RemoveAction(Action action)
        {
            _notifyIconViewModel.ExitApplication -= action;
        }

        public void Copy(NotifyIconWindow notificationWindow)
        {
            // Transfers the callbacks of another instance's view model onto this one. User info is
            // not copied but reloaded from ShareData.
            NotifyIconViewModel model = (NotifyIconViewModel)notificationWindow.DataContext;
            if (model != null)
            {
                this.LoadUserInfo();
                this.LoadLogInOrOut(model.LogInOrOut);
                this.LoadExitApplication(model.ExitApplication);
            }
        }

        /// <summary>
        /// 托盘区域的操作，主要是初始化托盘菜单
        /// </summary>
        private void InitTrayMenu()
        {
            this.notifyIcon = new System.Windows.Forms.NotifyIcon()
            {
                Text = this.FindResource("MainWindow_Title") as string,
                Visible = true,
                ContextMenu = new System.Windows.Forms.ContextMenu()//菜单栏
            };
            this.notifyIcon.MouseMove += NotifyIcon_MouseMove;
            this.notifyIcon.DoubleClick += NotifyIcon1_DoubleClick;
            this.notifyIcon.Click += NotifyIcon1_Click;
            dicIcons = new Dictionary<string, System.Drawing.Icon>();
            // Each UserState name must match a resource key holding a BitmapImage whose UriSource
            // points at an application resource stream; that stream is turned into a Windows Forms
            // Icon.
            foreach (var item in Enum.GetValues(typeof(UserState)))
            {
                if (!dicIcons.ContainsKey(item.ToString()))
                {
                    var obj = this.FindResource(item.ToString()) as BitmapImage;
                    dicIcons.Add(item.ToString(), new System.Drawing.Icon(Application.GetResourceStream(obj.UriSource).Stream));
                }
            }
            // Starts offline; LoadNotifyIcon moves it to another state later.
            currentUserState = UserState.Offline;
            this.notifyIcon.Icon = dicIcons[currentUserState.ToString()];
        }

        private void NotifyIcon_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Reread on every mouse move, so the tooltip follows a changed resource, for example a
            // language switch.
            this.notifyIcon.Text = this.FindResource("MainWindow_Title") as string;
        }

        /// <summary>
        /// 显示提示
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="message">提示信息</param>
        /// <param name="tipIcon">图标</param>
        /// <param name="time">提示框显示超时时间，默认3000毫秒</param>
        public void ShowMessage(string title, string message, System.Windows.Forms.ToolTipIcon tipIcon = System.Windows.Forms.ToolTipIcon.None,
            int time = 3000)
        {
            // time is in milliseconds and is passed straight to the balloon tip.
            this.notifyIcon.ShowBalloonTip(time, title, message, tipIcon);
        }

        /// <summary>
        /// 加载图标
        /// </summary>
        public void LoadNotifyIcon()
        {
            try
            {
                if (dicIcons != null)
                {
                    // Later checks override earlier ones. Offline is the default, Online applies
                    // when logged in and not offline, Full applies during an upload/download sync
                    // or drive sync, and Syncing applies when transfer tasks exist. For example, a
                    // logged-in user who is uploading and has transfer tasks gets Syncing.
                    var notifyIconId = UserState.Offline;
                    if (!DataTimingCheck.IsOffLine)
                    {
                        //如果处于登录状态
                        if (ShareData.UserInfo != null && ShareData.UserInfo.AT != null)
                        {
                            notifyIconId = UserState.Online;
                            if ((SyncHelper.SyncStatus == SyncStatus.downloading || SyncHelper.SyncStatus == SyncStatus.uploading) || ShareData.IsDriveSyncing)
                            {
                                notifyIconId = UserState.Full;
                            }
                            if (ShareData.HasTransferTasks || ShareData.IsDriveTransfering)
                            {
                                notifyIconId = UserState.Syncing;
                            }

                        }
                    }
                    if (dicIcons.ContainsKey(notifyIconId.ToString()))
                    {
                        // Skips reassigning when the state is unchanged, so repeated calls leave
                        // the tray icon alone.
                        if (currentUserState != notifyIconId)
                        {
                            currentUserState = notifyIconId;
                            this.notifyIcon.Icon = dicIcons[currentUserState.ToString()];
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // On any failure the error is logged and the previous icon stays.
                LogHelper.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 托盘区域的点击事件
        /// </summary>
        private void NotifyIcon1_Click(object sender, EventArgs e)
        {
            /* 右击可以使事件传到这 */
            System.Windows.Forms.MouseEventArgs args = e as System.Windows.Forms.MouseEventArgs;
            // Click fires for every button, so only right-clicks open the menu; double-clicks are
            // handled separately.
            if (args != null && args.Button == System.Windows.Forms.MouseButtons.Right)
            {

                // While a waiting window is shown, the menu is not opened at all.
                if (ShareData.hasWaitingWindow) return;
                //主窗口为MainWindow时显示我的账户菜单，否则隐藏
                if (Application.Current.MainWindow is MainWindow)
                {
                    this.MenuItemMyGalvoRioAccount.Visibility = Visibility.Visible;
                }
                else //（NotifyIconWindow）
                {
                    this.MenuItemMyGalvoRioAccount.Visibility = Visibility.Collapsed;
                }

                // Headers are reloaded from resources on each opening, so they reflect the current
                // language.
                this.ContextMenu.IsOpen = true;
                this.MenuItemDownload.Header = this.FindResource("MainWindowMenu_DownloadNotify").ToString();//下载列表
                this.MenuItemSetUp.Header = this.FindResource("MainWindowMenu_SetUp").ToString();
                this.MenuItemHelp.Header = this.FindResource("Help").ToString();
                this.MenuItemAboutWindow_Title.Header = this.FindResource("AboutWindow_Title").ToString();
                this.MenuItemOnlineHelp.Header = this.FindResource("MainWindowMenuItem_OnlineHelp").ToString();
                this.MenuItemProblemFeedbackWindow_Title.Header = this.FindResource("ProblemFeedbackWindow_Title").ToString();
                this.MenuItemLogOff.Header = this.FindResource("MainWindowMenu_LogOff").ToString();
                this.MenuItemClose.Header = this.FindResource("MainWindowMenu_Close").ToString();
                this.MenuItemMyGalvoRioAccount.Header = this.FindResource("PurchaseCloudSpace").ToString();             
                this.MenuItemMyGalvoRioAccountAccessPortal.Header = this.FindResource("MainWindowMenu_AccessPortal").ToString();

                #region 用于显示<我的云服务>
                try
                {
                    //已登录时查询空间
                    if (this._notifyIconViewModel.MainUserInfo.UserName != Application.Current.FindResource("MainWindowMenu_Login") as string)
                    {
                        // Runs only when the shown user name differs from the login placeholder
                        // text. The call is not awaited, so the space check below may use values
                        // from an earlier query.
                        DataTimingCheck.QuerySpaceAsync(true, false);
                    }
                    //付费标志显示
                    if (ShareData.UserSpaceFromServer.allStorage - ShareData.UserSpaceFromServer.usedSpace < 10 * 1024 * 1024 && ShareData.UserSpaceFromServer.allStorage != 0)
                    {
                        MenuItemHeader2.Visibility = Visibility.Visible;
                        MenuItemHeader1.Visibility = Visibility.Collapsed;
                        // The "Cloud" tag is what the TextBlock mouse handlers test before showing
                        // the popup.
                        MenuItemMyGalvoRioAccount.Tag = "Cloud"; //.Tag改为Cloud
                    }
                    else
                    {
                        MenuItemHeader2.Visibility = Visibility.Collapsed;
                        MenuItemHeader1.Visibility = Visibility.Visible;
                        MenuItemMyGalvoRioAccount.Tag = null;
                    }
                    _notifyIconViewModel.CloudFullStr =  Application.Current.FindResource("CloudStorageFull").ToString(); //云盘空间将满
                    // The popup's horizontal offset depends on the UI language: -78 for zh-CN and
                    // -100 for everything else.
                    if (ShareData.UserPropertiesShow.Language == "zh-CN")
                    {
                        _notifyIconViewModel.CloudFullToastHorizontalOffsetDou = -78;
                    }
                    else
                    {
                        _notifyIconViewModel.CloudFullToastHorizontalOffsetDou = -100;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog("NotifyIcon1_Click" + ex.Message);
                }
                #endregion 

            }
        }

        /// <summary>
        /// 托盘区域的双击事件
        /// </summary>
        private void NotifyIcon1_DoubleClick(object sender, EventArgs e)
        {
            // Held while logging and activating the main window.
            lock (lock_object)
            {
                BiLogManager.Instance.OperateLog(UpLogType.LogWindow, "the app window is restored by icon");
                LogHelper.WriteTraceLog("[NotifyIconWindow][NotifyIcon1_DoubleClick] the app window is restored by icon");
                this.ActiveWindow();
            }
        }

        /// <summary>
        /// 显示同步设置页面
        /// </summary>
        public void ShowSetUpWindow()
        {
            BiLogManager.Instance.OperateLog(UpLogType.ManagerLog);
            // An existing settings window that is not active, still attached to a presentation
            // source, and reached before sync migration and sync-disk opening are done is shown
            // again as a dialog owned by the main window, and the method returns.
            if (!ShareData.hasSyncMigrateDone && setUpWindow != null && setUpWindow.IsActive == false && PresentationSource.FromVisual(setUpWindow) != null)
            {
                if (!ShareData.hasOpenSyncDiskDone)
                {
                    setUpWindow.Activate();
                    setUpWindow.Owner = Application.Current.MainWindow;
                    setUpWindow.WindowState = WindowState.Normal;
                    setUpWindow.ShowDialog();
                    return;
                }
            }

            //如果窗口没有打开过，则new一个新的setUpWindow
            if (setUpWindow == null || !setUpWindow.IsVisible)
            {
                AppManager.Instance.App?.ShowMask(true);
                ShareData.hasCaculatedDone = false;
                ShareData.HasSpecialFolderCaculated = true;
                setUpWindow = new SetUpWindow();
                // The settings window raises pauseMainTasks from its close button; see
                // SetUpWindow_pauseMainTasks.
                setUpWindow.pauseMainTasks += SetUpWindow_pauseMainTasks;//设置好关闭按钮的动作


                if (ShareData.HasTransferTasks)
                {
                    setUpWindow.HasTasks = true;
                }

                App.ActiveWindow();
                // When this tray window is itself the main window there is no suitable owner, so
                // the dialog is centered on screen and given a taskbar entry.
                if (Application.Current.MainWindow is NotifyIconWindow)
                {
                    setUpWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    setUpWindow.ShowInTaskbar = true;
                }
                else
                    setUpWindow.Owner = Application.Current.MainWindow;

                // Blocks until the dialog closes; only an explicit false result is logged as a
                // cancel, while true or null is not logged.
                bool? SetUpWindowDialog = setUpWindow.ShowDialog();

                if (SetUpWindowDialog.HasValue && !SetUpWindowDialog.Value)
                {
                    OperationLogManger.Instance.OperateSwitchModuleLog(OperateSwitchModuleEventType.SettingPage, OperateType.Cancel, null);
                }
            }
            else
            {
                // A visible but inactive settings window is left as it is; only an already active
                // one is reactivated and restored.
                if (!setUpWindow.IsActive)
                {
                    return;
                }
                else
                {
                    setUpWindow.Activate();
                    setUpWindow.WindowState = WindowState.Normal;
                }
            }

        }

        private bool CheckIsActive()
        {
            bool result = false;
            // Returns true if any visible SyncFolderCheckWindow is among the application's
            // windows.
            foreach (Window item in Application.Current.Windows)
            {
                if (item is SyncFolderCheckWindow)
                {
                    if (item.IsVisible)
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 显示传输列表窗口
        /// </summary>
        public void ShowTransferWindow()
        {
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.TransferList, OperateType.Internet, 1);
            App.ActiveTransferWindow();
            OperationLogManger.Instance.OperateSwitchModuleLog(OperateSwitchModuleEventType.TransferPage, OperateType.Cancel, null);
        }

        /// <summary>
        /// 同步设置弹框，关闭按钮附带动作：暂停任务
        /// </summary>
        private async void SetUpWindow_pauseMainTasks()
        {
            var name = this.FindResource("UpdateCheckTasks_Notice") as string;
            var btnOkContent = this.FindResource("Button_Confirm") as string;
            var btnCancelContent = this.FindResource("Button_Cancel") as string;
            // Only on OK are the transfer window's tasks failed with (true, true), awaited, and
            // followed by the ContinueUpdateCommand message; Cancel does nothing.
            var boxResult = MessageBoxHelper.MessageOKCancel(this, name, btnOkContent, btnCancelContent);
            if (boxResult == MessageBoxResult.OK)
            {
                if (App._transferWindow != null)
                {
                   await App._transferWindow.Failure(true, true);
                }

                Messenger.Instance().Notify("ContinueUpdateCommand");
            }
        }

        public void AccessPortal()
        {
            OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.Cloudhomeblank, OperateType.Internet, InterfaceDescription.PortalUrl, 1);
            // Opens the portal URL with the system's default handler after logging the page
            // switch.
            Process.Start(InterfaceDescription.PortalUrl);
        }
        private void ControlShowSingleWindow(Window targetWindow)
        {
            // A WPF window that has been closed cannot be shown again, so a non-visible About or
            // Feedback window is replaced by a new instance and the cached field is updated; a
            // visible one is only activated and restored.
            if (targetWindow == null || !targetWindow.IsVisible)
            {
                if (targetWindow.GetType() == typeof(AboutWindow))
                {
                    targetWindow = new AboutWindow();
                    aboutWindow = targetWindow as AboutWindow;
                }
                if (targetWindow.GetType() == typeof(ProblemFeedbackWindow))
                {
                    targetWindow = new ProblemFeedbackWindow();
                    problemFeedbackWindow = targetWindow as ProblemFeedbackWindow;
                }
                App.ActiveWindow();
                if (Application.Current.MainWindow is NotifyIconWindow)
                {
                    targetWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    targetWindow.ShowInTaskbar = true;
                }
                else
                    targetWindow.Owner = Application.Current.MainWindow;

                targetWindow.ShowDialog();
            }
            else
            {
                targetWindow.Activate();
                targetWindow.WindowState = WindowState.Normal;
            }
        }

        public void ShowAboutWindow()
        {
            // Creates the window on first use; reuse and replacement are decided in
            // ControlShowSingleWindow.
            if (aboutWindow == null) aboutWindow = new AboutWindow();
            ControlShowSingleWindow(aboutWindow);
            OperationLogManger.Instance.OperateSwitchModuleLog(OperateSwitchModuleEventType.AboutPage, OperateType.Cancel, null);

        }

        public void ShowProblemFeedbackWindow()
        {
            if (problemFeedbackWindow == null) problemFeedbackWindow = new ProblemFeedbackWindow();
            ControlShowSingleWindow(problemFeedbackWindow);
            OperationLogManger.Instance.OperateSwitchModuleLog(OperateSwitchModuleEventType.FeedbackPage, OperateType.Cancel, null);
        }

        /// <summary>
        /// 只有开启该窗口时才会弹出提示栏
        /// </summary>
        private void TextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            if (this.MenuItemMyGalvoRioAccount.Tag == null)
            {
                return;
            }

            // Setting false then true guarantees a change, so the bound popup reopens even when it
            // was already marked visible.
            if (this.MenuItemMyGalvoRioAccount.Tag.ToString() == "Cloud")
            {
                _notifyIconViewModel.PopupVisible = false;
                _notifyIconViewModel.PopupVisible = true;
            }
        }

        /// <summary>
        /// 使显示出来的提示栏持续0.5秒
        /// </summary>
        private void TextBlock_MouseLeave(object sender, MouseEventArgs e)
        {
            if (this.MenuItemMyGalvoRioAccount.Tag == null)
            {
                return;
            }

            if (this.MenuItemMyGalvoRioAccount.Tag.ToString() == "Cloud")
            {
                // Blocks the calling thread for 500 ms before hiding the popup, which keeps it on
                // screen for that long after the pointer leaves.
                Thread.Sleep(500);
                _notifyIconViewModel.PopupVisible = false;
            }
        }
    }
}
