/*
 * Closes this dialog when it is cancelled and, only on a first login, opens the main window in its
 * place.
 */
using log4net.Plugin;
using System.Windows;
using System.Windows.Controls;

namespace SyreBex.Controls
{
    /// <summary>
    /// CloudSpaceCheck.xaml 的交互逻辑
    /// </summary>
    public partial class CloudSpaceCheck : CommonWindow
    {
        public CloudSpaceCheck()
        {
            InitializeComponent();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            // A flag of 0 means first login; setting it to 1 at the end keeps a later cancel from
            // opening a second MainWindow.
            if (Global.ShareData.UserPropertiesShow.isFirstLogin == 0)
            {
                MainWindow wnd = new MainWindow();
                System.Windows.Application.Current.MainWindow = wnd;
                System.Windows.Application.Current.MainWindow.Activate();
                System.Windows.Application.Current.MainWindow.Show();
            }
            Global.ShareData.UserPropertiesShow.isFirstLogin = 1;
        }
    }
}
