using InstallCloud.Utils;
using IWshRuntimeLibrary;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Utils.Helpers;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using ErrorEventArgs = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ErrorEventArgs;

namespace InstallCloud
{
    /// <summary>
    /// 安装/卸载视图模型
    /// Holds the installer's work: the command-line modes of InstallConfig, Burn's detect, plan and
    /// apply callbacks, the install path checks, progress, errors and restart codes, the client's
    /// Setting.ini, the desktop shortcut, launching the client and the exit code of silent runs;
    /// errors go to the window's ShowInstallTip. Burn calls back on its engine thread; everything
    /// that reaches a window runs on WixBA.Dispatcher. No WPF type is kept in a field, so the
    /// logic also loads where WPF is missing.
    /// </summary>
    public class InstallationViewModel : BindableBase
    {
        #region private members

        /// <summary>
        /// ERROR_SUCCESS_REBOOT_REQUIRED: the exit code of an install that needs a restart.
        /// </summary>
        private const int RebootRequiredCode = 3010;

        /// <summary>
        /// ERROR_OLD_WIN_VERSION, reported when SupportMinVersionNT does not hold.
        /// </summary>
        private const int OldWindowsCode = 1150;

        /// <summary>
        /// Codes of an install that system policy or a security component refused
        /// (ERROR_ACCESS_DISABLED_BY_POLICY, ERROR_INSTALL_PACKAGE_REJECTED).
        /// </summary>
        private static readonly int[] PlatformCodes = { 1260, 1625 };

        /// <summary>
        /// E_FAIL
        /// </summary>
        private const int FailedResult = unchecked((int)0x80004005);

        private static readonly char[] InvalidPathChars = Path.GetInvalidPathChars().Concat(new[] { '*', '?', '"', '<', '>', '|' }).ToArray();

        private InstallationState state = InstallationState.Initializing;
        private DetectionState detectionState = DetectionState.Absent;
        private InstallErrorType detectedError = InstallErrorType.None;
        private readonly ManualResetEvent detected = new ManualResetEvent(false);
        private readonly ManualResetEvent idle = new ManualResetEvent(true);
        private Action pendingTip;
        private int errorCode;
        private bool restartRequired;

        private static Model Model
        {
            get { return WixBA.Model; }
        }

        #endregion

        #region 构造函数
        public InstallationViewModel()
        {
            BootstrapperApplication bootstrapper = Model.Bootstrapper;
            bootstrapper.DetectBegin += Bootstrapper_DetectBegin;
            bootstrapper.DetectRelatedBundle += Bootstrapper_DetectRelatedBundle;
            bootstrapper.DetectPackageComplete += Bootstrapper_DetectPackageComplete;
            bootstrapper.DetectComplete += Bootstrapper_DetectComplete;
            bootstrapper.PlanComplete += Bootstrapper_PlanComplete;
            bootstrapper.ApplyBegin += Bootstrapper_ApplyBegin;
            bootstrapper.ExecuteProgress += Bootstrapper_ExecuteProgress;
            bootstrapper.Progress += Bootstrapper_Progress;
            bootstrapper.Error += Bootstrapper_Error;
            bootstrapper.ExecutePackageComplete += Bootstrapper_ExecutePackageComplete;
            bootstrapper.ApplyComplete += Bootstrapper_ApplyComplete;

            // The switches are whole arguments, compared exactly; "/pc/install" is not a prefix
            // match of "/pc/install/s".
            string[] args = (Model.Command.CommandLine ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            PreInstall = args.Contains(InstallConfig.PreCommand);
            HousekeepInstall = args.Contains(InstallConfig.HousekeepCommand);
            HousekeepSilentInstall = args.Contains(InstallConfig.HousekeepSilentCommand);
            HousekeepDeskInstall = args.Contains(InstallConfig.HouseKeepDeskCommand);

            string installDirectory = Model.InstallDirectory;
            Install_Path_Selection_Default = string.IsNullOrEmpty(installDirectory)
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), InstallConfig.InstallDirName)
                : installDirectory;
            IsJoinUserExperiencePlan = true;

