/*
 * Backs the dialog that turns on the sync disk. It works on a copy of the shared user properties
 * made by PropertyHelper.CloneModel, and shows the sync folder path in one of two display
 * variants. The variant is picked each time SyncFolderPosition is read, by measuring the trimmed
 * text width. The three wired commands log the click (where the command does so), raise an event
 * for the hosting window, and in two cases post a Messenger notification afterwards.
 * InitialSyncFolder works out the sync folder: it reads the stored value from the SQLite
 * UserProperties table, or picks a default drive and writes that back to both ShareData and the
 * table. GetDirectoryLength sums file sizes below a folder.
 */
using SyreBex.Common;
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Service.OperationLog;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;

namespace SyreBex
{
    /// <summary>
    /// 开启同步盘页面
    /// </summary>
    public class OpenSyncDiskViewModel : BindableBase
    {
        #region 字段

        /// <summary>
        /// Set once by LoadSyncDiskData from ShareData.UserPropertiesShow. The folder-path setters
        /// below write SyncCloudFolder into this object.
        /// </summary>
        private UserPropertiesShow _userPropertiesShow;
        public UserPropertiesShow userPropertiesShow
        {
            get
            {
                return _userPropertiesShow;
            }

            set
            {
                SetProperty(ref _userPropertiesShow, value);
            }
        }
        private string _syncGuideFolder;
        /// <summary>
        /// 实时同步文件夹
        /// </summary>
        public string SyncGuideFolder
        {
            get
            {
                return _syncGuideFolder;
            }

            set
            {
                SetProperty(ref _syncGuideFolder, value);
                // Depends on userPropertiesShow already being set, which the constructor does
                // before anything else.
                userPropertiesShow.SyncCloudFolder = value;
            }
        }
        private string _deskTopSpace;
        /// <summary>
        /// 桌面空间占用
        /// </summary>
        public string DeskTopSpace
        {
            get
            {
                return _deskTopSpace;
            }

            set
            {
                SetProperty(ref _deskTopSpace, value);
            }
        }
        private string _documentsSpace;
        /// <summary>
        /// 文档空间占用
        /// </summary>
        public string DocumentsSpace
        {
            get
            {
                return _documentsSpace;
            }

            set
            {
                SetProperty(ref _documentsSpace, value);
            }
        }

        private Visibility _openSyncDiskVisible = Visibility.Collapsed;
        public Visibility OpenSyncDiskVisible
        {
            get
            {
                return _openSyncDiskVisible;
            }

            set
            {
                SetProperty(ref _openSyncDiskVisible, value);
            }
        }

        private Visibility _syncFolderPositionLongVisible = Visibility.Collapsed;
        /// <summary>
        /// 宽空间选择显示控制
        /// </summary>
        public Visibility SyncFolderPositionLongVisible
        {
            get
            {
                return _syncFolderPositionLongVisible;
            }
            set
            {
                SetProperty(ref _syncFolderPositionLongVisible, value);
            }
        }

        private Visibility _syncFolderPositionShortVisible;


