/*
 * Bindable state for the update-package download prompt. The package details are plain
 * auto-properties with no notification, while progress, tip texts and four Visibility values raise
 * change notifications through SetProperty so bound views refresh. The three button visibilities
 * start Collapsed and the tip strings start empty.
 */
using SyreBex.Common.Mvvm;
using System.Windows;

namespace SyreBex.Model.UpdateModels
{
    /// <summary>
    /// 更新下载提示类
    /// </summary>
    public class UpdateDownloadModel : BindableBase
    {
        /// <summary>
        /// Starts at 0.
        /// </summary>
        private int _downloadPercent;
        /// <summary>
        /// 是否强制升级 true:强制升级
        /// </summary>
        public bool IsForcedUpdate { get; set; }

        /// <summary>
        /// 是否是登录后检测升级
        /// </summary>
        public bool IsAfterLoginUpdate { get; set; }
        /// <summary>
        /// 升级包链接地址
        /// </summary>
        public string PackageUrl { get; set; }

        /// <summary>
        /// 升级包大小
        /// </summary>
        public long PackageSize { get; set; }

        /// <summary>
        /// 升级包存储在本地的路径
        /// </summary>
        public string LocalDownloadPackageFile { get; set; }

        /// <summary>
        /// 升级文件下载进度
        /// </summary>
        public int DownloadPercent
        {
            get { return _downloadPercent; }
            // No clamping is done: any int, including a negative value or one above 100, is stored
            // as given.
            set { SetProperty(ref _downloadPercent, value); }
        }

        /// <summary>
        /// 更新状态进度提示语
        /// </summary>
        public string UpdateDonloadTip
        {
            get { return _updateDonloadTip; }
            set { SetProperty(ref _updateDonloadTip, value); }
        }

        /// <summary>
        /// 更新升级包下载过程提示信息
        /// </summary>
        public string UpdateDonloadTipContent
        {
            get { return _updateDonloadTipContent; }
            set { SetProperty(ref _updateDonloadTipContent, value); }
        }

        /// <summary>
        /// 下载进度条是否显示
        /// </summary>
        public Visibility InstallProgressBarState
        {
            get { return _installProgressBarState; }
            set { SetProperty(ref _installProgressBarState, value); }
        }

        /// <summary>
        /// 取消按钮是否显示
        /// </summary>
        public Visibility CancleButtonState
        {
            get { return _cancleButtonState; }
            set { SetProperty(ref _cancleButtonState, value); }
        }

        /// <summary>
        /// 软件升级继续按钮是否显示
        /// </summary>
        public Visibility ContinueButtonState
        {
            get { return _continueButtonState; }
            set { SetProperty(ref _continueButtonState, value); }
        }

        /// <summary>
        /// 失败查看失败信息按钮是否显示
        /// </summary>
        public Visibility ErrorButtonState
        {
            get { return _errorButtonState; }
            set { SetProperty(ref _errorButtonState, value); }
        }

        private string _updateDonloadTip = string.Empty;

        private string _updateDonloadTipContent = string.Empty;

        /// <summary>
        /// With no initializer, this starts at the enum's default value, Visibility.Visible, so the
        /// progress bar shows until it is assigned.
        /// </summary>
        private Visibility _installProgressBarState;

        /// <summary>
        /// The cancel, continue and error buttons all start Collapsed and stay hidden until
        /// assigned.
        /// </summary>
        private Visibility _cancleButtonState = Visibility.Collapsed;

        private Visibility _continueButtonState = Visibility.Collapsed;

        private Visibility _errorButtonState = Visibility.Collapsed;
    }
}
