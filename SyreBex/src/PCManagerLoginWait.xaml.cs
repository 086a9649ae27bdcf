/*
 * Serves as the application's main window while login waits, passing the Loaded event to its view
 * model and reacting to two view-model requests: one finishes login and opens the next window, the
 * other only closes. When the window closes while it is still the main window (or no main window
 * is set), the quit is logged, the tray icon is hidden and the process exits. LoginClose avoids
 * that exit by making the next window the main window before calling Close.
 */
using System;
using System.Windows;
using SyreBex.Common;
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Controls;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Service.OperationLog;
using SyreBex.Service.Static;
using SyreBex.Service.SyncCommunicate;
using SyreBex.Utils.Helpers;
using SyreBex.ViewModel;
using SyreBex.ViewModel.Login;

namespace SyreBex
{
    /// <summary>
    /// PCManagerLoginWait.xaml 的交互逻辑
    /// </summary>
    public partial class PCManagerLoginWait : BaseWindow, ILoginClose,IClosed
    {
        private PCManagerLoginWaitViewModel _viewModel;

        public PCManagerLoginWait()
        {
            InitializeComponent();
            // The view model is created before DataContext is set and before its request events
            // are subscribed, so its LoadedCommand runs only once the window has loaded.
            _viewModel = new PCManagerLoginWaitViewModel();
            DataContext = _viewModel;
            Loaded += (sender, e) => _viewModel.LoadedCommand.Execute(null);
            _viewModel.CloseRequest.Raised += (sender, e) => LoginClose();
            _viewModel.ClosedRequest.Raised += (sender, e) => Close();
            Closed += (sender, e) => ClosedWindow();

            Application.Current.MainWindow = this;
            Application.Current.MainWindow = this;
        }
        /// <summary>
        /// 界面关闭的务区
        /// </summary>
        public void  ClosedWindow()
        {
            //登录到主页
            if (Application.Current.MainWindow == null
                || Application.Current.MainWindow.GetType() == typeof(PCManagerLoginWait))
            {
                OperationLogManger.Instance.OperateLog<OperateSpecialEventType>(OperateSpecialEventType.QuitLoginPage,
                    OperateType.Single, 1, null, "Login", null, 0.0f, 0.0f, 0, true);

                App.HideNotifyIcon(false);
                //关闭验证码窗口，退出程序
                Environment.Exit(0);
            }
        }

        public void LoginClose()
        {
            LoginOperation.Instance.LoginEnd();
                 

            ShareData.IsMainwindow = true;
            // The IPC server start is wrapped so that a failure is only written to the console and
            // login still goes on to the next window.
            try
            {
                IPCServer.GetInstance().StartServe();
             
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            //如果是首次登陆，且满足启动syncdisk的条件，则启动syncdisk
            if (ShareData.UserPropertiesShow.isFirstLogin == 0 && OSHelper.IsQualifiedOsVersion())
            {
                // A first-login flag of 0 on a qualifying OS version routes to the sync disk
                // window instead of the main window; in both branches the new window becomes main
                // before Close, so ClosedWindow does not exit.
                OpenSyncDisk window = new OpenSyncDisk();
                window.Show();
                window.ShowInTaskbar = true;
                Application.Current.MainWindow = window;
                window.Activate();
                //解决不显示界面置顶问题
                window.Topmost = true;
                window.Topmost = false;
                
                LogHelper.WriteEndTraceLog(ModuleType.UserInterface, UpLogType.SystemLog, GetType().Name,
                    "Open SyncDisk");
                Close();
            }
            else
            {
                var mainWindow = new MainWindow();
                mainWindow.Show();
                Application.Current.MainWindow = mainWindow;
                LogHelper.WriteEndTraceLog(ModuleType.UserInterface, UpLogType.SystemLog, GetType().Name,
                    "LoginClose"); 
                Close();
            }
        }

	    public void OpenAgreement(string title, string services)
	    {
		    //do nothing
	    }
    }
}
