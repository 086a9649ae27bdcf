/*
 * Code-behind for the installer's main window, which reacts to events raised by the installation
 * view model and drives a picture carousel storyboard. The constructor binds the view model,
 * starts the storyboard, hands the window handle to the view model and subscribes its handlers. In
 * housekeeping and pre-install modes it hides the window and starts the install directly. Failures
 * come in through ShowInstallTip, which either records the result in the registry for background
 * modes or shows the failure dialog. Language is chosen on Loaded, and the carousel buttons and
 * mouse handlers seek, pause and resume the same storyboard.
 */
using SyreBex.Common.Enum;
using SyreBex.Controls.Properties;
using SyreBex.Utils.Helpers;
using InstallCloud.Utils;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Application = System.Windows.Application;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using MessageBox = System.Windows.MessageBox;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Timer = System.Windows.Forms.Timer;

namespace InstallCloud
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        private InstallationViewModel viewModel;

        /// <summary>
        /// Used on mouse entry to delay pausing the carousel; its Tick handler stops it again.
        /// </summary>
        DispatcherTimer dispatcherTimer = new DispatcherTimer();

        /// <summary>
        /// Set by StartStory and null if that lookup failed, in which case every seek, pause or
        /// resume below throws and is logged.
        /// </summary>
        private Storyboard storyboard;

        public MainWindow(InstallationViewModel _viewModel)
        {
            try
            {
                viewModel = _viewModel;
                // DataContext is assigned before InitializeComponent, so bindings created while
                // the XAML is parsed already see the view model.
                DataContext = viewModel;
                this.Loaded += (sender, e) =>
                {
                    WixBA.Model.Engine.CloseSplashScreen();
                };
                this.Closed += (sender, e) =>
                {
                    // Closing this window shuts down its dispatcher, which ends the message loop
                    // running on this thread.
                    this.Dispatcher.InvokeShutdown();
                };
                InitializeComponent();
                StartStory();
                // EnsureHandle creates the native handle without showing the window, so the view
                // model has a handle even in the hidden modes below.
                viewModel.ViewWindowHandle = new WindowInteropHelper(this).EnsureHandle();
                viewModel.SelectInstallPathAction += ViewModel_SelectInstallPathAction;
                viewModel.InstallSuccessImmediateExpAction += ViewModel_InstallSuccessImmediateExpAction;
                viewModel.MiniInstallWindowAction += ViewModel_MiniInstallWindowAction;
                viewModel.UserExperienceAction += _viewModel_UserExperienceAction;
                viewModel.StartInstallStoryboard += ViewModel_StartInstallStoryboard;

                // PreInstall and both silent housekeeping modes start the install with the window
                // hidden and then close it. HousekeepInstall also starts hidden but keeps the
                // window open.
                if (_viewModel.PreInstall || _viewModel.HousekeepSilentInstall || _viewModel.HousekeepDeskInstall)
                {
                    Visibility = Visibility.Hidden;
                    _viewModel.StartInstallCloud();
                    Close();
                }
                if (_viewModel.HousekeepInstall)
                {
                    Visibility = Visibility.Hidden;
                    _viewModel.StartInstallCloud();
                }
            }catch(Exception ex)
            {
                // Any failure during setup is logged, and construction ends at the step that
                // threw.
                WixBA.Model.Info("cuicicoicocic:"+ex.Message);
            }


        }

        private void CommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Any command routed here is reported as unavailable, and marking the event handled
            // stops the query from going further up the element tree.
            e.CanExecute = false;
            e.Handled = true;
        }

        private void ViewModel_MiniInstallWindowAction()
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// 立即体验触发行为
        /// </summary>
        /// <param name="obj"></param>
        private void ViewModel_InstallSuccessImmediateExpAction(bool obj)
        {
            string startPath = "";
            LogUtils.WriteOperLog(OperateSwitchModuleEventType.IMMEDIATELYExperience, OperateType.Mouse, null);
            try
            {
                // The executable path is the install directory joined with a fixed executable
                // name.
                string exePath = string.Format("{0}\\{1}.exe", WixBA.Model.InstallDirectory, "GALVORIO Cloud");
                WixBA.Model.Info("start app process：" + exePath);
                startPath = exePath;
                // Starting the process and closing the window run through WixBA.Dispatcher.Invoke.
                // If this throws, the error is logged with the path and WixBA.Exit is called.
                WixBA.Dispatcher.Invoke( new Action(() => {
                    Process p = new Process();
                    p.StartInfo.FileName = exePath;
                    p.Start();
                    Close();
                }));
                
            }
            catch (Exception e)
            {
                WixBA.Model.Error("exp Exception：" + e.Message + ":" + startPath);
                WixBA.Exit();
            }
        }

        private void StackPanel_MouseMove(object sender, MouseEventArgs e)
        {

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// 安装路径选择
        /// </summary>
        private void ViewModel_SelectInstallPathAction()
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            // The dialog opens at the current default path, and only an OK result replaces it;
            // cancelling leaves the view model unchanged.
            folderBrowserDialog.SelectedPath = viewModel.Install_Path_Selection_Default;
            folderBrowserDialog.RootFolder = Environment.SpecialFolder.MyComputer;
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                viewModel.Install_Path_Selection_Default = folderBrowserDialog.SelectedPath;

            }

        }

        public void ShowInstallTip(InstallErrorType errType, int errorCode = 0)
        {
            // In any background mode no dialog is shown. The error type is stored as
            // HiCloudInstallResult under the current user's registry key, and the window closes.
            if (viewModel.HousekeepInstall || viewModel.PreInstall || viewModel.HousekeepSilentInstall || viewModel.HousekeepDeskInstall)
            {
                RegistryKey pcmKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Galvorio\\PCManager\\HiCloud");
                pcmKey.SetValue("HiCloudInstallResult", errType);
                pcmKey.Dispose();
                WixBA.Model.Error("****ShowInstallTip****" + errType);
                Close();
                return;
            }

            // Interactive mode first resets the configured version. It then shows the failure
            // dialog modally with this window as owner and blocks here until that dialog closes.
            AppService.GetInstance().InstallFailResetConfigVersion();
            InstallCloudFailedWindow installCloudFailed = new InstallCloudFailedWindow(errType, errorCode);
            installCloudFailed.Owner = this;
            installCloudFailed.ShowDialog();
        }

        /// <summary>
        /// 安装中不可关闭窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InstallMainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing is refused only while the second install screen is active and progress is
            // below 100. At 99 the close is cancelled; at 100 it proceeds.
            if (viewModel.InstallSecondUI && viewModel.TotalSuccessedPercent < 100)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 加入用户体验计划功能实现
        /// </summary>
        private void _viewModel_UserExperienceAction()
        {
            // The resource lookup sits outside the try, so only file and process failures are
            // caught and logged.
            string uxpString = SyreBex.Controls.Properties.Resources.ResourceManager.GetObject("uxp").ToString();
            try
            {
                // FileMode.Create overwrites any earlier uxp.html in the startup folder before the
                // page is written and then opened.
                FileStream fileStream = new FileStream(System.Windows.Forms.Application.StartupPath + "\\uxp.html", FileMode.Create, FileAccess.Write);
                StreamWriter streamWriter = new StreamWriter(fileStream);
                streamWriter.WriteLine(uxpString);
                streamWriter.Close();
                fileStream.Close();
                WixBA.Model.Error("UserExperienceAction：" + System.Windows.Forms.Application.StartupPath);
                Process.Start(System.Windows.Forms.Application.StartupPath + "\\uxp.html");

            }
            catch (Exception e)
            {
                WixBA.Model.Error("_viewModel_UserExperienceAction:" + e.GetType() + "," + e.Message);
            }
        }

        private void InstallMainWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                ResourceDictionary dict_CN = Application.LoadComponent(new Uri("/RalvaNia.Language;component/zh-CN.xaml", UriKind.Relative)) as ResourceDictionary;
                ResourceDictionary dict_EN = Application.LoadComponent(new Uri("/RalvaNia.Language;component/en-US.xaml", UriKind.Relative)) as ResourceDictionary;

                string currLang;
                // Same language rule as the failure dialog: a config value of zh-CN or en-US wins,
                // otherwise the thread culture is used.
                if (File.Exists(AppService.GetInstance().GetConfigPath()))
                {
                    IniFileHelper helper = new IniFileHelper(AppService.GetInstance().GetConfigPath());
                    currLang = helper.IniReadValue("Setting", "Language");
                    if (!currLang.Equals("zh-CN") && !currLang.Equals("en-US"))
                    {
                        currLang = Thread.CurrentThread.CurrentCulture.Name;
                    }
                }
                else
                {
                    currLang = Thread.CurrentThread.CurrentCulture.Name;
                }
                if (currLang != "zh-CN")
                {
                    Resources.MergedDictionaries.Remove(dict_CN);
                    Resources.MergedDictionaries.Add(dict_EN);

                    // Only the non-Chinese branch makes the English-only elements visible.
                    viewModel.EnLanguageVisibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                WixBA.Model.Error("InstallMainWindow_Loaded:" + ex.GetType() + "," + ex.Message);
            }
        }

        //实现动画轮播的一组方法
        //激活动画
        private void StartStory()
        {
            try
            {
                // FindResource throws if the key is missing; the exception is logged and
                // storyboard stays null.
                storyboard = (Storyboard)FindResource("installStoryboard");
                storyboard.Begin();
            }
            catch (Exception e)
            {
                WixBA.Model.Error("installStoryboard:" + e.GetType() + "," + e.Message);
            }
        }

        private void ViewModel_StartInstallStoryboard()
        {
            try
            {
                TimeSpan time = new TimeSpan(0);
                // Seeking to zero restarts the carousel from its first frame whenever the view
                // model requests it.
                storyboard.Seek(time, TimeSeekOrigin.BeginTime);
            }
            catch (Exception e)
            {
                WixBA.Model.Error("installStoryboard:" + e.GetType() + "," + e.Message);
            }
        }

        /// <summary>
        /// 锁屏解锁
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnLookupPhone_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TimeSpan time = new TimeSpan(0);
                // Seeks to the start of the storyboard, the same position used by
                // ViewModel_StartInstallStoryboard.
                storyboard.Seek(time, TimeSeekOrigin.BeginTime);
            }
            catch (Exception ex)
            {
                WixBA.Model.Error("installStoryboard:" + ex.GetType() + "," + ex.Message);
            }
        }

        /// <summary>
        /// 查看传输记录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnTransportManagement_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // 35,000,000 ticks of 100 ns is 3.5 s into the storyboard.
                TimeSpan time = new TimeSpan(35000000);
                storyboard.Seek(time, TimeSeekOrigin.BeginTime);
            }
            catch (Exception ex)
            {
                WixBA.Model.Error("installStoryboard:" + ex.GetType() + "," + ex.Message);
            }
        }

        /// <summary>
        /// 轻松管理数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnDataManagement_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // 75,000,000 ticks is 7.5 s into the storyboard.
                TimeSpan time = new TimeSpan(75000000);
                storyboard.Seek(time, TimeSeekOrigin.BeginTime);
            }
            catch (Exception ex)
            {
                WixBA.Model.Error("installStoryboard:" + ex.GetType() + "," + ex.Message);
            }
        }

        /// <summary>
        /// 鼠标停靠时暂停轮播
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollPictureContent_MouseEnter(object sender, MouseEventArgs e)
        {
            // The pause is delayed by a fraction of one second, taken from the canvas offset
            // within its current 600-unit slot. A left of -900 gives 900 % 600 = 300, and 300 /
            // 600 = 0.5, so the delay is 5,000,000 ticks, or half a second.
            try
            {
                //设置动画暂停时间
                dispatcherTimer.Interval = new TimeSpan((long)Math.Round((-Canvas.GetLeft(ScrollPictureContent)) % 600 / 600 * 10000000, 0));
                dispatcherTimer.Tick += DispatcherTimer_Tick;
                dispatcherTimer.Start();
            }
            catch (Exception ex)
            {
                WixBA.Model.Error("installStoryboard:" + ex.GetType() + "," + ex.Message);
            }
        }

        /// <summary>
        /// 暂停动画
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Stopping the timer right after pausing makes the delayed pause happen once per
                // entry instead of repeating.
                storyboard.Pause();
                dispatcherTimer.Stop();
            }
            catch (Exception ex)
            {
                WixBA.Model.Error("installStoryboard:" + ex.GetType() + "," + ex.Message);
            }
        }

        /// <summary>
        /// 鼠标从图片上移开，继续播放动画
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollPictureContent_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                // Stopping the timer first cancels a pause that has not fired yet, for example
                // when the mouse leaves within the delay, and then the storyboard resumes.
                dispatcherTimer.Stop();
                storyboard.Resume();
            }
            catch (Exception ex)
            {
                WixBA.Model.Error("installStoryboard:" + ex.GetType() + "," + ex.Message);
            }
        }

    }
}