            StartInstallCommand = new RelayCommand(BtnStartInstall);
            SelectInstallPathCommand = new RelayCommand(() => SelectInstallPathAction?.Invoke());
            UserExperienceCommand = new RelayCommand(() => UserExperienceAction?.Invoke());
            ImmediateExpCommand = new RelayCommand(() => InstallSuccessImmediateExpAction?.Invoke(true));
            MiniCommand = new RelayCommand(() => MiniInstallWindowAction?.Invoke());
            CloseCommand = new RelayCommand(BtnClose);
        }
        #endregion

        #region 命令行模式
        /// <summary>
        /// /pc/silent: 预装，静默安装
        /// </summary>
        public bool PreInstall { get; private set; }

        /// <summary>
        /// /pc/install: 管家安装，窗口隐藏，完成后启动客户端
        /// </summary>
        public bool HousekeepInstall { get; private set; }

        /// <summary>
        /// /pc/install/s: 管家静默安装，不建桌面快捷方式
        /// </summary>
        public bool HousekeepSilentInstall { get; private set; }

        /// <summary>
        /// /pc/install/d: 管家静默安装，建桌面快捷方式
        /// </summary>
        public bool HousekeepDeskInstall { get; private set; }

        /// <summary>
        /// No one answers a dialog: a command-line mode, or Burn's quiet and passive display.
        /// </summary>
        private bool IsSilent
        {
            get { return PreInstall || HousekeepInstall || HousekeepSilentInstall || HousekeepDeskInstall || !HasWindow; }
        }

        /// <summary>
        /// Burn's full display: MainWindow or UninstallCloudWindow is shown (hidden in the silent
        /// modes). Quiet and passive runs have no window, and the view model ends the run itself.
        /// </summary>
        private bool HasWindow
        {
            get { return Model.Command.Display == Display.Full; }
        }
        #endregion

        #region 绑定属性
        public IntPtr ViewWindowHandle { get; set; }

        private string _installPathSelectionDefault;
        /// <summary>
        /// 安装路径
        /// </summary>
        public string Install_Path_Selection_Default { get => _installPathSelectionDefault; set => SetProperty(ref _installPathSelectionDefault, value); }

        private bool _isAgreeUserAgreement;
        /// <summary>
        /// 已阅读并同意用户协议
        /// </summary>
        public bool IsAgreeUserAgreement { get => _isAgreeUserAgreement; set => SetProperty(ref _isAgreeUserAgreement, value); }

        private bool _isJoinUserExperiencePlan;
        /// <summary>
        /// 加入用户体验改进计划
        /// </summary>
        public bool IsJoinUserExperiencePlan { get => _isJoinUserExperiencePlan; set => SetProperty(ref _isJoinUserExperiencePlan, value); }

        private bool _installFirstUI = true;
        /// <summary>
        /// 安装首页（协议、路径、开始安装）
        /// </summary>
        public bool InstallFirstUI { get => _installFirstUI; set => SetProperty(ref _installFirstUI, value); }

        private bool _installSecondUI;
        /// <summary>
        /// 安装进度页
        /// </summary>
        public bool InstallSecondUI { get => _installSecondUI; set => SetProperty(ref _installSecondUI, value); }

        private bool _installSuccessUI;
        /// <summary>
        /// 安装完成页（立即体验）
        /// </summary>
        public bool InstallSuccessUI { get => _installSuccessUI; set => SetProperty(ref _installSuccessUI, value); }

        private int _totalSuccessedPercent;
        /// <summary>
        /// 安装进度（百分比）
        /// </summary>
        public int TotalSuccessedPercent { get => _totalSuccessedPercent; set => SetProperty(ref _totalSuccessedPercent, value); }

