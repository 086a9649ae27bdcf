/*
 * Runs the update-download window: on construction it creates a folder for the version under the
 * user's local path, checks the drive's free space against the package size, and starts a
 * WebClient download of the package. A 2-second timer polls the shared online flag and, after
 * repeated offline readings, cancels the download and shows the network error. When the download
 * completes, the file's SHA-256 is compared with the expected hash. A forced upgrade then installs
 * at once; otherwise the Continue button waits for the user. Installing writes ini values,
 * launches the package silently and exits the app, while results are shown by setting resource
 * texts and button visibility on the shared UpdateDownloadModel and user actions reach the view
 * through events.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Model.UpdateModels;
using SyreBex.Service.OperationLog;
using SyreBex.Utils.Helpers;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;

namespace SyreBex.ViewModel.Update
{
    /// <summary>
    /// All window state lives in the single _updateDownloadInfo instance: the methods below change
    /// its tip texts and Visibility fields in place rather than assigning a new model.
    /// </summary>
    public class UpdateDownloadViewModel : BindableBase
    {
        #region 变量

        /// <summary>
        /// 下载管理器
        /// </summary>
        private WebClient client;
        /// <summary>
        /// 下载更新包路径
        /// </summary>
        private string TempDownloadFolder = @"LiveUpdateSyreBex\full\";
        /// <summary>
        /// 计时器
        /// </summary>
        private Timer timer;
        /// <summary>
        /// 更新参数
        /// </summary>
        UpdateParameterModel _updateParameterModel = new UpdateParameterModel();
        /// <summary>
        /// 下载数据，渲染界面
        /// </summary>
        UpdateDownloadModel _updateDownloadInfo = new UpdateDownloadModel();

        /// <summary>
        /// 第几次状态不好的次数
        /// </summary>
        private int count = 1;        

        #endregion

        #region 属性

        /// <summary>
        /// Binding source for the window; the code here mutates fields of this same instance
        /// instead of calling the setter.
        /// </summary>
        public UpdateDownloadModel UpdateDownloadInfo
        {
            get { return _updateDownloadInfo; }
            set
            {
                SetProperty(ref _updateDownloadInfo, value);
            }
        }
       


        #endregion

        #region  命令

        /// <summary>
        /// Each command wraps a private handler wired in the constructor: Continue installs, Cancel
        /// and Close report to the view, and Error asks the view to act on a failure.
        /// </summary>
        public RelayCommand BtnMinimizeWindowCommand { get; private set; }

        public RelayCommand BtnCloseWindowCommand { get; private set; }

        public RelayCommand UpdateContinueCommand { get; private set; }

        public RelayCommand UpdateCancleCommand { get; private set; }

        public RelayCommand UpdateErrorCommand { get; private set; }

        #endregion

        #region 事件

        /// <summary>
        /// 最小化窗口事件
        /// </summary>
        public event Action MinimizeWindowEventHandler;
        /// <summary>
        /// 关闭窗口
        /// </summary>
        public event Action<bool,CheckUpdaeStatuTimeTypes> CloseWindowEventHandler;
        /// <summary>
        /// 取消更新
        /// </summary>
        public event Action<CheckUpdaeStatuTimeTypes> UpdateCancleEventHandler;
        /// <summary>
        /// 更新失败
        /// </summary>
        public event Action<bool,CheckUpdaeStatuTimeTypes> ErrorUpdateEventHandler;
        /// <summary>
        /// 下载完成
        /// </summary>
        public event Action DownCompliteEventHandler;

        #endregion

        #region 构造函数

        /// <summary>
        /// Order matters: the timer must exist before InitWindowDatas runs, because the download
        /// started there calls StartTimer and its completion handler detaches from the timer.
        /// </summary>
        public UpdateDownloadViewModel(UpdateParameterModel updateParameterModel)
        {
            _updateParameterModel = updateParameterModel;
            BtnMinimizeWindowCommand = new RelayCommand(MinimizeWindowClick);
            BtnCloseWindowCommand = new RelayCommand(CloseWindowClick);
            UpdateContinueCommand = new RelayCommand(UpdateContinueClick);
            UpdateCancleCommand = new RelayCommand(UpdateCancleClick);
            UpdateErrorCommand = new RelayCommand(ErrorUpdateClick);

            //计时器
            TimeSetForMonitorNetWork();
            //页面和数据绑定 
            InitWindowDatas();
        }
        #endregion

        #region 实现

        /// <summary>
        /// Cancels and disposes the current WebClient; it is used by the network-failure path and
        /// is public for the view. Nothing happens before a download starts, and any exception is
        /// logged and swallowed.
        /// </summary>
        public void CancleUpdate()
        {
            try
            {
                if (client != null)
                {
                    client.CancelAsync();
                    client.Dispose();
                    LogHelper.WriteTraceLog(ModuleType.UpdateHandle, UpLogType.Update, GetType().Name, "CancleUpdate",
                            "[cancle download install package]", "Cancle Update");
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("class:" + GetType().Name + "-Method:CancleUpdate-Exception:" + ex.Message);
            }
        }
        /// <summary>
        /// Runs three gates in order: folder creation, where an empty path means failure, then free
        /// space, then the download. Both failure gates show the same disk-space message with the
        /// error button; only the success path sets IsForcedUpdate and the download-time button
        /// layout.
        /// </summary>
        private void InitWindowDatas()
        {
            string tempPackageDir = CreateLocalPackageFilePath();//创建本地文件夹
            if (string.IsNullOrEmpty(tempPackageDir))
            {
                SetFinishButton(isError: true);
                _updateDownloadInfo.UpdateDonloadTip = Application.Current.FindResource("Prompt_Title") as string;
                _updateDownloadInfo.UpdateDonloadTipContent = Application.Current.FindResource("UpdateDonloadWindow_FailSpace") as string;
            }
            else if (!CheckHasEnoughDiskSpace(tempPackageDir))//检查磁盘空间是否足够 
            {
                SetFinishButton(isError: true);
                _updateDownloadInfo.UpdateDonloadTip = Application.Current.FindResource("Prompt_Title") as string;
                _updateDownloadInfo.UpdateDonloadTipContent = Application.Current.FindResource("UpdateDonloadWindow_FailSpace") as string;
            }
            else
            {
                // IsForcedUpdate is later passed to the close and error events, and
                // SetDonwloadButtonState uses the same flag to hide Cancel.
                _updateDownloadInfo.IsForcedUpdate = _updateParameterModel.ForceUpgrade;
                SetDonwloadButtonState(_updateParameterModel.ForceUpgrade);//设置界面状态
                _updateDownloadInfo.UpdateDonloadTip = Application.Current.FindResource("TransferStatus_Download_Complete") as string;
                _updateDownloadInfo.UpdateDonloadTipContent = Application.Current.FindResource("UpdateDonloadWindow_Centent") as string;
                RequestDownUpdatePackage(tempPackageDir);//开始下载升级包
            }
        }
        /// <summary>
        /// 错误提示重新操作
        /// </summary>
        private void ErrorUpdateClick()
        {
            // The subscriber receives the forced flag that was stored at start-up together with
            // the check-time type from the parameters.
            ErrorUpdateEventHandler?.Invoke(_updateDownloadInfo.IsForcedUpdate,_updateParameterModel.CheckUpdaeStatuTimeType);
        }

        private void MinimizeWindowClick()
        {
            MinimizeWindowEventHandler?.Invoke();
        }

        private void CloseWindowClick()
        {
            // Logs the same CloseDownload event type as the Cancel button, so both clicks are
            // counted alike before the view is notified.
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.CloseDownload,
                OperateType.Click, 1);
            //may be cancle or may be update finish
            CloseWindowEventHandler?.Invoke(_updateDownloadInfo.IsForcedUpdate,_updateParameterModel.CheckUpdaeStatuTimeType);
        }

        /// <summary>
        /// Reached only from the Continue button, which SetFinishButton shows after a download that
        /// passed the hash check and was not forced.
        /// </summary>
        private void UpdateContinueClick()
        {
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.UpdateNow,
                                             OperateType.Click, 1);
            StartInstall();//开始安装更新
        }

        private void UpdateCancleClick()
        {
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.CloseDownload,
                                            OperateType.Click, 1);
            // Does not cancel the WebClient here; the subscriber gets only the check-time type and
            // decides what follows.
            UpdateCancleEventHandler?.Invoke(_updateParameterModel.CheckUpdaeStatuTimeType);
        }

        //下载安装包
        private void RequestDownUpdatePackage(string strTempDir)
        {
            string functionName = "RequestDownUpdatePackage";
            // The local file is the folder plus the last segment of the package URL, e.g. a URL
            // ending in /Setup.exe saves to <folder>\Setup.exe; this same path is hashed and
            // launched later.
            _updateDownloadInfo.LocalDownloadPackageFile = Path.Combine(strTempDir, Path.GetFileName(_updateParameterModel.PackageFileInfo.url));
            DownloadPackage(_updateParameterModel.PackageFileInfo.url, _updateDownloadInfo.LocalDownloadPackageFile);
            // DownloadPackage is async void and returns at its first await, so this begin trace is
            // written after the download has been requested.
            LogHelper.WriteBeginTraceLog(ModuleType.UpdateHandle, UpLogType.Update, this.GetType().Name, functionName);
        }
        /// <summary>
        /// 创建本地文件夹
        /// </summary>
        /// <returns></returns>
        public string CreateLocalPackageFilePath()
        {
            //判断文件夹是否存在，不存在创建文件夹
            try
            {
                // Path is <UserLocalPath>\LiveUpdateSyreBex\full\<Version>, so each version
                // downloads into its own folder.
                string localUpdateUrl = Path.Combine(Path.Combine(FileHelper.UserLocalPath, TempDownloadFolder), _updateParameterModel.Version);
                if (!Directory.Exists(localUpdateUrl))
                {
                    Directory.CreateDirectory(localUpdateUrl);
                }
                return localUpdateUrl;
            }
            catch (Exception)
            {
                // Any failure, such as an invalid version name or denied access, yields an empty
                // string, which InitWindowDatas treats as a setup failure.
                return string.Empty;
            }
        }

        /// <summary>
        /// Checks the shared online flag, then creates the WebClient on a thread-pool task and
        /// requests the file; progress and completion arrive through the two handlers. Because it
        /// is async void, callers cannot await it, so exceptions from the task are caught and
        /// logged here.
        /// </summary>
        private async void DownloadPackage(string url, string savePath)
        {
            //检查CheckNetHelper相应的状态
            if (!CheckNetHelper.Instance.OnlineStatus)
            {
                LogHelper.WriteTraceLog(ModuleType.UpdateHandle, UpLogType.Update, GetType().Name, "DownloadPackage", "begin download package");
                _updateDownloadInfo.UpdateDonloadTip = Application.Current.FindResource("Prompt_Title") as string;
                _updateDownloadInfo.UpdateDonloadTipContent = Application.Current.FindResource("UpdateDonloadWindow_FailNetwork") as string;
                // When offline, the network-failure text and error button are shown.
                SetFinishButton(isError: true);
            }

            try
            {
                await Task.Run(() =>{
                    // The using variable shadows the field; the same instance is also stored in
                    // this.client so CancleUpdate can cancel it.
                    using (WebClient client = this.client = new WebClient()){
                        // Handlers are attached before DownloadFileAsync so no progress or
                        // completion event can be raised before they are in place.
                        client.DownloadFileCompleted += new AsyncCompletedEventHandler(client_DownloadFileCompleted);
                        client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
                        StartTimer();
                        client.DownloadFileAsync(new Uri(url), savePath); 
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("class:" + GetType().Name + "-Method:DownloadPackage-Exception:" + ex.Message);
            }
        }
        /// <summary>
        /// 计时器，监视网络状态
        /// </summary>
        private void TimeSetForMonitorNetWork()
        {
            // Enabled = true in the initializer starts the timer at once, so offline readings are
            // counted from construction, before the download is requested.
            count = 1;
            timer = new Timer
            {
                Enabled = true,
                Interval = 2000, //time is 2s
            };
            timer.Elapsed += TimeMonitorNetWorkState;
        }
        /// <summary>
        /// 每2s监控网络状态
        /// </summary>
        private void TimeMonitorNetWorkState(object sender, ElapsedEventArgs e)
        {
            //网络差时
            if (!CheckNetHelper.Instance.OnlineStatus)
            {
                // Trace: offline ticks see count 1, 2 and 3 and only increment it; the fourth
                // offline tick sees 4, which is above 3, and runs NetworkExceptNotifyWindow.
                if (count > 3)
                {
                    NetworkExceptNotifyWindow();
                }
                count++;
            }
        }
        /// <summary>
        /// 开启计时器
        /// </summary>
        private void StartTimer()
        {
            timer.Start();
        }
        /// <summary>
        ///  停止计时器
        /// </summary>
        private void StopTimer()
        {
            timer.Stop();
        }
        /// <summary>
        /// 提示网络异常,下载包之前如果网络都有问题，关闭etimer以免出现2次，三次的问题
        /// </summary>
        private void NetworkExceptNotifyWindow()
        {
            // The timer is stopped before anything else so further offline ticks cannot repeat the
            // cancel and the message while this runs.
            StopTimer();
            CancleUpdate();
            SetFinishButton(isError: true);
            _updateDownloadInfo.UpdateDonloadTip = Application.Current.FindResource("Prompt_Title") as string;
            _updateDownloadInfo.UpdateDonloadTipContent = Application.Current.FindResource("UpdateDonloadWindow_FailNetwork") as string;
        }

        private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                string functionName = "client_DownloadFileCompleted";
                // Stopping the timer and unhooking its handler here means no later offline tick
                // can cancel the finished download or overwrite the result shown below.
                StopTimer();
                timer.Elapsed -= TimeMonitorNetWorkState;
                // A failed download shows the error view; a cancelled one returns with no UI
                // change, as the network monitor or the window that cancelled it sets the view.
                if (e.Error != null)
                {
                    if (!e.Cancelled)
                    {
                        _updateDownloadInfo.UpdateDonloadTip = Application.Current.FindResource("Prompt_Title") as string;
                        _updateDownloadInfo.UpdateDonloadTipContent = Application.Current.FindResource("UpdateDonloadWindow_FailNetwork") as string;
                        SetFinishButton(isError: true);
                    }
                    return;
                }

                // BeginInvoke runs the subscribers on a thread-pool thread, so hash checking
                // continues without waiting for them; they are notified before verification, even
                // if the hash then fails.
                DownCompliteEventHandler?.BeginInvoke(null, null);

                // On a mismatch CheckPackageSHA256 has already deleted the file, and the failure
                // text is formatted with the version number.
                if (!CheckPackageSHA256(_updateDownloadInfo.LocalDownloadPackageFile))
                {
                    LogHelper.WriteTraceLog(ModuleType.UpdateHandle, UpLogType.Update, this.GetType().Name, functionName,
                            "[Warning]", "download package sha256 fail!");
                    _updateDownloadInfo.UpdateDonloadTip = Application.Current.FindResource("Prompt_Title") as string;
                    _updateDownloadInfo.UpdateDonloadTipContent = string.Format(Application.Current.FindResource("UpdateDonloadWindow_FailVerify") as string, _updateParameterModel.Version);
                    SetFinishButton(isError: true);
                    return;
                }
                // Forced upgrades install with no user action; all others show the Continue button
                // and wait.
                if (_updateParameterModel.ForceUpgrade)
                {
                    LogHelper.WriteTraceLog(ModuleType.UpdateHandle, UpLogType.Update, GetType().Name, "DownloadPackage",
                            "[client_DownloadFileCompleted]", "finish Download Package ");
                    StartInstall();
                }
                else
                {
                    _updateDownloadInfo.UpdateDonloadTip = Application.Current.FindResource("TransferStatus_Download_Complete") as string;
                    _updateDownloadInfo.UpdateDonloadTipContent = Application.Current.FindResource("UpdateDonloadWindow_SucessCentent") as string;
                    SetFinishButton(isError: false);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("class:" + GetType().Name + "-Method:client_DownloadFileCompleted-Exception:" + ex.Message);
            }
        }

        private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                // ProgressPercentage is the 0 to 100 value reported by WebClient for this
                // transfer.
                _updateDownloadInfo.DownloadPercent = e.ProgressPercentage;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("class:" + GetType().Name + "-Method:client_DownloadProgressChanged-Exception:" + ex.Message);
            }
        }

        /// <summary>
        /// 检查磁盘空间
        /// </summary>
        /// <param name="path">绝对路径</param>
        /// <returns></returns>
        private bool CheckHasEnoughDiskSpace(string path)
        {
            try
            {
                LogHelper.WriteBeginTraceLog(ModuleType.UpdateHandle, UpLogType.Update, this.GetType().Name, "CheckHasEnoughDiskSpace");
                // The drive letter is everything before the first colon, e.g. C:\Users\x\AppData
                // gives C. With no colon, IndexOf returns -1, Substring throws and the catch
                // returns false.
                string hardDiskName = path.Substring(0, path.IndexOf(':'));
                long size = GetHardDiskSpace(hardDiskName);
                LogHelper.WriteTraceLog(ModuleType.UpdateHandle, UpLogType.Update, this.GetType().Name, String.Format("CheckUpDate:size{0}", size));
                // Equal sizes pass. An unmatched drive reports 0 free bytes, which fails any
                // positive package size.
                if (size < _updateParameterModel.PackageFileInfo.size)
                {
                    LogHelper.WriteTraceLog(ModuleType.UpdateHandle, UpLogType.Update, this.GetType().Name, "CheckUpDate:disk space not enough");
                    return false;
                }
                LogHelper.WriteTraceLog(ModuleType.UpdateHandle, UpLogType.Update, this.GetType().Name, "CheckUpDate:disk space enough");
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("class:" + GetType().Name + "-Method:CheckHasEnoughDiskSpace-Exception:" + ex.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 获取磁盘空间大小 
        /// </summary>
        /// <param name="str_HardDiskName"></param>
        /// <returns></returns>
        public long GetHardDiskSpace(string str_HardDiskName)
        {
            long totalSize = 0;
            try
            {
                // Rebuilds the root name in the form DriveInfo.Name uses, e.g. C becomes C:\, and
                // compares it with ordinal, case-sensitive string equality.
                str_HardDiskName = str_HardDiskName + ":\\";
                DriveInfo[] drives = DriveInfo.GetDrives();
                foreach (DriveInfo drive in drives)
                {
                    if (drive.Name == str_HardDiskName)
                    {
                        // TotalFreeSpace is the drive's total free space, not the amount left to
                        // the current user under a quota; 0 is returned when no drive matches or
                        // enumeration throws.
                        totalSize = drive.TotalFreeSpace;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("class:" + GetType().Name + "-Method:GetHardDiskSpace-Exception:" + ex.Message);
            }
            return totalSize;
        }
        /// <summary>
        /// 开始安装
        /// </summary>
        public void StartInstall()
        {
            string functionName = "StartInstall";
            try
            {
                string destInstallPath = _updateDownloadInfo.LocalDownloadPackageFile;
                // Returns silently when the file is missing, e.g. after a failed hash check
                // deleted it, so the ini values are written only when there is a package to
                // launch.
                if (!File.Exists(destInstallPath))
                {
                    LogHelper.WriteTraceLog(ModuleType.UpdateHandle, UpLogType.Update, this.GetType().Name, functionName,
                            "[Warning]", "cant the install package!");
                    return;
                }
                WriteIniFileDatas();
                LogHelper.WriteTraceLog(ModuleType.UpdateHandle, UpLogType.Update, this.GetType().Name, functionName,
                        "begin install package");
                // InstallPackage ends the process, so nothing after this call runs.
                InstallPackage(destInstallPath);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("class:" + GetType().Name + "-Method:StartInstall-Exception:" + ex.Message);
            }
        }

        private void InstallPackage(string exePath)
        {
            // Launches the package with the /silent/up argument on a task. The continuation has no
            // options, so the process exits with code 0 whether Process.Start succeeded or threw.
            var task = new Task(() =>
            {
                Process.Start(exePath, "/silent/up");
            });
            task.Start();
            task.ContinueWith((t) =>
            {
                Environment.Exit(0);
            });
        }

        /// <summary>
        /// 写入安装包的信息
        /// </summary>
        private void WriteIniFileDatas()
        {
            LogHelper.WriteTraceLog(ModuleType.UpdateHandle, UpLogType.Update, this.GetType().Name,"WriteIniFileDatas",
                                "add UpgradeTime in setting.ini");

            // Stores the etag and cloud config version from the parameters and sets LazyUpdata to
            // false; this runs before the installer starts and the app exits.
            UpdateHelper.Instance.WriteConfigValueToLocalIniFile("etag", _updateParameterModel.Etag);//Etag
            UpdateHelper.Instance.WriteConfigValueToLocalIniFile("configVersion", _updateParameterModel.CloudConfigVersion);
            UpdateHelper.Instance.WriteConfigValueToLocalIniFile("LazyUpdata", "false");
        }
        /// <summary>
        /// 检查更新包sha256
        /// </summary>
        /// <param name="packagefile"></param>
        /// <returns></returns>
        private bool CheckPackageSHA256(string packagefile)
        {
            if (!File.Exists(packagefile))
            {
                return false;
            }
            string sha256 = UpdateHelper.HashFile(packagefile, "sha256");
            string packageSHA = _updateParameterModel.PackageFileInfo.hash;
            // The comparison ignores case by upper-casing both hex strings, e.g. ab12 matches
            // AB12.
            if (sha256.ToUpper() == packageSHA.ToUpper())
            {
                LogHelper.WriteTraceLog(ModuleType.UpdateHandle, UpLogType.Update, this.GetType().Name,"CheckPackageSHA256",
                                "CheckPackageSHA256", "sucess sha256 of package");
                return true;
            }
            LogHelper.WriteTraceLog(ModuleType.UpdateHandle, UpLogType.Update, this.GetType().Name,"CheckPackageSHA256",
                "CheckPackageSHA256", "no some sha256 package");
            // The mismatched file is deleted, so a later StartInstall finds no package and
            // returns.
            File.Delete(packagefile);
            return false;
        }

        /// <summary>
        /// 设置下载按钮状态，默认根据bool值
        /// </summary>
        /// <param name="isForceUpgrade"></param>
        private void SetDonwloadButtonState(bool isForceUpgrade)
        {
            // Download-time layout: the progress bar is shown, Cancel is shown only for optional
            // upgrades, and Continue and Error are hidden until a result exists.
            _updateDownloadInfo.InstallProgressBarState = Visibility.Visible;
            if (isForceUpgrade)
            {
                _updateDownloadInfo.CancleButtonState = Visibility.Collapsed;
            }else
            {
                _updateDownloadInfo.CancleButtonState = Visibility.Visible;
            }
            _updateDownloadInfo.ContinueButtonState = Visibility.Collapsed;
            _updateDownloadInfo.ErrorButtonState = Visibility.Collapsed;            
        }
        /// <summary>
        /// 下载完成状态
        /// </summary>
        /// <param name="isError"></param>
        private void SetFinishButton(bool isError)
        {
            _updateDownloadInfo.InstallProgressBarState = Visibility.Collapsed;
            _updateDownloadInfo.CancleButtonState = Visibility.Collapsed;
            // Exactly one of Continue and Error ends visible, while the progress bar and Cancel
            // are always hidden.
            if (isError)
            {
                _updateDownloadInfo.ContinueButtonState = Visibility.Collapsed;
                _updateDownloadInfo.ErrorButtonState = Visibility.Visible;
            }else
            {
                _updateDownloadInfo.ContinueButtonState = Visibility.Visible;
                _updateDownloadInfo.ErrorButtonState = Visibility.Collapsed;
            }
        }
        #endregion
    }
}
