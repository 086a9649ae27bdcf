/*
 * Runs the controls overlay for the video player. It binds to the shared VideoPlayControlViewModel
 * and shows the controls popup when the mouse moves. It hides the popup 3 s after the last
 * activity, unless the volume popup is open. Playback time is mirrored onto the time slider,
 * except while the user holds the slider's track. Key presses forwarded here toggle play, leave
 * full screen or move between album items, and the track handlers are attached in ContentRendered,
 * once the slider's template exists.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using SyreBex.Common.Mvvm;
using SyreBex.Controls;
using SyreBex.Global;
using SyreBex.ViewModel;

namespace SyreBex.Gallery
{
    /// <summary>
    /// BufferLoading.xaml 的交互逻辑
    /// </summary>
    public partial class BufferLoading : Window
    {
        private VideoPlayControlViewModel _viewModel;
        /// <summary>
        /// One-shot 3 s countdown; each restart pushes the hiding of ShowPopup back by another 3 s.
        /// </summary>
        DispatcherTimer _timerPopupHidden = new DispatcherTimer();
        /// <summary>
        /// Last pointer position, so a PreviewMouseMove at the same position neither reshows the
        /// popup nor restarts the countdown.
        /// </summary>
        private double mouseX = 0;
        private double mouseY = 0;
        /// <summary>
        /// True while the left button is down on the slider's track. It blocks ChangeCurrentTime,
        /// so playback updates don't move the slider under the user's drag.
        /// </summary>
        bool forbidCurrentTime = false;

        public BufferLoading(VideoPlayControlViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            _viewModel.ShowLoadProgressChange += ShowLoadProgressChange;
            _viewModel.ChangeCurrentTime += ChangeCurrentTime;
            DataContext = viewModel;
            PreviewMouseMove += BufferLoading_PreviewMouseMove;
            ContentRendered += BufferLoading_ContentRendered;
            _timerPopupHidden.Interval = TimeSpan.FromSeconds(3);
            _timerPopupHidden.Tick += timerPopupHidden_Tick;
        }

        private void BufferLoading_ContentRendered(object sender, EventArgs e)
        {
            // PART_Track exists only once the slider's template is applied, which is why the
            // lookup runs on ContentRendered and not in the constructor.
            Track _track = TreeHelper.FindChild<Track>(timeSlider, "PART_Track");
            if (_track != null)
            {
                // handledEventsToo is true, so these handlers still run when the track or its
                // thumb marks the mouse events handled.
                _track.AddHandler(PreviewMouseMoveEvent, new MouseEventHandler(E_MouseMove), true);
                _track.AddHandler(MouseLeaveEvent, new MouseEventHandler(E_MouseLeave), true);
                _track.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(E_PreviewMouseLeftButtonDown), true);
                _track.AddHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(E_PreviewMouseLeftButtonUp), true);
            }
        }

        private void timerPopupHidden_Tick(object sender, EventArgs e)
        {
            // The countdown stops after one tick; if the volume popup is open the controls stay
            // visible until later activity restarts the timer.
            _timerPopupHidden.Stop();
            if (!_viewModel.ShowVolumePopup)
            {
                _viewModel.ShowPopup = false;
            }
        }

        private void BufferLoading_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point point = e.GetPosition(this);
            if (mouseX != point.X || mouseY != point.Y)
            {
                _timerPopupHidden.Stop();
                _viewModel.ShowPopup = true;
                _timerPopupHidden.Start();
            }
            mouseX = point.X;
            mouseY = point.Y;
        }

        private void E_MouseMove(object sender, MouseEventArgs e)
        {
            // The button state is re-read on every move over the track, so a release missed
            // elsewhere clears the flag on the next move.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                forbidCurrentTime = true;
            }
            else
            {
                forbidCurrentTime = false;
            }
        }

        private void E_MouseLeave(object sender, MouseEventArgs e)
        {
            forbidCurrentTime = false;
        }

        private void E_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            forbidCurrentTime = false;
        }

        private void E_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            forbidCurrentTime = true;
        }

        private void ChangeCurrentTime(double obj)
        {
            if (!forbidCurrentTime)
            {
                // Example: while the user drags the thumb, ChangeCurrentTime(42.0) is dropped and
                // the slider keeps the drag position; after button up the next update sets it
                // again.
                timeSlider.Value = obj;
            }
        }

        private void ShowLoadProgressChange(Visibility obj)
        {
            loading.Visibility = obj;
        }

        private void Fullscreen_Click(object sender, RoutedEventArgs e)
        {
            // The message is chosen from the current IsFullScreen, so each click sends the
            // opposite of the present state.
            if (_viewModel.IsFullScreen)
            {
                Messenger.Instance().Notify("CloseFullScreen");
            }
            else
            {
                Messenger.Instance().Notify("OpenFullScreen");
            }
        }

        private void CbVolumn_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.ShowVolumePopup = true;
        }

        private void CbVolumn_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ForbidButtonKey(e);
        }

        /// <summary>
        /// 禁用Button的回车和空格键导致触发自带的click事件的快捷键
        /// </summary>
        /// <param name="e"></param>
        private void ForbidButtonKey(KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        private void Button_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ForbidButtonKey(e);
        }

        private void Button_PreviewKeyDown_1(object sender, KeyEventArgs e)
        {
            ForbidButtonKey(e);
        }

        private void Window_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A click restarts the 3 s countdown without reshowing the popup.
            _timerPopupHidden.Stop();
            _timerPopupHidden.Start();
        }

        /// <summary>
        /// Public because VideoPlayControl forwards key presses here from its own window and from
        /// the main window.
        /// </summary>
        public void This_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                _timerPopupHidden.Stop();
                // Space shows the controls and restarts the countdown before toggling play.
                _viewModel.ShowPopup = true;
                _timerPopupHidden.Start();
                _viewModel.PlayOrPause(true);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                AppManager.Instance.AlbumDetailFullScreen.CloseFullScreen();
                e.Handled = true;
            }
            else if (e.Key == Key.Left || e.Key == Key.NumPad4)
            {
                if (AppManager.Instance.AlbumDetailManager != null)
                {
                    // Arrow keys are marked handled even when there is no AlbumDetailManager, so
                    // they never reach later handlers.
                    AppManager.Instance.AlbumDetailManager.LeftMove();
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Right || e.Key == Key.NumPad6)
            {
                if (AppManager.Instance.AlbumDetailManager != null)
                {
                    AppManager.Instance.AlbumDetailManager.RightMove();
                }
                e.Handled = true;
            }
        }
    }
}
