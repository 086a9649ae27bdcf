/*
 * Implements the settings window: the constructor creates the view model, makes it the
 * DataContext, and subscribes handlers to its callbacks and to string-keyed Messenger channels, so
 * the view model and other windows can open dialogs, toggle the cloud sync tab and report
 * migration progress. Most handlers run their UI work through the Dispatcher, so callers on worker
 * threads can use them. ShareData.hasSyncMigrateDone decides whether closing the window hides it
 * or really closes it, and the static _openSyncDisk and _pathLenCheck fields are shared by all
 * instances. The download, cache and sync folder pickers check each chosen path against the other
 * configured folders, free space and permissions before writing it into the view model. Changing
 * the cache folder takes a confirmation, then a background move of files to the new folder, a
 * config save and a logout of the main window.
 */
using SyreBex.Common;
using SyreBex.Common.Enum;
using SyreBex.Service.Static;
using SyreBex.Controls;
using SyreBex.Global;
using SyreBex.Service.OperationLog;
using SyreBex.Utils;
using SyreBex.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using CommonGlobal = SyreBex.Global.AppManager;
using SyreBex.Utils.Helpers;
using SyreBex.Service;
using WindowsFormApp = System.Windows.Forms;
using System.Windows.Media;
using MainWindow = SyreBex.MainWindow;
using SyreBex.Common.Mvvm;

