/*
 * Runs the first-time setup window that chooses and enables a local sync folder. The view model
 * raises three actions, wired in the constructor: change position, open later and save. Changing
 * position opens a folder browser, appends the sync disk folder name, and runs a chain of checks;
 * a path is accepted only if it passes every check. Saving works on a background task: it starts
 * the sync executable and monitoring, writes settings to an INI file and SQLite, waits for shell
 * registration, then closes this window and opens the next one on the dispatcher. isOpen, flag and
 * isClickClose let CloseThisForm and Window_Closing work together, so each way of closing runs
 * CloseThisForm at most once.
 */
using CefSharp;
using SyreBex.Controls;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using SyreBex.ViewModel;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.ComponentModel;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Common.Enum;
using SyreBex.Common;

namespace SyreBex
{
    /// <summary>
    /// OpenSyncDisk.xaml 的交互逻辑
    /// </summary>
    public partial class OpenSyncDisk : CommonWindow
    {
        #region 变量声明
        /// <summary>
        /// Created before InitializeComponent and set as DataContext, so XAML bindings resolve
        /// against it from the start.
        /// </summary>
        private readonly OpenSyncDiskViewModel _viewModel;
        /// <summary>
        /// Kept across calls: ActivePathLenCheckWindow reuses this instance and returns early while
        /// it is visible.
        /// </summary>
        public static PathLengthCheck _pathLenCheck = null;
        public static OpenSyncDisk _openSyncDisk;
        /// <summary>
        /// Replaced with a new window on every ActiveSyncFolderCheckWindow call.
        /// </summary>
        public static SyncFolderCheckWindow _syncFolderCheckWindow = null;
        /// <summary>
        /// Created lazily in CloseThisForm and reused if that method runs again.
        /// </summary>
        private MainWindow mainWindow;
        public static string oldSyncFolder;
        /// <summary>
        /// Set by Window_Closing just before it calls CloseThisForm, so CloseThisForm does not call
        /// Close on a window already closing. CloseThisForm resets it to false.
        /// </summary>
        private bool flag = false;
        /// <summary>
        /// True when SaveDataInfo or OpenLater started the close. Window_Closing reads it to avoid
        /// running CloseThisForm twice, then clears it.
        /// </summary>
        private bool isOpen = false;
        /// <summary>
        /// Set only by the open-later and save buttons. When it is true, CloseThisForm marks
        /// isFirstLogin as 1. Closing with the window's own close button leaves isFirstLogin at 0.
        /// </summary>
        private bool isClickClose = false;
        #endregion
        #region 构造函数
        public OpenSyncDisk()
        {
            _viewModel = new OpenSyncDiskViewModel();
            DataContext = _viewModel;
            // Each view model action is routed to a handler here. The handlers run synchronously
            // on whatever thread the view model raises them from.
            _viewModel.OpenLaterAction += OpenLater;
            _viewModel.SaveAction += SaveDataInfo;
            _viewModel.ChangePositionAction += _viewModel_ChangePositionAction;

            
            InitializeComponent();
        }
        #endregion
        #region 变更路径
        /// <summary>
        /// Shows the warning dialog modally with this window as owner. The folder picker opens only
        /// if the dialog returns true.
        /// </summary>
        public void ActiveSyncWarningWindow()
        {
            SyncFolderWarningWindow syncFolderWarningWindow = new SyncFolderWarningWindow();
            syncFolderWarningWindow.Activate();
            syncFolderWarningWindow.Owner = this;
            if (syncFolderWarningWindow.ShowDialog() == true)
            {
                _viewModel_ChangePositionAction();
            }
        }
        /// <summary>
        /// Opens a folder browser seeded with the current sync folder, then tests the chosen path
        /// in an else-if chain. Only the first failing test shows its warning. Only a path that
        /// passes all of them is written to the text and the three view model position properties.
        /// </summary>
        private void _viewModel_ChangePositionAction()
        {
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.OpenSyncFolder, OperateType.UI);
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
            fbd.Description = Application.Current.FindResource("SelectPosition").ToString();
            fbd.SelectedPath = _viewModel.userPropertiesShow.SyncCloudFolder;
            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string syncPath = fbd.SelectedPath;
                if (syncPath.Length > 0)
                {
                    double diskFreeSpace = 0;
                    // The drive root comes from the first character, so "D:\Work" gives "D:\". A
                    // path whose first character is not a drive letter matches no drive name.
                    // diskFreeSpace then stays 0, which triggers the low-space warning below.
                    string initiatePath = syncPath.Substring(0, 1) + @":\";
                    DriveInfo[] allDrives = DriveInfo.GetDrives();
                    foreach (DriveInfo d in allDrives)
                    {
                        if (d.Name == initiatePath)
                        {
                            try
                            {
                                // Integer division of the byte count gives whole MiB, so 157286400
                                // bytes become 150. If reading the drive throws, the error is
                                // logged and the value stays 0.
                                diskFreeSpace = d.TotalFreeSpace / 1048576;
                            }
                            catch (Exception e)
                            {
                                LogHelper.WriteErrorLog(e.Message);
                            }
                        }
                    }
                    // A selection that already ends with the sync disk folder name is kept as is,
                    // so the folder is not nested twice.
                    if (syncPath.EndsWith(GlobalConstDescription.syncDiskName)) //检测用户选择的文件夹路径是否含有未文件夹前缀
                    { //不做判断
                        LogHelper.WriteTraceLog(ModuleType.LocalManage, UpLogType.SyncDisk, this.GetType().Name,
                            "Path Ends with syncDiskName");
                    }
                    else
                    {
                        // A drive root such as "D:\" already ends in a separator, so only the name
                        // is appended. "D:\Work" gets a separator first, giving "D:\Work\"
                        // followed by the name.
                        if (syncPath.EndsWith(@"\"))
                        {
                            syncPath = syncPath + GlobalConstDescription.syncDiskName; //如果用户未选择分区根目录,且选择的根目录与分区根目录做了区分,添加后缀
                        }
                        else
                        {
                            syncPath = syncPath + Path.DirectorySeparatorChar + GlobalConstDescription.syncDiskName;
                        }
                    }
                    // The threshold is 100 MiB on the drive of the chosen path. This test runs
                    // before the length test, so a path failing both only reports low space.
                    if (diskFreeSpace < 100)
                    {
                        OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.SwitchMainWindow2CloudWindow, OperateType.UI,
                           null, 1);
                        LogHelper.WriteTraceLog(ModuleType.LocalManage, UpLogType.SyncDisk, this.GetType().Name, "Warning By DiskCapacity");
                        if (MessageBoxHelper.MessageError(this, string.Format("{0}" + FindResource("SelectDiskTip"), syncPath.Substring(0, 1)), FindResource("FullPrompt_Btn") as string, "", Visibility.Collapsed,
                            Visibility.Collapsed, false) == MessageBoxResult.OK)
                        {
                            // Whichever button is pressed, the path is not accepted, because all
                            // later branches are else-ifs.
                            return;
                        }
                    }
                    else if (syncPath.Length > 100)
                    {
                        // The 100-character limit applies to the final path, including the
                        // appended folder name.
                        LogHelper.WriteTraceLog(ModuleType.LocalManage, UpLogType.SyncDisk, this.GetType().Name, "Warning By SyncPathLength");
                        if (MessageBoxHelper.MessageError(this, FindResource("pathTooLong_warning") as string, FindResource("FullPrompt_Btn") as string, "", Visibility.Collapsed,
                                Visibility.Collapsed, false) == MessageBoxResult.OK)
                        {
                            return;
                        }
                    }
                    else if (FileHelper.SyncCloudFolderIsSelectPathPart(syncPath, ShareData.UserPropertiesShow.SyncCloudFolder) && !(new DirectoryInfo(syncPath).Parent.FullName == new DirectoryInfo(ShareData.UserPropertiesShow.SyncCloudFolder).Parent.FullName))
                    {
                        // Reached when SyncCloudFolderIsSelectPathPart returns true for the new
                        // path against the current sync folder. A new path with the same parent
                        // directory as the current folder skips this warning.
                        string title = FindResource("SyncFolderWarning_Title") as string;
                        string text = FindResource("SyncFolderWarning_CurrentText") as string;
                        WarnningMessageBoxHelper.Show(this, title, text, FindResource("FullPrompt_Btn") as string);
                        LogHelper.WriteTraceLog(ModuleType.OpenSyncDisk, UpLogType.None, this.GetType().Name, "Warning By SyncFolder");
                    }
                    else if (((ShareData.UserPropertiesShow.CacheFolder.Contains(syncPath)) || syncPath.Equals(ShareData.UserPropertiesShow.CacheFolder)) || (syncPath.Contains(ShareData.UserPropertiesShow.CacheFolder) && !KnownFolderHelper.CompareParallelFolder(new DirectoryInfo(syncPath).Parent, new DirectoryInfo(ShareData.UserPropertiesShow.CacheFolder).Parent)))
                    {
                        // Warns if the new path is a substring of the cache folder or equals it.
                        // It also warns if the new path contains the cache folder and
                        // CompareParallelFolder reports that their parents are not parallel. These
                        // are plain, case-sensitive string tests. For example, a new path "D:\X\N"
                        // and a cache folder "D:\X\N\c" trigger the warning.
                        string title = FindResource("SyncFolderWarning_Title") as string;
                        string text = FindResource("SyncFolderWarning_CacheText") as string;
                        WarnningMessageBoxHelper.Show(this, title, text, FindResource("FullPrompt_Btn") as string);
                        LogHelper.WriteTraceLog(ModuleType.OpenSyncDisk, UpLogType.None, this.GetType().Name, "Warning By CacheFolder");

                    }
                    else if (((ShareData.UserPropertiesShow.DownLoadFolder.Contains(syncPath)) || syncPath.Equals(ShareData.UserPropertiesShow.DownLoadFolder)) || (syncPath.Contains(ShareData.UserPropertiesShow.DownLoadFolder) && !KnownFolderHelper.CompareParallelFolder(new DirectoryInfo(syncPath).Parent, new DirectoryInfo(ShareData.UserPropertiesShow.DownLoadFolder).Parent)))
                    {
                        // Uses the same three-way test as the cache folder, applied to the
                        // download folder.
                        string title = FindResource("SyncFolderWarning_Title") as string;
                        string text = FindResource("SyncFolderWarning_DownLoadText") as string;
                        WarnningMessageBoxHelper.Show(this, title, text, FindResource("FullPrompt_Btn") as string);
                        LogHelper.WriteTraceLog(ModuleType.OpenSyncDisk, UpLogType.None, this.GetType().Name, "Warning By DownLoadFolder");
                    }
                    else if ((syncPath + Path.DirectorySeparatorChar).Equals(AppDomain.CurrentDomain.BaseDirectory) || (syncPath.Contains(AppDomain.CurrentDomain.BaseDirectory) && !KnownFolderHelper.CompareParallelFolder(new DirectoryInfo(syncPath).Parent, new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent)))
                    {
                        // BaseDirectory ends with a separator, so one is added to the new path
                        // before the equality test. The contains test then catches paths inside
                        // the install directory.
                        string title = FindResource("SyncFolderWarning_Title") as string;
                        string text = FindResource("SyncFolderWarning_InstallText") as string;
                        WarnningMessageBoxHelper.Show(this, title, text, FindResource("FullPrompt_Btn") as string);
                        LogHelper.WriteTraceLog(ModuleType.OpenSyncDisk, UpLogType.None, this.GetType().Name, "Warning By InstallFolder");
                    }
                    else if (!KnownFolderHelper.CheckRootFolder(fbd.SelectedPath))
                    {
                        // This test uses the raw folder the user picked, not the path with the
                        // folder name appended.
                        string text = FindResource("SyncFolderWarning_OccupyText") as string;
                        WarnningMessageBoxHelper.Show(this, null, text, FindResource("FullPrompt_Btn") as string);
                        LogHelper.WriteTraceLog(ModuleType.OpenSyncDisk, UpLogType.None, this.GetType().Name, "Warning By OtherSyncSoftware");
                    }
                    else if (KnownFolderHelper.CheckIsPortableCache(syncPath) || FileHelper.IsHiddenDirectory(syncPath))
                    {
                        // Rejects a path that is a portable cache location or a hidden directory.
                        string text = FindResource("SyncFolderWarning_PortableText") as string;
                        WarnningMessageBoxHelper.Show(this, null, text, FindResource("FullPrompt_Btn") as string);
                        LogHelper.WriteTraceLog(ModuleType.OpenSyncDisk, UpLogType.None, this.GetType().Name, "Warning By PortableCache");
                    }
                    else if (!KnownFolderHelper.HasOperationPermission(syncPath) && Directory.Exists(syncPath) || !KnownFolderHelper.HasOperationPermission(fbd.SelectedPath))
                    {
                        // Because && binds tighter than ||, this branch is taken in two cases.
                        // Either the final path exists and lacks permission, or the raw pick lacks
                        // permission. The drive name shown in the message is the text before the
                        // colon of the root, so "D:\" gives "D".
                        string path = System.IO.Path.GetPathRoot(fbd.SelectedPath);
                        string drivename = path.Substring(0, path.IndexOf(":"));
                        string text = string.Format(Application.Current.FindResource("SyncFolder_NoPermission").ToString(), drivename);
                        WarnningMessageBoxHelper.Show(this, null, text, FindResource("FullPrompt_Btn") as string);
                        LogHelper.WriteTraceLog(ModuleType.OpenSyncDisk, UpLogType.None, this.GetType().Name, "Warning By AuthorityError");
                    }
                    else
                    {
                        // This branch is reached only after every check passes. All three view
                        // model properties receive the same path, and SaveDataInfo later chooses
                        // between two of them.
                        syncFolder.Text = string.Format(Application.Current.FindResource("CloudDiskPosition") as string,
                            syncPath);
                        _viewModel.SyncFolderPosition = syncPath;
                        _viewModel.SyncGuideFolder = syncPath;
                        _viewModel.SyncFolderLongPosition = syncPath;
                        LogHelper.WriteTraceLog(ModuleType.OpenSyncDisk, UpLogType.None, this.GetType().Name,
                               "Changed Path in OpenSyncDisk");
                    }
                }
            }
        }
        private void ActiveSyncFolderCheckWindow()
        {
            // Sets this window as owner when none is set. If an owner already exists, the dialog
            // is centred on it instead. For example, an owner 1200 wide and a dialog 400 wide give
            // Left = owner.Left + 600 - 200. A maximized owner skips its Left and Top offsets.
            _syncFolderCheckWindow = new SyncFolderCheckWindow();
            if (_syncFolderCheckWindow.Owner == null)
            {
                _syncFolderCheckWindow.Owner = this;
            }
            else
            {
                if (_syncFolderCheckWindow.Owner.WindowState == WindowState.Maximized)
                {
                    _syncFolderCheckWindow.Left = _syncFolderCheckWindow.Owner.ActualWidth / 2 - _syncFolderCheckWindow.Width / 2;
                    _syncFolderCheckWindow.Top = _syncFolderCheckWindow.Owner.ActualHeight / 2 - _syncFolderCheckWindow.Height / 2;
                }
                else
                {
                    _syncFolderCheckWindow.Left = _syncFolderCheckWindow.Owner.Left + _syncFolderCheckWindow.Owner.ActualWidth / 2 - _syncFolderCheckWindow.Width / 2;
                    _syncFolderCheckWindow.Top = _syncFolderCheckWindow.Owner.Top + _syncFolderCheckWindow.Owner.ActualHeight / 2 - _syncFolderCheckWindow.Height / 2;
                }
            }
            // Shown modally. SaveDataInfo calls this through Dispatcher.Invoke, so its background
            // task waits until the dialog closes.
            _syncFolderCheckWindow.ShowDialog();
        }

