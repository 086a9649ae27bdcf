/*
 * Keeps the gallery's in-memory list of files (originalSource) newest first and builds the rows
 * the list view shows from it. DownloadAllAction reads GalleryFile rows from SQLite in descending
 * CreateTime order and loads them in bulk through LoadGalleryFilesFromDB, or merges newly found
 * rows into the existing order through SourceOperationSort. Both paths pass each file through
 * ModelConvert, which files burst-shot entries in dicContinuous under _continuouslock and attaches
 * children to their cover. The CollectionChanged handler and isLocalDataLoaded are set only after
 * the initial load, and ChangeAlbum does nothing beyond recording the album id until that flag is
 * true.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data.SQLite;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using SyreBex.Utils.Helpers;
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Gallery.Model;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Service;
using SyreBex.Service.Briefing;
using SyreBex.Service.OperationLog;
using SyreBex.Service.Sync;
using SyreBex.Global;
using SyreBex.Global.Enums;
using SyreBex.Utils;
using SyreBex.Utils.STP;

namespace SyreBex.Gallery.ViewModel
{
    /// <summary>
    ///     Gallery界面逻辑模型
    /// </summary>
    public partial class GalleryUserControlViewModel : BindableBase, IGallery
    {
        /// <summary>
        /// Takes a file out of the in-memory list, then passes its UniqueId to RemoveContinuous and
        /// the file to DeleteImage, even when the list did not contain it.
        /// </summary>
        private void RemoveItemFromOriginalSource(GalleryFile model)
        {
            LogHelper.WriteTraceLog(ModuleType.GALLERY, UpLogType.OperateStep, GetType().Name,
                nameof(RemoveItemFromOriginalSource),
                Pairing.PairedWith("uniqueid", model.UniqueId),
                Pairing.PairedWith("Guid", model.Guid));
            if (originalSource.Contains(model))
            {
                originalSource.Remove(model);
            }

            RemoveContinuous(model.UniqueId);
            DeleteImage(model);
        }

        /// <summary>
        /// Merges galleryFiles into originalSource, which is kept newest first, and empties the
        /// caller's list as it goes. Both lists are expected to be in descending CreateTime order.
        /// Example: originalSource times [50,30,10] and incoming [40,20,5] give [50,40,30,20,10,5].
        /// 40 is inserted at index 1 and 20 at index 3, and 5 is older than the last entry, so it
        /// is appended.
        /// </summary>
        private void SourceOperationSort(List<GalleryFile> galleryFiles)
        {
            try
            {
                LogHelper.WriteBeginTraceLog(ModuleType.GALLERY, UpLogType.OperateStep, GetType().Name,
                    nameof(SourceOperationSort), Pairing.PairedWith("galleryFilesCount", galleryFiles.Count));
                if ((galleryFiles == null) || (galleryFiles.Count == 0))
                {
                    return;
                }

                // Index where the previous insert landed. Because the incoming files are in
                // descending order, each later file belongs at or after that position, so the scan
                // resumes from there instead of from 0.
                int flagOriStart = 0;
                while (true)
                {
                    // Fast path: if the incoming head is no newer than the oldest entry, then
                    // every remaining incoming file is too, so all of them are appended in order.
                    // Files that ModelConvert turns into null (burst children attached to a cover)
                    // are skipped.
                    if ((originalSource.Count == 0) ||
                        (galleryFiles[0].CreateTime <= originalSource.LastOrDefault().CreateTime))
                    {
                        for (int i = 0; i < galleryFiles.Count; i++)
                        {
                            GalleryFile itemToAdd = ModelConvert(galleryFiles[i]);
                            if (itemToAdd != null)
                            {
                                originalSource.Add(itemToAdd);
                                LogHelper.WriteDebugLog("dynamicData-Add:" + itemToAdd.DateText);
                            }
                        }

                        // Clearing the list is what ends the merge, so the caller gets back an
                        // empty list.
                        galleryFiles.Clear();
                        break;
                    }

                    // Reaching here means the head is newer than the last entry, so some index at
                    // or after flagOriStart must satisfy the test. In the example, 20 is compared
                    // with 40 and 30, then inserted before 10 at index 3.
                    for (int i = flagOriStart; i < originalSource.Count; i++)
                    {
                        if (galleryFiles[0].CreateTime >= originalSource[i].CreateTime)
                        {
                            // The inserted file now sits at i, and the next, older incoming file
                            // cannot belong before it.
                            flagOriStart = i;
                            GalleryFile itemToAdd = ModelConvert(galleryFiles[0]);
                            if (itemToAdd == null)
                            {
                                // A null from ModelConvert means the file was attached to its
                                // burst cover. It is dropped here without being inserted, and it
                                // is still removed from the head below.
                                break;
                            }
                            originalSource.Insert(i, itemToAdd);
                            LogHelper.WriteDebugLog("dynamicData-Insert:" + itemToAdd.DateText);
                            break;
                        }
                    }

                    // Consumes the head file whether or not it was inserted.
                    galleryFiles.RemoveAt(0);
                    if (galleryFiles.Count == 0)
                    {
                        break;
                    }
                }

                LogHelper.WriteEndTraceLog(ModuleType.GALLERY, UpLogType.OperateStep, GetType().Name,
                    nameof(SourceOperationSort));
            }
            catch (Exception exception)
            {
                // Errors are reported to BiLogManager and the log. They are not rethrown, so a
                // failed merge leaves originalSource partly merged.
                BiLogManager.Instance.OperateLog(UpLogType.Error, new Dictionary<string, object>
                {
                    {"SourceOperationSort", exception.Message}
                });
                LogHelper.WriteErrorLog(exception.Message.ToString());
            }
        }

        public void DisplayAblumImage(string defaultId)
        {
        }

        /// <summary>
        /// True once DownloadAllAction or LoadGalleryFilesFromDB has filled the list and subscribed
        /// to its changes.
        /// </summary>
        public bool IsLocalDataLoaded()
        {
            return isLocalDataLoaded;
        }

        /// <summary>
        /// Bulk-loads database rows into originalSource on a worker task. Covers and normal files
        /// come first, then burst children, so a child can find its cover in dicContinuous. The
        /// collection-change subscription is attached only after the bulk adds, so those adds do
        /// not reach OriginalSource_CollectionChanged.
        /// </summary>
        private async Task LoadGalleryFilesFromDB(List<GalleryFile> galleryFiles)
        {
            try
            {
                // The date group counts are rebuilt from scratch from the rows added below.
                DateGroupCountDictionary.Clear();
                LogHelper.WriteBeginTraceLog(ModuleType.GALLERY, UpLogType.OperateStep, GetType().Name,
                    nameof(LoadGalleryFilesFromDB));
                await Task.Run(() =>
                {
                    // Deferred query. It is enumerated twice, once for the album covers and once
                    // for the main loop.
                    var commonItems = galleryFiles.Where(x => x.ContinuousType != ContinuousShootingType.ContinuousShootingChild);
                    // With rows in descending CreateTime order, the first non-recycled file of
                    // each AlbumId group is that album's newest one, and it is passed as the
                    // album's cover.
                    var fileCoverItems = commonItems.Where(x => !x.IsRecycle).GroupBy(x => x.AlbumId)
                        .Select(x => x.FirstOrDefault());
                    RefreshAlbumCoverLocal(fileCoverItems, NotifyCollectionChangedAction.Add);
                    foreach (GalleryFile item in commonItems)
                    {
                        // isLoadFromDB true skips the filename burst check, so a cover is
                        // registered and returned as is, and every non-child row is added.
                        GalleryFile result = ModelConvert(item, true);
                        if (result != null)
                        {
                            originalSource.Add(result);
                            HandleDateGroupCountDictionary(result, NotifyCollectionChangedAction.Add);
                        }
                        // Called for every non-child row, including those ModelConvert returned as
                        // null, so the virtual album flags reflect all of them.
                        RefershVirtualAlbums(item);
                    }

                    // Children are not added to originalSource. ModelConvert is run with
                    // isLoadFromDB false, so a child whose name matches the burst pattern is
                    // attached to its already registered cover. The null it returns is discarded.
                    foreach (GalleryFile item in galleryFiles.Where(x => x.ContinuousType == ContinuousShootingType.ContinuousShootingChild))
                    {
                        ModelConvert(item);
                    }
                });

                // Subscribed only now, so that later single adds and removes are handled while the
                // bulk load above was not.
                originalSource.CollectionChanged += OriginalSource_CollectionChanged;
                isLocalDataLoaded = true;
                // Fills the view for whatever album ChangeAlbum recorded while loading was still
                // in progress.
                ChangeAblumOccupy(currentShowAblumId);
                LogHelper.WriteEndTraceLog(ModuleType.GALLERY, UpLogType.OperateStep, GetType().Name,
                    nameof(LoadGalleryFilesFromDB));
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.Error, new Dictionary<string, object>
                {
                    {"LoadGalleryFilesFromDB", ex.Message}
                });
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// Turns on each virtual system album (Favorite, Video, Image) the first time a qualifying
        /// file is seen. The has* flags keep each RefreshVirtualSystemAlbumList call to one per
        /// flag while the flag stays true.
        /// </summary>
        private void RefershVirtualAlbums(GalleryFile galleryFile)
        {
            // Files with a RecycleAlbumId never enable a virtual album.
            if (!string.IsNullOrEmpty(galleryFile.RecycleAlbumId))
            {
                return;
            }

            // The flag is set before the call so later favorite files skip it.
            if (galleryFile.IsFavorite && !hasFavorite)
            {
                hasFavorite = true;
                AppManager.Instance.GalleryAlbums.RefreshVirtualSystemAlbumList(DefaultSystemAlbumType.Favorite, true);
            }

            if ((galleryFile.FileType == FileType.Video) && !hasAllVideos)
            {
                hasAllVideos = true;
                AppManager.Instance.GalleryAlbums.RefreshVirtualSystemAlbumList(DefaultSystemAlbumType.Video, true);
            }


            // Any non-video, non-recycled file counts as a picture. Files of type Unknown, which
            // ModelConvert gives to burst covers, therefore qualify.
            if (!hasAllPictures && galleryFile.FileType != FileType.Video && !galleryFile.IsRecycle)
            {
                hasAllPictures = true;
                AppManager.Instance.GalleryAlbums.RefreshVirtualSystemAlbumList(DefaultSystemAlbumType.Image, true);
            }
        }

        /// <summary>
        /// Prepares a file for originalSource and returns null when the file should not be listed
        /// on its own because it was attached to a burst cover. The whole body runs under
        /// _continuouslock, including RefreshUIByTemplateChange and the removals from
        /// originalSource.
        /// </summary>
        private GalleryFile ModelConvert(GalleryFile item, bool isLoadFromDB = false)
        {
            lock (_continuouslock)
            {
                if (item == null)
                {
                    return null;
                }

                // Every cover or child is registered by UniqueId. The first object registered for
                // an id stays in dicContinuous, and later duplicates are not stored.
                if (!ContinuousShootingType.Normal.Equals(item.ContinuousType))
                {
                    if (!dicContinuous.ContainsKey(item.UniqueId))
                    {
                        dicContinuous.Add(item.UniqueId, item);
                    }

                    // Covers get FileType Unknown, so they are treated as neither picture nor
                    // video downstream.
                    if (ContinuousShootingType.ContinuousShootingCover.Equals(item.ContinuousType))
                    {
                        RefreshUIByTemplateChange(item);
                        item.FileType = FileType.Unknown;
                    }
                }

                // Only runs for files that do not come from the bulk DB load and whose name
                // matches REGEX_BURST or REGEX_BURST_COVER. The branch taken depends on the type
                // stored in dicContinuous for that UniqueId, not on the item's own type.
                if (!isLoadFromDB && !string.IsNullOrEmpty(item.FileName))
                {
                    if (Regex.IsMatch(item.FileName, REGEX_BURST) ||
                        Regex.IsMatch(item.FileName, REGEX_BURST_COVER))
                    {
                        if (dicContinuous.ContainsKey(item.UniqueId))
                        {
                            if (Equals(dicContinuous[item.UniqueId].ContinuousType,
                                ContinuousShootingType.ContinuousShootingCover))
                            {
                                RefreshUIByTemplateChange(item);
                                item.FileType = FileType.Unknown;
                                // Children are matched by CoverUniqueId equal to this item's
                                // UniqueId and by child type, among all registered entries.
                                IEnumerable<GalleryFile> listContinuousChild = dicContinuous.Values.Where(continuousitem =>
                                    item.UniqueId.Equals(continuousitem.CoverUniqueId) &&
                                    ContinuousShootingType.ContinuousShootingChild.Equals(continuousitem.ContinuousType));
                                // Where never returns null, so for a registered cover this branch
                                // always runs and the item is returned with its list set, even if
                                // the list is empty.
                                if (listContinuousChild != null)
                                {
                                    //将子项挂到cover节点上
                                    item.ContinuousItemList = listContinuousChild.ToList();

                                    //将子项从原始数据中剔除
                                    foreach (GalleryFile continuousItem in listContinuousChild)
                                    {
                                        if (originalSource.Remove(continuousItem))
                                        {
                                            LogHelper.WriteDebugLog("ContinuousChildDelete:" +
                                                                    continuousItem.DateText);
                                        }
                                    }
                                    // Returns the cover so the caller lists it in place of its
                                    // children.
                                    return item;
                                }
                            }
                            else if (Equals(dicContinuous[item.UniqueId].ContinuousType,
                                ContinuousShootingType.ContinuousShootingChild) &&
                                     !string.IsNullOrEmpty(dicContinuous[item.UniqueId].CoverUniqueId) &&
                                     dicContinuous.ContainsKey(
                                         dicContinuous[item.UniqueId].CoverUniqueId))
                            {
                                // The stored child's CoverUniqueId was checked above to be
                                // registered, so this lookup finds the cover entry.
                                GalleryFile cover =
                                    dicContinuous[dicContinuous[item.UniqueId].CoverUniqueId];
                                if (cover != null)
                                {
                                    if (cover.ContinuousItemList == null)
                                    {
                                        cover.ContinuousItemList = new List<GalleryFile>();
                                    }

                                    // The child is added at most once, matched by UniqueId, and a
                                    // child whose id equals the cover's own id is never added to
                                    // itself.
                                    if (!cover.ContinuousItemList.Any(x => x.UniqueId.Equals(item.UniqueId))
                                        && !item.UniqueId.Equals(cover.UniqueId))
                                    {
                                        cover.ContinuousItemList.Add(item);
                                    }

                                    // Null tells SourceOperationSort to skip the file, because it
                                    // now lives only in the cover's ContinuousItemList.
                                    return null;
                                }
                            }
                        }
                    }
                }
            }

            // Normal files, DB-loaded files and burst names without a matching registration are
            // returned unchanged.
            return item;
        }

        /// <summary>
        /// async void: exceptions are handled inside the method because the caller cannot await it.
        /// LoadingVisibility is set back to Collapsed if an exception is caught.
        /// </summary>
        public async void DownloadAllAction(SyncMode syncMode)
        {
            // Entry point for startup and sync. The SyncMode decides whether the full table is
            // loaded or only pending uploads are merged, and whether a sync or briefing follows.
            LogHelper.WriteTraceLog(ModuleType.GALLERY, UpLogType.OperateStep, GetType().Name, nameof(SyncMode),
                syncMode.ToString());
            LogHelper.WriteBeginTraceLog(ModuleType.GALLERY, UpLogType.OperateStep, GetType().Name,
                nameof(DownloadAllAction));
            try
            {
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                LoadingVisibility = Visibility.Visible;
                RefreshToolbarStatus();
                // Set for every mode. Only DownloadGalleryAlbum sets it back to false, before it
                // starts its sync.
                ShareData.IsFirstDown = true;

                // This mode does no bulk load. It marks the list loaded and subscribes straight
                // away, then merges only the rows with GalleryState 1.
                if (syncMode == SyncMode.UploadDownloadGalleryAlbum)
                {
                    originalSource.CollectionChanged += OriginalSource_CollectionChanged;
                    isLocalDataLoaded = true;
                    //获取未上传的照片，本地照片列表加上该照片
                    List<GalleryFile> uploadFiles = await SQLiteDBHelper.Instance
                        .ExecuteReaderListAsync("SELECT * FROM GalleryFile where GalleryState = 1 order by CreateTime desc",
                            SaveManager.Instance.GalleryFileTrans);
                    // Awaited before the merge, so UpdataLocalFiles runs against the list as it
                    // was before the pending rows are inserted.
                    await UpdataLocalFiles();
                    if (uploadFiles.Count > 0)
                    {
                        // SourceOperationSort empties uploadFiles. The sync starts only when there
                        // was something to merge.
                        SourceOperationSort(uploadFiles);
                        SyncHelper.Sync(SyncType.UploadDownloadGalleryAlbum);
                    }
                }
                else if (syncMode == SyncMode.NotifyQueryData)
                {
                    // The full table is kept in localData. Its ids are copied into serverData
                    // before the bulk load.
                    localData = await SQLiteDBHelper.Instance.ExecuteReaderListAsync(
                        "SELECT * FROM GalleryFile order by CreateTime desc", SaveManager.Instance.GalleryFileTrans);
                    // An empty table still has to reach the loaded state and subscribe, because
                    // LoadGalleryFilesFromDB, which normally does both, is skipped.
                    if (localData != null && localData.Count > 0)
                    {
                        SetUniqueIdToHashSet();
                        await LoadGalleryFilesFromDB(localData);
                    }
                    else
                    {
                        originalSource.CollectionChanged += OriginalSource_CollectionChanged;
                        isLocalDataLoaded = true;
                    }

                    // Runs after the local load. If everything is already synced, AllDownCompleted
                    // is called at once. If the request failed, allDownRequestFailed is set. Other
                    // results leave both unchanged.
                    BriefingResult briefingResult = BriefingHelper.Instance.BeginBriefing(BriefingType.OPENPHOTO);
                    LogHelper.WriteTraceLog(ModuleType.GALLERY, UpLogType.OperateStep, GetType().Name,
                        nameof(BriefingResult), briefingResult.ToString());
                    if (briefingResult == BriefingResult.AllDataSynced)
                    {
                        AllDownCompleted();
                    }
                    else if (briefingResult == BriefingResult.RequestFailed)
                    {
                        allDownRequestFailed = true;
                    }
                }
                else
                {
                    localData = await SQLiteDBHelper.Instance.ExecuteReaderListAsync(
                        "SELECT * FROM GalleryFile order by CreateTime desc", SaveManager.Instance.GalleryFileTrans);
                    if (localData != null && localData.Count > 0)
                    {
                        SetUniqueIdToHashSet();
                        await LoadGalleryFilesFromDB(localData);
                    }
                    else
                    {
                        originalSource.CollectionChanged += OriginalSource_CollectionChanged;
                        isLocalDataLoaded = true;
                    }

                    // SyncGalleryAlbum only runs UpdataLocalFiles. DownloadGalleryAlbum starts the
                    // upload/download sync instead. Any other mode just loads.
                    if (syncMode == SyncMode.SyncGalleryAlbum)
                    {
                        await UpdataLocalFiles();
                    }
                    else if (syncMode == SyncMode.DownloadGalleryAlbum)
                    {
                        // Cleared before Sync is called, unlike in the other modes.
                        ShareData.IsFirstDown = false;
                        SyncHelper.Sync(SyncType.UploadDownloadGalleryAlbum);
                    }
                }
                stopwatch.Stop();
                // Records the elapsed time and the list size once the chosen branch finishes. It
                // is skipped when an exception is caught.
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.PHOTO_SYNC, OperateType.Photo_Operate_ShowPhotoList, 1,
                                                 OperationLogManger.GetExtend(Pairing.PairedWith("total", AppManager.Instance.Gallery.GetOriginalSource().Count)),
                                                 stopwatch.ElapsedMilliseconds);

                LoadingVisibility = Visibility.Collapsed;
                LogHelper.WriteEndTraceLog(ModuleType.GALLERY, UpLogType.OperateStep, GetType().Name,
                    nameof(DownloadAllAction));
            }
            catch (SQLiteException ex)
            {
                // SQLite failures are reported with the message alone. LoadingVisibility is still
                // reset.
                BiLogManager.Instance.OperateLog(UpLogType.Error,ex.Message, null);
                LogHelper.WriteErrorLog(ex.Message);
                LoadingVisibility = Visibility.Collapsed;
                // A SQLite message containing "full" also calls StopTaskSyncShowMessageWindow.
                if (ex.Message.Contains("full"))
                {
                    AppManager.Instance.Global.StopTaskSyncShowMessageWindow();
                }
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.Error, new Dictionary<string, object>
                {
                    {"DownloadAllAction", ex.Message}
                });
                LogHelper.WriteErrorLog(ex.Message);
                LoadingVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Copies the UniqueId of every row in localData into serverData. It must run after
        /// localData is assigned and is called only when that list is non-empty.
        /// </summary>
        private void SetUniqueIdToHashSet()
        {
            foreach (GalleryFile item in localData)
            {
                serverData.Add(item.UniqueId);
            }
        }

        /// <summary>
        /// Appends the non-recycled files to source in originalSource order, with a date header row
        /// before each run of equal DateText. For example, DateText values 5,5,3 give header 5,
        /// item, item, header 3, item. source is not cleared first. Selection flags on every listed
        /// file are reset.
        /// </summary>
        public void ItemSourceOccupy(ObservableCollection<GalleryFile> source)
        {
            try
            {
                LogHelper.WriteBeginTraceLog(ModuleType.GALLERY, UpLogType.OperateStep, GetType().Name,
                    nameof(ItemSourceOccupy), Pairing.PairedWith("SourceCount", source.Count));
                // first makes sure the very first file always gets a header, whatever its
                // DateText.
                bool first = true;
                int count = 0;
                int tempDate = 0;
                foreach (GalleryFile item in originalSource.Where(x => !x.IsRecycle))
                {
                    item.IsSelected = false;
                    item.IsTotalSelected = false;
                    if (!item.IsRecycle)
                    {
                        if (first)
                        {
                            tempDate = item.DateText;
                            SetFirstRow(item, source);
                            first = false;
                        }
                        else
                        {
                            // A header is added only when DateText differs from the previous file.
                            // Because originalSource is time ordered, equal DateText values arrive
                            // together and get one header.
                            if (tempDate != item.DateText)
                            {
                                tempDate = item.DateText;
                                count = 0;
                                SetFirstRow(item, source);
                            }
                        }

                        // The file itself is added as is. Its GalleryItemType is not set here.
                        source.Add(item);
                        count++;
                    }
                }

                LogHelper.WriteEndTraceLog(ModuleType.GALLERY, UpLogType.OperateStep, GetType().Name,
                    nameof(ItemSourceOccupy));
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.Error, new Dictionary<string, object>
                {
                    {"ItemSourceOccupy", ex.Message}
                });
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// A null item adds nothing. Item stamps the type on the given object and adds that same
        /// object. Date adds a fresh GalleryFile that carries only the header type and the
        /// DateText. Any other type adds nothing.
        /// </summary>
        private void AddItem(GalleryItemType type, GalleryFile item, ObservableCollection<GalleryFile> source,
            int date = 0)
        {
            if (item != null)
            {
                if (type == GalleryItemType.Item)
                {
                    item.GalleryItemType = type;
                    source.Add(item);
                }
                else if (type == GalleryItemType.Date)
                {
                    // The header is a separate placeholder, so the real file is never marked as a
                    // date row.
                    source.Add(new GalleryFile()
                    {
                        GalleryItemType = GalleryItemType.Date,
                        DateText = item.DateText
                    });
                }
            }
        }

        /// <summary>
        /// Adds the date header that starts a new group for item's DateText.
        /// </summary>
        public void SetFirstRow(GalleryFile item, ObservableCollection<GalleryFile> source)
        {
            AddItem(GalleryItemType.Date, item, source);
        }

        /// <summary>
        ///     改变屏幕，影响列表页面每行缩略图个数
        /// </summary>
        /// <param name="count"></param>
        /// <param name="isDetailPage"></param>
        public void ChangePerRowNumber(double count, bool isDetailPage)
        {
            // On the list page count is a slider value turned into thumbnails per row. On the
            // detail page it is a zoom percentage.
            if (!isDetailPage)
            {
                try
                {
                    // The cast applies to count before the multiply. For example, count 2.7
                    // becomes 2, and 2 × -2 + 12 = 8. Count 0 gives 12 and count 4 gives 4, which
                    // is clamped up to 6. Any negative count is clamped down to 12.
                    int row = (int) count * -2 + 12;
                    if (row < 6)
                    {
                        row = 6;
                    }
                    else if (row > 12)
                    {
                        row = 12;
                    }

                    RowItemCount = row;
                    SetRecycleTextNewLine();
                    BiLogManager.Instance.OperateLog(UpLogType.GALLERY_SLIDEADJUSTROWSIZE,
                        new Dictionary<string, object>
                        {
                            {"rowcount", RowItemCount}
                        });

                    // The truncated slider value is what gets saved, not the computed row count.
                    ShareData.OtherUserProperties.GalleryRowCount = (int) count;
                    // The update is neither awaited nor checked, so the in-memory value is set
                    // even if the write fails.
                    SQLiteDBHelper.Instance.ExecuteNonQueryAsync(string.Format(
                        @"Update UserProperties Set Value='{0}' where Key='{1}';"
                        , ShareData.OtherUserProperties.GalleryRowCount
                        , PropertyHelper.GetPropertyName<OtherUserProperties>(p => p.GalleryRowCount)));
                }
                catch (Exception ex)
                {
                    BiLogManager.Instance.OperateLog(UpLogType.Error, new Dictionary<string, object>
                    {
                        {"ChangePerRowNumber", ex.Message}
                    });
                    LogHelper.WriteErrorLog(ex.Message);
                }
            }
            else
            {
                try
                {
                    // Percentage to factor, for example 150 becomes 1.5. Nothing is scaled when
                    // AlbumDetailManager is null.
                    double scale = count / 100;
                    if (AppManager.Instance.AlbumDetailManager != null)
                    {
                        AppManager.Instance.AlbumDetailManager.ScaleImage(scale);
                    }
                }
                catch (Exception ex)
                {
                    BiLogManager.Instance.OperateLog(UpLogType.Error, new Dictionary<string, object>
                    {
                        {"ChangePerRowNumber Detail", ex.Message}
                    });
                    LogHelper.WriteErrorLog(ex.Message);
                }
            }
        }

        /// <summary>
        /// At 12 per row with the en-US language, RemainDaysEnNewLine becomes a line break followed
        /// by five spaces. In every other case it is empty.
        /// </summary>
        private void SetRecycleTextNewLine()
        {
            if (RowItemCount == 12 && ShareData.UserPropertiesShow.Language.Equals("en-US"))
            {
                RemainDaysEnNewLine = "\n" + "     ";
            }
            else
            {
                RemainDaysEnNewLine = string.Empty;
            }
        }

        /// <summary>
        /// Switches the album being shown. The new album is filled on the thread pool by
        /// ChangeAblumOccupy, and any fill still pending from an earlier switch is cancelled first.
        /// </summary>
        public void ChangeAlbum(string albumId, bool highLight = false, GalleryFile centerFile = null)
        {
            // 最近删除专辑
            if (albumId == "default-album-3")
            {
                IsRecentlyDeletedAlbum = true;
            }
            else
            {
                IsRecentlyDeletedAlbum = false;
            }

            LogHelper.WriteBeginTraceLog(ModuleType.GALLERY, UpLogType.OperateStep, GetType().Name,
                nameof(ChangeAlbum), Pairing.PairedWith("AlbumId", albumId));
            Stopwatch stopwatch;
            OperationLogManger.Instance.operateEventBegin(out stopwatch);
            // The id is stored before the loaded check, so a switch made during the initial load
            // is picked up when LoadGalleryFilesFromDB calls
            // ChangeAblumOccupy(currentShowAblumId).
            currentShowAblumId = albumId;
            // True only when the id equals the name of DefaultSystemAlbumType.Pictures.
            IsDateGroupTypeForVirtual = DefaultSystemAlbumType.Pictures.ToString().Equals(currentShowAblumId);

            // Before the data is loaded, only the album id and flags are updated. No fill is
            // queued and no timing is logged.
            if (!isLocalDataLoaded)
            {
                return;
            }

            LoadingVisibility = Visibility.Visible;
            // Selection state is cleared synchronously through DispatcherHelper.RunSync before the
            // detail view closes and the new fill is queued.
            DispatcherHelper.RunSync(new Action(() =>
            {
                MultipleSelectedMode = false;
                SelectedCountInfo = string.Empty;
                SelectDisplayAlbumItemModelList?.Clear();
            }));

            LogHelper.WriteTraceLog("Cancel selected");

            CloseAlbumDetail?.Invoke();
            // Cancels the previous fill, with true passed to Cancel, so that a later switch
            // replaces an earlier one.
            workItemResult?.Cancel(true);

            // Queued at the highest priority with the album id, highlight flag and center file as
            // arguments.
            workItemResult =
                ThreadManager.Pool.QueueWorkItem(ChangeAblumOccupy, albumId, highLight, centerFile,
                    WorkItemPriority.Highest);

            LogHelper.WriteEndTraceLog(ModuleType.GALLERY, UpLogType.OperateStep, GetType().Name,
                nameof(ChangeAlbum), Pairing.PairedWith("AlbumId", albumId));

            // Logs the album switch with the stopwatch started by operateEventBegin. This only
            // happens when a fill was queued.
            AppManager.Instance.GalleryAlbums.OperateAlbumChangeLog(OperateType.Photo_Operate_ShowPhotoList, stopwatch);
        }
    }
}