        private bool _uninstallProgressUI;
        /// <summary>
        /// 卸载进行中
        /// </summary>
        public bool UninstallProgressUI { get => _uninstallProgressUI; set => SetProperty(ref _uninstallProgressUI, value); }

        private bool _uninstallSuccessUI;
        /// <summary>
        /// 卸载完成
        /// </summary>
        public bool UninstallSuccessUI { get => _uninstallSuccessUI; set => SetProperty(ref _uninstallSuccessUI, value); }

        private bool _isDeleteConfigFile;
        /// <summary>
        /// 卸载后删除配置文件
        /// </summary>
        public bool IsDeleteConfigFile { get => _isDeleteConfigFile; set => SetProperty(ref _isDeleteConfigFile, value); }

        private bool _enLanguage;
        /// <summary>
        /// 英文界面时显示的内容；kept as a bool field, see the class remarks
        /// </summary>
        public Visibility EnLanguageVisibility
        {
            get { return _enLanguage ? Visibility.Visible : Visibility.Collapsed; }
            set
            {
                _enLanguage = value == Visibility.Visible;
                OnPropertyChanged(nameof(EnLanguageVisibility));
            }
        }
        #endregion

        #region 命令与界面事件
        public RelayCommand StartInstallCommand { get; private set; }
        public RelayCommand SelectInstallPathCommand { get; private set; }
        public RelayCommand UserExperienceCommand { get; private set; }
        public RelayCommand ImmediateExpCommand { get; private set; }
        public RelayCommand MiniCommand { get; private set; }
        public RelayCommand CloseCommand { get; private set; }

        public event Action SelectInstallPathAction;
        public event Action<bool> InstallSuccessImmediateExpAction;
        public event Action MiniInstallWindowAction;
        public event Action UserExperienceAction;
        public event Action StartInstallStoryboard;

        /// <summary>
        /// 显示错误提示：MainWindow.ShowInstallTip, or the failure window over UninstallCloudWindow
        /// </summary>
        public event Action<InstallErrorType, int> InstallTipAction;

        /// <summary>
        /// 覆盖安装确认；returns whether the user chose to install over what is there
        /// </summary>
        public event Func<InstallErrorType, bool> CoverInstallTipAction;

        private void BtnStartInstall()
        {
            if (IsAgreeUserAgreement)
            {
                StartInstallCloud();
            }
        }

        /// <summary>
        /// Closing is refused while an install or uninstall is running; after an uninstall the
        /// chosen config files go with it.
        /// </summary>
        private void BtnClose()
        {
            if ((InstallSecondUI && TotalSuccessedPercent < 100) || UninstallProgressUI)
            {
                return;
            }
            if (UninstallSuccessUI && IsDeleteConfigFile)
            {
                DeleteConfigFiles();
            }
            WixBA.Exit();
        }
        #endregion

        #region 安装与卸载
        /// <summary>
        /// Blocks until Burn's detection has ended; WixBA waits so before it makes the window,
        /// whose constructor starts the install in the silent modes.
        /// </summary>
        public void WaitForDetect()
        {
            detected.WaitOne();
        }

        /// <summary>
        /// Blocks while a plan or apply runs: a silent mode's window may close before the install
        /// has completed, and the run must not quit before.
        /// </summary>
        public void WaitForApply()
        {
            idle.WaitOne();
        }

        /// <summary>
        /// An error found while the window was being made, before WixBA could wire
        /// InstallTipAction, is shown once it is wired.
        /// </summary>
        public void ShowPendingTip()
        {
            Action tip = pendingTip;
            pendingTip = null;
            tip?.Invoke();
        }

