/*
 * Plays a video from a URL in a window kept over an image, with a BufferLoading overlay window of
 * the same size and position carrying the controls. The constructor builds the view model,
 * registers it in AppManager, and subscribes to main-window move, resize, state, key and
 * visibility events. Loaded starts playback and opens the overlay. Image size changes resize both
 * windows, and main-window moves reposition them through ResetLocation. CloseAction removes the
 * subscriptions and hides the window, and a 0.2 s timer then closes the overlay, the window and
 * the player.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using AxWMPLib;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.ViewModel;
using Newtonsoft.Json;
using Point = System.Windows.Point;
using SyreBex.Utils.Helpers;
using ColorConverter = System.Windows.Media.ColorConverter;

namespace SyreBex.Gallery
{
    /// <summary>
    /// VideoPlayControl.xaml 的交互逻辑
    /// </summary>
    public partial class VideoPlayControl : Window
    {
        public VideoPlayControlViewModel _viewModel;
        /// <summary>
        /// One-shot timer, stopped on its tick, that does the real close 0.2 s after CloseAction
        /// hides the window.
        /// </summary>
        private DispatcherTimer _closeTimer = new DispatcherTimer();
        /// <summary>
        /// Restarted on every main-window resize, so ResetLocation runs once, 0.1 s after the last
        /// SizeChanged in a burst, rather than on each one.
        /// </summary>
        private DispatcherTimer _delayLocationTimer = new DispatcherTimer();
        /// <summary>
        /// Player setup and Play run only on the first Loaded event; a later Loaded event still
        /// creates a new overlay.
        /// </summary>
        private bool isFirstLoad = true;
        private System.Windows.Controls.Image _bindingElement;

        /// <summary>
        /// Setting null is ignored and keeps the current image. Setting another image moves the
        /// SizeChanged subscription from the old image to the new one, so only one image drives
        /// this window's size.
        /// </summary>
        public System.Windows.Controls.Image BindingElement
        {
            get
            {
                return _bindingElement;
            }
            set
            {
                if (value != null)
                {
                    if (_bindingElement != null)
                        _bindingElement.SizeChanged -= BindingElement_SizeChanged;
                    _bindingElement = value;
                    _bindingElement.SizeChanged += BindingElement_SizeChanged;
                }
            }
        }

        private BufferLoading bufferLoading;

        /// <summary>
        /// The full-screen viewer passes no image: it binds the player to its own image later
        /// (ChangeBindingElement).
        /// </summary>
        public VideoPlayControl(string url, System.Windows.Controls.Image image = null)
        {
            BindingElement = image;
            _viewModel = new VideoPlayControlViewModel();
            AppManager.Instance.VideoPlayManager = _viewModel;
            _viewModel.VideoUrl = url;
            _viewModel.CloseAction += CloseAction;
            Loaded += VideoPlayControl_Loaded;
            _closeTimer.Interval = TimeSpan.FromSeconds(.2);
            _closeTimer.Tick += _closeTimer_Tick;
            _delayLocationTimer.Interval = TimeSpan.FromSeconds(.1);
            _delayLocationTimer.Tick += _delayLocationTimer_Tick;
            InitializeComponent();
            DataContext = _viewModel;
            // These five main-window subscriptions are removed in CloseAction; a new one added
            // here needs a matching removal there.
            Application.Current.MainWindow.LocationChanged += MainWindow_LocationChanged;
            Application.Current.MainWindow.SizeChanged += MainWindow_SizeChanged;
            Application.Current.MainWindow.StateChanged += MainWindow_StateChanged;
            Application.Current.MainWindow.PreviewKeyDown += MainWindow_PreviewKeyDown;
            Application.Current.MainWindow.IsVisibleChanged += MainWindow_IsVisibleChanged;
            // The view model drives the player through _axWmpBox; this must be set before Loaded,
            // which configures and plays through that field.
            _viewModel._axWmpBox = wpfMediaPlayer;
        }

        private void MainWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Reacts only to the main window becoming visible; hiding is left to the minimize path
            // in MainWindow_StateChanged.
            if ((bool)e.NewValue)
            {
                Visibility = Visibility.Visible;
                if (bufferLoading != null)
                {
                    bufferLoading.Visibility = Visibility.Visible;
                }
            }
        }

        private void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Keys pressed in the main window go to the overlay's handler, so Space, Escape and
            // the arrow keys work while the main window has focus.
            bufferLoading.This_PreviewKeyDown(sender, e);
        }

        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            // The video and overlay are separate windows, so they are hidden and shown along with
            // the main window's minimize and restore; the main window is activated in either case.
            if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
            {
                Visibility = Visibility.Hidden;
                if (bufferLoading != null)
                {
                    bufferLoading.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                Visibility = Visibility.Visible;
                if (bufferLoading != null)
                {
                    bufferLoading.Visibility = Visibility.Visible;
                }
            }

            Application.Current.MainWindow.Activate();
        }

        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            _delayLocationTimer.Stop();
            _delayLocationTimer.Start();
        }

        private void BindingElement_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // Hides the controls popup and sizes both windows to the image's new size; for
                // example, an image resized to 800×450 makes the video and the overlay 800×450.
                _viewModel.ShowPopup = false;
                Width = e.NewSize.Width;
                Height = e.NewSize.Height;
                if (bufferLoading != null)
                {
                    bufferLoading.Width = e.NewSize.Width;
                    bufferLoading.Height = e.NewSize.Height;
                }

                Point location = new Point(0, 0);
                Point point = new Point(ActualWidth, ActualHeight);
                location = AlbumDetailDisplay.GetImagePosition(BindingElement);
                point = BindingElement.PointToScreen(point);
                point.X = point.X / AlbumDetailDisplay.Dpi;
                point.Y = point.Y / AlbumDetailDisplay.Dpi;
            }
            catch (Exception ex)
            {
                // Failures are written to both the BI log and the error log and then swallowed, so
                // a resize never throws out of the event handler.
                BiLogManager.Instance.OperateLog(UpLogType.AlbumGallery_Critical_Error, new Dictionary<string, object> {
                    { "BindingElement_SizeChanged", ex.Message}
                    });
                LogHelper.WriteErrorLog("BindingElement_SizeChanged" + ex.Message);
            }
            
        }

        private void _delayLocationTimer_Tick(object sender, EventArgs e)
        {
            _delayLocationTimer.Stop();
            ResetLocation();
        }

        private void _closeTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                _closeTimer.Stop();
                // Marks the view model closed, activates the main window, then closes the overlay,
                // this window and the player in that order; any exception is logged and swallowed.
                _viewModel.isVideoWindowClosed = true;
                Application.Current.MainWindow.Activate();
                if (bufferLoading != null)
                {
                    bufferLoading.Close();
                }
                Close();
                wpfMediaPlayer.close();
                wpfMediaPlayer.Dispose();
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.AlbumGallery_Critical_Error, new Dictionary<string, object> {
                    { "_closeTimer_Tick", ex.Message}
                    });
                LogHelper.WriteErrorLog("_closeTimer_Tick" + ex.Message);
            }
           
        }

        /// <summary>
        /// Used when no image was given to the constructor. It goes through the BindingElement
        /// setter, so a null image leaves the current binding as it is.
        /// </summary>
        public void ChangeBindingElement(System.Windows.Controls.Image image)
        {
            BindingElement = image;
        }

        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="duration">播放时长计时器</param>
        public void CloseAction(Stopwatch duration)
        {
            // Logs the play time as JSON; for example, a stopwatch at 12345 ms gives
            // {"duration":12345}.
            string loginfo = JsonConvert.SerializeObject(new Dictionary<string, long> {
                { "duration", duration.ElapsedMilliseconds}
                });
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.Video_Duration, OperateType.Click, 1, loginfo);
            mediaSet.Background = new SolidColorBrush(Colors.Transparent);
            Application.Current.MainWindow.LocationChanged -= MainWindow_LocationChanged;
            Application.Current.MainWindow.SizeChanged -= MainWindow_SizeChanged;
            Application.Current.MainWindow.StateChanged -= MainWindow_StateChanged;
            Application.Current.MainWindow.PreviewKeyDown -= MainWindow_PreviewKeyDown;
            Application.Current.MainWindow.IsVisibleChanged -= MainWindow_IsVisibleChanged;
            // Relies on a binding element having been set, either in the constructor or through
            // ChangeBindingElement.
            _bindingElement.SizeChanged -= BindingElement_SizeChanged;
            // The window and player are only hidden here; the close and dispose happen in
            // _closeTimer_Tick 0.2 s later.
            wpfMediaPlayer.Visible = false;
            Visibility = Visibility.Hidden;
            _closeTimer.Start();
        }

        public void SetSize(double width, double height, double pointX, double pointY)
        {
            try
            {
                // Sizes both windows to the given width and height; errors are logged and
                // swallowed as in BindingElement_SizeChanged.
                Width = width;
                Height = height;
                if (bufferLoading != null)
                {
                    bufferLoading.Width = width;
                    bufferLoading.Height = height;
                }

                Point point = new Point(BindingElement.ActualWidth, BindingElement.ActualHeight);
                point = BindingElement.PointToScreen(point);
                point.X = point.X / AlbumDetailDisplay.Dpi;
                point.Y = point.Y / AlbumDetailDisplay.Dpi;
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.AlbumGallery_Critical_Error, new Dictionary<string, object> {
                    { "SetSize", ex.Message}
                    });
                LogHelper.WriteErrorLog("SetSize" + ex.Message);
            }
            
        }

        public void SetLocation(double x, double y)
        {
            // Moves the video window and the overlay together, so the controls stay over the
            // video.
            Left = x;
            Top = y;
            if (bufferLoading != null)
            {
                bufferLoading.Left = x;
                bufferLoading.Top = y;
            }
        }

        private void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            ResetLocation();
        }

        private void ResetLocation()
        {
            try
            {
                // Skips while the window has no rendered size, such as before its first layout
                // pass.
                if (ActualHeight == 0 || ActualWidth == 0)
                    return;
                Point location = new Point(0, 0);
                Point point = new Point(ActualWidth, ActualHeight);

                location = AlbumDetailDisplay.GetImagePosition(BindingElement);
                point = BindingElement.PointToScreen(point);
                point.X = point.X / AlbumDetailDisplay.Dpi;
                point.Y = point.Y / AlbumDetailDisplay.Dpi;
                // Both windows move to the image's position as returned by
                // AlbumDetailDisplay.GetImagePosition.
                this.Left = location.X;
                this.Top = location.Y;
                if (bufferLoading != null)
                {
                    bufferLoading.Left = location.X;
                    bufferLoading.Top = location.Y;
                }
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.AlbumGallery_Critical_Error, new Dictionary<string, object> {
                    { "ResetLocation", ex.Message}
                    });
                LogHelper.WriteErrorLog("MainWindow_LocationChanged" + ex.Message);
            }
            
        }

        public void SetFullScreenIcon(bool isFullScreen)
        {
            _viewModel.IsFullScreen = isFullScreen;
            // Full-screen mode gives mediaSet a fixed dark grey background and windowed mode gives
            // it black; CloseAction later makes it transparent.
            if (isFullScreen)
            {
                mediaSet.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF333333"));
            }
            else
            {
                mediaSet.Background = new SolidColorBrush(Colors.Black);
            }
        }

        private void VideoPlayControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (isFirstLoad)
            {
                // Turns off the player's own control bar and stretches the video to the window,
                // leaving the controls to the overlay.
                _viewModel._axWmpBox.uiMode = "None";
                _viewModel._axWmpBox.stretchToFit = true;
                _viewModel.Play();
            }
            isFirstLoad = false;
            // The overlay is owned by this window and starts with its size and position.
            bufferLoading = new BufferLoading(_viewModel);
            bufferLoading.Owner = this;
            bufferLoading.Width = Width;
            bufferLoading.Height = Height;
            bufferLoading.Left = Left;
            bufferLoading.Top = Top;
            bufferLoading.Show();
        }

        private void This_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Keys pressed while this window has focus go to the same overlay handler as the main
            // window's keys.
            bufferLoading.This_PreviewKeyDown(sender, e);
        }
    }
}
