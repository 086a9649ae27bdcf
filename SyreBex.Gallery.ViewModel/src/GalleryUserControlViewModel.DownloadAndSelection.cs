/*
 * Pages through the cloud file query to fill the local gallery, and turns list-box selection into
 * the selected-item state that drives the download and move commands. RequestDownloadFiles loops
 * one page at a time while the server reports hasMore. It drops uniqueIds already recorded in
 * serverData and turns each new entry into a GalleryFile. It also registers the entry's source
 * album and settles clashes between recycle and normal copies held in originalSource. Each page is
 * queued for SQLite and handed to SourceOperationSort. The selection handlers rebuild
 * SelectDisplayAlbumItemModelList and update date-head flags, then RefreshSelected turns the count
 * into SelectedCountInfo and toggles the download and move commands.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.ServiceModel.CloudPhoto;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SyreBex.Gallery.Model;

namespace SyreBex.Gallery.ViewModel
{
    public partial class GalleryUserControlViewModel : BindableBase, IGallery
    {
        /// <summary>
        /// 全量增量拉取
        /// </summary>
        /// <param name="offset"></param>
        /// <returns></returns>
        private bool RequestDownloadFiles(bool isRecy,int offset,ref long lastVersion)
        {

            // For the recycle bin the caller's offset is negated, so recycle pages are requested
            // with negative offsets; for example a passed offset of 200 is sent as -200.
            if (isRecy)
            {
                offset = 0 - offset;
            }

            // Starts non-null so the loop body runs; after each pass the while condition reads
            // whatever this holds, and the failure branch sets it to null to stop.
            BatchQueryFilesResponse responseModel = new BatchQueryFilesResponse();
            // Each request asks for at most 100 entries without download URLs; only offset changes
            // between pages.
            BatchQueryFiles requestModel = new BatchQueryFiles
            {
                limit = 100,
                needUrl = false,
                thumbHeight = 300,
                thumbWidth = 300,
                quality = 100,
            };
            // tempOffset counts only files that are new to serverData, while offset advances by
            // every returned entry. Example: from offset 0, a page of 100 with 3 known ids moves
            // offset to 100 and tempOffset to 97.
            int tempOffset = offset;
            if (isRecy)
            {
                // Recycle queries are restricted to this one album id; normal queries send no
                // album filter.
                requestModel.albumIds = new[] { "default-album-3" };
            }
            do
            {
                // Set before each request, so every page continues from where the previous page
                // ended.
                requestModel.offset = offset;
                // A null response, a non-zero code or a missing fileList all go to the failure
                // branch below.
                responseModel = PCInterfaceFactory.Instance.HttpRequest<BatchQueryFilesResponse>(
                    CloudPhotoInterfaceType.BatchQueryFiles, requestModel, "POST");
                if (responseModel != null && responseModel.code == 0 && responseModel.fileList != null)
                {
                    // Advances by the raw page size, duplicates included, because the server
                    // offset counts every stored entry.
                    offset = offset + responseModel.fileList.Count;


                    List<GalleryFile> addList = new List<GalleryFile>();
                    // Captured before filtering, so the log shows how many entries the server
                    // returned, not how many were new.
                    string logstr = "AllDown download Onetime Count " + responseModel.fileList.Count;
                    foreach (FileInfo f in responseModel.fileList)
                    {
                        // serverData persists across pages and calls; an id already in it is
                        // skipped entirely and is not counted, stored or shown.
                        if (!serverData.Contains(f.uniqueId))
                        {
                            FileType filetype;
                            // Enum.TryParse also accepts numeric strings, so any integer text
                            // parses even when it matches no named FileType member; only
                            // unparseable text falls back to Normal.
                            filetype = Enum.TryParse(f.fileType, out filetype) ? filetype : FileType.Normal;//回收站为-1 正常相册为空 根据本地文件判断文件是视频 还是图片 如果为视频则还要下载视频文件
                            // Unknown is stored as Normal; a null expand stays null, otherwise it
                            // is kept as a JSON string. FirstUpdateTime is derived from expand
                            // with createTime as the fallback.
                            GalleryFile model = new GalleryFile
                            {
                                AlbumId = f.albumId,
                                ServerAlbumId = f.albumId,
                                CreateTime = f.createTime,
                                IsFavorite = f.favorite,
                                FileId = f.fileId,
                                FileName = f.fileName,
                                Hash = f.hash,
                                LcdFileId = f.lcdFileId,
                                RecycleAlbumId = f.recycleAlbumId,
                                RecycleTime = f.recycletime,
                                ThumbFileId = f.thumbFileId,
                                UniqueId = f.uniqueId,
                                VideoThumbId = f.videoThumbId,
                                SavedFileType = object.Equals(filetype, FileType.Unknown) ? FileType.Normal : filetype,
                                Size = f.size,
                                Expand = f.expand == null ? null : JsonConvert.SerializeObject(f.expand),
                                FirstUpdateTime = ConvertHelper.GetFirstUpdateTime(f.expand, f.createTime),//增量查询返回特化拍照时间，全局拉取也暂时不用返回时间字段没有对应本地值
                            };
                            // The id is recorded before the recycle clash check, so a recycle copy
                            // dropped by the continue below still counts as seen and is skipped if
                            // it arrives again.
                            serverData.Add(model.UniqueId);
                            DateTime dsmtime;

                            // When sdsmtime does not parse, Sdsmtime keeps its default value, and
                            // that default takes part in the clash comparison further down.
                            if (DateTime.TryParse(f.sdsmtime, out dsmtime))
                            {
                                model.Sdsmtime = dsmtime;
                            }
                        
                            // The album name comes from expand["album_name"] first and falls back
                            // to srcAlbumName; an empty result means no source album is
                            // registered.
                            string srcalbumname = null;
                            if (f.expand != null && f.expand.ContainsKey("album_name"))
                            {
                                srcalbumname = f.expand["album_name"];
                            }
                            else if(!string.IsNullOrEmpty(f.srcAlbumName))
                            {
                                srcalbumname = f.srcAlbumName;
                            }
                            if (!string.IsNullOrEmpty(srcalbumname))
                            {
                                // Lpath appends the current Unix time in milliseconds to the name,
                                // so an album "Trip" at 1000 ms gives "/Pictures/PC/Trip1000".
                                var tempAlbum = new Album
                                {
                                    AlbumId = f.srcAlbumId,
                                    IsDelete = 2,
                                    AlbumName = srcalbumname,
                                    AlbumType = "0",
                                    CreateTime = f.createTime,
                                    Lpath = @"/Pictures/PC/" + srcalbumname + unchecked((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds).ToString(),
                                };
                                // Entries without a srcAlbumId never reach the album list or the
                                // Album table.
                                if (!string.IsNullOrEmpty(tempAlbum.AlbumId))
                                {
                                    // The insert is queued only when AddSrcAlbum returns true, so
                                    // the row is written once per album that the in-memory list
                                    // accepts.
                                    if (AppManager.Instance.GalleryAlbums.AddSrcAlbum(tempAlbum))
                                    {
                                        // Queued asynchronously under SaveManager.AlbumTrans;
                                        // INSERT OR REPLACE overwrites an existing row that
                                        // clashes on a unique key instead of failing.
                                        SQLiteDBHelper.Instance.FastExecuteItemAsync(@"INSERT OR REPLACE INTO Album (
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
                                            );", tempAlbum, SaveManager.Instance.AlbumTrans);
                                    }
                                }
                            }
                            // Incremented before the clash check, so a recycle copy dropped below
                            // still uses up an offset slot.
                            tempOffset++;
                            if (isRecy)//回收站此offset用正数大的距离头近 后台返回正负同时根据sdctime排序 只能正数
                            {
                                // A recycle file's Offset is the negated count of new files so
                                // far; the fifth new recycle file gets -5.
                                model.Offset = 0 - tempOffset;

                                //根据fileid 如果同一文件在回收站和普通相册都存在 这种情况发生在后台可能更新时间一致普通相册文件存在回收站删除失败 或者回收站文件被删除但是还没添加至普通相册 这种情况 
                                var samegallery = originalSource.FirstOrDefault(x => object.Equals(x.UniqueId, model.UniqueId));
                                // Only files already in originalSource can clash; the lookup
                                // matches on UniqueId.
                                if (samegallery != null)//之前出现过的需要进行删除操作
                                {
                                    // A tie keeps the normal copy. The continue skips
                                    // classification, addList and the virtual albums, so the
                                    // recycle copy is neither stored nor shown.
                                    if (samegallery.Sdsmtime >= model.Sdsmtime)
                                    {
                                        LogHelper.WriteTraceLog(string.Format("BatchQuery Same File:UniqueFileId:{0},normal sdsctime:{1},recycle sdstime {2},Accept Normal File", model.UniqueId, samegallery.Sdsmtime, model.Sdsmtime));
                                        continue;//正常相册文件sdctime更大  回收站里的文件已经永久删除了
                                    }
                                    else//正常相册文件sdctime更小 正常相册文件应该被清理掉
                                    {
                                        LogHelper.WriteTraceLog(string.Format("BatchQuery Same File:UniqueFileId:{0},normal sdsctime:{1},recycle sdstime {2},Accept Recycle File", model.UniqueId, samegallery.Sdsmtime, model.Sdsmtime));
                                        // The normal copy is removed from originalSource and its
                                        // album cover recalculated for the removal; the recycle
                                        // copy then goes on to be classified and added below.
                                        DispatcherHelper.RunSync(() =>
                                        {//删除正常相册文件 保留recy相册中的
                                            originalSource.Remove(samegallery);
                                            CallToRefreshAlbumCover(samegallery, NotifyCollectionChangedAction.Remove);
                                        });
                                    }
                                }

                            }
                            else
                            {
                                // The fifth new normal file gets Offset 5, so larger values lie
                                // further from the head of the list.
                                model.Offset = tempOffset;//普通相册此offset用正数大的距离头远 注意动态拉取和推送数据混乱问题
                            }
                            // Each kept file is grouped for continuous shooting, collected for the
                            // batch write, and fed into the virtual albums, in that order.
                            ClassifyContinuous(model, false);
                            addList.Add(model);
                            RefershVirtualAlbums(model);
                        }
                    }
                    // Logged once per successful page, after all of its entries have been handled.
                    LogHelper.WriteSyncLog(logstr);
                    //把筛选出的数据加入数据库中
                    List<GalleryFile> contineCoverList = AddOrDeleteContinuous(addList, isRecy);
                    // The whole page is queued as one batch under GalleryFileTrans. The @
                    // parameters are filled from GalleryFile members of the same names, so a
                    // renamed property or column must change in both statements.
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
                                            );", addList, SaveManager.Instance.GalleryFileTrans);
                    // Only written when AddOrDeleteContinuous returned entries, using the same
                    // statement as the page rows.
                    if (contineCoverList.Count > 0)
                    {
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
                                            );", contineCoverList, SaveManager.Instance.GalleryFileTrans);

                    }
                    // Recycle pages are merged newest CreateTime first; normal pages go to
                    // SourceOperationSort in server order.
                    if (isRecy)
                    {
                        SourceOperationSort(addList.OrderByDescending(x => x.CreateTime).ToList());
                    }
                    else
                    {
                        SourceOperationSort(addList);
                    }
                    // A successful page clears the flag, so a later single failure does not raise
                    // the popup.
                    allDownRequestFailed = false;
                }
                else
                {
                    // The flag is a field that outlives one call, so the message box appears only
                    // on the second failure in a row: the first failure only sets the flag, and
                    // the next failure, in this call or a later one, raises the popup.
                    if (allDownRequestFailed)
                    {
                        DispatcherHelper.RunAsync(() =>
                        {
                            PopupRequest.Raise(
                                new Notification
                                {
                                    Method = "MessageBox",
                                });
                        });
                    }
                    allDownRequestFailed = true;
                    // Nulling the response ends the loop, leaves lastVersion unchanged and makes
                    // the method return false.
                    responseModel = null;
                }


            } while (responseModel != null && responseModel.hasMore == true);
            // lastVersion is written only when the final page succeeded; after a failure it keeps
            // the caller's value.
            if (responseModel != null)
            {
                lastVersion = responseModel.latestVersion;
            }

            // True only when the last request succeeded and the server reported no further pages,
            // meaning a full pass completed.
            var isComplete = responseModel != null && responseModel.hasMore == false;
            return isComplete;



        }

        #region 选择数据


        /// <summary>
        /// 根据文件Uniqueid得到查询数据库中所有与此文件有关联的文件
        /// </summary>
        /// <param name="uniqueId"></param>
        /// <param name="withcover">是否包含封面本身</param>
        /// <returns></returns>
        public List<GalleryFile> GetContinuousList(string uniqueId, bool withcover)
        {
            // An unknown uniqueId returns this empty list; uniqueId itself must not be null, since
            // Equals is called on it.
            List<GalleryFile> gl = new List<GalleryFile>();
            // Only originalSource is searched, so a file that is not loaded there yields an empty
            // list.
            GalleryFile cover = originalSource.FirstOrDefault(x => uniqueId.Equals(x.UniqueId));
            if (cover != null)
            {             
                gl = GetContinuousList(cover, withcover);
            }
          
            return gl;
        }

        /// <summary>
        /// 根据封面对象得到查询数据库中所有与此封面对象有关联的对象
        /// </summary>
        /// <param name="cover"></param>
        /// <param name="withcover">是否包含封面本身</param>
        /// <returns></returns>
        public List<GalleryFile> GetContinuousList(GalleryFile cover, bool withcover)
        {
            // Built from the cover's in-memory ContinuousItemList; no database query is made here.
            List<GalleryFile> list = new List<GalleryFile>();

            if (withcover)
            {
                // When requested, the cover comes first, ahead of its grouped items.
                list.Add(cover);
            }
            // A null or empty ContinuousItemList adds nothing, so the result is either empty or
            // just the cover.
            if (cover.ContinuousItemList != null && cover.ContinuousItemList.Count > 0)
            {
                list.AddRange(cover.ContinuousItemList);
            }

            return list;
        }
    


        /// <summary>
        /// 选择所有文件列表修改改变
        /// </summary>
        /// <param name="listbox"></param>
        public void SelectAllChanged(ListBox listbox)
        {
            // The flag is set before SelectAll so that it is already true when the selection is
            // processed.
            isCtrlA = true;
            listbox.SelectAll();
            SelectChanged(listbox);
        }

        /// <summary>
        /// 选择文件列表修改改变
        /// </summary>
        /// <param name="listbox"></param>
        public void SelectChanged(ListBox listbox, bool isDrag)
        {
            // Stores the drag flag for other code in the class, then runs the normal selection
            // handling.
            _isDrag = isDrag;
            SelectChanged(listbox);
        }

        /// <summary>
        /// 选择文件列表修改改变
        /// </summary>
        /// <param name="listbox"></param>
        public void SelectChanged(ListBox listbox)
        {
            
            try
            {
               
                LogHelper.WriteBeginTraceLog(ModuleType.Gallery,UpLogType.BusinessOperate,this.GetType().Name,"SelectChanged"
                    ,"SelectIndex".PairedWith(listbox.SelectedIndex.ToString()), "ListBox SelectItemCount".PairedWith(listbox.SelectedItems.Count.ToString()));
                // Reset on every selection change before any early return.
                singledownload = false;
                // With nothing selected in the ListBox the handler stops here, leaving
                // SelectDisplayAlbumItemModelList and the counts from the previous call unchanged.
                if (listbox.SelectedIndex == -1)
                {
                    return;
                }


                // This block only records an operation-log event for the click kind: Shift,
                // Ctrl+A, Ctrl or a plain left click.
                if (listbox.SelectedItems.Count > 0)
                {
                    if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                    {
                        OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.KeyOperate, OperateType.ShiftOperateMouseLeftClick, 1,
                                   OperationLogManger.GetExtend("num".PairedWith(listbox.SelectedItems.Count), "Type".PairedWith("Shift+"), "total".PairedWith(AppManager.Instance.Gallery.GetOriginalSource().Count)), 0);
                        // On Shift, the items selected by the previous call are selected again
                        // through SelectItem so they stay in the range.
                        if (SelectDisplayAlbumItemModelList != null && SelectDisplayAlbumItemModelList.Count > 0)//首次shift需要自己选上
                        {
                            foreach (GalleryFile model in SelectDisplayAlbumItemModelList)
                            {
                                SelectItem(model, false, true);
                            }
                        }
                    }
                    else if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        if (Keyboard.IsKeyDown(Key.A))
                        {
                            OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.KeyOperate, OperateType.ShiftOperateMouseLeftClick, 1,
                                     OperationLogManger.GetExtend("num".PairedWith(listbox.SelectedItems.Count), "Type".PairedWith("Ctrl+A"), "total".PairedWith(AppManager.Instance.Gallery.GetOriginalSource().Count)), 0);
                        }
                        else
                        {
                            OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.KeyOperate, OperateType.ShiftOperateMouseLeftClick, 1,
                                    OperationLogManger.GetExtend("num".PairedWith(SelectDisplayAlbumItemModelList.Count + listbox.SelectedItems.Count), "Type".PairedWith("Ctrl+"), "total".PairedWith(AppManager.Instance.Gallery.GetOriginalSource().Count)), 0);
                        }
                    }
                    else
                    {
                        OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.KeyOperate, OperateType.MouseLeftClick, 1,
                                   OperationLogManger.GetExtend("num".PairedWith(listbox.SelectedItems.Count), "Type".PairedWith("MouseLeftClick"), "total".PairedWith(AppManager.Instance.Gallery.GetOriginalSource().Count)), 0);
                    }
                }

                // ts is created only while the Pictures album is shown; a null ts skips the
                // date-head update below.
                Dictionary<int, int> ts = null;
                if (DefaultSystemAlbumType.Pictures.ToString().Equals(currentShowAblumId))
                {
                    ts = new Dictionary<int, int>();
                }

                // Rebuilt from scratch on each call, and each branch below fills it in its own
                // way.
                SelectDisplayAlbumItemModelList = new List<GalleryFile>();

                // A single click outside multiple mode selects just that item, and only when it is
                // a file entry; a date head leaves the list empty.
                if (listbox.SelectedItems.Count == 1 && !MultipleSelectedMode)
                {
                    LogHelper.WriteTraceLog("SelectChanged:Count == 1  MultipleSelectedMode == false");
                    //先选首个对象
                    GalleryFile model1 = listbox.SelectedItems[0] as GalleryFile;
                    if (model1.GalleryItemType == GalleryItemType.AlbumItem)
                    {
                        SelectDisplayAlbumItemModelList.Add(model1);
                    }
                }
                else if (listbox.SelectedItems.Count == 1 && MultipleSelectedMode)
                {
                    LogHelper.WriteTraceLog("SelectChanged:Count == 1  MultipleSelectedMode == true");
                    // In multiple mode a single click goes through SelectItem, and the list is
                    // then rebuilt from every IsSelected file entry in DisplaySource, so it holds
                    // all earlier picks as well as this one.
                    var model1 = listbox.SelectedItems[0] as GalleryFile;
                    if (model1.GalleryItemType == GalleryItemType.AlbumItem)
                    {
                        SelectItem(model1, false, true);
                    }

                    var modelList = DisplaySource.Where(item => item.IsSelected && item.GalleryItemType == GalleryItemType.AlbumItem)
                        .ToList();

                    for (int i = 0; i < modelList.Count; i++)
                    {
                        SelectDisplayAlbumItemModelList.Add(modelList[i]);
                    }
                    // Counts the clicked item's date so the date head for that date can be updated
                    // after the branches.
                    if (ts != null)
                    {//日头选中
                        if (ts.ContainsKey(model1.DateText))
                        {
                            ts[model1.DateText]++;
                        }
                        else
                        {
                            ts.Add(model1.DateText, 1);
                        }
                    }
                    // Clearing the ListBox selection keeps the selection state only in IsSelected,
                    // so clicking the same item again raises a new selection change.
                    listbox.SelectedIndex = -1;
                }
                else if (listbox.SelectedItems.Count > 1)
                {
                    LogHelper.WriteTraceLog("SelectChanged:Count > 1 Begin");
                    List<GalleryFile> dateHeadFiles = new List<GalleryFile>();
                    // Selecting more than one item at once always switches to multiple mode.
                    MultipleSelectedMode = true;
                    for (var i = 0; i < listbox.SelectedItems.Count; i++)
                    {
                        GalleryFile model = listbox.SelectedItems[i] as GalleryFile;

                        if (model.GalleryItemType == GalleryItemType.AlbumItem)
                        {
                            // For the first selected file, its date head is looked up in
                            // DisplaySource, because a range can begin below a head that is not
                            // itself in the selection.
                            if (i == 0)
                            {
                                var wmodel = DisplaySource.FirstOrDefault(x => x.GalleryItemType == GalleryItemType.DateHead && x.DateText == model.DateText);
                                if (wmodel != null)
                                {
                                    dateHeadFiles.Add(wmodel);

                                }
                            }
                            // Each selected file entry is marked through SelectItem and added to
                            // the list; date heads in the selection are only collected.
                            SelectItem(model, true, false);
                            SelectDisplayAlbumItemModelList.Add(model);


                        }
                        else if (model.GalleryItemType == GalleryItemType.DateHead)
                        {
                            dateHeadFiles.Add(model);
                        }
                       

                    }
                    // Heads inside a range are fully covered, so only the first and last heads are
                    // checked against unselected files of the same date. With heads A, B and C, B
                    // is set to true, while A and C depend on that check; a single head is always
                    // checked.
                    for (int i = 0; i < dateHeadFiles.Count; i++)
                    {
                        if (i == 0 || i == dateHeadFiles.Count - 1)
                        {

                            if (DisplaySource.Any(x => !x.IsSelected && x.DateText == dateHeadFiles[i].DateText && x.GalleryItemType == GalleryItemType.AlbumItem))
                            {
                                dateHeadFiles[i].IsTotalSelected = false;
                            }
                            else
                            {
                                dateHeadFiles[i].IsTotalSelected = true;
                            }

                        }
                        else
                        {
                            dateHeadFiles[i].IsTotalSelected = true;
                        }

                      
                    }
                    LogHelper.WriteTraceLog("SelectChanged:Count > 1 End");
                    // Clears the ListBox selection so the state lives only in IsSelected, as in
                    // the single-click branch.
                    listbox.SelectedIndex = -1;
                }
                LogHelper.WriteTraceLog("ChangeDateSelectedType Begin");
                // Each date counted in ts gets its head's selected type recalculated.
                if (ts != null && ts.Count > 0)
                {
                    foreach (KeyValuePair<int, int> kvp in ts)
                    {
                        ChangeDateSelectedType(kvp.Key);
                    }
                }
                LogHelper.WriteTraceLog("ChangeDateSelectedType End");
                // Runs after every branch that did not return early, so the count and the command
                // state follow the rebuilt list.
                RefreshSelected();
                LogHelper.WriteEndTraceLog(ModuleType.Gallery, UpLogType.BusinessOperate, this.GetType().Name, "SelectChanged");
            }
            catch (Exception ex)
            {
                // Exceptions are written to the BI log and the error log and are not rethrown, so
                // a failed selection change leaves the earlier state in place.
                BiLogManager.Instance.OperateLog(UpLogType.Exception, new Dictionary<string, object> { { "SelectChanged", ex.Message } });
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        private void RefreshSelected()
        {

            try
            {



                // When canRefreshSelected is false, the count text, the mode and the command state
                // are all left untouched.
                if (canRefreshSelected)
                {
                    int selectCount = 0;
                    if (SelectDisplayAlbumItemModelList != null)
                    {
                        // ContainerHead entries are left out of the count; a list holding only
                        // those counts as 0.
                        selectCount = SelectDisplayAlbumItemModelList.Count(item => object.Equals(item.ContinuousType, ContinuousShootingType.ContainerHead) == false);
                    }
                    // Above one, the count is always shown. At 0, multiple mode ends. At exactly
                    // one, the count is shown only in multiple mode, so a plain single click
                    // leaves SelectedCountInfo as it was.
                    if (selectCount > 1)
                    {
                        SelectedCountInfo = selectCount.ToString();
                    }
                    else if (selectCount == 0)
                    {
                        MultipleSelectedMode = false;
                    }
                    else if (selectCount != 0 && MultipleSelectedMode)
                    {
                        SelectedCountInfo = selectCount.ToString();
                    }
                    // The commands stay enabled when the list is not empty even if every item is a
                    // ContainerHead; for example, one ContainerHead gives selectCount 0 and ends
                    // multiple mode, but download and move remain available.
                    if (selectCount > 0 || (SelectDisplayAlbumItemModelList != null && SelectDisplayAlbumItemModelList.Count > 0))
                    {
                        AppManager.Instance.GalleryAlbums.CanDownloadMoveGallery(true);
                    }
                    else
                    {
                        AppManager.Instance.GalleryAlbums.CanDownloadMoveGallery(false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, like in SelectChanged.
                BiLogManager.Instance.OperateLog(UpLogType.Exception, new Dictionary<string, object> { { "RefreshSelected", ex.Message } });
                LogHelper.WriteErrorLog(ex.Message);
            }
        }
    
        #endregion
    }
}
