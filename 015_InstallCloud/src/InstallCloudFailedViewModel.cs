using InstallCloud.Utils;
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using System;

namespace InstallCloud
{
    /// <summary>
    /// Backs the install-failure dialog; the three button flags decide which of cover/cancel/OK
    /// buttons the dialog shows.
    /// </summary>
    public class InstallCloudFailedViewModel : BindableBase
    {
        private string _installTipWarning = "";
        /// <summary>
        /// The first three text properties raise change notification by hand only when the value
        /// differs; the rest use SetProperty.
        /// </summary>
        public string Install_Tip_Warning { get => _installTipWarning; set { if ( _installTipWarning != value) { _installTipWarning = value; OnPropertyChanged(nameof(Install_Tip_Warning)); } } }

        private string _installTipMsg = "";
        public string Install_Tip_Msg { get => _installTipMsg; set { if (_installTipMsg != value) { _installTipMsg = value; OnPropertyChanged(nameof(Install_Tip_Msg)); } } }

        private string _installWindowsErrorMsg = "";
        public string Install_Windows_ErrorMsg { get => _installWindowsErrorMsg; set { if (_installWindowsErrorMsg != value) { _installWindowsErrorMsg = value; OnPropertyChanged(nameof(Install_Windows_ErrorMsg)); } } }

        private bool _coverInstallBtnVisibility = false;
        public bool CoverInstallBtnVisibility { get => _coverInstallBtnVisibility; set => SetProperty(ref _coverInstallBtnVisibility, value); }

        private bool _showCoverInstallCancelBtnVisibility = false;
        public bool ShowCoverInstallCancelBtnVisibility { get => _showCoverInstallCancelBtnVisibility; set => SetProperty(ref _showCoverInstallCancelBtnVisibility, value); }

        private bool _onlyFinishedInstallBtnVisibility = false;
        public bool OnlyFinishedInstallBtnVisibility { get => _onlyFinishedInstallBtnVisibility; set => SetProperty(ref _onlyFinishedInstallBtnVisibility, value); }

        private string _btnInstallCoverText = "";
        public string BtnInstallCoverText { get => _btnInstallCoverText; set => SetProperty(ref _btnInstallCoverText, value); }

        public RelayCommand BtnInstallFailedCloseCommand { get; set; }
        public RelayCommand BtnInstallCoverCommand { get; set; }
        public RelayCommand BtnInstallCancelCommand { get; set; }
        public RelayCommand BtnInstallFinishedCommand { get; set; }

        public event Action CloseInstallFailedWindowAction;
        public event Action CoverAction;

        /// <summary>
        /// Cancel, OK and the title-bar close all route to the same close event, so the dialog
        /// cannot tell which of them was pressed.
        /// </summary>
        public InstallCloudFailedViewModel()
        {
            BtnInstallFailedCloseCommand = new RelayCommand(BtnInstallClose);
            BtnInstallCoverCommand = new RelayCommand(BtnInstallCover);

            BtnInstallCancelCommand = new RelayCommand(BtnInstallClose);
            BtnInstallFinishedCommand = new RelayCommand(BtnInstallClose);
        }

        /// <summary>
        /// 设置错误信息
        /// </summary>
        /// <param name="errorType"></param>
        /// <param name="errorCode"></param>
        /// <param name="findResource">the dialog's language dictionary lookup</param>
        public void SetErrorMsg(InstallErrorType errorType, int errorCode, Func<string, string> findResource)
        {
            // Defaults give a generic failure with only the OK button; only MajorGrade and Repair
            // switch to the cover button.
            string errorMsg = "Install_Failed_Error";
            string errorTitle = "Install_Failed_Warning";
            CoverInstallBtnVisibility = false;
            OnlyFinishedInstallBtnVisibility = true;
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
                    CoverInstallBtnVisibility = true;
                    ShowCoverInstallCancelBtnVisibility = true;
                    OnlyFinishedInstallBtnVisibility = false;
                    break;
                case InstallErrorType.Repair:
                    errorMsg = "Install_Repair";
                    errorTitle = "Prompt_Title";
                    CoverInstallBtnVisibility = true;
                    ShowCoverInstallCancelBtnVisibility = false;
                    OnlyFinishedInstallBtnVisibility = false;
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

            // These codes map to a restart-required message; errorCode is zeroed so no hex
            // Windows error line is added.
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
            Install_Tip_Warning = findResource(errorTitle);
            Install_Tip_Msg = findResource(errorMsg);
            // PlatformError and NoSomePlatformError put the code into the main message
            // instead; their format strings must take the numeric code as argument 0.
            if (errorType == InstallErrorType.PlatformError)
            {
                Install_Tip_Msg = string.Format(findResource(errorMsg), errorCode, errorCode);
            }
            else if (errorType == InstallErrorType.NoSomePlatformError)
            {
                Install_Tip_Msg = string.Format(findResource(errorMsg), errorCode);
            }
            else if (errorCode != 0)
            {
                // Other nonzero codes are shown in hex, e.g. 1603 becomes "643", and also sent
                // to the BI log.
                string msg = string.Format(findResource("Install_Windows_ErrorMsg"), errorCode.ToString("X"));
                Install_Windows_ErrorMsg = msg;
                LogUtils.WriteBiLog( UpLogType.LogOfErrorMessage, msg);
            }
        }

        /// <summary>
        /// Cover is the only path that confirms; the window turns it into a true dialog result.
        /// </summary>
        private void BtnInstallCover()
        {
            CoverAction?.Invoke();
        }

        private void BtnInstallClose()
        {
            CloseInstallFailedWindowAction?.Invoke();
        }
    }
}
