/*
 * Login window built around an embedded browser control. The browser's events are forwarded to
 * view model commands, and the view model's refresh and close requests come back as calls on the
 * control or on LoginClose. After sign-in, LoginClose ends the login and starts the IPC server. It
 * then takes one of two paths. On a first login with a qualified OS, it shows an
 * AutomaticLoginWindow dialog unless auto-login applies, then opens OpenSyncDisk. Otherwise it
 * opens MainWindow. If this window closes while it is still the application's main window, or
 * there is none, the process exits. The window also acts as the AppManager's IUpgrade handler and
 * as a popup creator.
 */
using SyreBex.Common.Enum;
using SyreBex.Controls;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Model.UpdateModels;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Service.Static;
using SyreBex.Service.SyncCommunicate;
using SyreBex.ViewModel;
using SyreBex.WebBrowser;
using SyreBex.Update;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SyreBex.Common.EventParameter;
using SyreBex.Common.Mvvm;
using SyreBex.Utils.Helpers;
using XamlAnimatedGif;
using CefSharp.WinForms;

namespace SyreBex
{
    /// <summary>
    /// NewLoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NewLoginWindow : BaseWindow, ILogin, ILoginClose, IClosed, IPopupOperate,IUpgrade
    {
        private LoginWindowViewModel _viewModel;
        private Window _popup;
        UpdateReminderWindow updateReminderWindow = null;
        LoadingBoxWindow loadingBoxWindow;
        public NewLoginWindow()
        {
            // InitializeComponent runs first because the handlers below attach to the login
            // control it creates.
            InitializeComponent();
            this._viewModel = new LoginWindowViewModel();
            DataContext = this._viewModel;

            // Messenger callbacks: the exit command hides the tray icon, and a language change
            // reloads the page in the user's language.
            Messenger.Instance().Register("ExitSetCommand", this.ApplicationExitSet);
            Messenger.Instance().Register("LoginWindowChangeLanguageCommand", this.LoadLanguage);
            Closed += NewLoginWindow_Closed;
            Loaded += NewLoginWindow_Loaded;
            login.WebBrowserInitialized += Login_BrowserInitialized;
            // The browser's events go to the view model's commands; its requests come back here.
            login.Navigating += (sender, e) => _viewModel.NavigatingCommand.Execute(e);
            login.Navigated += (sender, e) => _viewModel.NavigatedCommand.Execute(e);
            login.Error += (sender, e) => _viewModel.NavigateErrorCommand.Execute(e);
            login.GetAuthCode += (sender, e) => _viewModel.GetAuthCodeCommand.Execute(e);
            login.NavigateToWindow += Login_NavigateToWindow;
            // The request parameter is an object[] whose first item is the URL; "as string" passes
            // null if that item is not a string.
            _viewModel.RefreshRequest.Raised += (sender, e) => login.Refresh(((object[])e.Context.Parameter)[0] as string);
            _viewModel.CloseRequest.Raised += (sender, e) => LoginClose();
            // Makes this window the IUpgrade object held by AppManager.
            AppManager.Instance.Upgrade = this;
        }

        /// <summary>
        /// A third-party sign-in opens in its own window; when it signs in, this window finishes the
        /// login.
        /// </summary>
        private void Login_NavigateToWindow(object sender, NavigateToWindowEventArgs e)
        {
            if (CreateThirdPartLoiginWindow(e.Url).ShowDialog() == true)
            {
                LoginClose();
            }
        }

        /// <summary>
        /// Retry after an error: the view model shows the wait panel, the page loads again.
        /// </summary>
        private void BtnRefresh_Click(object sender, RoutedEventArgs e)
        {
            login.ReloadUrl();
        }

        private void Login_BrowserInitialized()
        {
            // Invoke runs the body on this window's UI thread and waits for it to finish, so the
            // view model is only touched there.
            this.Dispatcher.Invoke(()=> {
                LogHelper.WriteNetLog("[Chrome] BrowserInitialized End.");
                _viewModel.LoadedLoginWindow();
            });

        }

        private void NewLoginWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Registering as main window is what lets ClosedWindow tell an unfinished login apart
            // from a handoff.
            App.Current.MainWindow = this;
            DispatcherHelper.InitDispatcher(Application.Current.Dispatcher);
        }

        private void NewLoginWindow_Closed(object sender, EventArgs e)
        {
            // The browser control is disposed before deciding whether to end the process.
            login.Dispose();
            ClosedWindow();
        }

        public void ClosedWindow()
        {
            // The process exits only if no other window has taken over as main window. LoginClose
            // sets a new main window before calling Close, so closing after a successful login
            // does not exit.
            if (Application.Current.MainWindow == null || Application.Current.MainWindow.GetType() == typeof(NewLoginWindow))
            {
                OperationLogManger.Instance.OperateLog(OperateSpecialEventType.ExitApplication, OperateType.Click, 1, null, "Login", null, 0f, 0f, 0L, true);
                App.HideNotifyIcon(false);
                Environment.Exit(0);
            }
        }

        public Window CreateThirdPartLoiginWindow(string url)
        {
            ThirdPartLoginWindow thirdPartLoginWindow = new ThirdPartLoginWindow();
            thirdPartLoginWindow.Owner= this;
            (thirdPartLoginWindow.DataContext as ThirdPartLoginViewModel).Model.Url = url;
            return thirdPartLoginWindow;
        }

