/*
 * Handles the gallery's date navigation, photo selection, list refresh and full download into the
 * local gallery store. The date picker is built from per-date image counts rolled up into months.
 * Choosing a date updates the shown date text and the at-beginning flag. The selection methods
 * keep shared state in step: each GalleryFile's IsSelected flag, the IsTotalSelected flag on the
 * PhotoSetFile entry for each date, SelectDisplayAlbumItemModelList and MultipleSelectedMode.
 * UpdataLocalFiles reads offsets from the SQLite GalleryFile table and requests gallery files,
 * then recycle-bin files. It then marks the download complete in AlbumLocalVersion, first running
 * one briefing if the stored version lags the one the requests reported.
 */
using SyreBex.Common;
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Gallery.Model;
using SyreBex.Global;
using SyreBex.Global.Enums;
using SyreBex.Interface;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Service;
using SyreBex.Service.Briefing;
using SyreBex.Service.OperationLog;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using SyreBex.Gallery.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using UpLog = SyreBex.Common.Enum.UpLogType;

namespace SyreBex.Gallery.ViewModel
{
    public partial class GalleryUserControlViewModel : BindableBase, IGallery
    {
        #region 私有方法

        /// <summary>
        /// 显示DatePicker
        /// </summary>
        private void ShowDatePicker()
        {
            BiLogManager.Instance.OperateLog(UpLog.GalleryDatePicker);
            LogHelper.WriteBeginTraceLog(ModuleType.Gallery, UpLog.GallerySelectAll, GetType().Name, "ShowDatePicker");
            // Nothing is shown while the count dictionary is null, though both trace logs are
            // still written.
            if (DateGroupCountDictionary != null)
            {
                // Keys are grouped by division by 100 and each group's counts are summed. For
                // integer keys this drops the last two digits: keys 20230514 (3 images) and
                // 20230522 (2 images) both give 202305, producing one item with ImageCount 5.
                // Items are ordered with the largest Date first.
                List<DatePickerItem> list = DateGroupCountDictionary.Keys.GroupBy(x => x / 100).Select(g => new DatePickerItem
                {
                    Date = g.Key,
                    ImageCount = g.Sum(t => DateGroupCountDictionary[t])
                }).OrderByDescending(x => x.Date).ToList();
                // The list reaches the view only through this action; with no handler attached it
                // is built and dropped.
                ShowDatePickerAction?.Invoke(list);
            }
            LogHelper.WriteEndTraceLog(ModuleType.Gallery, UpLog.GallerySelectAll, GetType().Name, "ShowDatePicker");

        }

        private void ChangeCurrentDate(string obj)
        {
            // FirstShowDate takes the raw string first and keeps it unless the date turns out to
            // be today.
            FirstShowDate = obj;
            if (!string.IsNullOrEmpty(obj))
            {
                // DateTime.Parse uses the current culture and throws FormatException for text it
                // cannot read, and nothing here catches it. The "y" pattern gives the culture's
                // year-month form, e.g. a May 2023 date under en-US becomes "May 2023".
                // tempDateText is left as it was for empty input.
                DateTime dateTime = DateTime.Parse(obj);
                tempDateText = dateTime.ToString("y");
            }

            if (string.IsNullOrEmpty(obj))
            {
                // A null or empty value means no date is current, so the position flag is set and
                // the today check is skipped.
                IsPositionAtBeginning = true;
                return;
            }
            // Comparing short-date strings compares calendar days only, so any time of day on
            // today's date matches.
            if (DateTime.Parse(obj).ToShortDateString().Equals(DateTime.Now.ToShortDateString()))
            {
                // FindResource throws if the key is absent from the application resources.
                FirstShowDate = Application.Current.FindResource("Gallery_TodayTitle").ToString();
            }
            IsPositionAtBeginning = false;
        }

