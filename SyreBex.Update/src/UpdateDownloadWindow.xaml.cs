/*
 * Hosts the update download screen: it selects the Chinese or English strings, binds an
 * UpdateDownloadViewModel built from the given UpdateParameterModel, and turns the view model's
 * events into window actions. On close and error events a forced update is handled differently
 * from an optional one: a forced close minimizes the window off the taskbar, and a forced error
 * ends the process, while optional updates go through CloseThisWindow. A tray icon created during
 * construction lets the user restore the window, and Window_StateChanged returns it to the taskbar
 * whenever it is back to Normal or Maximized.
 */
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Model.UpdateModels;
using SyreBex.Utils.Helpers;
using SyreBex.ViewModel.Update;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace SyreBex.Update
{
    /// <summary>
    /// UpdateDownloadWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateDownloadWindow : Window
    {
        /// <summary>
        /// Created by SetNotifyMethod; it stays null if that method fails, which is why
        /// CloseThisWindow disposes it with the null-conditional operator.
        /// </summary>
        private NotifyIcon _notifyIcon = null;

        /// <summary>
        /// Container passed to the NotifyIcon constructor.
        /// </summary>
        private IContainer _iContainer = null;

        readonly UpdateDownloadViewModel _updateDownloadViewModel;

        public UpdateDownloadWindow(UpdateParameterModel updateParameterModel)
        {
            // Must run before SetCurrentUpdateLanange, which edits the merged dictionaries that
            // the XAML has loaded into this.Resources.
            InitializeComponent();
            SetCurrentUpdateLanange();
            _updateDownloadViewModel = new UpdateDownloadViewModel(updateParameterModel);
            this.DataContext = _updateDownloadViewModel;

            _updateDownloadViewModel.CloseWindowEventHandler += UpdateDownloadViewModel_CloseWindowEventHandler;
            _updateDownloadViewModel.MinimizeWindowEventHandler += UpdateDownloadViewModel_MinimizeWindowEventHandler;
            _updateDownloadViewModel.UpdateCancleEventHandler += UpdateDownloadViewModel_UpdateCancleEventHandler;
            _updateDownloadViewModel.ErrorUpdateEventHandler += UpdateDownloadViewModel_ErrorUpdateEventHandler;
            _updateDownloadViewModel.DownCompliteEventHandler += _updateDownloadViewModel_DownCompliteEventHandler;
            // Runs last, after the language dictionaries are settled. A failure here is only
            // logged, and the window then works without a tray icon.
            SetNotifyMethod();
        }

        /// <summary>
        /// 刷新更新组件语言
        /// </summary>
        private void SetCurrentUpdateLanange()
        {
            try
            {
                var dictZh = System.Windows.Application.LoadComponent(new Uri("/RalvaNia.Language;component/zh-CN.xaml", UriKind.Relative)) as ResourceDictionary;
                var dictEn = System.Windows.Application.LoadComponent(new Uri("/RalvaNia.Language;component/en-US.xaml", UriKind.Relative)) as ResourceDictionary;
                string language;
                // The ini value is used only when it is exactly zh-CN or en-US. Any other value,
                // or a missing file, falls back to the thread culture. For example, a setting of
                // fr-FR on an en-GB thread gives en-GB.
                if (System.IO.File.Exists(FileHelper.UserLocalPath + "Setting.ini"))
                {
                    IniFileHelper Setting = new IniFileHelper(FileHelper.UserLocalPath + "Setting.ini");
                    language = Setting.IniReadValue("Setting", "Language");
                    if (!language.Equals("zh-CN") && !language.Equals("en-US"))
                        language = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
                }
                else
                {
                    language = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
                }

                // Every language except zh-CN gets English, so en-GB from the example above swaps
                // in the English dictionary. The Chinese dictionary is kept only for zh-CN.
                if (language != "zh-CN")
                {
                    this.Resources.MergedDictionaries.Remove(dictZh);
                    this.Resources.MergedDictionaries.Add(dictEn);
                }
            }
            catch (Exception e)
            {

                // Any failure here is only logged, so the window keeps whatever dictionaries its
                // XAML declared.
                LogHelper.WriteErrorLog("class:" + this.GetType().Name + "-Method:SetCurrentUpdateLanange-Exception:" + e.Message);
            }
            
        }
       

        /// <summary>
        /// 下载完成主窗体变成焦点
        /// </summary>
        private void _updateDownloadViewModel_DownCompliteEventHandler()
        {
            // Marshalled through the dispatcher with BeginInvoke, so the view model may raise this
            // event from any thread without blocking on the UI.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.WindowState = System.Windows.WindowState.Normal;
                this.Activate();
            }));
        }

        /// <summary>
        /// 点击更新升级页面取消按钮
        /// </summary>
        private void UpdateDownloadViewModel_UpdateCancleEventHandler(CheckUpdaeStatuTimeTypes statuTime)
        {
            // Cancels through the view model first, then hides the window in the same way an
            // optional close does.
            _updateDownloadViewModel.CancleUpdate();
            CloseThisWindow();
        }

        /// <summary>
        /// 最小化窗体
        /// </summary>
        private void UpdateDownloadViewModel_MinimizeWindowEventHandler()
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        /// <summary>
        /// 关闭窗体
        /// </summary>
        private void UpdateDownloadViewModel_CloseWindowEventHandler(bool isForcedUpdate, CheckUpdaeStatuTimeTypes statuTime)
        {
            // A forced update cannot be dismissed. The window is only minimized and removed from
            // the taskbar, and the tray icon or Window_StateChanged brings it back.
            if (isForcedUpdate)
            {
                WindowState = System.Windows.WindowState.Minimized;
                this.ShowInTaskbar = false;
            }
            else
            {
                CloseThisWindow();
            }
        }

        /// <summary>
        /// 关闭当前窗体
        /// </summary>
        private void CloseThisWindow()
        {
            // Disposing the tray icon keeps it from lingering in the notification area. The window
            // is collapsed rather than closed, and when it is the application's main window,
            // control passes to LoginSelection.
            Messenger.Instance().Notify("ResetUpdateReminderWindow");
            _notifyIcon?.Dispose();
            this.Visibility = Visibility.Collapsed;
            if (System.Windows.Application.Current.MainWindow == this)
            {
                AppManager.Instance.LoginFactory.LoginSelection("CloseThisWindow");
            }
        }

        /// <summary>
        /// 更新出错或超时
        /// </summary>
        private void UpdateDownloadViewModel_ErrorUpdateEventHandler(bool isForcedUpdate, CheckUpdaeStatuTimeTypes statuTime)
        {


            // An optional update that fails closes the window like a normal close, without calling
            // CancleUpdate.
            if (isForcedUpdate)
            {
                // The main window, when there is one, ends the transfers and the browser first.
                Messenger.Instance().Notify("ForcedUpdateExitCommand");
                Environment.Exit(0);
            }
            else
            {
                CloseThisWindow();
            }
        }

        /// <summary>
        /// 拖动窗体
        /// </summary>

        private void StackPanel_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove throws unless the left button is down, so it is called only while the left
            // button is pressed.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// 初始化托盘信息
        /// </summary>
        private void SetNotifyMethod()
        {
            try
            {
                _iContainer = new System.ComponentModel.Container();
                _notifyIcon = new NotifyIcon(_iContainer);
                var uri = this.FindResource("UpdateUpdate_Icon") as System.Windows.Media.Imaging.BitmapImage;
                // The image resource's UriSource is reopened as a stream for System.Drawing.Icon.
                // If the resource is missing or not a BitmapImage, the null reference is caught
                // below.
                _notifyIcon.Icon = new System.Drawing.Icon(System.Windows.Application.GetResourceStream(uri.UriSource).Stream);
                _notifyIcon.Text = System.Windows.Application.Current.FindResource("UpdateDonloadWindow_Tip") as string;
                _notifyIcon.Visible = true;
                _notifyIcon.MouseDoubleClick += _notifyIcon_MouseDoubleClick;
            }
            catch (Exception e)
            {

                LogHelper.WriteErrorLog("class:" + this.GetType().Name + "-Method:SetNotifyMethod-Exception:" + e.Message);
            }
            
            
        }

        /// <summary>
        /// 托盘双击事件
        /// </summary>
        private void _notifyIcon_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Show comes first, so a window that was hidden becomes visible again before it is
            // restored and focused.
            this.Show();
            this.WindowState = System.Windows.WindowState.Normal;
            this.Activate();
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Minimizing leaves ShowInTaskbar unchanged. Restoring a window that a forced close
            // had minimized puts it back in the taskbar.
            if (WindowState == System.Windows.WindowState.Maximized || WindowState == System.Windows.WindowState.Normal)
            {
                Show();
                Activate();
                ShowInTaskbar = true;
            }
        }
    }
}
