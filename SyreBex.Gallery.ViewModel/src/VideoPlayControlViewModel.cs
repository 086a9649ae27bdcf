/*
 * Controls one playback session in the media player control that the view assigns to _axWmpBox.
 * Play loads VideoUrl and starts a duration stopwatch and a 500 ms position timer. From then on,
 * the player's state-change event drives IsPlaying, the buffering indicator, Duration and the
 * reset at the end. The bar's commands pause, resume or seek the same control, and Volume reads
 * and writes the control's settings directly. Close can come from the command or from the
 * "CloseVideo" and "PageChangeCloseVideo" messages; it stops everything once and hands the
 * stopwatch to CloseAction. Until _axWmpBox is set, every player action is skipped.
 */
using AxWMPLib;
using SyreBex.Common.Mvvm;
using SyreBex.Interface;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;
using WMPLib;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// Drives the video player window (the Windows Media Player control) and its control bar:
    /// play/pause, position, volume, buffering, full screen and close. It lives in the gallery view
    /// model assembly under the namespace the player views import.
    /// </summary>
    public class VideoPlayControlViewModel : BindableBase, IVideoPlayManager
    {
        /// <summary>
        /// 播放器控件, 由视图在初始化后设置
        /// </summary>
        public AxWindowsMediaPlayer _axWmpBox;

        /// <summary>
        /// 视频窗口已关闭
        /// </summary>
        public bool isVideoWindowClosed;

        /// <summary>
        /// 播放时长计时, 关闭时记入日志
        /// </summary>
        private readonly Stopwatch _playDuration = new Stopwatch();

        /// <summary>
        /// 播放进度刷新
        /// </summary>
        private readonly DispatcherTimer _positionTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };

        /// <summary>
        /// Set by the first Close and never cleared, so a later Close from the command or a message
        /// does nothing.
        /// </summary>
        private bool _isClosed;

        /// <summary>
        /// 视频地址(本地路径或云端地址)
        /// </summary>
        public string VideoUrl { get; set; }

        private bool _isFullScreen;

        public bool IsFullScreen
        {
            get { return _isFullScreen; }
            set { SetProperty(ref _isFullScreen, value); }
        }

        private bool _showPopup;

        /// <summary>
        /// 控制栏是否显示
        /// </summary>
        public bool ShowPopup
        {
            get { return _showPopup; }
            set { SetProperty(ref _showPopup, value); }
        }

        private bool _showVolumePopup;

        /// <summary>
        /// 音量弹窗是否显示
        /// </summary>
        public bool ShowVolumePopup
        {
            get { return _showVolumePopup; }
            set { SetProperty(ref _showVolumePopup, value); }
        }

        private bool _isPlaying;

        public bool IsPlaying
        {
            get { return _isPlaying; }
            set { SetProperty(ref _isPlaying, value); }
        }

        private double _duration;

        /// <summary>
        /// 时长(秒)
        /// </summary>
        public double Duration
        {
            get { return _duration; }
            set { SetProperty(ref _duration, value); }
        }

        /// <summary>
        /// 音量 0-100
        /// </summary>
        public int Volume
        {
            // Without a player the slider sees a default of 50.
            get { return _axWmpBox == null ? 50 : _axWmpBox.settings.volume; }
            set
            {
                if (_axWmpBox != null)
                {
                    _axWmpBox.settings.volume = value;
                }
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// 命令 播放/暂停
        /// </summary>
        public RelayCommand PlayOrPauseCommand { get; set; }

        /// <summary>
        /// 命令 跳到指定秒数
        /// </summary>
        public RelayCommand<double> SeekCommand { get; set; }

        /// <summary>
        /// 命令 关闭视频
        /// </summary>
        public RelayCommand CloseCommand { get; set; }

        /// <summary>
        /// 关闭视频, 参数为播放时长
        /// </summary>
        public event Action<Stopwatch> CloseAction;

        /// <summary>
        /// 缓冲提示显示/隐藏
        /// </summary>
        public event Action<Visibility> ShowLoadProgressChange;

        /// <summary>
        /// 播放位置(秒)
        /// </summary>
        public event Action<double> ChangeCurrentTime;

        public VideoPlayControlViewModel()
        {
            // The bar's button always brings the control bar up; callers of PlayOrPause(false)
            // toggle playback without showing it.
            PlayOrPauseCommand = new RelayCommand(() => PlayOrPause(true));
            SeekCommand = new RelayCommand<double>(Seek);
            CloseCommand = new RelayCommand(Close);
            // Once Play starts the timer, it pushes the control's position in seconds every 500
            // ms, whether playing or paused, until Close stops it.
            _positionTimer.Tick += (s, e) =>
            {
                if (_axWmpBox != null)
                {
                    ChangeCurrentTime?.Invoke(_axWmpBox.Ctlcontrols.currentPosition);
                }
            };
            // The preview asks the player to close when it moves on or closes; the page switch of
            // the main window does the same.
            Messenger.Instance().Register("CloseVideo", Close);
            Messenger.Instance().Register("PageChangeCloseVideo", Close);
        }

        /// <summary>
        /// 开始播放 VideoUrl
        /// </summary>
        public void Play()
        {
            // There is nothing to play until the view has set the control and a URL has been
            // assigned.
            if (_axWmpBox == null || string.IsNullOrEmpty(VideoUrl))
            {
                return;
            }
            // Removing the handler before adding it keeps exactly one handler, even when Play runs
            // more than once on the same control.
            _axWmpBox.PlayStateChange -= AxWmpBox_PlayStateChange;
            _axWmpBox.PlayStateChange += AxWmpBox_PlayStateChange;
            // The buffering indicator shows at once; the Playing state hides it again.
            ShowLoadProgressChange?.Invoke(Visibility.Visible);
            _axWmpBox.URL = VideoUrl;
            _axWmpBox.Ctlcontrols.play();
            // Start resumes rather than resets, so repeated Play calls add up into one total that
            // is passed on at Close.
            _playDuration.Start();
            _positionTimer.Start();
        }

        /// <summary>
        /// 播放中则暂停, 否则继续; showPopup 时显示控制栏
        /// </summary>
        public void PlayOrPause(bool showPopup)
        {
            if (_axWmpBox == null)
            {
                return;
            }
            if (showPopup)
            {
                ShowPopup = true;
            }
            // A finished or stopped video restarts from 0 instead of resuming at its end; any
            // other state, such as paused or ready, just plays.
            if (_axWmpBox.playState == WMPPlayState.wmppsPlaying)
            {
                _axWmpBox.Ctlcontrols.pause();
            }
            else if (_axWmpBox.playState == WMPPlayState.wmppsMediaEnded || _axWmpBox.playState == WMPPlayState.wmppsStopped)
            {
                _axWmpBox.Ctlcontrols.currentPosition = 0;
                _axWmpBox.Ctlcontrols.play();
            }
            else
            {
                _axWmpBox.Ctlcontrols.play();
            }
        }

        private void Seek(double seconds)
        {
            if (_axWmpBox != null)
            {
                // The position is set directly in seconds; no clamping to Duration happens here.
                _axWmpBox.Ctlcontrols.currentPosition = seconds;
            }
        }

        private void AxWmpBox_PlayStateChange(object sender, _WMPOCXEvents_PlayStateChangeEvent e)
        {
            WMPPlayState state = (WMPPlayState)e.newState;
            // IsPlaying is updated before the switch, so every state, including those the switch
            // ignores, leaves it correct.
            IsPlaying = state == WMPPlayState.wmppsPlaying;
            switch (state)
            {
                case WMPPlayState.wmppsBuffering:
                case WMPPlayState.wmppsTransitioning:
                case WMPPlayState.wmppsWaiting:
                    ShowLoadProgressChange?.Invoke(Visibility.Visible);
                    break;
                case WMPPlayState.wmppsPlaying:
                    ShowLoadProgressChange?.Invoke(Visibility.Collapsed);
                    // Duration is read on each change to Playing; if currentMedia is null, the
                    // previous Duration stays.
                    if (_axWmpBox.currentMedia != null)
                    {
                        Duration = _axWmpBox.currentMedia.duration;
                    }
                    break;
                case WMPPlayState.wmppsMediaEnded:
                case WMPPlayState.wmppsStopped:
                    ShowLoadProgressChange?.Invoke(Visibility.Collapsed);
                    // The position readout drops back to 0 and listeners learn that playback
                    // ended; this branch does not close the window.
                    ChangeCurrentTime?.Invoke(0);
                    Messenger.Instance().Notify("VideoStop");
                    break;
            }
        }

        /// <summary>
        /// 停止并关闭视频窗口(一次)
        /// </summary>
        private void Close()
        {
            if (_isClosed || isVideoWindowClosed)
            {
                return;
            }
            // The flag is set before any work, so a message that arrives during the callbacks
            // below cannot start a second close.
            _isClosed = true;
            _positionTimer.Stop();
            // Both stop before CloseAction runs, so the elapsed time it receives is final.
            _playDuration.Stop();
            if (_axWmpBox != null)
            {
                // The handler is unhooked before stop(), so stopping here never runs the
                // end-of-playback branch; VideoStop is sent once below instead.
                _axWmpBox.PlayStateChange -= AxWmpBox_PlayStateChange;
                _axWmpBox.Ctlcontrols.stop();
            }
            Messenger.Instance().Notify("VideoStop");
            CloseAction?.Invoke(_playDuration);
        }
    }
}
