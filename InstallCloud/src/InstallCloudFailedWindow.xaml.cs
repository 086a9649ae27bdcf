/*
 * Builds and runs the modal dialog that explains an install or uninstall failure. The constructor
 * first picks the language dictionary and then creates the view model. It wires the view model's
 * two events to closing the window and fills in the message through SetErrorMsg. SetErrorMsg maps
 * the error type and numeric code to resource keys and to which buttons are visible. Choosing
 * cover closes the dialog with DialogResult true, while every other button closes it without
 * setting a result. Callers can attach their own handlers through SetCoverAction and
 * SetCancelCloseAction.
 */
using SyreBex.Common.Enum;
using SyreBex.Utils.Helpers;
using InstallCloud.Utils;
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
            // The language must be chosen before any FindResource call below. Otherwise the cover
            // button text and the messages would be read from the dictionaries the XAML already
            // merged.
            InstallCloudFailedWindow_Loaded();
            viewModel = new InstallCloudFailedViewModel();
            // The window's own handlers are subscribed here, before any caller can add one, so on
            // a button press they run first.
            viewModel.CoverAction += ViewModel_CloseInstallSuccessCloseAction;
            viewModel.CloseInstallFailedWindowAction += ViewModel_CloseInstallFailedCloseAction;
            viewModel.BtnInstallCoverText = this.FindResource("Install_CoverTip") as string;
            this.DataContext = viewModel;
            SetErrorMsg(errType, errorCode);
        }

        private void InstallCloudFailedWindow_Loaded()
        {
            try
            {
                ResourceDictionary dict_CN = Application.LoadComponent(new Uri("/RalvaNia.Language;component/zh-CN.xaml", UriKind.Relative)) as ResourceDictionary;
                ResourceDictionary dict_EN = Application.LoadComponent(new Uri("/RalvaNia.Language;component/en-US.xaml", UriKind.Relative)) as ResourceDictionary;

                string currLang;
                // The language comes from the Setting/Language entry of the config file when the
                // file exists and the entry is exactly zh-CN or en-US. Any other value, or a
                // missing file, falls back to the current thread culture name.
                if (File.Exists(AppService.GetInstance().GetConfigPath()))
                {
                    IniFileHelper helper = new IniFileHelper(AppService.GetInstance().GetConfigPath());
                    currLang = helper.IniReadValue("Setting", "Language");
                    if (!currLang.Equals("zh-CN") && !currLang.Equals("en-US"))
                    {
                        currLang = Thread.CurrentThread.CurrentCulture.Name;
                    }
                }
                else
                {
                    currLang = Thread.CurrentThread.CurrentCulture.Name;
                }
                // Every language other than zh-CN gets English. The English dictionary is appended
                // last, and WPF resolves duplicate keys from the last merged dictionary, so its
                // strings take precedence.
                if (currLang != "zh-CN")
                {
                    Resources.MergedDictionaries.Remove(dict_CN);
                    Resources.MergedDictionaries.Add(dict_EN);
                }
            }
            catch (Exception e)
            {
                // A failure here is only logged, and the window keeps its default dictionaries.
                WixBA.Model.Error("InstallCloudFailed_Loaded：exception," + e.Message);
            }
        }


        public void SetCoverAction(Action coverAction)
        {
            // Handlers added here run after the window's own handler, so by then DialogResult is
            // set and Close has been called.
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
            // Setting DialogResult makes ShowDialog return true to the caller; the close path
            // leaves it unset.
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
                // These keys are the fallback for any error type not listed in the switch.
                string errorMsg = "Install_Failed_Error";
                string errorTitle = "Install_Failed_Warning";
                // Default button layout shows only the finished button. Just MajorGrade (cover
                // plus cancel) and Repair (cover only) change it.
                viewModel.CoverInstallBtnVisibility = false;
                viewModel.OnlyFinishedInstallBtnVisibility = true;
                switch (errorType)
                {
                    case InstallErrorType.PathInvalid:
                        errorMsg = "Install_Path_Error";
                        errorTitle = "Prompt_Title";
                        break;
                    case InstallErrorType.SpaceNotEnough:
                        errorMsg = "Install_Space_Error";
                        errorTitle = "Prompt_Title";
                        break;
                    case InstallErrorType.DownGrade:
                        errorMsg = "Install_Msg_Downgrade";
                        errorTitle = "Install_Error_Downgrade";
                        break;
                    case InstallErrorType.LowVerison:
                        errorMsg = "Install_Msg_LowVersion";
                        errorTitle = "Prompt_Title";
                        break;
                    case InstallErrorType.UnKnownUninstall:
                        errorMsg = "Uninstall_Failed_Error";
                        errorTitle = "Uninstall_Failed_Warning";
                        break;
                    case InstallErrorType.MajorGrade:
                        errorMsg = "Install_Msg_CoverInstall";
                        errorTitle = "Prompt_Title";
                        viewModel.CoverInstallBtnVisibility = true;
                        viewModel.ShowCoverInstallCancelBtnVisibility = true;
                        viewModel.OnlyFinishedInstallBtnVisibility = false;
                        break;
                    case InstallErrorType.Repair:
                        errorMsg = "Install_Repair";
                        errorTitle = "Prompt_Title";
                        viewModel.CoverInstallBtnVisibility = true;
                        viewModel.ShowCoverInstallCancelBtnVisibility = false;
                        viewModel.OnlyFinishedInstallBtnVisibility = false;
                        break;
                    case InstallErrorType.PlatformError:
                        errorMsg = "Install_PlatformError";
                        errorTitle = "Prompt_Title";
                        break;
                    case InstallErrorType.NoSomePlatformError:
                        errorMsg = "Install_NoSomePlatformError";
                        errorTitle = "Prompt_Title";
                        break;
                    case InstallErrorType.PathDisable:
                        errorMsg = "Install_Path_Disable";
                        errorTitle = "Prompt_Title";
                        break;
                }

                // These codes replace the type's message with a restart prompt, using the
                // uninstall variant for UnKnownUninstall. They also reset errorCode to 0, so no
                // Windows error line is added below.
                switch (errorCode)
                {
                    case 656:
                    case 1303:
                    case 1641:
                    case 3010:
                    case 350:
                        errorMsg = "Install_RestartOS_Error";
                        if(errorType ==  InstallErrorType.UnKnownUninstall)
                        {
                            errorMsg = "UnInstall_RestartOS_Error";
                        }
                        errorCode = 0;
                        break;
                    default:
                        break;
                }
                viewModel.Install_Tip_Warning = this.FindResource(errorTitle) as string;
                viewModel.Install_Tip_Msg = this.FindResource(errorMsg) as string;
                // PlatformError and NoSomePlatformError reformat the message with the code (twice
                // and once respectively) and never set the Windows error line. Other types get
                // that separate line only when the code is nonzero.
                if (errorType == InstallErrorType.PlatformError)
                {
                    viewModel.Install_Tip_Msg = string.Format(this.FindResource(errorMsg) as string, errorCode, errorCode);
                }
                else if (errorType == InstallErrorType.NoSomePlatformError)
                {
                    viewModel.Install_Tip_Msg = string.Format(this.FindResource(errorMsg) as string, errorCode);
                }
                else if (errorCode != 0)
                {
                    // The code is shown in hexadecimal, so 255 becomes FF, and the same text is
                    // written to the business log.
                    string msg = string.Format(this.FindResource("Install_Windows_ErrorMsg") as string, errorCode.ToString("X"));
                    viewModel.Install_Windows_ErrorMsg = msg;
                    LogUtils.WriteBiLog( UpLogType.LogOfErrorMessage, msg);
                }
            }
            catch (Exception e)
            {
                // Any exception, such as a format string whose placeholders don't match, is logged
                // and leaves the dialog with whatever was set so far.
                WixBA.Model.Error("InstallCloudFailedWindow：exception," + e.Message);
            }
        }
    }
}
