/*
 * A notice window with two close handlers that do the same work. Each one closes the window, sets
 * IsFirstEnterCloudView to 1 in the shared user properties, and writes "1" to that key's row in
 * the UserProperties table. The in-memory flag and the stored value are changed together so they
 * stay in step.
 */
using SyreBex.Controls;
using System.Windows;
using System.Windows.Controls;

namespace SyreBex
{
    /// <summary>
    /// CloudDiskNotifyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CloudDiskNotifyWindow : CommonWindow
    {
        public CloudDiskNotifyWindow()
        {
            InitializeComponent();
        }

        private void closeNotifyWindow(object sender, RoutedEventArgs e)
        {
            this.Close();
            SyreBex.Global.ShareData.UserPropertiesShow.IsFirstEnterCloudView = 1;
            // The query is built with string.Format from fixed literals only.
            Utils.SQLiteDBHelper.Instance.ExecuteNonQuery(string.Format("Update UserProperties Set Value='{0}' where Key='{1}';", "1", "IsFirstEnterCloudView"));
        }

        private void CloseNotificationWindow_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            SyreBex.Global.ShareData.UserPropertiesShow.IsFirstEnterCloudView = 1;
            Utils.SQLiteDBHelper.Instance.ExecuteNonQuery(string.Format("Update UserProperties Set Value='{0}' where Key='{1}';", "1", "IsFirstEnterCloudView"));
        }
    }
}
