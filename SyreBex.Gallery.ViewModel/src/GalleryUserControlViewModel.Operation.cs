/*
 * Downloads, deletes and restores the gallery items the user has selected, with the long-running
 * work on a background task behind a waiting window. Downloading builds a file list and hands it
 * to the transfer manager. The list is either the current selection from GetSelectedGallery, or
 * every non-recycled item in originalSource expanded through GetContinuousList. Deleting or
 * restoring first asks for confirmation through the optional DeleteGalleryTwiceCommiteWindow
 * callback, then logs the action and passes the live selection list to DealDeleteOrRecover.
 * DealDeleteOrRecover changes each item's display state, removes or upserts GalleryFile rows,
 * updates continuous-shooting groups and album covers, and removes detail items on the dispatcher.
 * The steps share the selection list, recycleDeleteList, canRefreshSelected and queueWaitHandle.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Interface;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Service.Sync;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using SyreBex.Global;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Threading;

namespace SyreBex.Gallery.ViewModel
{
    public partial class GalleryUserControlViewModel : BindableBase, IGallery
    {
        #region 下载

        /// <summary>
        /// 下载全部/多选
        /// </summary>
        /// <param name="isDownloadAll"></param>
        public async void DownloadSelectPhotos(bool isDownloadAll = false)
        {
            // The download dialog is skipped only when user properties exist and
            // IsDefaultDownLoadFolder is 1. Otherwise the dialog must return true to continue, so
            // a null or false result cancels the download.
            if (ShareData.UserPropertiesShow == null || ShareData.UserPropertiesShow.IsDefaultDownLoadFolder != 1)
            {
                bool? isshow = AppManager.Instance.App.ShowDownloadWindow();
                if (isshow != true)
                {
                    // Cancelling still sends the button-status message, so the toolbar is reset
                    // the same way as after a finished download in the finally block.
                    Messenger.Instance().Notify("InitializeButtonStatusCommand");
                    return;
                }
            }
            // The waiting window opens before the background task starts and is closed in the
            // finally block, so it also closes when building or queueing the list throws.
            AppManager.Instance.App.OpenWaitingWindow(null);
            await Task.Run(() =>
            {
                try
                {
                    List<GalleryFile> galleryFileList = new List<GalleryFile>();
                    if (!isDownloadAll)
                    {
                        galleryFileList = GetSelectedGallery();
                        LogHelper.WriteTraceLog(ModuleType.GALLERY, UpLogType.DownloadPhoto, this.GetType().Name, "DownloadSelectPhotos", "Add " + galleryFileList.Count + "tasks to download");
                    }
                    else
                    {
                        BiLogManager.Instance.OperateLog(UpLogType.GallerySelectAllDownload);
                        // Select-all ignores the current selection. It takes every item in
                        // originalSource whose IsRecycle is false and adds the list
                        // GetContinuousList returns for each.
                        var localNoLabelList = originalSource.Where(x => x.IsRecycle == false);
                        galleryFileList = new List<GalleryFile>();
                        foreach (var item in localNoLabelList)
                        {
                            galleryFileList.AddRange(GetContinuousList(item, true));
                        }
                    }
                    // An empty or null list is not queued, but the operation log below still runs
                    // and records num as the list count.
                    if (galleryFileList != null && galleryFileList.Count > 0)
                        AppManager.Instance.TransferManager.AddDownloadTasks(galleryFileList, TaskType.FILE);
                    // The extend pairs the number of files queued with the count of the full
                    // original source, for example num 3 and total 120.
                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.GalleryDownloadAction, OperateType.Action, 1, OperationLogManger.GetExtend(Pairing.PairedWith("num", galleryFileList.Count), Pairing.PairedWith("total", AppManager.Instance.Gallery.GetOriginalSource().Count)));
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(ex.Message);
                }
                finally
                {
                    AppManager.Instance.App.CloseWaitingWindow();
                    Messenger.Instance().Notify("InitializeButtonStatusCommand");
                }
            });
            // This runs after the background task finishes. The selection is cleared except in
            // album detail and search detail views, where it is kept.
            if (CurrentGalleryStatus != CurrentGalleryStatus.AlbumDetail && CurrentGalleryStatus != CurrentGalleryStatus.SearchDetail)
            {
                CancelGallerySelect();
            }
        }

        /// <summary>
        /// 获取已选中可以被删除、下载的图片列表
        /// </summary>
        /// <returns></returns>
        public List<GalleryFile> GetSelectedGallery()
        {
            var selectedList = new List<GalleryFile>();
            // _selectedNotSynGallery is reset to an empty list on every call and is not filled in
            // this method.
            _selectedNotSynGallery = new List<GalleryFile>();
            if (SelectDisplayAlbumItemModelList != null && SelectDisplayAlbumItemModelList.Count > 0)
            {
                foreach (var item in SelectDisplayAlbumItemModelList)
                {
                    // IsExistLocalFile is recomputed from disk on each call and is true only when
                    // LocalPath is non-empty and the file exists at that moment.
                    item.IsExistLocalFile = !string.IsNullOrEmpty(item.LocalPath) && File.Exists(item.LocalPath);
                    // Unless singledownload is set, a Single-type item is not added itself; the
                    // list GetContinuousList returns for its UniqueId is added in its place, with
                    // each child's local-file flag refreshed.
                    if (FileType.Single.Equals(item.FileType) && !singledownload)
                    {
                        var childs = GetContinuousList(item.UniqueId, true);
                        foreach (var child in childs)
                        {
                            child.IsExistLocalFile = !string.IsNullOrEmpty(child.LocalPath) && File.Exists(child.LocalPath);
                        }
                        selectedList.AddRange(childs);
                    }
                    else
                    {
                        selectedList.Add(item);
                    }
                }
            }
            // Returns an empty list, never null, when nothing is selected.
            return selectedList;
        }

        #endregion

        #region 删除
        /// <summary>
        /// 删除或恢复
        /// </summary>
        /// <param name="operateType"></param>
        public async void DeleteOrRestoreGalleryFiles(GalleryOperateType operateType)
        {
            // With no selection the method returns at once, without logging and without the
            // button-status message sent at the end.
            if (_selectDisplayAlbumItemModelList == null || _selectDisplayAlbumItemModelList.Count == 0)
            {
                return;
            }
            var isSure = true;
            // The confirmation callback is optional; when it is not set, the operation proceeds as
            // if confirmed.
            if (this.DeleteGalleryTwiceCommiteWindow != null)
            {
                isSure = this.DeleteGalleryTwiceCommiteWindow(operateType);
            }

            if (isSure)
            {
                // The loading text key is built from the enum name, so DELETE looks up
                // "GalleryLoading_DELETE". If the resource is missing, the method returns before
                // any waiting window opens, and the button-status message is not sent.
                object tipLoading = Application.Current.TryFindResource($"GalleryLoading_{operateType.ToString()}");
                if (tipLoading == null) return;
                AppManager.Instance.App.OpenWaitingWindow(_selectDisplayAlbumItemModelList.Count, tipLoading.ToString());
                // canRefreshSelected stays false for the whole background step. Afterwards it is
                // set back to true and queueWaitHandle is signalled, in that order.
                this.canRefreshSelected = false;
                await Task.Run(() =>
                {
                    try
                    {
                        LogHelper.WriteTraceLog(ModuleType.GALLERY, UpLogType.DeleteGalleryFiles, this.GetType().Name, $"DeleteOrRestoreGalleryFiles", "User DeleteOrRestoreGalleryFiles: " + tipLoading + " Count " + _selectDisplayAlbumItemModelList.Count);

                        string extend = OperationLogManger.GetExtend(Pairing.PairedWith("num", _selectDisplayAlbumItemModelList.Count), Pairing.PairedWith("total", AppManager.Instance.Gallery.GetOriginalSource().Count));
                        if (operateType == GalleryOperateType.DELETE)
                        {
                            //删除
                            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.GalleryDeleteFileAction, OperateType.AlbumDeleteMode, 1, extend);
                        }
                        else if (operateType == GalleryOperateType.DEL_ALL_ALBUMS)
                        {
                            //彻底删除
                            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.GalleryDeleteFileCompleteAction, OperateType.AlbumDeleteMode, 1, extend);
                        }
                        else if (operateType == GalleryOperateType.RESTORE_ALBUMS)
                        {
                            //恢复
                            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.GalleryRestoreAction, OperateType.AlbumDeleteMode, 1, extend);
                        }
                        // The live selection list is passed, not a copy. DealDeleteOrRecover
                        // reverses it in place and may clear it.
                        DealDeleteOrRecover(operateType, _selectDisplayAlbumItemModelList);
                    }
                    catch (Exception e)
                    {
                        // Exceptions are logged and swallowed, so the flag reset, selection
                        // handling, window close and sync after the await still run.
                        BiLogManager.Instance.OperateLog(UpLogType.ERRORLOG, new Dictionary<string, object>() { { "DeleteOrRestoreGalleryFiles", e.Message } });
                        LogHelper.WriteErrorLog(e.Message);
                    }

                });
                this.canRefreshSelected = true;
                this.queueWaitHandle.Set();
                // In album detail view the toolbar refresh and deselect are skipped, so the
                // selection stays in place there.
                if (CurrentGalleryStatus != CurrentGalleryStatus.AlbumDetail)
                {
                    RefreshToolbarStatus();
                    CancelGallerySelect();
                }
                AppManager.Instance.App.CloseWaitingWindow();
                // A gallery-delete sync is started after the waiting window closes, for delete and
                // restore alike.
                SyncHelper.Sync(SyncType.Gallery_Delete);
            }
            else
            {
                // Cancellation is logged with value 0 for DELETE and DEL_ALL_ALBUMS only; a
                // cancelled restore is not logged.
                var extend = OperationLogManger.GetExtend(Pairing.PairedWith("num", _selectDisplayAlbumItemModelList.Count), Pairing.PairedWith("total", AppManager.Instance.Gallery.GetOriginalSource().Count));
                if (operateType == GalleryOperateType.DELETE)
                {
                    //取消删除
                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.GalleryDeleteFileAction, OperateType.AlbumDeleteMode, 0, extend);
                }
                else if (operateType == GalleryOperateType.DEL_ALL_ALBUMS)
                {
                    //取消彻底删除
                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.GalleryDeleteFileCompleteAction, OperateType.AlbumDeleteMode, 0, extend);
                }
            }
            Messenger.Instance().Notify("InitializeButtonStatusCommand");
        }
        /// <summary>
        /// writeDB is forwarded to DeleteOrRestoreDisplayChange for each item and defaults to true.
        /// </summary>
        private void DealDeleteOrRecover(GalleryOperateType operateType, List<GalleryFile> selectedList, bool writeDB = true)
        {
            LogHelper.WriteTraceLog(ModuleType.GALLERY, UpLogType.Gallery_DealDeleteOrRecover, this.GetType().Name, $"DealDeleteOrRecover", Pairing.PairedWith("operateType", operateType), Pairing.PairedWith("selectedList", selectedList.Count), Pairing.PairedWith("writeDB", writeDB));
            // recycleDeleteList is cleared before the loop and read after it, so it holds only
            // entries added during this call.
            this.recycleDeleteList.Clear();
            if (selectedList != null && selectedList.Count > 0)
            {
                // Downloads are signalled to stop (false) while items change and signalled to
                // start again (true) after the database and cover updates.
                Messenger.Instance().Notify("StartOrCancelDownload", false);
                // Reverses the caller's list in place, so items are processed from last to first.
                selectedList.Reverse();
                var updateGalleryFiles = new List<GalleryFile>();
                var delUniqueIds = new List<string>();
                //连拍封面更新列表
                var continuousCoverUpdateList = new List<GalleryFile>();
                // Keeps one item per AlbumId, the one with the latest CreateTime. For example,
                // items in album A with CreateTime 100 and 200 keep the 200 one, and an equal time
                // keeps the first item seen. Covers are later refreshed once per album from this
                // map.
                Dictionary<string, GalleryFile> galleryDic = new Dictionary<string, GalleryFile>();
                foreach (var deleteOrRecoverItem in selectedList)
                {
                    if (!galleryDic.ContainsKey(deleteOrRecoverItem.AlbumId))
                    {
                        galleryDic.Add(deleteOrRecoverItem.AlbumId, deleteOrRecoverItem);
                    }
                    else if (galleryDic[deleteOrRecoverItem.AlbumId].CreateTime < deleteOrRecoverItem.CreateTime)
                    {
                        galleryDic[deleteOrRecoverItem.AlbumId] = deleteOrRecoverItem;
                    }


                    //连拍的item需要刷新
                    if (ContinuousShootingType.Normal != (deleteOrRecoverItem.ContinuousType))
                    {
                        // Any item whose ContinuousType is not Normal goes into the group list, so
                        // continuous groups can be updated after the loop.
                        continuousCoverUpdateList.Add(deleteOrRecoverItem);
                    }
                    GalleryFile currentGallery = null;
                    // Only a FirstCover item counts as a continuous cover; other continuous types
                    // pass false.
                    bool isContinuousCover = deleteOrRecoverItem.ContinuousType == ContinuousShootingType.FirstCover;
                    // Changes the item's display state and may append files to updateGalleryFiles.
                    // Any non-null currentGallery it returns is also queued for the
                    // continuous-group update.
                    DeleteOrRestoreDisplayChange(deleteOrRecoverItem, operateType, writeDB, updateGalleryFiles, out currentGallery, isContinuousCover);
                    // 如果是连拍的封面,过滤封面的item
                    if (currentGallery != null)
                    {
                        continuousCoverUpdateList.Add(currentGallery);
                    }
                    if (GalleryOperateType.DELETE.Equals(operateType))
                    {
                        // Unique IDs are collected only for DELETE and later passed to
                        // RemoveDetail; restore and full delete do not remove detail items.
                        delUniqueIds.Add(deleteOrRecoverItem.UniqueId);
                    }
                    // The remaining count is refreshed once per processed item, not once per
                    // batch.
                    AppManager.Instance.App.SetRemainingCount();
                }

                //彻底删除, 先删除，不能批量更新
                if (recycleDeleteList.Count > 0)
                {
                    // Each collected UniqueId is formatted into the DELETE statement. These
                    // deletions run before the upsert below.
                    SQLiteDBHelper.Instance.DeleteList("DELETE FROM GalleryFile WHERE UniqueId = '{0}'", recycleDeleteList);
                }
                if (updateGalleryFiles.Count > 0)
                {
                    // INSERT OR REPLACE writes every listed column for each collected file, so an
                    // existing row with the same key is replaced whole. The call runs with
                    // SaveManager's GalleryFileTrans, and its result is not awaited.
                    SQLiteDBHelper.Instance.FastExecuteListAsync(@"INSERT OR REPLACE INTO GalleryFile (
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
                                            );", updateGalleryFiles, SaveManager.Instance.GalleryFileTrans);
                    updateGalleryFiles.Clear();
                }
                // 删除连拍组的时候需要考虑封面的问题
                if (GalleryOperateType.DELETE.Equals(operateType))
                {
                    // DELETE updates continuous groups with the delete flag and then removes
                    // detail items. RESTORE_ALBUMS updates groups with the restore flag only, and
                    // DEL_ALL_ALBUMS does neither.
                    AddOrDeleteContinuous(continuousCoverUpdateList, true, true);
                    RemoveDetail(delUniqueIds);
                }
                else if (GalleryOperateType.RESTORE_ALBUMS.Equals(operateType))
                {
                    AddOrDeleteContinuous(continuousCoverUpdateList, false, true);

                }
                foreach (var galleryFile in galleryDic.Values)
                {
                    // Covers are refreshed as a removal for DELETE and as an addition with Restore
                    // for RESTORE_ALBUMS; DEL_ALL_ALBUMS refreshes no cover.
                    if (Equals(operateType, GalleryOperateType.DELETE))
                    {
                        //刷新封面
                        CallToRefreshAlbumCover(galleryFile, NotifyCollectionChangedAction.Remove);
                        // When HasDeleteAlbum is false, a reset of the album list is queued on the
                        // dispatcher with "default-album-3", without waiting for it.
                        if (!AppManager.Instance.GalleryAlbums.HasDeleteAlbum())
                        {
                            DispatcherHelper.RunAsync(new Action(() =>
                            {
                                AppManager.Instance.GalleryAlbums.RefreshAlbumList(AlbumOperateType.Delete, NotifyCollectionChangedAction.Reset, null, "default-album-3");
                            }));
                        }
                    }
                    else if (Equals(operateType, GalleryOperateType.RESTORE_ALBUMS))
                    {
                        CallToRefreshAlbumCover(galleryFile, NotifyCollectionChangedAction.Add, AlbumOperateType.Restore);
                    }
                }
                Messenger.Instance().Notify("StartOrCancelDownload", true);
                // The virtual system albums are refreshed once after all items, covers and groups
                // are handled.
                ToRefreshVirtualSystemAlbumList();
            }
            // Outside album detail view the selection is cleared even when the list passed in was
            // empty.
            if (this.CurrentGalleryStatus != CurrentGalleryStatus.AlbumDetail)
            {
                this.SelectDisplayAlbumItemModelList?.Clear();
            }
        }


        /// <summary>
        /// Runs RemoveDetailItem synchronously on the dispatcher, so it returns only after the
        /// handler has finished; it does nothing when no handler is attached.
        /// </summary>
        private void RemoveDetail(List<string> uniqueids)
        {
            LogHelper.WriteTraceLog(ModuleType.GALLERY, UpLogType.Gallery_DealDeleteOrRecover, this.GetType().Name, $"RemoveDetail", Pairing.PairedWith("count", uniqueids?.Count));
            DispatcherHelper.RunSync(new Action(() =>
            {
                this.RemoveDetailItem?.Invoke(uniqueids);
            }));
        }
        #endregion  
    }
}