        public void LoginClose()
        {
            LoginOperation.Instance.LoginEnd();
            ShareData.IsMainwindow = true;
            // A failure to start the IPC server is only written to the console; the login carries
            // on.
            try
            {
                IPCServer.GetInstance().StartServe();
            }
            catch (Exception exp)
            {
                Console.WriteLine(exp);
            }
            if (ShareData.UserPropertiesShow.isFirstLogin == 0 && OSHelper.IsQualifiedOsVersion())
            {
                AutomaticLoginWindow mainWindow = new AutomaticLoginWindow();
                // The new window is set as main window before this window closes, so ClosedWindow
                // does not end the process.
                Application.Current.MainWindow = mainWindow;
                
                this.Close();

                
                bool isAutoLogin = false;
                // A null IsAutoLogin counts as false, so the AutomaticLoginWindow is shown.
                // ShowDialog blocks until it closes, and only then does the sync window open.
                if(login.IsAutoLogin.HasValue)
                {
                    isAutoLogin = login.IsAutoLogin.Value;
                }
                if(!isAutoLogin)
                {
                    mainWindow.ShowInTaskbar = true;
                    mainWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                    mainWindow.Topmost = true;
                    mainWindow.ShowDialog();
                }
                
                OpenSyncDisk syncDiskWindow = new OpenSyncDisk();
                syncDiskWindow.Show();
                syncDiskWindow.ShowInTaskbar = true;
                Application.Current.MainWindow = syncDiskWindow;
                syncDiskWindow.Activate();
                // Setting Topmost on and then off brings the window to the front without keeping
                // it above other windows.
                syncDiskWindow.Topmost = true;
                syncDiskWindow.Topmost = false;
                LogHelper.WriteEndTraceLog(ModuleType.Basic, UpLogType.View, this.GetType().Name, "Open SyncDisk");
            }
            else
            {
                // The main window is shown and registered before this window closes, for the same
                // exit check.
                MainWindow mainWindow = new MainWindow();
                mainWindow.Show();
                Application.Current.MainWindow = mainWindow;
                LogHelper.WriteEndTraceLog(ModuleType.Basic, UpLogType.View, this.GetType().Name, "LoginClose");
                this.Close();
            }
        }
        private void ApplicationExitSet()
        {
            App.HideNotifyIcon(false);
        }
        private void TheWnd_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Refuses every drag-and-drop over the window.
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }
        /// <summary>
        /// Does nothing when no URL is loaded or the query has no "lang". Otherwise it compares the
        /// lang value with the user's language, ignoring case. For example, lang=en-us with the
        /// user language zh-CN becomes lang=zh-cn through String.Replace, and the page is
        /// refreshed. The app's language resources are reloaded whenever lang is present, even if
        /// it already matches.
        /// </summary>
        private void LoadLanguage()
        {
            string hwCloudUrl = login.Url;

            if(string.IsNullOrEmpty(hwCloudUrl))
                return;

            Uri uri = new Uri(hwCloudUrl);
            string query = uri.Query;
            if (query.Contains("lang"))
            {
                string curLanguage = NetHelper.GetQueryString(query)["lang"];
                if (curLanguage.ToLower() != ShareData.UserPropertiesShow.Language.ToLower())
                {
                    string changeLanguageUrl = hwCloudUrl.Replace(curLanguage, ShareData.UserPropertiesShow.Language.ToLower());
                    login.Refresh(changeLanguageUrl);
                }
                App.LoadLanguage(ShareData.UserPropertiesShow.Language);
            }
        }


        #region 版本更新处理
        /// <summary>
        /// The tray icon is hidden and this window collapsed while the agreement dialog is the
        /// topmost main window. Only a true dialog result makes this window visible again, sets it
        /// as main window and brings the tray icon back.
        /// </summary>
        public void OpenAgreement(string title, string services)
        {
            App.HideNotifyIcon(false);
            AgreementUpdateWindow agreementUpdateWindow = new AgreementUpdateWindow(title,services);
            agreementUpdateWindow.Topmost = true;
            App.Current.MainWindow = agreementUpdateWindow;
            this.Visibility = Visibility.Collapsed;
            var dialogNullable = agreementUpdateWindow.ShowDialog(); 
            if(dialogNullable.HasValue && dialogNullable.Value)
            {
                this.Visibility = Visibility.Visible;
                App.Current.MainWindow = this;
                App.HideNotifyIcon(true);
            }
        }

        #endregion
        /// <summary>
        /// 创建弹出界面
        /// </summary>
        /// <param name="popupType"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public Window CreatePopup(SyreBex.Common.Enum.PopupType.PopupEnum popupType, params object[] param)
        {
            SyreBex.Common.Enum.PopupType.PopupEnum type = popupType;
            // Only AccountErrorPopup has a case. It shows an error box with the Account_Error text
            // and a Button_Confirm button, both taken from resources. Any other type goes straight
            // to the return.
            switch (type)
            {
                case SyreBex.Common.Enum.PopupType.PopupEnum.AccountErrorPopup:
                    SyreBex.Controls.MessageBoxHelper.MessageError(this
                                                                      , this.FindResource("Account_Error").ToString()
                                                                      , this.FindResource("Button_Confirm").ToString()
                                                                     );
                    break;
            }
            return _popup;
        }
        /// <summary>
        /// 关闭弹出界面
        /// </summary>
        public void ClosePopup()
        {
            // The null-conditional call means nothing happens when there is no popup.
            _popup?.Close();
        }

        #region 版本更新升级相关方法

        public void ShowUpdateReminderWindow(UpdateParameterModel updateParameterModel)
        {

        }

        public void ShowUpdateDownLoadWindow(UpdateParameterModel updateParameterModel) { }

        /// <summary>
        /// 获取主界面状态
        /// </summary>
        /// <returns></returns>
        public bool GetMainWindowState()
        {
            return false;
        }

        #endregion
    }
}
