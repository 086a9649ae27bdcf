using SyreBex.Utils.Helpers;
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace InstallCloud
{
    /// <summary>
    /// InstallCloudFailedWindow.xaml 的交互逻辑
    /// </summary>
    public partial class InstallCloudFailedWindow : Window
    {
        public InstallCloudFailedViewModel viewModel;
        public InstallCloudFailedWindow(InstallErrorType errType, int errorCode)
        {
            InitializeComponent();
            InstallCloudFailedWindow_Loaded();
            viewModel = new InstallCloudFailedViewModel();
            viewModel.CoverAction += ViewModel_CloseInstallSuccessCloseAction;
            viewModel.CloseInstallFailedWindowAction += ViewModel_CloseInstallFailedCloseAction;
            // FindResource throws if the key is missing; this call is outside any try block, so a
            // missing key fails construction.
            viewModel.BtnInstallCoverText = this.FindResource("Install_CoverTip") as string;
            this.DataContext = viewModel;
            SetErrorMsg(errType, errorCode);
        }

        /// <summary>
        /// Despite the name, this runs from the constructor, not the Loaded event.
        /// </summary>
        private void InstallCloudFailedWindow_Loaded()
        {
            try
            {
                ResourceDictionary dict_CN = Application.LoadComponent(new Uri("/RalvaNia.Language;component/zh-CN.xaml", UriKind.Relative)) as ResourceDictionary;
                ResourceDictionary dict_EN = Application.LoadComponent(new Uri("/RalvaNia.Language;component/en-US.xaml", UriKind.Relative)) as ResourceDictionary;

                string currLang;
                if (File.Exists(AppService.GetInstance().GetConfigPath()))
                {
                    IniFileHelper helper = new IniFileHelper(AppService.GetInstance().GetConfigPath());
                    currLang = helper.IniReadValue("Setting", "Language");
                    // Only zh-CN and en-US are accepted from the config file; any other value,
                    // including an empty one, falls back to the thread culture.
                    if (!currLang.Equals("zh-CN") && !currLang.Equals("en-US"))
                    {
                        currLang = Thread.CurrentThread.CurrentCulture.Name;
                    }
                }
                else
                {
                    currLang = Thread.CurrentThread.CurrentCulture.Name;
                }
                // Every culture other than exactly zh-CN gets English, e.g. zh-TW or en-GB both
                // end up on en-US.
                if (currLang != "zh-CN")
                {
                    Resources.MergedDictionaries.Remove(dict_CN);
                    Resources.MergedDictionaries.Add(dict_EN);
                }
            }
            catch (Exception e)
            {
                WixBA.Model.Error("InstallCloudFailed_Loaded：exception," + e.Message);
            }
        }


        /// <summary>
        /// Handlers added here run after the window's own handler, which has already closed the
        /// window.
        /// </summary>
        public void SetCoverAction(Action coverAction)
        {
            viewModel.CoverAction += coverAction;
        }

        public void SetCancelCloseAction(Action noAction)
        {
            viewModel.CloseInstallFailedWindowAction += noAction;
        }

        private void ViewModel_CloseInstallFailedCloseAction()
        {
            Close();
        }

        private void ViewModel_CloseInstallSuccessCloseAction()
        {
            DialogResult = true;

            Close();
        }

        private void StackPanel_MouseMove(object sender, MouseEventArgs e)
        {

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// 设置错误信息
        /// </summary>
        /// <param name="errorType"></param>
        /// <param name="errorCode"></param>
        public void SetErrorMsg(InstallErrorType errorType, int errorCode = 0)
        {
            try
            {
                viewModel.SetErrorMsg(errorType, errorCode, key => this.FindResource(key) as string);
            }
            catch (Exception e)
            {
                WixBA.Model.Error("InstallCloudFailedWindow：exception," + e.Message);
            }
        }
    }
}