        /// <summary>
        /// 开始安装；called after detection, on the dispatcher's thread
        /// </summary>
        public void StartInstallCloud()
        {
            if (state == InstallationState.Planning || state == InstallationState.Applying)
            {
                return;
            }
            string path = (Install_Path_Selection_Default ?? "").Trim();
            InstallErrorType pathError = CheckInstallPath(ref path);
            if (pathError != InstallErrorType.None)
            {
                ReportError(pathError, 0);
                return;
            }
            if (!Model.Engine.EvaluateCondition(InstallConfig.SupportMinVersionNT))
            {
                ReportError(InstallErrorType.NoSomePlatformError, OldWindowsCode);
                return;
            }
            LaunchAction action = LaunchAction.Install;
            switch (detectedError)
            {
                case InstallErrorType.DownGrade:
                case InstallErrorType.LowVerison:
                    ReportError(detectedError, 0);
                    return;
                case InstallErrorType.MajorGrade:
                case InstallErrorType.Repair:
                    // Asks before installing over another or the same version; silent modes do.
                    if (!IsSilent && !(CoverInstallTipAction?.Invoke(detectedError) ?? false))
                    {
                        return;
                    }
                    action = detectedError == InstallErrorType.Repair ? LaunchAction.Repair : LaunchAction.Install;
                    break;
            }

            LogUtils.WriteOperLog(OperateBisicEventType.CLICK_INSTALL_CLOUD, OperateType.Mouse);
            Install_Path_Selection_Default = path;
            Model.InstallDirectory = path;
            Model.isCreateDesktopShortcut = PreInstall || HousekeepSilentInstall ? "0" : "1";
            Model.Info("Install to " + path + ", action " + action + ", desktop shortcut " + Model.isCreateDesktopShortcut);
            InstallFirstUI = false;
            InstallSecondUI = true;
            TotalSuccessedPercent = 0;
            StartInstallStoryboard?.Invoke();
            CloseClient();
            Plan(action);
        }

        /// <summary>
        /// 开始卸载；called after detection, on the dispatcher's thread
        /// </summary>
        public void StartUninstallCloud()
        {
            if (state == InstallationState.Planning || state == InstallationState.Applying)
            {
                return;
            }
            UninstallProgressUI = true;
            CloseClient();
            Plan(LaunchAction.Uninstall);
        }

        private void Plan(LaunchAction action)
        {
            state = InstallationState.Planning;
            idle.Reset();
            errorCode = 0;
            restartRequired = false;
            Model.PlannedAction = action;
            Model.Engine.Plan(action);
        }

        /// <summary>
        /// 安装路径检查：非法字符、不可用、空间不足。A chosen folder gets InstallDirName appended.
        /// </summary>
        private InstallErrorType CheckInstallPath(ref string path)
        {
            // A ':' is only allowed after the drive letter.
            if (path.Length == 0 || path.IndexOfAny(InvalidPathChars) >= 0 || path.IndexOf(':', Math.Min(2, path.Length)) >= 0 || !Path.IsPathRooted(path))
            {
                return InstallErrorType.PathInvalid;
            }
            try
            {
                if (!string.Equals(Path.GetFileName(path.TrimEnd('\\', '/')), InstallConfig.InstallDirName, StringComparison.OrdinalIgnoreCase))
                {
                    path = Path.Combine(path, InstallConfig.InstallDirName);
                }
                path = Path.GetFullPath(path);
                DriveInfo drive = new DriveInfo(Path.GetPathRoot(path));
                if (!drive.IsReady || File.Exists(path))
                {
                    return InstallErrorType.PathDisable;
                }
                if (drive.AvailableFreeSpace < InstallConfig.SoftSize * 1024L * 1024L)
                {
                    return InstallErrorType.SpaceNotEnough;
                }
            }
            catch (Exception ex)
            {
                Model.Error("CheckInstallPath:" + ex.GetType() + "," + ex.Message);
                return InstallErrorType.PathDisable;
            }
            return InstallErrorType.None;
        }

        /// <summary>
        /// The running client and its sync processes hold the files the packages replace.
        /// </summary>
        private void CloseClient()
        {
            foreach (string name in new[] { InstallConfig.ProcessName, InstallConfig.SyncFileProcessName, InstallConfig.SyncThumbnailProcessName })
            {
                foreach (Process process in Process.GetProcessesByName(name))
                {
                    try
                    {
                        Model.Info("Close process " + name);
                        process.Kill();
                        process.WaitForExit(5000);
                    }
                    catch (Exception ex)
                    {
                        Model.Error("CloseClient:" + name + "," + ex.Message);
                    }
                }
            }
        }
        #endregion

