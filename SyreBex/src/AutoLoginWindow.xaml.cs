/*
 * Hosts the browser-based automatic sign-in and finishes application start-up once sign-in
 * completes. The browser control's events feed view model commands, and the view model's requests
 * come back to the control or this window; the view model starts only after the browser reports it
 * is initialized. LoginClose ends the login, starts the tray icon and IPC server, checks SDK
 * signatures, launches sync on a first login, fetches the profile and picks the next window.
 * ShowErrorMessage shows a tray balloon instead and closes.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Model.ServiceModel.Others;
using SyreBex.Service;
using SyreBex.Service.Others;
using SyreBex.Service.Static;
using SyreBex.Service.SyncCommunicate;
using SyreBex.Utils.Helpers;
using SyreBex.ViewModel;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using SyreBex.Controls;

namespace SyreBex
{
    public partial class AutoLoginWindow : Window, ILoginClose,IAutoLoginOperation
    {
       
        public AutoLoginWindow()
        {
            this.Loaded += AutoLoginWindow_Loaded;
            InitializeComponent();
            // _viewModel is created by its field initializer, which runs before the constructor
            // body, so it is already set here.
            this.DataContext = _viewModel;
            autoLogin.WebBrowserInitialized += AutoLogin_WebBrowserInitialized;
            // The browser's events go to the view model's commands; its requests come back here.
            autoLogin.Navigated += (sender, e) => _viewModel.NavigatedCommand.Execute(e);
            autoLogin.Error += (sender, e) => _viewModel.NavigateErrorCommand.Execute(e);
            autoLogin.GetAuthCode += (sender, e) => _viewModel.GetAuthCodeCommand.Execute(e);
            _viewModel.AutoLoginRequest.Raised += (sender, e) => autoLogin.AutoLogin();
            _viewModel.AutoLoginOperationRequest.Raised += ViewModel_AutoLoginOperationRequest;
            _viewModel.CloseRequest.Raised += (sender, e) => LoginClose();
        }

        private void ViewModel_AutoLoginOperationRequest(object sender, InteractionRequestedEventArgs e)
        {
            // Only ShowErrorMessage requests are handled; the parameter is an object array whose
            // first item is the title and second the message.
            if (e.Context.Method == nameof(ShowErrorMessage))
            {
                object[] parameter = (object[])e.Context.Parameter;
                ShowErrorMessage(parameter[0] as string, parameter[1] as string);
            }
        }

        private void AutoLogin_WebBrowserInitialized()
        {
            // Invoke runs the log and the view model start on the window's dispatcher thread and
            // waits for them to finish.
            this.Dispatcher.Invoke(() =>
            {
                LogHelper.WriteNetLog("[Chrome] BrowserInitialized End.");
                _viewModel.LoadedLoginWindow();
            });
        }

        private AtuoLoginViewModel _viewModel = new AtuoLoginViewModel();


        public void LoginClose()
        {
            try
            {
                LoginOperation.Instance.LoginEnd();

                App.notificationWindow.LoadNotifyIcon();
                ShareData.IsMainwindow = true;
                GOpenUser userInfo;
                try
                {
                    // A failure to start the IPC server is written to the console only and does
                    // not stop the rest of start-up.
                    IPCServer.GetInstance().StartServe();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }

                // Verify SDK
                if (Environment.Is64BitProcess)
                {
                    // The SDK is initialized only in a 64-bit process when both DLLs beside the
                    // executable pass the signature check; ButlerLogin is set whenever both pass,
                    // even if SDK init fails.
                    var hSdk = VerifyDigitalSignatureHelper.VerifyDigitalSignature(AppDomain.CurrentDomain.BaseDirectory + "HWAccountOauthSdk.dll", false);
                    var hPm = VerifyDigitalSignatureHelper.VerifyDigitalSignature(AppDomain.CurrentDomain.BaseDirectory + "IPCMessage.dll", false);
                    if (!hPm || !hSdk)
                    {
                        LogHelper.WriteTraceLog("AutoLogin Can not By PCManager");
                    }
                    else
                    {
                        var retSDK = LoginBySDK.Instance.InitSDK();
                        if (retSDK == OauthErrorType.OK)
                        {
                            ShareData.PCManagerIsLogin = true;

                            // PCModel
                            string modelName = string.Empty;
                            var retDeviceName = HWAccountOauthSdk.GetDeviceName(ref modelName);
                            if (retDeviceName == OauthErrorType.OK)
                            {
                                // The device model is stored with a trailing dash, so a model name
                                // of M1 becomes M1-; on failure PCModel is left unchanged.
                                ShareData.PCModel = modelName + "-";
                                LogHelper.WriteTraceLog("Get PCModel : " + modelName);
                            }
                            else
                            {
                                LogHelper.WriteTraceLog("Get DeviceName Failed : " + retDeviceName);
                            }
                        }
                        else
                        {
                            LogHelper.WriteTraceLog("Init PCManager SDK Failed : " + retSDK);
                        }

                        ShareData.ButlerLogin = true;
                    }
                }
                
                // The sync executable is launched only on a first login with sync switched on; it
                // gets the sync folder as its argument, and the folder monitor is rooted there and
                // its timer started.
                if (ShareData.UserPropertiesShow.isFirstLogin == 1 && ShareData.UserPropertiesShow.IsSyncSwitchOpen)
                {
                    var path = AppDomain.CurrentDomain.BaseDirectory;
                    var syncPath = "";
                    syncPath = string.Format("{0}\\GalvorioSyncFile.exe", path);
                    try
                    {
                        // The launch is queued and runs later on the dispatcher, so the
                        // surrounding catch only covers queuing it.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            var di = new DirectoryInfo(syncPath);
                            var syncPathInfo = ShareData.UserPropertiesShow.SyncCloudFolder;
                            Process.Start(di.FullName, FileHelper.GetUtf8(syncPathInfo));
                            //首次登录，手动赋值,同步盘
                            MonitorHelper.Instance.SetSyncRoot(ShareData.UserPropertiesShow.SyncCloudFolder);
                            MonitorHelper.Instance.InitTimer();
                        }));
                    }
                    catch (Exception e)
                    {
                        LogHelper.WriteErrorLog(e.Message);
                    }
                }
                
                userInfo = UIDInterface.GetUserInfo(ShareData.UserInfo.AT);
                if (userInfo != null)
                {
                    // The head picture is taken only when its URL is a well-formed absolute URI,
                    // and the display name only when it is not null; otherwise the existing values
                    // stay.
                    if (Uri.IsWellFormedUriString(userInfo.headPictureURL, UriKind.Absolute))
                    {
                        ShareData.UserInfo.HeadImg = new Uri(userInfo.headPictureURL);
                    }
                    if (userInfo.displayName != null) ShareData.UserInfo.UserName = userInfo.displayName;
                }

                // A MainWindow is created when the first-login flag is anything but 0 or the OS
                // version check fails; otherwise the tray notification window becomes the
                // application's main window. The new MainWindow is not stored here.
                if (ShareData.UserPropertiesShow.isFirstLogin != 0 || !OSHelper.IsQualifiedOsVersion())
                {
                    var guideWindow = new MainWindow();
                }
                else
                {
                    Application.Current.MainWindow = App.notificationWindow;
                }

            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }

            Close();
        }

        /// <summary>
        /// Has an empty body, so agreement requests do nothing in this window.
        /// </summary>
        public void OpenAgreement(string title, string services)
        {
        }

        public void ShowErrorMessage(string title, string message)
        {
            Application.Current.MainWindow = App.notificationWindow;
            App.notificationWindow.ShowMessage(title, message, System.Windows.Forms.ToolTipIcon.None, 3000);
            App.autoLogin = null; //错误窗口时释放此变量(不释放变量会造托盘图标和退出按钮消失)
            Close();
        }

        private void AutoLoginWindow_Loaded(object sender, RoutedEventArgs e)
        {
            DispatcherHelper.InitDispatcher(Application.Current.Dispatcher);
            
            
        }

        
    }
}
