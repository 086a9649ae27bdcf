/*
 * Starts the desktop client as a single instance and runs it from login to the main window.
 * OnStartup configures logging and exception handlers, then takes one of two routes. With
 * "/background" it tries a silent auto-login; otherwise LoginSelection picks the PCManager SDK
 * login or a web login window. After the SDK reports success, InitSetting checks required files,
 * disk space, endpoints and updates, and the process exits if that fails. Static fields hold the
 * shared windows (tray, login, splash, auto-login, transfer, guides); ActiveWindow reads them to
 * decide what to bring forward, and on a tray log-out it restarts the process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Media;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using SyreBex.Common;
using SyreBex.Common.Enum;
using SyreBex.Controls;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model.UpdateModels;
using SyreBex.Service;
using SyreBex.Service.ModelOperationHelper.OperationLog;
using SyreBex.Service.OperationLog;
using SyreBex.Service.Others;
using SyreBex.Service.Static;
using SyreBex.Service.SyncCommunicate;
using SyreBex.Update;
using SyreBex.Utils;
using SyreBex.Utils.Extensions;
using SyreBex.Utils.Helpers;
using SyreBex.Utils.SyncDriver;
using SyreBex.ViewModel;
using SyreBex.ViewModel.Login;
using PushProxy;

namespace SyreBex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application, ISingleInstanceApp, ILoginFactory
    {
        /// <summary>
        /// Key passed to SingleInstance&lt;App&gt;.InitializeAsFirstInstance. A second launch that
        /// finds this key taken exits at once, unless its first argument contains "Restart".
        /// </summary>
        private const string AppId = "{F5855CE5-2B31-4118-A5A1-ED4E5D25F205}";
        /// <summary>
        /// Tray window shared by every login route. It is created lazily wherever it is still null,
        /// it becomes the MainWindow on a background start, and LoadLanguage replaces it with a
        /// fresh copy. Close and HideNotifyIcon act on whatever instance is stored here.
        /// </summary>
        public static NotifyIconWindow notificationWindow = null;
        /// <summary>
        /// The one transfer window reused by ActiveTransferWindow. ActiveWindow also reads its view
        /// model to switch from the mini popup back to the upload manager.
        /// </summary>
        public static TransferWindow _transferWindow = null;
        /// <summary>
        /// One-shot latch, set under lock in LoginSelection, so the login route is chosen at most
        /// once per process no matter how many callers ask.
        /// </summary>
        public static bool LoginWindowSelected = false;

        /// <summary>
        /// 云盘客户端首次使用引导界面
        /// </summary>
        public static CloudDiskGuideWindow _cloudDiskGuideWindow = null;

        /// <summary>
        /// 同步盘首次使用引导界面
        /// </summary>
        public static OpenSyncDisk _openSyncDisk = null;
        /// <summary>
        /// Holds either a NewLoginWindow (web route) or a PCManagerLoginWait (SDK route).
        /// ActiveWindow treats it being null, together with splashWindow and autoLogin, as "no
        /// login has started yet".
        /// </summary>
        public static Window loginWindow;
        /// <summary>
        /// Created only in PCManagerLoginCallBack. CheckUpdateLogin closes it and shows it again if
        /// the update reminder is declined.
        /// </summary>
        public static SplashScreen splashWindow;
        /// <summary>
        /// Set only when AutoLogin finds a stored refresh token. While it is non-null and
        /// ShareData.IsMainwindow is false, ActiveWindow does nothing.
        /// </summary>
        public static AutoLoginWindow autoLogin;
        /// <summary>
        /// Separate from _openSyncDisk. This one is the sync-disk guide that ActiveWindow shows
        /// after an auto-login; _openSyncDisk belongs to ActiveOpenSyncDiskWindow.
        /// </summary>
        public static OpenSyncDisk openSyncDisk;
        /// <summary>
        /// Set by AutoLogin before its window is shown. InitSetting reads it and skips both update
        /// checks during an automatic login.
        /// </summary>
        private bool isAutoLogin = false;
        /// <summary>
        /// Install folder under Program Files, ending in a separator so that "PEM\Cacert.pem" can
        /// be appended directly in CheckServerConfigAndCertHash.
        /// </summary>
        private string cerPath = (Environment.Is64BitOperatingSystem ? Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) : Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86)) + Path.DirectorySeparatorChar + "Galvorio Cloud" + Path.DirectorySeparatorChar;
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The order of steps matters here. log4net is configured before anything logs. The login
        /// factory is registered before ActiveWindow can reach LoginSelection through AppManager.
        /// The exception handlers are attached inside Start before base startup runs.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Only the first argument is used to choose the mode; further arguments matter only in
            // the Restart branch below.
            string args = string.Empty;
            if (e.Args.Length > 0)
            {
                args = e.Args[0];
            }
            // Contains rather than equality, so both "Restart" and "OnlyRestart" (which
            // ActiveWindow passes when it relaunches) bypass the single-instance check while the
            // old process may still hold the key.
            if (SingleInstance<App>.InitializeAsFirstInstance(AppId) || args.Contains("Restart"))
            {
                Type declaringType = MethodBase.GetCurrentMethod().DeclaringType;
                var @namespace = declaringType.Namespace;
                Assembly current = Assembly.GetExecutingAssembly();
                // The log4net configuration is an embedded resource named after this class's
                // namespace, so it resolves to "SyreBex.Log4net.config". Renaming the namespace
                // or the resource breaks logging setup.
                var path = @namespace + ".Log4net.config";
                Stream streamIn = current.GetManifestResourceStream(path);
                log4net.Config.XmlConfigurator.Configure(streamIn);

                AppManager.Instance.LoginFactory = this;
                AppManager.Instance.SoundPlayManager = new SoundPlayManager();
                // MainWindow.MainLogOutRestartClientAsync hands the portal's task on as
                // "Restart <TaskType> <AcceptId> <haveRecycle> <taskId…>"; the transfer window takes it.
                if (args == "Restart" && e.Args.Length > 3)
                {
                    ShareData.TaskType = e.Args[1];
                    ShareData.AcceptId = e.Args[2];
                    ShareData.haveRecycle = e.Args[3];
                    ShareData.TaskId = e.Args.Skip(4).ToArray();
                }

                // base.OnStartup runs inside Start, after both unhandled-exception handlers are
                // attached and before the frame-rate override.
                Start(delegate
                {
                    base.OnStartup(e);
                });

                bool isBackground = false;
                if (e.Args.Length > 0)
                {
                    string arg0 = e.Args[0];
                    // The match ignores case, so "/BACKGROUND" also selects the tray-only
                    // auto-login start.
                    if ("/background".Equals(arg0, StringComparison.CurrentCultureIgnoreCase))
                    {
                        isBackground = true;
                    }
                    else if ("UpgradeInitData".Equals(arg0, StringComparison.CurrentCultureIgnoreCase))
                    {
                        // For "UpgradeInitData" the process ends right after logging and base
                        // startup, before any window or login is created.
                        Process.GetCurrentProcess().Kill();
                        return;
                    }
                }

                if (isBackground)
                {
                    // Making the tray window the MainWindow when none exists keeps
                    // Current.MainWindow non-null, so ActiveWindow does not return early on its
                    // null check.
                    if (notificationWindow == null)
                    {
                        notificationWindow = new NotifyIconWindow();
                        if (Current.MainWindow == null)
                            Current.MainWindow = notificationWindow;
                    }
                    // Wires the tray's exit action to Close before the auto-login starts.
                    notificationWindow.LoadExitApplication(Close);
                    // If no token exists, nothing more happens here. A later tray click reaches
                    // ActiveWindow, finds loginWindow, splashWindow and autoLogin all null, and
                    // calls LoginSelection.
                    AutoLogin();
                }
                else
                {
                    // The caller name defaults to "OnStartup" and is written to the trace log by
                    // LoginSelection.
                    LoginSelection();
                }
            }
            else
            {
                // Another instance holds AppId and no restart was asked for, so exit with code 0
                // before any window is created.
                Environment.Exit(0);
            }
        }

        private void AutoLogin()
        {
            // CefInit runs before the token check, so the browser settings and UserInfo are ready
            // even when auto-login is skipped.
            CefInit();
            if (!Service.Static.RTChangeAT.ExistRT())
            {
                LogHelper.WriteTraceLog("Do not Exist RT Can not Auto Login");
                return;
            }
            // Must be set before AutoLoginWindow appears, because InitSetting may run during the
            // auto-login and reads this flag.
            isAutoLogin = true;
            autoLogin = new AutoLoginWindow();
            autoLogin.Show();
        }

        /// <summary>
        /// Writes the settings file stamped with the assembly version, reads it back, starts the
        /// browser plugin and creates a new UserInfo whose CountryCode comes from the application
        /// resources. It is called from several routes, so each call replaces ShareData.UserInfo.
        /// Any exception is logged and swallowed, and callers carry on.
        /// </summary>
        private void CefInit()
        {
            try
            {
                ClientInitialize.Instance.CreateOrUpdateSettingFile(Assembly.GetExecutingAssembly().GetName().Version.ToString());
                ClientInitialize.Instance.GetSettings();

                WebBrowser.WebBrowserPlugin.Init();
                ShareData.UserInfo = new Model.UserInfoModel();
                ShareData.UserInfo.CountryCode = Application.Current.Resources["CountryCode"].ToString();
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Prepares the logged-in session. It returns false after showing an error when a required
        /// file is missing, a hash does not match or the system disk is too small.
        /// PCManagerLoginCallBack exits the process on false. On success it configures networking,
        /// endpoints and updates, and sets the callback that copies the sync-disk guide document.
        /// </summary>
        public bool InitSetting()
        {
            bool hasGrsInfo;

            // Only the 64-bit SDK route needs CefInit here; the web route already ran it in
            // LoginWithWeb.
            if (Environment.Is64BitProcess && LoginBySDK.Instance.HasInstallPCManager)
            {
                CefInit();
            }

            ClientInitialize.Instance.CreateOrUpdateSyncSettingFile();
            ClientInitialize.Instance.GetSyncSetting();
            // The AUMID and COM server are registered before the activator, so clicks on desktop
            // toasts are routed to SyncDriveNotificationActivator.
            DesktopNotificationManagerCompat.RegisterAumidAndComServer<SyncDriveNotificationActivator>("WindowsNotifications.DesktopToasts");
            DesktopNotificationManagerCompat.RegisterActivator<SyncDriveNotificationActivator>();

            //启动成功日志
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.BisicSoftWareFunction, OperateType.Finish, 1);

            // These process-wide ServicePointManager settings cover later HttpWebRequest traffic:
            // TLS 1.2 only, certificate checks through SSLHelper, no Expect: 100-continue round
            // trip, Nagle off, and a limit of 65535 connections per host. Service points created
            // before this keep their earlier limits, so these lines must run before any request is
            // sent.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            ServicePointManager.ServerCertificateValidationCallback = CheckValidationResult;
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.UseNagleAlgorithm = false;
            ServicePointManager.DefaultConnectionLimit = 65535;

            // LoadLanguage changes application resources and may build a tray window, so it is
            // sent to the UI thread whichever thread calls InitSetting.
            Dispatcher.Invoke(delegate
            {
                LoadLanguage(ShareData.UserPropertiesShow.Language);
            });

            #region 添加验证文件是否存在的判断true为存在本地 false为不存在

            bool existCheckResult = true; //初始化存在验证 

            // CheckServerConfigAndCertHash also returns false when a file is missing or
            // unreadable, so that case lands in the same error path.
            if (!CheckServerConfigAndCertHash())
            {
                existCheckResult = false;
            }

            #region 检查软件必要配置文件是否存在
            bool existDefaultIni = ServerConfigHelper.isFileExist();
            // Either failure shows the localized error on the main window and stops the login; no
            // later step of InitSetting runs.
            if (!existDefaultIni || !existCheckResult)
            {
                Dispatcher.Invoke(delegate
                {
                    MessageBoxHelper.MessageError(Application.Current.MainWindow, FindResource("Error_ImportantFileMissing").ToString(), FindResource("ErrorPrompt_Title").ToString(), FindResource("Button_Confirm").ToString(), string.Empty);
                });
                return false;
            }
            #endregion
            


            #endregion

            // CheckLocalSystemDiskSpace below compares against
            // ShareData.PcclientProperties.SystemDiskRunSpace, so that value has to be filled in
            // before it runs.
            ClientInitialize.SetClientEncryptDeviceInfo();
            GetPcclientProperties.GetPropertiesWithOutLine();

            #region 检测磁盘容量是否足够
            bool runResult = true;
            runResult = CheckLocalSystemDiskSpace();
            if (runResult == false)
            {
                Dispatcher.Invoke(delegate
                {
                    // The drive name has its colon replaced by a space before formatting: for
                    // example "C:" becomes "C ".
                    MessageBoxHelper.MessageError(Application.Current.MainWindow, string.Format(FindResource("Error_NotEnoughSystemDiskSpaceRunSoftWare") as string, ShareData.PcclientProperties.SystemDiskRunSpace.ToString(), Environment.GetEnvironmentVariable("systemdrive").ToString().Replace(":", " ")), FindResource("Prompt_Title").ToString(), FindResource("Error_EndProcess").ToString(), string.Empty);
                });
                return false;
            }
            #endregion

            // The push channel uses the same certificate callback as ServicePointManager, so both
            // apply the same rules through SSLHelper.
            PushProxyService.GetInstance().CheckValidationResult = CheckValidationResult;
            AppManager.Instance.Push = PushProxyService.GetInstance();

            // The first GRS lookup runs with true. If it yields no info, a second lookup with
            // false runs on a background task, and its errors are only logged; login carries on
            // without waiting for it.
            GRSInterface.InitUrlByGRS(true, out hasGrsInfo);
            if (!hasGrsInfo)
            {
                Task.Factory.StartNew(new Action(() =>
                {
                    try
                    {
                        GRSInterface.InitUrlByGRS(false, out hasGrsInfo);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteErrorLog("Get Grs Error:" + ex.Message);
                    }
                }));
            }
            // Update checks happen only for interactive logins. When LazyUpdata is "true" in any
            // letter case, a pending update is forced through the modal download window; otherwise
            // CheckUpdateLogin shows a reminder that the user may decline.
            if (!isAutoLogin)
            {
                if (UpdateHelper.Instance.GetConfigValueFromLocalIniFile("LazyUpdata").ToLower().Equals("true"))
                {
                    UpdateParameterModel needUpdate = UpdateSoftwareManager.Instance.CheckUpdate(CheckUpdaeStatuTimeTypes.ClientInitToCheckUpdate);
                    if (needUpdate != null)
                    {
                        // Marks the update as passed and forced before it is handed to
                        // UpdateDownloadWindow.
                        needUpdate.UpdateStateType = UpdateStateTypes.Pass;
                        needUpdate.ForceUpgrade = true;
                        Dispatcher.Invoke(new Action(() =>
                        {
                            var win = new UpdateDownloadWindow(needUpdate);
                            win.ShowDialog();
                        }));
                    }
                }
                else
                {
                    CheckUpdateLogin();
                }
            }

               MonitorHelper.Instance.StopSyncMonitor();

            #region 设置同步盘目录文档
            // The callback receives the sync root and returns true at once; the copy runs on the
            // thread pool, so the return value says nothing about whether the copy worked. The
            // stored hash is updated only after File.Copy succeeds, so a failed copy leaves the
            // old hash and is tried again on the next call.
            MonitorHelper.Instance.SetCopySyncDiskDocumentFunc(syncroot =>
            {
                Task.Run(() =>
                {
                    try
                    {
                        LogHelper.WriteTraceLog("Copy SyncDiskGuidDocument Begin");
                        string syncdiskdir = AppDomain.CurrentDomain.BaseDirectory + ShareData.SyncDiskDocumentation;
                        if (File.Exists(syncdiskdir))
                        {
                            string newBasedirhash = EncryptHelper.GetFileHash(syncdiskdir);
                            string SyncDiskGuidDocumentHash = SQLiteDBHelper.Instance.StringReader("Select Value FROM UserProperties WHERE Key='SyncDiskGuidDocumentHash';");

                            // Copies only when the bundled document's hash differs from the one
                            // stored in UserProperties, so an unchanged document is not copied
                            // over again.
                            if (SyncDiskGuidDocumentHash.CompareTo(newBasedirhash) != 0)
                            {
                                LogHelper.WriteTraceLog("Copy SyncDiskGuidDocument different file to copy");
                                var targetSyncRoot = syncroot;
                                // Normalizes the root: "D:\Sync" becomes "D:\Sync\" before the
                                // document name is appended.
                                if (!targetSyncRoot.EndsWith("\\"))
                                {
                                    targetSyncRoot = targetSyncRoot + "\\";
                                }

                                var filePath = targetSyncRoot + ShareData.SyncDiskDocumentation;
                                File.Copy(syncdiskdir, filePath, true);

                                BiLogManager.Instance.OperateLog(UpLogType.CopySyncDiskDocument, new Dictionary<string, object> { { nameof(CopySyncDiskDocumentUpLogModel.CopySyncDiskDocument), "Success" } });
                                // The in-memory property and the database row are both updated so
                                // they keep the same hash. Single quotes are doubled to keep the
                                // SQL string literal intact.
                                SyreBex.Global.ShareData.OtherUserProperties.SyncDiskGuidDocumentHash = newBasedirhash;
                                SQLiteDBHelper.Instance.ExecuteNonQuery($"Update UserProperties Set Value='{newBasedirhash?.Replace("'", "''")}' where Key='SyncDiskGuidDocumentHash';");
                            }
                        }
                        LogHelper.WriteTraceLog("Copy SyncDiskGuidDocument End");
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteErrorLog(ex);
                    }
                });
                return true;
            });
            #endregion

            return true;
        }

        /// <summary>
        /// Times the update check and logs the seconds it took. When an update exists, the splash
        /// is closed at once so the modal reminder is not hidden behind it. If the user declines
        /// (DialogResult false), the splash comes back; if the dialog ends with a null result, it
        /// does not.
        /// </summary>
        private void CheckUpdateLogin()
        {
            #region 检查客户端安装包的更新
            Stopwatch watch = new Stopwatch();
            watch.Start();
            var needUpdate = UpdateSoftwareManager.Instance.CheckUpdate(CheckUpdaeStatuTimeTypes.ClientInitToCheckUpdate);
            watch.Stop();
            LogHelper.WriteTraceLog("Check Update Time "+watch.Elapsed.TotalSeconds);
            if (needUpdate != null)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    bool isSplahdown = false;
                    if (splashWindow != null)
                    {
                        splashWindow.Close(new TimeSpan());
                        isSplahdown = true;
                    }
                    var win = new UpdateReminderWindow(needUpdate);
                    win.Activate();
                    win.Focus();
                    win.Topmost = true;
                    win.ShowDialog();
                    if (win.DialogResult == false && isSplahdown)
                    {
                        splashWindow.Show(false, true);
                    }
                }));

            }
            #endregion
        }

        #region  校验文件hash ，确保文件没有被篡改
        #region 校验必要文件篡改的正确性
        /// <summary>
        /// Hashes PEM\Cacert.pem under cerPath and ServerConfig in the app base directory, then
        /// compares each with the expected value in ShareData. The certificate is checked first and
        /// the first mismatch is logged by name. Any exception, such as a missing file, is logged
        /// and gives false.
        /// </summary>
        private bool CheckServerConfigAndCertHash()
        {
            try
            {
                //校验证书路径的Hash
                string certFullname = cerPath + "PEM" + Path.DirectorySeparatorChar + "Cacert.pem";
                var certHash = EncryptHelper.GetFileHash(certFullname);
                LogHelper.WriteTraceLog("certFullname:" + certFullname);

                //校验配置文件ServerConfig的hash
                string ServerConfigFullname = AppDomain.CurrentDomain.BaseDirectory + "ServerConfig";
                var ServerConfigHash = EncryptHelper.GetFileHash(ServerConfigFullname);
                LogHelper.WriteTraceLog("ServerConfigFullname:" + ServerConfigFullname);

                if (!certHash.Equals(ShareData.CertFileHash))
                {
                    LogHelper.WriteErrorLog("certHash not match");
                    return false;
                }

                if (!ServerConfigHash.Equals(ShareData.ServerConfigHash))
                {
                    LogHelper.WriteErrorLog("ServerConfigHash not match");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("CheckServerConfigAndCertHash:" + ex.Message);
            }
            return false;
        }


        #endregion

        #endregion

        /// <summary>
        /// Guards LoginSelection, so concurrent calls (startup, tray clicks through ActiveWindow)
        /// cannot both pass the LoginWindowSelected latch.
        /// </summary>
        private readonly object lock_object = new object();

        /// <summary>
        /// The SDK route is tried only in a 64-bit process, and only when both SDK DLLs pass
        /// signature verification. Otherwise, or when InitSDK fails, the web login window opens. A
        /// successful Login reports back through PCManagerLoginCallBack. Exceptions are logged, and
        /// the latch stays set, so later calls return without retrying.
        /// </summary>
        public void LoginSelection([CallerMemberName]string memberName = "")
        {
            lock (lock_object)
            {
                try
                {
                    if (LoginWindowSelected)
                    {
                        return;
                    }
                    LoginWindowSelected = true;
                    LogHelper.WriteTraceLog("LoginSelection CallerMemberName : " + memberName);
                    if (Environment.Is64BitProcess )
                    {
                        bool hwaccountOauthSdkTrusted = VerifyDigitalSignatureHelper.VerifyDigitalSignature(AppDomain.CurrentDomain.BaseDirectory + "HWAccountOauthSdk.dll");
                        bool ipcMessageTrusted = VerifyDigitalSignatureHelper.VerifyDigitalSignature(AppDomain.CurrentDomain.BaseDirectory + "IPCMessage.dll");

                        if (!(ipcMessageTrusted && hwaccountOauthSdkTrusted))
                        {
                            LogHelper.WriteTraceLog("Signature Failed Login by Web");
                            LoginWithWeb();
                            return;
                        }

                        OauthErrorType initResult = LoginBySDK.Instance.InitSDK(PCManagerLoginCallBack);
                        if (initResult == OauthErrorType.Success)
                        {
                            LoginBySDK.Instance.Login();
                        }
                        else
                        {
                            LogHelper.WriteTraceLog("Init PCManager SDK Failed : " + initResult.ToString());
                            LoginWithWeb();
                        }
                    }
                    else
                    {
                        LoginWithWeb();
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(ex);
                }
            }

        }

        /// <summary>
        /// Queued to the UI dispatcher so all window work below runs on the UI thread. ToWebLogin
        /// switches to the web window. Other codes show the splash; then a non-Ok code opens the
        /// wait window with that code, while Ok runs InitSetting and the two login steps and opens
        /// the main or guide window. If a login window already exists, it only receives the new
        /// code.
        /// </summary>
        private void PCManagerLoginCallBack(LoginErrorCode code, string authCode)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (code == LoginErrorCode.ToWebLogin)
                {
                    LogHelper.WriteTraceLog("Login By Web");
                    LoginWithWeb();
                    return;
                }
                ShareData.ButlerLogin = true;
                if (splashWindow == null)
                {
                    string splashScreenImageResourceName;
                    // Only an exact "zh-CN" culture gets the Chinese splash image; "zh-TW", for
                    // example, gets the English one.
                    if (System.Threading.Thread.CurrentThread.CurrentCulture.Name == "zh-CN")
                        splashScreenImageResourceName = "SplashScreen_Image.png";
                    else
                        splashScreenImageResourceName = "SplashScreen_Image_EN.png";
                    splashWindow = new SplashScreen(splashScreenImageResourceName);
                    splashWindow.Show(false, true);
                }
                if (loginWindow == null)
                {
                    if (code != LoginErrorCode.Ok)
                    {
                        // The splash closes at once, with no fade, before the wait window appears.
                        splashWindow.Close(new TimeSpan());
                        loginWindow = new PCManagerLoginWait();
                        if (notificationWindow == null)
                        {
                            notificationWindow = new NotifyIconWindow();
                            notificationWindow.LoadExitApplication(Close);
                        }
                        ((PCManagerLoginWaitViewModel)loginWindow.DataContext).SetLoginCode(code, authCode);
                        loginWindow.Show();
                        loginWindow.Activate();
                    }
                    else
                    {
                        if (notificationWindow == null)
                        {
                            notificationWindow = new NotifyIconWindow();
                            notificationWindow.LoadExitApplication(Close);
                        }
                        if (!InitSetting())
                        {
                            // InitSetting has already shown its error message, so the process
                            // simply ends here.
                            Environment.Exit(0);
                        }
                        LoginErrorCode loginBeginResult = LoginOperation.Instance.LoginBeginOperation(authCode, true);

                        if (loginBeginResult != LoginErrorCode.Ok)
                        {
                            ErrorWindowShow(loginBeginResult);
                        }
                        else
                        {
                            // Set before LoginEndOperation. ActiveWindow's log-out path later uses
                            // it to decide whether to log out of the SDK.
                            ShareData.PCManagerIsLogin = true;
                            LoginErrorCode resultCode = LoginOperation.Instance.LoginEndOperation();
                            if (resultCode != LoginErrorCode.Ok)
                            {
                                ErrorWindowShow(resultCode);
                            }
                            else
                            {
                                LoginOperation.Instance.LoginEnd();

                                // Lets ActiveWindow stop returning early for an auto-login window.
                                ShareData.IsMainwindow = true;

                                try
                                {
                                    // A failure to start the IPC server is only written to the
                                    // console; the login still finishes.
                                    IPCServer.GetInstance().StartServe();
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine(ex);
                                }
                                // On a first login with a qualifying OS version, the sync-disk
                                // guide becomes the main window and is shown modally. Lines after
                                // ShowDialog run only once it closes. Setting Topmost true and
                                // then false brings it to the front without pinning it.
                                if (ShareData.UserPropertiesShow.isFirstLogin == 0 && OSHelper.IsQualifiedOsVersion())
                                {
                                    OpenSyncDisk openDiskWindow = new OpenSyncDisk();
                                    openDiskWindow.Activate();
                                    openDiskWindow.Topmost = true;
                                    openDiskWindow.Topmost = false;
                                    splashWindow.Close(new TimeSpan());
                                    Current.MainWindow = openDiskWindow;
                                    openDiskWindow.ShowDialog();
                                    openDiskWindow.ShowInTaskbar = true;
                                    LogHelper.WriteEndTraceLog(ModuleType.Login, UpLogType.None, this.GetType().Name, "Open SyncDisk");
                                }
                                else
                                {
                                    // The main window is shown and made MainWindow before the
                                    // splash closes, so no gap appears between the two.
                                    MainWindow window = new MainWindow();
                                    window.Show();
                                    Current.MainWindow = window;
                                    LogHelper.WriteEndTraceLog(ModuleType.Login, UpLogType.None, this.GetType().Name, "LoginClose");
                                    splashWindow.Close(new TimeSpan());
                                }
                                // Logged after either branch, once the guide dialog has closed or
                                // the main window has opened.
                                OperationLogManger.Instance.OperateLog(OperateBisicEventType.PCManagerAutoLogin, OperateType.Button);
                            }
                        }
                    }
                }
                else
                {
                    ((PCManagerLoginWaitViewModel)loginWindow.DataContext).SetLoginCode(code, authCode);
                    loginWindow.Show();
                    loginWindow.Activate();
                }
            }));
        }

        /// <summary>
        /// Used when a login step returns a non-Ok code. The splash fades out over one second, and
        /// a new wait window replaces loginWindow and shows the code with no auth code.
        /// </summary>
        private void ErrorWindowShow(LoginErrorCode code)
        {
            splashWindow.Close(new TimeSpan(0, 0, 1));
            loginWindow = new PCManagerLoginWait();
            if (notificationWindow == null)
            {
                notificationWindow = new NotifyIconWindow();
                notificationWindow.LoadExitApplication(Close);
            }
            ((PCManagerLoginWaitViewModel)loginWindow.DataContext).SetLoginCode(code, null);
            loginWindow.Show();
            loginWindow.Activate();
        }

        /// <summary>
        /// The first call prepares the browser and creates the web login window, making sure a tray
        /// window with the Close exit action exists. Later calls only show and activate whatever
        /// loginWindow already holds, whichever type it is.
        /// </summary>
        private void LoginWithWeb()
        {
            if (loginWindow == null)
            {
                CefInit();
                loginWindow = new NewLoginWindow();
                if (notificationWindow == null)
                    notificationWindow = new NotifyIconWindow();
                notificationWindow.LoadExitApplication(Close);
                loginWindow.Show();
                loginWindow.Activate();
            }
            else
            {
                loginWindow.Show();
                loginWindow.Activate();
            }
        }

        /// <summary>
        /// 云盘首次使用引导：居中于主窗口模态显示，由它进入同步盘开启（OpenSyncDisk）或提示（CloudDiskNotifyWindow）
        /// </summary>
        public static void ActiveCloudDiskGuideWindow()
        {
            // A visible guide is only activated. Otherwise a new instance is made even if an old
            // one exists, and it is also stored in CloudDiskGuideWindow's own static field.
            if (_cloudDiskGuideWindow != null && _cloudDiskGuideWindow.IsVisible)
            {
                _cloudDiskGuideWindow.Activate();
                return;
            }
            _cloudDiskGuideWindow = new CloudDiskGuideWindow();
            CloudDiskGuideWindow._cloudDiskGuideWindow = _cloudDiskGuideWindow;
            // The main window is brought forward before it becomes Owner, so the modal guide
            // appears over it.
            ActiveWindow();
            _cloudDiskGuideWindow.Owner = Application.Current.MainWindow;
            _cloudDiskGuideWindow.ShowDialog();
        }

        /// <summary>
        /// Reuses one instance: it returns while that instance is visible, otherwise activates it.
        /// A window with an owner is centred by hand. Example: owner maximized at 1920x1080 with a
        /// 600x400 dialog gives Left 660 and Top 340. Owner at Left 100 with width 1000 gives Left
        /// 100+500-300=300. The lines after ShowDialog run once it closes.
        /// </summary>
        public static void ActiveOpenSyncDiskWindow()
        {
            if (_openSyncDisk == null)
            {
                _openSyncDisk = new OpenSyncDisk();
            }
            else
            {
                if (_openSyncDisk.IsVisible)
                    return;
                else
                {
                    _openSyncDisk.Activate();
                }
            }

            ActiveWindow();

            if (_openSyncDisk.Owner == null)
                _openSyncDisk.Owner = Application.Current.MainWindow;
            else
            {
                // A maximized owner's Left and Top are not added in, so only its actual size
                // decides the position.
                if (_openSyncDisk.Owner.WindowState == WindowState.Maximized)
                {
                    _openSyncDisk.Left = _openSyncDisk.Owner.ActualWidth / 2.0 - _openSyncDisk.Width / 2.0;
                    _openSyncDisk.Top = _openSyncDisk.Owner.ActualHeight / 2.0 - _openSyncDisk.Height / 2.0;
                }
                else
                {
                    _openSyncDisk.Left = _openSyncDisk.Owner.Left + _openSyncDisk.Owner.ActualWidth / 2.0 - _openSyncDisk.Width / 2.0;
                    _openSyncDisk.Top = _openSyncDisk.Owner.Top + _openSyncDisk.Owner.ActualHeight / 2.0 - _openSyncDisk.Height / 2.0;
                }
            }
            _openSyncDisk.ShowDialog();
            _openSyncDisk.Activate();
            _openSyncDisk.Topmost = true;
            _openSyncDisk.Topmost = false;
        }

        /// <summary>
        /// Example: systemdrive "C:" gives the path "C:\"; 500 free against a required 1024 returns
        /// false. The log labels both values in M. If the free-space lookup throws, the error is
        /// logged and the method returns true, so a failed check does not block startup.
        /// </summary>
        public bool CheckLocalSystemDiskSpace()
        {
            string systemdisk = Environment.GetEnvironmentVariable("systemdrive");
            try
            {
                long diskFreeSpace = FileHelper.GetDiskFreeSpace(systemdisk + Path.DirectorySeparatorChar); //获取有效的磁盘容量
                LogHelper.WriteTraceLog(ModuleType.Login, UpLogType.None, this.GetType().Name, "CheckSystemDiskSpace", "CheckSystemDiskSpace:" + systemdisk + diskFreeSpace.ToString() + "MSystemDiskRunSpace" + ShareData.PcclientProperties.SystemDiskRunSpace.ToString() + "M");
                if (diskFreeSpace < ShareData.PcclientProperties.SystemDiskRunSpace)
                {
                    LogHelper.WriteTraceLog(ModuleType.Login, UpLogType.None, this.GetType().Name, "CheckSystemDiskSpace", "CheckSystemDiskSpace:" + systemdisk + diskFreeSpace.ToString() + "MSystemDiskRunSpace" + ShareData.PcclientProperties.SystemDiskRunSpace.ToString() + "M");
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
            return true;
        }

        /// <summary>
        /// 恢复显示主窗口
        /// </summary>
        public static void Restore()
        {
            notificationWindow.RemoveAction(Close);
        }

        /// <summary>
        /// Exit action for the tray. It hides the icon, records that the first login is done if the
        /// sync guide is the main window (the database write is started, not awaited), stops the
        /// sync monitor and kills the process, so WPF's normal shutdown does not run.
        /// </summary>
        private static void Close()
        {
            HideNotifyIcon();
            if (Current.MainWindow is OpenRalvaNiaSyncWindow)
            {
                ShareData.UserPropertiesShow.isFirstLogin = 1;
                var result = SQLiteDBHelper.Instance.ExecuteNonQueryAsync($"Update UserProperties Set Value='{ShareData.UserPropertiesShow.isFirstLogin}' where Key='isFirstLogin';");
            }
            MonitorHelper.Instance.StopSyncMonitor();
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// 检验ssl证书
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="certificate"></param>
        /// <param name="chain"></param>
        /// <param name="errors"></param>
        /// <returns></returns>
        private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            return SSLHelper.GetInstance().CheckValidationResult(sender, certificate, chain, errors);
        }

        /// <summary>
        /// The handlers are attached before baseStart so that startup errors reach them. Timeline's
        /// default frame rate becomes 200 for all animations that do not set their own.
        /// OverrideMetadata throws if it is called twice for the same type, so Start must run once
        /// per process.
        /// </summary>
        public static void Start(Action baseStart)
        {
            Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            baseStart.Invoke();
            Timeline.DesiredFrameRateProperty.OverrideMetadata(typeof(Timeline), new FrameworkPropertyMetadata { DefaultValue = 200 });
        }

        /// <summary>
        /// Only logs: the time, the event arguments and the exception object, formatted through the
        /// Error_Time resource. An AppDomain-level unhandled exception still ends the process.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var message = String.Format(Application.Current.FindResource("Error_Time").ToString(), DateTime.Now, e.AsString(), e.ExceptionObject);
            LogHelper.WriteErrorLog(message);
        }

        private static void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            var message = String.Format(Application.Current.FindResource("Error_Info").ToString(), e.Exception.Message, e.Exception.StackTrace);
            LogHelper.WriteErrorLog(message);
            // Marking it handled keeps the app running after an exception on the UI thread; the
            // message and stack trace are logged first.
            e.Handled = true;
        }

        /// <summary>
        /// Called on the first instance when another launch is signalled; the arguments are ignored
        /// and it always returns true. It brings a window forward. When nothing is shown and the
        /// SDK user is not logged in, it starts the SDK login. When the SDK user differs from the
        /// logged-in user on the main window, it offers to switch accounts.
        /// </summary>
        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            BiLogManager.Instance.OperateLog(UpLogType.RestoreAppWindowByNormal, "the app window is restored by normal", null);

            LogHelper.WriteTraceLog("[App]{SignalExternalCommandLineArgs} the app window is restored by normal");
            ActiveWindow();
            try
            {
                if (Current.MainWindow == null && LoginBySDK.Instance.HasInstallPCManager)
                {
                    if (!ShareData.PCManagerIsLogin)
                    {
                        LogHelper.WriteTraceLog("Call Login For Show PCManager LoginWindow");
                        LoginBySDK.Instance.Login();
                    }
                }
                if (LoginBySDK.Instance.HasInstallPCManager)
                {
                    var userid = LoginBySDK.Instance.GetUserid();
                    if (!string.IsNullOrEmpty(userid) && Current.MainWindow is MainWindow)
                    {
                        if (!userid.Equals(ShareData.UserInfo.UserId))
                        {
                            OperationLogManger.Instance.OperateLog(OperateBisicEventType.PCManagerSwitchAccount, OperateType.Button);

                            var result = MessageBoxHelper.Show(Current.MainWindow, Current.FindResource("SwitchAccount_Message").ToString(), Current.FindResource("SwitchAccount_Notice").ToString(), MessageBoxButton.OKCancel, MessageBoxImage.None, Current.FindResource("SwitchAccount_Notice").ToString(), Application.Current.FindResource("DataGrid_Column_Cancel").ToString());
                            if (result == MessageBoxResult.OK)
                            {
                                MainWindow window = Current.MainWindow as MainWindow;
                                MainWindowViewModel viewModel = window.DataContext as MainWindowViewModel;
                                // Confirming hands the switch to the main view model's log-in/out
                                // path.
                                viewModel.On_LogInOrOut(true);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {

                LogHelper.WriteErrorLog(e);
            }
            return true;
        }

        /// <summary>
        /// 加载资源文件
        /// </summary>
        /// <param name="language"></param>
        public static void LoadLanguage(string language)
        {
            // Example: "en-US" loads "/RalvaNia.Language;component/en-US.xaml". An empty name does
            // nothing, and a load failure is logged and leaves the current resources as they are.
            if (string.IsNullOrEmpty(language))
                return;

            ResourceDictionary newResourceDictionary = null;
            try
            {
                var uri = new Uri($"/RalvaNia.Language;component/{language}.xaml", UriKind.RelativeOrAbsolute);
                newResourceDictionary = Application.LoadComponent(uri) as ResourceDictionary;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }
            if (newResourceDictionary != null)
            {
                ResourceDictionary resourceDictionaryToRemove = null;

                // The loop keeps the last merged dictionary whose path contains RalvaNia.Language,
                // so only that one is removed before the new one is added.
                foreach (var item in Current.Resources.MergedDictionaries)
                {
                    if (item != null && item.Source != null && item.Source.LocalPath.Contains("RalvaNia.Language"))
                    {
                        resourceDictionaryToRemove = item;
                    }
                }
                if (resourceDictionaryToRemove != null)
                    Current.Resources.MergedDictionaries.Remove(resourceDictionaryToRemove);

                Current.Resources.MergedDictionaries.Add(newResourceDictionary);

                // The tray window is rebuilt from a copy after the dictionary swap. HideNotifyIcon
                // runs before the field is replaced, so it hides the old window's icon.
                if (notificationWindow != null)
                {
                    notificationWindow.Hide();
                    NotifyIconWindow window = new NotifyIconWindow();
                    window.Copy(notificationWindow);
                    notificationWindow.Close();
                    HideNotifyIcon();
                    notificationWindow = window;
                }
            }
        }


        /// <summary>
        /// 激活客户端页面
        /// 供快捷打开菜单调用
        /// 供sdk相关调用
        /// </summary>
        public static void ActiveWindow()
        {
            try
            {
                if (Current.MainWindow == null)
                {
                    LogHelper.WriteTraceLog("Current MainWindow Is null");
                    return;
                }
                if (autoLogin != null && !ShareData.IsMainwindow)
                    return;
                // This also returns an open sync guide window, so updwin is non-null whenever one
                // of those guides exists.
                var updwin = CurrentIsExistUpdateWindow();//检查当前是否存在更新界面
                // 注销后注销按钮可点击 退出程序解决后台操作问题
                if (ShareData.IsNotifyLogOut)
                {
                    // The flag is cleared first, so this log-out path runs only once per request.
                    ShareData.IsNotifyLogOut = false;
                    if (updwin != null && (Current.MainWindow is OpenSyncDisk || Current.MainWindow is OpenRalvaNiaSyncWindow))
                    {
                        if (Current.MainWindow is OpenSyncDisk)
                        {
                            ShareData.UserPropertiesShow.IsSyncSwitchOpen = false;
                            ShareData.UserPropertiesShow.IsSyncSwitchFirstOpen = 0;
                            // bool interpolates as "False", so that literal text is what gets
                            // stored for IsSyncSwitchOpen.
                            var result = SQLiteDBHelper.Instance.ExecuteNonQueryAsync($"Update UserProperties Set Value='{ShareData.UserPropertiesShow.IsSyncSwitchOpen}' where Key='IsSyncSwitchOpen';");
                            result = SQLiteDBHelper.Instance.ExecuteNonQueryAsync($"Update UserProperties Set Value='{ShareData.UserPropertiesShow.IsSyncSwitchFirstOpen}' where Key='IsSyncSwitchFirstOpen';");

                        }
                        if (Current.MainWindow is OpenRalvaNiaSyncWindow)
                        {
                            ShareData.UserPropertiesShow.isFirstLogin = 1;
                            var result = SQLiteDBHelper.Instance.ExecuteNonQueryAsync($"Update UserProperties Set Value='{ShareData.UserPropertiesShow.isFirstLogin}' where Key='isFirstLogin';");
                        }
                    }
                    try
                    {
                        HideNotifyIcon();
                        Service.Static.RTChangeAT.DeleteRT();

                        string pcmanagerUserName = null;
                        if (Environment.Is64BitProcess && ShareData.PCManagerIsLogin)
                        {
                            // The cached PCManager user id is preferred, and the SDK is asked only
                            // when none is cached. The SDK is logged out only when its account
                            // matches the cloud account being logged out.
                            if (string.IsNullOrEmpty(ShareData.PCManagerUserid)) // 获得PCManager User Name
                            {
                                pcmanagerUserName = LoginBySDK.Instance.GetUserid();
                            }
                            else
                            {
                                pcmanagerUserName = ShareData.PCManagerUserid;
                            }


                            if (!string.IsNullOrEmpty(pcmanagerUserName))
                            {
                                if (pcmanagerUserName.Equals(ShareData.UserInfo.UserId))
                                {
                                    LoginBySDK.Instance.Logout(LogOutType.UserLogoutOption);
                                    LogHelper.WriteTraceLog("PCMangerUserID is same with PCCloud UserID");
                                }
                            }
                        }
                        if (LoginBySDK.Instance.HasInstallPCManager)
                        {
                            ShareData.PCManagerIsLogin = false;
                            LogHelper.WriteTraceLog("PCManger UninitSDK");
                            LoginBySDK.Instance.UninitSDK();
                        }
                        // "OnlyRestart" contains "Restart", so the new process passes the
                        // single-instance check while this one is still alive.
                        Process.Start(Process.GetCurrentProcess().MainModule.FileName, "OnlyRestart");
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteErrorLog(ex.Message);
                    }
                    // Runs even when the relaunch above threw and was logged.
                    Process.GetCurrentProcess().Kill();
                }
                // After an auto-login reaches the main window with the first login still pending,
                // the guide is shown without blocking and becomes MainWindow; later calls only
                // activate it.
                if (ShareData.UserPropertiesShow.isFirstLogin == 0 && OSHelper.IsQualifiedOsVersion() && ShareData.IsMainwindow && autoLogin != null)
                {
                    if (openSyncDisk == null)
                    {
                        openSyncDisk = new OpenSyncDisk();
                        openSyncDisk.ShowInTaskbar = true;
                        Current.MainWindow = openSyncDisk;
                        openSyncDisk.Activate();
                        openSyncDisk.Topmost = true;
                        openSyncDisk.Topmost = false;
                        LogHelper.WriteEndTraceLog(ModuleType.Login, UpLogType.None, "App", "Open SyncDisk");
                        openSyncDisk.Show();
                    }
                    else
                    {
                        openSyncDisk.Activate();
                    }
                }

                // While a login window is the main window, an open update or guide window takes
                // priority and is restored instead.
                if (updwin != null && (Current.MainWindow is NewLoginWindow || Current.MainWindow is PCManagerLoginWait))
                {
                    updwin.WindowState = WindowState.Normal;
                    updwin.Activate();
                    updwin.Show();
                }
                else if (loginWindow == null && splashWindow == null && autoLogin == null)
                {
                    LogHelper.WriteTraceLog("Click NotifyIcon To Call Login");
                    AppManager.Instance.LoginFactory.LoginSelection("ActiveWindow");
                }
                else if (Current.MainWindow.Visibility != Visibility.Visible)
                {
                    // The tray window is never shown, even when it is the MainWindow.
                    if (Current.MainWindow is NotifyIconWindow)
                        return;
                    Current.MainWindow.Show();
                    Current.MainWindow.Activate();
                    Current.MainWindow.ShowInTaskbar = true;
                    Current.MainWindow.Topmost = true;
                    Current.MainWindow.Topmost = false;
                }
                else
                {
                    Current.MainWindow.Activate();
                    Current.MainWindow.Topmost = true;
                    Current.MainWindow.Topmost = false;
                }

                if (Current.MainWindow.WindowState == WindowState.Minimized)
                    Current.MainWindow.WindowState = WindowState.Normal;
                // If the transfer window is in its mini popup state, it switches back to the
                // upload manager view.
                if (_transferWindow != null && _transferWindow._viewModel != null && _transferWindow._viewModel.PopUpWindowMiniVisibility)
                {
                    _transferWindow._viewModel.PopUpWindowMiniVisibility = false;
                    _transferWindow._viewModel.UploadTaskListViewModel.UploadingManagerVisibility = true;
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog(e);
            }
        }

        /// <summary>
        /// Scans the open windows. A window titled like the update download window wins
        /// immediately. Otherwise the last guide or reminder window found is returned, or null if
        /// there is none.
        /// </summary>
        private static Window CurrentIsExistUpdateWindow()
        {
            Window updwin = null;
            foreach (Window window in Current.Windows)
            {
                if (window.Title.Equals(Current.FindResource("UpdateDonloadWindow_Tip") as string))
                {
                    updwin = window;
                    break;
                }
                if (window is OpenSyncDisk || window is OpenRalvaNiaSyncWindow)
                {
                    updwin = window;
                }
                if (window.Title.Equals(Current.FindResource("Update_Reminder_UpdateLog") as string))
                {
                    updwin = window;
                }
            }

            return updwin;
        }

        /// <summary>
        /// 隐藏托盘图标
        /// </summary>
        /// <param name="ishow"></param>
        public static void HideNotifyIcon(bool ishow = false)
        {
            if (notificationWindow == null)
                return;
            notificationWindow.notifyIcon.Visible = ishow;
        }

        /// <summary>
        /// 激活传输页面
        /// </summary>
        public static void ActiveTransferWindow()
        {
            if (Current.MainWindow.IsLoaded && _transferWindow != null && _transferWindow.Owner == null)
            {
                _transferWindow.Close();
            }
            if (_transferWindow == null)
            {
                _transferWindow = new TransferWindow();
                _transferWindow.LoadTransferData();
                notificationWindow.LoadNotifyIcon();
            }
            else
            {
                if (_transferWindow.IsVisible)
                    return;
                else
                    _transferWindow.Activate();
            }

            BiLogManager.Instance.OperateLog(UpLogType.Transfer, null, null);
            LogHelper.WriteTraceLog(ModuleType.Main, UpLogType.Transfer, "App", "ActiveTransferWindow", $"show transferWindow");

            _transferWindow.RestartExceptionTask();
            if (Current.MainWindow.IsLoaded == true)
            {
                ActiveWindow();

                if (_transferWindow.Owner == null)
                    _transferWindow.Owner = Current.MainWindow;
                else
                {
                    if (_transferWindow.Owner.WindowState == WindowState.Maximized)
                    {
                        _transferWindow.Left = _transferWindow.Owner.ActualWidth / 2.0 - _transferWindow.Width / 2.0;
                        _transferWindow.Top = _transferWindow.Owner.ActualHeight / 2.0 - _transferWindow.Height / 2.0;
                    }
                    else
                    {
                        _transferWindow.Left = _transferWindow.Owner.Left + _transferWindow.Owner.ActualWidth / 2.0 - _transferWindow.Width / 2.0;
                        _transferWindow.Top = _transferWindow.Owner.Top + _transferWindow.Owner.ActualHeight / 2.0 - _transferWindow.Height / 2.0;
                    }
                }

            }
            else
            {
                // Before the main window is loaded there is no manual placement; the window asks
                // to be centred on its owner.
                _transferWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            AppManager.Instance.App?.ShowMask(true);
            _transferWindow.InitNavigationSelectStatus();

            _transferWindow.ShowDialog();
        }
        /// <summary>
        /// True, and the guide is activated, when the current main window is one of the two sync
        /// guides; otherwise false with no side effects.
        /// </summary>
        public bool IsSyncDiskLead()
        {
            if (Current.MainWindow is OpenSyncDisk || Current.MainWindow is OpenRalvaNiaSyncWindow)
            {
                Current.MainWindow.Activate();
                return true;
            }
            return false;
        }
    }
}
