/*
 * Plays one recording at a time through a System.Media SoundPlayer. Play swaps in a new player
 * under a lock and loads the file on the thread pool. The loader starts playback only if its
 * player is still the current one, so a later Play, End or Delete wins. _player and Current change
 * together under _locker, and notifications to the page are sent outside it.
 */
using System;
using System.Media;
using System.Threading.Tasks;
using SyreBex.Common.Enum;
using SyreBex.Common.EventParameter;
using SyreBex.Common.Mvvm;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Utils.Helpers;

namespace SyreBex
{
    /// <summary>
    /// 录音播放器。门户的录音页（Portal.Business.SoundRecording）经 AppManager.SoundPlayManager 播放、暂停、删除、结束；
    /// 开始播放、暂停与播放失败经 Messenger（SoundPlayPCCallCommand、SoundPausePCCallCommand、SoundEndPCCallCommand）
    /// 由主界面告诉门户页面。End 不发通知：切换模块时主界面直接调用，播放失败时由调用方通知
    /// </summary>
    public class SoundPlayManager : ISoundPlayManager
    {
        /// <summary>
        /// Guards _player and Current; StopPlayer relies on its callers already holding it.
        /// </summary>
        private readonly object _locker = new object();
        private SoundPlayer _player;

        /// <summary>
        /// 正在播放（或已暂停）的录音，没有时为 null
        /// </summary>
        public MediaModel Current { get; private set; }

        /// <summary>
        /// 停下当前录音，在后台加载 model.fileurl，加载完成后播放
        /// </summary>
        public void Play(MediaModel model)
        {
            if (model == null || string.IsNullOrEmpty(model.fileurl))
            {
                return;
            }
            SoundPlayer player;
            lock (_locker)
            {
                StopPlayer();
                Current = model;
                player = _player = new SoundPlayer(model.fileurl);
            }
            // Load blocks until the whole file is read, possibly over the network, so it runs off
            // the calling thread.
            Task.Run(() => LoadAndPlay(player, model));
        }

        /// <summary>
        /// 加载失败（地址无效、网络断开）时结束播放并告诉页面
        /// </summary>
        private void LoadAndPlay(SoundPlayer player, MediaModel model)
        {
            try
            {
                // Loading happens outside the lock so Pause, End or another Play do not wait for
                // the download.
                player.Load();
                lock (_locker)
                {
                    // A later Play or End has replaced this player.
                    if (player != _player)
                    {
                        return;
                    }
                    // SoundPlayer.Play returns at once and plays on its own thread, so the lock is
                    // held only briefly.
                    player.Play();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
                lock (_locker)
                {
                    if (player != _player)
                    {
                        return;
                    }
                    // Only a failing player that is still current clears Current and tells the
                    // page; a replaced one just logs.
                    StopPlayer();
                }
                Notify("SoundEndPCCallCommand", "End", true);
                return;
            }
            Notify("SoundPlayPCCallCommand", "Play", model.serverPath);
        }

        /// <summary>
        /// 暂停：停止放音，保留当前录音
        /// </summary>
        public void Pause()
        {
            string serverPath;
            lock (_locker)
            {
                if (Current == null)
                {
                    return;
                }
                _player?.Stop();
                serverPath = Current.serverPath;
            }
            Notify("SoundPausePCCallCommand", "Pause", serverPath);
        }

        /// <summary>
        /// 删除录音：被删的录音中有正在播放的，就结束播放
        /// </summary>
        /// <param name="paths">被删录音的服务器路径</param>
        public void Delete(string paths)
        {
            bool playing;
            lock (_locker)
            {
                // Contains is a substring test on the paths string: "a/1.wav,a/2.wav" with
                // Current.serverPath "a/2.wav" ends playback.
                playing = Current != null && !string.IsNullOrEmpty(paths) && !string.IsNullOrEmpty(Current.serverPath)
                          && paths.Contains(Current.serverPath);
            }
            if (playing)
            {
                // The lock is released before End takes it again.
                End();
                Notify("SoundEndPCCallCommand", "End", true);
            }
        }

        /// <summary>
        /// 结束播放
        /// </summary>
        public void End()
        {
            lock (_locker)
            {
                StopPlayer();
            }
        }

        private void StopPlayer()
        {
            if (_player != null)
            {
                _player.Stop();
                _player.Dispose();
                _player = null;
            }
            // Current is cleared with the player, so Pause after End or a failed load returns
            // early.
            Current = null;
        }

        private static void Notify(string key, string method, object arg)
        {
            Messenger.Instance().Notify(key, new PCCallPortalEventArgs(ModuleType.Sound, method, arg));
        }
    }
}
