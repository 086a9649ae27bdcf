/*
 * Tracks upload and sync state for the gallery and turns it into a status line. Callbacks from the
 * upload service, the sync helper and the connectivity check update the shared originalSource
 * collection, the continuous-shooting map dicContinuous and the UpdataTime and LastBriefingTime
 * stamps. RefreshSuccessStatus runs as a long loop: it first waits for the stored version times,
 * then once a second it checks thumbnail cache space, starts periodic full syncs and briefings,
 * and maps those stamps and flags to GalleryStatus plus three visibility flags. Unloaded detaches
 * the callbacks and cancels that loop, and Dispose clears the collections.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SyreBex.Common;
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Global.Enums;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Service;
using SyreBex.Service.Briefing;
using SyreBex.Service.OperationLog;
using SyreBex.Service.Static;
using SyreBex.Service.Sync;
using SyreBex.Service.UpDownLoad;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using SyreBex.Model.SqlTable;
using Newtonsoft.Json;

namespace SyreBex.Gallery.ViewModel
{
    public partial class GalleryUserControlViewModel : BindableBase, IGallery
    {
        /// <summary>
        /// Upload-service callback that answers whether a file with this UniqueId is already
        /// loaded. Items with a null UniqueId are skipped, so a null argument never matches.
        /// </summary>
        private bool SyncUploadFiles_HasThisFile(string uniqueId)
        {
            // Count() > 0 below walks the whole filtered sequence, so the cost grows with the size
            // of originalSource.
            var oldfile = originalSource.Where(x => x.UniqueId != null && x.UniqueId.Equals(uniqueId));
            return oldfile.Count() > 0;
        }
        /// <summary>
        /// Upload-service callback that decides whether a file collides with a recycled file whose
        /// removal failed. When it does, it renames the file in place through ChangeName and
        /// returns true, so the caller sees the new FileName; otherwise the name is unchanged and
        /// it returns false.
        /// </summary>
        private bool SyncUploadFiles_CheckExistFile(GalleryFile file)
        {
            // First case: the file itself is in the recycle state with RemoverFail.
            if (!string.IsNullOrEmpty(file.RecycleAlbumId) && file.GalleryState == GalleryState.RemoverFail)
            {
                file.FileName = SyncUploadFiles.Instance.ChangeName(file.FileName);
                return true;
            }
            // Second case: another file with a different UniqueId has the same album, name and
            // hash and sits in the recycle state with RemoverFail. ToList takes a snapshot so the
            // query does not enumerate the live collection while other threads change it.
            var oldfile = originalSource.ToList().Where(x => x.AlbumId == file.AlbumId
            && x.FileName == file.FileName && x.Hash == file.Hash && !string.IsNullOrEmpty(x.RecycleAlbumId)
            && x.GalleryState == GalleryState.RemoverFail && x.UniqueId != file.UniqueId);
            if (oldfile.Count() > 0)
            {
                file.FileName = SyncUploadFiles.Instance.ChangeName(file.FileName);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Upload-service callback raised after an upload. needDelete selects between dropping the
        /// local record and finishing a normal upload. Both paths stamp UpdataTime, which the
        /// status loop uses for its "synced N minutes ago" text.
        /// </summary>
        private void SyncUploadFiles_UploadSuccess(GalleryFile file, bool needDelete)
        {
            if (needDelete)
            {
                // The delete is started without being awaited. Single quotes in the id are doubled
                // so the value fits inside the quoted SQL literal, and a null id becomes an empty
                // string.
                SQLiteDBHelper.Instance.ExecuteNonQueryAsync(string.Format("DELETE FROM GalleryFile WHERE UniqueId = '{0}'", (file.UniqueId ?? string.Empty).Replace("'", "''")));
                // The in-memory list is updated together with the database so the view stops
                // showing the removed file.
                RemoveItemFromOriginalSource(file);
                // The move-to-recycle logs are written only for files not already flagged
                // IsDeleted.
                if (!file.IsDeleted)
                {
                    LogHelper.WriteSyncLog("Delete Files :" + file.UniqueId);
                    BiLogManager.Instance.OperateLog(UpLogType.UPLOAD_GALLERY_MOVE_LOCAL_TO_RECYCLE, "Delete Files :" + file.UniqueId, null);
                }
            }
            else
            {
                // On a normal upload the album's empty-display flag is cleared, and the
                // continuous-shooting entry is re-keyed from Guid to the new UniqueId, before the
                // end-of-upload event is logged.
                UpdataAlbumExpand(file);
                RefreshContinuousUniqueId(file);
                BiLogManager.Instance.OperateLog(UpLogType.GALLERY_CLOUD_UPLOAD_END, new Dictionary<string, object> { { "UniqueId", file.UniqueId } });
            }
            UpdataTime = TimeHelper.ConvertDateTimeToLong(DateTime.Now);
        }
        /// <summary>
        /// Blocks the caller until the AlbumLocalVersion table has at least one row, polling once a
        /// second, or until the shared token is cancelled. Only the first row is read. The
        /// in-memory stamps are only ever raised, so a newer value already set in memory is kept.
        /// </summary>
        private void SetUpdateTime()
        {
            while (!ShareData.TaskCancelToken.IsCancellationRequested)
            {
                var localUpdateTimes = SQLiteDBHelper.Instance.ExecuteReaderList<AlbumLocalVersion>("SELECT * FROM AlbumLocalVersion", SaveManager.Instance.AlbumLocalVersionTrans);
                if (localUpdateTimes == null || localUpdateTimes.Count <= 0)
                {
                    Thread.Sleep(1000);
                }
                else
                {
                    if (UpdataTime < localUpdateTimes[0].UpdateTime)
                    {
                        UpdataTime = localUpdateTimes[0].UpdateTime;
                    }
                    if (LastBriefingTime < localUpdateTimes[0].BriefingTime)
                    {
                        LastBriefingTime = localUpdateTimes[0].BriefingTime;
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// Starts a background loop that copies titleImageCount and titleVideoCount into their
        /// bound UI properties. Each pass waits on queueWaitHandle, so the copy happens only after
        /// that handle is signalled and only while canRefreshSelected is true. The 200 ms sleep
        /// limits how often the UI properties change.
        /// </summary>
        private void DisplayImageAndVideoCount()
        {
            Task.Factory.StartNew(() =>
            {
                while (!ShareData.TaskCancelToken.IsCancellationRequested)
                {
                    // WaitOne has no timeout, so the cancellation check in the loop condition runs
                    // only after the handle is signalled again.
                    if (queueWaitHandle.WaitOne() && canRefreshSelected)
                    {
                        TitleImageCountUI = titleImageCount;
                        TitleVideoCountUI = titleVideoCount;
                    }
                    Thread.Sleep(200);
                }
            }, CancellationToken.None, TaskCreationOptions.PreferFairness, TaskScheduler.Current);
        }

        /// <summary>
        /// Runs when connectivity comes back. If the first full download is still pending, it
        /// clears the failure flag and resumes ContinueAllDown on the thread pool so the raising
        /// thread is not blocked.
        /// </summary>
        private void DataTimingCheck_OnLine()
        {
            if (ShareData.IsFirstDown)
            {
                Task.Run(() => {
                    LogHelper.WriteSyncLog("All Down Begin By Online");
                    allDownRequestFailed = false;
                    ContinueAllDown();
                });
            }
        }
        /// <summary>
        /// Returns the live collection itself, so callers see and affect the same items this view
        /// model uses.
        /// </summary>
        ObservableCollectionWithLock<GalleryFile> IGallery.GetOriginalSource()
        {
            return originalSource;
        }
        /// <summary>
        /// LastBriefingTime is converted through its string form into a DateTime. The next briefing
        /// is due the configured number of days later plus a random number of minutes. For example,
        /// an interval of 1 and a random value of 30 means a briefing is due 24.5 hours after the
        /// last one.
        /// </summary>
        private bool NeedBriefing()
        {
            DateTime lastBriefing = TimeHelper.ConvertStringToDateTime(LastBriefingTime.ToString());
            DateTime nextBriefing = lastBriefing.AddDays(BriefingHelper.Instance.GetIntervals()).AddMinutes(BriefingHelper.Instance.GetRandomTime());
            return DateTime.Now > nextBriefing;
        }
        /// <summary>
        /// Main status loop. It runs until _cancelTime (cancelled by Unloaded) or the shared token
        /// is cancelled. The if/else chain below is a priority order: offline, first-download
        /// failure, first download still running, briefing running, uploading, syncing, out of
        /// cloud space, and finally idle "last synced" text. Only the first matching state is shown
        /// on each pass.
        /// </summary>
        private void RefreshSuccessStatus()
        {
            // Loading the stored stamps first means LastBriefingTime and UpdataTime are set before
            // the checks below use them.
            SetUpdateTime();
            _startTime = DateTime.Now;
            while (!_cancelTime.Token.IsCancellationRequested && !ShareData.TaskCancelToken.IsCancellationRequested)
            {
                Thread.Sleep(1000);
                try
                {
                    if (!string.IsNullOrEmpty(ShareData.CacheThumbNailFolder))
                    {
                        // A path with no ':' (no drive part) skips the space check entirely.
                        string[] folderParts = ShareData.CacheThumbNailFolder.Split(':');
                        if (folderParts.Length > 1)
                        {
                            // Free space at or above 200, in the units that GetDiskFreeSpace
                            // returns, counts as enough.
                            if (FileHelper.GetDiskFreeSpace(ShareData.CacheThumbNailFolder) >= 200)
                            {
                                IsCacheEnough = true;
                            }
                            else
                            {
                                // The warning fires only on the change from enough to not enough,
                                // because IsCacheEnough is still true at that point. It is not
                                // repeated every second while space stays low.
                                if (IsCacheEnough && ShowCacheWarnning != null)
                                {
                                    ShowCacheWarnning.Invoke();
                                }
                                IsCacheEnough = false;
                            }
                        }
                    }
                }
                catch
                {
                }
                // SyncRetryTime is read as seconds: a full image sync is started once that much
                // time has passed since _startTime.
                if (DateTime.Now - _startTime > TimeSpan.FromSeconds(ShareData.PcclientProperties.SyncRetryTime))
                {
                    // A set ErrorLimitingTime holds back periodic syncs for LimitTime days. Once
                    // that period has passed, the stamp is cleared in memory and in the settings
                    // file.
                    if (ShareData.ErrorLimitingTime != DateTime.MinValue)
                    {
                        TimeSpan span = TimeSpan.FromDays(ShareData.PcclientProperties.LimitTime);
                        if ((DateTime.Now - ShareData.ErrorLimitingTime) > span)
                        {
                            ShareData.ErrorLimitingTime = DateTime.MinValue;
                            IniFileHelper iniFileHelper = new IniFileHelper(FileHelper.SettingPath);
                            iniFileHelper.IniWriteValue("Setting", "ErrorLimitingTime", "");
                        }
                        else
                        {
                            // While still within the limit, _startTime moves to the end of the
                            // limit. Elapsed time then stays negative until then, so no sync
                            // starts before the limit ends plus one more retry interval. continue
                            // skips the status update for this pass.
                            _startTime = ShareData.ErrorLimitingTime.Add(span);
                            continue;
                        }
                    }
                    SyncHelper.Sync(SyncType.AllImageChange);
                    _startTime = DateTime.Now;
                }
                // LastBriefingTime > 0 means the stored stamp has been loaded. The stamp is set to
                // now before the thread starts, so the next one-second pass does not start a
                // second briefing before IsExecuting turns true.
                if (NeedBriefing() && !BriefingHelper.Instance.IsExecuting && LastBriefingTime > 0 && IsLocalDataLoaded())
                {
                    LastBriefingTime = TimeHelper.ConvertDateTimeToInt(DateTime.Now);
                    Thread briefThread = new Thread(new ThreadStart(() =>
                    {
                        // Only a successful briefing moves both stamps forward. A failed one
                        // leaves LastBriefingTime at the start time set above, so the next attempt
                        // waits a full interval.
                        if (BriefingHelper.Instance.BeginBriefing(BriefingType.RefreshUI) == BriefingResult.Success)
                        {
                            long briefingTime = TimeHelper.ConvertDateTimeToLong(DateTime.Now);
                            LastBriefingTime = briefingTime;
                            UpdataTime = briefingTime;
                        }
                    }));
                    briefThread.IsBackground = true;
                    briefThread.Start();
                }
                if (DataTimingCheck.IsOffLine)
                {
                    RetryVisibility = Visibility.Collapsed;
                    UploadLoadingVisible = Visibility.Collapsed;
                    UpdateSpaceVisibility = Visibility.Collapsed;
                    // Files with no FileId have not reached the server. Their count picks the
                    // text: 1 uses the singular resource, more than 1 uses the plural, and 0 shows
                    // the plain offline text.
                    int offline = originalSource.Where(x => string.IsNullOrEmpty(x.FileId)).Count();
                    if (offline == 1)
                    {
                        GalleryStatus = string.Format(Application.Current.FindResource("UploadOffline").ToString(), offline);
                    }
                    else if (offline > 1)
                    {
                        GalleryStatus = string.Format(Application.Current.FindResource("UploadOfflines").ToString(), offline);
                    }
                    else
                    {
                        GalleryStatus = Application.Current.FindResource("SyncOffline").ToString();
                    }
                }
                else if (ShareData.IsFirstDown && allDownRequestFailed)
                {
                    UploadLoadingVisible = Visibility.Collapsed;
                    RetryVisibility = Visibility.Visible;
                    UpdateSpaceVisibility = Visibility.Collapsed;
                    GalleryStatus = Application.Current.FindResource("AllDownFailed").ToString();
                }
                else if (ShareData.IsFirstDown || UpdataTime == 0)
                {
                    UploadLoadingVisible = Visibility.Visible;
                    RetryVisibility = Visibility.Collapsed;
                    UpdateSpaceVisibility = Visibility.Collapsed;
                    GalleryStatus = Application.Current.FindResource("SyncDownload").ToString();
                }
                else if (BriefingHelper.Instance.IsExecuting)
                {
                    UploadLoadingVisible = Visibility.Visible;
                    RetryVisibility = Visibility.Collapsed;
                    UpdateSpaceVisibility = Visibility.Collapsed;
                    GalleryStatus = Application.Current.FindResource("SyncDownload").ToString();
                }
                else if (SyncUploadFiles.Instance.UploadStatus)
                {
                    RetryVisibility = Visibility.Collapsed;
                    UploadLoadingVisible = Visibility.Visible;
                    UpdateSpaceVisibility = Visibility.Collapsed;
                    // The count selects the singular or plural resource. For example, an
                    // UploadCount of 3 formats "UploadFiles" with 3. A count of 0 while uploading
                    // falls back to the generic sync text.
                    if (SyncUploadFiles.Instance.UploadCount > 0)
                    {
                        if (SyncUploadFiles.Instance.UploadCount <= 1)
                        {
                            GalleryStatus = string.Format(Application.Current.FindResource("UploadFile").ToString(), SyncUploadFiles.Instance.UploadCount);
                        }
                        else
                        {
                            GalleryStatus = string.Format(Application.Current.FindResource("UploadFiles").ToString(), SyncUploadFiles.Instance.UploadCount);
                        }
                    }
                    else
                    {
                        GalleryStatus = Application.Current.FindResource("SyncDownload").ToString();
                    }
                    // UpdataTime is refreshed on every pass while uploading, so the idle text
                    // afterwards counts from when the upload stopped.
                    UpdataTime = TimeHelper.ConvertDateTimeToLong(DateTime.Now);
                }
                else if (SyncHelper.SyncStatus == SyncStatus.Syncing || SyncHelper.SyncStatus == SyncStatus.SyncReady)
                {
                    RetryVisibility = Visibility.Collapsed;
                    UploadLoadingVisible = Visibility.Visible;
                    UpdateSpaceVisibility = Visibility.Collapsed;
                    GalleryStatus = Application.Current.FindResource("SyncDownload").ToString();
                }
                else if (!SyncUploadFiles.Instance.HasEnoughSpace)
                {
                    // The out-of-space text and the update-space control appear only while some
                    // files still lack a FileId. Otherwise the same idle "last synced" text as the
                    // final branch is shown.
                    int uploadNoEnoughSpace = originalSource.Where(x => string.IsNullOrEmpty(x.FileId)).Count();
                    if (uploadNoEnoughSpace > 0)
                    {
                        RetryVisibility = Visibility.Collapsed;
                        UploadLoadingVisible = Visibility.Collapsed;
                        UpdateSpaceVisibility = Visibility.Visible;
                        if (uploadNoEnoughSpace <= 1)
                        {
                            GalleryStatus = string.Format(Application.Current.FindResource("UploadNoEnoughSpace").ToString(), uploadNoEnoughSpace);
                        }
                        else
                        {
                            GalleryStatus = string.Format(Application.Current.FindResource("UploadNoEnoughSpaces").ToString(), uploadNoEnoughSpace);
                        }
                    }
                    else
                    {
                        UpdateSpaceVisibility = Visibility.Collapsed;
                        UploadLoadingVisible = Visibility.Collapsed;
                        RetryVisibility = Visibility.Collapsed;
                        DateTime updataTime = TimeHelper.ConvertStringToDateTime(UpdataTime.ToString());
                        // Same-day check by comparing long date strings. Within a minute the plain
                        // success text is shown. Under an hour the whole minutes are shown,
                        // truncated: 1.7 gives 1 with the singular resource, 5.2 gives 5 with the
                        // plural. From one hour up, the text shows the sync's hour and minute.
                        if (DateTime.Now.ToLongDateString().Equals(updataTime.ToLongDateString()))
                        {
                            TimeSpan ts = DateTime.Now - updataTime;
                            if (ts.TotalHours < 1)
                            {
                                if (ts.TotalMinutes < 1)
                                {
                                    GalleryStatus = Application.Current.FindResource("SyncSuccess").ToString();
                                }
                                else
                                {
                                    double d = ts.TotalMinutes;
                                    if (Math.Truncate(d) <= 1)
                                    {
                                        GalleryStatus = string.Format(Application.Current.FindResource("SyncInMinutes").ToString(), Math.Truncate(d));
                                    }
                                    else
                                    {
                                        GalleryStatus = string.Format(Application.Current.FindResource("SyncInMinutess").ToString(), Math.Truncate(d));
                                    }
                                }
                            }
                            else
                            {
                                GalleryStatus = string.Format(Application.Current.FindResource("SyncInHour").ToString(), updataTime.ToString("HH"), updataTime.ToString("mm"));
                            }
                        }
                        else
                        {
                            // On an earlier day only the date is shown. Going through a yyyyMMdd
                            // string drops the time part, and the date is then formatted in the
                            // Chinese pattern for zh-CN or in English month-name form for any
                            // other language.
                            string strTime = "";
                            strTime = updataTime.ToString("yyyyMMdd");

                            if (ShareData.UserPropertiesShow.Language == "zh-CN")
                            {
                                DateTime parseTime = DateTime.ParseExact(strTime, "yyyyMMdd", null);
                                strTime = parseTime.ToString("yyyy年MM月dd日", new System.Globalization.CultureInfo("zh-cn"));
                            }
                            else
                            {
                                DateTime parseTime = DateTime.ParseExact(strTime, "yyyyMMdd", null);
                                strTime = parseTime.ToString("MMMM d,yyyy", new System.Globalization.CultureInfo("en-us"));
                            }


                            GalleryStatus = string.Format(Application.Current.FindResource("SyncInDay").ToString(), strTime);
                        }
                    }
                }
                else
                {
                    // Idle state. It uses the same minute, hour and day rules as the out-of-space
                    // branch above.
                    UpdateSpaceVisibility = Visibility.Collapsed;
                    UploadLoadingVisible = Visibility.Collapsed;
                    RetryVisibility = Visibility.Collapsed;
                    DateTime updataTime = TimeHelper.ConvertStringToDateTime(UpdataTime.ToString());
                    if (DateTime.Now.ToLongDateString().Equals(updataTime.ToLongDateString()))
                    {
                        TimeSpan ts = DateTime.Now - updataTime;
                        if (ts.TotalHours < 1)
                        {
                            if (ts.TotalMinutes < 1)
                            {
                                GalleryStatus = Application.Current.FindResource("SyncSuccess").ToString();
                            }
                            else
                            {
                                double d = ts.TotalMinutes;
                                if (Math.Truncate(d) <= 1)
                                {
                                    GalleryStatus = string.Format(Application.Current.FindResource("SyncInMinutes").ToString(), Math.Truncate(d));
                                }
                                else
                                {
                                    GalleryStatus = string.Format(Application.Current.FindResource("SyncInMinutess").ToString(), Math.Truncate(d));
                                }
                            }
                        }
                        else
                        {
                            GalleryStatus = string.Format(Application.Current.FindResource("SyncInHour").ToString(), updataTime.ToString("HH"), updataTime.ToString("mm"));
                        }
                    }
                    else
                    {
                        string strTime = "";
                        strTime = updataTime.ToString("yyyyMMdd");
                        if (ShareData.UserPropertiesShow.Language == "zh-CN")
                        {
                            DateTime parseTime = DateTime.ParseExact(strTime, "yyyyMMdd", null);
                            strTime = parseTime.ToString("yyyy年MM月dd日", new System.Globalization.CultureInfo("zh-cn"));
                        }
                        else
                        {
                            DateTime parseTime = DateTime.ParseExact(strTime, "yyyyMMdd", null);
                            strTime = parseTime.ToString("MMMM d,yyyy", new System.Globalization.CultureInfo("en-us"));
                        }
                        GalleryStatus = string.Format(Application.Current.FindResource("SyncInDay").ToString(), strTime);
                    }
                }
            }
        }
        /// <summary>
        /// Detaches every callback this partial class registered on the shared services, so they
        /// stop calling into this instance. It then cancels _cancelTime, which ends
        /// RefreshSuccessStatus at its next check, within about a second.
        /// </summary>
        private void Unloaded()
        {
            SyncHelper.StatusUpdate -= SyncHelper_StatusUpdate;
            SyncUploadFiles.Instance.UploadSuccess -= this.SyncUploadFiles_UploadSuccess;
            DataTimingCheck.OnLine -= this.DataTimingCheck_OnLine;
            SyncUploadFiles.Instance.CheckExistFile -= this.SyncUploadFiles_CheckExistFile;
            SyncUploadFiles.Instance.HasThisFile -= this.SyncUploadFiles_HasThisFile;
            BriefingHelper.Instance.UpdataLocalFiles -= this.Instance_UpdataLocalFiles;
            BriefingHelper.Instance.DeleteFile -= this.Instance_DeleteFile;
            LockOperation.UpdataSuccess -= this.LockOperation_UpdataSuccess;
            _cancelTime.Cancel();


        }
        /// <summary>
        /// Used by the Retry control, and does nothing unless the first full download has failed.
        /// The flag is cleared before ContinueAllDown so the status loop leaves the failure text on
        /// its next pass. A background thread does not keep the process alive on exit.
        /// </summary>
        private void Retry()
        {
            if (allDownRequestFailed)
            {
                Thread briefThread = new Thread(new ThreadStart(() =>
                {
                    LogHelper.WriteSyncLog("All Down Begin By Rety");
                    allDownRequestFailed = false;
                    ContinueAllDown();
                }));
                briefThread.IsBackground = true;
                briefThread.Start();
            }
        }
        /// <summary>
        /// A successful sync stamps UpdataTime, which resets the idle "last synced" text.
        /// </summary>
        private void SyncHelper_StatusUpdate(SyncStatus obj)
        {
            if (obj == SyncStatus.SyncSuccess)
            {
                UpdataTime = TimeHelper.ConvertDateTimeToLong(DateTime.Now);
            }
        }
        /// <summary>
        /// Runs after an upload into an album. If the album's Expand JSON has emptyShow set to "1",
        /// it flips it to "0" and marks Operation as "1" when it is empty. It then writes the whole
        /// album row with INSERT OR REPLACE. Albums missing from the dictionary, or with an empty
        /// or null Expand, are left alone.
        /// </summary>
        private void UpdataAlbumExpand(GalleryFile onlyGalleryFile)
        {
            var albumDict = AppManager.Instance.GalleryAlbums.GetAlbums();
            if (albumDict.ContainsKey(onlyGalleryFile.AlbumId))
            {
                var albumModel = albumDict[onlyGalleryFile.AlbumId];
                if (!string.IsNullOrEmpty(albumModel.Expand))
                {
                    var expandDict = JsonConvert.DeserializeObject<Dictionary<string, string>>(albumModel.Expand);
                    if (expandDict != null && expandDict.ContainsKey("emptyShow") && expandDict["emptyShow"].Equals("1"))
                    {
                        expandDict["emptyShow"] = "0";
                        albumModel.Expand = JsonConvert.SerializeObject(expandDict);
                        if (String.IsNullOrEmpty(albumModel.Operation))
                        {
                            albumModel.Operation = "1";
                        }
                        SQLiteDBHelper.Instance.FastExecuteItemAsync<SyreBex.Model.SqlTable.Gallery.Album>(@"INSERT OR REPLACE INTO Album (
                                            AlbumId,
                                            AlbumName,
                                            CreateTime,
                                            Lpath,
                                            AlbumType,
                                            Operation,
                                            IsDelete,
                                            Expand
                                            )
                                            VALUES (
                                                @AlbumId,
                                                @AlbumName,
                                                @CreateTime,
                                                @Lpath,
                                                @AlbumType,
                                                @Operation,
                                                @IsDelete,
                                                @Expand
                                            );", albumModel, SaveManager.Instance.AlbumTrans);
                    }
                }
            }
        }
        /// <summary>
        /// dicContinuous keys a continuous-shooting entry by Guid until its file has a UniqueId,
        /// and this method re-keys it. It runs only when an entry exists under the Guid and none
        /// exists yet under the UniqueId, which also keeps the Add below from hitting a duplicate
        /// key. Everything runs under _continuouslock, and errors are logged rather than rethrown.
        /// </summary>
        private void RefreshContinuousUniqueId(GalleryFile onlyGalleryFile)
        {
            lock (_continuouslock)
            {
                try
                {
                    if (onlyGalleryFile != null && !string.IsNullOrEmpty(onlyGalleryFile.UniqueId) && !string.IsNullOrEmpty(onlyGalleryFile.Guid))
                    {
                        if (dicContinuous.ContainsKey(onlyGalleryFile.Guid) && !dicContinuous.ContainsKey(onlyGalleryFile.UniqueId))
                        {
                            dicContinuous[onlyGalleryFile.Guid].UniqueId = onlyGalleryFile.UniqueId;
                            dicContinuous[onlyGalleryFile.Guid].ServerAlbumId = onlyGalleryFile.AlbumId;
                            // For the ToN and T0N types the uploaded file is the cover. It points
                            // to itself, and every entry whose CoverUniqueId still holds the old
                            // Guid is repointed to the new UniqueId, both in memory and in
                            // GalleryFile.
                            if (ContinuousShootingType.ToN.Equals(dicContinuous[onlyGalleryFile.Guid].ContinuousType) || ContinuousShootingType.T0N.Equals(dicContinuous[onlyGalleryFile.Guid].ContinuousType))
                            {
                                dicContinuous[onlyGalleryFile.Guid].CoverUniqueId = onlyGalleryFile.UniqueId;
                                var dic = dicContinuous.Where(x => onlyGalleryFile.Guid.Equals(x.Value.CoverUniqueId)).ToDictionary(k => k.Key, value => value.Value);
                                bool changeCoverFileSyncState = true;
                                foreach (var item in dic)
                                {
                                    item.Value.CoverUniqueId = onlyGalleryFile.UniqueId;
                                    if (changeCoverFileSyncState && string.IsNullOrEmpty(dicContinuous[onlyGalleryFile.Guid].FileId))
                                    {
                                        changeCoverFileSyncState = false;
                                    }
                                }
                                SQLiteDBHelper.Instance.ExecuteUpdateListAsync(@"UPDATE GalleryFile SET CoverUniqueId=@CoverUniqueId where UniqueId=@UniqueId;", SaveManager.Instance.GalleryFileTrans.UpdateContinuousParameter(dic));
                                if (changeCoverFileSyncState)
                                {
                                    dicContinuous[onlyGalleryFile.Guid].SyncState = false;//把封面文件的状态改了
                                }
                                // The cover's own row also gets CoverUniqueId equal to its
                                // UniqueId.
                                SQLiteDBHelper.Instance.ExecuteUpdateAsync(@"UPDATE GalleryFile SET CoverUniqueId=@CoverUniqueId where UniqueId=@UniqueId;", new[] { new SQLiteParameter("@CoverUniqueId", onlyGalleryFile.UniqueId), new SQLiteParameter("@UniqueId", onlyGalleryFile.UniqueId) });
                            }
                            else
                            {
                                // For a non-cover file, the cover's sync state is recomputed only
                                // when the cover is already keyed in the map, because
                                // ChangeCoverSyncState indexes it directly.
                                if (!string.IsNullOrEmpty(dicContinuous[onlyGalleryFile.Guid].CoverUniqueId) && dicContinuous.ContainsKey(dicContinuous[onlyGalleryFile.Guid].CoverUniqueId))
                                {
                                    ChangeCoverSyncState(dicContinuous[onlyGalleryFile.Guid].CoverUniqueId);
                                }
                            }
                            dicContinuous[onlyGalleryFile.Guid].FileId = onlyGalleryFile.FileId;

                            // The same entry object is added under the UniqueId before the Guid
                            // key is removed, so the entry is never absent from the map.
                            dicContinuous.Add(onlyGalleryFile.UniqueId, dicContinuous[onlyGalleryFile.Guid]);
                            dicContinuous.Remove(onlyGalleryFile.Guid);
                        }
                    }
                }
                catch (Exception ex)
                {
                    BiLogManager.Instance.OperateLog(UpLogType.SOURCE_ERROR, new Dictionary<string, object> { { "RefreshContinuousUniqueId", ex.Message } });
                    LogHelper.WriteErrorLog(ex.Message);
                }
            }
        }
        /// <summary>
        /// Precondition: coverid must be a key in dicContinuous. The cover stays in the syncing
        /// state while any item in its list has no FileId. Once all items have one, or the list is
        /// null, it returns to Normal.
        /// </summary>
        private void ChangeCoverSyncState(string coverid)
        {
            if (dicContinuous[coverid].ContinuousItemList != null && dicContinuous[coverid].ContinuousItemList.Any(x => string.IsNullOrEmpty(x.FileId)))
            {
                dicContinuous[coverid].SyncState = true;//代表后边的文件没有同步完
            }
            else
            {
                dicContinuous[coverid].SyncState = false;
                dicContinuous[coverid].GalleryState = GalleryState.Normal;
            }
        }
        /// <summary>
        /// Copies the server UniqueId and FileId onto every loaded item sharing the Guid, in
        /// parallel. An item still marked Downloading becomes Normal. Errors are only logged.
        /// </summary>
        private void RefreshUniqueId(OnlyGalleryFile onlyGalleryFile)
        {
            try
            {
                if (onlyGalleryFile != null && !string.IsNullOrEmpty(onlyGalleryFile.UniqueId) && !string.IsNullOrEmpty(onlyGalleryFile.Guid))
                {
                    IEnumerable<GalleryFile> tmp = originalSource.Where(x => x != null && object.Equals(x.Guid, onlyGalleryFile.Guid));
                    if (tmp != null)
                    {
                        tmp.AsParallel().ForAll(x =>
                        {
                            x.UniqueId = onlyGalleryFile.UniqueId;
                            x.FileId = onlyGalleryFile.FileId;
                            if (x.GalleryState == GalleryState.Downloading)
                            {
                                x.GalleryState = GalleryState.Normal;
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
        }
        #region delete
        /// <summary>
        /// The album id "default-album-3" selects CompleteDelete, and every other album uses
        /// RecycleAndDelete.
        /// </summary>
        private void Delete()
        {
            if (currentShowAblumId != null && currentShowAblumId.Equals("default-album-3"))
            {
                DeleteOrRestoreGalleryFiles(GalleryOperateType.CompleteDelete);
                return;
            }
            DeleteOrRestoreGalleryFiles(GalleryOperateType.RecycleAndDelete);
        }
        private void Recover()
        {
            DeleteOrRestoreGalleryFiles(GalleryOperateType.FileRestore);
        }
        /// <summary>
        /// Logs the menu action, then hands the move to the album manager.
        /// </summary>
        private void AlbumMove()
        {
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.Gallery_SelectFile_MenuMove, OperateType.Gallery_Menu, 1, null, 0, OprTypeDelayedFlag.Delayed);
            AppManager.Instance.GalleryAlbums.MenuMoveGallery();
        }
        /// <summary>
        /// Logs the menu action, then downloads the current selection, passing false.
        /// </summary>
        private void Download()
        {
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.Gallery_SelectFile_Download, OperateType.Gallery_Menu, 1, null, 0, OprTypeDelayedFlag.Delayed);
            DownloadSelectPhotos(false);
        }
        #endregion
        #region UnRegisterEvent
        /// <summary>
        /// The collections are cleared while their CollectionChanged handlers are still attached,
        /// and only then are the handlers detached.
        /// </summary>
        public void Dispose()
        {
            originalSource.Clear();
            DisplaySource.Clear();
            SelectDisplayAlbumItemModelList = null;
            DragAlbumItemModelList = null;
            DateGroupCountDictionary.Clear();
            this.originalSource.CollectionChanged -= OriginalSource_CollectionChanged;
            this.displaySource.CollectionChanged -= DisplaySource_CollectionChanged;
        }
        #endregion
    }
}
