// Stand-in for the Windows Media Player type library interop (WMPLib, wmp.dll): the play states and
// the controls, settings and media interfaces that AxWMPLib.AxWindowsMediaPlayer exposes. Only the
// members the player code uses.
namespace WMPLib
{
    /// <summary>
    /// 播放状态（取值与 wmp.dll 相同）
    /// </summary>
    public enum WMPPlayState
    {
        wmppsUndefined = 0,
        wmppsStopped = 1,
        wmppsPaused = 2,
        wmppsPlaying = 3,
        wmppsScanForward = 4,
        wmppsScanReverse = 5,
        wmppsBuffering = 6,
        wmppsWaiting = 7,
        wmppsMediaEnded = 8,
        wmppsTransitioning = 9,
        wmppsReady = 10,
        wmppsReconnecting = 11,
        wmppsLast = 12
    }

    public interface IWMPControls
    {
        /// <summary>
        /// 当前播放位置（秒）
        /// </summary>
        double currentPosition { get; set; }

        void play();

        void pause();

        void stop();
    }

    public interface IWMPSettings
    {
        bool autoStart { get; set; }

        bool mute { get; set; }

        int volume { get; set; }
    }

    public interface IWMPMedia
    {
        string sourceURL { get; }

        /// <summary>
        /// 时长（秒）
        /// </summary>
        double duration { get; }
    }
}
