/*
 * Deletes, restores and moves gallery files on the view-model side. DeleteOrRestoreDisplayChange
 * updates one file's recycle fields, burst-group links and its place in DisplaySource. For each
 * member of a burst group it calls itself with continuous set to true, so the per-date counts
 * change once for the group. Files it wants saved are cloned into the caller's updatelist.
 * MoveGalleryFiles runs a move on a worker task between opening and closing the waiting window,
 * keeping canRefreshSelected false until it signals queueWaitHandle. ExistSameName is the
 * duplicate-name check that Recover uses to find a free "(n)" suffix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Service.UpDownLoad;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;

namespace SyreBex.Gallery.ViewModel
{
    public partial class GalleryUserControlViewModel : BindableBase, IGallery
    {
        /// <summary>
        /// 显示列表逻辑
        /// </summary>
        /// <param name="galleryFile"></param>
        /// <param name="operateType"></param>
        /// <param name="writeDB"></param>
        /// <param name="updatelist"></param>
        /// <param name="needContinuous">传出辅助</param>
        /// <param name="continuous">主要用于连拍和普通照片的区分，防止连拍组在单张操作时频繁读写dic</param>
        private void DeleteOrRestoreDisplayChange(GalleryFile galleryFile,GalleryOperateType operateType,bool writeDB, List<GalleryFile> updatelist, out GalleryFile needContinuous, bool continuous=false)
        {
            // Computed once, so every timestamp set in this call (the file's and its members'
            // RecycleTime and OperateTime) shares one value; recursive calls take their own.
            long nowticks = TimeHelper.ConvertDateTimeToLong(DateTime.Now);
            needContinuous = null;
            // A null file returns with needContinuous already null and adds nothing to updatelist.
            if (galleryFile==null)
            {
                return;
            }
             switch (operateType)
             {
                 case GalleryOperateType.Delete:
                     {
                         #region 转移到删除
                         // An empty FileId takes this branch. With writeDB false, the break skips
                         // the recycle fields and the display change, and the later writeDB step
                         // is skipped too.
                         if (string.IsNullOrEmpty(galleryFile.FileId))
                         {
                             if (!writeDB)
                             {
                                 break;
                             }
                             //未上传过的文件，才会放入删除池 over
                             galleryFile.GalleryState = GalleryState.Wait_Update;
                             galleryFile.Sdsmtime = DateTime.Now;
                             // When CanDeleteFiles returns true, the file leaves upload handling
                             // below and the method stops there. When it returns false, the file
                             // falls through to the ordinary recycle path.
                             var hasDelfile = SyncUploadFiles.Instance.CanDeleteFiles(galleryFile);
                             //选中的文件类型是连拍组
                             if (ContinuousShootingType.CoverItemType.Equals(galleryFile.ContinuousType))
                             {
                                 // For a burst cover, its continuous entry is dropped first, then
                                 // every member in ContinuousItemList is handled one by one.
                                 RemoveContinuous(galleryFile.UniqueId);
                                 if (galleryFile.ContinuousItemList!=null)
                                 {
                                     for (var j = 0; j < galleryFile.ContinuousItemList.Count; j++)
                                     {

                                         // Only when the upload pool accepted the deletion are
                                         // CoverType members detached (cover link cleared, marked
                                         // split) and reinserted into originalSource before their
                                         // own delete.
                                         if (ContinuousShootingType.CoverType.Equals(galleryFile.ContinuousItemList[j].ContinuousType) && hasDelfile)
                                         {
                                             galleryFile.ContinuousItemList[j].CoverUniqueId = null;
                                             galleryFile.ContinuousItemList[j].ContinuousType = ContinuousShootingType.SplitPicType;
                                             InsertItemToOriginalSource(galleryFile.ContinuousItemList[j]);
                                         }
                                         GalleryFile needConinous;
                                         // Each member goes through the same Delete path with the
                                         // parent's writeDB value and continuous set to true, so its
                                         // own FileId decides whether it goes to the upload pool or
                                         // to the recycle bin.
                                         DeleteOrRestoreDisplayChange(galleryFile.ContinuousItemList[j], operateType, writeDB, updatelist, out needConinous,true);
                                     }
                                 }
                             }
                             // Cleared on both outcomes, so a file without FileId is never added
                             // to updatelist at the end of this call.
                             writeDB = false;
                             if (hasDelfile)
                             {
                                 RemoveUploadGalleryFile(galleryFile);
                                 LogHelper.WriteTraceLog("Delete Not Uploaded Files:" + galleryFile.UniqueId);
                                 writeDB = false;
                                 break;
                             }
                             else
                             {
                                 LogHelper.WriteTraceLog("Want Delete But Uploaded Files:" + galleryFile.UniqueId + " " + galleryFile.FileName + " " + galleryFile.AlbumId);
                             }
                         }
                         // Recycle state: RecycleTime is stamped, favorite is cleared, and both
                         // album ids are set to the fixed "default-album-3".
                         galleryFile.RecycleTime = nowticks;
                         galleryFile.IsFavorite = false;
                         galleryFile.RecycleAlbumId = "default-album-3";
                         galleryFile.OperateTime = nowticks;
                         galleryFile.OriginalAlbumId = "default-album-3";

                         // Expand holds a JSON string-to-string dictionary. Its album_name key is
                         // added or overwritten with the name of the album in AlbumId at delete
                         // time, then the JSON is written back. An empty Expand is left untouched.
                         if (!string.IsNullOrEmpty(galleryFile.Expand))
                         {
                             Dictionary<string, string> dicExpend = JsonConvert.DeserializeObject<Dictionary<string, string>>(galleryFile.Expand);
                             string album_name = AppManager.Instance.GalleryAlbums.GetAlbumName(galleryFile.AlbumId);
                             if (dicExpend.ContainsKey("album_name")) {
                                 dicExpend["album_name"] = album_name;
                             } else {
                                 dicExpend.Add("album_name", album_name);
                             }
                             galleryFile.Expand = JsonConvert.SerializeObject(dicExpend);
                         }
                         bool deleteSuccess = true;
                         // The removal from DisplaySource is made under displaySourceLocker and
                         // passed through DispatcherHelper.RunSync.
                         lock (displaySourceLocker)
                         {
                             DispatcherHelper.RunSync(new Action(() =>
                             {
                                 if (galleryFile != null)
                                 {
                                     RemoveDs(galleryFile, DisplaySource);
                                 }
                             }));
                         }
                         // Only a top-level call (continuous false) lowers the date-group count.
                         // When SetDateGroupCountDictionary returns true and the Pictures album is
                         // shown, the first remaining displaySource entry with the same DateText
                         // is removed as well.
                         if (!continuous && deleteSuccess && SetDateGroupCountDictionary(galleryFile.DateText, false))
                         {
                             if (DefaultSystemAlbumType.Pictures.ToString().Equals(currentShowAblumId))
                             {
                                 lock (displaySourceLocker)
                                 {
                                     var deletehead = displaySource.Where(i => i.DateText == galleryFile.DateText).FirstOrDefault();
                                     if (deletehead != null)
                                     {
                                         DispatcherHelper.RunSync(new Action(() =>
                                         {
                                             RemoveDs(deletehead, DisplaySource);
                                         }));
                                     }
                                 }
                             }
                         }
                         break;
                         #endregion
                     }
                 case GalleryOperateType.Recover:
                     {
                         #region 转移出删除
                         // Recover acts only when IsDeleted is false. A file already flagged
                         // deleted, as DeleteDirect does, keeps its fields but still reaches the
                         // writeDB step.
                         if (!galleryFile.IsDeleted)
                         {
                             galleryFile.RecycleTime = 0;
                             galleryFile.RecycleAlbumId = string.Empty;
                             galleryFile.OperateTime = nowticks;
                             galleryFile.OriginalAlbumId = "default-album-3";

                             // Renames until no other live file in the album has the name.
                             // Example: "IMG.jpg" clashes, splits on '(' into one part, and
                             // becomes "IMG(1).jpg". If that clashes too, "IMG(1)" splits into two
                             // parts and is replaced by "IMG(2)", giving "IMG(2).jpg". A base name
                             // with two '(' gets a further "(n)" appended instead.
                             int num = 1;
                             GalleryFile samemodel;
                             while (ExistSameName(galleryFile.AlbumId, galleryFile.FileName, galleryFile.UniqueId, out samemodel))
                             {
                                 string nameWithoutEx = Path.GetFileNameWithoutExtension(galleryFile.FileName);
                                 string extName = Path.GetExtension(galleryFile.FileName);
                                 string[] array = nameWithoutEx.Split('(');
                                 if (array != null && array.Length == 2)
                                 {
                                     galleryFile.FileName = galleryFile.FileName.Replace(nameWithoutEx, array[0] + "(" + num.ToString() + ")");
                                 }
                                 else
                                 {
                                     galleryFile.FileName = nameWithoutEx + "(" + num.ToString() + ")" + extName;
                                 }
                                 num++;
                                 // The burst handling sits inside the rename loop, so it runs only
                                 // when the name clashed. It runs at most once, because the type
                                 // ends as NormalPicType.
                                 if (!ContinuousShootingType.NormalPicType.Equals(galleryFile.ContinuousType))
                                 {
                                     if (ContinuousShootingType.CoverItemType.Equals(galleryFile.ContinuousType))//恢复相册中的连拍组
                                     {
                                         if (galleryFile.ContinuousItemList != null)
                                         {
                                             for (int i = 0; i < galleryFile.ContinuousItemList.Count; i++)
                                             {
                                                 GalleryFile subFile = galleryFile.ContinuousItemList[i];
                                                 GalleryFile needConinous;
                                                 DeleteOrRestoreDisplayChange(subFile, operateType, writeDB, updatelist, out needConinous, true);
                                                 if (ContinuousShootingType.NormalPicType.Equals(subFile.ContinuousType))
                                                 {
                                                     // A member now NormalPicType went through the
                                                     // CoverType branch and was removed from its cover's
                                                     // list. When that list is this one, stepping back
                                                     // keeps the next member from being skipped.
                                                     i--;
                                                 }
                                                 else
                                                 {
                                                     subFile.CoverUniqueId = null;
                                                     if (Regex.IsMatch(subFile.FileName, REGEX_BURST_COVER))
                                                     {
                                                         subFile.RecycleTime = 0;
                                                         subFile.RecycleAlbumId = string.Empty;
                                                         subFile.OperateTime = nowticks;
                                                         subFile.OriginalAlbumId = "default-album-3";
                                                         subFile.ContinuousType = ContinuousShootingType.BurstCoverPicType;
                                                         needContinuous = subFile;
                                                         InsertItemToOriginalSource(subFile);
                                                     }
                                                     else
                                                     {
                                                         subFile.RecycleTime = 0;
                                                         subFile.RecycleAlbumId = string.Empty;
                                                         subFile.OperateTime = nowticks;
                                                         subFile.OriginalAlbumId = "default-album-3";
                                                         subFile.ContinuousType = ContinuousShootingType.SplitPicType;
                                                         InsertItemToOriginalSource(subFile);
                                                     }
                                                     subFile.ContinuousType = ContinuousShootingType.SplitPicType;
                                                 }
                                             }
                                             // Every remaining member has been reinserted on its
                                             // own, so the group's list is emptied.
                                             galleryFile.ContinuousItemList.Clear();
                                         }
                                     }
                                     else if (ContinuousShootingType.CoverType.Equals(galleryFile.ContinuousType))//恢复连拍组内的连拍
                                     {
                                         // A lone CoverType member is reinserted into
                                         // originalSource. It is also removed from its cover's
                                         // list when that cover is still present in dicContinuous.
                                         InsertItemToOriginalSource(galleryFile);
                                         if (dicContinuous.ContainsKey(galleryFile.CoverUniqueId))
                                         {
                                             GalleryFile cover = dicContinuous[galleryFile.CoverUniqueId];
                                             if (cover.ContinuousItemList!=null)
                                             {
                                                 cover.ContinuousItemList.Remove(galleryFile);
                                             }
                                         }
                                     }
                                     // Whatever burst role it had, the file ends as a normal photo
                                     // with no cover link and no continuous entry.
                                     galleryFile.FileType = FileType.Normal;
                                     galleryFile.CoverUniqueId = null;
                                     RemoveContinuous(galleryFile.UniqueId);
                                     galleryFile.ContinuousType = ContinuousShootingType.NormalPicType;
                                 }
                             }
                             // As in Delete, only a top-level call raises the date-group count.
                             if (!continuous)
                             {
                                 SetDateGroupCountDictionary(galleryFile.DateText, true);
                             }

                             lock (displaySourceLocker)
                             {
                                 // While the "default-album-3" album is shown, the restored file
                                 // and its date group leave the view. Otherwise it is inserted
                                 // only if it belongs to the shown album by one of the conditions
                                 // below. Delete clears IsFavorite, so a file restored after a
                                 // Delete never meets the Favorite condition.
                                 if (string.Equals(currentShowAblumId, "default-album-3"))
                                 {
                                     DispatcherHelper.RunSync(new Action(() =>
                                     {
                                         RemoveDsDateGroup(galleryFile, DisplaySource);
                                         if (galleryFile != null)
                                         {
                                             RemoveDs(galleryFile, DisplaySource);
                                         }
                                     }));
                                 }
                                 else
                                 {
                                     if (Equals(galleryFile.AlbumId, currentShowAblumId)//非all相册
                                         || Equals(currentShowAblumId, DefaultSystemAlbumType.Pictures.ToString())//从all相册
                                         || (!Equals(galleryFile.FileType, FileType.Video) && Equals(currentShowAblumId, DefaultSystemAlbumType.Image.ToString()))
                                         || (Equals(galleryFile.FileType, FileType.Video) && Equals(currentShowAblumId, DefaultSystemAlbumType.Video.ToString()))
                                         || (galleryFile.IsFavorite && Equals(currentShowAblumId, DefaultSystemAlbumType.Favorite.ToString()))
                                         )
                                     {
                                         // CoverType members are never put back into DisplaySource
                                         // here.
                                         if (!Equals(galleryFile.ContinuousType, ContinuousShootingType.CoverType))
                                         {
                                             if (DefaultSystemAlbumType.Pictures.ToString().Equals(currentShowAblumId))
                                             {
                                                 // Pictures uses the date-grouped insert. Video and
                                                 // Image pass true as the fourth argument, other
                                                 // albums pass false, and all of them use the file's
                                                 // position in originalSource.
                                                 InsertDsDateGroupForRecover(galleryFile, DisplaySource);
                                             }
                                             else if (Equals(currentShowAblumId, DefaultSystemAlbumType.Video.ToString()) || Equals(currentShowAblumId, DefaultSystemAlbumType.Image.ToString()))
                                             {
                                                 InsertDs(galleryFile, originalSource.IndexOf(galleryFile), DisplaySource, true, false);
                                             }
                                             else
                                             {
                                                 InsertDs(galleryFile, originalSource.IndexOf(galleryFile), DisplaySource, false, false);
                                             }
                                         }
                                     }
                                 }
                             }
                         }
                         break;
                         #endregion
                     }
                 case GalleryOperateType.DeleteDirect:
                     {
                        // DeleteDirect only flags the file, drops its continuous entry and removes
                        // it from the view. Recycle fields and date counts are left alone, but the
                        // writeDB step still runs.
                        galleryFile.IsDeleted = true;
                        RemoveContinuous(galleryFile.UniqueId);
                        DispatcherHelper.RunSync(new Action(() =>
                        {
                            RemoveDs(galleryFile, DisplaySource);
                        }));
                    }
                     break;
                 // Move, Share and any other type return before the writeDB step, so the file is
                 // not queued.
                 case GalleryOperateType.Move:
                 case GalleryOperateType.Share:
                     return;
                 default:
                     return;
             }
            // For Delete of a file without FileId this never runs, because writeDB was cleared
            // above. Otherwise the file is marked Wait_Update and the result of
            // PropertyHelper.CloneModel is added.
            if (writeDB)
            {
                //updateDb or insertDB
                galleryFile.GalleryState = GalleryState.Wait_Update;
                galleryFile.Sdsmtime = DateTime.Now;
                updatelist.Add(PropertyHelper.CloneModel(galleryFile));
            }
            // A cover-type file passes the same operation and writeDB value on to each item from
            // GetContinuousList, with continuous true so date counts are not touched again.
            if (FileType.CoverType.Equals(galleryFile.FileType))
            {
                foreach (GalleryFile file in GetContinuousList(galleryFile.UniqueId, false))
                {
                    GalleryFile needConinous;
                    DeleteOrRestoreDisplayChange(file, operateType, writeDB,updatelist,out needConinous,true);
                }
            }
            
        }

        /// <summary>
        /// Returns at once on an empty album id, a missing GalleryLoading_Move resource or an empty
        /// selection. In those cases no waiting window is opened and canRefreshSelected is not
        /// changed.
        /// </summary>
        public async void MoveGalleryFiles(string albumId, bool isDragMove, bool writeDB = true)
        {
            if (string.IsNullOrEmpty(albumId))
            {
                return;
            }
            var tipMsg = Application.Current.TryFindResource(string.Format("GalleryLoading_{0}", GalleryOperateType.Move));
            if (tipMsg == null)
            {
                return;
            }
            List<GalleryFile> selectedStatus = GetSelectedGallery();
            if (selectedStatus == null||selectedStatus.Count==0)
            {
                return;
            }
            AppManager.Instance.App.OpenWaitingWindow(selectedStatus.Count, tipMsg.ToString());
            // Held false for as long as the worker task runs and set back true after the await,
            // whatever the task's outcome.
            canRefreshSelected = false;
            await Task.Run(() =>
            {
                try
                {
                    // For a drag move the selection is replaced by the dragged items not already
                    // in the target album. This list may be empty, and it is still passed to the
                    // move below.
                    if (isDragMove && DragAlbumItemModelList != null && DragAlbumItemModelList.Count > 0)
                    {
                        selectedStatus = DragAlbumItemModelList.Where(t => !albumId.Equals(t.AlbumId)).ToList();
                    }

                    if (selectedStatus.Count > 0)
                    {
                        // The log records the count, the first item's current AlbumId, the target
                        // id and the size of originalSource. It is written only when there is at
                        // least one item, which guards the [0] index.
                        string log = JsonConvert.SerializeObject(new Dictionary<string, object>() { 
                            { "num", selectedStatus.Count }, 
                            { "Oldid", selectedStatus[0].AlbumId },
                            { "Newid", albumId },
                            { "total", AppManager.Instance.Gallery.GetOriginalSource().Count } //添加照片总数
                        });
                        if (isDragMove) {
                            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.PhotoTransferDrag, OperateType.CloudTrans2Cloud, 1, log, 0, OprTypeDelayedFlag.BothRealTimeReport);
                        } else {
                            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.PhotoTransferDrag, OperateType.UpClick, 1, log, 0, OprTypeDelayedFlag.BothRealTimeReport);
                        }
                    }
                    OperationLogActionWithLock<OperateBisicEventType>.ReleaseLocker(OperateBisicEventType.PhotoTransferDrag);

                    // The overload that takes the item list does the move itself, with the writeDB
                    // choice passed through.
                    MoveGalleryFiles(albumId, selectedStatus, writeDB, true);

                    LogHelper.WriteTraceLog(ModuleType.Gallery, UpLogType.GalleryMove, this.GetType().Name, "MoveGalleryFiles", "User Move GalleryFiles " + selectedStatus.Count);
                    AppManager.Instance.App.CloseWaitingWindow();
                }
                catch (Exception ex)
                {                    
                    BiLogManager.Instance.OperateLog(UpLogType.CrashLog, new Dictionary<string, object>() { 
                        { "MoveGalleryFiles", ex.Message }
                    });
                    LogHelper.WriteErrorLog(ex.Message);
                    // This return leaves only the lambda, so after a failure the lines after the
                    // await still restore canRefreshSelected and signal queueWaitHandle.
                    return;
                }
                finally
                {
                    AppManager.Instance.App.CloseWaitingWindow();
                }
            });
            canRefreshSelected = true;
            queueWaitHandle.Set();
            // In multi-choice mode the selection and toolbar are kept. Otherwise the toolbar is
            // refreshed and the selection cancelled.
            if (CurrentGalleryStatus != CurrentGalleryStatus.Multichoice)
            {
                RefreshToolbarStatus();
                CancelGallerySelect();
            }
        }
        /// <summary>
        /// 检查同名
        /// </summary>
        /// <param name="albumid"></param>
        /// <param name="filename"></param>
        /// <param name="samemodel"></param>
        /// <returns></returns>
        public bool ExistSameName(string albumid, string filename,string uniqueid, out GalleryFile samemodel)
        {
            // Returns false on an empty album id or file name. Otherwise it returns true with the
            // first clashing file in samemodel.
            bool returnvalue = false;
            samemodel = null;
            if (!string.IsNullOrEmpty(albumid) && !string.IsNullOrEmpty(filename))
            {
                // Only files in that album that are neither deleted nor Hidden are checked. The
                // uniqueid test keeps a file from clashing with itself.
                foreach (GalleryFile item in originalSource.Where(t => albumid.Equals(t.AlbumId) && !t.IsDeleted &&  !FileType.Hidden.Equals(t.FileType)))
                {
                    if (filename.Equals(item.FileName)
                        && !item.UniqueId.Equals(uniqueid))
                    {
                        returnvalue = true;
                        samemodel = item;
                        return returnvalue;
                    }
                    // Burst members are searched only under top-level items that passed the
                    // filter, and a member must also carry the same AlbumId.
                    if (item.ContinuousItemList != null && item.ContinuousItemList.Count > 0)
                    {
                        foreach (GalleryFile subfile in item.ContinuousItemList)
                        {
                            if (filename.Equals(subfile.FileName) && albumid.Equals(subfile.AlbumId)
                                && !subfile.UniqueId.Equals(uniqueid))
                            {
                                returnvalue = true;
                                samemodel = subfile;
                                return returnvalue;
                            }
                        }
                    }
                }
            }
            return returnvalue;
        }
    }
}
