/*
 * Keeps the sync process running while the sync disk is on. InitTimer starts a 5-second timer
 * whose callback, CheckSyncProcess, relaunches the sync executable from the application folder
 * when no process of that name exists. The check needs a sync root set through SetSyncRoot, and it
 * is skipped while MonitorReset(true) is in effect. StopSyncMonitor disposes the timer, and a
 * later InitTimer creates a new one.
 */
using SyreBex.Common.Enum;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 同步盘进程守护：同步盘开启后定时检查同步进程，意外退出时重新启动
    /// </summary>
    public class MonitorHelper
    {
        #region private members

        /// <summary>
        /// Process name without ".exe"; it is used both to look for running instances and to build
        /// the executable path.
        /// </summary>
        private const string SyncProcessName = "GalvorioSyncFile";

        /// <summary>
        /// Check interval of the sync process, in milliseconds.
        /// </summary>
        private const int CheckInterval = 5000;

        /// <summary>
        /// Guards creating and disposing _timer, so InitTimer and StopSyncMonitor cannot race into
        /// two timers or a disposed one still being referenced.
        /// </summary>
        private readonly object _locker = new object();

        private Timer _timer;

        private string _syncRoot;

        /// <summary>
        /// True while the sync process is meant to be stopped (logout, sync switched off).
        /// </summary>
        private bool _isReset;

        /// <summary>
        /// Receives the sync root and is invoked on every InitTimer call when a root is set; its
        /// bool result is ignored.
        /// </summary>
        private Func<string, bool> _copySyncDiskDocument;

        #endregion

        /// <summary>
        /// One shared monitor, so the whole client works with a single timer and a single sync
        /// root.
        /// </summary>
        public static MonitorHelper Instance { get; } = new MonitorHelper();

        /// <summary>
        /// 设置同步根目录
        /// </summary>
        public void SetSyncRoot(string syncRoot)
        {
            _syncRoot = syncRoot;
        }

        /// <summary>
        /// 设置向同步根目录复制同步盘说明文档的方法，开始守护时以同步根目录调用
        /// </summary>
        public void SetCopySyncDiskDocumentFunc(Func<string, bool> copySyncDiskDocument)
        {
            _copySyncDiskDocument = copySyncDiskDocument;
        }

        /// <summary>
        /// 开始定时守护同步进程
        /// </summary>
        public void InitTimer()
        {
            // Calling InitTimer while the timer is already running only clears _isReset and keeps
            // the existing schedule.
            lock (_locker)
            {
                _isReset = false;
                if (_timer == null)
                {
                    // The first check runs 5000 ms after start and then every 5000 ms, on
                    // thread-pool threads.
                    _timer = new Timer(_ => CheckSyncProcess(), null, CheckInterval, CheckInterval);
                }
            }
            // The document copy runs outside the lock and is repeated on every call, including
            // when the timer already existed.
            if (!string.IsNullOrEmpty(_syncRoot))
            {
                _copySyncDiskDocument?.Invoke(_syncRoot);
            }
        }

        /// <summary>
        /// isReset为true时同步进程将被有意停止，不再重启；false时恢复守护
        /// </summary>
        public void MonitorReset(bool isReset)
        {
            _isReset = isReset;
        }

        /// <summary>
        /// 停止守护
        /// </summary>
        public void StopSyncMonitor()
        {
            lock (_locker)
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        private void CheckSyncProcess()
        {
            try
            {
                // Returns early when a stop is intended, no root is set, or any process with the
                // sync name is already running.
                if (_isReset || string.IsNullOrEmpty(_syncRoot) || Process.GetProcessesByName(SyncProcessName).Length > 0)
                {
                    return;
                }
                string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SyncProcessName + ".exe");
                if (File.Exists(exe))
                {
                    LogHelper.WriteTraceLog(ModuleType.GalvorioSyncDrive, UpLogType.Lifecycle, nameof(MonitorHelper), nameof(CheckSyncProcess), "restart sync process");
                    // The executable starts with FileHelper.GetUtf8 of the sync root as its
                    // argument string.
                    Process.Start(exe, FileHelper.GetUtf8(_syncRoot));
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so one failed check does not stop later
                // timer ticks.
                LogHelper.WriteErrorLog(ex);
            }
        }
    }
}