        #region Burn 回调（引擎线程）
        private void Bootstrapper_DetectBegin(object sender, DetectBeginEventArgs e)
        {
            state = InstallationState.Detecting;
            detectionState = e.Installed ? DetectionState.Present : DetectionState.Absent;
        }

        /// <summary>
        /// A newer bundle cannot be downgraded; an older one is installed over after asking; a
        /// bundle that is only detected, not upgraded, is too old and has to be removed first.
        /// </summary>
        private void Bootstrapper_DetectRelatedBundle(object sender, DetectRelatedBundleEventArgs e)
        {
            Model.Info("DetectRelatedBundle: " + e.ProductCode + " " + e.Version + " " + e.RelationType + " " + e.Operation);
            if (e.Operation == RelatedOperation.Downgrade)
            {
                detectionState = DetectionState.Newer;
                detectedError = InstallErrorType.DownGrade;
            }
            else if (e.RelationType == RelationType.Detect && e.Version < Model.Version && detectedError != InstallErrorType.DownGrade)
            {
                detectedError = InstallErrorType.LowVerison;
            }
            else if (e.Operation == RelatedOperation.MajorUpgrade && detectedError == InstallErrorType.None)
            {
                detectedError = InstallErrorType.MajorGrade;
            }
        }

        private void Bootstrapper_DetectPackageComplete(object sender, DetectPackageCompleteEventArgs e)
        {
            Model.Info("DetectPackageComplete: " + e.PackageId + " " + e.State);
        }

        private void Bootstrapper_DetectComplete(object sender, DetectCompleteEventArgs e)
        {
            if (detectionState == DetectionState.Present && detectedError == InstallErrorType.None)
            {
                detectedError = InstallErrorType.Repair;
            }
            Model.Info("DetectComplete: " + e.Status + ", " + detectionState + ", " + detectedError);
            state = InstallationState.Waiting;
            detected.Set();
        }

        private void Bootstrapper_PlanComplete(object sender, PlanCompleteEventArgs e)
        {
            if (Hresult.Succeeded(e.Status))
            {
                state = InstallationState.Applying;
                Model.Engine.Apply(ViewWindowHandle);
            }
            else
            {
                Completed(e.Status, ApplyRestart.None);
            }
        }

        private void Bootstrapper_ApplyBegin(object sender, ApplyBeginEventArgs e)
        {
            state = InstallationState.Applying;
        }

        private void Bootstrapper_ExecuteProgress(object sender, ExecuteProgressEventArgs e)
        {
            TotalSuccessedPercent = e.OverallPercentage;
        }

        private void Bootstrapper_Progress(object sender, ProgressEventArgs e)
        {
            TotalSuccessedPercent = e.OverallPercentage;
        }

        private void Bootstrapper_Error(object sender, ErrorEventArgs e)
        {
            Model.Error("Error: " + e.ErrorType + " " + e.PackageId + " " + e.ErrorCode + " " + e.ErrorMessage);
            if (e.ErrorCode != 0)
            {
                errorCode = e.ErrorCode;
            }
        }

        private void Bootstrapper_ExecutePackageComplete(object sender, ExecutePackageCompleteEventArgs e)
        {
            if (!Hresult.Succeeded(e.Status) && errorCode == 0)
            {
                errorCode = ToWin32Code(e.Status);
            }
            if (e.Restart == ApplyRestart.RestartRequired || e.Restart == ApplyRestart.RestartInitiated)
            {
                restartRequired = true;
            }
        }

