/*
 * Manages burst (continuous) shots and file removal for the gallery view model. ContinuousChanged
 * groups files that share a ContinuousName under one cover, folds the grouped members out of
 * originalSource and can upsert every input file into the GalleryFile table. RemoveGalleryFile and
 * RemoveUploadGalleryFile take files out of originalSource and the bound displaySource, drop their
 * dicContinuous entries through RemoveContinuous and delete cached thumbnails through DeleteImage.
 * ClearAllRecycle instead marks recycled files deleted in place. displaySource is always changed
 * through DispatcherHelper, while originalSource and the database are changed on the calling
 * thread. The other methods map timeline scroll values to a date label, patch fields of files in
 * originalSource and toggle timeline visibility.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Service.Sync;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using File = System.IO.File;
using FileInfo = SyreBex.Model.ServiceModel.FileInfo;

#endregion

namespace SyreBex.Gallery.ViewModel
{
    public partial class GalleryUserControlViewModel : BindableBase, IGallery
    {
        private static object displaySourceLocker = new object();
        /// <summary>
        /// Static, so it is shared by every instance. It is set only by RefreshUIByTemplateChange
        /// and is never reset in this class.
        /// </summary>
        public static bool IsContinuousTemplateChange;
        public static bool IsDateGroupTypeForVirtual = true;
        /// <summary>
        /// Static and shared across instances, like the flags around it.
        /// </summary>
        public static Dictionary<int, int> DateGroupCountDictionary = new Dictionary<int, int>();
        public static bool IsCacheEnough = true;
        private static object DictionaryLocker = new object();
        private static readonly string REGEX_BURST_COVER = "([^/]*)_BURST(\\d{3})_COVER.(?i)jpg$";
        private static readonly string REGEX_BURST = "(([^/]*)_BURST)(\\d{3}).(?i)jpg$";
        private static bool isLocalDataLoaded = false;

        /// <summary>
        /// Only input items whose FileName contains "_COVER" and that have a ContinuousName drive
        /// grouping. When several covers share a name, the last one in input order becomes the
        /// Parent and earlier covers are demoted to Items under it. Example: inputs A_COVER,
        /// B_COVER and C, all named N. A is demoted with CoverUniqueId = B. B becomes Parent, and A
        /// and C become Items pointing at B. C itself passes through unchanged. The returned list
        /// holds the items whose continuous fields were set.
        /// </summary>
        private List<GalleryFile> ContinuousChanged(IEnumerable<GalleryFile> changedContinuous, bool writeDB = true)
        {
            LogHelper.WriteDebugLog(ModuleType.PicGallery
                        , UpLogType.MethodName
                        , GetType().Name
                        , MethodBase.GetCurrentMethod().Name
                        , new KeyValuePair<string, object>("changedContinuous", changedContinuous.Count())
                        , new KeyValuePair<string, object>("writeDB", writeDB));

            List<GalleryFile> detailContinuouFiles = new List<GalleryFile>();
            var dbList = new List<GalleryFile>();
            foreach (GalleryFile item in changedContinuous)
            {

                if (!string.IsNullOrEmpty(item.FileName) && item.FileName.Contains("_COVER") && !string.IsNullOrEmpty(item.ContinuousName))
                {
                    // This search covers the whole input, not just the items before this one, so
                    // the winner is the same cover whichever item is being processed.
                    var lastCoverFile = changedContinuous.LastOrDefault(x => item.ContinuousName.Equals(x.ContinuousName) && x.FileName.Contains("_COVER"));
                    if (lastCoverFile != item)
                    {
                        // lastCoverFile is never null here, because item itself matches the
                        // predicate.
                        item.CoverUniqueId = lastCoverFile.UniqueId;
                        item.ContinuousType = ContinuousShootingType.Item;
                        item.FileType = FileType.BuffImage;


                        // A demoted cover no longer owns a group, so any member list it held from
                        // an earlier grouping is discarded.
                        item.ContinuousItemList = null;
                        dbList.Add(item);
                        detailContinuouFiles.Add(item);
                        continue;
                    }

                    // Members must share the cover's recycle state, so recycled and live shots of
                    // the same burst are never grouped together. This list includes non-cover
                    // files and any earlier, demoted covers.
                    var displayShootingList =
                        changedContinuous.Where(x => item.ContinuousName.Equals(x.ContinuousName) && !item.UniqueId.Equals(x.UniqueId) && item.IsRecycle == x.IsRecycle)
                            .ToList();
                    if (displayShootingList != null && displayShootingList.Count() > 0)
                    {
                        item.ContinuousType = ContinuousShootingType.Parent;
                        foreach (GalleryFile shootingitem in displayShootingList)
                        {

                            shootingitem.ContinuousType = ContinuousShootingType.Item;
                            shootingitem.CoverUniqueId = item.UniqueId;
                            dbList.Add(shootingitem);
                            // Folding members into the cover happens only once originalSource
                            // holds data. Otherwise only ContinuousType and CoverUniqueId are set.
                            if (originalSource != null && originalSource.Count > 0)
                            {
                                // This runs before FileType is set to Invaild, so it sees the
                                // cover's earlier type. Only the first member of a group can raise
                                // the flag. Later iterations see Invaild.
                                RefreshUIByTemplateChange(item);


                                item.FileType = FileType.Invaild;
                                if (item.ContinuousItemList == null)
                                {
                                    item.ContinuousItemList = new List<GalleryFile>();
                                }

                                // This check keeps ContinuousItemList free of duplicates when the
                                // same burst is processed again. A member is taken out of
                                // originalSource only when it is newly added, so the cover stays
                                // the sole top-level entry for the burst.
                                if (!item.ContinuousItemList.Any(x => x.UniqueId.Equals(shootingitem.UniqueId)) && !shootingitem.UniqueId.Equals(item.UniqueId))
                                {
                                    item.ContinuousItemList.Add(shootingitem);
                                    // The match also requires the same IsRecycle value, so a file
                                    // with the same UniqueId in the other recycle state is left
                                    // alone.
                                    var temp = originalSource.FirstOrDefault(x => x.UniqueId.Equals(shootingitem.UniqueId) && x.IsRecycle == shootingitem.IsRecycle);
                                    if (temp != null)
                                    {
                                        originalSource.Remove(temp);
                                    }
                                    else
                                    {
                                        LogHelper.WriteDebugLog("RemoveContinuousFailed Unqueid:" + shootingitem.UniqueId + " Filename:" + shootingitem.FileName);
                                    }
                                }
                            }
                        }

                        // The cover is added after its members and only when at least one member
                        // was found.
                        dbList.Add(item);
                    }
                }
                // Every item that was not demoted reaches here, so detailContinuouFiles holds each
                // input item exactly once, in input order.
                detailContinuouFiles.Add(item);
            }


            // When writeDB is false, nothing is persisted here, and the changes live only in
            // memory and in the returned list.
            if (writeDB)
            {
                // INSERT OR REPLACE writes every input item, changed or not, as a full row under
                // SaveManager's GalleryFileTrans. Each column is bound from the property of the
                // same name.
                SQLiteDBHelper.Instance.FastExecuteListAsync(
                                       @"INSERT OR REPLACE INTO GalleryFile (
                                            UniqueId,
                                            FileId,
                                            VideoThumbId,
                                            Hash,
                                            CreateTime,
                                            FirstUpdateTime,
                                            ThumbFileId,
                                            LcdFileId,
                                            Size,
                                            RecycleAlbumId,
                                            RecycleTime,
                                            Guid,
                                            Expand,
                                            GalleryState,
                                            IsLocalUpload,
                                            LocalUploadTime,
                                            OriginalAlbumId,
                                            ServerAlbumId,
                                            Offset,
                                            LocalPath,
                                            OperateTime,
                                            CoverUniqueId,
                                            ContinuousType,
                                            ContinuousName,
                                            IsDeleted,
                                            FileName,
                                            AlbumId,
                                            IsFavorite,
                                            SavedFileType,
                                            CheckSumn,
                                            Sdsmtime,
                                            VideoDownloadLocalPath          
                                            )
                                            VALUES (
                                            @UniqueId,
                                            @FileId,
                                            @VideoThumbId,
                                            @Hash,
                                            @CreateTime,
                                            @FirstUpdateTime,
                                            @ThumbFileId,
                                            @LcdFileId,
                                            @Size,
                                            @RecycleAlbumId,
                                            @RecycleTime,
                                            @Guid,
                                            @Expand,
                                            @GalleryState,
                                            @IsLocalUpload,
                                            @LocalUploadTime,
                                            @OriginalAlbumId,
                                            @ServerAlbumId,
                                            @Offset,
                                            @LocalPath,
                                            @OperateTime,
                                            @CoverUniqueId,
                                            @ContinuousType,
                                            @ContinuousName,
                                            @IsDeleted,
                                            @FileName,
                                            @AlbumId,
                                            @IsFavorite,
                                            @SavedFileType,
                                            @CheckSumn,
                                            @Sdsmtime,
                                            @VideoDownloadLocalPath  
                                            );", detailContinuouFiles, SaveManager.Instance.GalleryFileTrans);
            }


            return dbList;
        }

        /// <summary>
        /// Sets the shared flag only for a file that is currently a Parent and not yet marked
        /// Invaild. It never clears the flag.
        /// </summary>
        private void RefreshUIByTemplateChange(GalleryFile file)
        {
            if (file.FileType != FileType.Invaild && file.ContinuousType == ContinuousShootingType.Parent)
                IsContinuousTemplateChange = true;
        }

        /// <summary>
        /// A selection log entry is written only when something is selected. Deselection always
        /// runs.
        /// </summary>
        public void CancelGallerySelect()
        {
            if (SelectDisplayAlbumItemModelList != null && SelectDisplayAlbumItemModelList.Count > 0)
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.GalleryOperate, OperateType.Selected, 1, null, 0, OprTypeDelayedFlag.NoDelayed);
            CancelTotalItem();
        }

        /// <summary>
        /// This is async void, so callers cannot await it, and nothing outside the Task.Run catch
        /// handles its failures. Without a confirmation delegate it proceeds without asking. If the
        /// loading hint resource is missing, it returns before any window opens or any data
        /// changes.
        /// </summary>
        private async void ClearAllRecycle()
        {
            bool permitGo = true;
            if (DeleteGalleryTwiceCommiteWindow != null)
            {
                permitGo = DeleteGalleryTwiceCommiteWindow(GalleryOperateType.Clear);
            }

            if (permitGo)
            {
                var hintObj = Application.Current.TryFindResource(string.Format("GalleryLoading_{0}", GalleryOperateType.Clear));
                if (hintObj == null)
                {
                    return;
                }

                AppManager.Instance.App.OpenWaitingWindow(hintObj.ToString());

                // The clearing work runs on a pool thread while the waiting window is shown.
                // Exceptions are logged and swallowed, so the UI steps after the await still run.
                await Task.Run(() =>
                {
                    try
                    {
                        // Every displayed item is cleared, not only the recycled ones, and the
                        // dispatcher call blocks this worker until it is done.
                        DispatcherHelper.RunSync(() => { displaySource.Clear(); });

                        BiLogManager.Instance.OperateLog(UpLogType.EmptyRecycle);
                        // ToList snapshots the targets before the loop mutates them. Recycled
                        // files stay in originalSource, marked deleted, rather than being removed.
                        List<GalleryFile> removeGalleryFile = originalSource.Where(x => x.IsRecycle && !x.IsDeleted).ToList();

                        LogHelper.WriteTraceLog(ModuleType.PicGallery
                                                , UpLogType.MethodName
                                                , GetType().Name
                                                , nameof(ClearAllRecycle)
                                                , new KeyValuePair<string, object>("clearlist", removeGalleryFile.Count));

                        foreach (GalleryFile galleryFile in removeGalleryFile)
                        {
                            galleryFile.IsDeleted = true;
                            galleryFile.GalleryState = GalleryState.DeleteFake;
                            galleryFile.Sdsmtime = DateTime.Now;
                            RemoveContinuous(galleryFile.UniqueId);
                        }

                        // The SQL marks rows by RecycleAlbumId rather than by the ids in
                        // removeGalleryFile, so every stored row with that id is updated,
                        // including rows not loaded in memory. The format argument is a fixed
                        // literal.
                        string sql = string.Format(@"Update GalleryFile Set IsDeleted=1 where RecycleAlbumId='{0}';",
                                                   "default-album-3");
                        SQLiteDBHelper.Instance.ExecuteNonQueryAsync(sql);

                        LogHelper.WriteTraceLog(ModuleType.PicGallery
                                                , UpLogType.ClearRecycle
                                                , GetType().Name
                                                , nameof(ClearAllRecycle)
                                                , "Clear all recycle");

                        // "total" counts all of originalSource, including the files just marked
                        // deleted.
                        OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.RecycleOperate,
                                                                    OperateType.Clean, new Dictionary<string, object>
                            {{
                                "total", AppManager.Instance.Gallery.GetOriginalSource().Count
                            }
                            , {
                                "num", removeGalleryFile.Count
                            }});
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteErrorLog(ex.Message);
                    }
                });

                AppManager.Instance.App.CloseWaitingWindow();


                SelectDisplayAlbumItemModelList?.Clear();

                RefreshSelected();

                RefreshToolbarStatus();

                // Sync starts only after the database update has been requested and the selection
                // has been reset.
                SyncHelper.Sync(SyncType.Clear);
            }
            else
            {
                // When confirmation is refused, the clean is logged with result 0 and with the
                // number of files that would have been cleared.
                var temp = originalSource.Where(x => x.IsRecycle && !x.IsDeleted).Count();
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.RecycleOperate,
                                                            OperateType.Clean,
                                                            0,
                                                            OperationLogManger.GetExtend(new KeyValuePair<string, object>("total", AppManager.Instance.Gallery.GetOriginalSource().Count)
                                                                          , new KeyValuePair<string, object>("num", temp)));
            }
        }

        /// <summary>
        /// A null or empty list does nothing. Matching files are removed from originalSource first,
        /// then from the display one at a time. Each affected album's cover is refreshed once,
        /// continuous entries are dropped and the database rows are deleted. Ids with no loaded
        /// file still reach RemoveContinuous and the DELETE.
        /// </summary>
        public void RemoveGalleryFile(List<string> uniqueIds)
        {
            if (uniqueIds == null || uniqueIds.Count == 0)
            {
                return;
            }

            LogHelper.WriteTraceLog(ModuleType.PicGallery
                                    , UpLogType.MethodName
                                    , GetType().Name
                                    , MethodBase.GetCurrentMethod().Name
                                    , new KeyValuePair<string, object>("uniqueIds", uniqueIds.Count));

            // Each file is checked against the whole id list, so the cost grows with files × ids.
            IEnumerable<GalleryFile> removed = originalSource.RemoveAllResult(
                x => uniqueIds.Exists(y => y == x.UniqueId));

            // Later files overwrite earlier ones for the same AlbumId, so only the last removed
            // file per album drives the cover refresh. Example: removing a1 and a2 from album X
            // and b1 from album Y refreshes with a2 and b1.
            Dictionary<string, GalleryFile> lastTimelineDefaultAlbum = new Dictionary<string, GalleryFile>();

            RemoveDetail(uniqueIds);

            foreach (GalleryFile gallery in removed)
            {
                // RunSync blocks until the dispatcher has applied the removal, so displaySource is
                // updated before DeleteImage removes the cached files.
                DispatcherHelper.RunSync(() =>
                {
                    displaySource.Remove(gallery);
                    // Recycled files skip the date-group count. The date header is removed only
                    // when SetDateGroupCountDictionary returns true and the current album is
                    // Pictures.
                    if (!gallery.IsRecycle && SetDateGroupCountDictionary(gallery.DateText, false))
                    {
                        if (DefaultSystemAlbumType.Pictures.ToString().Equals(currentShowAblumId))
                        {
                            // The header is found by DateTag type and matching DateText. If none
                            // is displayed, nothing further happens.
                            var targetItem = displaySource.Where(x => x.GalleryItemType == GalleryItemType.DateTag && x.DateText == gallery.DateText).FirstOrDefault();
                            if (targetItem != null)
                            {
                                if (displaySource.Remove(targetItem))
                                {
                                    LogHelper.WriteDebugLog("DeleteDateGroupHead:" + targetItem.DateText);
                                }
                                else
                                {
                                    LogHelper.WriteDebugLog("DeleteDateGroupHead failed:" + targetItem.DateText);
                                }
                            }
                        }
                    }
                        
                });

                if (!lastTimelineDefaultAlbum.ContainsKey(gallery.AlbumId))
                {
                    lastTimelineDefaultAlbum.Add(gallery.AlbumId, gallery);
                }
                else
                {
                    lastTimelineDefaultAlbum[gallery.AlbumId] = gallery;
                }

                DeleteImage(gallery);
            }

            foreach (GalleryFile last in lastTimelineDefaultAlbum.Values)
            {
                CallToRefreshAlbumCover(last
                                        , NotifyCollectionChangedAction.Remove
                                        , AlbumOperateType.DeleteGallery);


                // This check runs once per affected album inside the loop, and the album list
                // refresh is queued on the dispatcher without waiting.
                if (!AppManager.Instance.GalleryAlbums.HasDeleteAlbum())
                {
                    DispatcherHelper.RunAsync(() => { AppManager.Instance.GalleryAlbums.RefreshAlbumList(AlbumOperateType.DeleteAlbum, NotifyCollectionChangedAction.Reset, null, "default-album-3"); });
                }
            }

            foreach (var removeFileUniqueId in uniqueIds)
            {
                RemoveContinuous(removeFileUniqueId);
            }

            // Single quotes are doubled because each id is substituted into the {0} literal. Null
            // ids pass through unchanged.
            SQLiteDBHelper.Instance.DeleteList("DELETE FROM GalleryFile WHERE UniqueId = '{0}'", uniqueIds.Select(id => id?.Replace("'", "''")).ToList());
        }

        /// <summary>
        /// Removes one uploaded file from both collections, records its id in recycleDeleteList and
        /// drops its continuous entry and cached thumbnails. Any exception is logged to both logs
        /// and swallowed, so the steps after the failing one are skipped.
        /// </summary>
        private void RemoveUploadGalleryFile(GalleryFile gallery)
        {
            try
            {
                LogHelper.WriteTraceLog(ModuleType.PicGallery
                                        , UpLogType.MethodName
                                        , GetType().Name
                                        , MethodBase.GetCurrentMethod().Name
                                        , new KeyValuePair<string, object>("uniqueIds", gallery.UniqueId));

                originalSource.Remove(gallery);

                DispatcherHelper.RunSync(() => { displaySource.Remove(gallery); });
                recycleDeleteList.Add(gallery.UniqueId);

                RemoveContinuous(gallery.UniqueId);

                DeleteImage(gallery);
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.MethodName, ex.Message);
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        public void SetOriginalSource(string uniqueid, GalleryFile albumItemModel)
        {
            GalleryFile saveItem =
                originalSource.FirstOrDefault(x => x.UniqueId == uniqueid);
            if (saveItem == null)
            {
                GalleryFile continuousItem = originalSource.FirstOrDefault(x => x.ContinuousItemList != null && x.ContinuousItemList.Count > 0 && x.ContinuousItemList.Any(y => y.UniqueId == uniqueid));
                return;
            }
        }




        /// <summary>
        /// Reassigns AlbumId on the loaded files only. There is no database write or display
        /// refresh in this method.
        /// </summary>
        public void MoveFiles(string oldAlbum, string newAlbum)
        {
            List<GalleryFile> moveUploadList = originalSource.Where(x => x.AlbumId == oldAlbum).ToList();
            for (int i = 0; i < moveUploadList.Count; i++)
            {
                moveUploadList[i].AlbumId = newAlbum;
            }
        }

        /// <summary>
        /// The key is checked outside the lock and removed inside it. Dictionary.Remove returns
        /// false for a missing key, so a concurrent removal between the two steps does not throw.
        /// The log is written only when the key was found.
        /// </summary>
        public void RemoveContinuous(string uniqueId)
        {
            if (dicContinuous.ContainsKey(uniqueId))
            {
                lock (_continuouslock)
                {
                    dicContinuous.Remove(uniqueId);
                    LogHelper.WriteDebugLog(ModuleType.PicGallery
                                            , UpLogType.MethodName
                                            , GetType().Name
                                            , MethodBase.GetCurrentMethod().Name
                                            , new KeyValuePair<string, object>("uniqueId", uniqueId));
                }
            }
        }

        /// <summary>
        /// For each cache folder, the thumbnail and then the LCD one, at most one file is deleted:
        /// the one named by UniqueId, or else the one named by Guid. Paths are plain
        /// concatenations, so the folder values must end with a separator. Errors are swallowed
        /// silently, so a failure in the first folder skips the second folder and the log.
        /// </summary>
        public void DeleteImage(GalleryFile galleryFile)
        {
            try
            {
                if (File.Exists(ShareData.CacheThumbNailFolder + galleryFile.UniqueId))
                {
                    File.Delete(ShareData.CacheThumbNailFolder + galleryFile.UniqueId);
                }
                else if (File.Exists(ShareData.CacheThumbNailFolder + galleryFile.Guid))
                {
                    File.Delete(ShareData.CacheThumbNailFolder + galleryFile.Guid);
                }

                if (File.Exists(ShareData.CacheLcdThumbNailFolder + galleryFile.UniqueId))
                {
                    File.Delete(ShareData.CacheLcdThumbNailFolder + galleryFile.UniqueId);
                }
                else if (File.Exists(ShareData.CacheLcdThumbNailFolder + galleryFile.Guid))
                {
                    File.Delete(ShareData.CacheLcdThumbNailFolder + galleryFile.Guid);
                }
                LogHelper.WriteTraceLog(ModuleType.PicGallery
                                        , UpLogType.DeleteImage
                                        , GetType().Name
                                        , MethodBase.GetCurrentMethod().Name
                                        , new KeyValuePair<string, object>("uniqueid", galleryFile.UniqueId)
                                        , new KeyValuePair<string, object>("Guid", galleryFile.Guid));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The maximum is the extent height less 32, and the current value counts up from the
        /// bottom, clamped at 0. Example: height 1032 and position 200 give a maximum of 1000 and a
        /// current value of 800. Position 1200 gives 0, and isBottom forces 0.
        /// </summary>
        public void RefreshExtendHeight(double height, double position, double change = 0, bool isBottom = false)
        {
            TimeLineMaxValue = height - 32;
            if (isBottom)
            {
                TimeLineCurrentValue = 0;
            }
            else
            {
                TimeLineCurrentValue = (TimeLineMaxValue - position) < 0 ? 0 : TimeLineMaxValue - position;
            }
        }

        /// <summary>
        /// Maximum minus current turns the value back into an offset from the top, which equals the
        /// position given to RefreshExtendHeight when no clamping happened. The date text must be
        /// in yyyyMMdd form, because ParseExact throws otherwise and nothing here catches it. The
        /// label is shown in yyyy-MM-dd form, and MouseWheelAction runs only when a date was found.
        /// </summary>
        public void MouseWheelMove()
        {
            var dateText = AppManager.Instance.VirtualPannel.GetDateByMouse(TimeLineMaxValue - TimeLineCurrentValue);
            if (!string.IsNullOrEmpty(dateText))
            {
                DateTime tempDate = DateTime.ParseExact(dateText, "yyyyMMdd", null);
                DateMarkText = tempDate.ToString("yyyy-MM-dd");
                MouseWheelAction?.Invoke();
            }
        }

        /// <summary>
        /// Only top-level entries of originalSource are searched. Burst members that
        /// ContinuousChanged moved into a cover's ContinuousItemList are not found, and a missing
        /// id is ignored.
        /// </summary>
        public void UpdateVideoPath(string uniqueId, string path)
        {
            try
            {
                var temp = originalSource.FirstOrDefault(x => x.UniqueId == uniqueId);
                if (temp != null)
                {
                    temp.VideoDownloadLocalPath = path;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// Reloads the current album with the given file as the highlight target. Any failure is
        /// only logged.
        /// </summary>
        public void HighLightGallerySelected(GalleryFile galleryFile)
        {
            try
            {
                ChangeAlbum(currentShowAblumId, true, galleryFile);
            }
            catch (Exception exp)
            {
                LogHelper.WriteErrorLog(exp.Message);
            }
        }

        /// <summary>
        /// The lookup is by uniqueId in originalSource, so unknown ids are skipped. The try wraps
        /// the whole loop, so a conversion failure on one item leaves the items after it unchanged.
        /// </summary>
        public void SetSdsmTime(List<FileInfo> modifyFile)
        {
            try
            {
                foreach (FileInfo item in modifyFile)
                {

                    GalleryFile x = originalSource.FirstOrDefault(y => y.UniqueId == item.uniqueId);
                    if (x != null)
                    {
                        x.Sdsmtime = Convert.ToDateTime(item.sdsmtime);
                    }

                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// The timeline becomes visible only when it is requested and IsDateGroupType is set. Any
        /// other case hides it. The handler, if present, is told the new value in both branches.
        /// </summary>
        public void TimeLineVisible(bool isVisible)
        {
            if (isVisible && IsDateGroupType)
            {
                IsTimeLineVisible = true;
                if (TimeLineVisbleChange != null)
                {
                    TimeLineVisbleChange(IsTimeLineVisible);
                }
            }
            else
            {
                IsTimeLineVisible = false;
                if (TimeLineVisbleChange != null)
                {
                    TimeLineVisbleChange(IsTimeLineVisible);
                }
            }
        }
        /// <summary>
        /// Raises PopupRequest with a Notification whose Method is "MessageBox", and the listeners
        /// decide what is shown.
        /// </summary>
        void ev()
        {
            this.PopupRequest.Raise(new Notification { Method = "MessageBox" });
        }
    }
}