        /// <summary>
        /// 获取启动程序工作目录
        /// </summary>
        /// <returns></returns>
        private string GetSyncExePath()
        {
            string defaultPath = AppDomain.CurrentDomain.BaseDirectory;
            string wrokPath = "";
            // Combines the application base directory with the executable name. The result is
            // passed through DirectoryInfo so FullName returns it normalised.
            wrokPath = string.Format(@"{0}\GalvorioSyncFile.exe", defaultPath);
            DirectoryInfo directories_info = new DirectoryInfo(wrokPath);
            return directories_info.FullName;
        }
        /// <summary>
        /// 以后再说点击事件
        /// </summary>
        private void OpenLater()
        {
            // isOpen stops Window_Closing from running CloseThisForm again during the Close below.
            // isClickClose makes CloseThisForm mark the first login as done.
            isClickClose = true;
            isOpen = true;
            CloseThisForm();
        }
        #endregion
        #region 关闭当前窗口
        /// <summary>
        /// Shared close path used by OpenLater and Window_Closing. It launches the sync executable
        /// on the very first login and closes or skips Close depending on flag. It shows the main
        /// window when both first-open markers are 0, then persists isFirstLogin.
        /// </summary>
        private void CloseThisForm()
        {
            // Runs before the window closes. The executable is started with the argument "true"
            // only while isFirstLogin is still 0.
            if (ShareData.UserPropertiesShow.isFirstLogin == 0)
            {
                Process.Start(GetSyncExePath(), "true");
            }
            // When Window_Closing called this method, the window is already closing. Close is
            // skipped and flag is reset for the next call.
            if (!flag)
                Close();
            else
                flag = false;

            if (ShareData.UserPropertiesShow.IsSyncSwitchFirstOpen == 0 && ShareData.UserPropertiesShow.IsFirstEnterCloudView == 0)
            {
                if (mainWindow == null)
                {
                    mainWindow = new MainWindow();
                }
                // Replacing Application.MainWindow here keeps the app's main window pointing at a
                // live window after this one closes.
                System.Windows.Application.Current.MainWindow = mainWindow;
                System.Windows.Application.Current.MainWindow.Activate();
                System.Windows.Application.Current.MainWindow.Show();
            }
            // A close from the window's own close button leaves isClickClose false, so
            // isFirstLogin stays 0 and the next launch goes through first-login handling again.
            if(isClickClose) ShareData.UserPropertiesShow.isFirstLogin = 1;
            // The database write runs on the thread pool and only when SaveManager.Instance is not
            // null. The in-memory value is already set either way.
            Task.Run(() =>
            {
                if (SaveManager.Instance != null)
                {
                    SQLiteDBHelper.Instance.ExecuteNonQueryAsync(string.Format("Update UserProperties Set Value='{0}' where Key='{1}';", ShareData.UserPropertiesShow.isFirstLogin, "isFirstLogin"));
                }
            });

            // Shows the sync disk tab only when OSHelper.IsQualifiedOsVersion returns true.
            if (OSHelper.IsQualifiedOsVersion())
            {
                ShareData.UserPropertiesShow.IsSyncDiskTabShow = true;
            }

            LogHelper.WriteTraceLog(ModuleType.OpenSyncDisk, UpLogType.None, this.GetType().Name, "Close OpenSyncDiskWindow By Hyperlink");

        }
        /// <summary>
        /// 点击了开启并开始同步按钮
        /// </summary>
        private void SaveDataInfo()
        {
            // Both flags are set before any background work. The Close calls later in this method
            // then pass through Window_Closing without rerunning CloseThisForm. The catch
            // surrounds only the call to Task.Run; an exception thrown inside the lambda goes to
            // the returned task.
            isOpen = true; isClickClose = true;
            try
            {
                Task.Run(() =>
                {
                    // The worker thread cannot touch controls, so disabling them is posted to the
                    // dispatcher. The steps below may start before these controls update.
                    Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        txtChangePosition.IsEnabled = false;
                        txtChangePosition1.IsEnabled = false;
                        openLater.IsEnabled = false;
                        txtOpenLaterInSetting.Opacity = 0.38;
                        btnNextStep.IsEnabled = false;
                        progressRing.Visibility = Visibility.Visible;
                        btnNextStep.Content = "";
                    }));

                    // Both branches give the value of SyncFolderLongPosition: when the two
                    // properties match they are equal, and otherwise the long one is chosen.
                    if (_viewModel.SyncFolderPosition == _viewModel.SyncFolderLongPosition)
                    {
                        ShareData.UserPropertiesShow.SyncCloudFolder = _viewModel.SyncFolderPosition;
                    }
                    else
                    {
                        ShareData.UserPropertiesShow.SyncCloudFolder = _viewModel.SyncFolderLongPosition;
                    }

                    // Compares the first two characters, such as "C:", with the systemdrive
                    // environment variable. The free-space check runs only when the folder is on
                    // the system drive.
                    if (ShareData.UserPropertiesShow.SyncCloudFolder.Substring(0, 2) == Environment.GetEnvironmentVariable("systemdrive"))
                    {
                        if (FileHelper.GetDiskFreeSpace(Environment.GetEnvironmentVariable("systemdrive").Substring(0, 1)) < 100)
                        {
                            LogHelper.WriteTraceLog(ModuleType.OpenSyncDisk, UpLogType.None, this.GetType().Name,
                           "SystemDisk Capacity is Not Enough");
                            // Invoke blocks the worker until the capacity dialog closes. Close is
                            // then posted, and the method returns without launching anything or
                            // saving settings.
                            Messenger.Instance().Notify("OpenLater_FirstOpen");
                            Dispatcher.Invoke(ActiveDiskCapacityWindow);
                            Dispatcher.BeginInvoke(new System.Action(() =>
                            {
                                Close();
                            }));
                            return;
                        }
                    }

                    //APP254、256问题
                    if (Directory.Exists(ShareData.UserPropertiesShow.SyncCloudFolder))//选择同步路径已存在
                    {
                        LogHelper.WriteTraceLog(ModuleType.OpenSyncDisk, UpLogType.None, this.GetType().Name,
                                 "Exist SyncRootFolder Locally");
                        // The check dialog's result is not read. Setup continues after it closes
                        // whatever the user chose.
                        Dispatcher.Invoke(ActiveSyncFolderCheckWindow);
                    }
                    //第一次点击
                    ShareData.UserPropertiesShow.IsSyncSwitchFirstOpen = 1;
                    //获取同步Ext Guid
                    string folderName = KnownFolderHelper.GetFolderName();
                    // Copied into a local so the launch task uses the folder chosen at this
                    // moment.
                    string syncCloudFolderPath = ShareData.UserPropertiesShow.SyncCloudFolder;

                    LogHelper.WriteTraceLog("start exe");
                    Task process = new Task(() =>
                    {
                        // The sync folder path is passed to the executable after conversion by
                        // FileHelper.GetUtf8.
                        Process.Start(GetSyncExePath(), FileHelper.GetUtf8(syncCloudFolderPath));

                    });
                    process.Start();
                    // A continuation with no options runs after the launch task finishes, even if
                    // it faulted. Monitoring is set up for the sync root then, not at this point
                    // in the method.
                    process.ContinueWith((t) =>
                    {
                        MonitorHelper.Instance.SetSyncRoot(ShareData.UserPropertiesShow.SyncCloudFolder);
                        MonitorHelper.Instance.InitTimer();
                        MonitorHelper.Instance.MonitorReset(false);
                    });

                    // Logged before the monitoring continuation has necessarily run.
                    LogHelper.WriteTraceLog(ModuleType.OpenSyncDisk, UpLogType.None, this.GetType().Name, "SyncDisk Monitor Start");
                    ShareData.UserPropertiesShow.IsSyncSwitchOpen = true;
                    IniFileHelper iniFile = new IniFileHelper(FileHelper.SettingSyncPath);
                    // Writes the sync path to the INI file as SyncPath in section SyncSetting,
                    // independent of the database writes below.
                    iniFile.IniWriteValue("SyncSetting", "SyncPath", ShareData.UserPropertiesShow.SyncCloudFolder);
                    LogHelper.WriteTraceLog(ModuleType.OpenSyncDisk, UpLogType.None, this.GetType().Name, "Save SyncCloudFolder in Ini");

                    if (SaveManager.Instance != null)
                    {
                        // Single quotes in the folder path are doubled for the SQL literal. The
                        // boolean is stored as its ToString text. These three writes happen only
                        // when SaveManager.Instance is not null.
                        SQLiteDBHelper.Instance.ExecuteNonQueryAsync(string.Format("Update UserProperties Set Value='{0}' where Key='{1}';", ShareData.UserPropertiesShow.SyncCloudFolder.Replace("'", "''"), "SyncCloudFolder"));
                        SQLiteDBHelper.Instance.ExecuteNonQueryAsync(string.Format("Update UserProperties Set Value='{0}' where Key='{1}';", ShareData.UserPropertiesShow.IsSyncSwitchOpen, "IsSyncSwitchOpen"));
                        SQLiteDBHelper.Instance.ExecuteNonQueryAsync(string.Format("Update UserProperties Set Value='{0}' where Key='{1}';", ShareData.UserPropertiesShow.IsSyncSwitchFirstOpen, "IsSyncSwitchFirstOpen"));
                        LogHelper.WriteTraceLog(ModuleType.OpenSyncDisk, UpLogType.None, this.GetType().Name, "Init UserProperties about SyncDisk");
                    }

                    // If no namespace CLSID is found, the worker polls
                    // ShareData.isRegisteredWithShell up to five times, 2 seconds apart. That is
                    // at most about 10 seconds on this background thread.
                    string clsID = NamespaceCLSIDHelper.getNamespaceCLSID();
                    if (string.IsNullOrEmpty(clsID))
                    {
                        int i = 0;
                        while (!ShareData.isRegisteredWithShell && i < 5)
                        {
                            LogHelper.WriteEndTraceLog(ModuleType.OpenSyncDisk, UpLogType.None, this.GetType().Name,
                                           "Has not Register Success");
                            System.Threading.Thread.Sleep(2000);
                            i++;
                        }
                    }
                    // Posted to the UI thread. On the first login the new window becomes
                    // Application.MainWindow and is shown modeless. Otherwise it is owned by the
                    // current main window, kept off the taskbar and shown modally. isFirstLogin is
                    // set to 1 and saved only after Show returns, or after the modal ShowDialog
                    // closes.
                    Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        Close();
                        OpenRalvaNiaSyncWindow w = new OpenRalvaNiaSyncWindow();
                        if (ShareData.UserPropertiesShow.isFirstLogin == 1)
                        {
                            w.ShowInTaskbar = false;
                        }
                        if (ShareData.UserPropertiesShow.isFirstLogin == 0)
                        {
                            Application.Current.MainWindow = w;
                            w.Show();
                            LogHelper.WriteTraceLog(ModuleType.OpenSyncDisk, UpLogType.None, this.GetType().Name, "Open OpenRalvaNiaSyncWindow Fisrt Time");

                        }
                        else
                        {
                            w.Owner = Application.Current.MainWindow;
                            w.ShowDialog();
                            LogHelper.WriteTraceLog(ModuleType.OpenSyncDisk, UpLogType.None, this.GetType().Name, "Open OpenRalvaNiaSyncWindow");
                        }
                        Messenger.Instance().Notify("FirstOpenVisible");
                        ShareData.UserPropertiesShow.isFirstLogin = 1;
                        SQLiteDBHelper.Instance.ExecuteNonQueryAsync(string.Format("Update UserProperties Set Value='{0}' where Key='{1}';", ShareData.UserPropertiesShow.isFirstLogin, "isFirstLogin"));
                    }));

                });
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog(e.Message);
            }
        }
        private void ActiveDiskCapacityWindow()
        {
            // Modal, owned by this window. SaveDataInfo shows it through Dispatcher.Invoke.
            DiskCapacity diskCapacityWindow = new DiskCapacity();
            diskCapacityWindow.Activate();
            diskCapacityWindow.Owner = this;
            diskCapacityWindow.ShowDialog();
        }
        /// <summary>
        /// Keeps one shared instance. If it is already visible, the method returns without showing
        /// it again. Its owner defaults to Application.MainWindow, and the centring works as in
        /// ActiveSyncFolderCheckWindow.
        /// </summary>
        private void ActivePathLenCheckWindow()
        {
            if (_pathLenCheck == null)
            {
                _pathLenCheck = new PathLengthCheck();
            }
            else
            {
                if (_pathLenCheck.IsVisible == false)
                {
                    _pathLenCheck.Activate();
                }
                else
                    return;
            }
            if (_pathLenCheck.Owner == null)
            {
                _pathLenCheck.Owner = Application.Current.MainWindow;
            }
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
        #endregion
        #region 加载引导动图

        private void Image_Loaded(object sender, RoutedEventArgs e)
        {

        }
        #endregion
        #region Window关闭弹窗事件（不开启，以后再说）
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Makes this window the app's main window unless a MainWindow instance already holds
            // that role. It then passes the application dispatcher to DispatcherHelper.
            if (!(System.Windows.Application.Current.MainWindow is MainWindow))
                System.Windows.Application.Current.MainWindow = this;
            DispatcherHelper.InitDispatcher(System.Windows.Application.Current.Dispatcher);
        }
        private void AnimationBehavior_OnLoaded(object sender, RoutedEventArgs e)
        {
            LogHelper.WriteTraceLog("Guide gif load");
        }
        private void AnimationBehavior_OnError(DependencyObject d, XamlAnimatedGif.AnimationErrorEventArgs e)
        {
            // Logs gif animation failures; the window keeps working without the animation.
            LogHelper.WriteTraceLog("Guide gif error:" + e.Exception.ToString());
        }

        private void CkbDocument_Checked(object sender, RoutedEventArgs e)
        {
            // Only records an operation log entry and changes no settings.
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.DocumentSwitch, OperateType.UI);
        }

        private void CkbDesk_Checked(object sender, RoutedEventArgs e)
        {
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.DeskSwitch, OperateType.UI);
        }
        #endregion
        #region 关闭事件
        /// <summary>
        /// 关闭事件，跳转主界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // isOpen is set by SaveDataInfo and OpenLater, so a close started by either path does not run
            // CloseThisForm a second time. It is reset here so later closes go through the normal
            // path. This runs only while isFirstLogin is still 0.
            if (!isOpen && ShareData.UserPropertiesShow.isFirstLogin == 0)
            {
                // flag tells CloseThisForm not to call Close, because this window is already in
                // the middle of closing.
                flag = true;
                CloseThisForm();
                if (OSHelper.IsQualifiedOsVersion())
                {
                    ShareData.UserPropertiesShow.IsSyncDiskTabShow = true;
                }
            }
            else
                isOpen = false;
        }
        #endregion

        #region 拖动窗体（标题栏）
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove is called only while the left button is held down; other mouse moves over
            // the title bar are ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        #endregion
    }
}
