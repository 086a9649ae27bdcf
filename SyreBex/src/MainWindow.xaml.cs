/*
 * Main client window that switches one content area between a home module panel, an embedded web
 * portal and a natively loaded plugin module, and drives the client's exit, logout and restart
 * flows. The constructor connects view-model actions, named Messenger commands and system events
 * to handlers here, and the one-time Loaded handler then starts login initialization, disk-space
 * checks and the shortcut prompt. Page switching records ShareData.CurrentPageType and
 * OriginalPageType, so a failed plugin load can fall back to the previous page. Exit, forced exit
 * and logout each end by awaiting CloseTasks and then ending the process; logout also launches a
 * new copy of the executable before doing so. Single-instance dialogs (popup, waiting,
 * data-migration, update and purchase windows) are kept in fields, and their close methods set the
 * field back to null so the next open builds a new window.
 */
#region

using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SyreBex.Common.EventParameter;
using SyreBex.Common.Mvvm;
using SyreBex.Controls;
using SyreBex.Interface;
using SyreBex.Service.SyncCommunicate;
using SyreBex.Service.Static;
using SyreBex.Common;
using SyreBex.Common.Enum;
using SyreBex.Controls.Converters;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.ServiceModel.Others;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Model.UpdateModels;
using SyreBex.Portal.Business;
using SyreBex.Service;
using SyreBex.Service.Others;
using SyreBex.Service.OperationLog;
using SyreBex.Service.UpDownLoad;
using SyreBex.Update;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using SyreBex.ViewModel;
using SyreBex.WebBrowser;
using IWshRuntimeLibrary;
using File = System.IO.File;
using FileInfo = System.IO.FileInfo;
using MessageBox = System.Windows.MessageBox;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using SyreBex.Service.Sync;
using Microsoft.Win32;
using SyreBex.Common.VirtualizingCollection;
using System.Windows.Threading;
using SyreBex;
using SyreBex.UserControls;
#endregion

