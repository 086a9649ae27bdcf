/*
 * Shows the uninstall window, bound to a shared InstallationViewModel. The window minimizes when
 * the view model raises MiniInstallWindowAction and refuses to close while UninstallProgressUI is
 * true. It can be dragged while the left mouse button is held. On load it picks a language from
 * the config file or the thread culture and switches to the English resource dictionary for
 * anything other than zh-CN. Closing the window shuts down its dispatcher.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Threading;
using System.IO;
using static InstallCloud.InstallationViewModel;
using SyreBex.Common.Enum;
using SyreBex.Utils.Helpers;

namespace InstallCloud
{
    /// <summary>
    /// UninstallCloudWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UninstallCloudWindow : Window
    {
        /// <summary>
        /// The shared view model: its UninstallProgressUI flag decides whether closing is allowed,
        /// and its MiniInstallWindowAction event minimizes this window.
        /// </summary>
        private InstallationViewModel viewModel;

        public UninstallCloudWindow(InstallationViewModel _viewModel)
        {
            viewModel = _viewModel;
            this.DataContext = viewModel;
            this.Loaded += (sender, e) =>
            {
                // The splash screen stays up until this window has loaded.
                WixBA.Model.Engine.CloseSplashScreen();
            };
            // InvokeShutdown ends this window's dispatcher loop, so closing the window also stops
            // the UI thread that runs it.
            this.Closed += (sender, e) => this.Dispatcher.InvokeShutdown();
            InitializeComponent();
            viewModel.MiniInstallWindowAction += ViewModel_BtnUninstallMiniWindowAction;
        }

        #region 窗口迷你化
        private void ViewModel_BtnUninstallMiniWindowAction()
        {
            this.WindowState = WindowState.Minimized;
        }
        #endregion

        private void StackPanel_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // WPF's DragMove only works while the left button is down, so the drag starts only on
            // a move with that button pressed.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                this.DragMove();
        }

        private void UninstallCloud_Closing(object sender, CancelEventArgs e)
        {
            // While the uninstall progress UI is showing, every close request is cancelled, so the
            // user cannot close the window partway through an uninstall.
            if (viewModel.UninstallProgressUI)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 卸载界面Loaded
        /// </summary>
        private void UninstallCloud_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ResourceDictionary langRdCN = Application.LoadComponent(new Uri(@"/RalvaNia.Language;component/zh-CN.xaml", UriKind.Relative)) as ResourceDictionary;
                ResourceDictionary langRdUS = Application.LoadComponent(new Uri(@"/RalvaNia.Language;component/en-US.xaml", UriKind.Relative)) as ResourceDictionary;

                // 获取语言
                string lang;
                // Language is chosen in this order: the Language key of the Setting section in the
                // config file, if it is exactly zh-CN or en-US; otherwise the current thread's
                // culture name. For example, a config value of fr-FR falls back to the culture
                // name.
                if (File.Exists(AppService.GetInstance().GetConfigPath()))
                {
                    lang = new IniFileHelper(AppService.GetInstance().GetConfigPath()).IniReadValue("Setting", "Language");
                    if (!lang.Equals("zh-CN") && !lang.Equals("en-US"))
                    {
                        lang = Thread.CurrentThread.CurrentCulture.Name;
                    }
                }
                else
                {
                    lang = Thread.CurrentThread.CurrentCulture.Name;
                }

                // 资源合并
                if (lang != "zh-CN")
                {
                    this.Resources.MergedDictionaries.Remove(langRdCN);
                    this.Resources.MergedDictionaries.Add(langRdUS);
                }
            }
            catch (Exception ex)
            {
                // A failure is only logged, and the window keeps whichever dictionaries it already
                // had.
                WixBA.Model.Error("InstallCloudFailed_Loaded：exception," + ex.Message);
            }
        }
    }
}