        private void Bootstrapper_ApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            Completed(e.Status, e.Restart);
        }
        #endregion

        #region 结果
        /// <summary>
        /// Sets the exit code Burn quits with and finishes on the dispatcher.
        /// </summary>
        private void Completed(int status, ApplyRestart restart)
        {
            bool restarting = restart == ApplyRestart.RestartRequired || restart == ApplyRestart.RestartInitiated || restartRequired;
            Model.Result = Hresult.Succeeded(status) && restarting ? RebootRequiredCode : status;
            Model.Info("Completed: " + Model.PlannedAction + ", status " + status + ", restart " + restart + ", exit code " + Model.Result);
            idle.Set();
            WixBA.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                bool uninstall = Model.PlannedAction == LaunchAction.Uninstall;
                if (Hresult.Succeeded(status))
                {
                    state = InstallationState.Applied;
                    TotalSuccessedPercent = 100;
                    if (uninstall)
                    {
                        UninstallCompleted();
                    }
                    else
                    {
                        InstallCompleted();
                    }
                    return;
                }
                state = InstallationState.Failed;
                int code = errorCode != 0 ? errorCode : ToWin32Code(status);
                // A failure with a restart pending asks for the restart first.
                if (restarting)
                {
                    code = RebootRequiredCode;
                }
                InstallSecondUI = false;
                InstallFirstUI = !uninstall;
                UninstallProgressUI = false;
                if (code == (int)Error.UserCancelled)
                {
                    Model.Info("Cancelled by the user");
                    if (IsSilent)
                    {
                        WixBA.Exit();
                    }
                    return;
                }
                InstallErrorType errType = uninstall ? InstallErrorType.UnKnownUninstall
                    : PlatformCodes.Contains(code) ? InstallErrorType.PlatformError : InstallErrorType.UnKnownInstall;
                ReportError(errType, code);
            }));
        }

        private void InstallCompleted()
        {
            WriteClientSettings();
            if (Model.isCreateDesktopShortcut.StartsWith("1"))
            {
                CreateDesktopShortcut(Model.InstallDirectory);
            }
            LogUtils.WriteOperLog(OperateSwitchModuleEventType.INSTALL_SUCCESS, OperateType.Mouse);
            InstallSecondUI = false;
            InstallSuccessUI = true;
            if (!IsSilent)
            {
                return;
            }
            // The PC manager's visible-mode install ends with the client running: MainWindow
            // starts it and closes.
            if (HousekeepInstall && InstallSuccessImmediateExpAction != null)
            {
                InstallSuccessImmediateExpAction(true);
            }
            else
            {
                WixBA.Exit();
            }
        }

        private void UninstallCompleted()
        {
            if (File.Exists(DesktopShortcutPath))
            {
                File.Delete(DesktopShortcutPath);
            }
            UninstallProgressUI = false;
            UninstallSuccessUI = true;
            if (IsSilent)
            {
                WixBA.Exit();
            }
        }

        /// <summary>
        /// The window's tip in every mode (MainWindow.ShowInstallTip writes the PC manager's result
        /// in its silent modes and closes); a run without a window ends here.
        /// </summary>
        private void ReportError(InstallErrorType errType, int code)
        {
            Model.Error("ShowInstallTip: " + errType + ", code " + code);
            // A silent run that stops before applying still ends with a failure code for its caller.
            if (IsSilent && Hresult.Succeeded(Model.Result))
            {
                Model.Result = code != 0 ? HresultFromWin32(code) : FailedResult;
            }
            if (!HasWindow)
            {
                WixBA.Exit();
            }
            else if (InstallTipAction == null)
            {
                pendingTip = () => InstallTipAction?.Invoke(errType, code);
            }
            else
            {
                InstallTipAction(errType, code);
            }
        }

        /// <summary>
        /// 写客户端配置：版本、语言、体验计划、安装时间；values the user may have changed stay.
        /// </summary>
        private void WriteClientSettings()
        {
            try
            {
                IniFileHelper ini = new IniFileHelper(AppService.GetInstance().GetConfigPath());
                ini.IniWriteValue("Setting", InstallConfig.Version, Model.Version.ToString());
                ini.IniWriteValue("Setting", InstallConfig.Language, GetLanguage());
                ini.IniCheckOrAddValue("Setting", InstallConfig.IsAutoCheckUpdate, "true");
                ini.IniCheckOrAddValue("Setting", InstallConfig.CheckTime, "");
                ini.IniWriteValue("Setting", InstallConfig.IsJoinUserExperiencePlan, IsJoinUserExperiencePlan.ToString());
                ini.IniCheckOrAddValue("Setting", InstallConfig.FirstStart, "0");
                if (!string.IsNullOrEmpty(Model.VersionType))
                {
                    ini.IniWriteValue("Setting", InstallConfig.VersionType, Model.VersionType);
                }
                // The client reports a new install once on its next start, then clears this; an
                // install over an older or the same version is none.
                if (detectedError == InstallErrorType.None)
                {
                    ini.IniWriteValue("Setting", InstallConfig.InstallTime, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo));
                }
            }
            catch (Exception ex)
            {
                Model.Error("WriteClientSettings:" + ex.GetType() + "," + ex.Message);
            }
        }

        /// <summary>
        /// The windows' rule: the client's Language if it is zh-CN or en-US, else the culture;
        /// anything but zh-CN is English.
        /// </summary>
        private static string GetLanguage()
        {
            string lang = "";
            string configPath = AppService.GetInstance().GetConfigPath();
            if (File.Exists(configPath))
            {
                lang = new IniFileHelper(configPath).IniReadValue("Setting", InstallConfig.Language);
            }
            if (!lang.Equals("zh-CN") && !lang.Equals("en-US"))
            {
                lang = Thread.CurrentThread.CurrentCulture.Name;
            }
            return lang == "zh-CN" ? "zh-CN" : "en-US";
        }

        /// <summary>
        /// 桌面快捷方式：安装时创建，卸载时删除
        /// </summary>
        private static string DesktopShortcutPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), InstallConfig.SoftName + ".lnk"); }
        }

        /// <summary>
        /// 创建桌面快捷方式
        /// </summary>
        private static void CreateDesktopShortcut(string installDirectory)
        {
            try
            {
                string exePath = Path.Combine(installDirectory, InstallConfig.ProcessName + ".exe");
                string lnkPath = DesktopShortcutPath;
                IWshShell shell = new WshShell();
                IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(lnkPath);
                shortcut.TargetPath = exePath;
                shortcut.WorkingDirectory = installDirectory;
                shortcut.Description = InstallConfig.SoftName;
                shortcut.IconLocation = exePath;
                shortcut.Save();
                Model.Info("Desktop shortcut: " + lnkPath);
            }
            catch (Exception ex)
            {
                Model.Error("CreateDesktopShortcut:" + ex.GetType() + "," + ex.Message);
            }
        }

        /// <summary>
        /// 卸载时删除配置：the client's Setting.ini and its ConfigFile beside it.
        /// </summary>
        private static void DeleteConfigFiles()
        {
            string folder = Path.GetDirectoryName(AppService.GetInstance().GetConfigPath());
            foreach (string name in new[] { InstallConfig.SettingFileName, InstallConfig.ConfigFileName })
            {
                try
                {
                    File.Delete(Path.Combine(folder, name));
                }
                catch (Exception ex)
                {
                    Model.Error("DeleteConfigFiles:" + name + "," + ex.Message);
                }
            }
        }

        private static int HresultFromWin32(int code)
        {
            return code <= 0 ? code : unchecked((int)(0x80070000 | (uint)(code & 0xFFFF)));
        }

        /// <summary>
        /// HRESULT_FROM_WIN32 back to the Win32 code, e.g. 0x80070643 to 1603.
        /// </summary>
        private static int ToWin32Code(int status)
        {
            return ((uint)status & 0xFFFF0000) == 0x80070000 ? status & 0xFFFF : status;
        }
        #endregion
    }
}
