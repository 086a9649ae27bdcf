using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;
using System.Windows;
using System.Windows.Threading;

namespace InstallCloud
{
    /// <summary>
    /// 安装程序入口：Burn 加载的 BootstrapperApplication
    /// BootstrapperCore creates it (the assembly's BootstrapperApplication attribute) and runs Run
    /// on its own STA thread "UIThread". Burn answers Detect, Plan and Apply on the engine's
    /// thread; the windows and the view model's UI work live on this thread's dispatcher, whose
    /// end quits the engine with Model.Result.
    /// </summary>
    public class WixBA : BootstrapperApplication
    {
        /// <summary>
        /// 引擎变量与结果
        /// </summary>
        public static Model Model { get; private set; }

        /// <summary>
        /// 界面线程的调度器
        /// </summary>
        public static Dispatcher Dispatcher { get; private set; }

        protected override void Run()
        {
            Model = new Model(this);
            Dispatcher = Dispatcher.CurrentDispatcher;
            Model.Info("WixBA.Run: action " + Command.Action + ", display " + Command.Display + ", command line '" + Command.CommandLine + "'");
            try
            {
                InstallationViewModel viewModel = new InstallationViewModel();
                // Detection ends before the window is made: in its silent modes MainWindow's
                // constructor starts the install at once.
                Engine.Detect();
                viewModel.WaitForDetect();
                if (Command.Display == Display.Full)
                {
                    ShowView(viewModel);
                }
                else
                {
                    // Quiet and passive runs have no window: the view model carries out the action
                    // by itself and ends the dispatcher when it is done.
                    Engine.CloseSplashScreen();
                    if (Command.Action == LaunchAction.Uninstall)
                    {
                        viewModel.StartUninstallCloud();
                    }
                    else
                    {
                        viewModel.StartInstallCloud();
                    }
                }
                // A window closed in its constructor has already ended the dispatcher.
                if (!Dispatcher.HasShutdownStarted)
                {
                    Dispatcher.Run();
                }
                viewModel.WaitForApply();
            }
            catch (Exception ex)
            {
                Model.Error("WixBA.Run: " + ex.GetType() + "," + ex.Message);
                if (Model.Result == 0)
                {
                    Model.Result = -1;
                }
            }
            Engine.Quit(Model.Result);
        }

        /// <summary>
        /// Install (and repair) shows MainWindow; uninstall shows UninstallCloudWindow, which starts
        /// removing at once. Errors go to MainWindow.ShowInstallTip, or to InstallCloudFailedWindow
        /// over the uninstall window; its cover button confirms an install over what is there.
        /// </summary>
        private static void ShowView(InstallationViewModel viewModel)
        {
            if (Model.Command.Action == LaunchAction.Uninstall)
            {
                UninstallCloudWindow view = new UninstallCloudWindow(viewModel);
                viewModel.InstallTipAction += (errType, errorCode) =>
                {
                    InstallCloudFailedWindow failedWindow = new InstallCloudFailedWindow(errType, errorCode);
                    failedWindow.Owner = view;
                    failedWindow.ShowDialog();
                };
                view.Show();
                viewModel.StartUninstallCloud();
            }
            else
            {
                // In the silent modes of InstallConfig the constructor hides the window and starts
                // the install; some of them close it, which the install in progress refuses.
                MainWindow view = new MainWindow(viewModel);
                viewModel.InstallTipAction += view.ShowInstallTip;
                viewModel.CoverInstallTipAction += errType =>
                {
                    bool cover = false;
                    InstallCloudFailedWindow failedWindow = new InstallCloudFailedWindow(errType, 0);
                    failedWindow.Owner = view;
                    failedWindow.SetCoverAction(() => cover = true);
                    failedWindow.ShowDialog();
                    return cover;
                };
                viewModel.ShowPendingTip();
                if (view.Visibility != Visibility.Hidden)
                {
                    view.Show();
                }
                else
                {
                    // A hidden window never loads, and its Loaded is what closes the splash screen.
                    Model.Engine.CloseSplashScreen();
                }
            }
        }

        /// <summary>
        /// Ends the dispatcher after the work already queued on it; Run then quits the engine.
        /// </summary>
        public static void Exit()
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => Dispatcher.InvokeShutdown()));
        }
    }
}
