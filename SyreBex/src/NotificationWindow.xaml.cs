/*
 * Shows a toast that slides in at the bottom-right of the work area, waits about five seconds,
 * then slides out and closes. Both constructors hook the view model's CloseWindowAction to the
 * same slide-out that clicks use. A click also opens the transfer window or follows the link in
 * ShareData.NoticeConfig.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using SyreBex.Common.Enum;
using SyreBex.Controls;
using SyreBex.Global;
using SyreBex.ViewModel;

namespace SyreBex
{
    /// <summary>
    /// NotificationWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NotificationWindow : CommonWindow
    {
        #region ViewModel

        private readonly NotificationViewModel _viewModel;

        #endregion

        #region 构造函数
        public NotificationWindow(bool isAddTask, TaskType downloadorupload, int filecount, int dircount = 0)
        {
            _viewModel = new NotificationViewModel(isAddTask, downloadorupload, filecount, dircount);
            // Subscribing before InitializeComponent lets the view model request the animated
            // close at any time; the notice constructor does the same.
            _viewModel.CloseWindowAction += CloseWindow;
            DataContext = _viewModel;

            InitializeComponent();
        }

        public NotificationWindow(string notice)
        {
            _viewModel = new NotificationViewModel(notice);
            _viewModel.CloseWindowAction += CloseWindow;
            DataContext = _viewModel;

            InitializeComponent();
        }
        #endregion
        private void NotificationWindow_Loaded(object sender, RoutedEventArgs e)
        {

            if (sender is NotificationWindow self)
            {
                // Forces a layout pass so ActualWidth and ActualHeight hold measured sizes before
                // they are used for positioning.
                self.UpdateLayout();
            
                // 设置动画
                double right = SystemParameters.WorkArea.Right;

                // 开始位置
                double bottom = SystemParameters.WorkArea.Bottom;
                self.Top = bottom - self.ActualHeight;

                // Slides Left from the work area's right edge to right minus width over 500 ms;
                // with right 1920 and width 300 that is 1920 to 1620.
                var animation = new DoubleAnimation
                {
                    Duration = new Duration(TimeSpan.FromMilliseconds(500)),
                    From = right,
                    To = right - self.ActualWidth
                };
                self.BeginAnimation(LeftProperty, animation);

                // The five-second wait runs on a pool thread so the UI thread is not blocked, and
                // the slide-out goes back through Dispatcher.Invoke because animations must start
                // on the UI thread.
                Task.Factory.StartNew(() =>
                {
                    int time = 5;
                    Thread.Sleep(TimeSpan.FromSeconds(time));

                    // 关闭动画
                    Dispatcher.Invoke(()=>
                    {
                        animation = new DoubleAnimation
                        {
                            Duration = new Duration(TimeSpan.FromMilliseconds(500)),
                            From = right - self.ActualWidth,
                            To = right
                        };
                        animation.Completed += (s, a) =>
                        {
                            self.Close();
                        };
                        self.BeginAnimation(LeftProperty, animation);
                    });
                });
            }
        }

        /// <summary>
        /// Reverses the entry slide and closes only once it completes, so the window visibly leaves
        /// first; this runs apart from the five-second timer.
        /// </summary>
        private void CloseWindow()
        {
            // 设置动画
            double right = SystemParameters.WorkArea.Right;

            var animation = new DoubleAnimation
            {
                Duration = new Duration(TimeSpan.FromMilliseconds(500)),
                From = right - ActualWidth,
                To = right
            };
            animation.Completed += (s, a) =>
            {
                Close();
            };
            BeginAnimation(LeftProperty, animation);
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CloseWindow();

            // 跳转链接
            if (!(DataContext is NotificationViewModel vm) || string.IsNullOrEmpty(vm.Notice))
            {
                // With no notice text this is a task notification, so the click opens the transfer
                // window instead of a link.
                App.ActiveTransferWindow();
                return;
            }
            // Without loaded notice configuration there is nowhere to go, so the click only closes
            // the window.
            if (ShareData.NoticeConfig == null) return;
            if (ShareData.NoticeConfig.notice != null && ShareData.NoticeConfig.notice.@goto != null)
            {
                // The goto type string is compared with GotoType names: webview opens the in-app
                // notice detail, browser opens the URI, and any other value does nothing.
                if (ShareData.NoticeConfig.notice.@goto.type.Equals(GotoType.webview.ToString()))
                {
                    AppManager.Instance.App.ShowNoticeDetail();
                }
                else if (ShareData.NoticeConfig.notice.@goto.type.Equals(GotoType.browser.ToString()))
                {
                    var url = ShareData.NoticeConfig.notice.@goto.uri;
                    if (url == null) return;
                    if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
                        !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    {
                        url = $"https://{url}";
                    }
                    // Only an absolute URI with an http or https scheme is launched; anything else
                    // is dropped silently.
                    if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) ||
                        (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                    {
                        return;
                    }
                    var proc = new Process { StartInfo = { FileName = uri.AbsoluteUri } };
                    proc.Start();
                }
            }
        }
    }
}
