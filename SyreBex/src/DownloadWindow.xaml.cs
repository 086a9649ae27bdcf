/*
 * Dialog window for choosing a download folder and starting a download list. The view model is
 * created only once the window has loaded. It drives the window through two callbacks: one closes
 * the window, and the other sets DialogResult to true. The folder button opens a folder picker and
 * stores the chosen path in the view model, unless the path counts as inside the sync folder, in
 * which case a warning is shown instead.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using SyreBex.Controls;
using SyreBex.Utils.Extensions;
using SyreBex.Global;
using SyreBex.Common.Enum;
using SyreBex.Utils.Helpers;
using SyreBex.Utils;
using SyreBex.ViewModel;

namespace SyreBex
{
    /// <summary>
    /// DownLoadWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DownloadWindow : CommonWindow
    {
        /// <summary>
        /// Null until downloadWindow_Loaded runs, and btnOpenFolder_Click uses it directly, so
        /// folder selection relies on Loaded having fired.
        /// </summary>
        private DownloadWindowViewModel _viewModel;
        private bool _isFirstLoginForGuide;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="isFirstLoginForGuide">是否为引导界面下载</param>
        public DownloadWindow(bool isFirstLoginForGuide)
        {
            InitializeComponent();
            _isFirstLoginForGuide = isFirstLoginForGuide;
        }

        private void CloseWindow()
        {
            this.Close();
        }

        private void btnOpenFolder_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                //所选择的文件夹是否同步盘文件夹根目录或此目录的子目录
                if (folderBrowserDialog.SelectedPath.Equals(ShareData.UserPropertiesShow.SyncCloudFolder) || (
                    folderBrowserDialog.SelectedPath.Contains(ShareData.UserPropertiesShow.SyncCloudFolder) && !(new DirectoryInfo(folderBrowserDialog.SelectedPath).Parent.FullName == new DirectoryInfo(ShareData.UserPropertiesShow.SyncCloudFolder).Parent.FullName) ))
                {
                    // A path is rejected when it equals the sync folder, or when it contains the
                    // sync folder text and its parent differs from the sync folder's parent. With
                    // sync folder C:\Sync, C:\Sync\A is rejected, while C:\Sync2 passes because
                    // both parents are C:\.
                    var title = this.FindResource("SyncFolderWarning_Title") as string;
                    var subTitle = this.FindResource("SyncFolderWarning_CurrentText") as string;
                    WarnningMessageBoxHelper.Show(this, title, subTitle, this.FindResource("FullPrompt_Btn") as string);
                    LogHelper.WriteTraceLog(ModuleType.LocalFolderChoosePolicyManager, UpLogType.ManagerLog, this.GetType().Name, "Warning By SyncFolder");
                }
                else
                {
                    this._viewModel.DownloadFolder = folderBrowserDialog.SelectedPath;
                }
            }
        }

        public void ActiveSyncWarningWindow()
        {
            SyncFolderWarningWindow syncFolderWarningWindow = new SyncFolderWarningWindow();
            syncFolderWarningWindow.Owner = this;
            syncFolderWarningWindow.ShowDialog();
        }

        private void LoadStartDownloadList()
        {
            // Setting DialogResult on a window shown with ShowDialog closes it and returns true to
            // the caller.
            DialogResult = true;
        }

        private void downLoadWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this._viewModel = new DownloadWindowViewModel(_isFirstLoginForGuide);
            this.DataContext = this._viewModel;
            this._viewModel.CloseWindowAction += CloseWindow;
            this._viewModel.LoadStartDownloadListAction += LoadStartDownloadList;
        }
    }
}
