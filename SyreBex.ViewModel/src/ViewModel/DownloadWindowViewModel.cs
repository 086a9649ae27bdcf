/*
 * Backs the download-folder dialog. It starts from the saved folder and default flag; on confirm
 * it creates the folder, saves it to ShareData and the UserProperties table, stores the default
 * flag if checked, then raises LoadStartDownloadListAction. Closing only raises CloseWindowAction
 * for the window to handle.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using System;
using System.Data.SQLite;
using System.IO;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// 下载前选择下载目录（DownloadWindow）。确定时保存目录（勾选时设为默认，以后不再询问）并开始下载
    /// </summary>
    public class DownloadWindowViewModel : BindableBase
    {
        /// <summary>
        /// Parameterized update of one UserProperties row by Key, used for both DownLoadFolder and
        /// IsDefaultDownLoadFolder.
        /// </summary>
        private const string UpdateUserProperty = "Update UserProperties Set Value=@Value where Key=@Key;";

        public event Action CloseWindowAction;

        public event Action LoadStartDownloadListAction;

        private string _downloadFolder;
        public string DownloadFolder
        {
            get { return _downloadFolder; }
            set { SetProperty(ref _downloadFolder, value); }
        }

        private bool _isDefaultDownLoadFolder;
        /// <summary>
        /// 设为默认下载目录
        /// </summary>
        public bool IsDefaultDownLoadFolder
        {
            get { return _isDefaultDownLoadFolder; }
            set { SetProperty(ref _isDefaultDownLoadFolder, value); }
        }

        public RelayCommand StartDownloadCommand { get; private set; }

        public RelayCommand CloseWindowCommand { get; private set; }

        /// <param name="isFirstLoginForGuide">是否为引导界面下载</param>
        public DownloadWindowViewModel(bool isFirstLoginForGuide)
        {
            LogHelper.WriteTraceLog(ModuleType.LocalFolderChoosePolicyManager, UpLogType.ManagerLog, GetType().Name, "DownloadWindowViewModel", "isFirstLoginForGuide:" + isFirstLoginForGuide);
            DownloadFolder = ShareData.UserPropertiesShow.DownLoadFolder;
            // The stored value is an int; only IsDefaultDownLoadFolderEnum.YES checks the box.
            IsDefaultDownLoadFolder = ShareData.UserPropertiesShow.IsDefaultDownLoadFolder == (int)IsDefaultDownLoadFolderEnum.YES;
            StartDownloadCommand = new RelayCommand(StartDownload);
            CloseWindowCommand = new RelayCommand(() => CloseWindowAction?.Invoke());
        }

        /// <summary>
        /// 目录无法创建时不开始下载
        /// </summary>
        private void StartDownload()
        {
            try
            {
                // Creates any missing parent folders and does nothing if the folder exists; a
                // null, empty or invalid path throws and is caught below.
                Directory.CreateDirectory(DownloadFolder);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
                // When creation fails, nothing is saved and the download list is not started.
                return;
            }
            ShareData.UserPropertiesShow.DownLoadFolder = DownloadFolder;
            // The in-memory value is set first; the database write is started without being
            // awaited.
            SQLiteDBHelper.Instance.ExecuteUpdateAsync(UpdateUserProperty, new[] { new SQLiteParameter("@Value", DownloadFolder), new SQLiteParameter("@Key", "DownLoadFolder") });
            // Leaving the box unchecked writes nothing, so a default stored earlier stays in
            // place.
            if (IsDefaultDownLoadFolder)
            {
                ShareData.UserPropertiesShow.IsDefaultDownLoadFolder = (int)IsDefaultDownLoadFolderEnum.YES;
                SQLiteDBHelper.Instance.ExecuteUpdateAsync(UpdateUserProperty, new[] { new SQLiteParameter("@Value", ShareData.UserPropertiesShow.IsDefaultDownLoadFolder.ToString()), new SQLiteParameter("@Key", "IsDefaultDownLoadFolder") });
            }
            // Raised only after the settings have been updated in ShareData.
            LoadStartDownloadListAction?.Invoke();
        }
    }
}
