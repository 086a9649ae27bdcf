/*
 * Runs a three-page first-use guide whose texts come from application resources, with arrows and
 * circle buttons moving pages through the view model's GuideIndex. The open-later action closes
 * the window, and the save action closes it and opens a shell namespace folder. A close these
 * actions did not start, while isFirstLogin is 0, is routed through the open-later path. On the
 * first cloud-view visit, both actions queue the main window, store IsFirstEnterCloudView as 1 in
 * SQLite, and call ShowSyncBar.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Media.Animation;
using System.Windows.Shapes;
using SyreBex.Common.Enum;

using SyreBex.Controls;
using SyreBex.Global;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;

using Path = System.Windows.Shapes.Path;
using Panel = System.Windows.Controls.Panel;
using Grid = System.Windows.Controls.Grid;
using Image = System.Windows.Controls.Image;

namespace SyreBex
{
    /// <summary>
    /// openRalvaNiaSyncWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OpenRalvaNiaSyncWindow : CommonWindow
    {
        private readonly OpenRalvaNiaSyncViewModel _viewModel;
        /// <summary>
        /// Filled from Application.Current resources during field initialisation, so those keys
        /// must exist before construction; each list holds three entries indexed by GuideIndex.
        /// </summary>
        private List<string> openPageTitleList = LoadTitleResource();
        private List<string> openPageGuideList = LoadGuideResource();
        /// <summary>
        /// flag marks that CloseThisForm is being run from Window_Closing, where the window is
        /// already closing and must not be closed again.
        /// </summary>
        private bool flag = false;
        /// <summary>
        /// isOpen is set when code closes the window itself, so Window_Closing can tell that close
        /// from one it did not start.
        /// </summary>
        private bool isOpen = false;
        public static ResourceDictionary resourceDictionary;
        public static string gifPath;

        public OpenRalvaNiaSyncWindow()
        {
            _viewModel = new OpenRalvaNiaSyncViewModel();
            DataContext = _viewModel;
            _viewModel.OpenLaterAction += CloseThisForm;
            _viewModel.SaveAction += SaveDataInfo;
            InitializeComponent();

            
            openPageTitle.Text = openPageTitleList[0];
            openPageGuide.Text = openPageGuideList[0];

            // The circle buttons jump straight to pages 0, 1 and 2.
            btnCircleFirst.Click += (object sender, RoutedEventArgs e) => 
            { bttnControlFormDisplay(0); };
            btnCircleSecond.Click += (object sender, RoutedEventArgs e) =>
            { bttnControlFormDisplay(1); };
            btnCircleThird.Click += (object sender, RoutedEventArgs e) => 
            { bttnControlFormDisplay(2); };
        }


        private void turnToLeft(object sender, RoutedEventArgs e)
        {
            // The view model moves GuideIndex first and the texts are read from it, so it must
            // stay within 0 to 2 or the list lookup throws.
            _viewModel.GuideChangeCommand.Execute(false);
            openPageTitle.Text = this.openPageTitleList[_viewModel.GuideIndex];
            openPageGuide.Text = this.openPageGuideList[_viewModel.GuideIndex];
        }

        private void turnToRight(object sender, RoutedEventArgs e)
        {
            _viewModel.GuideChangeCommand.Execute(true);
            this.openPageTitle.Text = this.openPageTitleList[_viewModel.GuideIndex];
            this.openPageGuide.Text = this.openPageGuideList[_viewModel.GuideIndex];
        }

        private static List<string> LoadTitleResource()
        {
            List<string> titleList = new List<string> { Application.Current.FindResource("WelcomeToUse").ToString(), Application.Current.FindResource("FolderState").ToString(), Application.Current.FindResource("ReleaseLocalSpace").ToString() };
            return titleList;
        }

        private static List<string> LoadGuideResource()
        {
            List<string> guideList = new List<string> { Application.Current.FindResource("WelcomeToUse_Description").ToString(), "", Application.Current.FindResource("RightClickReleaseSpace").ToString() };
            return guideList;
        }

        private void CloseThisForm()
        {
            // From the open-later action, isOpen makes the resulting Window_Closing just clear it;
            // from Window_Closing with flag set, Close is skipped and flag is reset.
            isOpen = true;
            if(!flag)
                this.Close();
            else
                flag = false;
            LogHelper.WriteTraceLog("Close OpenRalvaNiaSyncWindow By HyperLink");

            // 首次登录选择 使用mCloud
            if (ShareData.UserPropertiesShow.IsFirstEnterCloudView == 0 && !(ShareData.HasFirstOpen))
            {

                // BeginInvoke queues the main window until after this handler returns, while the
                // value below becomes 1 at once so any later pass skips this block.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    var MainWindow = new MainWindow();
                    Application.Current.MainWindow = MainWindow;
                    Application.Current.MainWindow.Activate();
                    Application.Current.MainWindow.Show();

                }));
                ShareData.UserPropertiesShow.IsFirstEnterCloudView = 1;
                // The value is stored under the property's own name as key, and the write is
                // started without awaiting it.
                SQLiteDBHelper.Instance.ExecuteNonQueryAsync(string.Format(
                "Update UserProperties Set Value='{0}' where Key='{1}';",
                ShareData.UserPropertiesShow.IsFirstEnterCloudView,
                nameof(ShareData.UserPropertiesShow.IsFirstEnterCloudView)));
            }

            ShowSyncBar();
        }

        private void SaveDataInfo()
        {
            try
            {
                isOpen = true;
                this.Close();
                // Close runs before the shell launch; if getting the CLSID or starting the process
                // throws, the error is only logged.
                string strNamespaceCLSID = NamespaceCLSIDHelper.getNamespaceCLSID();
                Process.Start(string.Format("::{0}", strNamespaceCLSID));
                LogHelper.WriteTraceLog("Close OpenRalvaNiaSyncWindow By SyncEntry");
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog(e.Message);
            }
            finally
            {
                // 首次登录选择 使用云盘同步+renvaTor，使用mCloud
                if (ShareData.UserPropertiesShow.IsFirstEnterCloudView == 0 && !(ShareData.HasFirstOpen))
                {

                    // Sitting in finally, the first-visit work happens even when opening the
                    // folder fails.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var MainWindow = new MainWindow();
                        Application.Current.MainWindow = MainWindow;
                        Application.Current.MainWindow.Activate();
                        Application.Current.MainWindow.Show();

                    }));
                    ShareData.UserPropertiesShow.IsFirstEnterCloudView = 1;
                    SQLiteDBHelper.Instance.ExecuteNonQueryAsync(string.Format(
                    "Update UserProperties Set Value='{0}' where Key='{1}';",
                    ShareData.UserPropertiesShow.IsFirstEnterCloudView,
                    nameof(ShareData.UserPropertiesShow.IsFirstEnterCloudView)));

                    ShowSyncBar();
                }
            }
            
        }

        private void bttnControlFormDisplay(int param)
        {
            _viewModel.GuideIndexChangeCommand.Execute(param);

            openPageTitle.Text = this.openPageTitleList[_viewModel.GuideIndex];
            openPageGuide.Text = this.openPageGuideList[_viewModel.GuideIndex];
        }

        private void AnimationBehavior_OnLoaded(object sender, RoutedEventArgs e)
        {
            LogHelper.WriteTraceLog("Guide gif load");
        }

        /// <summary>
        /// Failures of the XamlAnimatedGif guide animation are logged with the full exception text.
        /// </summary>
        private void AnimationBehavior_OnError(DependencyObject d, XamlAnimatedGif.AnimationErrorEventArgs e)
        {
            LogHelper.WriteTraceLog("Guide gif error:" + e.Exception.ToString());
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // A close not started by this code, while isFirstLogin is 0, runs CloseThisForm with
            // flag set for the first-visit work; otherwise isOpen is reset.
            if (!isOpen && ShareData.UserPropertiesShow.isFirstLogin == 0)
            {
                flag = true;
                CloseThisForm();
            }
            else 
            {
                isOpen = false;
            }
            ShowSyncBar();
        }

        /// <summary>
        /// 展示同步盘
        /// </summary>
        public void ShowSyncBar()
        {
            // Only ever sets IsSyncDiskTabShow to true, and only on an OS version OSHelper
            // accepts.
            if (OSHelper.IsQualifiedOsVersion())
            {
                ShareData.UserPropertiesShow.IsSyncDiskTabShow = true;
            }
        }
    }
}