namespace SyreBex
{
    /// <summary>
    /// SetUpWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SetUpWindow : CommonWindow
    {
        /// <summary>
        /// Created once in the constructor and also used as DataContext, so the XAML bindings and
        /// every callback handler below read and write this same instance.
        /// </summary>
        private readonly SetUpWindowViewModel _viewModel;
        /// <summary>
        /// Static, so every SetUpWindow instance shares one path-length dialog;
        /// ActivePathLenCheckWindow creates it on first use and reuses it after that.
        /// </summary>
        public static PathLengthCheck _pathLenCheck;
        /// <summary>
        /// pauseMainTasks is raised only through UpdatePauseTasks, which runs when
        /// "UpdatePauseTasksCommand" is notified on the Messenger; with no subscriber that
        /// notification does nothing.
        /// </summary>
        public delegate void PauseMainTasks();

        /// <summary>
        /// 事件
        /// </summary>
        public event PauseMainTasks pauseMainTasks;

        /// <summary>
        /// Non-null only while a loading dialog opened by _viewModel_LoadingWindowAction exists;
        /// that method uses null to mean no dialog is open, so a repeated show request never opens
        /// a second one.
        /// </summary>
        private LoadingBoxWindow loadingBoxWindow = null;
        /// <summary>
        /// Static and replaced by a fresh OpenSyncDisk each time ActiveOpenSyncDisk runs;
        /// ActivePathLenCheckWindow uses whatever is stored here as the owner of the path-length
        /// dialog.
        /// </summary>
        private static OpenSyncDisk _openSyncDisk;
        bool _hasTasks;

        
        /// <summary>
        /// Plain get and set over _hasTasks with no change notification, so setting it does not
        /// update any binding.
        /// </summary>
        public bool HasTasks
        {
            get
            {
                return _hasTasks;
            }
            set
            {
                _hasTasks = value;
            }
        }

        /// <summary>
        /// Handlers are subscribed before InitializeComponent, so the view model is in place as
        /// DataContext when the XAML bindings resolve. Named elements such as chkOpenCloudSync
        /// exist only after InitializeComponent; the handlers that touch them reach them later
        /// through queued dispatcher actions.
        /// </summary>
        public SetUpWindow()
        {
            _viewModel = new SetUpWindowViewModel();
            this.DataContext = _viewModel;
            _viewModel.MigrateAction += new Action(_viewModel_MigrateAction);
            _viewModel.MigrateDoneAction += new Action(_viewModel_MigrateDoneAction);
            _viewModel.ShowSyncDiskGuideAction += new Action(_viewModel_ShowSyncDiskGuideAction);
            _viewModel.CloseWindowAction += new Action(CloseWindow);
            _viewModel.ShowProblemFeedbackWindowAction += new Action(ShowProblemFeedbackWindow);
            _viewModel.UpdateNoNetConnectAction += new Action<string>(_viewModel_UpdateNoNetConnectAction);
            _viewModel.ShowUpToDateNoticeAction += new Action(_viewModel_ShowUpToDateNoticeAction);
            _viewModel.ChangeLanguageAction += new Action(_viewModel_ChangeLanguage);
            _viewModel.ShowGotoWebsiteDownloadDialogAction += new Action(_viewModel_ShowGotoWebsiteDownloadDialogAction);
            _viewModel.ChangeCacheFolderAction += _viewModel_ChangeCacheFolderAction;
            _viewModel.ChangeCacheFolderRestartAction += _viewModel_ChangeCacheFolderRestartAction;
            _viewModel.LoadingWindowAction += new Action<bool>(_viewModel_LoadingWindowAction);
            _viewModel.ShowUpdateReminderEventHandler += new Action<Model.UpdateModels.UpdateParameterModel>(_viewModel_ShowUpdateReminderEventHandler);
            // This is assigned rather than subscribed: the view model's reset command calls
            // ResetDatabase directly, which opens the modal reset dialog on whatever thread
            // executes the command.
            _viewModel.ResetDatabaseCommand = new Common.Mvvm.RelayCommand(ResetDatabase);
            _viewModel.UserExperienceAction += _viewModel_UserExperienceAction;
            _viewModel.CloseSyncPromptAction += _viewModel_CloseSyncPromptAction;
            _viewModel.OpenSyncPromptAction += _viewModel_OpenSyncPromptAction;
            _viewModel.ShowDiskCapacityAction += _viewModel_ShowDiskCapacityAction;

            // Each Messenger channel is matched only by its string key, so a sender must Notify
            // with the exact same name. "ReturnSaveResultCommand" carries the save outcome as a
            // bool, and "MigrateStart" reuses the same handler as the view model's MigrateAction,
            // so both paths grey out the tray menu items.
            Messenger.Instance().Register<bool>("ReturnSaveResultCommand", ReturnSaveSetUpInfo);
            Messenger.Instance().Register("UpdatePauseTasksCommand", UpdatePauseTasks);
            Messenger.Instance().Register("OpenLater_FirstOpen", SyncSwitchNotOpen);
            Messenger.Instance().Register("FirstOpenVisible", RelatedTabVisible);
            Messenger.Instance().Register("MigrateStart", _viewModel_MigrateAction);
            Messenger.Instance().Register("RefreshSyncFolder", RefreshSyncFolder);
            Messenger.Instance().Register<bool>("RefreshMigrateStatus", RefreshMigrateStatus);

            InitializeComponent();
        }

        /// <summary>
        /// The work is queued on the UI thread. It logs the change, loads the resource dictionary
        /// for the new language, swaps it into the application's merged dictionaries, then notifies
        /// the other parts of the app to reload text. LoadComponent runs before anything is
        /// removed, so if it throws, the old dictionary stays in place and the catch only logs the
        /// error.
        /// </summary>
        private void _viewModel_ChangeLanguage()
        {
            DispatcherHelper.RunAsync(new Action(() =>
            {
                SyreBex.Utils.Helpers.LogHelper.WriteTraceLog(Common.Enum.ModuleType.SetUpWindow, Common.Enum.UpLogType.SettingsLog, this.GetType().Name, "UpdateSettings", "Modify language and new language:" + ShareData.UserPropertiesShow.Language);
                BiLogManager.Instance.OperateLog(UpLogType.SettingsLog, new Dictionary<string, object> { { this.GetType().Name, "Modify language and new language:" + ShareData.UserPropertiesShow.Language } });

                ResourceDictionary languageRes = null;
                try
                {
                    // Builds a pack-style relative URI of the form
                    // "/RalvaNia.Language;component/<Language>.xaml". The Language value must
                    // name an existing XAML resource in that assembly, or LoadComponent throws and
                    // the catch below only logs it.
                    string lang_res_path = string.Format("/{0}.{1};component/{2}.xaml", "RalvaNia", "Language", ShareData.UserPropertiesShow.Language);
                    Uri uri = new Uri(lang_res_path, UriKind.RelativeOrAbsolute);
                    languageRes = Application.LoadComponent(uri) as ResourceDictionary;
                    // If the loaded component is not a ResourceDictionary the cast gives null: no
                    // dictionary is swapped and none of the refresh notifications below are sent.
                    if (languageRes != null)
                    {
                        ResourceDictionary rd = null;
                        // The loop does not stop at the first match. If several merged
                        // dictionaries have a Source containing "RalvaNia.Language", only the
                        // last one is removed. A dictionary with no Source is never matched, so it
                        // is never removed.
                        foreach (var ss in Application.Current.Resources.MergedDictionaries)
                        {
                            if (ss != null && ss.Source != null && ss.Source.LocalPath.Contains("RalvaNia.Language"))
                            {
                                rd = ss;
                            }
                        }
                        if (rd != null)
                            Application.Current.Resources.MergedDictionaries.Remove(rd);
                        // The new dictionary is appended after the old one has been removed. In
                        // WPF the last merged dictionary wins a key lookup, so its strings take
                        // precedence over any other merged dictionary that defines the same keys.
                        Application.Current.Resources.MergedDictionaries.Add(languageRes);

                        //获取语言包对应的OM
                        GetPcclientProperties.GetNoticeOMConfig();
                        // Only this three-way branch depends on the current page type. Every page
                        // then falls through to the shared refresh steps below, including the
                        // welcome page where the user is not logged in.
                        if (PageType.AlbumPage == ShareData.CurrentPageType)
                        {
                            //切换语言重新请求时光相册接口
                            Messenger.Instance().Notify("LoadingAlbumPageCommand");
                        }
                        else if (ShareData.CurrentPageType == PageType.WelcomePage) // 没有登陆
                        {
                            //登录窗口 切换语言 不刷新
                            ShareData.IsChangeLanguage = true;
                        }
                        else
                        {
                            Messenger.Instance().Notify("RefreshPortalCommand");
                            //界面切换语言 刷新 接口从语言包中取对应的语言
                            ShareData.IsChangeLanguage = true;
                        }
                        // These refreshes run for every page type, once the new dictionary is in
                        // place, so each receiver reads strings in the new language.
                        CommonGlobal.Instance.App.ShowTopBanner();
                        Messenger.Instance().Notify("RecycleTextNewLine");
                        Messenger.Instance().Notify("ChangeGalleryEnableInfo");
                        Messenger.Instance().Notify("RefreshDownload");
                        Messenger.Instance().Notify("MyDevicesDisplay");
                        GetPcclientProperties.GetLocalSpaceProperties();
                        Messenger.Instance().Notify("ReInitCloudDataCommand", false);
                    }
                }
                catch (Exception ex)
                {
                    SyreBex.Utils.Helpers.LogHelper.WriteErrorLog(ex.Message.ToString());
                    BiLogManager.Instance.OperateLog(UpLogType.SettingsLog, new Dictionary<string, object> { { "ConfirmSaveSetUpInfo", ex.Message } });
                }
            }));
        }

        /// <summary>
        /// Dispatcher.Invoke is synchronous, and the disk capacity dialog is modal, so the view
        /// model's call returns only after the user closes that dialog.
        /// </summary>
        private void _viewModel_ShowDiskCapacityAction()
        {
            Dispatcher.Invoke(ShowDiskCapacityWindow);
        }

        /// <summary>
        /// The dialog is owned by this window, so it stays above the settings window and blocks
        /// input to it until closed.
        /// </summary>
        private void ShowDiskCapacityWindow()
        {
            DiskCapacity diskCapacity = new DiskCapacity();
            diskCapacity.Activate();
            diskCapacity.Owner = this;
            diskCapacity.ShowDialog();
        }

        /// <summary>
        /// true means a migration has started and false means it has finished. The view model flag
        /// and the shared ShareData.hasSyncMigrateDone are set together. CloseWindow and
        /// SetupWindow_Closing read the shared flag: while it is false, closing only hides the
        /// window. BeginInvoke keeps the sender from blocking on the UI thread.
        /// </summary>
        private void RefreshMigrateStatus(bool obj)
        {
            if (obj)
            {
                Dispatcher.BeginInvoke(new Action(() => {
                    _viewModel.HasSyncMigrateDone = false;
                    ShareData.hasSyncMigrateDone = false;
                    LogHelper.WriteTraceLog("Migrate Begin in OpenSyncDisk");
                }));
            }
            else
            {
                Dispatcher.BeginInvoke(new Action(() => {
                    _viewModel.HasSyncMigrateDone = true;
                    ShareData.hasSyncMigrateDone = true;
                    LogHelper.WriteTraceLog("Migrate Done in OpenSyncDisk");
                }));
            }
        }

        /// <summary>
        /// Copies the current sync folder from ShareData into the view model on the UI thread, so
        /// the setting shown follows a change made elsewhere.
        /// </summary>
        private void RefreshSyncFolder()
        {
            Dispatcher.BeginInvoke(new Action(() => {
                _viewModel.SyncCloudFolder = ShareData.UserPropertiesShow.SyncCloudFolder;
            }));
        }

        /// <summary>
        /// Scans all open windows. Each visible OpenSyncDisk guide is closed and a fresh guide is
        /// queued through ActiveOpenSyncDisk, and the tab is left as it is. If no guide was
        /// visible, the cloud tab is shown and its checkbox checked instead. Example: one visible
        /// guide sets TaskSuccessed to true, so the visibility block below is skipped.
        /// </summary>
        private void _viewModel_OpenSyncPromptAction()
        {
            bool TaskSuccessed = false;
            foreach(Window window in Application.Current.Windows)
            {
                if(window is OpenSyncDisk)
                {
                    if (window.IsVisible)
                    {
                        LogHelper.WriteTraceLog(ModuleType.OpenSyncDisk, UpLogType.ClickLog, this.GetType().Name, "Open When OpenSyncDisk is Active");
                        TaskSuccessed = true;
                        window.Close();
                        // Queued rather than called, so the new guide's modal ShowDialog starts
                        // after this loop and method have returned instead of running nested
                        // inside them.
                        Dispatcher.BeginInvoke(new Action(() => { ActiveOpenSyncDisk(); }));
                    }
                }
            }
            if (!TaskSuccessed)
            {
                Dispatcher.BeginInvoke(new Action(() => {
                    // The view model property, the checkbox and the tab element are written
                    // together so they stay in step; SyncSwitchNotOpen and
                    // _viewModel_CloseSyncPromptAction use the same three writes.
                    _viewModel.CloudRelatedTab = Visibility.Visible;
                    chkOpenCloudSync.IsChecked = true;
                    cloudRelatedTab.Visibility = Visibility.Visible;
                }));
            }
        }

        /// <summary>
        /// Unlike the open prompt, this shows the tab without touching the checkbox. It reloads the
        /// sync folder from ShareData and sets SetSyncCloudFolderInOpenSyncDisk on the view model.
        /// </summary>
        private void RelatedTabVisible()
        {
            Dispatcher.BeginInvoke(new Action(() => {
                cloudRelatedTab.Visibility = Visibility.Visible;
                _viewModel.SyncCloudFolder = ShareData.UserPropertiesShow.SyncCloudFolder;
                _viewModel.SetSyncCloudFolderInOpenSyncDisk = true;
                LogHelper.WriteTraceLog(ModuleType.SetUpWindow, UpLogType.Other, this.GetType().Name, "[Refresh Desktop And Documents in Setting]", "Refresh End");
            }));
        }

        /// <summary>
        /// Runs on "OpenLater_FirstOpen": collapses the cloud tab and unchecks the sync switch,
        /// with the view model kept in step.
        /// </summary>
        private void SyncSwitchNotOpen()
        {
            Dispatcher.BeginInvoke(new Action(() => {
                _viewModel.CloudRelatedTab = Visibility.Collapsed;
                chkOpenCloudSync.IsChecked = false;
                cloudRelatedTab.Visibility = Visibility.Collapsed;
            }));
        }

        /// <summary>
        /// Counterpart of _viewModel_MigrateAction: it restores the dark text colour and re-enables
        /// the log-off and close items of the tray notification menu. Between the two calls the
        /// user cannot log off or exit from that menu.
        /// </summary>
        private void _viewModel_MigrateDoneAction()
        {
            
            Dispatcher.BeginInvoke(new Action(() => {
                App.notificationWindow.MenuItemLogOff.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#333333"));
                App.notificationWindow.MenuItemLogOff.IsEnabled = true;
                App.notificationWindow.MenuItemClose.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#333333"));
                App.notificationWindow.MenuItemClose.IsEnabled = true;
            }));
        }

        /// <summary>
        /// Awaiting the DispatcherOperation finishes only when the queued ActiveOpenSyncDisk has
        /// completed, which includes its modal ShowDialog, so this handler stays suspended for as
        /// long as the guide is open.
        /// </summary>
        private async void _viewModel_ShowSyncDiskGuideAction()
        {
            await Dispatcher.BeginInvoke(new Action(() => { ActiveOpenSyncDisk(); }));
        }

        /// <summary>
        /// A new guide is built on every call and stored in the static field. The centring branch
        /// runs only when the guide already has an Owner at this check; otherwise the application's
        /// main window becomes its owner.
        /// </summary>
        private void ActiveOpenSyncDisk()
        {
            _openSyncDisk = new OpenSyncDisk();
            _openSyncDisk.ShowInTaskbar = false;
            App.ActiveWindow();
            if (_openSyncDisk.Owner == null)
                _openSyncDisk.Owner = Application.Current.MainWindow;
            else
            {
                // A maximised owner is centred from the origin, because it fills the screen.
                // Example: ActualWidth 1920 and guide Width 600 give Left = 960 - 300 = 660.
                // Otherwise the owner's position is added: owner Left 100, ActualWidth 1000 and
                // guide Width 600 give 100 + 500 - 300 = 300.
                if (_openSyncDisk.Owner.WindowState == WindowState.Maximized)
                {
                    _openSyncDisk.Left = _openSyncDisk.Owner.ActualWidth / 2 - _openSyncDisk.Width / 2;
                    _openSyncDisk.Top = _openSyncDisk.Owner.ActualHeight / 2 - _openSyncDisk.Height / 2;
                }
                else
                {
                    _openSyncDisk.Left = _openSyncDisk.Owner.Left + _openSyncDisk.Owner.ActualWidth / 2 - _openSyncDisk.Width / 2;
                    _openSyncDisk.Top = _openSyncDisk.Owner.Top + _openSyncDisk.Owner.ActualHeight / 2 - _openSyncDisk.Height / 2;
                }
            }
            _openSyncDisk.ShowDialog();
            _openSyncDisk.Activate();
            _openSyncDisk.Topmost = true;
            _openSyncDisk.Topmost = false;
        }

        /// <summary>
        /// Greys the log-off and close tray menu items (#B3B3B3) and disables them while a
        /// migration runs. It is reached from the view model's MigrateAction and from the
        /// "MigrateStart" message.
        /// </summary>
        private void _viewModel_MigrateAction()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                App.notificationWindow.MenuItemLogOff.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#B3B3B3"));
                App.notificationWindow.MenuItemLogOff.IsEnabled = false;
                App.notificationWindow.MenuItemClose.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#B3B3B3"));
                App.notificationWindow.MenuItemClose.IsEnabled = false;
            }));
        }

        /// <summary>
        /// The folder path, with a trailing space, fills the single placeholder of the
        /// Sync_CloseText resource. OK collapses the tab and unchecks the switch. Any other result
        /// shows the tab and checks it again, so after the prompt the checkbox always matches the
        /// user's answer. Each UI update is posted from a pool thread and runs after this handler
        /// returns.
        /// </summary>
        private void _viewModel_CloseSyncPromptAction()
        {
            string content = string.Format(this.FindResource("Sync_CloseText") as string, ShareData.UserPropertiesShow.SyncCloudFolder + " ");
            string confirmButtonText = this.FindResource("SyncClose_Button") as string;
            string cancelButtonText = this.FindResource("Prompt_CancelButton") as string;
            string title = this.FindResource("Sync_CloseTitle") as string;
            OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.SyncCloseShow, OperateType.NotDelayed);
            MessageBoxResult mbr = MessageBoxHelper.MessageOKCancelRedButton(this, content, title, confirmButtonText, cancelButtonText, Visibility.Hidden, Visibility.Hidden, MessageBoxStyle.Default);
            if (mbr == MessageBoxResult.OK)
            {
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.CloseSync_ConfirmClick, OperateType.NotDelayed, 1);
                Task.Run(() =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _viewModel.CloudRelatedTab = Visibility.Collapsed;
                        chkOpenCloudSync.IsChecked = false;
                        cloudRelatedTab.Visibility = Visibility.Collapsed;
                    }));
                });
            }
            else
            {
                Task.Run(() =>
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _viewModel.CloudRelatedTab = Visibility.Visible;
                        chkOpenCloudSync.IsChecked = true;
                        cloudRelatedTab.Visibility = Visibility.Visible;
                    }));
                });
            }
        }

        #region 网站下载提示界面

        /// <summary>
        /// RunSync blocks the caller until the user answers. Only OK passes
        /// InterfaceDescription.PortalUrl to Process.Start, which hands it to the shell's default
        /// handler; any other result does nothing.
        /// </summary>
        private void _viewModel_ShowGotoWebsiteDownloadDialogAction()
        {
            DispatcherHelper.RunSync(new Action(() =>
            {
                if (MessageBoxHelper.MessageNormal(this, this.FindResource("Update_Notice_EmergerncyUpdate") as string,
                                                        this.FindResource("FullPrompt_Btn") as string,
                                                        string.Empty, Visibility.Collapsed) == MessageBoxResult.OK)
                {
                    Process.Start(InterfaceDescription.PortalUrl);
                }
            }));
        }

        #endregion 网站下载提示界面

        #region 语言切换提示界面

        /// <summary>
        /// What happens depends on the type of the current main window. A logged-in MainWindow asks
        /// for confirmation and on OK calls MainLogOut(true). A NewLoginWindow is told to switch
        /// language through the Messenger. Any other main window type is left unchanged.
        /// </summary>
        private void _viewModel_ChangeLanguageAction()
        {
            if (Application.Current.MainWindow is MainWindow)
            {
                if (MessageBoxHelper.MessageOKCancel(this, Application.Current.FindResource("SetUpWindow_ChangeLanguageNotice") as string,
                                                        Application.Current.FindResource("Button_Yes") as string,
                                                        Application.Current.FindResource("Button_No") as string,
                                                        Visibility.Collapsed,
                                                        Visibility.Collapsed,
                                                        Common.Enum.MessageBoxStyle.Default) == MessageBoxResult.OK)
                {
                    var y = Application.Current.MainWindow as MainWindow;
                    y?.MainLogOut(true);
                }
            }
            else if (Application.Current.MainWindow is SyreBex.NewLoginWindow)
            {
                Messenger.Instance().Notify("LoginWindowChangeLanguageCommand");
            }
        }

        #endregion 语言切换提示界面

        #region 已是最新版本
        /// <summary>
        /// The loading dialog is asked to close before the notice appears. That close is itself
        /// queued through BeginInvoke by _viewModel_LoadingWindowAction.
        /// </summary>
        private void _viewModel_ShowUpToDateNoticeAction()
        {
            DispatcherHelper.RunAsync(new Action(() =>
            {                
                this._viewModel_LoadingWindowAction(false);
                MessageBoxHelper.MessageNormal(this, this.FindResource("Update_Notice_UpToDateVersion") as string, 
                    this.FindResource("FullPrompt_Btn") as string, "", Visibility.Collapsed);
            }));
        }
        #endregion

        #region 检测更新超时提示
        /// <summary>
        /// Same sequence as the up-to-date notice, but it shows the error text supplied by the view
        /// model exactly as given.
        /// </summary>
        private void _viewModel_UpdateNoNetConnectAction(string errorMessage)
        {
            DispatcherHelper.RunAsync(new Action(() =>
            {
                this._viewModel_LoadingWindowAction(false);
                MessageBoxHelper.MessageNormal(this, errorMessage, this.FindResource("FullPrompt_Btn") as string, "", Visibility.Collapsed);
            }));
        }
        #endregion

        /// <summary>
        /// On success the window is closed with DialogResult true. WPF allows setting DialogResult
        /// only on a window opened with ShowDialog and throws InvalidOperationException otherwise.
        /// On failure an error box is shown and the window stays open so the user can try again.
        /// </summary>
        public void ReturnSaveSetUpInfo(bool issuccess)
        {
            if (issuccess)
            {
                this.DialogResult = true;
                this.Close();
                SyreBex.Global.AppManager.Instance.App?.ShowMask(false);
            }
            else
            {
                string confirmBtnText = FindResource("Button_Confirm") as string;
                string cancelBtnText = FindResource("Button_Cancel") as string;
                string message = this.FindResource("SetUpWindow_Fail") as string;
                MessageBoxHelper.MessageError(this, message, confirmBtnText, cancelBtnText, Visibility.Collapsed, Visibility.Collapsed, false);
            }
        }

        #region 浏览文件夹
        /// <summary>
        /// Picks the download folder; cancelling the dialog changes nothing. A pick is rejected if
        /// it equals the sync folder, or contains its text and has a different parent (&amp;&amp;
        /// binds before ||). Example: sync folder D:\Sync. D:\Sync\Photos contains it, and its
        /// parent D:\Sync differs from D:\, so it is warned. D:\Sync2 also contains it, but both
        /// parents are D:\, so it is accepted.
        /// </summary>
        private void btnOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new WindowsFormApp.FolderBrowserDialog();
            if (openFileDialog.ShowDialog() == WindowsFormApp.DialogResult.OK)
            {
                string rootDir = System.IO.Path.GetPathRoot(openFileDialog.SelectedPath);
                // GetPathRoot already returns "C:\", so it is passed to DriveInfo as is. The
                // DriveInfo and the free value are not used by any check below.
                try
                {
                    DriveInfo driveInfo = new DriveInfo(rootDir);
                    long free = driveInfo.TotalFreeSpace;
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(ex.Message);
                }
                if (openFileDialog.SelectedPath.Equals(ShareData.UserPropertiesShow.SyncCloudFolder) || openFileDialog.SelectedPath.Contains(ShareData.UserPropertiesShow.SyncCloudFolder) && 
                    new DirectoryInfo(openFileDialog.SelectedPath).Parent.FullName != new DirectoryInfo(ShareData.UserPropertiesShow.SyncCloudFolder).Parent.FullName)
                {
                    string title = this.FindResource("SyncFolderWarning_Title") as string;
                    string text = this.FindResource("SyncFolderWarning_CurrentText") as string;
                    WarnningMessageBoxHelper.Show(this, title, text, FindResource("FullPrompt_Btn") as string, null);
                    LogHelper.WriteTraceLog(ModuleType.SetUpWindow, UpLogType.SettingsLog, this.GetType().Name, "Warning By SyncFolder");
                }
                else
                {
                    // Only the view model changes here; ShareData is not touched by this method.
                    _viewModel.DownloadFolder = openFileDialog.SelectedPath;
                }
            }
        }
        /// <summary>
        /// While a migration is unfinished the window is only hidden, so the object and its state
        /// survive and it can be shown again; otherwise it is closed. Both paths remove the app's
        /// mask. SetupWindow_Closing applies the same rule to closes started any other way.
        /// </summary>
        private void CloseWindow()
        {
            if (!ShareData.hasSyncMigrateDone)
            {
                Hide();
                CommonGlobal.Instance.App?.ShowMask(false);
            }
            else
            {
                this.Close();
                CommonGlobal.Instance.App?.ShowMask(false);
            }
        }

        #endregion

        #region 显示问题反馈窗口
        /// <summary>
        /// The feedback dialog is modal and owned by this window, so the settings window is blocked
        /// until it closes.
        /// </summary>
        private void ShowProblemFeedbackWindow()
        {
            var problemFeedbackWin = new ProblemFeedbackWindow();
            problemFeedbackWin.Owner = this;
            problemFeedbackWin.ShowDialog();
        }
        #endregion

        #region 更新等待样式处理

        /// <summary>
        /// Both branches run on the UI thread. Showing does nothing if a dialog is already open.
        /// FindResource throws when a key is missing, so the fallback text is used only when the
        /// first resource exists but is empty or is not a string.
        /// </summary>
        private void _viewModel_LoadingWindowAction(bool isShow)
        {
            if (isShow)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    App.ActiveWindow();
                    if (loadingBoxWindow == null)
                    {
                        string loadText = this.FindResource("Upgrade_CheckData_Loading") as string;

                        if (string.IsNullOrEmpty(loadText))
                        {
                            loadText = this.FindResource("Data_Loading") as string;
                        }
                        loadingBoxWindow = new LoadingBoxWindow();
                        loadingBoxWindow.Owner = this;
                        loadingBoxWindow.Title = loadText;
                        // The field is set before ShowDialog, because ShowDialog blocks this
                        // queued action until the dialog closes. A later hide request can still
                        // run inside that modal loop, find the dialog through the field and close
                        // it.
                        loadingBoxWindow.ShowDialog();
                    }
                }));
            }
            else
            {
                // The outer check skips queuing when nothing is open. The inner check covers a
                // field that changed before the queued action ran. Example: two hide requests are
                // queued; the first closes the dialog and nulls the field, and the second then
                // finds null and does nothing.
                if (loadingBoxWindow != null)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (loadingBoxWindow != null)
                        {
                            loadingBoxWindow.Close();
                            loadingBoxWindow = null;
                        }
                    }));
                }
            }
        }

        #endregion 更新等待样式处理

        #region 更新提示处理
        /// <summary>
        /// The settings window closes before the update reminder opens. The try block covers only
        /// the BeginInvoke call; the queued action runs later on the dispatcher, outside it.
        /// </summary>
        void _viewModel_ShowUpdateReminderEventHandler(Model.UpdateModels.UpdateParameterModel updateParameterModel)
        {
            try
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Close();
                    CommonGlobal.Instance.Upgrade.ShowUpdateReminderWindow(updateParameterModel);
                }));
            }
            catch (Exception err)
            {
                LogHelper.WriteErrorLog("class:" + this.GetType().Name + "-Method:_viewModel_ShowUpdateReminderEventHandler-Exception:" + err.Message);
            }
        }

        /// <summary>
        /// 更新万花筒等资源出错
        /// </summary>
        private void UpdateWindow_UpdateErrorEvent()
        {
            // Brings the application window forward and calls HideNotifyIcon(true), both on the UI
            // thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                App.ActiveWindow();
                App.HideNotifyIcon(true);
            }));
        }

        #endregion 更新提示处理

        /// <summary>
        /// Forwards the "UpdatePauseTasksCommand" message to subscribers of pauseMainTasks; the
        /// null-conditional call makes this a no-op when nobody has subscribed.
        /// </summary>
        private void UpdatePauseTasks()
        {
            pauseMainTasks?.Invoke();
        }

        /// <summary>
        /// Picks a cache folder in three stages: a write permission check, the same sync-folder
        /// overlap rule as the download picker, then a free space check.
        /// </summary>
        private void btnCacheOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new WindowsFormApp.FolderBrowserDialog();
            if (openFileDialog.ShowDialog() == WindowsFormApp.DialogResult.OK)
            {
                if (!KnownFolderHelper.HasOperationPermission(openFileDialog.SelectedPath))
                {
                    // The drive name is the root text before its colon: E:\Cache gives root "E:\"
                    // and then "E". This needs a drive-letter root, because IndexOf returns -1 for
                    // a root with no colon and Substring then throws.
                    string sourceSyncPath = System.IO.Path.GetPathRoot(openFileDialog.SelectedPath);
                    string sourceDeviceName = sourceSyncPath.Substring(0, sourceSyncPath.IndexOf(":"));
                    string text = string.Format(Application.Current.FindResource("CacheFolder_NoPermission").ToString(), sourceDeviceName);
                    WarnningMessageBoxHelper.Show(this, null, text, this.FindResource("FullPrompt_Btn") as string, null);
                    return;
                }

                // Same rule and example as in btnOpenFolder_Click; a pick that passes goes on to
                // the capacity check and is not yet written to the view model.
                if (openFileDialog.SelectedPath.Equals(ShareData.UserPropertiesShow.SyncCloudFolder) || openFileDialog.SelectedPath.Contains(ShareData.UserPropertiesShow.SyncCloudFolder) && 
                    new DirectoryInfo(openFileDialog.SelectedPath).Parent.FullName != new DirectoryInfo(ShareData.UserPropertiesShow.SyncCloudFolder).Parent.FullName)
                {
                    string title = this.FindResource("SyncFolderWarning_Title") as string;
                    string text = this.FindResource("SyncFolderWarning_CurrentText") as string;
                    WarnningMessageBoxHelper.Show(this, title, text, FindResource("FullPrompt_Btn") as string, null);
                    LogHelper.WriteTraceLog(ModuleType.SetUpWindow, UpLogType.SettingsLog, this.GetType().Name, "Warning By SyncFolder");
                }
                else
                {
                    CheckCacheFolderCapacity(openFileDialog.SelectedPath);
                }
            }
        }

        /// <summary>
        /// async void: the waiting window opens on the UI thread, and the check then runs on a pool
        /// thread. It compares the total size of the current cache folder with the free space on
        /// the target's drive. Example: cache 5 GB with 3 GB free shows an error and the folder
        /// stays as it was; equal sizes pass, because the test is strictly greater. The finally
        /// block closes the waiting window on every path.
        /// </summary>
        private async void CheckCacheFolderCapacity(string targetFolder)
        {
            CommonGlobal.Instance.App.OpenWaitingWindow(Application.Current.FindResource("SetUpWindow_GalleryLoading_CheckCacheFolderCapacity") as string);
            await Task.Run(() =>
            {
            LogHelper.WriteTraceLog(SyreBex.Common.Enum.ModuleType.SetUpWindow, SyreBex.Common.Enum.UpLogType.SettingsLog, this.GetType().Name, "CheckCacheFolderCapacity", "CheckTargetFolderCapacity");
            BiLogManager.Instance.OperateLog(UpLogType.SettingsLog, new Dictionary<string, object> { { "CheckCacheFolderCapacity", "CheckTargetFolderCapacity" } });

            string sourceFolder = ShareData.UserPropertiesShow.CacheFileRealFolder;

            try
            {
                // The size measured is that of the existing cache (CacheFileRealFolder), the data
                // that must fit on the new drive, not the size of the folder the user picked.
                long cacheFolderSize = FileHelper.GetDirectoryLength(sourceFolder);

                string rootDir = System.IO.Path.GetPathRoot(targetFolder);
                // GetPathRoot already ends with ":\", so it is passed to DriveInfo as is.
                DriveInfo driveInfo = new DriveInfo(rootDir);
                long freeSpace = driveInfo.TotalFreeSpace;
                if (cacheFolderSize > freeSpace)
                {
                    DispatcherHelper.RunSync(new Action(() =>
                    {
                        PopupDialogHelper.MessageError(this, this.FindResource("SetUpWindow_CacheNotEnoughCapacity") as string);
                    }));
                }
                else
                {
                    _viewModel.CacheFolder = targetFolder;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
                BiLogManager.Instance.OperateLog(UpLogType.SettingsLog, new Dictionary<string, object> { { "CheckCacheFolderCapacity", ex.Message } });
            }
            finally
            {
                CommonGlobal.Instance.App.CloseWaitingWindow();
            }
            });
        }
        /// <summary>
        /// Recreates every subdirectory of the source under the target, then moves each file whose
        /// target path does not exist yet. If a move throws, the file is copied with overwrite,
        /// which leaves the source file in place. moveCount counts every file enumerated, skipped
        /// ones included: 10 files with 2 already present move 8 and log MoveCount:10. It returns
        /// true only if the whole pass finishes; a failing copy goes to the outer catch and returns
        /// false, with earlier files already moved.
        /// </summary>
        private bool CopyToNewCacheFolder(string sourcePath, string targetPath)
        {
            bool result = false;
            try
            {
                LogHelper.WriteTraceLog(ModuleType.SetUpWindow, UpLogType.SettingsLog, this.GetType().Name, "CopyToNewCacheFolder", "CheckTargetFolderPath");
                BiLogManager.Instance.OperateLog(UpLogType.SettingsLog, new Dictionary<string, object> { { "CopyToNewCacheFolder", "CheckTargetFolderPath" } });

                // Creating a missing source folder means an absent old cache gives empty listings
                // and the method still returns true.
                if (!Directory.Exists(sourcePath))
                {
                    Directory.CreateDirectory(sourcePath);
                }
                if (!Directory.Exists(targetPath))
                {
                    Directory.CreateDirectory(targetPath);
                }
                string[] dirs = Directory.GetDirectories(sourcePath, "*", SearchOption.AllDirectories);
                foreach (string dir in dirs)
                {
                    string temp = dir.Replace(sourcePath, targetPath);
                    Directory.CreateDirectory(temp);
                }

                LogHelper.WriteTraceLog(ModuleType.SetUpWindow, UpLogType.SettingsLog, this.GetType().Name, "CopyToNewCacheFolder", "MoveFiles:Start");
                BiLogManager.Instance.OperateLog(UpLogType.SettingsLog, new Dictionary<string, object> { { "CopyToNewCacheFolder", "MoveFiles:Start" } });
                var moveCount = 0;
                var files = Directory.GetFiles(sourcePath, "*.*", SearchOption.AllDirectories);
                foreach (string file in files)
                {
                    string temp = file.Replace(sourcePath, targetPath);
                    if (!File.Exists(temp))
                    {
                        try
                        {
                            File.Move(file, temp);
                        }
                        catch
                        {
                            File.Copy(file, temp, true);
                        }
                    }
                    moveCount++;
                }
                result = true;
                LogHelper.WriteEndTraceLog(ModuleType.SetUpWindow, UpLogType.SettingsLog, this.GetType().Name, "CopyToNewCacheFolder", "MoveCount:" + moveCount.ToString());
                BiLogManager.Instance.OperateLog(UpLogType.SettingsLog, new Dictionary<string, object> { { "CopyToNewCacheFolder", "MoveCount:" + moveCount.ToString() } });
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
                BiLogManager.Instance.OperateLog(UpLogType.SettingsLog, new Dictionary<string, object> { { "CopyToNewCacheFolder", ex.Message } });
            }
            return result;
        }

        /// <summary>
        /// Returns true for OK and false for any other answer. null comes back only if an exception
        /// is thrown before the answer is assigned. On a negative answer the view model's cache
        /// folder is reset to ShareData's value, and the choice is logged as 0. On OK it is logged
        /// as 1, together with a delayed modify-folder event.
        /// </summary>
        private bool? _viewModel_ChangeCacheFolderAction()
        {
            bool? result = null;

            try
            {
                App.ActiveWindow();
                MessageBoxResult mbr = MessageBoxHelper.MessageOKCancel(this, this.FindResource("SetUpWindow_CacheChangeNoticeMessage") as string,
                                                                             this.FindResource("Button_Confirm") as string,
                                                                             this.FindResource("Button_Cancel") as string,
                                                                             Visibility.Collapsed,
                                                                             Visibility.Collapsed,
                                                                             Common.Enum.MessageBoxStyle.Default);
                result = mbr == MessageBoxResult.OK;
                if (!(bool)result)
                {                    
                    _viewModel.CacheFolder = ShareData.UserPropertiesShow.CacheFolder;
                    
                    OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.SetupChangeCacheFolder, OperateType.NotDelayed, 0);
                }
                else
                {
                    OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.SetupChangeCacheFolder, OperateType.NotDelayed, 1);
                    OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.SetupChangeCacheFolderModifyFolder, OperateType.Delayed, 1, null, 0, OprTypeDelayedFlag.Delayed);
                }
                
            }
            catch (Exception ex)
            {
                SyreBex.Utils.Helpers.LogHelper.WriteErrorLog(ex);
                BiLogManager.Instance.OperateLog(UpLogType.SettingsLog, new Dictionary<string, object> { { "_viewModel_ChangeCacheFolderAction", ex.Message } });
            }

            return result;
        }

        /// <summary>
        /// Shows a waiting window and hides the tray icon, then moves files from
        /// OriginalCacheFileRealFolder to CacheFileRealFolder on a pool thread. Only a successful
        /// move saves the new cache directory to the user's config. Both outcomes then close the
        /// waiting window and log out the main window. await rethrows any exception from the task,
        /// so the catch below also sees failures from the background work.
        /// </summary>
        private async void _viewModel_ChangeCacheFolderRestartAction()
        {
            try
            {
                CommonGlobal.Instance.App.OpenWaitingWindow(Application.Current.FindResource("SetUpWindow_GalleryLoading_Move") as string);
                App.HideNotifyIcon();

                await Task.Run(() =>
                { 
                    var result = CopyToNewCacheFolder(ShareData.UserPropertiesShow.OriginalCacheFileRealFolder, ShareData.UserPropertiesShow.CacheFileRealFolder);
                    SyreBex.Utils.Helpers.LogHelper.WriteBeginTraceLog(SyreBex.Common.Enum.ModuleType.SetUpWindow, SyreBex.Common.Enum.UpLogType.SettingsLog, this.GetType().Name, "_viewModel_ChangeCacheFolderRestartAction", "ChangeCacheFolder:Restart");
                    BiLogManager.Instance.OperateLog(UpLogType.SettingsLog, new Dictionary<string, object> { { this.GetType().Name, "[Setting CheckForUpdates]" }, { "_viewModel_ChangeCacheFolderRestartAction", "ChangeCacheFolder:Restart" } });

                    if (result)
                    {
                        //更新account下Config
                        ConfigEntityManager.GetInstance().SaveCacheDir(ShareData.UserInfo.UserId, ShareData.UserPropertiesShow.CacheFileRealFolder);

                        // RunSync makes the pool thread wait until the waiting window has closed
                        // and MainLogOut has been called; the failure branch below queues the same
                        // steps with RunAsync and does not wait.
                        DispatcherHelper.RunSync(new Action(() =>
                        {
                            CommonGlobal.Instance.App.CloseWaitingWindow();
                            var mainWindow = Application.Current.MainWindow as SyreBex.MainWindow;
                            mainWindow?.MainLogOut(true);
                        }));
                    }
                    else
                    {
                        DispatcherHelper.RunAsync(new Action(() =>
                        {
                            CommonGlobal.Instance.App.CloseWaitingWindow();
                            var mainWindow = Application.Current.MainWindow as SyreBex.MainWindow;
                            mainWindow?.MainLogOut(true);
                        }));
                    }
                });
            }
            catch (Exception ex)
            {
                SyreBex.Utils.Helpers.LogHelper.WriteErrorLog(ex);
                BiLogManager.Instance.OperateLog(UpLogType.SettingsLog, new Dictionary<string, object> { { "_viewModel_ChangeCacheFolderRestartAction", ex.Message } });
            }
        }
        /// <summary>
        /// Opens the reset dialog modally. Only a dialog that ends with CloseResult false is logged
        /// here, as a cancel click with value 0.
        /// </summary>
        public void ResetDatabase()
        {
            RestartDatabaseWindow restartDatabaseWindow = new RestartDatabaseWindow();
            restartDatabaseWindow.Owner = this;
            restartDatabaseWindow.ShowDialog();
            if(!restartDatabaseWindow.CloseResult)
            {
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.SettingsResetDatabaseCancelClick, OperateType.NotDelayed, 0);
            }
            
        }
        /// <summary>
        /// Opens uxp.html from the application's startup directory through the shell. A missing
        /// file or an unavailable handler raises an exception, which is logged and not rethrown.
        /// </summary>
        private void _viewModel_UserExperienceAction()
        {
            try
            {
                Process.Start(WindowsFormApp.Application.StartupPath + "\\uxp.html");
            }
            catch (Exception ex)
            {
                SyreBex.Utils.Helpers.LogHelper.WriteErrorLog(ex);
                BiLogManager.Instance.OperateLog(UpLogType.SettingsLog, new Dictionary<string, object> { { "_viewModel_UserExperienceAction", ex.Message } });
            }
        }

        /// <summary>
        /// The shared dialog has three cases: no instance yet, so one is created; an instance that
        /// exists but is hidden, which is activated and shown again; an instance already visible,
        /// which returns at once so no second ShowDialog starts. An unset Owner becomes the current
        /// _openSyncDisk; the centring arithmetic is the same as in ActiveOpenSyncDisk.
        /// </summary>
        private void ActivePathLenCheckWindow()
        {
            if (_pathLenCheck == null)
            {
                _pathLenCheck = new PathLengthCheck();
            }
            else
            {
                if (!_pathLenCheck.IsVisible)
                {
                    _pathLenCheck.Activate();
                }
                else
                {
                    return;
                }
            }
            if (_pathLenCheck.Owner == null)
                _pathLenCheck.Owner = _openSyncDisk;
            else
            {
                if (_pathLenCheck.Owner.WindowState == WindowState.Maximized)
                {
                    _pathLenCheck.Left = _pathLenCheck.Owner.ActualWidth / 2 - _pathLenCheck.Width / 2;
                    _pathLenCheck.Top = _pathLenCheck.Owner.ActualHeight / 2 - _pathLenCheck.Height / 2;
                }
                else
                {
                    _pathLenCheck.Left = _pathLenCheck.Owner.Left + _pathLenCheck.Owner.ActualWidth / 2 - _pathLenCheck.Width / 2;
                    _pathLenCheck.Top = _pathLenCheck.Owner.Top + _pathLenCheck.Owner.ActualHeight / 2 - _pathLenCheck.Height / 2;
                }
            }
            _pathLenCheck.ShowDialog();
        }

        /// <summary>
        /// Shows the sync-folder warning dialog modally, so the call returns only after it closes.
        /// </summary>
        public void ActiveSyncWarningWindow()
        { 
            var syncFolderWarningWindow = new SyncFolderWarningWindow();
            syncFolderWarningWindow.ShowDialog();
            syncFolderWarningWindow.Owner = Application.Current.MainWindow;
        }

        /// <summary>
        /// The picker opens at the current sync folder. The chosen path is normalised to end in
        /// syncDiskName, then tested by a chain of checks in this order: free space, length,
        /// overlap with the sync, cache, download and install folders, the root folder check,
        /// portable or hidden folders, and permissions. The first failing check shows its warning
        /// and ends the chain; only a path that passes all of them is written to the view model.
        /// </summary>
        private void BtnChangeFolder_Click(object sender, RoutedEventArgs e)
        {
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.SetupChangeSyncFolder, OperateType.NotDelayed, 1);

            var openFileDialog = new WindowsFormApp.FolderBrowserDialog();
            openFileDialog.Description = Application.Current.FindResource("SelectPosition").ToString();
            openFileDialog.SelectedPath = _viewModel.userPropertiesShow.SyncCloudFolder;
            if (openFileDialog.ShowDialog() == WindowsFormApp.DialogResult.OK)
            {
                string filePath = openFileDialog.SelectedPath;
                if (filePath.Length > 0)
                {
                    double spaceNum = 0;
                    // The partition name comes from the first character only: "D:\Docs" gives
                    // "D:\", which matches DriveInfo.Name. If no drive matches, spaceNum stays 0,
                    // so the space check below fails for any sync folder that is not empty.
                    string partition = filePath.Substring(0, 1) + ":\\";
                    DriveInfo[] driveInfos = DriveInfo.GetDrives();
                    foreach (var drive in driveInfos)
                    {
                        if (drive.Name == partition)
                        {
                            try
                            {
                                // Integer division by 1048576 (2^20) gives whole MiB rounded down,
                                // so the comparison below uses free space truncated to a MiB
                                // boundary. Example: 5,369,209,120 bytes gives 5120.
                                spaceNum = drive.TotalFreeSpace / 1048576;
                            }
                            catch (Exception ex)
                            {
                                LogHelper.WriteErrorLog(ex.Message);
                            }
                        }
                    }
                    // A path already ending in syncDiskName is kept as is; otherwise the name is
                    // appended with exactly one separator. A drive root such as "D:\" already ends
                    // in a backslash and becomes "D:\" + name, while "D:\Docs" becomes "D:\Docs\"
                    // + name.
                    if (filePath.EndsWith(GlobalConstDescription.syncDiskName))
                    {
                        LogHelper.WriteTraceLog(ModuleType.SetUpWindow, UpLogType.SettingsLog, this.GetType().Name, "Path Ends with syncDiskName");
                    }
                    else
                    {
                        if (filePath.EndsWith(@"\"))
                        {
                            filePath += GlobalConstDescription.syncDiskName;
                        }
                        else
                        {
                            filePath += System.IO.Path.DirectorySeparatorChar + GlobalConstDescription.syncDiskName;
                        }
                    }
                    // useSpace is the current size of the existing sync folder, the amount that
                    // must fit on the target drive. Example: 2 GiB of data (2,147,483,648 bytes)
                    // against 1500 MiB free (1,572,864,000 bytes) opens the not-enough-space
                    // window showing both sizes.
                    long useSpace = FileHelper.GetDirectoryLengthWithPlaceHlder(ShareData.UserPropertiesShow.SyncCloudFolder);
                    if (spaceNum * 1024 * 1024 < useSpace)
                    {
                        SpaceNotEnoughWindow spaceNew = new SpaceNotEnoughWindow();
                        spaceNew.spaceNotEnough.Text = string.Format(this.FindResource("DiskNotEnough") as string, filePath.Substring(0, 1));

                        string needUseSpaceNum = ConvertHelper.CloudSpaceFilesize(useSpace);
                        string availableNum = ConvertHelper.CloudSpaceFilesize(spaceNum * 1024 * 1024);
                        spaceNew.spaceNotEnoughInfo.Text = string.Format(this.FindResource("DiskNotEnoughInfo") as string, needUseSpaceNum, availableNum);

                        spaceNew.Owner = Application.Current.MainWindow;
                        spaceNew.ShowDialog();

                        LogHelper.WriteTraceLog(ModuleType.SetUpWindow, UpLogType.SettingsLog, this.GetType().Name, "Warning By DiskCapacity" + availableNum + "By " + needUseSpaceNum);
                    }
                    else if (filePath.Length > 100)
                    {
                        // The 100-character limit applies to the normalised path, including the
                        // appended syncDiskName. On OK the view model's folder goes back to
                        // ShareData.OriginSyncFolder; any other result leaves it unchanged.
                        if (MessageBoxHelper.MessageError(this, this.FindResource("pathTooLong_warning") as string,
                            this.FindResource("FullPrompt_Btn") as string, "", Visibility.Collapsed, Visibility.Collapsed, false) 
                            == MessageBoxResult.OK)
                        {
                            //before in setting modify syncfolder
                            _viewModel.SyncCloudFolder = ShareData.OriginSyncFolder;
                        }
                        LogHelper.WriteTraceLog(ModuleType.SetUpWindow, UpLogType.SettingsLog, this.GetType().Name, "Warning By SyncPathLength");
                    }
                    else if (FileHelper.SyncCloudFolderIsSelectPathPart(filePath, ShareData.UserPropertiesShow.SyncCloudFolder) && 
                        new DirectoryInfo(filePath).Parent.FullName != new DirectoryInfo(ShareData.UserPropertiesShow.SyncCloudFolder).Parent.FullName)
                    {
                        // Warns when the helper relates the new path to the current sync folder
                        // and their parents differ, so a sibling folder at the same level is still
                        // allowed.
                        string title = this.FindResource("SyncFolderWarning_Title") as string;
                        string text = this.FindResource("SyncFolderWarning_CurrentText") as string;
                        WarnningMessageBoxHelper.Show(this, title, text, FindResource("FullPrompt_Btn") as string, null);
                        LogHelper.WriteTraceLog(ModuleType.SetUpWindow, UpLogType.SettingsLog, this.GetType().Name, "Warning By SyncFolder");
                    }
                    else if ((ShareData.UserPropertiesShow.CacheFolder.Contains(filePath) || filePath.Equals(ShareData.UserPropertiesShow.CacheFolder)) || 
                        filePath.Contains(ShareData.UserPropertiesShow.CacheFolder) && 
                        !KnownFolderHelper.CompareParallelFolder(new DirectoryInfo(filePath).Parent, new DirectoryInfo(ShareData.UserPropertiesShow.CacheFolder).Parent))
                    {
                        // Rejects a path that the cache folder contains or equals, or that
                        // contains the cache folder while CompareParallelFolder does not judge
                        // their parents parallel (&& binds before ||). Example: cache C:\Cache and
                        // new path C:\Cache\ + name contain each other's text, and the parents
                        // C:\Cache and C:\ are not parallel, so the warning is shown.
                        string title = this.FindResource("SyncFolderWarning_Title") as string;
                        string text = this.FindResource("SyncFolderWarning_CacheText") as string;
                        WarnningMessageBoxHelper.Show(this, title, text, FindResource("FullPrompt_Btn") as string, null);
                        LogHelper.WriteTraceLog(ModuleType.SetUpWindow, UpLogType.SettingsLog, this.GetType().Name, "Warning By CacheFolder");
                    }
                    else if ((ShareData.UserPropertiesShow.DownLoadFolder.Contains(filePath) || filePath.Equals(ShareData.UserPropertiesShow.DownLoadFolder)) || 
                        filePath.Contains(ShareData.UserPropertiesShow.DownLoadFolder) && 
                        !KnownFolderHelper.CompareParallelFolder(new DirectoryInfo(filePath).Parent, new DirectoryInfo(ShareData.UserPropertiesShow.DownLoadFolder).Parent))
                    {
                        // Same containment and parent rule as the cache check, applied to the
                        // download folder.
                        string title = this.FindResource("SyncFolderWarning_Title") as string;
                        string text = this.FindResource("SyncFolderWarning_DownLoadText") as string;
                        WarnningMessageBoxHelper.Show(this, title, text, FindResource("FullPrompt_Btn") as string, null);
                        LogHelper.WriteTraceLog(ModuleType.SetUpWindow, UpLogType.SettingsLog, this.GetType().Name, "Warning By DownLoadFolder");
                    }
                    else if (filePath + System.IO.Path.DirectorySeparatorChar == AppDomain.CurrentDomain.BaseDirectory ||
                        filePath.Contains(AppDomain.CurrentDomain.BaseDirectory) &&
                        !KnownFolderHelper.CompareParallelFolder(new DirectoryInfo(filePath).Parent, new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent))
                    {
                        // BaseDirectory ends with a separator, so a separator is added to filePath
                        // before the equality test: base "C:\App\" matches a filePath of "C:\App".
                        string title = this.FindResource("SyncFolderWarning_Title") as string;
                        string text = this.FindResource("SyncFolderWarning_InstallText") as string;
                        WarnningMessageBoxHelper.Show(this, title, text, FindResource("FullPrompt_Btn") as string, null);
                        LogHelper.WriteTraceLog(ModuleType.SetUpWindow, UpLogType.SettingsLog, this.GetType().Name, "Warning By InstallFolder");
                    }
                    else if (!KnownFolderHelper.CheckRootFolder(openFileDialog.SelectedPath))
                    {
                        // This check uses the raw selected path rather than the normalised
                        // filePath with syncDiskName appended.
                        string text = this.FindResource("SyncFolderWarning_OccupyText") as string;
                        WarnningMessageBoxHelper.Show(this, null, text, FindResource("FullPrompt_Btn") as string, null);
                        LogHelper.WriteTraceLog(ModuleType.SetUpWindow, UpLogType.SettingsLog, this.GetType().Name, "Warning By DownLoadFolder");
                        LogHelper.WriteTraceLog(ModuleType.SetUpWindow, UpLogType.SettingsLog, this.GetType().Name, "Warning By OtherSyncSoftware");
                    }
                    else if (KnownFolderHelper.CheckIsPortableCache(filePath) || FileHelper.IsHiddenDirectory(filePath))
                    {
                        // Both the portable-cache test and the hidden-directory test use the
                        // normalised path.
                        string text = this.FindResource("SyncFolderWarning_PortableText") as string;
                        WarnningMessageBoxHelper.Show(this, null, text, FindResource("FullPrompt_Btn") as string, null);
                        LogHelper.WriteTraceLog(ModuleType.SetUpWindow, UpLogType.SettingsLog, this.GetType().Name, "Warning By PortableCache");
                    }
                    else if (!KnownFolderHelper.HasOperationPermission(filePath) && Directory.Exists(filePath) || !KnownFolderHelper.HasOperationPermission(openFileDialog.SelectedPath))
                    {
                        // The normalised path is tested only if it already exists, since the
                        // appended subfolder may not exist yet, while the raw selection is always
                        // tested. The drive name is taken as in btnCacheOpenFolder_Click and needs
                        // a drive-letter root.
                        string sourceSyncPath = System.IO.Path.GetPathRoot(openFileDialog.SelectedPath);
                        string sourceDeviceName = sourceSyncPath.Substring(0, sourceSyncPath.IndexOf(":"));
                        string text = string.Format(Application.Current.FindResource("SyncFolder_NoPermission").ToString(), sourceDeviceName);
                        WarnningMessageBoxHelper.Show(this, null, text, FindResource("FullPrompt_Btn") as string, null);
                        LogHelper.WriteTraceLog(ModuleType.SetUpWindow, UpLogType.SettingsLog, this.GetType().Name, "Warning By AuthorityError");
                        return;
                    }
                    else
                    {
                        // Only this branch accepts the path. It sets the view model's folder; this
                        // handler moves no data.
                        _viewModel.SyncCloudFolder = filePath;
                        LogHelper.WriteTraceLog(ModuleType.SetUpWindow, UpLogType.SettingsLog, this.GetType().Name, "Changed SyncPath in Setting");
                    }
                }
            }
        }

        /// <summary>
        /// Activating the main window is queued on every close attempt, even one that is cancelled.
        /// While a migration is unfinished the close is cancelled and the window is hidden with the
        /// mask removed, so the same instance can be shown again later. A close that goes ahead
        /// clears HasSpecialFolderCaculated.
        /// </summary>
        private void SetupWindow_Closing(object sender, CancelEventArgs e)
        {

            Dispatcher.BeginInvoke(new Action(() =>
            {
                Application.Current.MainWindow.Activate();
            }));

            if (!ShareData.hasSyncMigrateDone)
            {
                e.Cancel = true;
                Hide();
                CommonGlobal.Instance.App?.ShowMask(false);
            }
            else
            {
                ShareData.HasSpecialFolderCaculated = false;
            }
        }
    }
}
