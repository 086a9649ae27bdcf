/*
 * Moves gallery files between albums, sets or clears favorites, records the selected item, sends
 * an album's live files to the recycle bin, and applies batches of sync records from other devices
 * to the in-memory gallery. MoveGalleryFiles and SetFavorite first change the GalleryFile objects
 * in memory. They then adjust originalSource, displaySource and the dicContinuous map of
 * continuous-shooting members, and when writeDB is true they write the changed rows with INSERT OR
 * REPLACE on SaveManager's GalleryFileTrans before calling SyncHelper.Sync for the gallery. Edits
 * to displaySource are marshalled through DispatcherHelper, and several of them run under
 * displaySourceLocker. Album covers and virtual system album lists are refreshed after the data
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Threading;
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using SyreBex;
using SyreBex.Common;
using SyreBex.Service;
using SyreBex.Model;
using SyreBex.Interface;
using SyreBex.Service.Sync;
using System.Windows;
using System.Windows.Media.Animation;
using SyreBex.Gallery.ViewModel;
using SyreBex.Model.ServiceModel;
using Microsoft.Win32;
using SyreBex.Gallery.Model;
using SyreBex.Model.SqlTable.Gallery;

namespace SyreBex.Gallery.ViewModel

{
    public partial class GalleryUserControlViewModel : BindableBase, IGallery
    {
        #region private
        /// <summary>
        /// Reassigns the files in list to albumId while keeping continuous-shooting groups
        /// consistent. writeDB chooses between two paths: persisting the move (state
        /// UpdateGalleryFile, row queued for the database and sync) or only placing the item into
        /// the current view. isLocalOperate lets a name clash invoke ShowSameNameDailog. After
        /// that, the isSkip field decides whether the clashing target file is replaced or the moved
        /// item is left where it is.
        /// </summary>
        private void MoveGalleryFiles(string albumId, List<GalleryFile> list, bool writeDB = true, bool isLocalOperate = false)
        {
            LogHelper.WriteTraceLog(ModuleType.Gallery, UpLogType.MoveGalleryFiles, GetType().Name, "MoveGalleryFiles"
                , Pairing.PairedWith("albumId", albumId)
                , Pairing.PairedWith("movecount", list.Count)
                , Pairing.PairedWith("writeDB", writeDB));
            // Cleared at the start of each call, so the first name clash of a local move invokes
            // ShowSameNameDailog; the code here only reads the field after this point.
            doSameOperate = false;
            // An empty list skips everything, including the album cover refresh and the database
            // write.
            if (list != null && list.Count > 0)
            {
                // One timestamp is shared by every moved item, so all rows of the batch carry the
                // same OperateTime.
                long timeStamp = TimeHelper.ConvertDateTimeToLong(DateTime.Now);

                // Collects the rows to persist: the moved items, plus the children that a
                // same-name replacement re-points to a new cover.
                List<GalleryFile> lstSyncUpdateObject = new List<GalleryFile>();
                //修改对应文件夹的显示状态
                List<string> needAddList = new List<string>();

                // Holds the most recent ContinuousCover met in list, so later children of that
                // group can be compared against it. The cover must appear before its children in
                // list for that comparison to apply. coverAlbumId keeps the cover's album from
                // before it was reassigned.
                GalleryFile galleryFileContinuousCover = null;
                string oldAlbumId = null;
                string coverAlbumId = null;

                string firstAlbumId = null;
                string firstUniqueId = null;

                // The first item's album and id are captured before the loop overwrites AlbumId.
                // Only this first item's source album gets its cover refreshed after the loop.
                firstAlbumId = list[0].AlbumId;
                firstUniqueId = list[0].UniqueId;


                foreach (var item in list)
                {
                    // Called once per item before any clash check, so it also runs for items that
                    // end up skipped.
                    AppManager.Instance.App.SetRemainingCount();

                    //记录原相册
                    oldAlbumId = item.AlbumId;

                    //如果是连拍封面图则启用，后续对象比较判断
                    if (FileType.ContinuousCover.Equals(item.FileType))
                    {
                        // Saved before the item's AlbumId changes, so coverAlbumId stays the
                        // cover's source album even after the cover is moved.
                        galleryFileContinuousCover = item;
                        coverAlbumId = galleryFileContinuousCover.AlbumId;
                    }

                    //如果文件名相同，则跳过
                    GalleryFile sameNameGalleryFile;
                    // ExistSameName receives the target album, the item's name and the item's own
                    // id, and returns the clashing file used below.
                    if (ExistSameName(albumId, item.FileName, item.UniqueId, out sameNameGalleryFile))
                    {
                        LogHelper.WriteTraceLog("Move Failed,Item Id:{0},Name:{1}",item.UniqueId,item.FileName);
                        if (isLocalOperate)
                        {
                            if (!doSameOperate)
                            {
                                // The dialog is shown only for local operations and only while
                                // doSameOperate is false.
                                ShowSameNameDailog?.Invoke(sameNameGalleryFile.FileName);
                            }

                            // When not skipping, the existing target file is deleted so the moved
                            // item can take its name, after its group membership has been unwound.
                            if (!isSkip)
                            {
                                //提示框的作用只有在本地会展示，如果是windows删除就不用弹框了
                                LogHelper.WriteTraceLog("Move File ExistSameName Not Skip");
                                //进行替换操作(只支持单条替换) 先判断之前是否是连拍，如果同名文件是连拍则取消连拍
                                List<GalleryFile> galleryFileList;

                                //之前是连拍 则 原文件变成独拍 
                                if (sameNameGalleryFile.ContinuousType == ContinuousShootingType.ContinuousItem)
                                {
                                    //取消连拍子项
                                    if (!string.IsNullOrEmpty(sameNameGalleryFile.CoverUniqueId) && dicContinuous.ContainsKey(sameNameGalleryFile.CoverUniqueId))
                                    {
                                        // A clashing child is taken out of its cover's list, its
                                        // dicContinuous entry is dropped, and it is marked
                                        // Detached and put back into originalSource before it is
                                        // deleted.
                                        dicContinuous[sameNameGalleryFile.CoverUniqueId].ContinuousItemList.Remove(sameNameGalleryFile);
                                        dicContinuous.Remove(sameNameGalleryFile.UniqueId);
                                        sameNameGalleryFile.ContinuousType = ContinuousShootingType.Detached;
                                        InsertItemToOriginalSource(sameNameGalleryFile);
                                    }
                                }
                                else if (sameNameGalleryFile.ContinuousType == ContinuousShootingType.Cover)
                                {
                                    // When the clashing file is a cover, the moved item takes over
                                    // that cover's child list (the same list object) and becomes
                                    // the new cover. Each child gets the new cover's
                                    // ContinuousName and CoverUniqueId and is queued for writing.
                                    item.ContinuousItemList = sameNameGalleryFile.ContinuousItemList;
                                    item.ContinuousType = ContinuousShootingType.Cover;
                                    item.FileType = FileType.ContinuousCover;
                                    item.CoverUniqueId = item.UniqueId;

                                    // The queued children are the live objects, not clones, unlike
                                    // the moved items queued later.
                                    for (int i = 0; i < item.ContinuousItemList.Count; i++)
                                    {
                                        item.ContinuousItemList[i].ContinuousName = item.ContinuousName;
                                        item.ContinuousItemList[i].CoverUniqueId = item.UniqueId;
                                        lstSyncUpdateObject?.Add(item.ContinuousItemList[i]);
                                    }

                                    //改成独拍并移动到相册
                                    sameNameGalleryFile.ContinuousType = ContinuousShootingType.Single;
                                    // The old cover is demoted to a Single picture and unbound
                                    // from the list it no longer owns, so only the new cover
                                    // references it.
                                    sameNameGalleryFile.FileType = FileType.Picture;
                                    sameNameGalleryFile.ContinuousItemList = null; //取消绑定
                                }

                                // The clashing file is wrapped in a one-item list because
                                // DealDeleteOrRecover takes a list.
                                galleryFileList = new List<GalleryFile>();
                                galleryFileList.Add(sameNameGalleryFile);

                                // A file not yet in the recycle bin gets both Delete and
                                // SyncDelete; one already in the bin state only needs Delete.
                                if (!GalleryState.RecycleBinDeleted.Equals(sameNameGalleryFile.GalleryState))
                                {
                                    DealDeleteOrRecover(GalleryOperateType.Delete, galleryFileList, true);
                                    DealDeleteOrRecover(GalleryOperateType.SyncDelete, galleryFileList, true);
                                }
                                else
                                {
                                    //先前已经popvm过了
                                    DealDeleteOrRecover(GalleryOperateType.Delete, galleryFileList, true);
                                }
                            }
                        }
                        // Also reached for non-local moves, where no dialog is shown and the
                        // current isSkip value alone decides. A skipped item keeps its album, is
                        // not queued, and the loop moves on to the next item.
                        if (isSkip)
                        {
                            LogHelper.WriteTraceLog("Move File ExistSameName Skip");
                            //如果是连拍物理子文件，连拍中文件信息被移动之后相关操作
                            if (dicContinuous.ContainsKey(item.UniqueId))
                            {
                                // A skipped child is split off only when the cover seen earlier
                                // now has the target album but started elsewhere, which means the
                                // cover itself was moved away while this child stays behind.
                                if (galleryFileContinuousCover != null && galleryFileContinuousCover.AlbumId.Equals(albumId) && !coverAlbumId.Equals(albumId))
                                {
                                    if (galleryFileContinuousCover.ContinuousItemList != null && galleryFileContinuousCover.ContinuousItemList.Contains(item))
                                    {
                                        // The skipped child leaves the moved cover's list, becomes
                                        // Detached with no cover, and returns to originalSource as
                                        // a standalone item.
                                        galleryFileContinuousCover.ContinuousItemList.Remove(item);

                                        //修正ContinuousShootingType
                                        if (dicContinuous.ContainsKey(item.UniqueId))
                                        {
                                            dicContinuous[item.UniqueId].ContinuousType = ContinuousShootingType.Detached;
                                            dicContinuous[item.UniqueId].CoverUniqueId = null;
                                        }

                                        //将子连拍文件信息变成独拍并加入原文件夹
                                        InsertItemToOriginalSource(item);

                                        //如果连拍物理子文件个数为0
                                        if (galleryFileContinuousCover.ContinuousItemList.Count == 0)
                                        {
                                            //修正FileType
                                            galleryFileContinuousCover.FileType = FileType.Picture;
                                            // A cover left with no children turns into a plain
                                            // Picture, and its dicContinuous entry becomes Single.
                                            galleryFileContinuousCover.ContinuousItemList = null; //取消绑定

                                            //修正ContinuousShootingType
                                            if (dicContinuous.ContainsKey(galleryFileContinuousCover.UniqueId))
                                            {
                                                dicContinuous[galleryFileContinuousCover.UniqueId].ContinuousType = ContinuousShootingType.Single;
                                            }
                                        }
                                    }
                                }
                            }
                            // Skipping here avoids both the AlbumId change below and the database
                            // queue, so a skipped file is never written.
                            continue;
                        }

                    }

                    // From here on the item is being moved; oldAlbumId still holds its source
                    // album.
                    item.AlbumId = albumId;
                    //移动文件,DisplaySource更改
                    if (currentShowAblumId.Equals(oldAlbumId) && !SyreBex.Common.GlobalConstDescription.CANNOTMOVESYSTEMALBUMIDS.Contains(currentShowAblumId))
                    {
                        // The item is removed from view only when the user is looking at its
                        // source album, that album is not in CANNOTMOVESYSTEMALBUMIDS, and it is
                        // not Pictures. In the Pictures album the item stays visible.
                        if (!DefaultSystemAlbumType.Pictures.ToString().Equals(currentShowAblumId))
                        {
                            // Details are dropped first, then the removal runs synchronously on
                            // the UI dispatcher, so displaySource has changed before the loop
                            // continues.
                            RemoveDetail(new List<string>() { item.UniqueId });
                            DispatcherHelper.RunSync(new Action(() => {
                                displaySource.Remove(item);
                            }));
                        }

                    }

                    //连拍中的子项且移动完之后需要移除连拍绑定，将整体移走
                    if (dicContinuous.ContainsKey(item.UniqueId))
                    {
                        // Group members carry the new album in dicContinuous. Each group name is
                        // recorded once in needAddList so that MovedContinuous handles the whole
                        // group after the loop.
                        dicContinuous[item.UniqueId].AlbumId = albumId;

                        //母项  
                        if (!needAddList.Contains(dicContinuous[item.UniqueId].ContinuousName))
                        {
                            needAddList.Add(dicContinuous[item.UniqueId].ContinuousName);
                        }

                        // The cover seen earlier has a different AlbumId only when it was skipped.
                        // In that case this child of the same group leaves the cover behind and
                        // becomes a standalone entry in originalSource.
                        if (galleryFileContinuousCover != null && !galleryFileContinuousCover.AlbumId.Equals(albumId) && object.Equals(galleryFileContinuousCover.ContinuousName, item.ContinuousName))
                        {
                            if (galleryFileContinuousCover.ContinuousItemList != null)
                            {
                                galleryFileContinuousCover.ContinuousItemList.Remove(item);

                                //重组对象结构独立的子对象加入原视图，
                                originalSource.Add(item);
                                // Logs the date text of each child split off this way.
                                LogHelper.WriteDebugLog("MoveGalleryFiles-Add:" + item.DateText);
                                if (galleryFileContinuousCover.ContinuousItemList.Count == 0)
                                {
                                    //修改 shootingType
                                    galleryFileContinuousCover.FileType = FileType.Picture;
                                    // As in the skip branch, a cover with no children left becomes
                                    // a plain Picture and its dicContinuous entry becomes Single.
                                    galleryFileContinuousCover.ContinuousItemList = null;
                                    if (dicContinuous.ContainsKey(galleryFileContinuousCover.UniqueId))
                                    {
                                        dicContinuous[galleryFileContinuousCover.UniqueId].ContinuousType = ContinuousShootingType.Single;
                                    }
                                }
                            }
                        }
                    }

                    //考虑从回收站的情况
                    if (writeDB)
                    {
                        // Persisted moves are marked UpdateGalleryFile and stamped with the batch
                        // timestamp and the current Sdsmtime.
                        item.GalleryState = GalleryState.UpdateGalleryFile;
                        item.Sdsmtime = DateTime.Now;
                        item.OperateTime = timeStamp;

                        //如果之前是连拍，clone会造成无数连拍映像问题，因为会共用同一份，写入数据库的时候再区分好了，去掉处理
                        //如果被移动的实体是OriginalAlbumId，记录Originallbumd，更新OperateTIme，优先从DB读取
                        if (string.IsNullOrEmpty(item.OriginalAlbumId))
                        {
                            // OriginalAlbumId is set only when empty, so after several moves it
                            // still holds the first recorded source album. For example, moving
                            // from A to B and then to C leaves it as A.
                            item.OriginalAlbumId = oldAlbumId;
                        }

                        //加入一次设置，确保sync的json文件是这个文件Id
                        item.AlbumId = albumId;
                        // CloneModel's result is queued rather than the live item, which stays
                        // bound to the view.
                        lstSyncUpdateObject?.Add(item.CloneModel<GalleryFile>());
                    }
                    else
                    {
                        // Without a write, the item only enters the view. This happens when the
                        // user is viewing the target album and the item is not a group child,
                        // since children stay under their cover. Its position follows its index in
                        // originalSource.
                        lock (displaySourceLocker)
                        {
                            if (currentShowAblumId.Equals(albumId) && !ContinuousShootingType.ContinuousItem.Equals(item.ContinuousType))
                            {
                                InsertDs(item, originalSource.IndexOf(item), DisplaySource);
                            }
                        }

                    }
                }

                //之前album封面刷新
                CallToRefreshAlbumCover(null, NotifyCollectionChangedAction.Move, AlbumOperateType.Move, firstAlbumId, firstUniqueId);
                //后续album封面刷新
                GalleryFile operationGalleryFile = originalSource.FirstOrDefault(x => x.AlbumId == albumId
                    && x.IsRecycle == false && x.IsDeleted == false);
                // The target album's cover is refreshed from the first file in it that is neither
                // recycled nor deleted, or from null if there is none.
                CallToRefreshAlbumCover(operationGalleryFile, NotifyCollectionChangedAction.Add, AlbumOperateType.Move);

                // Nothing is written and no sync is requested when nothing was queued, for example
                // when every item was skipped.
                if (lstSyncUpdateObject.Count > 0)
                {
                    // Every column is listed, so each queued GalleryFile replaces any row it
                    // conflicts with in full. The write runs on SaveManager's GalleryFileTrans.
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
                                            );", lstSyncUpdateObject, SaveManager.Instance.GalleryFileTrans);

                    // A gallery sync is requested once the batch has been handed to the database
                    // helper.
                    SyncHelper.Sync(SyncType.Gallery);
                }

                if (needAddList.Count > 0)
                {
                    // oldAlbumId here is the source album of the last item processed in list, not
                    // necessarily that of every moved file.
                    MovedContinuous(needAddList, oldAlbumId, albumId);
                }
            }
        }

        #endregion

        #region public

        /// <summary>
        /// 设置/取消收藏
        /// </summary>
        /// <param name="favorite"></param>
        public async void SetFavorite(GalleryFile galleryFile, bool favorite, bool writeDB = true)
        {
            // Logged before the null check, so a null file still leaves a trace entry, with a null
            // id.
            LogHelper.WriteTraceLog(ModuleType.Gallery, UpLogType.SetFavorite, this.GetType().Name, "SetFavorite"
                , Pairing.PairedWith("uniqueid", galleryFile?.UniqueId)
                , Pairing.PairedWith("favorite", favorite)
                , Pairing.PairedWith("writeDB", writeDB));

            // A null file is otherwise ignored.
            if (galleryFile == null) return;
            // One timestamp is shared by the file and, for a cover, by all of its children.
            long operatetime = TimeHelper.ConvertDateTimeToLong(DateTime.Now);
            galleryFile.IsFavorite = favorite;
            galleryFile.OperateTime = operatetime;

            //改变当前数据源中的显示状态
            if (DefaultSystemAlbumType.Favorite.ToString().Equals(CurrentShowAlbumId))
            {
                // In the Favorite view, unfavoriting removes the item on a worker thread that
                // holds displaySourceLocker while the removal is marshalled synchronously to the
                // dispatcher.
                if (!favorite)
                {
                    await Task.Run(() =>
                    {
                        lock (displaySourceLocker)
                        {
                            DispatcherHelper.RunSync(new Action(() => {
                                displaySource.Remove(galleryFile);
                            }));
                            // Count is read after the synchronous removal, so removing the last
                            // favorite empties the view and switches it to Pictures.
                            if (this.DisplaySource.Count == 0)
                            {
                                ChangeAlbum(DefaultSystemAlbumType.Pictures.ToString(), false);
                            }
                        }
                    });
                }
                else
                {
                    // Favoriting while in the Favorite view inserts the item at its originalSource
                    // index. This path does not take displaySourceLocker.
                    InsertDs(galleryFile, originalSource.IndexOf(galleryFile), DisplaySource);
                }
            }

            //连拍的特殊处理 步骤还有sdk处理连拍内部，包括通知
            if (writeDB)
            {
                // State and Sdsmtime are set before cloning so the written row carries them.
                galleryFile.GalleryState = GalleryState.UpdateGalleryFile;
                galleryFile.Sdsmtime = DateTime.Now;
                List<GalleryFile> galleryFilelist = new List<GalleryFile>();
                galleryFilelist.Add(galleryFile.CloneModel<GalleryFile>());

                // The operation log records the id and the new flag, but only when the change is
                // persisted.
                BiLogManager.Instance.OperateLog(UpLogType.SetFavorite, new Dictionary<string, object>() { { "uniqueid", galleryFile.UniqueId }, { "isfavorite", favorite } });

                // For a cover, GetContinuousList (called with false) supplies the children. Each
                // child receives the same flag, state and timestamp and is written in the same
                // batch as a clone.
                if (FileType.ContinuousCover.Equals(galleryFile.FileType))
                {
                    List<GalleryFile> continuousList = GetContinuousList(galleryFile, false);
                    if (continuousList != null)
                    {
                        foreach (var item in continuousList)
                        {
                            item.IsFavorite = favorite;
                            item.GalleryState = GalleryState.UpdateGalleryFile;
                            item.Sdsmtime = DateTime.Now;
                            item.OperateTime = operatetime;
                            galleryFilelist.Add(item.CloneModel<GalleryFile>());
                        }
                    }
                }

                // Same full-row INSERT OR REPLACE as in MoveGalleryFiles, run on the shared
                // gallery transaction.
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
                                            );", galleryFilelist, SaveManager.Instance.GalleryFileTrans);

                // A sync is requested only on the writeDB path.
                SyncHelper.Sync(SyncType.Gallery);
            }

            // Runs whether or not writeDB is set, so virtual system album lists also refresh for
            // changes that arrived without a local write.
            ToRefreshVirtualSystemAlbumList(galleryFile, false);
        }

        /// <summary>
        /// Resolves the id against originalSource. An unknown id gives null, which the other
        /// overload logs and then ignores; an empty id returns before that lookup.
        /// </summary>
        public void SetFavorite(string uniqueId, bool favorite, bool writeDB = true)
        {
            if (string.IsNullOrEmpty(uniqueId)) return;

            GalleryFile galleryFile = originalSource.FirstOrDefault(x => uniqueId.Equals(x.UniqueId));
            SetFavorite(galleryFile, favorite, writeDB);
        }

        /// <summary>
        /// 选中的文件对象
        /// </summary>
        /// <param name="albumItemModel"></param>
        public void ChangeSelectGalleryItem(GalleryFile albumItemModel, CurrentGalleryStatus currentGalleryStatus)
        {
            // Logged before the null check, so a null selection is still traced.
            LogHelper.WriteTraceLog(ModuleType.Gallery, UpLogType.ChangeSelectGalleryItem, this.GetType().Name, "ChangeSelectGalleryItem"
                , Pairing.PairedWith("uniqueid", albumItemModel?.UniqueId)
                , Pairing.PairedWith("currentGalleryStatus", currentGalleryStatus)
                );

            if (albumItemModel == null) return;
            // The selection is replaced with a new one-item list rather than appended to.
            SelectDisplayAlbumItemModelList = new List<GalleryFile>();

            SelectDisplayAlbumItemModelList.Add(albumItemModel);

            // singledownload is true only in SelectBurst status and false for every other status.
            if (CurrentGalleryStatus.SelectBurst.Equals(currentGalleryStatus))
            {
                singledownload = true;
            }
            else
            {
                singledownload = false;
            }
        }

        /// <summary>
        /// 删除一个相册
        /// </summary>
        /// <param name="albumId"></param>
        public void DeleteAlbumGalleryFiles(string albumId, bool isLocalDelete = true)
        {
            // Sends every live file of an album to the recycle bin. It stamps the in-memory items
            // with one RecycleTime, hands them to DealDeleteOrRecover, then updates the matching
            // database rows.
            LogHelper.WriteTraceLog(ModuleType.Gallery, UpLogType.DeleteAlbum, this.GetType().Name, "DeleteAlbumGalleryFiles"
                , Pairing.PairedWith("albumId", albumId)
                , Pairing.PairedWith("isLocalDelete", isLocalDelete));
            if (string.IsNullOrEmpty(albumId))
            {
                return;
            }

            // Only files not already recycled or deleted are taken. An album with none does
            // nothing, not even the database update.
            List<GalleryFile> deleteList = originalSource.Where(x => albumId.Equals(x.AlbumId) && !x.IsRecycle && !x.IsDeleted).ToList();

            if (deleteList != null && deleteList.Count > 0)
            {
                //如果不存在回收站，需要先插入回收站相册再删除
                if (!AppManager.Instance.GalleryAlbums.HasDeleteAlbum())
                {
                    // The album list refresh is queued asynchronously on the dispatcher, so the
                    // deletion below does not wait for it.
                    DispatcherHelper.RunAsync(new Action(() =>
                    {
                        AppManager.Instance.GalleryAlbums.RefreshAlbumList(AlbumOperateType.Detail, NotifyCollectionChangedAction.Reset, null, "default-album-3");
                    }));
                }

                // The same timestamp goes to every item's RecycleTime and to both RecycleTime and
                // OperateTime in the UPDATE, keeping memory and database aligned.
                long timeStamp = TimeHelper.ConvertDateTimeToLong(DateTime.Now);
                for (int i = 0; i < deleteList.Count; i++)
                {
                    deleteList[i].RecycleTime = timeStamp;
                }
                // isLocalDelete is passed through to DealDeleteOrRecover.
                DealDeleteOrRecover(GalleryOperateType.Delete, deleteList, isLocalDelete);

                LogHelper.WriteTraceLog("Delete Album ,list count:" + deleteList.Count);

                // Single quotes are doubled so the id can sit inside the quoted SQL literals; for
                // example a'b becomes a''b. The UPDATE sets RecycleAlbumId to the album's own id
                // for its rows whose RecycleTime is null or empty and whose IsDeleted is 0.
                string escapedAlbumId = albumId.Replace("'", "''");
                SQLiteDBHelper.Instance.ExecuteNonQueryAsync(
                    string.Format("UPDATE GalleryFile SET RecycleAlbumId ='{0}', RecycleTime ={1}, OperateTime ={2} where AlbumId ='{3}' and(RecycleTime is null or RecycleTime = '') and IsDeleted=0;",
                    escapedAlbumId, timeStamp, timeStamp, escapedAlbumId));

                // Called without arguments, after both the in-memory and database changes have
                // been issued.
                ToRefreshVirtualSystemAlbumList();
            }
        }
        /// <summary>
        /// 更新event delete事件刷新界面
        /// </summary>
        /// <param name="fileInfos"></param>
        public void SyncUpdatedRefresh(List<SyreBex.Model.ServiceModel.FileInfo> fileInfos)
        {
            // Sorts a batch of sync FileInfo records into six overlapping LINQ queries and passes
            // each to its handler. Records whose deviceId equals ShareData.MacAddressEncrypt,
            // meaning changes made on this device, are excluded from every query.
            LogHelper.WriteBeginTraceLog(ModuleType.Gallery, UpLogType.SyncPhotoFileID, GetType().Name, "SyncUpdatedRefresh", Pairing.PairedWith("fileCount", fileInfos.Count));
            // An empty batch only writes the begin and end trace entries.
            if (fileInfos.Count > 0)
            {
                //Type 1：媒体 Otype 0：增加,  ntype 1：修改   , 6:作废, 9:转存
                var singleDeleteModels = fileInfos.Where(x => (x.otype == "0") && (x.deviceId != ShareData.MacAddressEncrypt) && !originalSource.Any(y => Equals(x.albumId, y.AlbumId) && !y.IsRecycle && Equals(x.fileName, y.FileName) && y.GalleryState == GalleryState.SyncNormal) && !dicContinuous.ContainsKey(x.uniqueId));

                //各设备都更新、各设备都添加、物理子项在addupdate前排除
                var modifyOrDeleteModels = fileInfos.Where(x => x.deviceId != ShareData.MacAddressEncrypt && !originalSource.Any(y => Equals(x.uniqueId, y.UniqueId)) && !string.IsNullOrEmpty(x.recycleAlbumId) && !dicContinuous.ContainsKey(x.uniqueId));

                //排除刚刚加入的document和单张图片逻辑，但是对于HMS多端同步操作的共享数据则需要对象进行刷新
                var updatedModels = fileInfos.Where(x => x.otype == "1" && x.deviceId != ShareData.MacAddressEncrypt && string.IsNullOrEmpty(x.recycleAlbumId) && originalSource.Any(y => Equals(x.uniqueId, y.UniqueId) && y.GalleryState == GalleryState.SyncNormal));

                //不关心该设备的更新，只关心另一台设备的更新recycleAlbumId不为空的则被删除
                var deleteModels = fileInfos.Where(x => x.otype == "1" && x.deviceId != ShareData.MacAddressEncrypt && !string.IsNullOrEmpty(x.recycleAlbumId));

                //type 2 操作：更新, otype 2 albumId字段发生更新 ,各设备都能操作
                var modifyAlbumModels = fileInfos.Where(x => x.otype == "2" && x.deviceId != ShareData.MacAddressEncrypt);

                //后台deleteType 2 后台远程删除，里面有外部删除、影响范围小、不需要弹窗处理,点隐私文件
                var deleteOrRecoverModelsByOtherDevice = fileInfos.Where(x => x.otype == "1" && x.deviceId != ShareData.MacAddressEncrypt && string.IsNullOrEmpty(x.recycleAlbumId));

                // The queries are deferred, so each one is evaluated against originalSource and
                // dicContinuous only when its handler enumerates it, after earlier handlers may
                // have changed them. This first query holds otype 0 records whose name is not
                // already a SyncNormal, non-recycled file in that album and whose id is not a
                // group member; it is passed with false.
                SyncAddItem(singleDeleteModels, false);
                // Records of any otype that carry a recycleAlbumId, whose id is absent from
                // originalSource and is not a group member; passed with true.
                SyncAddItem(modifyOrDeleteModels, true);
                // otype 1 records with no recycleAlbumId whose id is already present as a
                // SyncNormal file.
                SyncModifyItem(updatedModels);
                // otype 1 records carrying a recycleAlbumId; some of them may also have been
                // passed to SyncAddItem above.
                SyncDeleteItem(deleteModels);
                // Every otype 2 record from another device, with no further filter.
                SyncRecycleDeleteItem(modifyAlbumModels);
                // otype 1 records with no recycleAlbumId. This is a superset of updatedModels, so
                // such a record can reach both SyncModifyItem and SyncRecoverItem.
                SyncRecoverItem(deleteOrRecoverModelsByOtherDevice);
            }
            // Runs for empty batches too, pairing the begin trace entry.
            LogHelper.WriteEndTraceLog(ModuleType.Gallery, UpLogType.SyncPhotoFileID, GetType().Name, "SyncUpdatedRefresh");
        }
        #endregion
    }
}