        /// <summary>
        /// Applies one click to item i. In multiple mode the item is always selected. Otherwise the
        /// click toggles it, and a deselect also clears IsTotalSelected on the PhotoSetFile entry
        /// with the same DateText when FindDate is true, since that date is no longer fully
        /// selected.
        /// </summary>
        private void SelectItem(GalleryFile i, bool isMultiple, bool FindDate)
        {
            GalleryFile dateFile = null;
            if (isMultiple)
            {
                i.IsSelected = true;
            }
            else
            {
                if (i.IsSelected)
                {
                    // While _isDrag is true a selected item stays selected instead of being
                    // toggled off.
                    i.IsSelected = _isDrag;
                    if (FindDate)
                    {
                        dateFile = DisplaySource.FirstOrDefault(x => x.GalleryItemType == GalleryItemType.PhotoSetFile && x.DateText == i.DateText);
                    }
                    // dateFile stays null when FindDate is false or no matching PhotoSetFile
                    // exists, so no flag is touched.
                    if (dateFile != null)
                    {
                        dateFile.IsTotalSelected = false;
                    }
                }
                else
                {
                    i.IsSelected = true;
                }
            }
            // _isDrag is cleared on every call, so it only affects the single call that follows
            // its being set.
            _isDrag = false;
        }

        /// <summary>
        /// Marks the date's PhotoSetFile entry as fully selected once no GalleryItemType.Item entry
        /// with that date is unselected. Because only Item entries are checked, a date with no
        /// items also gets its flag set. This method only ever sets the flag; clearing it is left
        /// to the other selection methods.
        /// </summary>
        private void ChangeDateSelectedType(int date)
        {
            if (DisplaySource.Any(x => !x.IsSelected && x.DateText == date && x.GalleryItemType == GalleryItemType.Item))
            {
                return;
            }
            GalleryFile dateFile = DisplaySource.FirstOrDefault(x => x.GalleryItemType == GalleryItemType.PhotoSetFile && x.DateText == date);
            if (dateFile != null)
            {
                dateFile.IsTotalSelected = true;
            }
        }

