/*
 * Lets the user pick a new location for the sync folder and checks it before saving it to the
 * shared user properties. The view model drives the window: its merge-or-close action closes it,
 * and its change-folder action opens the folder picker. ActiveSyncWarningWindow also reaches that
 * picker after a confirmed warning dialog. The picked path gets the sync disk folder name
 * appended, then goes through a chain of checks in order: free space, length, current sync folder,
 * cache, download and install folders, root, portable or hidden, and permission. The first failing
 * check shows a warning and keeps the window open; only a path that passes all of them is stored,
 * and then the window closes.
 */
using SyreBex.Common;
using SyreBex.Service.OperationLog;
using SyreBex.Service.Others;
using SyreBex.Utils.Helpers;
using SyreBex.ViewModel;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace SyreBex.Controls
{
    /// <summary>
    /// SyncFolderCheckWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SyncFolderCheckWindow : CommonWindow
    {
        private readonly SyncFolderCheckViewModel _viewModel;
        public static PathLengthCheck _pathLenCheck = null;
        public static OpenSyncDisk _openSyncDisk = null;
        public SyncFolderCheckWindow()
        {
            InitializeComponent();
            _viewModel = new SyncFolderCheckViewModel();
            DataContext = _viewModel;
            // Both view model actions are handled here: a merge or close shuts the window, and a
            // change request runs the folder picker below.
            _viewModel.MergeSyncFolderAction += _viewModel_MergeOrCloseSyncFolder;
            _viewModel.ChangeFolderAction += _viewModel_ChangeFolderAction;
        }

        private void _viewModel_MergeOrCloseSyncFolder()
        {
            this.Close();
        }

        /// <summary>
        /// Shows the warning dialog owned by this window; only a true dialog result goes on to the
        /// folder picker, and any other result leaves the window as it is.
        /// </summary>
        public void ActiveSyncWarningWindow()
        {
            SyncFolderWarningWindow sw = new SyncFolderWarningWindow();
            sw.Activate();
            sw.Owner = this;
            if (sw.ShowDialog() == true)
            {
                // 更改位置
                _viewModel_ChangeFolderAction();
            }
        }

        /// <summary>
        /// Runs the folder picker starting at the current sync folder and validates the choice; a
        /// cancelled dialog or an empty path returns without any change.
        /// </summary>
        private void _viewModel_ChangeFolderAction()
        {
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();

            dlg.Description = Application.Current.FindResource("SelectPosition").ToString();
            dlg.SelectedPath = Global.ShareData.UserPropertiesShow.SyncCloudFolder;

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string strReceiver = dlg.SelectedPath;
                if (strReceiver.Length > 0)
                {
                    // Stays 0 when no drive matches or reading its free space throws, which makes
                    // the free-space check below reject the path.
                    double freeSpace = 0;
                    // The drive root is rebuilt from the first character, so D:\Work gives D:\,
                    // the form DriveInfo.Name uses; a path that does not start with a drive letter
                    // matches no drive.
                    string temp = strReceiver.Substring(0, 1) + ":\\";
                    System.IO.DriveInfo[] s = System.IO.DriveInfo.GetDrives();
                    foreach (var drive in s)
                    {
                        if (drive.Name == temp)
                        {
                            try
                            {
                                // Integer division turns bytes into whole MiB, so 157,286,400 free
                                // bytes give 150 and 104,857,599 give 99.
                                freeSpace = (drive.TotalFreeSpace) / (1024 * 1024);
                            }
                            catch (Exception ex)
                            {
                                LogHelper.WriteErrorLog(ex.Message);
                            }
                        }
                    }
                    //不能直接选择云盘目录,在所选路径下新建云盘目录
                    if (strReceiver.EndsWith(GlobalConstDescription.syncDiskName))
                    {
                        LogHelper.WriteTraceLog(Common.Enum.ModuleType.ClientManage, Common.Enum.UpLogType.NormalLog, this.GetType().Name, "Path Ends with syncDiskName");
                    }
                    else
                    {
                        // A drive root such as D:\ already ends with a separator, so only the name
                        // is added; D:\Work instead becomes D:\Work\ plus the name, avoiding a
                        // doubled separator.
                        if (strReceiver.EndsWith("\\"))
                        {
                            strReceiver = strReceiver + GlobalConstDescription.syncDiskName;
                        }
                        else
                        {
                            strReceiver = strReceiver + System.IO.Path.DirectorySeparatorChar + GlobalConstDescription.syncDiskName;
                        }
                    }

                    // Only the first failing check is reported; all checks see the path with the
                    // sync disk name appended, while the root and permission checks also use the
                    // raw pick.
                    if (freeSpace < 100)
                    {
                        OperationLogManger.Instance.OperateSwitchPageLog(Common.Enum.OperateSwitchPageEventType.选择同步盘不足, Common.Enum.OperateType.同步设置);
                        LogHelper.WriteTraceLog(Common.Enum.ModuleType.ClientManage, Common.Enum.UpLogType.NormalLog, this.GetType().Name, "Warning By DiskCapacity");
                        // At least 100 MiB must be free on the chosen drive; the message is
                        // prefixed with the drive letter and also gets it as format argument {0}.
                        MessageBoxHelper.MessageError(this, string.Format(strReceiver.Substring(0, 1) + Application.Current.FindResource("SelectDiskTip"), strReceiver.Substring(0, 1)), Application.Current.FindResource("FullPrompt_Btn") as string);

                    }
                    else if (strReceiver.Length > 100)
                    {
                        // The length limit counts the appended sync disk name, so a picked folder
                        // shorter than 100 characters can still fail here.
                        LogHelper.WriteTraceLog(Common.Enum.ModuleType.ClientManage, Common.Enum.UpLogType.NormalLog, this.GetType().Name, "Warning By SyncPathLength");
                        MessageBoxHelper.MessageError(this, this.FindResource("pathTooLong_warning") as string, this.FindResource("FullPrompt_Btn") as string);

                    }
                    else if (FileHelper.SyncCloudFolderIsSelectPathPart(strReceiver, Global.ShareData.UserPropertiesShow.SyncCloudFolder) &&
                             !(new System.IO.DirectoryInfo(strReceiver).Parent.FullName ==
                               new System.IO.DirectoryInfo(Global.ShareData.UserPropertiesShow.SyncCloudFolder).Parent.FullName))
                    {
                        // Reached when FileHelper reports the path as overlapping the current sync
                        // folder, unless both share the same parent folder, which lets a path
                        // beside the current one pass this check.
                        string title = this.FindResource("SyncFolderWarning_Title") as string;
                        string warningText = this.FindResource("SyncFolderWarning_CurrentText") as string;
                        WarnningMessageBoxHelper.Show(this, title, warningText, FindResource("FullPrompt_Btn") as string);
                        LogHelper.WriteTraceLog(Common.Enum.ModuleType.BackUp, default(Common.Enum.UpLogType), this.GetType().Name, "Warning By SyncFolder");
                    }
                    else if (Global.ShareData.UserPropertiesShow.CacheFolder.Contains(strReceiver) ||
                       strReceiver.Equals(Global.ShareData.UserPropertiesShow.CacheFolder)
                       || (strReceiver.Contains(Global.ShareData.UserPropertiesShow.CacheFolder) && !KnownFolderHelper.CompareParallelFolder(new System.IO.DirectoryInfo(strReceiver).Parent, new System.IO.DirectoryInfo(Global.ShareData.UserPropertiesShow.CacheFolder).Parent)))
                    {
                        // Refuses the cache folder by plain string containment: the candidate
                        // being part of the cache path, equal to it, or containing it while
                        // KnownFolderHelper does not treat their parents as parallel.
                        string title = this.FindResource("SyncFolderWarning_Title") as string;
                        string warningText = this.FindResource("SyncFolderWarning_CacheText") as string;
                        WarnningMessageBoxHelper.Show(this, title, warningText, FindResource("FullPrompt_Btn") as string);
                        LogHelper.WriteTraceLog(Common.Enum.ModuleType.BackUp, default(Common.Enum.UpLogType), this.GetType().Name, "Warning By CacheFolder");
                    }
                    else if (Global.ShareData.UserPropertiesShow.DownLoadFolder.Contains(strReceiver) ||
                        strReceiver.Equals(Global.ShareData.UserPropertiesShow.DownLoadFolder)
                        || (strReceiver.Contains(Global.ShareData.UserPropertiesShow.DownLoadFolder) && !KnownFolderHelper.CompareParallelFolder(new System.IO.DirectoryInfo(strReceiver).Parent, new System.IO.DirectoryInfo(Global.ShareData.UserPropertiesShow.DownLoadFolder).Parent)))
                    {
                        // The same three tests as for the cache folder, applied to the download
                        // folder.
                        string title = this.FindResource("SyncFolderWarning_Title") as string;
                        string warningText = this.FindResource("SyncFolderWarning_DownLoadText") as string;
                        WarnningMessageBoxHelper.Show(this, title, warningText, FindResource("FullPrompt_Btn") as string);
                        LogHelper.WriteTraceLog(Common.Enum.ModuleType.BackUp, default(Common.Enum.UpLogType), this.GetType().Name, "Warning By DownLoadFolder");
                    }
                    else if (strReceiver + System.IO.Path.DirectorySeparatorChar == AppDomain.CurrentDomain.BaseDirectory
                       || (strReceiver.Contains(AppDomain.CurrentDomain.BaseDirectory) && !KnownFolderHelper.CompareParallelFolder(new System.IO.DirectoryInfo(strReceiver).Parent, new System.IO.DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent)))
                    {
                        // BaseDirectory ends with a separator, so one is added to the candidate
                        // before the equality test; containment is then handled like the cache and
                        // download cases.
                        string title = this.FindResource("SyncFolderWarning_Title") as string;
                        string warningText = this.FindResource("SyncFolderWarning_InstallText") as string;
                        WarnningMessageBoxHelper.Show(this, title, warningText, FindResource("FullPrompt_Btn") as string);
                        LogHelper.WriteTraceLog(Common.Enum.ModuleType.BackUp, default(Common.Enum.UpLogType), this.GetType().Name, "Warning By InstallFolder");
                    }
                    else if (!KnownFolderHelper.CheckRootFolder(dlg.SelectedPath))
                    {
                        // Tested on the raw pick without the appended name; a failing result is
                        // logged as another sync program's folder.
                        string warningText = this.FindResource("SyncFolderWarning_OccupyText") as string;
                        WarnningMessageBoxHelper.Show(this, null, warningText, FindResource("FullPrompt_Btn") as string);
                        LogHelper.WriteTraceLog(Common.Enum.ModuleType.BackUp, default(Common.Enum.UpLogType), this.GetType().Name, "Warning By OtherSyncSoftware");
                    }
                    else if (KnownFolderHelper.CheckIsPortableCache(strReceiver) || FileHelper.IsHiddenDirectory(strReceiver))
                    {
                        // Portable cache locations and hidden directories are both refused with
                        // the same message.
                        string warningText = this.FindResource("SyncFolderWarning_PortableText") as string;
                        WarnningMessageBoxHelper.Show(this, null, warningText, FindResource("FullPrompt_Btn") as string);
                        LogHelper.WriteTraceLog(Common.Enum.ModuleType.BackUp, default(Common.Enum.UpLogType), this.GetType().Name, "Warning By PortableCache");
                    }
                    else if (!KnownFolderHelper.HasOperationPermission(strReceiver) && System.IO.Directory.Exists(strReceiver) ||
                             !KnownFolderHelper.HasOperationPermission(dlg.SelectedPath))
                    {
                        // && binds before ||, so the candidate fails only if it already exists
                        // without permission, while the raw pick fails whenever permission is
                        // missing; the message names the drive letter cut from the root, so D:\
                        // yields D.
                        string root = System.IO.Path.GetPathRoot(dlg.SelectedPath);
                        string strDisk = root.Substring(0, root.IndexOf(":"));
                        string warningText = String.Format(Application.Current.FindResource("SyncFolder_NoPermission").ToString(),
                            strDisk);
                        WarnningMessageBoxHelper.Show(this, null, warningText, FindResource("FullPrompt_Btn") as string);
                        LogHelper.WriteTraceLog(Common.Enum.ModuleType.BackUp, default(Common.Enum.UpLogType), this.GetType().Name, "Warning By AuthorityError");
                    }
                    else
                    {
                        // This is the only branch that saves the path and closes the window; every
                        // warning above leaves it open for another try.
                        Global.ShareData.UserPropertiesShow.SyncCloudFolder = strReceiver;
                        LogHelper.WriteTraceLog(Common.Enum.ModuleType.ClientManage, Common.Enum.UpLogType.NormalLog, this.GetType().Name, "Changed Path in SyncFolderCheckWindow");
                        this.Close();
                    }
                }
            }
        }
    }
}
