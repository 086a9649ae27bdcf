/*
 * Keeps the local gallery and the cloud album service in step, in both directions, through two
 * interfaces that Init stores in static fields. A request comes in through Sync, which can be
 * called directly or through the callback registered with the local side. Sync rejects the request
 * or queues at most one background task. That task runs StartSync, which first downloads cloud
 * changes by comparing album, file and clear versions. If local changes are pending, it then takes
 * a cloud sync lock, renewed by a heartbeat thread, uploads album and file changes in batches,
 * downloads again and releases the lock. All state is static and shared: cancelTask is checked
 * between steps and raised as OperationCanceledException, and tempVersion together with stored
 * cursors lets an interrupted incremental download resume.
 */
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.ServiceModel.CloudPhoto;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Service.Briefing;
using SyreBex.Service.Static;
using SyreBex.Service.UpDownLoad;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SyreBex.Service.Sync
{

    /// <summary>
    /// 同步入口类
    /// </summary>
    public class SyncHelper
    {
        /// <summary>
        /// Set only by Init and dereferenced without checks by almost every method below, so Init
        /// has to run before any sync request.
        /// </summary>
        private static ISyncLocalOperation _localOperation;
        private static ISyncServiceOperation _serviceOperation;

        /// <summary>
        /// _lock serializes getting the cloud lock, releasing it and uploading created albums.
        /// _syncLock only guards the check-then-create of _syncTask in Sync.
        /// </summary>
        private static readonly object _lock = new object();
        private static readonly object _syncLock = new object();

        // 等待同步请求的最长时间（秒）
        private static readonly int _waitTime = 10;
        /// <summary>
        /// Set by Sync for the request types listed there. A queued task polls this flag every
        /// millisecond for up to _waitTime seconds, then runs whether or not the flag was set.
        /// </summary>
        private static bool _isExecute = false;
        private static SyncStatus _syncStatus = SyncStatus.Synced;
        /// <summary>
        /// Passed by reference into GetLock, so GetLock sees the field itself, including StopSync
        /// setting it true. InitSync clears it again.
        /// </summary>
        private static bool exitGetLock = false;
        /// <summary>
        /// Polled every 10 ms by the heartbeat thread, which exits once it is true. ReleaseLock
        /// sets it and only InitSync clears it.
        /// </summary>
        private static bool stopKeepLock = false;
        /// <summary>
        /// Cloud file version targeted by the current incremental download, or -1 when there is
        /// none. Cursors saved locally carry this value, so a later run reuses them only if it
        /// targets the same version.
        /// </summary>
        private static long tempVersion = -1L;
        /// <summary>
        /// Cooperative cancellation flag, set by StopSync or by a failed heartbeat and cleared by
        /// InitSync. Sync steps check it and throw OperationCanceledException, which StartSync
        /// catches.
        /// </summary>
        private static bool cancelTask = false;
        /// <summary>
        /// Non-null from the moment a task is queued until that task clears it, and while non-null,
        /// Sync queues nothing new.
        /// </summary>
        private static Task _syncTask = null;
        /// <summary>
        /// Heartbeat thread started by KeepLock. ReleaseLock waits for it to stop before giving the
        /// token back.
        /// </summary>
        private static Thread keepLockThread = null;

        /// <summary>
        /// 云端相册或文件有更新时的事件
        /// </summary>
        public static event Action<Dictionary<Model.SqlTable.Gallery.Album, int>, List<Model.ServiceModel.FileInfo>> HasUpdate;



        /// <summary>
        /// 当同步状态发生变化时需要通知外面
        /// </summary>
        public static event Action<SyncStatus> StatusUpdate;


        /// <summary>
        /// 清空gallery的事件
        /// </summary>
        public static event Action ClearGallery; 

        // 当前同步状态
        public static SyncStatus SyncStatus
        {
            get { return _syncStatus; }
            // Any value other than Synced is always stored, and every stored value raises
            // StatusUpdate, even when it is equal to the current value.
            private set
            {
                // 只有在更新或上传过程中，才允许把同步状态改为已同步。
                if (value == SyncStatus.Synced
                    && (_syncStatus != SyncStatus.Uploading && _syncStatus != SyncStatus.UpdateAlbums))
                {
                    // Example: InitSync sets PendingSync. If neither version changed and nothing
                    // needs uploading, the Synced assignment at the end of StartSync is dropped
                    // here, and the status stays PendingSync with no event.
                    return;
                }

                _syncStatus = value;
                StatusUpdate?.Invoke(value);
            }
        }

        /// <summary>
        /// 判断gallery有没有在进行同步
        /// </summary>
        public static bool IsSyncing { get; set; } = false;


        /// <summary>
        /// 加载本地事件
        /// </summary>
        public static void Init(ISyncLocalOperation localOperation, ISyncServiceOperation serviceOperation)
        {
            // Throws on a null argument. GetPush then hands Sync to the local side as the callback
            // it uses to request a sync.
            _localOperation = localOperation ?? throw new Exception("参数localOperatrion为null");
            _serviceOperation = serviceOperation ?? throw new Exception("参数serviceOperation为null");

            // 本地操作类绑定发送同步请求事件
            _localOperation.GetPush(Sync);
        }

        /// <summary>
        /// 同步逻辑入口
        /// </summary>
        public static void Sync(SyncType type)
        {
            // The three checks run in this order, and a rejected request is only logged; nothing
            // is queued or remembered for later.
            if (_serviceOperation.IsLimiting())
            {
                LogHelper.WriteSyncLog("Can not Sync Because Account is Limiting");
                return;
            }

            if (AppManager.Instance.Gallery != null && !AppManager.Instance.Gallery.IsLocalDataLoaded())
            {
                LogHelper.WriteSyncLog("Can not Sync Because GalleryLocalData Not Loaded");
                return;
            }

            // CheckServer is the only type allowed while offline. Any type is refused while
            // IsSyncing is true, and that flag is set before StartSync runs and cleared inside it.
            if ((DataTimingCheck.IsOffLine && (type != SyncType.CheckServer)) || IsSyncing)
            {
                LogHelper.WriteSyncLog("Can not Sync by " + DataTimingCheck.IsOffLine.ToString() + " or " + IsSyncing.ToString());
                return;
            }

            lock (_syncLock)
            {
                // These types mark the request as ready to run now. Any other type only creates a
                // task that waits up to _waitTime seconds for such a request to arrive.
                if (type == SyncType.Open
                    || type == SyncType.CheckServer
                    || type == SyncType.AlbumListVersion
                    || type == SyncType.FileInfoVersion
                    || type == SyncType.ClearVersion
                    || type == SyncType.CreateAlbum)
                {
                    _isExecute = true;
                }

                // Example: a request of another type queues a task at t=0. An Open request at t=3
                // s sets _isExecute, returns here, and the queued task starts syncing at about t=3
                // s instead of t=10 s.
                if (_syncTask != null)
                {
                    return;
                }

                _syncTask = new Task(() =>
                {
                    // The copy keeps the type of the request that created the task; later requests
                    // that return early above never change it.
                    var syncType = type;

                    // The wait ends at the first poll where _isExecute is true, or after more than
                    // _waitTime seconds at most.
                    var startTime = DateTime.Now;
                    while ((DateTime.Now - startTime).TotalSeconds <= _waitTime)
                    {
                        if (_isExecute)
                        {
                            break;
                        }
                        Thread.Sleep(1);
                    }

                    // When a briefing is running, the task clears both _isExecute and _syncTask,
                    // so the next request starts over from the beginning.
                    if (BriefingHelper.Instance.IsExecuting)
                    {
                        LogHelper.WriteSyncLog("Can not Sync by is Briefing");
                        _isExecute = false;
                        _syncTask = null;
                        return;
                    }

                    IsSyncing = true;
                    LogHelper.WriteSyncLog("Begin Sync By : " + syncType.ToString());
                    // StartSync is async void, so it returns here at its first await that does not
                    // finish at once, and _syncTask can be cleared while uploading goes on.
                    // IsSyncing, still true, is then what keeps further requests out.
                    StartSync();
                    _isExecute = false;
                    _syncTask = null;
                });

                _syncTask.Start();
            }
        }

        /// <summary>
        /// 当等待超过同步时间 认为等待结束
        /// </summary>
        public static void ResetStatus()
        {
            // PendingSync always passes the setter's check, so this always stores the value and
            // raises StatusUpdate.
            SyncStatus = SyncStatus.PendingSync;
        }


        /// <summary> 暂停云盘模块的同步
        /// 
        /// </summary>
        public static async Task<bool> StopSync()
        {
            // Raising both flags makes the running sync throw at its next cancelTask check, and
            // lets GetLock see the exit request through its by-reference argument.
            exitGetLock = true;
            cancelTask = true;

            if (_syncTask != null)
            {
                LogHelper.WriteSyncLog("Begin Close Window SyncTask Status is " + _syncTask.Status.ToString());
            }

            var startTime = DateTime.Now;


            // Polls every 10 ms while a task is in the Running state, and gives up after 1000 *
            // 100 ms, that is 100 seconds. The loop also ends as soon as the task clears
            // _syncTask.
            while (_syncTask != null && _syncTask.Status == System.Threading.Tasks.TaskStatus.Running)
            {
                if ((DateTime.Now - startTime).TotalMilliseconds > 1000 * 100)
                {
                    break;
                }
                await Task.Delay(10);
            }

            // Runs after the wait whether or not the task finished, so the heartbeat stops and any
            // held lock token is returned. The method always returns true.
            await ReleaseLock();

            return true;
        }

        /// <summary>
        /// 同步逻辑
        /// </summary>
        private static async void StartSync()
        {
            try
            {
                // The steps run in a fixed order: initialization check, CanSync, InitSync,
                // download, then upload. Cancellation and errors end in separate handlers that set
                // different statuses.
                if (_localOperation == null || _serviceOperation == null)
                {
                    throw new Exception("未初始化");
                }

                // When the local side cannot sync, the status becomes NotSupport. No lock was
                // taken, so there is nothing to release.
                if (!_localOperation.CanSync())
                {
                    IsSyncing = false;
                    SyncStatus = SyncStatus.NotSupport;
                    return;
                }

                // 初始化同步状态
                InitSync();

                LogHelper.WriteSyncLog("Begin Sync");

                DownLoadFromCloud();

                await Upload();

                // IsSyncing is cleared before the Synced assignment, and that assignment only
                // takes effect if Upload left the status at Uploading or the download left it at
                // UpdateAlbums.
                IsSyncing = false;

                SyncStatus = SyncStatus.Synced;

                LogHelper.WriteSyncLog("Sync Success");
            }
            catch (OperationCanceledException e)
            {
                // Reached on StopSync, a failed heartbeat or a needed gallery clear. The lock is
                // released here because the exception may have left Upload after Lock and before
                // its own ReleaseLock.
                SyncUploadFiles.Instance.UploadStatus = false;
                IsSyncing = false;
                SyncStatus = SyncStatus.NotSupport;

                await ReleaseLock();
                LogHelper.WriteSyncLog("Stop Sync");
                BiLogManager.Instance.OperateLog(UpLogType.Gallery_BG02_Msg01_2, "6", "Stop Sync", new Dictionary<string, object>()
                {
                    ["SyncStop"] = e.Message.ToString()
                });
            }
            catch (Exception ex)
            {
                // Any other failure, including a failed batch in SyncUpload, sets SyncFaild and
                // releases the lock the same way as cancellation does.
                SyncUploadFiles.Instance.UploadStatus = false;
                IsSyncing = false;
                SyncStatus = SyncStatus.SyncFaild;

                await ReleaseLock();
                LogHelper.WriteSyncLog("Sync Error By " + ex.Message.ToString());

                BiLogManager.Instance.OperateLog(UpLogType.Gallery_BG02_Msg01_2, "5", "Error Sync", new Dictionary<string, object>()
                {
                    ["SyncError"] = ex.Message.ToString()
                });
            }
        }

        /// <summary>
        ///  初始化同步状态
        /// </summary>
        private static void InitSync()
        {
            // Clearing cancelTask is what allows a sync after an earlier StopSync; otherwise
            // DownLoadFromCloud would throw on its first check.
            cancelTask = false;
            stopKeepLock = false;
            exitGetLock = false;
            tempVersion = -1L;
            SyncStatus = SyncStatus.PendingSync;
        }

        /// <summary>
        /// 从云端下载
        /// </summary>
        private static void DownLoadFromCloud(string cloudAlbumVersion = null, long cloudFileVersion = -1L, string cloudSyncToken = null)
        {
            // With no arguments, the versions come from a fresh GetCloudVersion call. Lock instead
            // passes the versions returned with the lock, but only when the album version and
            // token are non-null and the file version is above 0.
            if (cancelTask)
            {
                throw new OperationCanceledException();
            }

            string albumVersion = string.Empty;
            long fileVersion = -1;
            // 云空间清空信息标志位
            string clearVersion = string.Empty;
            string synctoken = string.Empty;

            //从云端获取信息
            if (cloudAlbumVersion != null && cloudFileVersion > 0 && cloudSyncToken != null)
            {
                // On this path clearVersion stays empty, so the clear check below is skipped for
                // versions supplied by Lock.
                albumVersion = cloudAlbumVersion;
                fileVersion = cloudFileVersion;
                synctoken = cloudSyncToken;
            }
            else
            {
                QueryVersionResponse ret = _serviceOperation.GetCloudVersion();

                // A null response or any non-zero code aborts the sync as an error, which
                // StartSync reports as SyncFaild.
                if (ret == null || ret.code != 0)
                {
                    throw new Exception("Get Cloud Version Failed！");
                }

                albumVersion = ret.albumListVersion;
                fileVersion = ret.latestVersion;
                clearVersion = ret.clearVersion;
                synctoken = ret.synctoken;
            }

            // 本地信息
            var localAbumVersion = _localOperation.GetLocalAlbumVersion();
            var localFileVersion = _localOperation.GetLocalFileVersion();
            var localClearVersion = _localOperation.GetLocalClearVersion();

            // The local side signals a missing value with null for the album and clear versions,
            // and with -1 for the file version.
            if (localAbumVersion == null || localFileVersion == -1L || localClearVersion == null)
            {
                throw new Exception("Get Local Version Failed！");
            }

            // 如果上次清空后 没有更新本地clear 本地 云端都清空 但是继续执行无用
            if (!string.IsNullOrEmpty(clearVersion) && !clearVersion.Equals(localClearVersion))
            {
                // The clear check runs before any album or file is downloaded. After ClearGallery
                // is raised, the rest of the sync ends through the cancellation path, so the
                // status becomes NotSupport and the lock is released.
                ClearGallery?.Invoke();
                LogHelper.WriteSyncLog("Need Clear Gallery!");
                throw new OperationCanceledException();
            }

            if (cancelTask)
            {
                throw new OperationCanceledException();
            }

            // 对比本地云端差别
            if (!localAbumVersion.Equals(albumVersion))
            {
                // Album versions are compared as strings. The local album version is stored only
                // after SyncAblum succeeds, so a failed album sync is retried by the next run.
                BiLogManager.Instance.OperateLog(UpLogType.Gallery_BG02_Msg06_4, "0", "GetCloudAlbumVersion", new Dictionary<string, object>()
                {
                    ["CloudAlbumVersion"] = albumVersion,
                    ["LocalAlbumVersion"] = localAbumVersion
                });

                SyncStatus = SyncStatus.UpdateAlbums;

                //下载更新相册
                if (!SyncAblum())
                {
                    throw new Exception("下载更新本地相册信息失败！");
                }

                _localOperation.SetLocalAlbumVersion(albumVersion);
            }

            if (cancelTask)
            {
                throw new OperationCanceledException();
            }

            //增量下载文件
            if (localFileVersion != fileVersion)
            {
                // File versions are compared for inequality, not order, so any difference starts
                // an incremental download from the local version.
                BiLogManager.Instance.OperateLog(UpLogType.Gallery_BG02_Msg06_4, "0", "GetCloudFileVersion", new Dictionary<string, object>()
                {
                    ["CloudFileVersion"] = fileVersion,
                    ["LocalFileVersion"] = localFileVersion
                });

                // tempVersion is set before SyncFiles runs, so every cursor saved during the
                // download is tagged with this target version.
                tempVersion = fileVersion;

                SyncStatus = SyncStatus.UpdateAlbums;
                // 同步文件
                if (!SyncFiles(localFileVersion))
                {
                    throw new Exception("下载更新本地相册文件失败！");
                }

                // Unlike the first query, this re-query checks only for null and not for a
                // non-zero code.
                var newQueyInfo = _serviceOperation.GetCloudVersion();
                if (newQueyInfo == null)
                {
                    throw new Exception("Get Cloud Version Failed！");
                }

                // 同步文件在进行一次查询版本 看是否同步成功 极端情况 本次同步文件时 刚好改变了版本
                if (newQueyInfo.latestVersion == fileVersion)
                {
                    // Example: local version 100, cloud version 120. If the re-query still reports
                    // 120, local becomes 120. If it reports 125, the sync throws and local stays
                    // 100, so the next sync downloads again from 100.
                    _localOperation.SetLocalFileVersion(fileVersion);
                }
                else
                {
                    throw new Exception("Increment Cloud Version HasChanged!");
                }
            }

            // The sync token is stored on every pass that gets this far, even when no version
            // differed.
            _localOperation.SetLocalSyncToken(synctoken);

            if (cancelTask)
            {
                throw new OperationCanceledException();
            }
        }

        /// <summary>
        /// 同步相册 
        /// </summary>
        private static bool SyncAblum()
        {
            // 从服务端全量获取相册
            var cloudAlbums = _serviceOperation.GetCloudAlbums();
            // Fetches the full cloud album list, lets the local side work out which albums differ,
            // and saves them. HasUpdate gets the album dictionary and a null file list.
            if (cloudAlbums == null)
            {
                return false;
            }

            // 获取有差异的相册
            var changedAlbums = _localOperation.GetCloudChangedAlbums(cloudAlbums);

            // 把修改后的结果保存到本地
            if (!_localOperation.SetLocalAlbums(changedAlbums))
            {
                return false;
            }

            // The cancel check comes after the save, so albums saved before cancellation stay
            // saved.
            if (changedAlbums.Count > 0)
            {
                HasUpdate?.Invoke(changedAlbums, null);
                LogHelper.WriteSyncLog("Changed Albums To OrigSource Count" + changedAlbums.Count.ToString());
            }

            if (cancelTask)
            {
                throw new OperationCanceledException();
            }

            return true;
        }

        /// <summary>
        /// 同步云空间文件
        /// </summary>
        private static bool SyncFiles(long fileVersion)
        {
            // Ordinary files are downloaded first and recycle-bin files second. The recycle album
            // ids come from the local side.
            LogHelper.WriteSyncLog("Local FileVersion Is " + fileVersion);

            if (!SyncGeneralFiles(fileVersion))
            {
                return false;
            }
            if (!SyncRecycleFiles(_localOperation.GetRecycleAblumIds(), fileVersion))
            {
                return false;
            }
            return true;
        }

        //同步普通的文件
        private static bool SyncGeneralFiles(long fileVersion)
        {
            // The stored resume state decides the starting point. If it matches tempVersion and
            // has no cursor, ordinary files already finished earlier, because the end of this
            // method stores exactly that. If it has a cursor, paging resumes from it. Otherwise
            // paging starts from a null cursor.
            var genericfileList = new List<FileInfo>();
            {
                LogHelper.WriteSyncLog("Get Local TempVersion");
                var localVersion = _localOperation.GetLocalVersion();

                string Cursor = null;

                if (localVersion != null && localVersion.TempVersion > 0)
                {
                    if (string.IsNullOrEmpty(localVersion.Cursor) && localVersion.TempVersion == tempVersion)
                    {
                        LogHelper.WriteSyncLog("General Album Files Has DownLoad All But Recy Is Not");
                        return true;
                    }

                    if (!string.IsNullOrEmpty(localVersion.Cursor) && localVersion.TempVersion == tempVersion)
                    {
                        Cursor = localVersion.Cursor;
                        LogHelper.WriteSyncLog("General Album Files Has Cursor : " + Cursor);
                    }
                }

                //  获取普通文件列表
                do
                {
                    // Each call fetches one page and updates Cursor through its reference
                    // parameter. An empty cursor afterwards ends the loop.
                    if (!_serviceOperation.GetCloudIncrementFiles(fileVersion, null, ref Cursor, ref genericfileList))
                    {
                        if (!string.IsNullOrEmpty(Cursor))
                        {
                            // On a failed page the last cursor is saved with tempVersion, and the
                            // recycle cursor is left null, so a later run with the same target
                            // resumes from this page.
                            _localOperation.UpDataTempVersion(tempVersion, Cursor, null);
                            LogHelper.WriteSyncLog(string.Format("Updata LocalTempVersion TempVersion : {0} Cursor : {1}", tempVersion, Cursor));
                        }
                        return false;
                    }

                    if (!_localOperation.SetLocalGeneralFiles(genericfileList))
                    {
                        return false;
                    }

                    if (genericfileList.Count > 0)
                    {
                        // HasUpdate gets a null album dictionary and the list from this page after
                        // it has been saved locally.
                        HasUpdate?.Invoke(null, genericfileList);
                        LogHelper.WriteSyncLog("Changed Files To OrigSource Count" + genericfileList.Count.ToString());
                    }

                    if (cancelTask)
                    {
                        // Saving the cursor before throwing lets a cancelled download resume from
                        // this point, provided the cloud version has not changed in the meantime.
                        _localOperation.UpDataTempVersion(tempVersion, Cursor, null);
                        LogHelper.WriteSyncLog(string.Format("Updata LocalTempVersion TempVersion : {0} Cursor : {1}", tempVersion, Cursor));
                        throw new OperationCanceledException();
                    }

                } while (!string.IsNullOrEmpty(Cursor));

            }
            // A null cursor stored together with tempVersion marks ordinary files as complete for
            // this target version, which is the state the skip check above looks for.
            _localOperation.UpDataTempVersion(tempVersion, null, null);
            return true;
        }

        /// <summary>
        /// Uses the same paging and resume scheme as SyncGeneralFiles, limited to the given recycle
        /// album ids and tracked with the separate RecyCursor. There is no skip-when-done check
        /// here.
        /// </summary>
        public static bool SyncRecycleFiles(string[] albums, long fileVersion)
        {
            var recyFileList = new List<FileInfo>();
            {
                LogHelper.WriteSyncLog("Recy Get Local TempVersion");
                var localVersion = _localOperation.GetLocalVersion();
                string RecyCursor = null;
                // Example: a run for version 120 is cancelled with a recycle cursor saved. The
                // next run, still targeting 120, resumes from that cursor; if the cloud has moved
                // to 125, paging starts over.
                if (localVersion != null && localVersion.TempVersion > 0 && !string.IsNullOrEmpty(localVersion.RecyCursor) && localVersion.TempVersion == tempVersion)
                {
                    RecyCursor = localVersion.RecyCursor;
                    LogHelper.WriteSyncLog("Recry Files Has Cursor : " + RecyCursor);
                }

                do
                {
                    if (!_serviceOperation.GetCloudIncrementFiles(fileVersion, albums, ref RecyCursor, ref recyFileList))
                    {
                        if (!string.IsNullOrEmpty(RecyCursor))
                        {
                            _localOperation.UpDataTempVersion(tempVersion, null, RecyCursor);
                            LogHelper.WriteSyncLog(string.Format("Updata Recy LocalTempVersion TempVersion : {0} Cursor : {1}", tempVersion, RecyCursor));
                        }
                        return false;
                    }

                    if (!_localOperation.SetRecycleFiles(recyFileList))
                    {
                        return false;
                    }

                    if (recyFileList.Count > 0)
                    {
                        HasUpdate?.Invoke(null, recyFileList);
                        LogHelper.WriteSyncLog("Changed Files To OrigSource Count" + recyFileList.Count.ToString());
                    }

                    if (cancelTask)
                    {
                        _localOperation.UpDataTempVersion(tempVersion, null, RecyCursor);
                        LogHelper.WriteSyncLog(string.Format("Updata LocalTempVersion TempVersion : {0} Cursor : {1}", tempVersion, RecyCursor));
                        throw new OperationCanceledException();
                    }


                } while (!string.IsNullOrEmpty(RecyCursor));
            }
            // Writing -1 with both cursors null clears the resume state completely, so the next
            // download starts from its first page.
            _localOperation.UpDataTempVersion(-1, null, null);
            return true;
        }


        /// <summary>
        /// 获取相册和文件列表
        /// </summary>
        public static void Lock()
        {
            // Does nothing if a lock token is already held, and in that case it also skips the
            // download below.
            lock (_lock)
            {
                if (string.IsNullOrEmpty(ShareData.LockToken))
                {
                    LogHelper.WriteSyncLog("Begin Get Lock");
                    // GetLock gets exitGetLock by reference, so a StopSync that runs during this
                    // call changes the same field GetLock reads.
                    GetLockResponse res = _serviceOperation.GetLock(ref exitGetLock);

                    if (res == null)
                    {
                        throw new Exception("Get Lock Failed");
                    }

                    ShareData.LockToken = res.syncLockToken;

                    LogHelper.WriteSyncLog("End Get Lock");

                    // The heartbeat starts right after the token is stored, so the lock is kept
                    // alive during the download and the uploads that follow.
                    KeepLock(res.interval);

                    // Downloads again with the versions returned with the lock, so the local state
                    // matches the cloud before any change is uploaded.
                    DownLoadFromCloud(res.albumListVersion, res.latestVersion, res.synctoken);
                }
            }
        }


        /// <summary>
        /// 心跳函数
        /// </summary>
        /// <param name="interval"></param>
        private static void KeepLock(int interval)
        {
            // The interval is read as seconds (the wait below compares TotalSeconds), and renewal
            // happens at half of it. Example: interval 30 gives a renewal every 15 seconds, and
            // each response supplies the next interval.
            var sleepTime = interval / 2;

            keepLockThread = new Thread(() =>
            {
                while (true)
                {
                    var startDelayTime = DateTime.Now;
                    while ((DateTime.Now - startDelayTime).TotalSeconds < sleepTime)
                    {
                        // The 10 ms polling lets ReleaseLock stop the thread quickly, even partway
                        // through a long wait.
                        if (stopKeepLock)
                        {
                            LogHelper.WriteSyncLog("Stop KeepLock");
                            return;
                        }

                        Thread.Sleep(10);
                    }

                    KeepLockResponse res = _serviceOperation.KeepLock(ShareData.LockToken);

                    // A failed renewal raises cancelTask and stops the running uploads, and the
                    // thread then exits. The sync ends through the cancellation path at its next
                    // check.
                    if (res == null)
                    {
                        cancelTask = true;
                        // 心跳失败 继续上传 会在某个时间点被查杀
                        // 1、可能会对当前云空间空间数目造成影响
                        // 2、多台设备可能会对云端数据造成影响
                        // 所以 停止上传
                        SyncUploadFiles.Instance.StopUpload();
                        return;
                    }

                    sleepTime = res.interval / 2;
                }
            });

            // A background thread does not keep the process alive on exit.
            keepLockThread.IsBackground = true;
            keepLockThread.Priority = ThreadPriority.Normal;
            keepLockThread.Start();
        }

        /// <summary>
        /// 释放锁
        /// </summary>
        public static async Task ReleaseLock()
        {
            await Task.Run(() =>
           {
               lock (_lock)
               {
                   // Stopping the heartbeat before returning the token means no renewal is sent
                   // with a token that has already been released. A thread that exited after a
                   // failed heartbeat is already Stopped, so the wait ends at once.
                   stopKeepLock = true;
                   //  防止心跳时间太长 死循环
                   while (keepLockThread != null && keepLockThread.ThreadState != ThreadState.Stopped)
                   {
                       Thread.Sleep(1);
                   }

                   // The token is released and cleared inside _lock, so Lock, which checks the
                   // token under the same lock, cannot interleave with this step.
                   if (ShareData.LockToken != null)
                   {
                       _serviceOperation.ReleaseLock(ShareData.LockToken);
                       ShareData.LockToken = null;
                   }
               }
           });
        }

        /// <summary>
        /// 上传相册和文件列表
        /// </summary>
        private static async Task Upload()
        {


            // The lock is taken only when the local side reports pending changes. The Uploading
            // status also lets the final Synced assignment in StartSync take effect.
            if (NeedUpload())
            {
                //  上传相册
                SyncStatus = SyncStatus.Uploading;

                if (cancelTask)
                {
                    throw new OperationCanceledException();
                }

                // Lock also downloads the cloud state. The cancel check after it catches a
                // StopSync that happened while waiting for the lock.
                Lock();

                if (cancelTask)
                {
                    throw new OperationCanceledException();
                }

                // ReleaseLock is reached only if SyncUpload returns normally. On an exception, the
                // handlers in StartSync release the lock instead.
                SyncUpload();

                await ReleaseLock();
            }
        }

        /// <summary>
        /// Passes straight through to the local side, which decides whether anything is pending.
        /// </summary>
        public static bool NeedUpload()
        {
            return _localOperation.IsNeedUpload();
        }

        /// <summary>
        /// The steps run in a fixed order: created albums, modified albums, modified files, deleted
        /// files, deleted albums. A step that returns false throws, and the remaining steps do not
        /// run.
        /// </summary>
        private static void SyncUpload()
        {
            if (!UploadCreatedAlbums())
            {
                throw new Exception("Upload Created Albums Fialed！");
            }

            if (!UploadModifyAlbums())
            {
                throw new Exception("Upload Modfiy Albums Failed！");
            }

            if (!UploadModifyFiles())
            {
                throw new Exception("Upload Modfiy Files Failed！");
            }

            if (!UploadDeleteFiles())
            {
                throw new Exception("Upload Delete Files Failed！");
            }

            if (!UploadDeleteAlbums())
            {
                throw new Exception("Upload Delete Albums Failed！");
            }
            // New file content is uploaded after all metadata changes. The final download has no
            // arguments, so it queries the cloud versions afresh after the uploads.
            UploadFiles();
            DownLoadFromCloud();
        }

        // 是否需要上传新增相册
        public static bool NeedCreatedAlbums()
        {
            // True when the local side has at least one created album waiting for upload.
            if (_localOperation.GetCreatedAlbums().Count > 0)
            {
                return true;
            }
            return false;
        }

        // 上传新增相册
        public static bool UploadCreatedAlbums()
        {
            // Monitor locks are re-entrant, so this also runs if the caller already holds _lock.
            // The result reflects only the last batch: it is true after any response and false
            // after a null response, which also ends the loop.
            bool result = false;
            lock (_lock)
            {
                var createAlbums = _localOperation.GetCreatedAlbums();
                if (createAlbums.Count == 0)
                {
                    return true;
                }

                var limitCount = _serviceOperation.GetAlbumLimit();
                int AlbumOffset = 0;
                while (AlbumOffset < createAlbums.Count)
                {
                    var tempLimitCount = limitCount;
                    // 如果剩余要上传的不够limit数目了 以实际数目位准
                    if (createAlbums.Count < AlbumOffset + limitCount)
                    {
                        // Example: 25 albums with a limit of 10 go in batches of 10, 10 and 5 at
                        // offsets 0, 10 and 20. At offset 20, 25 < 30, so the batch shrinks to 5.
                        tempLimitCount = createAlbums.Count - AlbumOffset;
                    }

                    var newCreateAlbums = createAlbums.GetRange(AlbumOffset, tempLimitCount);
                    var albumInfos = new List<AlbumInfo>();
                    foreach (var album in newCreateAlbums)
                    {
                        // An empty or null Expand is sent as a null dictionary; otherwise Expand
                        // is parsed as a JSON object of string pairs.
                        albumInfos.Add(new AlbumInfo()
                        {
                            albumId = album.AlbumId,
                            albumName = album.AlbumName,
                            lpath = album.Lpath,
                            albumType = album.AlbumType,
                            createTime = album.CreateTime,
                            expand = string.IsNullOrEmpty(album.Expand) ? null : JsonConvert.DeserializeObject<Dictionary<string, string>>(album.Expand),
                        });
                    }

                    var res = _serviceOperation.UploadCreateAlbum(albumInfos, ShareData.LockToken);

                    if (res == null)
                    {
                        result = false;
                        break;
                    }

                    result = true;

                    // For these two codes the failed albums are handed to the local side to drop,
                    // so they are not retried. Albums that failed with other codes stay pending.
                    if (res.code == (int)CloudErrorCode.INVALID_PARAM
                        || res.code == (int)CloudErrorCode.CANNOT_CREATE_ALBUM_WITH_UNKNOWN_TYPE)
                    {
                        // 如果参数非法 或者某些相册格式不支持 则需要剔除
                        _localOperation.UploadCreatedAlbumsFailed(res.failList);
                    }

                    // Successful ids are recorded with the tag "0"; modification uses "1" and
                    // deletion uses "2".
                    _localOperation.UploadAlbumsSuccess(res.successList, "0");
                    LogHelper.WriteSyncLog($"Upload Created Albums Success Count {res.successList.Length.ToString()}");
                    LogHelper.WriteSyncLog($"Upload Created Albums Failed Count {res.failList.Count.ToString()}");

                    if (cancelTask)
                    {
                        throw new OperationCanceledException();
                    }
                    AlbumOffset += limitCount;
                }
            }

            return result;
        }

        // 上传修改相册
        private static bool UploadModifyAlbums()
        {
            // Uses the same batching as UploadCreatedAlbums, but without _lock. Unlike creation, a
            // null Expand is sent as an empty dictionary.
            var modifyAlbums = _localOperation.GetModifyAlbums();
            if (modifyAlbums.Count == 0)
            {
                return true;
            }

            var limitCount = _serviceOperation.GetAlbumLimit();
            int AlbumOffset = 0;
            while (AlbumOffset < modifyAlbums.Count)
            {
                var tempLimitCount = limitCount;

                if (modifyAlbums.Count < AlbumOffset + limitCount)
                {
                    tempLimitCount = modifyAlbums.Count - AlbumOffset;
                }

                var newModifyAlbums = modifyAlbums.GetRange(AlbumOffset, tempLimitCount);
                List<AlbumInfo> albumInfos = new List<AlbumInfo>();
                foreach (var album in newModifyAlbums)
                {
                    albumInfos.Add(new AlbumInfo()
                    {
                        albumId = album.AlbumId,
                        albumName = album.AlbumName,
                        expand = album.Expand == null ? new Dictionary<string, string>() : JsonConvert.DeserializeObject<Dictionary<string, string>>(album.Expand),
                    });
                }

                var res = _serviceOperation.UploadModifyAlbum(albumInfos, ShareData.LockToken);

                if (res == null)
                {
                    // A null response fails the whole step, even when earlier batches were already
                    // recorded as uploaded.
                    return false;
                }

                foreach (var item in albumInfos)
                {
                    var localModifyAlbum = newModifyAlbums.Find(x => x.AlbumId.Equals(item.albumId));
                    if (localModifyAlbum == null)
                    {
                        continue;
                    }

                    // Compares each album's AlbumName now with the name copied into the request.
                    // When they differ, the id is removed from successList, so UploadAlbumsSuccess
                    // does not record that album.
                    bool albumHasChanged = false;

                    if (!localModifyAlbum.AlbumName.Equals(item.albumName))
                    {
                        LogHelper.WriteSyncLog("Album Name Has Changed " + item.albumId);
                        albumHasChanged = true;
                    }

                    if (albumHasChanged)
                    {
                        List<string> newSuccessList = new List<string>();

                        foreach (var id in res.successList)
                        {
                            // Has Update Albums Failed
                            if (!id.Equals(localModifyAlbum.AlbumId))
                            {
                                newSuccessList.Add(id);
                            }
                        }
                        // successList is rebuilt from the ids that do not match this album, so any
                        // other removals made earlier in the loop are kept.
                        res.successList = newSuccessList.ToArray();
                    }
                }

                _localOperation.UploadAlbumsSuccess(res.successList, "1");
                LogHelper.WriteSyncLog($"Upload Modify Albums Success Count {res.successList.Length.ToString()}");
                LogHelper.WriteSyncLog($"Upload Modify Albums Failed Count {res.failList.Count.ToString()}");

                if (cancelTask)
                {
                    throw new OperationCanceledException();
                }
                AlbumOffset += limitCount;
            }

            return true;
        }

        //上传删除相册
        private static bool UploadDeleteAlbums()
        {
            var deleteAlbums = _localOperation.GetDeleteAlbums();
            if (deleteAlbums.Count == 0)
            {
                return true;
            }

            var limitCount = _serviceOperation.GetAlbumLimit();
            int AlbumOffset = 0;
            while (AlbumOffset < deleteAlbums.Count)
            {
                var tempLimitCount = limitCount;

                if (deleteAlbums.Count < AlbumOffset + limitCount)
                {
                    tempLimitCount = deleteAlbums.Count - AlbumOffset;
                }

                var newDeleteAlbums = deleteAlbums.GetRange(AlbumOffset, tempLimitCount);


                // Only album ids are sent; the array length equals the batch size, including a
                // short last batch.
                var deletAlbumStrings = new string[tempLimitCount];
                for (var i = 0; i < tempLimitCount; i++)
                {
                    deletAlbumStrings[i] = newDeleteAlbums[i].AlbumId;
                }
                var res = _serviceOperation.UploadDeleteAlbum(deletAlbumStrings, ShareData.LockToken);

                if (res == null)
                {
                    return false;
                }

                _localOperation.UploadAlbumsSuccess(res.successList, "2");
                LogHelper.WriteSyncLog("Upload Delete Albums Success Count " + res.successList.Length.ToString());
                LogHelper.WriteSyncLog("Upload Delete Albums Failed Count " + res.failList.Count.ToString());

                if (cancelTask)
                {
                    throw new OperationCanceledException();
                }
                AlbumOffset += limitCount;
            }

            return true;
        }

        private static void UploadFiles()
        {

            //云盘状态查询
            var albumStatue = ShareData.AlbumsStatus;
            // Uploading stops here unless the shared albums status equals the SUCCESS code.
            if (albumStatue != (int)CloudErrorCode.SUCCESS)
            {
                LogHelper.WriteTraceLog("Album Is Enable,Upload Is Stop");
                return;
            }

            // Result blocks this thread until the space check finishes. When space is short, the
            // flag is set and nothing is uploaded.
            if (!AppManager.Instance.App.HasEnoughSpace(false, true).Result)
            {
                SyncUploadFiles.Instance.HasEnoughSpace = false;
                return;
            }

            SyncUploadFiles.Instance.HasEnoughSpace = true;
            SyncUploadFiles.Instance.DiskSpaceEnough = true;

            var uploadfiles = _localOperation.GetUploadFiles();
            // allFiles refers to the same list as uploadfiles, so the AddRange below extends that
            // list.
            var allFiles = uploadfiles;

            // 按照size大小优先上传小文件
            var uploadfilesAfterOrder = uploadfiles.OrderBy(x => x.Size).ToList();

            
            // Example: sizes of 5 MB, 1 KB and 200 KB are passed on in the order 1 KB, 200 KB, 5
            // MB.
            LogHelper.WriteSyncLog($"Will Upload File Count {uploadfilesAfterOrder.Count}");
            SyncUploadFiles.Instance.UploadFiles(uploadfilesAfterOrder);

            // Files added to SyncUploadFiles during the upload are appended so they are counted in
            // the failure log too.
            allFiles.AddRange(SyncUploadFiles.Instance.AddFiles);

            // A file without a FileId after the upload is counted as failed. The count is only
            // logged.
            var failedFiles = allFiles.FindAll(x => string.IsNullOrEmpty(x.FileId));
            LogHelper.WriteSyncLog("Upload File Failed Count " + failedFiles.Count.ToString());

            // The purchase prompt is shown on the dispatcher only when space ran out during this
            // upload and the home screen message is not already showing.
            if (!SyncUploadFiles.Instance.HasEnoughSpace && !ShareData.ShowSpaceMessageInHome)
            {
                DispatcherHelper.RunSync(new Action(() => 
                {
                    AppManager.Instance.App.ShowPurchaseSpaceMessage();
                }));
            }
        }

        /// <summary>
        /// Batches use the file limit, with the same offset arithmetic as the album uploads. Each
        /// request entry is built from the local file record, with the saved file type sent as its
        /// integer value in text.
        /// </summary>
        private static bool UploadModifyFiles()
        {
            var modifyFiles = _localOperation.GetChangedFiles();
            if (modifyFiles.Count == 0)
            {
                return true;
            }

            var limitCount = _serviceOperation.GetFileLimit();
            int modifyFileOffset = 0;
            while (modifyFileOffset < modifyFiles.Count)
            {
                var tempLimitCount = limitCount;
                // 如果剩余要上传的不够limit数目了 以实际数目位准
                if (modifyFiles.Count < modifyFileOffset + limitCount)
                {
                    tempLimitCount = modifyFiles.Count - modifyFileOffset;
                }

                var newModifyFiles = modifyFiles.GetRange(modifyFileOffset, tempLimitCount);
                var fileInfos = new List<Model.ServiceModel.FileInfo>();
                for (var i = 0; i < newModifyFiles.Count(); i++)
                {
                    var file = newModifyFiles[i];
                    var info = new Model.ServiceModel.FileInfo()
                    {
                        createTime = file.CreateTime,
                        favorite = file.IsFavorite,
                        fileId = file.FileId,
                        fileName = file.FileName,
                        fileType = ((int)file.SavedFileType).ToString(),
                        size = file.Size,
                        videoThumbId = file.VideoThumbId,
                        uniqueId = file.UniqueId,
                        hash=file.Hash
                    };
                    // A null Expand leaves info.expand unset; otherwise Expand is parsed as a JSON
                    // object of string pairs.
                    if (file.Expand != null)
                    {
                        info.expand = JsonConvert.DeserializeObject<Dictionary<string, string>>(file.Expand);
                    }

                    // 勿用安卓os的逻辑过来 gallery以前是将文件放到从回收站改到默认相册 必要参数 否则在默认相册查不到
                    if (file.IsRecycle)
                    {
                        // A file in the recycle bin is sent with the first id from
                        // GetRecycleAblumIds instead of its own AlbumId.
                        info.albumId = _localOperation.GetRecycleAblumIds()[0];
                    }
                    else
                    {
                        info.albumId = file.AlbumId;
                    }

                    fileInfos.Add(info);
                }

                var res = _serviceOperation.UploadModifyFile(fileInfos, ShareData.LockToken);

                if (res == null)
                {
                    return false;
                }

                // For these two codes the failed files are handed to the local side to drop, so
                // they are not retried.
                if (res.code == (int)CloudErrorCode.INVALID_PARAM
                    || res.code == (int)CloudErrorCode.CANNOT_UPLOAD_FILE_TO_UNKNOWN_TYPE_ALBUM)
                {
                    // 如果参数非法 或者目标相册格式不支持 则需要剔除
                    _localOperation.UploadModifyFilesFailed(res.failList);
                }

                // Each request entry is checked against the local record, matched by uniqueId, for
                // changes made while the request was in flight. A changed file is removed from
                // successList and stays pending for the next sync.
                foreach (var item in fileInfos)
                {
                    var localModifyFile = newModifyFiles.Find(x => x.UniqueId.Equals(item.uniqueId));
                    if (localModifyFile == null)
                    {
                        continue;
                    }

                    bool fileHasChanged = false;

                    // 说明是明文的相册 但是更改了文件名 无需上传明文相册
                    if (!localModifyFile.FileName.Equals(item.fileName))
                    {

                        LogHelper.WriteSyncLog($"File Name is Changed :{item.uniqueId}");
                        fileHasChanged = true;
                    }

                    if (localModifyFile.IsFavorite != item.favorite)
                    {
                        LogHelper.WriteSyncLog($"File Favorite is Changed :{item.uniqueId}");
                        fileHasChanged = true;
                    }
                    // When the request used the recycle album but the local RecycleAlbumId is now
                    // empty, the file has left the recycle bin since the request was built.
                    if (item.albumId.Equals(_localOperation.GetRecycleAblumIds()[0]))
                    {
                        //  上传前文件从回收站放入默认相册

                        if (string.IsNullOrEmpty(localModifyFile.RecycleAlbumId))
                        {
                            LogHelper.WriteSyncLog($"File Has Move From Recycle :{item.uniqueId}");
                            fileHasChanged = true;
                        }
                    }
                    else
                    {
                        //  上传前文件从默认相册发生变化
                        if (!string.IsNullOrEmpty(localModifyFile.RecycleAlbumId))
                        {
                            //  移到回收站 
                            LogHelper.WriteSyncLog($"File Has Move To Recycle :{item.uniqueId}");
                            fileHasChanged = true;
                        }
                        else if (!localModifyFile.AlbumId.Equals(item.albumId))
                        {
                            //  移动到其他相册
                            LogHelper.WriteSyncLog($"File Has Move To Other Album :{item.uniqueId}");
                            fileHasChanged = true;
                        }
                    }

                    if (fileHasChanged)
                    {
                        // Every success entry with this uniqueId is removed, so a file that was
                        // changed locally is not recorded as uploaded.
                        res.successList.RemoveAll(x => x.uniqueId.Equals(item.uniqueId));
                    }
                }

                _localOperation.UploadFilesSuccess(res.successList);
                LogHelper.WriteSyncLog("Upload Modify Files Success Count " + res.successList.Count.ToString());
                LogHelper.WriteSyncLog("Upload Modify Files Failed Count " + res.failList.Count.ToString());

                if (cancelTask)
                {
                    throw new OperationCanceledException();
                }
                modifyFileOffset += limitCount;
            }

            return true;
        }

        // 别名上传删除文件
        private static bool UploadDeleteFiles()
        {
            // Uses the same batching as UploadModifyFiles. Each entry carries only the size, the
            // uniqueId and the same fixed albumId literal.
            var deleteFiles = _localOperation.GetDeleteFiles();
            if (deleteFiles.Count == 0)
            {
                return true;
            }

            var limitCount = _serviceOperation.GetFileLimit();
            int loopCount = 0;
            while (loopCount < deleteFiles.Count)
            {
                var tempLimitCount = limitCount;

                if (deleteFiles.Count < loopCount + limitCount)
                {
                    tempLimitCount = deleteFiles.Count - loopCount;
                }

                var newDeleteFile = deleteFiles.GetRange(loopCount, tempLimitCount);
                var deleteFileInfos = new List<DeleteFile>();
                for (var i = 0; i < newDeleteFile.Count(); i++)
                {
                    var file = newDeleteFile[i];
                    var info = new DeleteFile()
                    {
                        albumId = "default-album-3",
                        fileSize = file.Size,
                        uniqueId = file.UniqueId
                    };
                    deleteFileInfos.Add(info);
                }

                var res = _serviceOperation.UploadDeleteFile(deleteFileInfos, ShareData.LockToken);
                if (res == null)
                {
                    return false;
                }

                if (res.code == (int)CloudErrorCode.INVALID_PARAM
                    || res.code == (int)CloudErrorCode.CANNOT_UPLOAD_FILE_TO_UNKNOWN_TYPE_ALBUM)
                {
                    // 如果参数非法 或者目标相册格式不支持 则需要剔除
                    _localOperation.UploadDeleteFilesFailed(res.failList);
                }

                // Successful deletions are recorded through OldUploadFilesSuccess, unlike modified
                // files; here successList is an array, read through Length.
                _localOperation.OldUploadFilesSuccess(res.successList);
                LogHelper.WriteSyncLog("Upload Delete Files Success Count " + res.successList.Length.ToString());
                LogHelper.WriteSyncLog("Upload Delete Files Failed Count " + res.failList.Count.ToString());

                if (cancelTask)
                {
                    throw new OperationCanceledException();
                }

                loopCount += limitCount;
            }

            return true;
        }
    }
}