        /// <summary>
        /// 批量操作，取消所有选中项目
        /// </summary>
        private void CancelTotalItem()
        {
            // Any exception is logged by message and swallowed, so the caller sees no failure even
            // if the selection was only partly cleared.
            try
            {
                LogHelper.WriteBeginTraceLog(ModuleType.Gallery, UpLog.GalleryCancelAllBtnClick, GetType().Name, "CancelTotalItem");
                if (DisplaySource != null)
                {
                    // Null entries are skipped. Both flags are cleared so no date entry keeps an
                    // all-selected state.
                    for (int i = DisplaySource.Count - 1; i >= 0; i--)
                    {
                        if (DisplaySource[i] != null)
                        {
                            DisplaySource[i].IsSelected = false;
                            DisplaySource[i].IsTotalSelected = false;
                        }
                    }
                    // The view's handler, if attached, is told to clear its list box selection
                    // after the model flags are reset.
                    CancelAllListBoxItem?.Invoke();
                    MultipleSelectedMode = false;
                    if (SelectDisplayAlbumItemModelList != null)
                    {
                        if (SelectDisplayAlbumItemModelList.Count > 0)
                        {
                            // The operation log is written only when something was selected; its
                            // total is the count of the gallery's original source.
                            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.GalleryCancelAllSelect, OperateType.FrontEndOperate, 1, OperationLogManger.GetExtend(Pairing.PairedWith("total", AppManager.Instance.Gallery.GetOriginalSource().Count)), 0, OprTypeDelayedFlag.NotImportant);
                        }
                        SelectDisplayAlbumItemModelList.Clear();
                    }
                    // RefreshSelected runs after the list is emptied, so it sees the fully cleared
                    // state.
                    RefreshSelected();
                }
                LogHelper.WriteEndTraceLog(ModuleType.Gallery, UpLog.GalleryCancelAllBtnClick, GetType().Name, "CancelTotalItem");
                BiLogManager.Instance.OperateLog(UpLog.GalleryCancelAllBtnClick);
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLog.GalleryCancelAllBtn, new Dictionary<string, object> { ["CancelTotalItem"] = ex.Message });
                LogHelper.WriteErrorLog(ex.Message);
            }
        }


        /// <summary>
        /// 批量操作，一个日期下照片的全选和全不选
        /// </summary>
        private void SelectBatch(int date)
        {
            BiLogManager.Instance.OperateLog(UpLog.GallerySelectBatch, date.ToString());
            // selectItem holds every displayed entry with this date, PhotoSetFile and Item entries
            // alike. The IsTotalSelected flag of the first one in display order decides whether
            // this call selects or deselects the date.
            var selectItem = DisplaySource.Where(x => x.DateText == date).ToList();
            if (selectItem != null && selectItem.Count > 0)
            {
                if (selectItem[0].IsTotalSelected)
                {
                    //全不选
                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.GalleryCancelGroupPressImage, OperateType.FrontEndOperate, 1, OperationLogManger.GetExtend(Pairing.PairedWith("date", date), Pairing.PairedWith("total", AppManager.Instance.Gallery.GetOriginalSource().Count)), 0, OprTypeDelayedFlag.Important);
                    BiLogManager.Instance.OperateLog(UpLog.GalleryBatchRemoveSelect, new Dictionary<string, object>() { ["date"] = date });

                    // Every entry of this date is deselected and removed from the selected list;
                    // entries of other dates keep their state.
                    foreach (GalleryFile i in DisplaySource.Where(x => x.DateText == date).ToList())
                    {
                        i.IsSelected = false;
                        if (SelectDisplayAlbumItemModelList != null && SelectDisplayAlbumItemModelList.Count > 0)
                        {
                            SelectDisplayAlbumItemModelList.Remove(i);
                        }
                    }

                    selectItem[0].IsTotalSelected = false;

                    // Multiple mode ends only when nothing anywhere in DisplaySource is still
                    // selected.
                    if (!DisplaySource.Any(x => x.IsSelected == true))
                    {
                        MultipleSelectedMode = false;
                    }
                }
                else
                {
                    //全选
                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.GalleryPressGroupImage, OperateType.FrontEndOperate, 1, OperationLogManger.GetExtend(Pairing.PairedWith("date", date), Pairing.PairedWith("total", AppManager.Instance.Gallery.GetOriginalSource().Count)), 0, OprTypeDelayedFlag.Important);
                    BiLogManager.Instance.OperateLog(UpLog.GallerySelectAll, new Dictionary<string, object>() { ["date"] = date });
                    var DateItem = DisplaySource.Where(x => x.DateText == date).ToList();

                    if (!MultipleSelectedMode)
                    {
                        //之前是普通模式,要清理掉选中数据,并变成批量模式
                        SelectDisplayAlbumItemModelList = new List<GalleryFile>();
                        // Every entry of the date is flagged selected, but only
                        // GalleryItemType.Item entries are added to the list, so PhotoSetFile
                        // entries never count as selections.
                        foreach (GalleryFile i in DateItem)
                        {
                            i.IsSelected = true;
                            if (Equals(i.GalleryItemType, GalleryItemType.Item))
                            {
                                SelectDisplayAlbumItemModelList.Add(i);
                            }
                        }
                    }
                    else
                    {
                        if (SelectDisplayAlbumItemModelList != null)
                        {
                            foreach (GalleryFile i in DateItem)
                            {
                                i.IsSelected = true;
                                // Contains keeps an item from being added twice when part of this
                                // date was already selected.
                                if (Equals(i.GalleryItemType, GalleryItemType.Item) && !SelectDisplayAlbumItemModelList.Contains(i))
                                {
                                    SelectDisplayAlbumItemModelList.Add(i);
                                }
                            }
                        }
                    }

                    // Both selecting paths end by setting the first entry's flag and turning
                    // multiple mode on.
                    selectItem[0].IsTotalSelected = true;
                    MultipleSelectedMode = true;
                }
            }
            // RefreshSelected runs even when no entry matched the date.
            RefreshSelected();
        }

        #endregion

        #region 公开方法


        /// <summary>
        /// 刷新图库列表
        /// </summary>
        /// <param name="files"></param>
        public void RefreshGallery(List<GalleryFile> files)
        {
            // files?.Count ?? 0 logs a count of 0 for a null list.
            LogHelper.WriteBeginTraceLog(ModuleType.Gallery, UpLog.GalleryRefreshGallery, GetType().Name, "RefreshGallery", Pairing.PairedWith("fileCount", files?.Count ?? 0));

            // Null or empty input returns before the end trace log and leaves the displayed data
            // untouched.
            if (files == null || files.Count == 0)
            {
                return;
            }

            // fileList drops entries with a non-empty RecycleAlbumId or with IsDeleted set, and
            // sorts the rest newest first: CreateTime values 300, 100, 200 become 300, 200, 100.
            var fileList = files.Where(x => string.IsNullOrEmpty(x.RecycleAlbumId) && !x.IsDeleted).OrderByDescending(x => x.CreateTime).ToList();

            // ClassifyContinuous is called for every input file, including the recycled and
            // deleted ones left out of fileList. Only after that does the filtered list go through
            // AddOrDeleteContinuous and then SourceOperationSort.
            foreach (var gall in files)
            {
                ClassifyContinuous(gall, false);
            }

            AddOrDeleteContinuous(fileList, false, true);
            SourceOperationSort(fileList);
            LogHelper.WriteEndTraceLog(ModuleType.Gallery, UpLog.GalleryRefreshGallery, GetType().Name, "RefreshGallery");
        }

        /// <summary>
        /// 插入数据库
        /// </summary>
        /// <param name="gallery"></param>
        private void InsertToLocalDataBase(PCCallPortalGallery gallery)
        {
            // Only AlbumId, CreateTime, IsFavorite, UniqueId and possibly SavedFileType are set.
            // Every other column in the statement below is written with whatever default the new
            // model holds.
            GalleryFile model = new GalleryFile();
            model.AlbumId = gallery.albumId;
            // long.TryParse yields 0 when the text is null, empty or not a number, so "abc" stores
            // CreateTime 0.
            long.TryParse(gallery.createTime ?? "", out long createTime);
            model.CreateTime = createTime;
            model.IsFavorite = false;
            model.UniqueId = gallery.uniqueId;
            // Enum.TryParse here is case-sensitive and also accepts a numeric string; on failure
            // SavedFileType keeps its default.
            if (Enum.TryParse<FileType>(gallery.fileType, out FileType galleryFileType))
            {
                model.SavedFileType = galleryFileType;
            }
            // With INSERT OR REPLACE, SQLite deletes any row that conflicts on a unique constraint
            // and inserts this one in full, so no column of the old row is kept. The @ names match
            // GalleryFile properties such as UniqueId and CreateTime, and the write goes through
            // GalleryFileTrans.
            SQLiteDBHelper.Instance.FastExecuteItemAsync("INSERT OR REPLACE INTO GalleryFile (\r\n" +
                                           "                                            UniqueId,\r\n" +
                                           "                                            FileId,\r\n" +
                                           "                                            VideoThumbId,\r\n" +
                                           "                                            Hash,\r\n" +
                                           "                                            CreateTime,\r\n" +
                                           "                                            FirstUpdateTime,\r\n" +
                                           "                                            ThumbFileId,\r\n" +
                                           "                                            LcdFileId,\r\n" +
                                           "                                            Size,\r\n" +
                                           "                                            RecycleAlbumId,\r\n" +
                                           "                                            RecycleTime,\r\n" +
                                           "                                            Guid,\r\n" +
                                           "                                            Expand,\r\n" +
                                           "                                            GalleryState,\r\n" +
                                           "                                            IsLocalUpload,\r\n" +
                                           "                                            LocalUploadTime,\r\n" +
                                           "                                            OriginalAlbumId,\r\n" +
                                           "                                            ServerAlbumId,\r\n" +
                                           "                                            Offset,\r\n" +
                                           "                                            LocalPath,\r\n" +
                                           "                                            OperateTime,\r\n" +
                                           "                                            CoverUniqueId,\r\n" +
                                           "                                            ContinuousType,\r\n" +
                                           "                                            ContinuousName,\r\n" +
                                           "                                            IsDeleted,\r\n" +
                                           "                                            FileName,\r\n" +
                                           "                                            AlbumId,\r\n" +
                                           "                                            IsFavorite,\r\n" +
                                           "                                            SavedFileType,\r\n" +
                                           "                                            CheckSumn,\r\n" +
                                           "                                            Sdsmtime,\r\n" +
                                           "                                            VideoDownloadLocalPath          \r\n" +
                                           "                                            )\r\n" +
                                           "                                            VALUES (\r\n" +
                                           "                                            @UniqueId,\r\n" +
                                           "                                            @FileId,\r\n" +
                                           "                                            @VideoThumbId,\r\n" +
                                           "                                            @Hash,\r\n" +
                                           "                                            @CreateTime,\r\n" +
                                           "                                            @FirstUpdateTime,\r\n" +
                                           "                                            @ThumbFileId,\r\n" +
                                           "                                            @LcdFileId,\r\n" +
                                           "                                            @Size,\r\n" +
                                           "                                            @RecycleAlbumId,\r\n" +
                                           "                                            @RecycleTime,\r\n" +
                                           "                                            @Guid,\r\n" +
                                           "                                            @Expand,\r\n" +
                                           "                                            @GalleryState,\r\n" +
                                           "                                            @IsLocalUpload,\r\n" +
                                           "                                            @LocalUploadTime,\r\n" +
                                           "                                            @OriginalAlbumId,\r\n" +
                                           "                                            @ServerAlbumId,\r\n" +
                                           "                                            @Offset,\r\n" +
                                           "                                            @LocalPath,\r\n" +
                                           "                                            @OperateTime,\r\n" +
                                           "                                            @CoverUniqueId,\r\n" +
                                           "                                            @ContinuousType,\r\n" +
                                           "                                            @ContinuousName,\r\n" +
                                           "                                            @IsDeleted,\r\n" +
                                           "                                            @FileName,\r\n" +
                                           "                                            @AlbumId,\r\n" +
                                           "                                            @IsFavorite,\r\n" +
                                           "                                            @SavedFileType,\r\n" +
                                           "                                            @CheckSumn,\r\n" +
                                           "                                            @Sdsmtime,\r\n" +
                                           "                                            @VideoDownloadLocalPath  \r\n" +
                                           "                                            );",
                model, SaveManager.Instance.GalleryFileTrans);
        }

        /// <summary>
        /// 将数据插入到OriginalSource(降序)
        /// </summary>
        /// <param name="model">需要插入的对象</param>
        private void InsertItemToOriginalSource(GalleryFile model)
        {
            //如果是第一个
            if (originalSource.Count == 0)
            {

                // An empty list simply takes the model as its first element.
                originalSource.Add(model);
                LogHelper.WriteDebugLog($"InsertItem-Add:{model.DateText}");
                return;
            }
            // The list is in descending CreateTime order (as SourceOperationSort keeps it).
            // Appends whenever the new time is not newer than the last element's time; the loop
            // below looks for a descending neighbour pair.
            if (model.CreateTime <= originalSource[originalSource.Count - 1].CreateTime)
            {
                //如果插入到尾部
                originalSource.Add(model);
                LogHelper.WriteDebugLog($"InsertItem-Add:{model.DateText}");
                return;
            }
            // If no neighbour pair brackets the time, the time is newer than the first element
            // and the model is inserted at the head.
            for (int i = 0; i < originalSource.Count - 1; i++)
            {
                // Worked case: times [50, 30, 10] and a model at 20 are not appended, since 20 >
                // 10. At i=0 the test fails (30 > 20); at i=1, 30 >= 20 and 10 <= 20, so the model
                // goes in at index 2, giving [50, 30, 20, 10]. An equal time lands before the
                // existing equal entry: 30 into [50, 30, 10] goes in at index 1.
                if(originalSource[i].CreateTime>=model.CreateTime && originalSource[i+1].CreateTime <= model.CreateTime)
                {
                    originalSource.Insert(i + 1, model);
                    LogHelper.WriteDebugLog($"InsertItem-Insert:{model.DateText}");
                    return;
                }
            }
            originalSource.Insert(0, model);
            LogHelper.WriteDebugLog($"InsertItem-Insert:{model.DateText}");
        }

        /// <summary>
        /// Reports whether the stored version is behind the version the download requests reported.
        /// Only the first row of AlbumLocalVersion is read, and with no rows latestVersion stays
        /// -1.
        /// </summary>
        private bool VersionChanged(long lastVersion)
        {
            var resultlist = SQLiteDBHelper.Instance.ExecuteReaderList<AlbumLocalVersion>("SELECT * FROM AlbumLocalVersion", SaveManager.Instance.AlbumLocalVersionTrans);
            long latestVersion = -1;
            if (resultlist != null && resultlist.Count > 0)
            {
                latestVersion = resultlist[0].LatestVersion;
            }

            // True only for a positive stored version strictly below lastVersion. Stored 5 with
            // lastVersion 7 gives true, while 7 with 7 gives false. A stored 0 or a missing row
            // gives false whatever lastVersion is.
            if (latestVersion > 0 && latestVersion < lastVersion)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Records a finished full download. Setting every Offset to 0 means the Max and Min read
        /// at the start of the next UpdataLocalFiles run are both 0, unless rows with other offsets
        /// are written in between.
        /// </summary>
        private void AllDownCompleted()
        {
            SQLiteDBHelper.Instance.ExecuteNonQueryAsync($"UPDATE GalleryFile SET Offset = 0;");
            SQLiteDBHelper.Instance.ExecuteNonQueryAsync($"UPDATE AlbumLocalVersion SET HasDownAll = 1;");
            // One timestamp is kept in both UpdataTime and LastBriefingTime and written to both
            // columns, so the update and briefing times start out equal.
            UpdataTime = TimeHelper.GetTimeStamp(DateTime.Now);
            LastBriefingTime = UpdataTime;
            SQLiteDBHelper.Instance.ExecuteNonQueryAsync($"UPDATE AlbumLocalVersion SET UpdateTime = {UpdataTime};");
            SQLiteDBHelper.Instance.ExecuteNonQueryAsync($"UPDATE AlbumLocalVersion SET BriefingTime = {UpdataTime};");
            ShareData.IsFirstDown = false;
            LogHelper.WriteSyncLog("All Download Success");
        }

        /// <summary>
        /// 全量下载
        /// </summary>
        public async Task UpdataLocalFiles()
        {
            // _isRuning makes an overlapping call return at once. Its check and set both come
            // before the first await, so two calls on the same thread cannot both get past it.
            if (_isRuning)
            {
                return;
            }

            Stopwatch sw;
            OperationLogManger.Instance.operateEventBegin(out sw);
            _isRuning = true;

            #region 更新MinOffset.GalleryOffset

            // Max(Offset) seeds the gallery request and Min(Offset) the recycle-bin request; a
            // null result becomes 0 through the ?? below.
            int? galleryOffset = await SQLiteDBHelper.Instance.CountReaderAsync("SELECT Max(Offset) FROM GalleryFile;");
            int? minOffset = await SQLiteDBHelper.Instance.CountReaderAsync("SELECT Min(Offset) FROM GalleryFile;");
            // A positive minimum is clamped to 0 but a negative one is kept: Min 5 becomes 0, Min
            // -3 stays -3. A null minimum fails the lifted comparison and stays null.
            if (minOffset > 0)
            {
                minOffset = 0;
            }

            #endregion

            LogHelper.WriteSyncLog("All Download Begin");
            long lastVersion = 0;
            // Both requests share lastVersion by ref, so VersionChanged checks whatever value the
            // calls leave in it.
            bool isGalleryOK = RequestDownloadFiles(false, galleryOffset ?? 0, ref lastVersion);
            // The recycle request still runs when the gallery request failed. It is skipped, and
            // counted as failed, only when allDownRequestFailed is already set.
            bool isRecyOK = !allDownRequestFailed && RequestDownloadFiles(true, minOffset ?? 0, ref lastVersion);

            if (isGalleryOK && isRecyOK)
            {
                // A stored version below lastVersion triggers one AlbumAll briefing instead of
                // completing directly.
                if (VersionChanged(lastVersion))
                {
                    //版本号变化了，只补充一次
                    BriefingResult result = BriefingHelper.Instance.BeginBriefing(BriefingType.AlbumAll);
                    LogHelper.WriteTraceLog(
                        ModuleType.Gallery,
                        UpLog.GalleryDownLoadAll,
                        GetType().Name,
                        "BriefingResult", result.ToString());

                    // Only a None result completes the download. RequestFailed sets
                    // allDownRequestFailed, which makes later runs skip the recycle request. Any
                    // other result leaves both untouched.
                    if (BriefingResult.None == result)
                    {
                        AllDownCompleted();
                    }
                    else if (BriefingResult.RequestFailed == result)
                    {
                        allDownRequestFailed = true;
                    }
                }
                else
                {
                    AllDownCompleted();
                }
            }
            else
            {
                // On failure nothing is marked complete, and each failed part gets its own sync
                // log line.
                if (!isGalleryOK)
                {
                    LogHelper.WriteSyncLog("All DownLoad Gallery Failed");
                }
                if (!isRecyOK)
                {
                    LogHelper.WriteSyncLog("All DownLoad Recy Faild");
                }
            }
            // Reached on every path that does not throw, which lets the next call run.
            _isRuning = false;
        }
        #endregion
    }
}
