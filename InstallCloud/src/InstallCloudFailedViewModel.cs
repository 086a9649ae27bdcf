/*
 * Holds the text and button-visibility state shown by the install-failure dialog, and turns its
 * four button commands into two events. The close, cancel and finished commands all raise
 * CloseInstallFailedWindowAction, while only the cover command raises CoverAction. The owning
 * window subscribes to both events and decides what each one means.
 */
using SyreBex.Common.Mvvm;
using System;

namespace InstallCloud
{
    public class InstallCloudFailedViewModel : BindableBase
    {
        /// <summary>
        /// The three message strings below raise a change notification only when the assigned value
        /// differs from the stored one, so assigning the same text again causes no rebinding.
        /// </summary>
        private string _installTipWarning = "";
        public string Install_Tip_Warning { get => _installTipWarning; set { if ( _installTipWarning != value) { _installTipWarning = value; OnPropertyChanged(nameof(Install_Tip_Warning)); } } }

        private string _installTipMsg = "";
        public string Install_Tip_Msg { get => _installTipMsg; set { if (_installTipMsg != value) { _installTipMsg = value; OnPropertyChanged(nameof(Install_Tip_Msg)); } } }

        private string _installWindowsErrorMsg = "";
        public string Install_Windows_ErrorMsg { get => _installWindowsErrorMsg; set { if (_installWindowsErrorMsg != value) { _installWindowsErrorMsg = value; OnPropertyChanged(nameof(Install_Windows_ErrorMsg)); } } }

        /// <summary>
        /// All three button flags start false, so every button stays hidden until the failure
        /// window sets the flags for the error type.
        /// </summary>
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

        /// <summary>
        /// Both events are invoked with the null-conditional operator, so a command fired with no
        /// subscriber does nothing.
        /// </summary>
        public event Action CloseInstallFailedWindowAction;
        public event Action CoverAction;

        public InstallCloudFailedViewModel()
        {
            BtnInstallFailedCloseCommand = new RelayCommand(BtnInstallClose);
            BtnInstallCoverCommand = new RelayCommand(BtnInstallCover);

            // Cancel and finished reuse the close handler, so all three of these buttons end in
            // the same event.
            BtnInstallCancelCommand = new RelayCommand(BtnInstallClose);
            BtnInstallFinishedCommand = new RelayCommand(BtnInstallClose);
        }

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