        /// <summary>
        /// 窄空间选择显示控制
        /// </summary>
        public Visibility SyncFolderPositionShortVisible
        {
            get
            {
                return _syncFolderPositionShortVisible;
            }
            set
            {
                SetProperty(ref _syncFolderPositionShortVisible, value);
            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so this captures the shared folder
        /// value at construction time and requires ShareData.UserPropertiesShow to be non-null
        /// then.
        /// </summary>
        private string _syncFolderLongPosition = ShareData.UserPropertiesShow.SyncCloudFolder;
        /// <summary>
        /// 长位置显示控件
        /// </summary>
        public string SyncFolderLongPosition
        {
            get
            {
                return _syncFolderLongPosition;
            }
            set
            {
                SetProperty(ref _syncFolderLongPosition, value);
                // Unlike SyncFolderPosition, this setter also copies the path into the working
                // userPropertiesShow.
                userPropertiesShow.SyncCloudFolder = value;
            }
        }

        private string _syncFolderPosition = ShareData.UserPropertiesShow.SyncCloudFolder;
        /// <summary>
        /// 窄位置显示控件
        /// </summary>
        public string SyncFolderPosition
        {
            get
            {                
                // The text is measured with the application's ContentFontFamily and
                // ContentFontSize resources, in normal style, weight and stretch.
                FontFamily fontFamily = new FontFamily(Application.Current.FindResource("ContentFontFamily").ToString());
                FontStyle fontStyle = FontStyles.Normal;
                FontWeight fontWeight = FontWeights.Normal;
                FontStretch fontStretches = FontStretches.Normal;
                double size = Convert.ToDouble(Application.Current.FindResource("ContentFontSize"));
                Typeface typeface = new Typeface(fontFamily, fontStyle, fontWeight, fontStretches);

                double actualWidth = 0;
                // StrHelper.Trim is given the stored path, an ellipsis and the limit 340, and
                // reports the measured width through actualWidth. Both branches below return this
                // trimmed string.
                string input = StrHelper.Trim(_syncFolderPosition, "...", 340, typeface, size, out actualWidth);
                // Reading this getter also switches the two visibility properties. A measured
                // width of 200 shows the short control; 300 shows the long one. The unused control
                // is Hidden, not Collapsed, so it keeps its layout space.
                if (actualWidth <= 230)
                {
                    SyncFolderPositionShortVisible = Visibility.Visible;
                    SyncFolderPositionLongVisible = Visibility.Hidden;
                    return input;
                }
                else
                {
                    SyncFolderPositionShortVisible = Visibility.Hidden;
                    SyncFolderPositionLongVisible = Visibility.Visible;
                    return input;
                }                
            }
            set
            {
                // Raising the change notification lets bound views read the getter again, which
                // re-runs the measurement and the visibility choice. This setter does not update
                // userPropertiesShow.
                SetProperty(ref _syncFolderPosition, value);
            }
        }

        #endregion 字段
        public OpenSyncDiskViewModel()
        {
            // This must run first, because property setters that write userPropertiesShow need it
            // to be non-null.
            LoadSyncDiskData();
            OpenLaterCommand = new RelayCommand(CloseWindow);
            SaveCommand = new RelayCommand(SaveInfo);
            ChangePositionCommand = new RelayCommand(ChangePosition);
        }

        private void ChangePosition()
        {
            if (ChangePositionAction != null)
            {
                ChangePositionAction();
            }
        }

        /// <summary>
        /// 获取页面显示数据
        /// </summary>
        private void LoadSyncDiskData()
        {
            userPropertiesShow = PropertyHelper.CloneModel(ShareData.UserPropertiesShow);
        }

        /// <summary>
        /// 初始化同步文件夹位置
        /// </summary>
        /// <returns></returns>
        private string InitialSyncFolder()
        {
            // An empty or missing stored value means sync is being opened for the first time, so a
            // default location is proposed.
            string syncFolderDB = SQLiteDBHelper.Instance.StringReader(
                    string.Format("Select Value FROM UserProperties WHERE Key='{0}';", "SyncCloudFolder"));
            if (string.IsNullOrEmpty(syncFolderDB))//为空则为首次开启同步 给出默认位置推荐
            {
                DriveInfo[] allDrives = DriveInfo.GetDrives();

                // For example, systemdrive "C:" gives "C:\", which matches the DriveInfo.Name
                // format used in the comparison below.
                string systemDrive = Environment.GetEnvironmentVariable("systemdrive");
                string systemDriveName = systemDrive + Path.DirectorySeparatorChar;

                string _defaultRecommendFolder = string.Empty;

                //查找一个符合条件的盘符，如果有多个，取第一个
                foreach (DriveInfo driveInfo in allDrives)
                {
                    // Reading drive properties can throw, for example for a drive that is not
                    // ready. Such a drive is logged and skipped, and the loop continues.
                    try
                    {
                        //可用空间大于100M且不是系统盘且不是系统保留盘（比如本地回收站）
                        if ((driveInfo.TotalFreeSpace / (1024 * 1024)> 100) && systemDriveName != driveInfo.Name && driveInfo.DriveType == DriveType.Fixed && KnownFolderHelper.HasOperationPermission(driveInfo.Name))
                        {
                            _defaultRecommendFolder = driveInfo.Name;
                            // Drives are checked in GetDrives order, and the first drive that
                            // passes every test wins.
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteErrorLog(ex.Message);
                    }

                }
                //没有符合条件的盘，则推荐系统盘
                if (string.IsNullOrEmpty(_defaultRecommendFolder))
                {
                    _defaultRecommendFolder = systemDriveName + FileHelper.UserProfilePath.Substring(3) + Path.DirectorySeparatorChar;
                }

                // The sync folder name constant is appended to the chosen root, and the result
                // becomes the shared SyncCloudFolder.
                ShareData.UserPropertiesShow.SyncCloudFolder = _defaultRecommendFolder + GlobalConstDescription.syncDiskName;

                // Single quotes are doubled so the path stays a valid SQL string literal. An
                // UPDATE changes nothing if no row with this key exists. The call's result is not
                // waited on here.
                SQLiteDBHelper.Instance.ExecuteNonQueryAsync(string.Format("Update UserProperties Set Value='{0}' where Key='{1}';", ShareData.UserPropertiesShow.SyncCloudFolder.Replace("'", "''"), "SyncCloudFolder"));
            }
            else
            {
                ShareData.UserPropertiesShow.SyncCloudFolder = syncFolderDB;
            }
            LogHelper.WriteTraceLog(ModuleType.Message, UpLogType.Common, GetType().Name, "SyncFolder" + ShareData.UserPropertiesShow.SyncCloudFolder);
            // Both branches leave ShareData holding the returned path, and the path is also
            // written to the trace log.
            return ShareData.UserPropertiesShow.SyncCloudFolder;
        }

        /// <summary>
        /// 关闭当前窗口
        /// </summary>
        private void CloseWindow()
        {
            // The order is: log the click, let subscribers handle "later", and then, on the first
            // opening of the sync switch, tell listeners through "OpenLater_FirstOpen".
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.TYPE_OPEN_SYNC_WINDOW_CLOSE, OperateType.TYPE_CLICK, 1, null);
            if (OpenLaterAction != null)
            {
                OpenLaterAction();
            }

            if (ShareData.UserPropertiesShow.IsSyncSwitchFirstOpen == 1)
            {
                Messenger.Instance().Notify("OpenLater_FirstOpen");
            }
        }

        /// <summary>
        /// 保存当前页面设置
        /// </summary>
        private void SaveInfo()
        {
            // Logs the start click. "RefreshButtonText" is posted after the SaveAction handlers
            // have run, so listeners see the state those handlers leave behind.
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.TYPE_OPEN_SYNC_WINDOW_START, OperateType.TYPE_CLICK, 1, null);
            if (SaveAction != null)
            {
                SaveAction();
            }

            Messenger.Instance().Notify("RefreshButtonText");
        }

        /// <summary>
        /// 获取文件夹大小
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private long GetDirectoryLength(string path)
        {
            // Sizes are summed recursively. A missing folder, or one without operation permission,
            // contributes 0.
            long size = 0;
            try
            {
                //判断是否不是文件夹
                if (!Directory.Exists(path))
                {
                    return 0;
                }
                if (!KnownFolderHelper.HasOperationPermission(path))
                {
                    return 0;
                }
                //定义一个DirectoryInfo对象
                DirectoryInfo di = new DirectoryInfo(path);

                //通过GetFiles方法，获取di目录中的所有文件的大小 排除只读文件
                foreach (FileInfo fi in di.GetFiles())
                {
                    // This compares the whole attribute set, so only files whose attributes are
                    // exactly ReadOnly are skipped. A ReadOnly plus Archive file is still counted.
                    if (fi.Attributes != FileAttributes.ReadOnly)
                    {
                        size += fi.Length;
                    }
                }
                //获取所有子文件夹，进行递归
                foreach (string fileName in Directory.GetDirectories(path))
                {
                    // Subfolders without operation permission are left out entirely instead of
                    // being tried.
                    if (KnownFolderHelper.HasOperationPermission(fileName))
                    {
                        size += GetDirectoryLength(fileName);
                    }
                }
                return size;
            }
            catch (Exception ex)
            {
                // Each level has its own catch. If an error occurs partway through, the bytes
                // summed so far at that level are still returned to the caller.
                LogHelper.WriteErrorLog(ex);
                return size;
            }
        }

        /// <summary>
        /// 稍后开启
        /// </summary>
        public RelayCommand OpenLaterCommand { get; private set; }
        //稍后开启事件
        public event Action OpenLaterAction;

        /// <summary>
        /// 保存当前页面设置
        /// </summary>
        public RelayCommand SaveCommand { get; private set; }
        //保存当前页面数据事件
        public event Action SaveAction;

        /// <summary>
        /// 重新选择文件夹位置
        /// </summary>
        public RelayCommand ChangePositionCommand { get; private set; }
        //重新选择文件夹位置事件
        public event Action ChangePositionAction;

        public RelayCommand DesktopCommand { get; private set; }

        public RelayCommand DocumentsCommand { get; private set; }
    }
}
