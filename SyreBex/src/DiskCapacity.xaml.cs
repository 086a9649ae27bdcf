/*
 * A capacity notice whose two buttons both close it and then call ShowMainWindow. The main window
 * is opened only when isFirstLogin is 0; otherwise closing the notice does nothing more.
 */
using SyreBex.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SyreBex
{
    /// <summary>
    /// DiskCapacity.xaml 的交互逻辑
    /// </summary>
    public partial class DiskCapacity : CommonWindow
    {
        public DiskCapacity()
        {
            this.InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            ShowMainWindow();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
            ShowMainWindow();
        }
        private void ShowMainWindow()
        {
            if (SyreBex.Global.ShareData.UserPropertiesShow.isFirstLogin == 0)
            {
                // The main window is built inside a queued dispatcher action, after this window's
                // close has been handled. The flag is set to 1 there, before construction.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    SyreBex.Global.ShareData.UserPropertiesShow.isFirstLogin = 1;
                    MainWindow mainWindow = new MainWindow();
                    // It is registered as the application's main window before it is shown, so
                    // code that reads Application.Current.MainWindow finds it.
                    Application.Current.MainWindow = mainWindow;
                    Application.Current.MainWindow.Activate();
                    Application.Current.MainWindow.Show();

                }));
            }
        }
    }
}
