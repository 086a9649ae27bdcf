/*
 * Warns about the sync folder and lets the user pick a new one. ActiveFolderBroswer opens a folder
 * picker seeded with the current SyncCloudFolder. It then rejects drives with under 100 MB free,
 * paths over 100 characters, and the cache folder itself. A valid choice is saved to ShareData and
 * the UserProperties table, and the owner window is closed. Choosing the cache folder opens
 * another instance of this window with a warning text. Cancelling the picker closes this window.
 */
using SyreBex.Common;
using SyreBex.Common.Enum;
using SyreBex.Controls;
using SyreBex.Global;
using SyreBex.Service.OperationLog;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using SyreBex.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace SyreBex {
    /// <summary>
    /// SyncFolderWarningWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SyncFolderWarningWindow : CommonWindow {
        private SyncFolderWarningViewModel _syncFolderWarningViewModel;
        public SyncFolderWarningWindow() {
            InitializeComponent();
            _syncFolderWarningViewModel = new SyncFolderWarningViewModel();
            this.DataContext = _syncFolderWarningViewModel;
        }
        private void Button_Click(object sender, RoutedEventArgs e) {
            // Setting DialogResult to true lets a caller of ShowDialog tell confirmation apart
            // from other ways of closing.
            this.DialogResult = true;
            this.Close();
        }

        void ActiveFolderBroswer()
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderBrowserDialog.Description = Application.Current.FindResource("SelectPosition").ToString();
            folderBrowserDialog.SelectedPath = ShareData.UserPropertiesShow.SyncCloudFolder;
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string selectPath = folderBrowserDialog.SelectedPath;
                if (selectPath.Length > 0)
                {
                    double freeSpace = 0;
                    // The drive key is built from the first character only, so "D:\Sync" gives
                    // "D:\", matching DriveInfo.Name. A path whose first character is not a drive
                    // letter matches no drive, leaving freeSpace at 0.
                    string driverInfo = selectPath.Substring(0, 1) + @":\";
                    System.IO.DriveInfo[] allDrives = System.IO.DriveInfo.GetDrives();
                    foreach (System.IO.DriveInfo d in allDrives)
                    {
                        if (d.Name == driverInfo)
                        {
                            try
                            {
                                // Integer division turns bytes into MB, so 5,368,709,120 bytes
                                // becomes 5120. If reading free space throws, for example on a
                                // drive that is not ready, the error is logged and freeSpace stays
                                // 0.
                                freeSpace = d.TotalFreeSpace / 1024 / 1024;
                            }
                            catch (Exception e)
                            {
                                LogHelper.WriteErrorLog(e.Message);
                            }
                        }
                    }
                    // Any value under 100 counts as too little space, including the 0 left by an
                    // unmatched or unreadable drive. This branch logs an operation event and shows
                    // an error naming the drive letter.
                    if (freeSpace < 100)
                    {
                        OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.StorageDiskLessThan100MB, OperateType.SwitchPage, null, 1);
                        MessageBoxHelper.MessageError(this, string.Format("{0}" + Application.Current.FindResource("SelectDiskTip"), selectPath.Substring(0, 1)), Application.Current.FindResource("FullPrompt_Btn") as string, "");
                    }
                    else if (folderBrowserDialog.SelectedPath.Length > 100)
                    {
                        // Paths longer than 100 characters are rejected, even when the drive has
                        // enough space.
                        MessageBoxHelper.MessageError(this, this.FindResource("pathTooLong_warning") as string, this.FindResource("FullPrompt_Btn") as string);
                    }
                    else if (folderBrowserDialog.SelectedPath == ShareData.UserPropertiesShow.CacheFolder)
                    {
                        // The shared warning text is set first, and then a new modal instance of
                        // this window opens. This window stays open behind it.
                        this.Invoke(() =>{
                        ShareData.UserPropertiesShow.WarningText = this.FindResource("SyncFolderWarning_InnerText") as string;
                        SyncFolderWarningWindow syncFolderWarningWindow = new SyncFolderWarningWindow();
                        syncFolderWarningWindow.Activate();
                        syncFolderWarningWindow.ShowDialog();
                        });
                    }
                    else
                    {
                        ShareData.UserPropertiesShow.SyncCloudFolder = folderBrowserDialog.SelectedPath;
                        // Single quotes are doubled so the path stays one SQL string literal. The
                        // async write is not awaited, so the owner closes without waiting for it.
                        SQLiteDBHelper.Instance.ExecuteNonQueryAsync(string.Format("Update UserProperties Set Value='{0}' where Key='{1}';", ShareData.UserPropertiesShow.SyncCloudFolder.Replace("'", "''"), "SyncCloudFolder"));
                        // Closing the owner also closes this window, because it is owned by that
                        // window.
                        this.Owner.Close();
                    }
                }
            }
            else
            {
                this.Close();
            }
        }
    }
}