namespace SyreBex
{
    /// <summary>
    ///     MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : BaseWindow, IApp, IPopupOperate, IUpgrade
    {
        #region 变量

        /// <summary>
        /// Created in the constructor and set as DataContext; nearly every handler in this window
        /// reads or writes state through it, so it must exist before WirePortal and the event
        /// subscriptions run.
        /// </summary>
        private readonly MainWindowViewModel _viewModel;
        /// <summary>
        /// Static, so it is shared by every caller of the static ActiveOpenSyncWindow; each call
        /// replaces it with a new OpenSyncDisk instance.
        /// </summary>
        private static OpenSyncDisk _openSyncDisk;

        /// <summary>
        /// Native user32 cursor call. It is invoked with 1 when Home or Gallery is shown; user32
        /// keeps a display counter that a nonzero argument raises by one, and the cursor is visible
        /// while that counter is zero or above.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "ShowCursor", CharSet = CharSet.Auto)]
        public static extern void ShowCursor(int status);
        /// <summary>
        /// The window most recently assigned by CreatePopup. ClosePopup closes it without clearing
        /// the field; only the "Close" popup request sets it back to null.
        /// </summary>
        private System.Windows.Window _popup;
        /// <summary>
        /// Starts as a bare window with no DataContext, which is what lets the first
        /// Instance_ClearDisk call show its tip. It is later replaced by the tip window that
        /// MessageBoxHelper returns.
        /// </summary>
        private MessageBoxWindow cacheNoEnoughWindow = new MessageBoxWindow();
        /// <summary>
        /// Set by every SizeChanged. The LocationChanged that follows a resize sees it, skips its
        /// own screen check once and clears it, so a resize is not checked twice.
        /// </summary>
        private bool isSizeChanged = false;
        /// <summary>
        /// The last plugin that LoadNativeModule created successfully. Switching back to Gallery
        /// reuses it while gdModule still holds its control.
        /// </summary>
        private IPlugin _currentPlugin;
        /// <summary>
        /// Stored by ChangeUser. The value "protalTask" makes MainLogOutRestartClientAsync pass the
        /// pending task data to the restarted process; any other value restarts with "OnlyRestart".
        /// </summary>
        private string _changeType = string.Empty;
        /// <summary>
        /// While false, closing the window only hides it to the tray (BaseWindow_Closing cancels
        /// the close). ApplicationExitSet sets it true so a later close goes through.
        /// </summary>
        private bool _comFirmClose = false;
        /// <summary>
        /// The state seen on the previous StateChanged, so a return to Normal can tell whether it
        /// came from Minimized.
        /// </summary>
        private WindowState _nowWindowState = WindowState.Normal;
        /// <summary>
        /// The one loading window shared by both OpenWaitingWindow overloads; a new one is created
        /// only while this is null, and CloseWaitingWindow resets it.
        /// </summary>
        private LoadingBoxWindow _waitingWindow = null;
        /// <summary>
        /// Same single-instance rule as _waitingWindow, managed by OpenDataMigratingWindow and
        /// CloseDataMigratingWindow.
        /// </summary>
        private DataMigratingWindow _dataMigratingWindow = null;
        /// <summary>
        /// Non-null while a reminder window exists; ShowUpdateReminderWindow then activates its
        /// download window instead of opening a second reminder. ResetUpdateReminderWindow clears
        /// it.
        /// </summary>
        private UpdateReminderWindow updateReminderWindow = null;
        /// <summary>
        /// Created once and reused by ShowUpdateDownLoadWindow on every later call.
        /// </summary>
        private UpdateDownloadWindow updateDownloadWindow = null;
        #endregion
        #region 实例化

        public MainWindow()
        {
            // The begin-trace here pairs with the end-trace written at the end of
            // BaseWindow_Loaded, so the logged span covers construction through loading.
            LogHelper.WriteBeginTraceLog(ModuleType.Syrebex, UpLogType.OperateBi,
                this.GetType().Name, "MainWindow", "MainWindow Load Start");
			// VirtualizationManager is process-wide, so only the first window to get here installs
			// the UI-thread runner and starts a background DispatcherTimer that calls
			// ProcessActions every 10 ms for as long as the dispatcher runs.
			if (!VirtualizationManager.IsInitialized)
            {
				// Queued virtualization actions are run synchronously on the application's
				// dispatcher, so the calling thread waits for each one.
				VirtualizationManager.Instance.UiThreadExcecuteAction = a => Application.Current.Dispatcher.Invoke(a);
				//Needed for commands with DelaySyncDependentAction == true, like MoveNext and MovePrevious to be processed
				new DispatcherTimer(TimeSpan.FromMilliseconds(10), DispatcherPriority.Background, (a, d) => { VirtualizationManager.Instance.ProcessActions(); }, Dispatcher).Start();
            }
            // Must come before the wiring below, because WirePortal, mainModulesUI,
            // uploadingManagerControl and portal are named elements that exist only after
            // InitializeComponent.
            InitializeComponent();
			// Other code reaches the space-refresh service and the upgrade UI through AppManager,
			// so these are registered before any of it can run.
			AppManager.Instance.QuerySpace = RefaceSpace.Instance;
			AppManager.Instance.Upgrade = this;
            // The view model is built after InitializeComponent and before WirePortal, which reads
            // _viewModel.PortalViewModel and its requests.
            _viewModel = new MainWindowViewModel();
            DataContext = _viewModel;
            WirePortal();
            _viewModel.ConfirmLogOut += MainConfirmLogout;
            _viewModel.LogOut += MainLogOut;
            _viewModel.ActiveOpenSyncDiskWindowAction += _viewModel_ActiveOpenSyncDiskWindowAction;
            _viewModel.ShowTransferWindowAction += _viewModel_ShowTransferWindowAction;
            _viewModel.PauseTasksNotificationEnabledAction += _viewModel_PauseTasksNotificationEnabledAction;
            _viewModel.ShowSetupWindowAction += _viewModel_ShowSetupWindowAction;
            _viewModel.ShowExportFolderBrowserDialogAction += _viewModel_ShowExportFolderBrowserDialogAction;
            _viewModel.ExportLoadingAction += _viewModel_ExportLoadingAction;
            // The same handler is subscribed to both the main view model and the index-control
            // view model, so a page-change request from either one ends in
            // MainWindowIndexControlViewModel_ChangeModulesAction.
            _viewModel.ChangeModulesAction += MainWindowIndexControlViewModel_ChangeModulesAction;
            _viewModel.MainWindowIndexControlViewModel.ChangeModulesAction += MainWindowIndexControlViewModel_ChangeModulesAction;
            _viewModel.MainWindowIndexControlViewModel.HideModuleItemloadingAction += MainWindowIndexControlViewModel_HideModuleItemloadingAction;
            // Subscribed straight to the control's method, so the index view model can recolor the
            // module panel's gradient without going through this window.
            _viewModel.MainWindowIndexControlViewModel.ChangeGradientStopColorAction += mainModulesUI.ChangeGradientStopColor;
            _viewModel.WebModulesLoadedAction += _viewModel_WebModulesLoadedAction;
            _viewModel.StopTaskShowMessageWindowAction += _viewModel_StopTaskShowMessageWindowAction;
            _viewModel.LogOutHasTransferTaskAction += _viewModel_LogOutHasTransferTaskAction;
            _viewModel.MainWindowIndexControlViewModel.RetryGetUserInfo += MainWindowIndexControlViewModel_RetryGetUserInfo;
            // GetAlbumsStatus.ShowAlbumDeleteInfo is a static event, so this window stays
            // subscribed to it for the rest of the process.
            GetAlbumsStatus.ShowAlbumDeleteInfo += ShowAlbumDeleteInfo;

            _viewModel.ActiveSyncDiskToastAction += _viewModel_ActiveSyncDiskToastAction;
            // SystemEvents.PowerModeChanged is a static event; the handler only logs sleep and
            // wake.
            SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
            AppManager.Instance.ContactsManager = _viewModel;
            AppManager.Instance.Global = _viewModel;

            // The tray notification window may not exist yet. When it does, it gets the
            // login/logout and exit callbacks, and App.Restore is called before the logout
            // confirmation is hooked up.
            if (App.notificationWindow != null)
            {
                App.notificationWindow.LoadLogInOrOut(_viewModel.On_LogInOrOut);
                App.notificationWindow.LoadExitApplication(ExitApplication);
                App.Restore();
                App.notificationWindow.MainConfirmLogout += MainConfirmLogout;
            }
            // Messenger maps command names to handlers. Other parts of the client notify by these
            // exact strings, so a renamed string silently disconnects the handler.
            Messenger.Instance().Register("ExitSetCommand", ApplicationExitSet);
            Messenger.Instance().Register("ForcedUpdateExitCommand", ForcedUpdateExit);
            Messenger.Instance().Register("MainUserInfoHeaderExitCommand", ExitApplication);
            Messenger.Instance().Register("MainUserInfoHeaderLogOutCommand", MainUserInfoHeaderLogOut);
            Messenger.Instance().Register("RefreshPortalCommand", RefreshPortal);
            Messenger.Instance().Register("OpenCloudStorageCommand", OpenCloudStorageCommand);
            AppManager.Instance.App = this;
            // The three sound commands share SoundPCCall, which forwards the call to the portal
            // only while the portal is visible.
            Messenger.Instance().Register<PCCallPortalEventArgs>("SoundPlayPCCallCommand", SoundPCCall);
            Messenger.Instance().Register<PCCallPortalEventArgs>("SoundPausePCCallCommand", SoundPCCall);
            Messenger.Instance().Register<PCCallPortalEventArgs>("SoundEndPCCallCommand", SoundPCCall);
            // Transfer completion uses its own handler because it must reach the portal even when
            // the portal is not visible.
            Messenger.Instance().Register<PCCallPortalEventArgs>("TransferCompletePCCallCommand", TransferCompletePCCall);
            Messenger.Instance().Register("ResetUpdateReminderWindow", ResetUpdateReminderWindow);
            Messenger.Instance().Register("OpenSyncDiskGuideFromCollectionCommand", OpenCloudDiskGuideFromCollection);
            Messenger.Instance().Register("OpenPurchaseSpaceWindow", ShowPurchaseSpaceWindow);
            Messenger.Instance().Register("ResetPurchaseSpaceWindow", ResetPurchaseSpaceWindow);
            // TryFindResource returns null for a missing key, and the null-conditional then leaves
            // CloudDiskPath null instead of throwing.
            ShareData.CloudDiskPath =TryFindResource("CloudDiskPath")?.ToString();
            // BaseWindow_Loaded removes itself when it runs, so the login work it starts happens
            // only once.
            Loaded += BaseWindow_Loaded;
            // The home module UI shows first; the portal becomes visible only once a web page is
            // chosen.
            portal.Visibility = Visibility.Collapsed;
            SyncUploadFiles.Instance.ClearDisk += Instance_ClearDisk;
            SetMainWindowTitleLeftBackground(PageType.Home);
            Service.Static.SetNotice.GetPush();
            // The upload expander only logs on expand and collapse; its layout is handled by the
            // control itself.
            uploadingManagerControl.UploadExpander.Expanded += UploadExpander_Expanded;
            uploadingManagerControl.UploadExpander.Collapsed += UploadExpander_Collapsed;
            // Later code reaches this window through Application.Current.MainWindow (dialog
            // owners, the owned-window checks, space warnings), so it is set last, once the window
            // is fully wired.
            Application.Current.MainWindow = this;
        }

        /// <summary>
        /// The portal's events go to the view models' commands; their requests come back here.
        /// </summary>
        private void WirePortal()
        {
            // The local copy lets the lambdas below call PortalViewModel without reading
            // _viewModel again on each event.
            PortalControlViewModel portalViewModel = _viewModel.PortalViewModel;
            // Each portal event runs the matching view-model command with the event args as its
            // parameter; CanExecute is not consulted.
            portal.PortalCallPC += (sender, e) => portalViewModel.PortalCallPCCommand.Execute(e);
            portal.Navigating += (sender, e) => _viewModel.NavigatingCommand.Execute(e);
            portal.Navigated += (sender, e) => _viewModel.NavigatedCommand.Execute(e);
            portal.Error += (sender, e) => _viewModel.NavigateErrorCommand.Execute(e);
            portal.Logout += (sender, e) => _viewModel.LogoutCommand.Execute(e);
            portal.DownloadBegin += (sender, e) => _viewModel.WebDownLoadBeginCommand.Execute(e);
            portal.DownLoaded += (sender, e) => _viewModel.WebDownLoadCompletedCommand.Execute(e);
            portal.DownloadError += (sender, e) => _viewModel.WebDownLoadErrorCommand.Execute(e);
            // The view model names the script target with Context.ModuleType, Method and
            // Parameter. A Parameter that is not an object[] reaches the script call as null.
            portalViewModel.PCCallPortalRequest.Raised += (sender, e) =>
                portal.ExecuteScriptAsync(e.Context.ModuleType.ToString(), e.Context.Method, e.Context.Parameter as object[]);
            // Only "RefreshUrl" and "ReLogin" are handled; any other method name is ignored.
            // "RefreshUrl" expects an object[] whose first item is the URL string.
            portalViewModel.BrowserRequest.Raised += (sender, e) =>
            {
                if (e.Context.Method == "RefreshUrl")
                {
                    portal.RefreshUrl(((object[])e.Context.Parameter)[0] as string);
                }
                else if (e.Context.Method == "ReLogin")
                {
                    portal.ReLogin(null);
                }
            };
            // Both methods expect Parameter to be an object[] whose first item is a string;
            // RefreshPortal raises "InitLanguage" this way with the lower-cased language name.
            _viewModel.RefreshRequest.Raised += (sender, e) =>
            {
                string parameter = ((object[])e.Context.Parameter)[0] as string;
                if (e.Context.Method == "Refresh")
                {
                    portal.Refresh(parameter);
                }
                else if (e.Context.Method == "InitLanguage")
                {
                    portal.InitLanguage(parameter);
                }
            };
            // Popup requests use a named handler because they branch on several method names.
            _viewModel.PopupRequest.Raised += ViewModel_PopupRequest;
        }

        /// <summary>
        /// The main view model's popups: the sign-in-again prompt (MessageBox, with the message key),
        /// the load error (PopupWindow), and the portal download's progress and result
        /// (Loading, Close, then Completed or Error).
        /// </summary>
        private void ViewModel_PopupRequest(object sender, InteractionRequestedEventArgs e)
        {
            // Null when Parameter is not an object[]; only the "MessageBox" and "Completed" cases
            // read it.
            object[] parameter = e.Context.Parameter as object[];
            switch (e.Context.Method)
            {
                case "MessageBox":
                    // parameter[0] is the resource key of the message text that the ReLogin popup
                    // looks up.
                    CreatePopup(PopupType.PopupEnum.ReLogin, parameter);
                    break;
                case "PopupWindow":
                    CreatePopup(PopupType.PopupEnum.LoadError);
                    break;
                case "Loading":
                    // Any earlier popup is closed first. The wait box is shown with Show, not
                    // ShowDialog, so this handler returns and the download keeps running under it.
                    ClosePopup();
                    CreatePopup(PopupType.PopupEnum.WaitBox).Show();
                    break;
                case "Close":
                    // The popup is closed and forgotten, then Callback lets the requester
                    // continue, for example to raise "Completed" or "Error" next.
                    ClosePopup();
                    _popup = null;
                    e.Callback();
                    break;
                case "Completed":
                    // parameter[0] must be the saved file's path; CreatePopup shows it and reads
                    // the file's size for logging. ShowDialog blocks until the user closes the
                    // tip.
                    CreatePopup(PopupType.PopupEnum.TipsSucess, parameter).ShowDialog();
                    break;
                case "Error":
                    CreatePopup(PopupType.PopupEnum.TipsFailed).ShowDialog();
                    break;
            }
        }

        private void OpenCloudDiskGuideFromCollection()
        {
	        // The guide opens only once: the flag must still be 0, the sync switch off and the
	        // sync-disk tab shown. The flag is set to 1 in memory and the database write is
	        // started without waiting, before the guide opens.
	        if (ShareData.UserPropertiesShow.IsFirstEnterCloudView == 0 && !ShareData.UserPropertiesShow.IsSyncSwitchOpen && ShareData.UserPropertiesShow.IsSyncDiskTabShow)
	        {
		        ShareData.UserPropertiesShow.IsFirstEnterCloudView = 1;
		        //更新用户表
		        SQLiteDBHelper.Instance.ExecuteNonQueryAsync(
			        string.Format(
				        "Update UserProperties Set Value='{0}' where Key='{1}';",
				        ShareData.UserPropertiesShow.IsFirstEnterCloudView, "IsFirstEnterCloudView"));

		        OpenCloudDiskGuide();
	        }
        }

        /// <summary>
        /// The toast is created and shown from a queued dispatcher callback, and its Owner is set
        /// after Show.
        /// </summary>
        private void _viewModel_ActiveSyncDiskToastAction()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var toastPrompt = new ToastPrompt();
                toastPrompt.Activate();
                toastPrompt.Show();
                toastPrompt.Owner = Application.Current.MainWindow;
            }));


        }

        /// <summary>
        /// Logout is logged first. A hidden window is brought back so the confirmation has a
        /// visible owner.
        /// </summary>
        private void _viewModel_LogOutHasTransferTaskAction()
        {
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.TRA_LOGOUT, OperateType.Button, 1);
            if (Visibility==Visibility.Hidden)
            {
                App.ActiveWindow();
            }
			MessageBoxResult boxResult = MessageBoxHelper.MessageOKCancelRedButton
					(
						this,
                        ShareData.LoginOutPrompt.Text,
                        ShareData.LoginOutPrompt.Caption,
                        ShareData.LoginOutPrompt.BtnOkContent,
                        ShareData.LoginOutPrompt.BtnCancelContent,
						Visibility.Hidden,
                        Visibility.Collapsed,
                       SyreBex.Common.Enum.MessageBoxStyle.Normal
                        );
                // OK passes true, which makes MainConfirmLogout log out; any other result passes
                // false, which does nothing.
                MainConfirmLogout(boxResult == MessageBoxResult.OK);
        }

        /// <summary>
        /// async void: awaiting the DispatcherOperation only waits for the queued callback; callers
        /// of the action do not wait.
        /// </summary>
        private async void _viewModel_ActiveOpenSyncDiskWindowAction()
        {
            // The page type is set to CloudView before the window opens, so code that reads it
            // while the dialog is up already sees the cloud page.
            await Dispatcher.BeginInvoke(new Action(() =>
            {
                ShareData.CurrentPageType = PageType.CloudView;
                ActiveOpenSyncWindow();
                _viewModel.MainWindowIndexControlViewModel.HideModuleItemloading();
            }));
        }

        /// <summary>
        /// A new OpenSyncDisk is built on every call and shown modally, parented to the main
        /// window.
        /// </summary>
        public static void ActiveOpenSyncWindow()
        {
            _openSyncDisk = new OpenSyncDisk();
            _openSyncDisk.ShowInTaskbar = false;
            App.ActiveWindow();
            // If the constructor leaves Owner unset, it becomes the main window. Otherwise the
            // window is centered over its owner by hand.
            if (_openSyncDisk.Owner == null)
                _openSyncDisk.Owner = Application.Current.MainWindow;
            else
            {
                // Maximized owner: the window is centered in the owner's size without adding
                // Left/Top. Example: ActualWidth 1920 and window width 600 give Left = 960 - 300 =
                // 660.
                if (_openSyncDisk.Owner.WindowState == WindowState.Maximized)
                {
                    _openSyncDisk.Left = _openSyncDisk.Owner.ActualWidth/2 -
                                         _openSyncDisk.Width/2;
                    _openSyncDisk.Top = _openSyncDisk.Owner.ActualHeight/2 -
                                        _openSyncDisk.Height/2;
                }
                else
                {
                    // Normal owner: the owner's offset is added. Example: owner Left 100,
                    // ActualWidth 1000, window width 600 give Left = 100 + 500 - 300 = 300.
                    _openSyncDisk.Left = _openSyncDisk.Owner.Left +
                                         _openSyncDisk.Owner.ActualWidth/2 - _openSyncDisk.Width/2;
                    _openSyncDisk.Top = _openSyncDisk.Owner.Top +
                                        _openSyncDisk.Owner.ActualHeight/2 - _openSyncDisk.Height/2;
                }
            }
            // ShowDialog blocks until the window closes, so the Activate and Topmost lines below
            // run only after that.
            _openSyncDisk.ShowDialog();
            _openSyncDisk.Activate();
            _openSyncDisk.Topmost = true;  
            _openSyncDisk.Topmost = false;  
        }
		/// <summary>
		/// 打开云盘引导页
		/// </summary>
	    private void OpenCloudDiskGuide()
	    {
			// Queued on the dispatcher, so callers return at once; the page type is set before the
			// guide window opens.
			Dispatcher.BeginInvoke(new Action(() =>
			{
				ShareData.CurrentPageType = PageType.CloudView;
				// The cloud drive guide leads on to the sync disk window (OpenSyncDisk).
				App.ActiveCloudDiskGuideWindow();
				_viewModel.MainWindowIndexControlViewModel.HideModuleItemloading();
			}));
		}

		/// <summary>
		/// The notice shows for every non-login event, and for a login event only when it is not
		/// the first login. Example: isLogin true with IsFirstLogin true shows nothing; isLogin
		/// false always shows.
		/// </summary>
		private void ShowAlbumDeleteInfo(bool isLogin)
        {
            if ((!ShareData.IsFirstLogin&&isLogin)
                ||(!isLogin))
            {
                // Raised from non-UI code, so the message box is queued onto the dispatcher.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBoxHelper.MessageNone(this, FindResource("Gallery_EnableDeleteInfo") as string,FindResource("Button_Confirm") as string, "", Visibility.Collapsed);
                }));
            }
        }

        /// <summary>
        /// Only Suspend and Resume are logged, each to both the trace log and the BI log; other
        /// power modes are ignored.
        /// </summary>
        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            if (e.Mode == PowerModes.Suspend)
            {
                LogHelper.WriteTraceLog("Computer sleep begin");
                BiLogManager.Instance.OperateLog(UpLogType.Sleep, "0", "Computer sleep begin");
            }

            if (e.Mode == PowerModes.Resume)
            {
                LogHelper.WriteTraceLog("Computer resume from sleep");
                BiLogManager.Instance.OperateLog(UpLogType.Awaken, "0", "Computer resume from sleep");
            }
        }

        /// <summary>
        /// Expand and collapse are logged as different event kinds: collapse as a button event,
        /// expand as a page switch.
        /// </summary>
        private void UploadExpander_Collapsed(object sender, RoutedEventArgs e)
        {
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.TRA_INDICATOR_UPLOAD_FOLD,OperateType.Button, 1);
        }

        private void UploadExpander_Expanded(object sender, RoutedEventArgs e)
        {
            OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.UploadMgmt, OperateType.Button, "UploadManagement", 1);
        }

		/// <summary>
		/// Restores a hidden window so the dialog has a visible owner, then shows a red-button
		/// OK/Cancel prompt and returns the user's choice unchanged.
		/// </summary>
		private MessageBoxResult LogOutChoiceDeleteLocalCache()
        {
            var content = FindResource("Prompt_LogoutText") as string;
            var caption = FindResource("Prompt_LogoutTitle") as string;
            var btnOkContent = FindResource("LogoutPrompt_OkButton") as string;
            var btnCancelContent = FindResource("Prompt_CancelButton") as string;
            if (Visibility == Visibility.Hidden)
            {
                App.ActiveWindow();
            }
            var boxResult = MessageBoxHelper.MessageOKCancelRedButton(
				this,
                content,
										  caption,
										      btnOkContent,
										      btnCancelContent, Visibility.Hidden,
                                              Visibility.Visible,
											  SyreBex.Common.Enum.MessageBoxStyle.Normal);
            return boxResult;
				}
		/// <summary>
		/// Same prompt as LogOutChoiceDeleteLocalCache; only the title and OK-button resources
		/// differ.
		/// </summary>
		private MessageBoxResult DropOutDeleteLocalCacheChoice()
		{
			var content = FindResource("Prompt_LogoutText") as string;
			var caption = FindResource("Prompt_ExitTitle") as string;
			var btnOkContent = FindResource("ExitPrompt_OkButton") as string;
			var btnCancelContent = FindResource("Prompt_CancelButton") as string;
            if (Visibility == Visibility.Hidden)
            {
                App.ActiveWindow();
            }
            var boxResult = MessageBoxHelper.MessageOKCancelRedButton(
					this,
					content,
										  caption,
										      btnOkContent,
										      btnCancelContent, Visibility.Hidden,
                                              Visibility.Visible,
											  SyreBex.Common.Enum.MessageBoxStyle.Normal);
			return boxResult;
		}
        /// <summary>
        /// Handler for SyncUploadFiles' ClearDisk. The tip is shown only when there is no earlier
        /// tip (no DataContext yet) or the earlier one was cancelled, so repeated events do not
        /// stack tips.
        /// </summary>
        private bool Instance_ClearDisk()
        {
            // RunSync runs the check and the tip on the UI thread, and the raising thread waits
            // until it finishes.
            DispatcherHelper.RunSync(new Action(() => {

                if (cacheNoEnoughWindow.DataContext == null || (cacheNoEnoughWindow.DataContext as MessageBoxWindowViewModel).Result == MessageBoxResult.Cancel)
                {
                    cacheNoEnoughWindow = MessageBoxHelper.MessageShowTips(this, FindResource("CacheNoEnough").ToString(), "", FindResource("Button_Confirm").ToString(), Visibility.Collapsed);
                }

            }));

            // The result does not depend on the user's answer; it is always true.
            return true;

        }
		/// <summary>
		/// Stops the client with isShowLogout false; nothing restarts or ends the process
		/// afterwards.
		/// </summary>
		private async void _viewModel_PauseTasksNotificationEnabledAction()
		{
			await MainLogOutStopClientAsync(false);
		}

        /// <summary>
        /// While not maximized, a resize decides whether the docked upload manager still fits on
        /// screen and swaps it with the primary popup. Maximized sizes skip the check.
        /// </summary>
        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            isSizeChanged = true;
            if (WindowState != WindowState.Maximized)
            {
                // CheckTheScreen also stores its result in UploadingManagerInScreen, which
                // SetCollectionViewPop reads later.
                if (!CheckTheScreen())
                {
                    if (_viewModel.TransferWindowViewModel.UploadTaskListViewModel.UploadingManagerVisibility)
                    {
                        _viewModel.TransferWindowViewModel.PopUpPrimaryVisibility = true;
                        _viewModel.TransferWindowViewModel.UploadTaskListViewModel.
                            UploadingManagerVisibility = false;
                    }
                }
                else
                {
                    // Back in bounds, the docked manager returns only if the popup had been
                    // standing in for it.
                    if (_viewModel.TransferWindowViewModel.PopUpPrimaryVisibility)
                    {
                        _viewModel.TransferWindowViewModel.PopUpPrimaryVisibility = false;
                        _viewModel.TransferWindowViewModel.UploadTaskListViewModel.
                            UploadingManagerVisibility = true;
                    }
                }
            }
        }

        /// <summary>
        /// The docked upload manager fits if the window's right and bottom edges lie inside the
        /// primary screen and the window is wide enough to hold it. Example: screen 1920x1080, Left
        /// 100, Top 50, window 1200x800: ToRight = 1920 - 1300 + 15.8 = 635.8, ToLeft = 1300 - 460
        /// - 15.8 = 824.2, ToBottom = 1080 - 850 = 230, all positive, so true.
        /// </summary>
        private bool CheckTheScreen()
        {
            //左上角和右下角的坐标点
            Point pToLeft = new Point(0, 0);
            // pToRight holds only the window's size; the screen position comes from adding Left
            // and Top below.
            Point pToRight = new Point(ActualWidth, ActualHeight);

            //屏幕的高度宽度
            double ToScreenHeight = SystemParameters.PrimaryScreenHeight;
            double ToScreenWidth = SystemParameters.PrimaryScreenWidth;
            //屏幕工作区的高度宽度
            double ToWorkHeight = SystemParameters.WorkArea.Size.Height;
            double ToWorkWidth = SystemParameters.WorkArea.Size.Width;

            // Subtracted in ToLeft, so the window's right edge (Left + width) must exceed this
            // constant plus 15.8 for the result to be true.
            const double UploadWidth = 415 + 45;
            //获得屏幕边距
            double ToRight = ToScreenWidth - (Left + pToRight.X) + 15.8;
            // Example: Left 0 and width 470 give 470 - 460 - 15.8 = -5.8, so the check fails even
            // though the window is on screen.
            double ToLeft = Left + pToRight.X - UploadWidth - 15.8;
            double ToBottom = ToScreenHeight - (Top + pToRight.Y);

            //判断右下角的顶点是否在屏幕以内
            if (0>=ToRight||0>=ToBottom || 0>=ToLeft)
            {
                // The stored flag is read by SetCollectionViewPop when the cloud page opens, not
                // only by the size and move handlers.
                _viewModel.TransferWindowViewModel.UploadingManagerInScreen = false;
                return false;
            }
            else
            {
                _viewModel.TransferWindowViewModel.UploadingManagerInScreen = true;
                return true;
            }
        }

        /// <summary>
        /// Runs the same fit check as a resize, but only for pure moves; a move that follows a
        /// resize is skipped because SizeChanged already checked.
        /// </summary>
        private void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            if (!isSizeChanged)
            {
                if (!CheckTheScreen())
                {
                    if (_viewModel.TransferWindowViewModel.UploadTaskListViewModel.UploadingManagerVisibility)
                    {
                        _viewModel.TransferWindowViewModel.PopUpPrimaryVisibility = true;
                        _viewModel.TransferWindowViewModel.UploadTaskListViewModel.
                            UploadingManagerVisibility = false;
                    }
                }
                else
                {
                    if (_viewModel.TransferWindowViewModel.PopUpPrimaryVisibility)
                    {
                        _viewModel.TransferWindowViewModel.PopUpPrimaryVisibility = false;
                        _viewModel.TransferWindowViewModel.UploadTaskListViewModel.
                            UploadingManagerVisibility = true;
                    }
                }
            }
            else
            {
                // Clears the flag so the next real move is checked again.
                isSizeChanged = false;
            }
        }

        /// <summary>
        /// Hides the loading indicator on every index item control found under mainModulesUI.
        /// </summary>
        private void MainWindowIndexControlViewModel_HideModuleItemloadingAction()
        {
            foreach (var item in TreeHelper.FindChildren<MainWindowIndexItemControl>(mainModulesUI))
            {
                if (item is MainWindowIndexItemControl)
                {
                    var mainWindowIndexItemControl = item as MainWindowIndexItemControl;
                    mainWindowIndexItemControl._viewModel.LoadingVisibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Called when a web module finishes loading. Gallery is sent back through the page-change
        /// handler, which returns at once if Gallery is already the current page.
        /// </summary>
        private void _viewModel_WebModulesLoadedAction(PageType pageType)
        {
            LogHelper.WriteTraceLog("[MainWindow]_viewModel_WebModulesLoadedAction:" + pageType.ToString());
            BiLogManager.Instance.OperateLog(UpLogType.BrowserOperate,
                new Dictionary<string, object> {{"msg", "_viewModel_WebModulesLoadedAction," + pageType.ToString()}}
                );
            if (PageType.Gallery.Equals(pageType))
            {
                MainWindowIndexControlViewModel_ChangeModulesAction(PageType.Gallery);
            }
            else
            {
                // CustomStatement is shown without becoming the current page, so returning from it
                // does not count as a page change.
                if (pageType!=PageType.CustomStatement)
                    ShareData.CurrentPageType = pageType;
                SetMainWindowTitleLeftBackground(pageType);
                // The upload manager or popup is shown only for CloudView; every other page hides
                // both.
                SetCollectionViewPop(pageType);
                if (!PageType.Gallery.Equals(pageType))
                {
                    // Leaving for a non-Gallery page clears the album the portal had selected in
                    // the transfer window.
                    App._transferWindow._viewModel.PortalSelectAlbumId =
                        string.Empty;
                }
            }
		}
        /// <summary>
        /// For CloudView with at least one upload task, the docked manager shows if CheckTheScreen
        /// last found room, and otherwise the popup shows; with zero tasks both flags stay as they
        /// were. Any other page hides both.
        /// </summary>
        private void SetCollectionViewPop(PageType pageType)
        {
            if (pageType.Equals(PageType.CloudView))
            {
                if (_viewModel.TransferWindowViewModel.UploadTaskListViewModel.TotalCount > 0)
                {
                    if (_viewModel.TransferWindowViewModel.UploadingManagerInScreen)
                    {
                        _viewModel.TransferWindowViewModel.UploadTaskListViewModel.UploadingManagerVisibility = true;
                        _viewModel.TransferWindowViewModel.PopUpPrimaryVisibility = false;
                    }
                    else
                    {
                        _viewModel.TransferWindowViewModel.UploadTaskListViewModel.UploadingManagerVisibility = false;
                        _viewModel.TransferWindowViewModel.PopUpPrimaryVisibility = true;
                    }
                }
            }
            else
            {
                _viewModel.TransferWindowViewModel.UploadTaskListViewModel.UploadingManagerVisibility = false;
                _viewModel.TransferWindowViewModel.PopUpPrimaryVisibility = false;
            }
        }

        #endregion;

        #region Method

        /// <summary>
        /// Loads a native module from "RalvaNia.&lt;ModuleType&gt;.dll" beside the executable.
        /// For example, Gallery loads RalvaNia.Gallery.dll and creates the type
        /// SyreBex.Gallery.MainPlugin. A missing file does nothing.
        /// </summary>
        public async void LoadNativeModule(ModuleType moduleType)
        {
            // Any failure is only logged, and the finally still hides the module loading
            // indicator, so a failed load never leaves the spinner running.
            try
            {
                var strModuleType = moduleType.ToString();
                // The path is ApplicationBase with the file name appended directly, for example
                // ApplicationBase + "RalvaNia.Gallery.dll".
                var modulePath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "RalvaNia." + strModuleType + ".dll";
                if (File.Exists(modulePath))
                {
                    // LoadFile loads the assembly from this exact path; the plugin instance is
                    // then created through a second, name-based Assembly.Load.
                    var pluginAssembly = Assembly.LoadFile(modulePath);
                    if (pluginAssembly != null)
                    {
                        // Example: ManifestModule.Name "RalvaNia.Gallery.dll" becomes
                        // "SyreBex.Gallery.dll", and the ".dll" to ".MainPlugin" replace below
                        // gives the type name.
                        var assemblyTypeName = pluginAssembly.ManifestModule.Name.Replace(@"RalvaNia", @"SyreBex");
                        // The file is loaded by path first, then loaded again by assembly name to
                        // create the plugin. The type name uses the SyreBex prefix while the
                        // file uses RalvaNia.
                        IPlugin currentPlugin = Assembly.Load(pluginAssembly.ManifestModule.Name.Replace(@".dll", "")).CreateInstance((assemblyTypeName.Replace(@".dll", @".MainPlugin"))) as IPlugin;
                        // CreateInstance returns null when the type is not found, and the as-cast
                        // gives null when the type does not implement IPlugin; both cases are
                        // logged and abandoned.
                        if (currentPlugin == null)
                        {
                            LogHelper.WriteErrorLog(@"Reflection error:" + assemblyTypeName);
                            return;
                        }
                        _currentPlugin = currentPlugin;
                        // The plugin decides whether it can open. On false the load-error popup
                        // shows and CurrentPageType goes back to OriginalPageType, which the
                        // page-change handler saved before switching.
                        var isOK = await _currentPlugin.EnterModuleHandle();
                        if (!isOK)
                        {
                            CreatePopup(PopupType.PopupEnum.LoadError);
                            ShareData.CurrentPageType = ShareData.OriginalPageType;
                            return;
                        }
                        // The portal is pointed at a blank page and hidden before the plugin's
                        // control becomes the module content, so web content stops while the
                        // native module shows.
                        portal.Refresh("about:blank");
                        portal.Visibility = Visibility.Hidden;
                        gdModule.Visibility = Visibility.Visible;
                        _viewModel.MainModuleUIVisibility = Visibility.Collapsed;
                        gdModule.Content = _currentPlugin.GetMainControl();
                        SetMainWindowTitleLeftBackground(PageType.Gallery);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged. The method is async void, so exceptions from the
                // awaited EnterModuleHandle would otherwise reach the dispatcher.
                LogHelper.WriteErrorLog(ex.Message);
            }
            finally
            {
                _viewModel.MainWindowIndexControlViewModel.HideModuleItemloading();
            }
        }

        /// <summary>
        /// 云空间是白色背景，首页和gallery是灰色渐变。通过PageType判断要显示哪一个
        /// </summary>
        /// <param name="pageType"></param>
        private void SetMainWindowTitleLeftBackground(PageType pageType)
        {
            // Home gets its gradient brush with no title divider; every other page gets white with
            // a border brush.
            if (pageType == PageType.Home)
            {
                WindowLeftTitleBrush =
                    FindResource("MainWindowLeftBackground") as SolidColorBrush;
                WindowTitleSpliterBorderBrush = null;
            }
            else
            {
                WindowLeftTitleBrush =
                    FindResource("WhiteBrush") as SolidColorBrush;
                WindowTitleSpliterBorderBrush =
                    FindResource("MainTitleBorderBrush") as SolidColorBrush;
            }
        }

        /// <summary>
        /// Public entry for other components; runs the same handler as a click on a module.
        /// </summary>
        public void ChangeModules(PageType pageType)
        {
            MainWindowIndexControlViewModel_ChangeModulesAction(pageType);
        }

        /// <summary>
        /// 主界面模块改变事件
        /// </summary>
        /// <param name="pageType">模块类型</param>
        private async void MainWindowIndexControlViewModel_ChangeModulesAction(PageType pageType)
        {
			// Sound stops on every request, even when the page does not change.
			AppManager.Instance.SoundPlayManager.End();
			// Choosing the current page again does nothing more; this also ends the Gallery loop
			// from _viewModel_WebModulesLoadedAction.
			if (ShareData.CurrentPageType == pageType)
				return;
            // CustomStatement is neither logged as a module switch nor recorded as the current
            // page, but it still reaches the portal-loading branch at the end.
            if (pageType!=PageType.CustomStatement)
            {
                // The switch is logged with the page being left; CloudView is logged as
                // "Collection".
                OperationLogManger.Instance.OperateSwitchModuleLog(OperationLogManger.GetOprLogTypeByPageType<OperateSwitchModuleEventType>(ShareData.CurrentPageType, true),
                OperateType.Button, pageType == PageType.CloudView ? "Collection" : pageType.ToString());
                // The previous page is kept so LoadNativeModule can restore it when a plugin
                // refuses to open.
                ShareData.OriginalPageType = ShareData.CurrentPageType;
                ShareData.CurrentPageType = pageType;
                // Home pulls the mask grid 32 units up; other pages keep it at zero margin.
                if (ShareData.CurrentPageType == PageType.Home)
                {
                    gridMask.Margin = new Thickness(0, -32, 0, 0); 
                }
                else
                {
                    gridMask.Margin = new Thickness(0, 0, 0, 0);
                }
                BiLogManager.Instance.OperateLog(UpLogType.BrowserOperate,
                    new Dictionary<string, object> {{"Module", pageType.ToString()}}
                    );
            }
            SetCollectionViewPop(pageType);
            // Invoke is synchronous, so the native module host is hidden before any branch below
            // shows another view.
            Dispatcher.Invoke(new Action(() =>
            {
				gdModule.Visibility = Visibility.Collapsed;
            }));
			LogHelper.WriteBeginTraceLog(ModuleType.Free, UpLogType.BrowserOperate,
					this.GetType().Name, "ChangeModulesAction", "ModuleChange:" + pageType);
			// Video playback is asked to close whenever the target is not Gallery.
			if (pageType != PageType.Gallery)
			{
                Messenger.Instance().Notify("PageChangeCloseVideo");
			}

			//首页以外停止刷新空间
			if (pageType != PageType.Home)
			{
				// The space-refresh service runs only while Home is showing; TheWnd_Activated and
				// TheWnd_Deactivated also start and stop it.
				RefaceSpace.Instance.StopReface();
			}
			else
			{
				RefaceSpace.Instance.StartReface();
			}
			// Home branch: the portal is blanked and hidden, user space is refreshed and the home
			// module UI becomes visible again.
			if (pageType == PageType.Home)
			{
                // Called with 1 on Home and on Gallery.
                ShowCursor(1);
                portal.Refresh("about:blank");
                portal.Visibility = Visibility.Hidden;
				//刷新用户状态
				_viewModel.MainWindowIndexControlViewModel.RunAsyncRefreshUserSpace();
                // The home module UI becomes visible while the portal stays hidden.
                _viewModel.MainModuleUIVisibility = Visibility.Visible;
				_viewModel.MainWindowIndexControlViewModel.HideModuleItemloading();
				SetMainWindowTitleLeftBackground(pageType);

				//判断是否已加载用户信息
				if (string.IsNullOrEmpty(ShareData.UserInfo.UserName))
				{
					// When no user name has been loaded, it is fetched on the thread pool and
					// awaited, so the rest of this handler waits without blocking the UI. Success
					// updates the name and picture on the dispatcher; a null result clears the
					// name.
					await Task.Run(() =>
					{
						try
						{
							LogHelper.WriteTraceLog(ModuleType.Free, UpLogType.BrowserOperate,
								this.GetType().Name, "ChangeModulesAction", "ReGetGOpenUser");
							BiLogManager.Instance.OperateLog(UpLogType.BrowserOperate,
                                    new Dictionary<string, object> {{"Module", pageType.ToString()}, {"UserName", "null"}});
							// A blocking service call that passes ShareData.UserInfo.AT; the
							// try/finally around it makes sure the end-trace is written whether it
							// succeeds or throws.
							var userInfo = UIDInterface.GetUserInfo(ShareData.UserInfo.AT);
							if (userInfo != null)
							{
								Dispatcher.Invoke(new Action(() =>
								{
									ShareData.UserInfo.UserName = userInfo.displayName;
									// The head picture changes only for an absolute, well-formed
									// URL; otherwise the previous picture stays.
									if (Uri.IsWellFormedUriString(userInfo.headPictureURL, UriKind.Absolute))
										ShareData.UserInfo.HeadImg = new Uri(userInfo.headPictureURL);
								}));
							}
							else
								ShareData.UserInfo.UserName = string.Empty;
						}
						catch (Exception ex)
						{
							LogHelper.WriteTraceLog(ModuleType.Free, UpLogType.BrowserOperate,
								this.GetType().Name, "ChangeModulesAction", "ReGetGOpenUser");
							BiLogManager.Instance.OperateLog(UpLogType.BrowserOperate,
                                new Dictionary<string, object> { { "Module", pageType.ToString() }, { "UserName", "null" }, {"errmsg", ex.Message} });
						}
						finally
						{
							LogHelper.WriteEndTraceLog(ModuleType.Free, UpLogType.BrowserOperate,
									this.GetType().Name, "ChangeModulesAction", "ReGetGOpenUser");
							BiLogManager.Instance.OperateLog(UpLogType.BrowserOperate,
								new Dictionary<string, object> { { "Module", pageType.ToString() }, { "UserName", ShareData.UserInfo.UserName } });
						}
					});
				}
			}
			else if (pageType == PageType.Gallery)
			{
                // Gallery branch: an already loaded Gallery plugin is shown again; otherwise the
                // plugin is loaded for the first time.
                ShowCursor(1);
				Dispatcher.Invoke(new Action(() =>
				{
                    // Reuse needs three things: module content present, a plugin present, and that
                    // plugin reporting ModuleType.Gallery.
                    if (gdModule.Content != null && _currentPlugin != null &&
                    _currentPlugin.GetModuleType() == ModuleType.Gallery)
                    {
                        portal.Refresh("about:blank");
                        portal.Visibility = Visibility.Hidden;
                        gdModule.Visibility = Visibility.Visible;
                        _viewModel.MainModuleUIVisibility = Visibility.Collapsed;
                        SetMainWindowTitleLeftBackground(PageType.Gallery);
                        var control = gdModule.Content as Control;
                        // The built-in Gallery control gets an album reload after a language
                        // change, an album-change log and list focus; any other plugin control
                        // only gets Loaded.
                        if (control is Gallery.Gallery)
                        {
                            if (ShareData.IsChangeLanguage)
                            {
                                Messenger.Instance().Notify("LoadingAlbumPageCommand");
                                
                            }
							AppManager.Instance.GalleryAlbums.OperateAlbumChangeLog(Common.Enum.OperateType.Automatic);
                            AppManager.Instance.GalleryAlbums.ListBoxFocus();
                        }
                        else
                            _currentPlugin.Loaded();
                    }
                    else
                    {
                        // First visit to the album: the device switch is set, the flag is cleared,
                        // and the database write runs synchronously before loading.
                        if (ShareData.UserPropertiesShow.IsFirstEnterAlbum == 1)
                        {
                            _viewModel.SetDeviceSwitch(pageType);
                            ShareData.UserPropertiesShow.IsFirstEnterAlbum = 0;
                            SQLiteDBHelper.Instance
                                .ExecuteNonQuery(
                                    $@"UPDATE UserProperties
                                           SET Value = '{ShareData.UserPropertiesShow.IsFirstEnterAlbum}'
                                         WHERE key = '{
                                            PropertyHelper.GetPropertyName<UserPropertiesShow>(p => p.IsFirstEnterAlbum)
                                        }';");
                        }
                        
                        // LoadNativeModule is async void, so it returns at its first await and
                        // IsChangeLanguage is reset while loading may still be in progress.
                        LoadNativeModule(ModuleType.Gallery);
                        ShareData.IsChangeLanguage = false;
                    }
                }));
                // Written after the dispatcher work above finishes, for both reuse and first load.
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.GAL_GOTO_PORENTRY, OperateType.Button, 1);
            }
            else if (pageType == PageType.CloudView)
            {
                // CloudView branch: the wait indicator shows and the browser stays hidden until
                // the page finishes loading; the upload manager and popup are both hidden.
                _viewModel.Model.ShowInterMessage = Visibility.Collapsed;
                _viewModel.Model.WaitVisibility = Visibility.Visible;
                _viewModel.Model.BrowserVisibility = Visibility.Hidden;
                _viewModel.MainModuleUIVisibility = Visibility.Collapsed;
                SetMainWindowTitleLeftBackground(pageType);
                _viewModel.TransferWindowViewModel.UploadTaskListViewModel.UploadingManagerVisibility = false;
                _viewModel.TransferWindowViewModel.PopUpPrimaryVisibility = false;
                // URL = PortalUrl + the page's portal path, for example PortalUrl +
                // GetPortalPath(CloudView).
                var collectionRefreshUrl = InterfaceDescription.PortalUrl +
                                           ShareData.PcclientProperties.GetPortalPath(pageType);
                BiLogManager.Instance.OperateLog(UpLogType.BrowserOperate,
                    new Dictionary<string, object> { { "refreshUrl", collectionRefreshUrl } }
                    );
                OperationLogManger.Instance.OperateBisicLog(OperationLogManger.GetOprLogTypeByPageType<OperateBisicEventType>(pageType, false), OperateType.Button, 1);
                // Navigation is started here; Portal_FrameLoadEndAction later re-enables the
                // module buttons and hides the loading indicators.
                portal.Refresh(collectionRefreshUrl);
                LogHelper.WriteTraceLog(ModuleType.Free, UpLogType.BrowserOperate,
                    this.GetType().Name, "refreshUrl:" + collectionRefreshUrl);
            }
            else
            {
                // Same steps as the CloudView branch, for all other web pages, including
                // CustomStatement.
                _viewModel.Model.ShowInterMessage = Visibility.Collapsed;
                _viewModel.Model.WaitVisibility = Visibility.Visible;
                _viewModel.Model.BrowserVisibility = Visibility.Hidden;
                _viewModel.MainModuleUIVisibility = Visibility.Collapsed;
                SetMainWindowTitleLeftBackground(pageType);
                _viewModel.TransferWindowViewModel.UploadTaskListViewModel.UploadingManagerVisibility = false;
                _viewModel.TransferWindowViewModel.PopUpPrimaryVisibility = false;
                var nowRefreshUrl = InterfaceDescription.PortalUrl +
                                    ShareData.PcclientProperties.GetPortalPath(pageType);

                BiLogManager.Instance.OperateLog(UpLogType.BrowserOperate,
                    new Dictionary<string, object> { { "refreshUrl", nowRefreshUrl } }
                    );
                OperationLogManger.Instance.OperateBisicLog(OperationLogManger.GetOprLogTypeByPageType<OperateBisicEventType>(pageType, false), OperateType.Button, 1);
                portal.Refresh(nowRefreshUrl);
                LogHelper.WriteTraceLog(ModuleType.Free, UpLogType.BrowserOperate,
                    this.GetType().Name, "refreshUrl:" + nowRefreshUrl);
            }
        }

        // 刷新Portal
        private void RefreshPortal()
        {
            // Only web pages reload; Home and Gallery ignore the command.
            if ((ShareData.CurrentPageType != PageType.Home)&& (ShareData.CurrentPageType != PageType.Gallery))
            {
                // Built from the current page so the reload stays on the same module.
                var nowRefreshUrl = InterfaceDescription.PortalUrl +
                                    ShareData.PcclientProperties.GetPortalPath(ShareData.CurrentPageType);
                //刷新语言变换属性
                _viewModel.RefreshRequest.Raise(new Notification {
                    Parameter = new object[] { ShareData.UserPropertiesShow.Language.ToLower() },
                    Method = "InitLanguage" 
                });
				// The language is set first through RefreshRequest ("InitLanguage"), so the
				// reloaded page comes up in that language.
				portal.ReloadUrl();
				// The tray icon is reloaded after the page reload.
				App.notificationWindow.LoadNotifyIcon();
            }
        }

        private void SoundPCCall(PCCallPortalEventArgs args)
        {
            // Queued onto the dispatcher because Messenger may notify from another thread; the
            // call is dropped if the portal is not visible when it runs.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (portal.Visibility == Visibility.Visible)
                {
                    _viewModel.PortalViewModel.PCCallPortal(args.ModuleType, args.MethodName,
                        args.ArrParams);
                }
            }));
        }

        public void LoadTaskFromPortalActionAsync()
        {
            // Forwards to the transfer window, which owns portal task loading.
            App._transferWindow.LoadTaskFromPortalActionAsync();
        }

        public void ChangeUser(string changeType)
        {
            // The change type is stored before the view model switches users, because a later
            // restart reads it.
            _changeType = changeType;
            if (_viewModel != null)
            {
                _viewModel.ChangeUser();
            }
        }

        /// <summary>
        /// 退出应用程序
        /// </summary>
        public async void ExitApplication()
        {
            // Auto-login users get a plain exit text; otherwise the sync folder name, padded with
            // spaces, is put into the text.
            var exitText = "";
            if(ShareData.UserPropertiesShow.IsAutoLogin)
                exitText = FindResource("Sync_ExitText_AutoLogin")
                               .ToString();
            else
                exitText = string.Format(FindResource("Sync_ExitText") as string, " " + ShareData.UserPropertiesShow.SyncCloudFolder + " ");
            // The first dialog's OK label depends on auto-login; the sync prompt below always uses
            // the exit label.
            string btnOkContent=""; 
            if (ShareData.UserPropertiesShow.IsAutoLogin)
                btnOkContent = FindResource("ExitPrompt_OkButton") as string;
            else
                btnOkContent = FindResource("HasContinueTask_Title") as string;
            var btnCancelContent = FindResource("Prompt_CancelButton") as string;
            var exitTitle = FindResource("HasTransferTask_Title") as string;
            var SyncDiskOpenTitle = FindResource("Exit_Client") as string;
            LogHelper.WriteBeginTraceLog(ModuleType.Standard, UpLogType.OperateCloudAlbum,
                this.GetType().Name, "ExitApplication", "Exit:Start");

            //判断云空间或者相册中有没有在传输的任务
            var driveTransferTasks = false;
            // Asks the sync process over IPC whether it has transfers, and combines that with this
            // client's own transfers below.
            driveTransferTasks = IPCClient.GetInstance().PushMessageCommand(2, "GetFileTransStatus");
            // With transfers pending: Cancel returns; OK goes on to the sync prompt when the sync
            // switch is open and reminders are on; otherwise execution falls through to the exit
            // at the end.
            if (ShareData.HasTransferTasks|| driveTransferTasks)
            {
                LogHelper.WriteTraceLog(ModuleType.Standard, UpLogType.OperateCloudAlbum,
                                        this.GetType().Name, "ExitApplication", "HasTaskPrompt");
                var text = "";
                if (ShareData.UserPropertiesShow.IsAutoLogin)
                    text = string.Format(FindResource("Exit_Text_AutoLogin") as string, "");
                else
                    text = string.Format(FindResource("Exit_Text") as string, "");
                if (Visibility == Visibility.Hidden)
                {
                    App.ActiveWindow();
                }
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.EXIT_PROMPTED, OperateType.Button, 1);
                if (Visibility == Visibility.Hidden)
                {
                    App.ActiveWindow();
                }
                // Red-button confirmation; its result alone decides whether exit goes on.
                var boxResult = MessageBoxHelper.MessageOKCancelRedButton(
							this,
                            text,
                            exitTitle,
                            btnOkContent,
                            btnCancelContent, Visibility.Hidden,
                            Visibility.Hidden,
							SyreBex.Common.Enum.MessageBoxStyle.Normal
							);
                    if (boxResult == MessageBoxResult.OK)
                    {
	                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.EXIT_CONFIRM_EXIT, OperateType.Button, 1);
					// Second prompt, shown only with the sync switch open and IsRemindLater 0.
					// Only OK there leads to ExitSet, and either answer returns straight after.
					if (ShareData.UserPropertiesShow.IsSyncSwitchOpen &&
					    ShareData.UserPropertiesShow.IsRemindLater == 0)
                    {
                        OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.EXIT_PROMPTED_SYNC_SWITCH, OperateType.Button, 1);
                        btnOkContent = FindResource("ExitPrompt_OkButton") as string;
	                        MessageBoxResult result;
                        // Auto-login users get the variant with a "do not remind" checkbox; its
                        // choice is read back through ShareData.isChooseNotRemind.
                        if(ShareData.UserPropertiesShow.IsAutoLogin)
	                        result = MessageBoxHelper.MessageOKCancelSpButton(
									this,
									exitText,
									SyncDiskOpenTitle,
									btnOkContent,
									btnCancelContent, Visibility.Hidden,
									Visibility.Visible, 
									SyreBex.Common.Enum.MessageBoxStyle.Normal,
									false,
									true,
									Application.Current.FindResource("Prompt_NoLonger") as string
									);
                        else
	                        result = MessageBoxHelper.MessageOKCancelRedButton(
									this,
									exitText,
									SyncDiskOpenTitle,
									btnOkContent,
									btnCancelContent, Visibility.Hidden,
									Visibility.Hidden, 
									SyreBex.Common.Enum.MessageBoxStyle.Normal
									);
						if (result == MessageBoxResult.OK)
						{
							// The reminder setting is written only when the checkbox choice
							// differs from the stored value, and the database write is not
							// awaited.
							if (ShareData.UserPropertiesShow.IsRemindLater !=
								ShareData.isChooseNotRemind)
							{
								ShareData.UserPropertiesShow.IsRemindLater = ShareData.isChooseNotRemind;
								SQLiteDBHelper.Instance
									   .ExecuteNonQueryAsync(
										  $@"UPDATE UserProperties
                                           SET Value = '{ShareData.UserPropertiesShow.IsRemindLater}'
                                         WHERE key = '{
												   PropertyHelper.GetPropertyName<UserPropertiesShow>(p => p.IsRemindLater)
											   }';");
								LogHelper.WriteTraceLog(ModuleType.Standard, UpLogType.OperateCloudAlbum,
										this.GetType().Name, "Not Remind Later");
							}
							OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.EXIT_CONFIRM_MIGRATION, OperateType.Button, 1);
                            // false becomes ExitSet's isTransferFailure, so transfers are not
                            // marked failed. ExitSet is async void, so this await ends when
                            // ExitSet reaches its first await; the process ends inside ExitSet.
                            await Task.Factory.StartNew(ExitSet, false,
                            CancellationToken.None, TaskCreationOptions.PreferFairness,
                            TaskScheduler.Current); 
						}
						// Reached after the sync prompt whatever the answer; if it was OK, ExitSet
						// is already under way.
						return;
						}

					}
					else
					{
						return;
					}
            }
			else
			{
                // No pending transfers: the sync prompt still appears when the switch is open and
                // reminders are on, and only its OK exits; without that prompt the method falls
                // through to exit at once.
                if (ShareData.UserPropertiesShow.IsSyncSwitchOpen && ShareData.UserPropertiesShow.IsRemindLater == 0)
                {
                    MessageBoxResult result;
                    if (ShareData.UserPropertiesShow.IsAutoLogin)
                        result = MessageBoxHelper.MessageOKCancelSpButton(
                                this,
                                exitText,
                                SyncDiskOpenTitle,
                                btnOkContent,
                                btnCancelContent, Visibility.Hidden,
                                Visibility.Visible,
                                SyreBex.Common.Enum.MessageBoxStyle.Normal,
                                false,
                                true,
                                Application.Current.FindResource("Prompt_NoLonger") as string
                                );
                    else
                        result = MessageBoxHelper.MessageOKCancelRedButton(
                                this,
                                exitText,
                                SyncDiskOpenTitle,
                                btnOkContent,
                                btnCancelContent, Visibility.Hidden,
                                Visibility.Hidden,
                                SyreBex.Common.Enum.MessageBoxStyle.Normal
                                );
                    if (result == MessageBoxResult.OK)
                    {
                        if (ShareData.UserPropertiesShow.IsRemindLater !=
                            ShareData.isChooseNotRemind)
                        {
                            ShareData.UserPropertiesShow.IsRemindLater = ShareData.isChooseNotRemind;
                            SQLiteDBHelper.Instance
                                   .ExecuteNonQueryAsync(
                                      $@"UPDATE UserProperties
                                           SET Value = '{ShareData.UserPropertiesShow.IsRemindLater}'
                                         WHERE key = '{
                                               PropertyHelper.GetPropertyName<UserPropertiesShow>(p => p.IsRemindLater)
                                           }';");
                        }
                        // Same ExitSet launch as the transfer path, after the reminder choice is
                        // saved.
                        await Task.Factory.StartNew(ExitSet, false,
                        CancellationToken.None, TaskCreationOptions.PreferFairness,
                        TaskScheduler.Current);
                        return;
                    }
                    return;
                }
            }
            // Reached when no prompt blocked the exit: no transfers and no sync prompt, or
            // transfers confirmed with no sync prompt.
            await Task.Factory.StartNew(ExitSet, false,
            CancellationToken.None, TaskCreationOptions.PreferFairness,
            TaskScheduler.Current);
        }
        /// <summary>
        /// 删除本地缓存
        /// </summary>
        private void DeleteLocalCache()
        {
            //删除本地缓存文件
            try
            {
                // Runs only if the cache folder exists. The two try blocks are separate, so a
                // failure here does not stop the browser-cache cleanup below.
                if (Directory.Exists(ShareData.UserPropertiesShow.CacheFileRealFolder))
                {
                    LogHelper.WriteBeginTraceLog(ModuleType.Standard, UpLogType.ClientExit,
                        GetType().Name, "DeleteLocalCache");
                    BiLogManager.Instance.OperateLog(UpLogType.OperateCloudAlbum, new Dictionary<string, object>() { { "msg", GetType().Name + "DeleteLocalCache begin" } });
                    DeleteADirectory(ShareData.UserPropertiesShow.CacheFileRealFolder);
                    LogHelper.WriteEndTraceLog(ModuleType.Standard, UpLogType.ClientExit,
                        GetType().Name, "DeleteLocalCache");
                    BiLogManager.Instance.OperateLog(UpLogType.OperateCloudAlbum, new Dictionary<string, object>() { { "msg", GetType().Name + "DeleteLocalCache end" } });
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
            // 清空webbrowser的缓存文件
            try
            {
                // The browser cache folder sits under the user's local path; CefSharp is shut down
                // on the dispatcher thread before the folder is deleted.
                if (Directory.Exists(FileHelper.UserLocalPath + "CefSharp"))
                {
                    LogHelper.WriteBeginTraceLog(ModuleType.Standard, UpLogType.ClientExit,
                        GetType().Name, "DeleteWebBrowserCache");
                    // Invoke waits for the shutdown to finish before the delete starts.
                    Dispatcher.Invoke(new Action(() => { CefSharp.Cef.Shutdown(); }));
                    DeleteADirectory(FileHelper.UserLocalPath + "CefSharp");
                    LogHelper.WriteEndTraceLog(ModuleType.Standard, UpLogType.ClientExit,
                        GetType().Name, "DeleteWebBrowserCache");
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// 删除一个文件夹下的所有子文件
        /// </summary>
        /// <param name="strDirectoryPath">文件夹路径</param>
        public void DeleteADirectory(string strDirectoryPath)
        {
            // Deletes the folder's files and subfolders, except a subfolder named
            // SyncThumbnailFile; if that one exists, the folder itself stays. Example: a.txt,
            // Temp\ and SyncThumbnailFile\ leave only the folder and SyncThumbnailFile\.
            try
            {
                string[] files;
                var flag = true;
                // Delete all files from folder
                files = Directory.GetFiles(strDirectoryPath);
                // Files go first, so the later recursive Directory.Delete of the root finds only
                // the subfolders to remove.
                foreach (var s in files)
                {
                    File.Delete(s);
                }

                // Delete all directory from folder
                files = Directory.GetDirectories(strDirectoryPath);
                // fileList is never filled.
                var fileList = new List<string>();
                foreach (var s in files)
                {
                    // The name is compared without its extension.
                    if (Path.GetFileNameWithoutExtension(s).Equals("SyncThumbnailFile"))
                    {
                        //不删除同步缩略图
                        flag = false;
                    }
                    else Directory.Delete(s, true);
                }
                // flag stays true only when no SyncThumbnailFile subfolder was seen, so only then
                // is the root removed.
                if (flag)
                {
                    Directory.Delete(strDirectoryPath, true);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

		private async Task CloseTasks()
        {
           
            // Shutdown shared by exit, forced exit and logout. Cancelling the shared token first
            // tells every task that watches it to stop before uploads and sync are torn down.
            ShareData.TaskCancelToken.Cancel();
            BiLogManager.Instance.OperateLog(UpLogType.OperateCloudAlbum, new Dictionary<string, object>() { { "CloseTasks", "PushQuit" } });
            LogHelper.WriteBeginTraceLog(ModuleType.Standard, UpLogType.ClientExit,
                GetType().Name, "StopUpload");
            // Uploads stop synchronously; the sync stop that follows is awaited.
            SyncUploadFiles.Instance.StopUpload();
            LogHelper.WriteEndTraceLog(ModuleType.Standard, UpLogType.ClientExit,
                GetType().Name, "StopUpload");
            BiLogManager.Instance.OperateLog(UpLogType.OperateCloudAlbum, new Dictionary<string, object>() { { "CloseTasks", "StopUpload" } });
            LogHelper.WriteBeginTraceLog(ModuleType.Standard, UpLogType.ClientExit,
               GetType().Name, "StopSync");
            // Awaited, so BI and operation-log shutdown starts only after sync has stopped.
            await SyncHelper.StopSync();
            LogHelper.WriteEndTraceLog(ModuleType.Standard, UpLogType.ClientExit,
               GetType().Name, "StopSync");
            BiLogManager.Instance.OperateLog(UpLogType.OperateCloudAlbum, new Dictionary<string, object>() { { "CloseTasks", "StopSync" } });
            BiLogManager.Instance.OperateLog(UpLogType.OperateCloudAlbum, new Dictionary<string, object>() { { "CloseTasks", "Destory SqliteConnection" } });
            LogHelper.WriteBeginTraceLog(ModuleType.Standard, UpLogType.ClientExit,
               GetType().Name, "CloseBia OprTask");
            // Log upload stops before SaveManager is destroyed, which is the last step awaited
            // here.
            BiLogManager.Instance.CloseBiTask();
            OperationLogService.Instance.StopOperateLogUpload();
            LogHelper.WriteEndTraceLog(ModuleType.Standard, UpLogType.ClientExit,
              GetType().Name, "CloseBia OprTask");
            // The final awaited step; callers end or restart the process once it completes.
            await SaveManager.Instance.Destory();
            LogHelper.WriteTraceLog(ModuleType.Standard, UpLogType.OperateCloudAlbum,
                GetType().Name, "Exit Over");
		}

        private void WriteSyncIniPath(string syncSettingPath)
        {
            // Writes the current SyncCloudFolder to key SyncPath in section SyncSetting of the
            // given ini file. Exit and logout call it before telling the sync process to stop.
            IniFileHelper iniFileHelper = new IniFileHelper(syncSettingPath);
            iniFileHelper.IniWriteValue("SyncSetting", "SyncPath", ShareData.UserPropertiesShow.SyncCloudFolder);
        }

        /// <summary>
        ///     退出app设置
        /// </summary>
        private async void ExitSet(object isTransferFailure)
        {
            // The parameter is an object because ExitSet runs through
            // Task.Factory.StartNew(Action<object>). Each path through here ends the process in
            // the finally.
            LogHelper.WriteTraceLog(ModuleType.Standard, UpLogType.OperateCloudAlbum,
                this.GetType().Name, "ExitSet", "ExitSet");
            // The loading window opens first so the user sees progress while the steps below run.
            try
            {
                //退出应用 显示loading页面
                OpenWaitingWindow(FindResource("Exit_Loading") as string);
                OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.EXIT, OperateType.Button, 1,
                    OperationLogManger.GetExtend(Pairing.PairedWith("IsDelCache", ShareData.UserPropertiesShow.IsDelCacheFile)), 0L, OprTypeDelayedFlag.Delayed);

				//结束同步进程和监控
				LogHelper.WriteTraceLog(ModuleType.Standard, UpLogType.OperateCloudAlbum,
                    this.GetType().Name, "Notify SyncCloud Exit");
				// With sync enabled, the sync folder is saved to the ini file, the sync process is
				// told to stop, and its monitor is reset.
				if (ShareData.UserPropertiesShow.IsSyncSwitchOpen)
                {
			        WriteSyncIniPath(FileHelper.SettingSyncPath);
                    //结束云盘线程
                    await Task.Run(() => 
                        {
                            // The status code sent to the sync process depends on whether an
                            // auto-login entry exists in the config: 1 if it does, 0 if not.
                            if (ConfigEntityManager.GetInstance().GetConfigContentByType(ConfigEntityType.AutoLogin) != null)
                            {
                                IPCClient.GetInstance().PushStatusCommand(1, true);
                            }
                            else
                            {
                                IPCClient.GetInstance().PushStatusCommand(0, true);
                            }

                        });
                    // The monitor is reset only after the IPC push task has finished.
                    MonitorHelper.Instance.MonitorReset(true);
                    LogHelper.WriteTraceLog(ModuleType.Standard, UpLogType.ClientExit,
                        this.GetType().Name, "Stop SyncDisk Process Monitor");
                }

                // true.Equals is false for null and for anything that is not a boolean true, so
                // only an explicit true marks transfers as failed.
                if (true.Equals(isTransferFailure))
                    await App._transferWindow.Failure(false, false);

                LogHelper.WriteTraceLog(ModuleType.Standard, UpLogType.OperateCloudAlbum,
                  this.GetType().Name, "ExitSet", "HideNotifyIcon");
                BiLogManager.Instance.OperateLog(UpLogType.OperateCloudAlbum, new Dictionary<string, object>() { { "ExitSet", "HideNotifyIcon" } });

				//下线
				if (CheckNetHelper.Instance.OnlineStatus)
					PCInterfaceFactory.Instance.HttpRequest<object>(BasicType.UserDeviceUnRegister,
							new object());
				// The log records whether the device was online, which is what decided whether the
				// unregister request above was sent.
				LogHelper.WriteTraceLog(ModuleType.Standard, UpLogType.OperateCloudAlbum,
                        this.GetType().Name, "ExitSet", "UserDeviceUnRegister:" + CheckNetHelper.Instance.OnlineStatus);
                BiLogManager.Instance.OperateLog(UpLogType.OperateCloudAlbum, new Dictionary<string, object>() { { "ExitSet", "UserDeviceUnRegister:" + CheckNetHelper.Instance.OnlineStatus } });

				// 进程退出前保存RT到存储
				RTChangeAT.DecryptGetAT(true);
                // Logged after the RTChangeAT call above it.
                LogHelper.WriteTraceLog(ModuleType.Standard, UpLogType.OperateCloudAlbum,
                        this.GetType().Name, "ExitSet", "Refresh RT Time");
                BiLogManager.Instance.OperateLog(UpLogType.OperateCloudAlbum, new Dictionary<string, object>() { { "ExitSet", "Refresh RT Time" } });
				// Uploads, sync, logging and storage stop last, once the device is offline and the
				// RTChangeAT step is done.
				await CloseTasks();
            }
            catch (Exception ex )
            {
                // Errors are only logged; the finally below still hides the tray icon, closes the
                // loading window and kills the process, so exit completes even when a step fails.
                LogHelper.WriteErrorLog(ex.Message);   
            }
            finally
            {
                //隐藏托盘图标
                App.HideNotifyIcon(false);
                //关闭loading页面
                CloseWaitingWindow();
                //结束进程
                Process.GetCurrentProcess().Kill();
                // Kill on the current process ends it at once, so this line serves only if Kill
                // returns.
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// 关闭所有窗口
        /// </summary>
        private void HideShutDown()
        {
            // Hides every application window on the UI thread; Invoke waits until all are hidden.
            Dispatcher.Invoke(new Action(() =>
            {
                foreach (var window in Application.Current.Windows)
                {
                    ((System.Windows.Window) window).Hide();
                }
            }));
        }

        /// <summary>
        /// 外部程序可以调用此方法退出软件
        /// </summary>
        private void ForcedUpdateExit()
        {
            // Used for update exits. If the setup window reports tasks, transfers are marked
            // failed without waiting, then the browser plugin shuts down and the process exits
            // with none of the CloseTasks steps.
            if (App.notificationWindow != null && App.notificationWindow.setUpWindow !=null&& App.notificationWindow.setUpWindow.HasTasks)
            {
                // The null-conditional skips this when the transfer window was never created.
                App._transferWindow?.Failure(true, true);
            }

            WebBrowserPlugin.Shutdown();
            Environment.Exit(0);
        }

        /// <summary>
        ///界面退出
        /// </summary>
        private void ApplicationExitSet()
        {
            // After this, BaseWindow_Closing no longer cancels a close, so the window can really
            // close.
            _comFirmClose = true;
            App.HideNotifyIcon(false);
        }

        /// <summary>
        /// 打开云存储窗口
        /// </summary>
        private void OpenCloudStorageCommand()
        {
            // Brings the main window back first, then opens the storage window as a modal child.
            var cloudCapacity = new CloudCapacity();
            App.ActiveWindow();
            cloudCapacity.Owner = this;
            cloudCapacity.ShowDialog();
        }

        #endregion;

        #region BaseWindow

        private void BaseWindow_Closing(object sender, CancelEventArgs e)
        {
            // Closing while _comFirmClose is false turns the close into hide-to-tray: the close is
            // cancelled, the tray icon shows, and every application window is hidden.
            if (!_comFirmClose)
            {
                e.Cancel = true;
                App.HideNotifyIcon(true);
                // A visible docked upload manager is replaced by the mini popup, so uploads stay
                // visible while the main window is hidden.
                if (_viewModel.TransferWindowViewModel.UploadTaskListViewModel.UploadingManagerVisibility)
                {
                    _viewModel.TransferWindowViewModel.PopUpWindowMiniVisibility = true;
                    _viewModel.TransferWindowViewModel.UploadTaskListViewModel.
                        UploadingManagerVisibility = false;
                }
                // Application.Current.Windows includes this window, so this loop hides the main
                // window as well.
                foreach (var ownedWindow in Application.Current.Windows)
                {
                    ((System.Windows.Window) ownedWindow).Hide();
                }
                ShowInTaskbar = false;
            }
        }

		private void BaseWindow_StateChanged(object sender, EventArgs e)
		{
			// Minimize is logged as hiding the window; maximize and restore are logged as their
			// own events.
			if (WindowState == WindowState.Minimized)
			{
				BiLogManager.Instance.OperateLog(UpLogType.HideWindow, null, null);
                OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.MIN_CLIENT, OperateType.Button, 1, null, 0L, OprTypeDelayedFlag.Delayed);
			}
			else if (WindowState == WindowState.Maximized)
			{
				// On maximize with upload tasks on the cloud page, the docked manager is set false
				// and then true, so its visibility changes twice and anything that reacts to the
				// change runs even if it was already shown.
				if ((_viewModel.TransferWindowViewModel.UploadTaskListViewModel as UploadTaskListViewModel).TotalCount > 0 && ShareData.CurrentPageType == PageType.CloudView)
				{
					_viewModel.TransferWindowViewModel.UploadTaskListViewModel.UploadingManagerVisibility = false;
					_viewModel.TransferWindowViewModel.UploadTaskListViewModel.UploadingManagerVisibility = true;
					_viewModel.TransferWindowViewModel.PopUpPrimaryVisibility = false;
				}
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.MAXIMIZE_CLIENT, OperateType.Button, 1, null, 0L, OprTypeDelayedFlag.Delayed);
			}
			else
			{
				// Show is logged only when coming back from Minimized; a restore from Maximized
				// logs only RESTORE_CLIENT.
				if (_nowWindowState == WindowState.Minimized)
				{
					BiLogManager.Instance.OperateLog(UpLogType.ShowWindow, null, null);
				}
				OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.RESTORE_CLIENT, OperateType.Button, 1, null, 0L, OprTypeDelayedFlag.Delayed);
			}
			// Saved after the branches so the next change can compare against it.
			_nowWindowState = WindowState;
		}

		private void BaseWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Hide-to-tray and reactivation change IsVisible, so they are logged here as show/hide
			// in addition to the state-change logs.
			if (IsVisible)
			{
				BiLogManager.Instance.OperateLog(UpLogType.ShowWindow, null, null);
				OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.RESTORE_CLIENT, OperateType.Button, 1);
			}
			else
			{
				BiLogManager.Instance.OperateLog(UpLogType.HideWindow, null, null);
                OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.MIN_CLIENT, OperateType.Button, 1);
			}
		}

		#endregion;

		#region MainWindow

        /// <summary>
        /// 再次进入确认
        /// </summary>
        /// <param name="obj"></param>
        private void MainConfirmLogout(bool obj)
        {
            // Only a confirmed (true) result logs out; false does nothing.
            if (obj)
            {
				OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.LOGOUT, OperateType.Button, 1);     
				// The portal logout request is sent and its result is not checked before the local
				// logout starts.
				PCInterfaceFactory.Instance.HttpRequest<BaseResult>(PortalInferfaceType.Logout);
                MainLogOut(false, true);
            }
        }

        /// <summary>
        /// 主界退出选择登录时执行
        /// </summary>
		public async void MainLogOut(bool needKeepUserLoginInfo=false, bool IsShowDeleteLocalCacheWindow = true)
        {
			// Both parameters are passed through but the method always calls RunLogout(false);
			// confirmation depends only on the state below.
			var btnOkContent = FindResource("Button_Confirm") as string;
            var btnCancelContent = FindResource("Prompt_CancelButton") as string;
            // The sync folder name, padded with spaces, goes into the logout text.
            var exitText = string.Format(FindResource("Sync_LogoutText") as string, " " + ShareData.UserPropertiesShow.SyncCloudFolder + " ");
            var exitTitle = Application.Current.FindResource("LogoutSync_Title") as string;
            // The confirmation is skipped during a database restart or a cache-folder change;
            // those paths go straight to RunLogout at the end.
            if (!ShareData.IsRestartDatabase && !ShareData.IsChangeCacheFolder)
            {
                //判断云Pc盘是否打开过
                var IsSyncSwitchOpen = SQLiteDBHelper.Instance.StringReader("Select Value FROM UserProperties WHERE Key='IsSyncSwitchOpen';") == "1" ? true : false;
			    // The prompt appears only when the in-memory sync switch is open; Cancel returns
			    // without logging out.
			    if (ShareData.UserPropertiesShow.IsSyncSwitchOpen)
                {
                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.LOGOUT_PROMPTED, OperateType.Button, 1);

				    if (Visibility == Visibility.Hidden)
                    {
                        App.ActiveWindow();
                    }
                    // Red-button confirmation; only OK leads to RunLogout below.
                    var logoutResult = MessageBoxHelper.MessageOKCancelRedButton(
					    this,
                        exitText,
                        exitTitle,
                        btnOkContent,
                        btnCancelContent, Visibility.Hidden,
                        Visibility.Hidden,
					    SyreBex.Common.Enum.MessageBoxStyle.Normal
					    );
                
					if (logoutResult == MessageBoxResult.OK)
					{

	                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.LOGOUT_CONFIRM_LOGOUT, OperateType.Button, 1);
						// Logout starts and this method returns without waiting, since RunLogout
						// is async void.
						RunLogout(false);

						LogHelper.WriteTraceLog(ModuleType.Standard, UpLogType.ClientExit,
								GetType().Name, "Logout");
					}
					return;
                }
            }
           
                // Reached when no confirmation was needed.
                RunLogout(false);

                LogHelper.WriteTraceLog(ModuleType.Standard, UpLogType.ClientExit,
                GetType().Name, "Logout");
			
        }
        /// <summary>
        /// 运行登出
        /// </summary>
        public async void RunLogout(bool needKeepUserLoginInfo=false)
        {
            // Logout sequence: auto-login is turned off, sync is stopped if enabled, the client is
            // stopped, the LoginBySDK session is cleaned up, then the client restarts. Errors are
            // only logged.
            try
            { 
                //重置自动登录为false
                SQLiteDBHelper.Instance.ExecuteNonQueryAsync(
		        string.Format(
			        "Update UserProperties Set Value='{0}' where Key='{1}';",
			        false, "IsAutoLogin"));
                // string.Format renders false as "False", so the stored value becomes "False" for
                // key IsAutoLogin; the write is not awaited.
                if (ShareData.UserPropertiesShow.IsSyncSwitchOpen)
                {
                    // Sync shutdown runs as a background task and is awaited; its exceptions are
                    // only traced, so logout goes on.
                    await Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            WriteSyncIniPath(FileHelper.SettingSyncPath);
                            //结束同步进程
                            IPCClient.GetInstance().PushStatusCommand(0, true);
                            MonitorHelper.Instance.MonitorReset(true);
                            LogHelper.WriteTraceLog(ModuleType.Standard, UpLogType.Login,
                            GetType().Name, "Logout Notification and Stop Sync Monitor");
                        }
                        catch (Exception e)
                        {
                            LogHelper.WriteTraceLog(e.Message);
                        }
                    });
                }

                // The rest runs on the thread pool and is awaited, so the UI stays responsive
                // while the client shuts down and restarts.
                await Task.Run(async () =>
                {
                    await MainLogOutStopClientAsync();
                    // The LoginBySDK session is logged out only in a 64-bit process that is logged
                    // in, and only when its user id matches this client's UserId.
                    if (Environment.Is64BitProcess && ShareData.PCManagerIsLogin)
                    {
                        string pcManagerUserid;
                        // A missing cached id is fetched from the SDK; an empty result skips the
                        // logout.
                        if (string.IsNullOrEmpty(ShareData.PCManagerUserid))
                        {
                            pcManagerUserid = LoginBySDK.Instance.GetUserid();
                        }
                        else
                        {
                            pcManagerUserid = ShareData.PCManagerUserid;
                        }
                        if (!string.IsNullOrEmpty(pcManagerUserid))
                        {
                            if (pcManagerUserid.Equals(ShareData.UserInfo.UserId))
                            {
                                LoginBySDK.Instance.Logout(LogOutType.LogoffFromWebPage);
                                LogHelper.WriteTraceLog("PCMangerUserID is same with PCCloud UserID");
                            }
                        }
                    }

                    //云备份服务(手机助手)退出登录
                    if (LoginBySDK.Instance.HasInstallPCManager)
                    {
                        // With the SDK installed, its login flag is cleared and the SDK is
                        // uninitialized whether or not the logout above ran.
                        ShareData.PCManagerIsLogin = false;
                        LogHelper.WriteTraceLog("PCManger UninitSDK");
                        LoginBySDK.Instance.UninitSDK();
                    };

                    // The restart launches a new copy and kills this process, so nothing after
                    // this line runs.
                    await MainLogOutRestartClientAsync(needKeepUserLoginInfo);
                });
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// 主界面注销操作
        /// </summary>
        public async Task MainLogOutStopClientAsync(bool isShowLogout = true)
        {
            // Takes the client offline without ending the process: tray icon hidden, device
            // unregistered, transfers failed, cache optionally cleared, then CloseTasks. The
            // caller decides whether to restart.
            try
            {
	            LogHelper.WriteBeginTraceLog(ModuleType.Standard, UpLogType.OperateCloudAlbum,
	                this.GetType().Name, "MainLogOutStopClientAsync", "Logout:Start");
                // The tray icon is hidden first, so no tray action can start while the client
                // shuts down.
                App.HideNotifyIcon(false);
                //下线
                if (CheckNetHelper.Instance.OnlineStatus)
                    PCInterfaceFactory.Instance.HttpRequest<object>(BasicType.UserDeviceUnRegister,
                            new object());
                
				LogHelper.WriteTraceLog(ModuleType.Standard, UpLogType.OperateCloudAlbum,
	                this.GetType().Name, "MainLogOutStopClientAsync", "HideNotifyIcon Over");
                BiLogManager.Instance.OperateLog(UpLogType.Login, null, null);
				LogHelper.WriteTraceLog(ModuleType.Standard, UpLogType.OperateCloudAlbum,
	                this.GetType().Name, "MainLogOutStopClientAsync", "SetBILogPCOperateLogout Over");
                // Transfers are failed only when the transfer window exists; isShowLogout is
                // passed to it unchanged.
                if (_viewModel != null)
                {
                    if(App._transferWindow!=null)
                        await App._transferWindow.Failure(true, isShowLogout);
                }

                // 退出登录的处理,根据配置删除缓存
                OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.LOGOUT, OperateType.Button, 1,
                    OperationLogManger.GetExtend(Pairing.PairedWith("IsDelCache", ShareData.UserPropertiesShow.IsDelCacheFile)), 0L, OprTypeDelayedFlag.Delayed);
                OperationLogActionWithLock<OperateSpecialEventType>.GetLocker(OperateSpecialEventType.MIN_CLIENT, true);
                // The cache is deleted only if the user chose it (IsDelCacheFile 1), no
                // cache-folder change or database restart is in progress, and
                // DataTimingCheck.ATLost is not set.
                if (ShareData.UserPropertiesShow.IsDelCacheFile == 1 &&
                    !ShareData.IsChangeCacheFolder && !ShareData.IsRestartDatabase&&!Service.Static.DataTimingCheck.ATLost)
                    DeleteLocalCache();
                // A database restart empties GalleryFile, Album and AlbumLocalVersion; the deletes
                // are started without waiting, ahead of CloseTasks.
                if (ShareData.IsRestartDatabase)
                {
                    //删除GalleryFile表数据
                    SQLiteDBHelper.Instance.ExecuteNonQueryAsync("DELETE FROM GalleryFile");
                        LogHelper.WriteTraceLog(ModuleType.CloudAlbum, UpLogType.Database,
                            this.GetType().Name, "MainLogOutStopClientAsync", "RestartDatabase:Truncate GalleryFile");
                        BiLogManager.Instance.OperateLog(UpLogType.Database, new Dictionary<string, object>() { { "MainLogOutStopClientAsync", "RestartDatabase:Truncate GalleryFile" } });
                        //删除Album表数据
                        SQLiteDBHelper.Instance.ExecuteNonQueryAsync("DELETE FROM Album");
                        LogHelper.WriteTraceLog(ModuleType.CloudAlbum, UpLogType.Database,
                            this.GetType().Name, "MainLogOutStopClientAsync", "RestartDatabase:Truncate Album");
                        BiLogManager.Instance.OperateLog(UpLogType.Database, new Dictionary<string, object>() { { "MainLogOutStopClientAsync", "RestartDatabase:Truncate Album" } });
                        //删除AlbumLocalVersion表数据
                        SQLiteDBHelper.Instance.ExecuteNonQueryAsync("DELETE FROM AlbumLocalVersion");
                        LogHelper.WriteTraceLog(ModuleType.CloudAlbum, UpLogType.Database,
                            this.GetType().Name, "MainLogOutStopClientAsync", "RestartDatabase:Truncate AlbumLocalVersion");
                        BiLogManager.Instance.OperateLog(UpLogType.Database, new Dictionary<string, object>() { { "MainLogOutStopClientAsync", "RestartDatabase:Truncate AlbumLocalVersion" } });
                        LogHelper.WriteEndTraceLog(ModuleType.CloudAlbum, UpLogType.Database,
                                this.GetType().Name, "MainLogOutStopClientAsync", "Restart Database");
                        BiLogManager.Instance.OperateLog(UpLogType.Database, new Dictionary<string, object>() { { "MainLogOutStopClientAsync", "Restart Database" } });
                }
                
                // Last step; nothing here restarts or exits the process.
                await CloseTasks();
            }
            
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);   
        }
        }

        /// <summary>
        /// 主界面注销操作
        /// </summary>
        public async Task MainLogOutRestartClientAsync(bool needKeepUserLoginInfo= false)
        {
            // Builds the restarted process's command line, then relaunches the same executable and
            // kills this one. Errors are logged to both the trace and BI logs.
            try
            {
                //退出登录时中转参数

                string reStartParameter = string.Empty;
                // Example: TaskType "1", AcceptId "a7", haveRecycle false and TaskId ["t1","t2"]
                // give "Restart 1 a7 False t1 t2", each part joined by one space.
                if ("protalTask".Equals(_changeType))
                {
                    reStartParameter = "Restart " + ShareData.TaskType + " " + ShareData.AcceptId + " "+ ShareData.haveRecycle;
                    foreach (var item in ShareData.TaskId)
                    {
                        reStartParameter = reStartParameter + " " + item;
                    }
                }
                // Any other change type leaves the string empty, which is replaced by
                // "OnlyRestart".
                if (String.IsNullOrEmpty(reStartParameter))
                {
                    reStartParameter = "OnlyRestart";
                }
                LogHelper.WriteTraceLog(ModuleType.Standard, UpLogType.OperateCloudAlbum,
                this.GetType().Name, "MainLogOutRestartClientAsync", "SetReStartParameter Over");
                BiLogManager.Instance.OperateLog(UpLogType.Login, new Dictionary<string, object>() { { this.GetType().Name, "SetReStartParameter Over" } });
                // The relaunch runs in a task; its finally kills this process even when starting
                // the new one failed.
                await Task.Factory.StartNew(() => {
                    try
                    {
                        // Unless login info is kept, RTChangeAT.DeleteRT runs before the new
                        // process is launched.
                        if (!needKeepUserLoginInfo)
                        {
                            RTChangeAT.DeleteRT();
                        }
                        // The same executable is started again with the restart arguments.
                        Process.Start(Process.GetCurrentProcess().MainModule.FileName, reStartParameter);
                    }
                    catch (Exception e)
                    {
                        LogHelper.WriteErrorLog(e.Message);
                        BiLogManager.Instance.OperateLog(UpLogType.Login, new Dictionary<string, object>() { { this.GetType().Name, e.Message } });
                    }
                    finally
                    {
                        //隐藏托盘图标
                        App.HideNotifyIcon(false);
                        //关闭loading页面
                        CloseWaitingWindow();
                        //结束进程
                        Process.GetCurrentProcess().Kill();
                    }
                }, CancellationToken.None, TaskCreationOptions.PreferFairness, TaskScheduler.Current);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);   
                BiLogManager.Instance.OperateLog(UpLogType.Login, new Dictionary<string, object>() { { this.GetType().Name, ex.Message } });
            }


        }
        #endregion;


        public static void SetAlignment()
        {
            // Only a right-aligned system setting is changed; left-aligned systems are left alone.
            bool bv = SystemParameters.MenuDropAlignment;    // Get current alignment of  menu popups.

            if (bv == true)    // Only take action if the alignment is right aligned
            {
                // The public property has no setter, so the private static field behind it is set
                // by reflection; only this process's WPF menus and popups change.
                Type t = typeof(SystemParameters);
                // Can't get as property because it has a non public getter so have to get field instead.
                FieldInfo fi = t.GetField("_menuDropAlignment", BindingFlags.NonPublic | BindingFlags.Static);
                // Set it to false, ie left aligned menu popups. 
                fi.SetValue(null, false);
                // Just a check to see if can read the property correctly now
                bv = SystemParameters.MenuDropAlignment;
            }
        }

        /// <summary>
        /// 登陆成功处理
        /// </summary>
        private void LoginSuccessed()
        {
            // 将菜单设置为左对齐菜单(为了解决MessageBox滞后问题）
            SetAlignment();
            // Runs once per window load: creates the transfer window if needed, links its view
            // model, and starts background checks on disk space and on the old cache folder.
            try
            {
                // The transfer window is created only once per process, kept hidden, and the tray
                // icon is reloaded after it exists.
                if (App._transferWindow == null)
                {
                    App._transferWindow = new TransferWindow();
                    App._transferWindow.LoadTransferData();
                    App._transferWindow.Visibility = Visibility.Hidden;
                    App.notificationWindow.LoadNotifyIcon();
                }
                // The null-conditional gives null if the transfer window is still null here.
                _viewModel.TransferWindowViewModel = App._transferWindow?._viewModel;
                // Disk checks run on the thread pool; messages go back to the UI through
                // DispatcherHelper, which BaseWindow_Loaded initialized just before.
                Task.Run(() =>
                {
                    // The systemdrive variable is usually like "C:"; CheckSystemDiskSpace appends
                    // the separator to get "C:\".
                    string systemDrive = Environment.GetEnvironmentVariable("systemdrive");
                    if (!CheckSystemDiskSpace(systemDrive))
                    {
                        DispatcherHelper.RunAsync(new Action(()=> {
                            MessageBoxHelper.MessageNormal(this, 
                                string.Format(Application.Current.FindResource("Error_NotEnoughSystemDiskSpace") as string, systemDrive), 
                                Application.Current.FindResource("FullPrompt_Btn") as string,string.Empty, Visibility.Collapsed);
                        }));
                       
                    }
                    // A non-empty OriginalCacheFileRealFolder is a former cache folder left to
                    // delete. The value is cleared and saved only if the delete succeeds, so a
                    // failure is retried on a later login.
                    if (!string.IsNullOrEmpty(ShareData.UserPropertiesShow.OriginalCacheFileRealFolder))
                    {
                        //删除原缓存目录
                        try
                        {
                            if (FileHelper.DeleteFolderAndFiles(ShareData.UserPropertiesShow.OriginalCacheFileRealFolder))
                            {
                                ShareData.UserPropertiesShow.OriginalCacheFileRealFolder = string.Empty;
                                //更新用户表
                                    SQLiteDBHelper.Instance.ExecuteNonQueryAsync(
                                        $"Update UserProperties Set Value='{ShareData.UserPropertiesShow.OriginalCacheFileRealFolder}' where Key='{PropertyHelper.GetPropertyName<UserPropertiesShow>(p => p.OriginalCacheFileRealFolder)}';");
                            }
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteErrorLog(ex.Message);
                        }
                    }
                });

                // A separate endless loop that ends the client if free space falls below the
                // configured limit.
                Task.Run(RefreshSystemDiskSpace);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }
        }

		/// <summary>
		/// Stops client work first, then tells the user about low system-drive space and ends the
		/// process once the message is closed.
		/// </summary>
		private void _viewModel_StopTaskShowMessageWindowAction()
		{
            LogHelper.WriteTraceLog(ModuleType.Syrebex, UpLogType.OperateBi,
   this.GetType().Name, "DatabaseErrorStartExitApplication");
            // ForceExitApplication returns early (ForceExitSet is async void), so shutdown
            // continues while the message box is shown.
            ForceExitApplication();
            DispatcherHelper.RunAsync(new Action(() =>
                        {
                            // The drive is shown with its colon replaced by a space, so "C:"
                            // appears as "C ".
                            MessageBoxHelper.MessageNormal(this, string.Format(Application.Current.FindResource("Error_NotEnoughSystemDiskSpaceRunGallery") as string, Environment.GetEnvironmentVariable("systemdrive").ToString().Replace(":", " ")),
                                Application.Current.FindResource("Error_EndProcess") as string, string.Empty, Visibility.Collapsed);
                            OpenWaitingWindow(FindResource("Exit_Loading") as string);
                            //隐藏托盘图标
                            App.HideNotifyIcon(false);
                            //关闭loading页面
                            CloseWaitingWindow();
                            //结束进程
                            Process.GetCurrentProcess().Kill();
                            Environment.Exit(0);
                        }));
		}

        /// <summary>
        /// Checks the system drive's free space once a second on a worker thread and exits the loop
        /// either on low space, after triggering shutdown, or on the first exception.
        /// </summary>
        private void RefreshSystemDiskSpace()
        {
            var flag = true;
            LogHelper.WriteBeginTraceLog(ModuleType.Syrebex, UpLogType.OperateBi,
this.GetType().Name, "RefreshSystemDiskSpace");
            while (flag)
            {
                // The first check happens one second after start.
                Thread.Sleep(1000);
                try
                {
                    string systemDrive = Environment.GetEnvironmentVariable("systemdrive");
                    var freedisk = FileHelper.GetDiskFreeSpace(systemDrive + System.IO.Path.DirectorySeparatorChar);
                    // The limit comes from the client properties, not the fixed 200 that
                    // CheckSystemDiskSpace uses.
                    if (freedisk < ShareData.PcclientProperties.SystemDiskRunSpace)
                    {
                        flag = false;
                        LogHelper.WriteEndTraceLog(ModuleType.Syrebex, UpLogType.OperateBi,
            this.GetType().Name, "RefreshSystemDiskSpace");
                        // Shutdown starts at once; the queued message box then waits for the user
                        // before killing the process.
                        ForceExitApplication();
                        DispatcherHelper.RunAsync(new Action(() => {
                            MessageBoxHelper.MessageNormal(this, string.Format(Application.Current.FindResource("Error_NotEnoughSystemDiskSpaceRunSoftWare") as string, ShareData.PcclientProperties.SystemDiskRunSpace.ToString(), Environment.GetEnvironmentVariable("systemdrive").ToString().Replace(":", " ")),
                                Application.Current.FindResource("Error_EndProcess") as string, string.Empty, Visibility.Collapsed);
                            OpenWaitingWindow(FindResource("Exit_Loading") as string);
                            //隐藏托盘图标
                            App.HideNotifyIcon(false);
                            //关闭loading页面
                            CloseWaitingWindow();
                            //结束进程
                            Process.GetCurrentProcess().Kill();
                            Environment.Exit(0);

                        }));

                    }
                }
                catch (Exception ex)
                {
                    // Any failure ends the monitoring for the rest of the session; nothing
                    // restarts it.
                    flag = false;
                    LogHelper.WriteErrorLog(ex.Message);
                    LogHelper.WriteEndTraceLog(ModuleType.Syrebex, UpLogType.OperateBi,
            this.GetType().Name, "RefreshSystemDiskSpace");
                }
            }
        }



        /// <summary>
        /// 退出应用程序
        /// </summary>
        public void ForceExitApplication()
        {
            // The window is brought back synchronously, then shutdown starts without waiting; the
            // caller must end the process itself.
            LogHelper.WriteBeginTraceLog(ModuleType.Standard, UpLogType.OperateCloudAlbum,
                this.GetType().Name, "ForceExitApplication", "Exit:Start");
            Dispatcher.Invoke(new Action(() =>
            {
                if (Visibility == Visibility.Hidden)
                {
                    App.ActiveWindow();
                }
            }));
            // ForceExitSet is async void, so this returns at its first await.
            ForceExitSet();
			LogHelper.WriteTraceLog(ModuleType.Standard, UpLogType.OperateCloudAlbum,
				this.GetType().Name, "ForceExitApplication", "StopAsync");

        }

        /// <summary>
        ///     退出app设置
        /// </summary>
        private async void ForceExitSet()
        {
            // Same as ExitSet except that it opens no loading window, does not stop the sync
            // process, fails transfers only when the transfer window exists, and never ends the
            // process.
            LogHelper.WriteTraceLog(ModuleType.Standard, UpLogType.OperateCloudAlbum,
                this.GetType().Name, "ExitSet", "ExitSet");
            try
            {

	            OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.EXIT, OperateType.Button, 1,
			        OperationLogManger.GetExtend(Pairing.PairedWith("IsDelCache", ShareData.UserPropertiesShow.IsDelCacheFile)), 0L, OprTypeDelayedFlag.Delayed);

	            // Transfers are marked failed without showing logout text (false, false).
	            if (App._transferWindow != null)
	            {
		            await App._transferWindow.Failure(false, false);
	            }

				LogHelper.WriteTraceLog(ModuleType.Standard, UpLogType.OperateCloudAlbum,
				  this.GetType().Name, "ExitSet", "HideNotifyIcon");
              BiLogManager.Instance.OperateLog(UpLogType.OperateCloudAlbum, new Dictionary<string, object>() { { "ExitSet", "HideNotifyIcon" } });

				//下线
				if (CheckNetHelper.Instance.OnlineStatus)
					PCInterfaceFactory.Instance.HttpRequest<object>(BasicType.UserDeviceUnRegister,
							new object());
				LogHelper.WriteTraceLog(ModuleType.Standard, UpLogType.OperateCloudAlbum,
						this.GetType().Name, "ExitSet", "UserDeviceUnRegister:" + CheckNetHelper.Instance.OnlineStatus);
                BiLogManager.Instance.OperateLog(UpLogType.OperateCloudAlbum, new Dictionary<string, object>() { { "ExitSet", "UserDeviceUnRegister:" + CheckNetHelper.Instance.OnlineStatus } });

				// 进程退出前保存RT到存储
				RTChangeAT.DecryptGetAT(true);
                LogHelper.WriteTraceLog(ModuleType.Standard, UpLogType.OperateCloudAlbum,
                        this.GetType().Name, "ExitSet", "Refresh RT Time");
                BiLogManager.Instance.OperateLog(UpLogType.OperateCloudAlbum, new Dictionary<string, object>() { { "ExitSet", "Refresh RT Time" } });
                // Once CloseTasks finishes the client is idle; the process keeps running until the
                // caller kills it.
                await CloseTasks();
			}
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// Returns false only when the measured free space is below 200; any error counts as enough
        /// space.
        /// </summary>
        private bool CheckSystemDiskSpace(string systemDrive)
        {
            try
            {
                // Example: "C:" becomes "C:\" with DirectorySeparatorChar on Windows; the log line
                // then reads like "C:512M" for a free value of 512.
                var freedisk = FileHelper.GetDiskFreeSpace(systemDrive + System.IO.Path.DirectorySeparatorChar);
                LogHelper.WriteTraceLog(ModuleType.Syrebex,
                    UpLogType.OperateBi,
                    GetType().Name, "CheckSystemDiskSpace", "CheckSystemDiskSpace:" + $"{systemDrive}{freedisk}M");
                if (freedisk < 200  )
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
            // Also reached after an exception, so failed measurements never trigger the low-space
            // warning.
            return true;
        }

        #region 主界面加载完成事件

        /// <summary>
        /// 主界面初始化Loaded
        /// </summary>
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Login initialization starts as a task that is not awaited, so the rest of this
            // handler runs at once on the UI thread.
            Task.Factory.StartNew(LoginInit);

            // The sync-disk tab is enabled only on qualifying OS versions.
            if (OSHelper.IsQualifiedOsVersion())
            {
                ShareData.UserPropertiesShow.IsSyncDiskTabShow = true;
            }
            //首次登录且同步开关打开时启动同步程序
            if (ShareData.UserPropertiesShow.isFirstLogin == 1 && (ShareData.UserPropertiesShow.IsSyncSwitchOpen))
            {
                // On first login with sync enabled, the sync executable beside this one is started
                // with the sync folder in UTF-8 form, then the monitor gets the root folder and
                // starts its timer.
                var HuaweisyncEntryName = "GalvorioSyncFile.exe";
                string startPath = AppDomain.CurrentDomain.BaseDirectory;
                var syncPath = "";
                syncPath =
                    $@"{startPath}\{HuaweisyncEntryName}";
                try
                {
                    // The start is queued onto the dispatcher; the try around it covers only the
                    // queuing, because the lambda runs later.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var fileInfo = new DirectoryInfo(syncPath);
                        var syncCloudFolder = ShareData.UserPropertiesShow.SyncCloudFolder;
						// The folder is passed as an argument after conversion with
						// FileHelper.GetUtf8.
						Process.Start(fileInfo.FullName, FileHelper.GetUtf8(syncCloudFolder));
						MonitorHelper.Instance.SetSyncRoot(ShareData.UserPropertiesShow.SyncCloudFolder);
						MonitorHelper.Instance.InitTimer();
					}));
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(ex.Message);
                }
            }
            
            // Removes itself so a later Loaded event does not repeat the login work.
            Loaded -= BaseWindow_Loaded;
            // Size and move checks are attached only now, so the window's initial layout does not
            // trigger the upload-manager swap.
            SizeChanged += MainWindow_SizeChanged;
            LocationChanged += MainWindow_LocationChanged;
            // Resizing is enabled only now, after loading.
            ResizeMode = ResizeMode.CanResize;
            // Removing before adding makes sure the frame-load handler is attached exactly once.
            portal.FrameLoadEndAction -= Portal_FrameLoadEndAction;
            portal.FrameLoadEndAction += Portal_FrameLoadEndAction;
            // Must come before LoginSuccessed, whose background checks post UI work through
            // DispatcherHelper.
            DispatcherHelper.InitDispatcher(Application.Current.Dispatcher);
            LoginSuccessed();
			LogHelper.WriteEndTraceLog(ModuleType.Syrebex, UpLogType.OperateBi,
				this.GetType().Name, "BaseWindow_Loaded", "MainWindow Load End");
            // A non-empty auto-login config entry counts as an automatic login; it is logged as
            // Automatic with IsAutoLogin 1, otherwise as Button with 0.
            var configAutoLogin = ConfigEntityManager.GetInstance().GetConfigContentByType(ConfigEntityType.AutoLogin) as byte[];
            var isAutoLogin = false;
            OperateType? boInNumberType=OperateType.Button;
            if (configAutoLogin != null && configAutoLogin.Length > 0)
            {
                boInNumberType = OperateType.Automatic;
                isAutoLogin = true;
            }
            // The log carries the language and the auto-login flag as extra fields.
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.INTO_LOGIN_BTN, boInNumberType.Value, 1, OperationLogManger.GetExtend(Pairing.PairedWith("lang", ShareData.UserPropertiesShow.Language), Pairing.PairedWith("IsAutoLogin", Convert.ToInt32(isAutoLogin))));
            // 在登陆成功之后，判断“创建快捷方式”的标识位 
            bool flagCreateLink = ChecklinkExist();
            // When no shortcut exists and prompting is enabled, CreateLink asks and then shows the
            // auto-login window itself; otherwise that window is shown directly here under the
            // same conditions.
            if (!flagCreateLink)
            {
                CreateLink();
            }
            else {
                // The auto-login window opens only when auto-login is off, this is not a
                // ButlerLogin start, and the window has not appeared before.
                if (!ShareData.UserPropertiesShow.IsAutoLogin && !ShareData.ButlerLogin && !ShareData.UserPropertiesShow.IsAppearAutomaticLoginWindow)
                {
                    ShowAutomaticLoginWindow();
                }
            }
        }

        /// <summary>
        /// 登录初始化
        /// </summary>
        private void LoginInit()
        {
            // Runs as a background task. Any exception skips the remaining steps and is logged; no
            // retry happens here.
            try
            {
				//获得并加载PC端属性（包括C2C/S2C下载传输速率阀值等）
				GetPcclientProperties.GetProperties();
                // HasInit is set right after the properties load, before the UI and registration
                // steps.
                ShareData.HasInit = true;
                // The capacity display is updated synchronously on the UI thread: gradient color
                // by full status, capacity shown, loading hidden.
                Dispatcher.Invoke(new Action(() =>
                {
                    var capacityUsageModel = (DataContext as MainWindowViewModel).MainWindowIndexControlViewModel.CapacityUsageModel;
                    mainModulesUI.ChangeGradientStopColor(capacityUsageModel.FullStatus == Visibility.Visible);
                    capacityUsageModel.Visibility = Visibility.Visible;
                    capacityUsageModel.ShowLoading = Visibility.Collapsed;
                }));

                LogHelper.WriteBeginTraceLog(ModuleType.Syrebex, UpLogType.OperateBi,
                        this.GetType().Name, "ContinueLoginOperation", "UserDeviceRegister");
                BiLogManager.Instance.OperateLog(UpLogType.OperateBi, new Dictionary<string, object>() { { "ContinueLoginOperation", "UserDeviceRegister" } });
                //调用上线
                var registerResult = LoginOperation.Instance.UserDeviceRegister();
                // Registration comes first, then the last operation devices load.
                _viewModel.GetLastOperationDevices();

                #region 获取用户昵称和头像

                // Runs synchronously on this background task; it posts its UI updates itself.
                GetUserInfo();
                LogHelper.WriteEndTraceLog(ModuleType.Syrebex, UpLogType.OperateBi,
                        this.GetType().Name, "ContinueLoginOperation", "GetGOpenUser");
                BiLogManager.Instance.OperateLog(UpLogType.OperateBi, new Dictionary<string, object>() { { "ContinueLoginOperation", "GetGOpenUser" } });
                // 线上线下环境方便测试数据问题的系统配置初始化

                if (!string.IsNullOrEmpty(ShareData.UserInfo.CountryCode))
                {
                    // System configuration is set up only when a country code is known.
                    SysConfInitManger.SysConfInit();
                    BiLogManager.Instance.OperateLog(UpLogType.OperateBi, new Dictionary<string, object>() { { "ContinueLoginOperation", "SysConfInit" } });
                }

                Service.Static.SetNotice.RefaceStatus();
                #endregion
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog(e);
            }
        }
        /// <summary>
        /// 刷新头像和用户名
        /// </summary>
        private void MainWindowIndexControlViewModel_RetryGetUserInfo()
        {
            // The retry runs on a background thread so the blocking service call does not freeze
            // the UI.
            new Thread(() =>
            {
                GetUserInfo();
            })
            { IsBackground = true }.Start();
        }
        /// <summary>
        /// 获取头像和用户名
        /// </summary>
        private void GetUserInfo() {
            #region 获取用户昵称和头像
            // Blocking service call with ShareData.UserInfo.AT. On success it fills name, picture
            // and background; on null it clears the name and shows the retry control.
            LogHelper.WriteBeginTraceLog(ModuleType.Syrebex, UpLogType.OperateBi,
                    this.GetType().Name, "ContinueLoginOperation", "GetGOpenUser");
            var userInfo = UIDInterface.GetUserInfo(ShareData.UserInfo.AT);
            if (userInfo != null)
            {
                BitmapImage image = null;
                // The head image is cropped before the switch to the UI thread; a malformed URL
                // leaves image null and skips the picture update.
                if (Uri.IsWellFormedUriString(userInfo.headPictureURL , UriKind.Absolute))
                    image = LoginOperation.Instance.GetCutHeadImage(new Uri(userInfo.headPictureURL));
                // Invoke waits for the UI updates, so the caller's end-trace follows them.
                Dispatcher.Invoke(new Action(() =>
                {
                    (DataContext as MainWindowViewModel).MainWindowIndexControlViewModel.LoadingVisibility = Visibility.Collapsed;
                    _viewModel.MainWindowIndexControlViewModel.UserInfoRetry = Visibility.Collapsed;
                    if (Uri.IsWellFormedUriString(userInfo.headPictureURL , UriKind.Absolute))
                    {
                        ShareData.UserInfo.HeadImg = new Uri(userInfo.headPictureURL);
	                    ShareData.UserInfo.BackgroundImage = HeadImageCutConverter.Instance.CutImage(image, 300, 656);
                    }
                    // A null display name keeps the current name rather than clearing it.
                    if (userInfo.displayName != null) ShareData.UserInfo.UserName = userInfo.displayName;
                }));
            }
            else {
                // A failed lookup clears the name, which makes ChangeModulesAction try again on
                // the next switch to Home.
                ShareData.UserInfo.UserName = string.Empty;
                Dispatcher.Invoke(new Action(() =>
                {
					(DataContext as MainWindowViewModel).MainWindowIndexControlViewModel.LoadingVisibility = Visibility.Collapsed;
                    _viewModel.MainWindowIndexControlViewModel.UserInfoRetry = Visibility.Visible;
                }));
            }
            #endregion
        }
        /// <summary>
        /// show 自动登录窗口
        /// </summary>
        private void ShowAutomaticLoginWindow() {

            // Queued so it opens after the current UI work; modal and owned by this window.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                AutomaticLoginWindow autoLoginWind = new AutomaticLoginWindow();
                autoLoginWind.Owner = this;
                autoLoginWind.ShowDialog();
            }));
            
        }
        /// <summary>
        /// 创建快捷方式
        /// </summary>
        private void CreateLink()
        {
            // Queued onto the dispatcher; the shortcut prompt and then, if needed, the auto-login
            // window open one after the other on the UI thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // The prompt has a "do not remind" checkbox whose state is read back through
                // ShareData.isChooseNotRemind.
                var msgBoxResult = MessageBoxHelper.ShowWithCheckBox(this, Application.Current.FindResource("CreateShortcut_Message").ToString(), Application.Current.FindResource("Prompt_Title").ToString(), MessageBoxButton.OKCancel, MessageBoxImage.None, Application.Current.FindResource("CreateShortcut_Ok").ToString(), Application.Current.FindResource("DataGrid_Column_Cancel").ToString(), Visibility.Visible, Visibility.Visible, false, SyreBex.Common.Enum.MessageBoxStyle.Normal, true, true, null, Visibility.Visible, false);
                // OK creates the shortcut and writes NoticeCreateLink = 0, so ChecklinkExist no
                // longer prompts.
                if (msgBoxResult == MessageBoxResult.OK)
                {
                    try
                    {
                        // The link is named by the MainWindow_Title resource plus ".lnk" on the
                        // current user's desktop, not on the shared desktop.
                        string sDesktop =
                            System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), FindResource("MainWindow_Title").ToString() + ".lnk");
                        string appPath = Process.GetCurrentProcess().MainModule.FileName;
                        //先在桌面上创建快捷方式
                        WshShell shell = new WshShell();
                        
                        // CreateShortcut returns a shortcut object for the path; nothing is
                        // written until Save.
                        WshShortcut shortcut = (WshShortcut)shell.CreateShortcut(sDesktop);
                        shortcut.TargetPath = appPath;
                        shortcut.Arguments = "";
                        shortcut.Description = FindResource("MainWindow_Title").ToString();
                        shortcut.WorkingDirectory = Environment.CurrentDirectory;
                        shortcut.IconLocation = appPath;
                        shortcut.WindowStyle = 1;
                        // The ini flag is updated only after Save succeeds; a failure leaves it
                        // set, so the prompt returns next time.
                        shortcut.Save();
                        //创建完成后，更新“创建快捷方式”的标识位
                        IniFileHelper ifh = new IniFileHelper(FileHelper.SettingPath);
                        //更新setting文件
                        ifh.IniWriteValue("Setting", "NoticeCreateLink", "0");
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteErrorLog(ex);
                    }
                }
                else
                {
                    // 判断是否勾选“不再提醒复选框”
                    if (ShareData.isChooseNotRemind == 1)
                    {
                        // Cancel also stops future prompts, but only when the "do not remind" box
                        // was checked.
                        IniFileHelper ifh = new IniFileHelper(FileHelper.SettingPath);
                        //更新setting文件
                        ifh.IniWriteValue("Setting", "NoticeCreateLink", "0");
                    }
                }
                // The auto-login window follows the shortcut prompt here, because
                // BaseWindow_Loaded skips it on the CreateLink path.
                if (!ShareData.UserPropertiesShow.IsAutoLogin && !ShareData.ButlerLogin && !ShareData.UserPropertiesShow.IsAppearAutomaticLoginWindow)
                {
                    ShowAutomaticLoginWindow();
                }

            }));
        }
        /// <summary>
        /// 判断快捷方式是否存在
        /// </summary>
        private bool ChecklinkExist()
        {
            // 先判断设置中标识位是否不需要创建
            IniFileHelper ifh = new IniFileHelper(FileHelper.SettingPath);
            // true means "do not prompt". Any ini value other than "1", including a missing one,
            // gives true.
            string flagnotice = ifh.IniReadValue("Setting", "NoticeCreateLink");
            // Prompting is on. The shared desktop is checked first, then the user's desktop; each
            // is searched by title name and then by any .lnk that targets this executable.
            if (flagnotice != "1") return true;
            else
            {
                // 判断桌面文件夹中有无快捷方式
                string desktopfolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
                //含后缀名的文件名
                string sDesktop =
                    System.IO.Path.Combine(desktopfolder, FindResource("MainWindow_Title").ToString() + ".lnk");

                // When the titled link is absent, every .lnk on the shared desktop is opened to
                // compare its target with this executable's path.
                if (!File.Exists(sDesktop))
                {
                    string appPath = Process.GetCurrentProcess().MainModule.FileName;
                    WshShell shell = new WshShell();
                    // The first match ends the search with true; no match goes on to the user's
                    // desktop.
                    foreach (var lnkPath in Directory.GetFiles(desktopfolder, "*.lnk"))
                    {
                        WshShortcut lnkshortcut = (WshShortcut)shell.CreateShortcut(lnkPath);
                        // The comparison is an exact string match with the running executable's
                        // full path.
                        if (lnkshortcut.TargetPath == appPath)
                        {
                            return true;
                        }
                    }
                }
                else return true;

                //桌面中保存在用户文件夹中的快捷方式
                string sDesktopwith = System.IO.Path.Combine(
                    System.Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), FindResource("MainWindow_Title").ToString() + ".lnk");
                // Same two steps on the user's desktop.
                if (!File.Exists(sDesktopwith))
                {
                    string appPath = Process.GetCurrentProcess().MainModule.FileName;
                    WshShell shell = new WshShell();
                    foreach (var lnkPath in Directory.GetFiles(System.Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "*.lnk"))
                    {
                        WshShortcut lnkshortcut = (WshShortcut)shell.CreateShortcut(lnkPath);
                        if (lnkshortcut.TargetPath == appPath)
                        {
                            return true;
                        }
                    }
                }
				else return true;
                // Reached only when neither desktop has the titled link or any link to this
                // executable.
                return false;
            }
        }
        #endregion

        #region 右键菜单
        /// <summary>
        /// Context menus are suppressed unless the element that opened them has a BindingGroup.
        /// </summary>
        private void BaseWindow_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var element = e.OriginalSource as FrameworkElement;
            if (element.BindingGroup == null)
            {
                e.Handled = true;
            }
        }
        #endregion

        #region WindowTopBar

        private void BaseWindow_Closed(object sender, EventArgs e)
        {
            // Releases the single-instance registration when the window really closes, which
            // happens only after ApplicationExitSet.
            SingleInstance<App>.Cleanup();
        }

        /// <summary>
        /// The click is logged both as a basic event and as a switch to the message-center module.
        /// </summary>
        private void _viewModel_ShowTransferWindowAction()
        {
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.COLLECTION_SCHEDULE, OperateType.Button, 1);
			//打开传输列表窗口并激活焦点，手动切换到传输窗口
			App.ActiveTransferWindow();
            OperationLogManger.Instance.OperateSwitchModuleLog(OperateSwitchModuleEventType.MsgCenter, OperateType.Button, null, 1);
        }

        private void _viewModel_ShowSetupWindowAction()
        {
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.INTO_SETUP_BTN, OperateType.Button, 1);
            App.notificationWindow.ShowSetUpWindow();
        }
        private void TransferCompletePCCall(PCCallPortalEventArgs args)
        {
            // Queued onto the dispatcher and forwarded even when the portal is hidden, unlike
            // SoundPCCall.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _viewModel.PortalViewModel.PCCallPortal(args.ModuleType, args.MethodName, args.ArrParams);
            }));
        }

        #endregion;

        #region 测试代码

        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            // Navigates the portal to whatever URL is typed in tbUrl.
            portal.Refresh(tbUrl.Text);
        }
        #endregion

        #region IApp 成员

        /// <summary>
        /// Delegates to App, which applies the language for the whole application.
        /// </summary>
        public void LoadLanguage(string language)
        {
            App.LoadLanguage(language);
        }

        private void btnVideo_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region IApp成员

        public void Init()
        {
        }

        public void Logout()
        {
            // Queued onto the dispatcher so callers on other threads can trigger logout.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _viewModel.On_LogInOrOut(true);
            }));
        }

        public void Exit()
        {
            // Queued for the same reason; the exit prompts open on the UI thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ExitApplication();
            }));
        }

        #endregion

        #region IPopupOperate 成员

        public System.Windows.Window CreatePopup(PopupType.PopupEnum popupType, params object[] param)
        {
            // Window-type popups are stored in _popup and returned. ReLogin, LoadError,
            // OpenRecycleBin and OpenPurchaseSpaceWindow leave _popup unchanged, so they return
            // whatever it already held.
            switch (popupType)
            {
                case PopupType.PopupEnum.WaitBox:
                    // The wait box is centered on this window and titled from Export_Going; the
                    // caller decides between Show and ShowDialog.
                    _popup = new LoadingBoxWindow
                    {
                        Owner = this,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Title = FindResource("Export_Going").ToString()
                    };
                    break;
                case PopupType.PopupEnum.TipsSucess:
                    // param[0] is the exported file's path. The link text and path go into the
                    // tip's view model, and the file's size is read for the BI log.
                    _popup = new TipsWindow
                    {
                        Owner = this,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    };
                    (_popup.DataContext as TipsViewModel).AllString = Application.Current.FindResource("ExportContact_Sucess").ToString() + Application.Current.FindResource("Export_Sucess_End").ToString();
                    (_popup.DataContext as TipsViewModel).LinkString = Application.Current.FindResource("Export_Sucess_End").ToString();
                    (_popup.DataContext as TipsViewModel).FilePath = param[0].ToString();
                    // new FileInfo(...).Length throws if the file does not exist;
                    // _viewModel_ExportLoadingAction catches that, the other callers do not.
                    BiLogManager.Instance
                            .OperateLog(UpLogType.EXPORT_CONTACT, new Dictionary<string, object>() { { "size", new FileInfo(param[0].ToString()).Length.ToString() } }
                            );
                    break;
                case PopupType.PopupEnum.TipsFailed:
                    // The failure tip shows the concatenated failure text and no file link.
                    _popup = new TipsWindow
                    {
                        Owner = this,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    };
                    (_popup.DataContext as TipsViewModel).AllString = Application.Current.FindResource("ExportContact_Failed").ToString() + Application.Current.FindResource("Export_Failed_End").ToString();
                    break;
                case PopupType.PopupEnum.ReLogin:
                    // The prompt is posted from a background task to the dispatcher, so
                    // CreatePopup returns at once. param[0] is the message's resource key.
                    Task.Factory.StartNew(() =>
                                              Dispatcher.Invoke(new Func<Task>(async () =>
                                              {
	                                              // A hidden window is brought back so the error
	                                              // dialog has a visible owner.
	                                              if (Visibility == Visibility.Hidden)
	                                              {
		                                              App.ActiveWindow();
	                                              }
	                                                  // MessageError uses the resource named by param[0];
	                                                  // a null param[0] becomes "" through the
	                                                  // concatenation.
	                                                  if (
													  MessageBoxHelper.MessageError(this,
                                                          FindResource((param[0] + string.Empty))
                                                              .ToString(),
														  FindResource("FullPrompt_Btn").ToString(), "", Visibility.Collapsed, Visibility.Collapsed, true) == MessageBoxResult.OK)
                                                  {
                                                      // OK restarts with the default needKeepUserLoginInfo
                                                      // false, so RTChangeAT.DeleteRT runs before the
                                                      // restart.
                                                      await MainLogOutRestartClientAsync();
                                                  }
                                              }))

                        );
                    break;
                case PopupType.PopupEnum.LoadError:
                    // Module buttons are enabled again before the error shows, so the user can
                    // pick another module.
                    _viewModel.MainWindowIndexControlViewModel.IsModuleCanClick = true;
                    PopupDialogHelper.MessageError(this, 
                        FindResource("NetSkipErrorNotice") as string);
                    break;
                case PopupType.PopupEnum.OpenRecycleBin:
                    // Modal recycle-bin management window owned by the main window.
                    var cloudSpaceManagementWindow = new CloudSpaceManagementWindow();
                    cloudSpaceManagementWindow.Owner = Application.Current.MainWindow;
                    cloudSpaceManagementWindow.ShowDialog();
                    break;
                case PopupType.PopupEnum.OpenPurchaseSpaceWindow:
                    ShowPurchaseSpaceWindow();
                    break;
            }
            // May be null or an earlier window for the non-window cases.
            return _popup;
        }

        public void ClosePopup()
        {
            // Closes without clearing the field, so a second call closes the same window again.
            if (_popup != null)
            {
                _popup.Close();
            }
        }
        
        /// <summary>
        /// 打开购买空间窗口
        /// </summary>
		public void ShowPurchaseSpaceWindow()
        {
            // Opens the purchase window once and brings it forward on later calls;
            // ResetPurchaseSpaceWindow closes it and clears the field.
            LogHelper.WriteTraceLog(ModuleType.Free, UpLogType.BrowserOperate,
                        this.GetType().Name, "ShowPurchaseSpaceWindow", "Open PurchaseSpaceWindow");
            // The mask shows before the window opens; this method never hides it.
            ShowMask(true);
            // Invoke blocks the caller until the dispatcher work ends, which for a new window
            // means until its ShowDialog returns.
            Dispatcher.Invoke(new Action(() =>
            {
                // No window yet: a new one is made, owned by this window if visible, otherwise
                // centered on screen, then shown modally.
                if (upgradeSpaceWindow == null)
                {
                    upgradeSpaceWindow = new PurchaseSpaceWindow();
                    // A hidden owner would put the dialog off screen, so the screen is used
                    // instead.
                    if (Visibility == Visibility.Visible)
                        upgradeSpaceWindow.Owner = this;
                    else
                    {
                        upgradeSpaceWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    }
                    upgradeSpaceWindow.ShowDialog();
                }
                else
                {
                    if (Visibility == Visibility.Visible)
                        upgradeSpaceWindow.Owner = this;
                    else
                    {
                        upgradeSpaceWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    }
                    // Existing window: setting Topmost true then false brings it to the front
                    // without keeping it above other windows.
                    upgradeSpaceWindow?.Activate();
                    upgradeSpaceWindow.Topmost = true;
                    upgradeSpaceWindow.Topmost = false;
                }
            }));
        }
        private void ResetPurchaseSpaceWindow() {
            
            // If the dispatcher call fails, the field is still cleared so the next open builds a
            // new window.
            try
            {
                LogHelper.WriteTraceLog(ModuleType.Free, UpLogType.BrowserOperate,
                        this.GetType().Name, "ResetPurchaseSpaceWindow", "close PurchaseSpaceWindow");
                Dispatcher.Invoke(new Action(() =>
                {
                    // The field is cleared right after closing, so the next
                    // ShowPurchaseSpaceWindow creates a new window.
                    upgradeSpaceWindow?.Close();
                    upgradeSpaceWindow = null;
                }));
            }
            catch (Exception e)
            {
                upgradeSpaceWindow = null;
                LogHelper.WriteErrorLog("class:" + GetType().Name + "-Method:" + "ResetPurchaseSpaceWindow" + "-Exception:" + e.Message);
            }
        }
        #endregion

        /// <summary>
        /// 上传一阶段预留功能直接进行拦截，是否支持拖拽上传，由产品控制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BaseWindow_PreviewDragEnter(object sender, DragEventArgs e)
        {
            // File drags are refused at this window level and marked handled, so child controls do
            // not get DragEnter for files.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        private void BaseWindow_PreviewDragOver(object sender, DragEventArgs e)
        {
            // File drags are refused unless the Gallery page is open outside the picture-detail
            // view, where Copy is allowed.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.None;
                // App._transferWindow must exist here; it is read directly.
                if (PageType.Gallery.Equals(ShareData.CurrentPageType) && 
                    !App._transferWindow._viewModel.IsGalleryPicDetail)
                    {
                        e.Effects = DragDropEffects.Copy;
                    }
                e.Handled = true;
            }
        }
      
        private async void Portal_WebDragOver(object sender, WebDrapOverEventArgs e)
        {
            // Space is checked first and may already show a warning or the purchase prompt; too
            // little space cancels the drop.
            if (!await HasEnoughSpace()) return;
			// Drops are ignored while a picture-detail view is open.
			if (App._transferWindow._viewModel.IsGalleryPicDetail)
            {
	            return;
            }
            int errorCount = 0;
            // The file names are copied to an array once so the count and each path can be
            // checked.
            string[] dragFiles = e.FileNames.ToArray();
            List<string> correctFiles = new List<string>();
            // Drops of more than UploadMaxCount files are refused as a whole, with the limit
            // formatted as "{0:N0}" (e.g., 5000 as "5,000" in an English culture).
            if (dragFiles!=null && dragFiles.Length > 0)
            {
                // 拖拽文件数超过单次上传上限时提示
                if (dragFiles.Length > ShareData.PcclientProperties.UploadMaxCount)
                {
                    MessageBoxHelper.MessageError(this, string.Format(FindResource("Upload_Warning_OverCount") as string, string.Format("{0:N0}", ShareData.PcclientProperties.UploadMaxCount)), 
                        FindResource("FullPrompt_Btn") as string, "", Visibility.Collapsed, Visibility.Collapsed, false);
                }
                else
                {
                    // Each file's extension is compared with the allowed image formats; matches
                    // are kept, others counted.
                    foreach (var filePath in dragFiles)
                    {
                        // The text after the last dot, lower-cased: "D:\pics\IMG.JPG" gives "jpg".
                        // A name with no dot gives LastIndexOf -1, so the whole path, lower-cased,
                        // is used.
                        var filePathLastName = filePath.Substring(filePath.LastIndexOf(".") + 1, filePath.Length - filePath.LastIndexOf(".") - 1).ToLower();
                        if (!GlobalConstDescription.UPLOADIMAGEFORMAT.Contains(filePathLastName))
                        {
                            errorCount++;
                        }
                        else
                        {
                            correctFiles.Add(filePath);
                        }
                    }

                    // With rejects, nothing uploads if all were rejected; otherwise the user
                    // confirms uploading only the accepted files.
                    if (errorCount > 0)
                    {
                        // All rejected: only a message, no upload.
                        if (errorCount == dragFiles.Length)
                        {
                            MessageBoxHelper.MessageNormal(this, FindResource("Error_MainWindowGalleryWebDragAllFileCountFormat") as string + FindResource("Error_MainWindowGalleryWebDragFileContent"), FindResource("FullPrompt_Btn") as string, "",Visibility.Collapsed);

                        }
                        else
                        {
                            // One reject uses the singular resource, more use the plural
                            // ("...Formats"); both upload correctFiles on OK.
                            if (errorCount <= 1)
                            {
                                if (MessageBoxHelper.MessageOKCancel(this, string.Format(FindResource("Error_MainWindowGalleryWebDragPartFileCountFormat")as string, errorCount," ") + FindResource("Error_MainWindowGalleryWebDragFileContent"), FindResource("Button_Confirm") as string, FindResource("Button_Cancel") as string, Visibility.Collapsed, Visibility.Collapsed, SyreBex.Common.Enum.MessageBoxStyle.Normal) == MessageBoxResult.OK)
                                {
                                    App._transferWindow.DragFilesIntoPC(correctFiles);
                                }
                            }
                            else
                            {
                                if (MessageBoxHelper.MessageOKCancel(this, string.Format(FindResource("Error_MainWindowGalleryWebDragPartFileCountFormats") as string, errorCount, " ") + FindResource("Error_MainWindowGalleryWebDragFileContent"), FindResource("Button_Confirm") as string, FindResource("Button_Cancel") as string, Visibility.Collapsed, Visibility.Collapsed, SyreBex.Common.Enum.MessageBoxStyle.Normal) == MessageBoxResult.OK)
                                {
                                    App._transferWindow.DragFilesIntoPC(correctFiles);
                                }
                            }
                        }
                    }
                    else
                    {
                        // No rejects: every dropped file uploads without a prompt.
                        App._transferWindow.DragFilesIntoPC(new List<string>(dragFiles));
                    }
                }
            }
        }

        private void MainUserInfoHeaderLogOut()
        {
            // Same path as the tray logout: asks the view model to log out.
            _viewModel.On_LogInOrOut(true);
        }

        /// <summary>
        /// open 转圈圈
        /// </summary>
        public void OpenWaitingWindow(string title=null)
        {
            // The mask and flag are set at once on the calling thread; the window itself is queued
            // onto the dispatcher.
            _viewModel.MaskOpenWaitingWindowVisibility = Visibility.Visible;
            ShareData.hasWaitingWindow = true;
            // Nothing happens if a waiting window already exists; the title is used only when a
            // new one is made.
            Dispatcher.BeginInvoke(new Action(() => 
            {            
			    App.ActiveWindow();
				// A null or empty title falls back to the Data_Loading resource.
				if (_waitingWindow == null)
                {
                    if (string.IsNullOrEmpty(title))
                    {
                        title = FindResource("Data_Loading") as string;
                    }
                    _waitingWindow = new LoadingBoxWindow
                    {
                        Owner = this,
                        Title = title
                    };
                    // ShowDialog blocks this queued callback until CloseWaitingWindow's queued
                    // Close runs.
                    _waitingWindow.ShowDialog();
                } 
            }));
        }
        /// <summary>
        /// open 转圈圈
        /// </summary>
        public void OpenWaitingWindow(int count, string title = null)
        {
            // Same as the single-argument overload, but with a counting window; the title is
            // passed through even when null.
            _viewModel.MaskOpenWaitingWindowVisibility = Visibility.Visible;
            ShareData.hasWaitingWindow = true;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                App.ActiveWindow();
                if (_waitingWindow == null)
                {
                    // The count is given to the window, and SetRemainingCount later updates it.
                    _waitingWindow = new LoadingBoxWithCountWindow(count, title) {  Owner = this , Title = title};
                    _waitingWindow.ShowDialog();
                }
            }));
        }
        /// <summary>
        /// 设置剩余数
        /// </summary>
        public void SetRemainingCount()
        {
            // Queued, and ignored unless the current waiting window is the counting type.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_waitingWindow!=null && _waitingWindow is LoadingBoxWithCountWindow)
                {
                    (_waitingWindow as LoadingBoxWithCountWindow).SetRemainingCount();
                }
            }));
        }
        /// <summary>
        /// close 转圈圈
        /// </summary>
        public void CloseWaitingWindow()
        {
            // Flag and mask are reset at once; the close is queued, so it runs after any queued
            // open.
            ShareData.hasWaitingWindow = false;
            _viewModel.MaskOpenWaitingWindowVisibility = Visibility.Collapsed;
            // If no window exists the call only logs, so an extra close does nothing.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_waitingWindow != null)
                {
                    LogHelper.WriteTraceLog(ModuleType.Free, UpLogType.Unknown,
                        GetType().Name, "CloseWaitingWindow", "CloseWaitingWindow Title:" + _waitingWindow.Title);
                    _waitingWindow.Close();
                    _waitingWindow = null;
                }
                else
                {
                    LogHelper.WriteTraceLog(ModuleType.Free, UpLogType.Unknown,
                                GetType().Name, "CloseWaitingWindow", "CloseWaitingWindow is null");
                }
            }));
        }

        /// <summary>
        /// 打开数据迁移窗口
        /// </summary>
        public void OpenDataMigratingWindow()
        {
            // Unlike OpenWaitingWindow, every state change here happens inside the queued
            // callback, so the flag flips only when the dispatcher runs it.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _viewModel.MaskOpenWaitingWindowVisibility = Visibility.Visible;
                AppManager.Instance.App.ShowMask(true);
                ShareData.hasDataMigratingWindow = true;
                App.ActiveWindow();
                // Only one migration window at a time; ShowDialog blocks this callback until
                // CloseDataMigratingWindow closes it.
                if (_dataMigratingWindow == null)
                {
                    LogHelper.WriteTraceLog(ModuleType.Free, UpLogType.Unknown,
                        GetType().Name, "OpenDataMigratingWindow", "OpenDataMigratingWindow");
                    _dataMigratingWindow = new DataMigratingWindow
                    {
                        Owner = this,
                    };
                    _dataMigratingWindow.ShowDialog();
                }
            }));
        }
        /// <summary>
        /// 关闭数据迁移窗口
        /// </summary>
        public void CloseDataMigratingWindow()
        {
            // Mask, flag and window are all reset in one queued callback; a missing window is only
            // logged.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ShareData.hasDataMigratingWindow = false;
                _viewModel.MaskOpenWaitingWindowVisibility = Visibility.Collapsed;
                AppManager.Instance.App.ShowMask(false);
                if (_dataMigratingWindow != null)
                {
                    LogHelper.WriteTraceLog(ModuleType.Free, UpLogType.Unknown,
                        GetType().Name, "CloseDataMigratingWindow", "CloseDataMigratingWindow");
                    _dataMigratingWindow.Close();
                    _dataMigratingWindow = null;
                }else{
                    LogHelper.WriteTraceLog(ModuleType.Free, UpLogType.Unknown,
                                GetType().Name, "CloseDataMigratingWindow", "CloseDataMigratingWindow is null");
                }
            }));
        }

        public bool? ShowDownloadWindow()
        {
            // Invoke is synchronous, so the dialog's result is set before it is returned; null
            // means ShowDialog itself returned null.
            bool? downloadWindowResult = null;
            Dispatcher.Invoke(new Action(() =>
            {
                var downloadWindow = new DownloadWindow(false);
                // Owned by this window when visible; otherwise the application's main window is
                // kept as owner.
                downloadWindow.Owner = Application.Current.MainWindow;
                if (Visibility == Visibility.Visible)
                    downloadWindow.Owner = this;
                else
                    downloadWindow.Owner = Application.Current.MainWindow;
                downloadWindowResult = downloadWindow.ShowDialog();
            }));
            return downloadWindowResult;
        }

        private void Portal_FrameLoadEndAction()
        {
            // IsRefresh skips one load-end after a refresh and clears itself.
            if (_viewModel.IsRefresh)
            {
                _viewModel.IsRefresh = false;
            }
            else
            {
                // On web pages, a finished load re-enables the module buttons, hides the loading
                // indicators and keeps the home UI collapsed.
                if (ShareData.CurrentPageType != PageType.Home)
                {
                    _viewModel.MainWindowIndexControlViewModel.IsModuleCanClick = true;
                    _viewModel.MainWindowIndexControlViewModel.HideModuleItemloading();
                    _viewModel.MainModuleUIVisibility = Visibility.Collapsed;
                }
                // Adds a hidden fixed-position black div (id _div, opacity 0.1, zero size) to the
                // page. ShowMask later stretches it over the page to dim it.
                portal.Mask("var _div=document.createElement('div');_div.id='_div';_div.style.cssText='left:0;top:0;position:fixed;display:none;background:#000000;opacity:0.1;width:0;height:0;zIndex:-1';document.body.appendChild(_div);");
            }
        }

        private void btnSkipToMain_Click(object sender, RoutedEventArgs e)
        {
            // Returns to the home module UI by hiding the portal; the page type is not changed.
            _viewModel.MainModuleUIVisibility = Visibility.Visible;
            portal.Visibility = Visibility.Hidden;
        }


        public void DirectoryNotExist()
        {
            // Invoke blocks until the user dismisses the message; OK sends the portal back to the
            // cloud page.
            Dispatcher.Invoke(new Action(() =>
            {
                if (MessageBoxResult.OK.Equals(MessageBoxHelper.MessageNormal(this, FindResource("CloudDisk_FileNotExist") as string, FindResource("FullPrompt_Btn") as string, "", Visibility.Collapsed)))
                {
                    portal.Refresh(InterfaceDescription.PortalUrl + ShareData.PcclientProperties.GetPortalPath(PageType.CloudView));
                }
            }));
        }

        private void _viewModel_ShowExportFolderBrowserDialogAction(Action<string> callBack)
        {
            // The portal's cookies are copied to the view model, then set as global cookies for
            // the current URL before the dialog opens.
            _viewModel.DicCookies=portal._cookieVisitor.AllCookies;
			// ContinueWith runs on a worker thread, so the dialog is queued back onto the
			// dispatcher.
			portal.SetGlobalCookieAsync(portal.Url).ContinueWith(t =>
				Dispatcher.BeginInvoke(
					new Action(() =>
					{
                        using (OpenFileDialog dialog = new OpenFileDialog())
                        {
                            // The dialog defaults to "contacts.vcf" with a vCard filter.
                            dialog.Filter = @"vCard File (*.vcf)|*.vcf";
                            dialog.RestoreDirectory = true;
                            dialog.FileName = "contacts.vcf";
                            // With CheckFileExists false, a new file name can be typed, so this
                            // open dialog serves as a save target.
                            dialog.CheckFileExists = false;
                            dialog.Multiselect = false;
                            // OK passes the chosen path to the callback; cancelling logs a
                            // VCF_LOAD event with count 0.
                            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                callBack.Invoke(dialog.FileName);
                            else
                                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.VCF_LOAD,
                                    OperateType.Button, 0, OperationLogManger.GetExtend(Pairing.PairedWith("num", 0)));
                        }
                    }
						)));
        }

        private void _viewModel_ExportLoadingAction(PopupType.PopupEnum enumPopupType, string folderPath)
        {
            // Queued onto the dispatcher; any popup already open is closed first so only one
            // export popup shows.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
					ClosePopup();
					// Only the success popup takes the folder path; other popup types are created
					// without parameters.
					if (enumPopupType == PopupType.PopupEnum.TipsSucess)
                    {
						CreatePopup(enumPopupType, folderPath);
						_popup.ShowDialog();
					}
					else
					{
						CreatePopup(enumPopupType);
						_popup.ShowDialog();
					}
				}
                catch (Exception ex)
                {
                    ClosePopup();
                    LogHelper.WriteErrorLog(ex.Message);
                }
                finally
                {
					// Runs after the modal popup returns or after an error, closing _popup again
					// in both cases.
					ClosePopup();
				}
			}));
        }
		
        private void test_Click(object sender, RoutedEventArgs e)
        {
           // Runs a contacts export with a null argument.
           Contacts contacts=new Contacts();
           contacts.ExportContacts(null);
        }
        #region ILoginWindow 成员

        /// <summary>
        /// 显示portal
        /// </summary>
        public void ShowPortal()
        {
            // Shows the portal without navigating; the current page stays loaded.
            portal.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 隐藏portal
        /// </summary>
        public void HidePortal()
        {
            portal.Visibility = Visibility.Hidden;
        }

        #endregion
        /// <summary>
        /// 是否足够容量上传
        /// </summary>
        /// <param name="isShowMessage">是否显示提示</param>
        /// <param name="querySpace">是否查询后台服务器数据</param>
        /// <returns></returns>
        public async Task<bool> HasEnoughSpace(bool isShowMessage = true, bool querySpace=true)
        {
            // querySpace true asks the upload task manager; false compares the locally known free
            // space with UploadMinSpace.
            bool hasEnough = true;
            if (querySpace)
                hasEnough = TaskManager<UploadTask>.Instance.HasEnoughSpace();
            else
                hasEnough = TaskManager<UploadTask>.Instance
                                .GetLeaveSpace(null) > ShareData.PcclientProperties.UploadMinSpace;
            // Enough space also clears the home-page space message flag.
            if (hasEnough)
            {
                ShareData.ShowSpaceMessageInHome = false;
            }
            if (isShowMessage)
            {
                if (!hasEnough)
                {
                    // With no known total space (AllSpace 0 or less), the method returns true even
                    // though the check failed.
                    if (ShareData.AllSpace > 0)
                    {
                        var warningSource = "UserSpaceInfo_Use_AlmostFullWarning";
                        // Example: AllSpace 100,000,000 and UsedSpace 90,000,000 leave 10,000,000,
                        // below 16106127.36, so the purchase prompt shows; 80,000,000 used leaves
                        // 20,000,000, so the almost-full warning shows instead.
                        if (ShareData.AllSpace - ShareData.UsedSpace < 16106127.36)
                        {
                            ShowPurchaseSpaceMessage();
                        }
                        else
                            MessageBoxHelper.MessageError(Application.Current.MainWindow, Application.Current.FindResource(warningSource) as string, Application.Current.FindResource("Prompt_ConfirmButton") as string, "", Visibility.Collapsed, Visibility.Collapsed, false);
                    }
                    else
                    {
                        // Only reached when isShowMessage is true; with it false the failed result
                        // is returned below.
                        return true;
                    }
                }
            }
            return hasEnough;
        }
        /// <summary>
        /// 更新窗口错误处理
        /// </summary>
        private void UpdateWindow_UpdateErrorEvent()
        {
            // On update errors the window is brought back and the tray icon shown again, on the UI
            // thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
	            App.ActiveWindow();
                App.HideNotifyIcon(true);
            }));
        }

        public void ShowMask(bool isShowMask)
        {
            // Does nothing before the window is loaded.
            if (!IsLoaded) return;
            // A hide request is ignored while the mask is showing and a visible owned dialog still
            // needs it.
            if (!isShowMask)
            {
                if (CertifyOwnedWindow())
                {
                    if (_viewModel.MaskVisibility == Visibility.Visible)
                    {
                        return;
                    }
                }
            }
            // Both branches set the mask the same way; the first runs only when the mask was
            // already visible.
            if (_viewModel.MaskVisibility == Visibility.Visible)
            {
                _viewModel.MaskVisibility = isShowMask ? Visibility.Visible : Visibility.Collapsed;
                // The portal is dimmed only on web pages with the portal visible, using the div
                // added in Portal_FrameLoadEndAction.
                if (ShareData.CurrentPageType != PageType.Home &&
                    ShareData.CurrentPageType != PageType.Gallery && portal.Visibility == Visibility.Visible)
                {
                    // Showing stretches the div to the full page at z-index 999; hiding shrinks it
                    // to zero at z-index -1.
                    if (isShowMask)
                        portal.Mask("var _div=document.getElementById('_div');_div.style.display='block';_div.style.zIndex=999;_div.style.width='100%';_div.style.height='100%'");
                    else
                        portal.Mask("var _div=document.getElementById('_div');_div.style.display='none';_div.style.zIndex=-1;_div.style.width=0;_div.style.height=0");
                }
            }
            else
            {
                _viewModel.MaskVisibility = isShowMask ? Visibility.Visible : Visibility.Collapsed;
                if (ShareData.CurrentPageType != PageType.Home &&
                    ShareData.CurrentPageType != PageType.Gallery && portal.Visibility == Visibility.Visible)
                {
                    if (isShowMask)
                        portal.Mask("var _div=document.getElementById('_div');_div.style.display='block';_div.style.zIndex=999;_div.style.width='100%';_div.style.height='100%'");
                    else
                        portal.Mask("var _div=document.getElementById('_div');_div.style.display='none';_div.style.zIndex=-1;_div.style.width=0;_div.style.height=0");
                }
            }
        }
        /// <summary>
        /// 认证是否存在子窗体
        /// </summary>
        /// <returns></returns>
        public bool CertifyOwnedWindow()
        {
            // true when Application.Current.MainWindow owns at least one visible CommonWindow or
            // BaseWindow other than one named "glowWindow".
            int count = 0;
            bool isOwner = false;
            // Iterates the owned windows of Application.Current.MainWindow, which the constructor
            // set to this window.
            foreach (Window item in Application.Current.MainWindow.OwnedWindows)
            {
                //glow 窗体不作为 mask 影响对象
                if (item.Name != "glowWindow" && (item is SyreBex.Controls.CommonWindow || item is SyreBex.Controls.BaseWindow) && item.Visibility == Visibility.Visible)
                {
                    count++;
                }
            }
            if (count > 0)
            {
                isOwner = true;
            }
            return isOwner;
        }
        /// <summary>
        /// 是否存在通用窗体
        /// </summary>
        /// <returns></returns>
        public bool CertifyOwnedCommonWindow()
        {
            // Same count as CertifyOwnedWindow, but any visible owned window type counts, still
            // excluding "glowWindow".
            int count = 0;
            bool isOwner = false;
            foreach (Window item in Application.Current.MainWindow.OwnedWindows)
            {
                //glow 窗体不作为 mask 影响对象
                if (item.Name != "glowWindow" &&  item.Visibility == Visibility.Visible)
                {
                    count++;
                }
            }
            if (count > 0)
            {
                isOwner = true;
            }
            return isOwner;
        }
        public async void ShowUpdateReminderWindow(UpdateParameterModel updateParameterModel)
        {
            // Creates a modal reminder only when none is tracked; while one exists, its download
            // window is activated instead. ResetUpdateReminderWindow clears it.
            await Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // The field stays set after the dialog closes, so later calls take the else
                    // branch until the reset command runs.
                    if (updateReminderWindow == null)
                    {
                        updateReminderWindow = new UpdateReminderWindow(updateParameterModel);
                        updateReminderWindow.Owner = this;
                        updateReminderWindow.ShowDialog();
                    }
                    else
                    {
                        // Errors are only logged with the class and method name.
                        updateReminderWindow.ActiveUpdateDownloadWindow();
                    }
                }
                catch (Exception e)
                {
                    LogHelper.WriteErrorLog("class:" + GetType().Name + "-Method:ShowUpdateReminderWindow-Exception:" + e.Message);
                }
            }));
        }
        public async void ShowUpdateDownLoadWindow(UpdateParameterModel updateParameterModel)
        {
            // The download window is created on first use and kept; every call sets its owner and
            // shows it modally.
            await Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (updateDownloadWindow == null)
                    {
                        updateDownloadWindow = new UpdateDownloadWindow(updateParameterModel);
                    }
                    updateDownloadWindow.Owner = this;
                    // ShowDialog blocks, so the Activate and Topmost lines below run after it
                    // closes.
                    updateDownloadWindow.ShowDialog();
                        updateDownloadWindow?.Activate();
                        updateDownloadWindow.Topmost = true;
                        updateDownloadWindow.Topmost = false;
                }
                catch (Exception e)
                {
                    LogHelper.WriteErrorLog("class:" + GetType().Name + "-Method:ShowUpdateDownLoadWindow-Exception:" + e.Message);
                }
            }));
        }
        public bool GetMainWindowState()
        {
            // true means hidden or minimized. A hidden window returns true at once, and an
            // exception returns false.
            bool state = false;
            // The IsVisible check runs on the caller's thread before the dispatcher call.
            if (!IsVisible)
            {
                return true;
            }
            try
            {
                // WindowState is read on the UI thread; only Normal and Maximized count as shown.
                Dispatcher.Invoke(new Action(() =>
                {
                    if (WindowState != WindowState.Normal && WindowState != WindowState.Maximized)
                    {
                        state = true;
                    }
                }));
                return state;
            }
            catch (Exception)
            {
                return false;
            }
        }
        private void ResetUpdateReminderWindow()
        {
            try
            {
                // Closes and forgets the reminder so the next ShowUpdateReminderWindow builds a
                // new one; if the dispatcher call fails, the field is still cleared.
                Dispatcher.Invoke(new Action(() =>
                {
                    updateReminderWindow?.Close();
                    updateReminderWindow = null;
                }));
            }
            catch (Exception e)
            {
                updateReminderWindow = null;
                LogHelper.WriteErrorLog("class:" + GetType().Name + "-Method:UpdateDownloadWindowClose-Exception:" + e.Message);
            }
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            // Only logs double-clicks on this window's own Grid or StackPanel background; the
            // window state is not changed here.
            if (e.Source is MainWindow)
            {
                if ((e.OriginalSource is Grid) || (e.OriginalSource is StackPanel))
                {
                    // Logged by the state at the time of the click: Normal is logged as maximize,
                    // Maximized as restore.
                    if (WindowState == WindowState.Normal)
                        OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.MAXIMIZE_CLIENT, OperateType.DoubleButton, 1,null,0L, OprTypeDelayedFlag.SaveOnly);
                    else if (WindowState == WindowState.Maximized)
                        OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.RESTORE_CLIENT, OperateType.DoubleButton, 1,null,0L, OprTypeDelayedFlag.SaveOnly);
                }
                  
            }
            
        }



		/// <summary>
		/// 水平滚轮（触摸板左右滑动）消息
		/// </summary>
		const int WM_MOUSEHWHEEL = 0x020E;
		/// <summary>
		/// The message hook can only be added once the window has an HWND, which is why this is
		/// done here and not in the constructor.
		/// </summary>
		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);
			// gridMainwindow's HwndSource is this window's, so the hook sees the window's
			// messages; a null source skips it.
			HwndSource source = HwndSource.FromVisual(gridMainwindow) as HwndSource;
			source?.AddHook(Hook);
		}
        /// <summary>
        /// 处理触摸板左右触发消息
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        private IntPtr Hook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			// Horizontal-wheel messages are handled only on the Gallery page with the full-screen
			// or detail view open; every other message and page passes through.
			if (ShareData.CurrentPageType == PageType.Gallery)
			{
                if (!ShareData.isAlbumFullScreenVisibility && !ShareData.isAlbumDetailVisibility)
                {
                    return IntPtr.Zero;
                }
			}
			else
			{
				return IntPtr.Zero;
			}
			switch (msg)
			{
				case WM_MOUSEHWHEEL:
					LogHelper.WriteTraceLog(ModuleType.Gallery, UpLogType.Error,
						GetType().Name, "Hook", "wParam:" + wParam.ToString());
					BiLogManager.Instance.OperateLog(UpLogType.Error, new Dictionary<string, object>() { { "Hook", WM_MOUSEHWHEEL.ToString() } });
					// The high word of wParam is the signed wheel delta; the short cast keeps the
					// sign. Example: wParam 0xFF880000 gives 0xFF88, which as short is -120
					// (left); 0x00780000 gives 120 (right).
					int tilt = (short)HIWORD(wParam);
					OnMouseTilt(tilt);
					// A nonzero return marks the message as processed by this hook.
					return new IntPtr(1);
				default:
					break;
			}
			return IntPtr.Zero;
		}


		/// <summary>
		/// Returns bits 16-31 of the pointer as an unsigned 0-65535 value.
		/// </summary>
		private static int HIWORD(IntPtr ptr)
		{
			try
			{
				// ToInt32 throws OverflowException when a 64-bit value does not fit; the catch
				// then returns -1, which the caller's short cast reads as -1.
				int val32 = ptr.ToInt32();
				// Example: 0x00780000 shifted right 16 is 0x78, masked to 120.
				return (val32 >> 0x10) & 0xFFFF;
			}
			catch (Exception)
			{
				return -1;
			}
		}
		private void OnMouseTilt(int tilt)
		{
			// Tilts are throttled to one every 50 ms using ShareData.LastTime, which is updated
			// only when a tilt is accepted.
			TimeSpan dt = DateTime.Now.Subtract(ShareData.LastTime);
			if (dt.TotalMilliseconds < 50)
			{
				return;
			}
			ShareData.LastTime = DateTime.Now;
			// 触摸板滑动消息触发左右轮动
			LogHelper.WriteTraceLog(ModuleType.Gallery, UpLogType.Error,
				GetType().Name, "OnMouseTilt", "tilt:" + tilt);
			// The position is relative to TheWnd, so the thresholds below are window coordinates.
			Point p = Mouse.GetPosition(TheWnd);
            if (ShareData.isAlbumFullScreenVisibility)
            {
                BiLogManager.Instance.OperateLog(UpLogType.Error, new Dictionary<string, object>() { { "OnMouseTilt", "AlbumFullScreenVisibility" } });
                // Full-screen view: only tilts below the top 32 units switch photos. Positive goes
                // "right", negative "left"; a zero tilt still sends an array with null entries.
                if (p.Y > 32)
                {
                    string[] param = new string[2];
                    if (tilt > 0)
                    {
                        LogHelper.WriteTraceLog(ModuleType.Gallery, UpLogType.Bottom_ScrollUp,
                            GetType().Name, "OnMouseTilt", "The touchpad slides to the left");
                        BiLogManager.Instance.OperateLog(UpLogType.Error, new Dictionary<string, object>() { { "OnMouseTilt:FullScreen ", "The touchpad slides to the left" } });
                        param[0] = "full";
                        param[1] = "right";
                    }
                    if (tilt < 0)
                    {
                        param[0] = "full";
                        param[1] = "left";
                        LogHelper.WriteTraceLog(ModuleType.Gallery, UpLogType.Bottom_ScrollUp,
                            GetType().Name, "OnMouseTilt", "The touchpad slides to the right");
                        BiLogManager.Instance.OperateLog(UpLogType.Error, new Dictionary<string, object>() { { "OnMouseTilt:FullScreen ", "The touchpad slides to the right" } });
                    }
                    // SwitchPhoto gets the view ("full" or "detail") and the direction as a
                    // two-element string array.
                    Messenger.Instance().Notify("SwitchPhoto", param);
                }
            }
            if (ShareData.isAlbumDetailVisibility)
            {
                BiLogManager.Instance.OperateLog(UpLogType.Error, new Dictionary<string, object>() { { "OnMouseTilt", "AlbumDetailVisibility" } });
                //满足图片下方显示区域
                bool isInVisebility = false;
                // Detail view: the active area starts lower right of the side panel, at X over 240
                // when the window is wider than 1400 and over 200 otherwise, with Y over 80 in
                // both. Example: width 1200 at (210, 100) switches.
                if (TheWnd.Width > 1400)
                {
                    if (p.X > 240 && p.Y > 80)
                    {
                        isInVisebility = true;
                    }
                }
                else
                {
                    if (p.X > 200 && p.Y > 80)
                    {
                        isInVisebility = true;
                    }
                }
                // If both views are flagged as visible, both blocks run and two SwitchPhoto
                // notifications go out.
                if (isInVisebility)
                {
                    string[] param = new string[2];
                    if (tilt > 0)
                    {
                        LogHelper.WriteTraceLog(ModuleType.Gallery, UpLogType.Bottom_ScrollUp,
                            GetType().Name, "OnMouseTilt:AlbumDetail ", "The touchpad slides to the left");
                        BiLogManager.Instance.OperateLog(UpLogType.Error, new Dictionary<string, object>() { { "OnMouseTilt:AlbumDetail ", "The touchpad slides to the right" } });
                        param[0] = "detail";
                        param[1] = "right";
                    }
                    if (tilt < 0)
                    {
                        param[0] = "detail";
                        param[1] = "left";
                        LogHelper.WriteTraceLog(ModuleType.Gallery, UpLogType.Bottom_ScrollUp,
                            GetType().Name, "OnMouseTilt", "The touchpad slides to the Right");
                    }
                    Messenger.Instance().Notify("SwitchPhoto", param);
                }
            }
        }
		private void TxtTitle_MouseDown(object sender, MouseButtonEventArgs e)
		{
            // Clicking the title on any page but Home clears the wait and network-notice overlays,
            // then switches to Home.
            if (ShareData.CurrentPageType == PageType.Home)
            {
                return;
            }

			_viewModel.Model.WaitVisibility = Visibility.Collapsed;
			_viewModel.Model.ShowInterMessage = Visibility.Collapsed;
            MainWindowIndexControlViewModel_ChangeModulesAction(PageType.Home);

        }

		private void TheWnd_Activated(object sender, EventArgs e)
		{
            // Activation restarts space refresh only on Home, and refreshes notice status on every
            // activation.
            if (ShareData.CurrentPageType == PageType.Home)
            RefaceSpace.Instance.StartReface();
            Service.Static.SetNotice.RefaceStatus();
        }

		private void TheWnd_Deactivated(object sender, EventArgs e)
		{
            // Deactivation stops space refresh if it is running; TheWnd_Activated restarts it on
            // Home.
            if (!RefaceSpace.Instance.IsStopReface)
            RefaceSpace.Instance.StopReface();
		}

        #region 云空间购买

        /// <summary>
        /// The purchase window kept by ShowPurchaseSpaceWindow and cleared by
        /// ResetPurchaseSpaceWindow.
        /// </summary>
        private PurchaseSpaceWindow upgradeSpaceWindow = null;
        private object userSpaceLocker = new object();
        private object upSpace_lock = new object();
        /// <summary>
        /// The purchase message dialog; non-null while it is open, so a second
        /// ShowPurchaseSpaceMessage returns at once.
        /// </summary>
        private CustomDialog upSpaceWindow = null;
        /// <summary>
        /// Guards the check-and-create of upSpaceWindow.
        /// </summary>
        private readonly object lock_object = new object();
        /// <summary>
        /// 购买云空间
        /// </summary>
        public void ShowPurchaseSpaceMessage()
        {
            // The lock makes the null check and creation atomic, so concurrent callers create one
            // dialog; the creation makes a window, so callers must be on the UI thread.
            lock (lock_object)
            {
                // Returns at once if a dialog already exists, without waiting for it.
                if (upSpaceWindow != null) return;
                App.ActiveWindow();
                ShareData.ShowSpaceMessageInHome = true;
                upSpaceWindow = new CustomDialog { Owner = Application.Current.MainWindow };
            }
            // ShowDialog runs outside the lock, so other callers return at once instead of waiting
            // for the dialog to close.
            upSpaceWindow.ShowDialog();
            
            // Cleared after the dialog closes, so the next call can open a new one.
            upSpaceWindow = null;
        }
        /// <summary>
        /// 购买云空间
        /// </summary>
        public void ShowUpSpaceWindow()
        {
            ShowPurchaseSpaceWindow();
        }

        #endregion
        #region 顶部公告横幅
        public void ShowTopBanner()
        {
            // The banner shows only when the notice config lists "Main" among its pages and the
            // content key has text in NoticeLanguage; any missing piece leaves it hidden.
            if (ShareData.NoticeConfig == null)
                return;
            try
            {
                // ontop is the banner part of the notice config; a null one does nothing.
                var top = ShareData.NoticeConfig.ontop;
                if (top != null)
                {
                    if ((top.showPages != null) && (top.showPages.Count > 0))
                    {
                        // Pages are matched by the enum value's name,
                        // TopBannerPages.Main.ToString().
                        if (top.showPages.Contains(TopBannerPages.Main.ToString()))
                        {
                            if (top.content != null && ShareData.PcclientProperties.NoticeLanguage != null)
                            {
                                if (ShareData.PcclientProperties.NoticeLanguage.Keys.Contains(top.content))
                                {
                                    var topText = ShareData.PcclientProperties.NoticeLanguage[top.content];
                                    // Invoke waits for the UI update, and HasShowTop is set
                                    // together with the banner text.
                                    Dispatcher.Invoke(new Action(() =>
                                    {
                                        var viewModel =
                                            (DataContext as MainWindowViewModel).MainWindowIndexControlViewModel;
                                        viewModel.TopBanner = Visibility.Visible;
                                        viewModel.TopBannerString = topText;
                                        ShareData.HasShowTop = true;
                                    }));
                                }
                            }
                        }
                    }
                }

            }
            catch (System.Exception e)
            {
                LogHelper.WriteErrorLog(e);
            }
        }
        #endregion
        #region 闪烁提示框
        public bool ShowNotice()
        {
            try
            {
                // Any exception, including a null NoticeConfig or a missing NoticeLanguage key, is
                // logged and returns false.
                var notice = ShareData.NoticeConfig.notice;
                if (notice != null)
                {
	                    // The localized text gets " >" appended.
	                    string message = ShareData.PcclientProperties.NoticeLanguage[notice.content] + " >";

                    Dispatcher.Invoke(new Action(() =>
                    {
						// 显示闪烁提示
						var notification = new NotificationWindow(message);

						// The notification is topmost and this window is activated before it
						// shows; the call does not wait for it to close.
						notification.Topmost = true;
						Activate();
                        notification.Show();
                    }));
                    return true;
                }
            }
            catch (System.Exception e)
            {
                LogHelper.WriteErrorLog(e);
            }
            return false;
        }
        public void HideAllNotice(NoticeTriggerType triggerType)
        {
            // Only the trigger type that showed the notice can hide it; Trigger_1 also waits until
            // no interface errors remain.
            if (triggerType != ShareData.TriggerType)
                return;
            if (triggerType == NoticeTriggerType.Trigger_1)
            {
                if (ShareData.errorInterfaceName.Count != 0)
                    return;
            }
            // Hides the banner and resets both the banner and notice flags on the UI thread.
            Dispatcher.Invoke(new Action(() =>
            {
                    var viewModel = (DataContext as MainWindowViewModel).MainWindowIndexControlViewModel;
                    viewModel.TopBanner = Visibility.Collapsed;
                    ShareData.HasShowTop = false;
                    ShareData.HasShowNotice = false;
            }));
        }
        #endregion
        #region 公告详细内容窗体
        /// <summary>
        /// Replaced by a new window on each ShowNoticeDetail call.
        /// </summary>
        private NoticeDetailWindow embeddedDetailWindow;
        /// <summary>
        /// 显示公告详情
        /// </summary>
        public void ShowNoticeDetail()
        {
            try
            {
                // Missing detail or language data is logged and nothing opens.
                if (ShareData.NoticeConfig.detail == null)
                {
                    LogHelper.WriteErrorLog("Get Notice Detail Failed");
                    return;
                }
                if (ShareData.PcclientProperties.NoticeLanguage == null)
                {
                    LogHelper.WriteErrorLog("Get Language Message Failed");
                    return;
                }
                // Owned by this window; title, message and buttons come from the detail config
                // through NoticeLanguage keys.
                embeddedDetailWindow = new NoticeDetailWindow();
                embeddedDetailWindow.Owner = this;

                NoticeDetailViewModel viewModel =embeddedDetailWindow.DataContext as NoticeDetailViewModel;
                var detail = ShareData.NoticeConfig.detail;
                    // A key missing from NoticeLanguage throws, which the catch logs, and no
                    // window opens.
                    viewModel.Model.TitleString = ShareData.PcclientProperties.NoticeLanguage[detail.title];
                viewModel.Model.MessageString = ShareData.PcclientProperties.NoticeLanguage[detail.content];
                    viewModel.Model.Buttons = detail.operButtons;
                // The Goto button shows only when a detail link exists; otherwise it is collapsed.
                if (detail.detailLink != null)
                {
                    viewModel.Model.GotoVisibility = Visibility.Visible;
                    viewModel.GotoCommand = new RelayCommand(() =>
                    {
                        var url = detail.detailLink;
                        if (!url.StartsWith("http"))
                        {
                            url = "https://" + url;
                        }
                        // The link is started as a process file name, so the system's default
                        // handler opens it.
                        Process process = new Process();
                        process.StartInfo.FileName = url;
                        process.Start();
                    });
                }
                else
                {
                    viewModel.Model.GotoVisibility = Visibility.Collapsed;
                }
                // Modal; this call returns only after the detail window closes.
                embeddedDetailWindow.ShowDialog();
            }
            catch (System.Exception e)
            {
                LogHelper.WriteErrorLog(e);
            }
            
        }
        #endregion
    }
}
