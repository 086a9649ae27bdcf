/*
 * Backs the cloud-disk guide window. SkipToCloudSync marks sync as opened in ShareData, raises
 * OpenSyncAction, then sets IsFirstEnterCloudView to 1 and writes that value to the UserProperties
 * table.
 */
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Utils;
using System;

namespace SyreBex.ViewModel
{
    public class CloudDiskGuideWindowViewModel : BindableBase
    {
        public event Action CloseWindowAction;

        public event Action OpenSyncAction;

        public event Action RefreshIconStatusAction;

        public RelayCommand SkipToCloudSyncCommand { get; set; }

        public RelayCommand CloseSyncGuideWindowCommand { get; set; }

        public CloudDiskGuideWindowViewModel()
        {
            SkipToCloudSyncCommand = new RelayCommand(SkipToCloudSync);
        }

        private void SkipToCloudSync()
        {
            ShareData.HasOpenSyncInCloudView = true;
            OpenSyncAction?.Invoke();
            ShareData.UserPropertiesShow.IsFirstEnterCloudView = 1;
            // An UPDATE only changes an existing row, so nothing is stored if no row with the key
            // IsFirstEnterCloudView exists.
            SQLiteDBHelper.Instance.ExecuteNonQuery(string.Format("Update UserProperties Set Value='{0}' where Key='{1}';", ShareData.UserPropertiesShow.IsFirstEnterCloudView, "IsFirstEnterCloudView"));
        }
    }
}
