// Stand-in for the Windows Media Player ActiveX control as the AxImp wrapper exposes it
// (AxWMPLib.AxWindowsMediaPlayer in AxInterop.WMPLib). There is no media engine here: the control
// keeps the player's state (URL, play state, position, volume) as WMP reports it, raises
// PlayStateChange on each change, and draws nothing. Only the members the player code uses.
using System;
using System.Diagnostics;
using System.Windows.Forms;
using WMPLib;

namespace AxWMPLib
{
    public delegate void _WMPOCXEvents_PlayStateChangeEventHandler(object sender, _WMPOCXEvents_PlayStateChangeEvent e);

    /// <summary>
    /// PlayStateChange 事件参数：newState 为 WMPPlayState 的整数值
    /// </summary>
    public class _WMPOCXEvents_PlayStateChangeEvent
    {
        public int newState;

        public _WMPOCXEvents_PlayStateChangeEvent(int newState)
        {
            this.newState = newState;
        }
    }

    /// <summary>
    /// Windows Media Player 控件
    /// </summary>
    public class AxWindowsMediaPlayer : Control
    {
        private readonly PlayerControls _controls;
        private readonly PlayerSettings _settings = new PlayerSettings();
        private string _url = string.Empty;

        public AxWindowsMediaPlayer()
        {
            _controls = new PlayerControls(this);
        }

        public event _WMPOCXEvents_PlayStateChangeEventHandler PlayStateChange;

        /// <summary>
        /// "full", "mini" or "none": which of the player's own controls it shows
        /// </summary>
        public string uiMode { get; set; } = "full";

        public bool stretchToFit { get; set; }

        /// <summary>
        /// Setting a URL loads it and, with settings.autoStart (the default), starts playing it.
        /// An empty URL closes the media.
        /// </summary>
        public string URL
        {
            get { return _url; }
            set
            {
                _url = value ?? string.Empty;
                _controls.Reset();
                if (string.IsNullOrEmpty(_url))
                {
                    SetState(WMPPlayState.wmppsUndefined);
                    return;
                }

                SetState(WMPPlayState.wmppsTransitioning);
                if (_settings.autoStart)
                {
                    _controls.play();
                }
                else
                {
                    SetState(WMPPlayState.wmppsReady);
                }
            }
        }

        public WMPPlayState playState { get; private set; } = WMPPlayState.wmppsUndefined;

        public IWMPControls Ctlcontrols
        {
            get { return _controls; }
        }

        public IWMPSettings settings
        {
            get { return _settings; }
        }

        public IWMPMedia currentMedia
        {
            get { return string.IsNullOrEmpty(_url) ? null : new PlayerMedia(_url); }
        }

        /// <summary>
        /// Stops playback and releases the media, as the player's close() does.
        /// </summary>
        public void close()
        {
            _controls.stop();
            _url = string.Empty;
            SetState(WMPPlayState.wmppsUndefined);
        }

        internal void SetState(WMPPlayState state)
        {
            if (playState == state)
            {
                return;
            }

            playState = state;
            PlayStateChange?.Invoke(this, new _WMPOCXEvents_PlayStateChangeEvent((int)state));
        }

        private class PlayerControls : IWMPControls
        {
            private readonly AxWindowsMediaPlayer _owner;
            private readonly Stopwatch _clock = new Stopwatch();
            private double _startPosition;

            public PlayerControls(AxWindowsMediaPlayer owner)
            {
                _owner = owner;
            }

            public double currentPosition
            {
                get { return _startPosition + _clock.Elapsed.TotalSeconds; }
                set
                {
                    _startPosition = Math.Max(0, value);
                    if (_clock.IsRunning)
                    {
                        _clock.Restart();
                    }
                    else
                    {
                        _clock.Reset();
                    }
                }
            }

            public void play()
            {
                if (string.IsNullOrEmpty(_owner.URL))
                {
                    return;
                }

                _clock.Start();
                _owner.SetState(WMPPlayState.wmppsPlaying);
            }

            public void pause()
            {
                if (_owner.playState != WMPPlayState.wmppsPlaying)
                {
                    return;
                }

                _clock.Stop();
                _owner.SetState(WMPPlayState.wmppsPaused);
            }

            public void stop()
            {
                Reset();
                _owner.SetState(WMPPlayState.wmppsStopped);
            }

            internal void Reset()
            {
                _clock.Reset();
                _startPosition = 0;
            }
        }

        private class PlayerSettings : IWMPSettings
        {
            private int _volume = 50;

            public bool autoStart { get; set; } = true;

            public bool mute { get; set; }

            /// <summary>
            /// 0 to 100
            /// </summary>
            public int volume
            {
                get { return _volume; }
                set { _volume = Math.Max(0, Math.Min(100, value)); }
            }
        }

        private class PlayerMedia : IWMPMedia
        {
            public PlayerMedia(string url)
            {
                sourceURL = url;
            }

            public string sourceURL { get; }

            /// <summary>
            /// Without a decoder the length of the media is not known: 0, as WMP reports before the
            /// media is opened.
            /// </summary>
            public double duration
            {
                get { return 0; }
            }
        }
    }
}
