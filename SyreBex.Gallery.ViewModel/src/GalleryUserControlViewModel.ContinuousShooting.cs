/*
 * Applies server change notifications for gallery files to the view model and keeps burst-shot
 * groups in step. Added records are converted by ModelConvert and tagged by ClassifyContinuous,
 * which registers burst frames by UniqueId in dicContinuous. AddOrDeleteContinuous then recomputes
 * each affected burst group per album through ContinuousChanged. Delete and recover notices are
 * matched against originalSource and passed to DealDeleteOrRecover. Permanent deletes go to
 * RemoveGalleryFile, and modify notices update fields, favorites and album moves. Writes to
 * dicContinuous and the group recomputation over it happen under _continuouslock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using SyreBex.Common.Enum;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Utils.Helpers;
using SyreBex.Common.Mvvm;
using SyreBex.Interface;
using SyreBex.Service;

using System.Collections.Concurrent;
using System.Windows;

using System.Windows.Controls;
using SyreBex.Model.ServiceModel;
using SyreBex.Service.UpDownLoad;
using Newtonsoft.Json;
using FileInfo = SyreBex.Model.ServiceModel.FileInfo;

namespace SyreBex.Gallery.ViewModel
{
    public partial class GalleryUserControlViewModel
    {
        #region WS操作-消息通知

        /// <summary>
        /// 新增回调
        /// </summary>
        /// <param name="tempFiles"></param>
        private void SyncAddItem(IEnumerable<FileInfo> tempFiles, bool isRecycleData = false)
        {
            // The handler catches and logs any exception instead of rethrowing, so a bad
            // notification does not reach the caller; work done before the exception stays
            // applied.
            try
            {
                // A null or empty batch returns before any trace log is written.
                if (null == tempFiles || tempFiles.Count() < 1)
                {
                    return;
                }

                List<GalleryFile> galleryFiles = new List<GalleryFile>();
                LogHelper.WriteBeginTraceLog(ModuleType.Gallery, UpLogType.Gallery_Web, GetType().Name, "SyncAddItem", "tempFilesCount".PairedWith(tempFiles.Count()));
                foreach (FileInfo item in tempFiles)
                {
                    GalleryFile newFile = ModelConvert(item);
                    // Classification must run before AddOrDeleteContinuous, which groups by
                    // ContinuousName and reads group members from dicContinuous; both are filled
                    // in here because saveForDataBase is left false.
                    ClassifyContinuous(newFile);
                    galleryFiles.Add(newFile);
                }

                // Only files whose IsRecycle equals isRecycleData take part in the burst
                // recomputation; the rest of the batch is still sorted and handed on below.
                AddOrDeleteContinuous(galleryFiles, isRecycleData);

                // The batch is ordered newest first by CreateTime before SourceOperationSort
                // receives it.
                var files = (galleryFiles).OrderByDescending(x => x.CreateTime).ToList();
                SourceOperationSort(files);
                LogHelper.WriteEndTraceLog(ModuleType.Gallery, UpLogType.Gallery_Web, GetType().Name, "SyncAddItem");
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.Other_client30103,
                    new Dictionary<string, object>() { { "SyncAddItem", ex.Message } });
                LogHelper.WriteErrorLog(ex.Message);
            }
        }



        /// <summary>
        /// 删除消息识别处理
        /// 离线处理
        /// 修改归属相册 暂定按删除处理
        /// </summary>
        /// <param name="tempFiles"></param>
        private void SyncDeleteItem(IEnumerable<FileInfo> tempFiles)
        {
            try
            {
                if (null == tempFiles || tempFiles.Count() < 1)
                {
                    return;
                }
                LogHelper.WriteBeginTraceLog(ModuleType.Gallery, UpLogType.Gallery_Web, GetType().Name, "SyncDeleteItem", "tempFilesCount".PairedWith(tempFiles.Count()));
                // Only local entries that are online and not already in the recycle bin are
                // deleted. Ids with no such match are ignored, and when nothing matches
                // DealDeleteOrRecover is not called.
                var files = originalSource.Where(x => tempFiles.Any(y => y.uniqueId == x.UniqueId) && !x.IsRecycle
                                                          && x.GalleryState == GalleryState.Online).ToList();
                if (files.Count > 0)
                {
                    LogHelper.WriteTraceLog("SyncDeleteItem:GalleryDelete " + files.Count.ToString());
                    DealDeleteOrRecover(GalleryOperateType.GalleryDelete, files);
                }
                LogHelper.WriteEndTraceLog(ModuleType.Gallery, UpLogType.Gallery_Web, GetType().Name, "SyncDeleteItem");
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.Other_client30103,
                    new Dictionary<string, object>() { { "SyncDeleteItem", ex.Message } });
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// 回收站彻底删除消息处理
        /// </summary>
        /// <param name="tempFiles"></param>
        private void SyncRecycleDeleteItem(IEnumerable<FileInfo> tempFiles)
        {
            try
            {
                if (null == tempFiles || tempFiles.Count() < 1)
                {
                    return;
                }
                LogHelper.WriteBeginTraceLog(ModuleType.Gallery, UpLogType.Gallery_Web, GetType().Name, "SyncRecycleDeleteItem", "tempFilesCount".PairedWith(tempFiles.Count()));
                // No match against originalSource is done here; every uniqueId in the batch is
                // passed on as it arrived.
                RemoveGalleryFile(tempFiles.Select(x => x.uniqueId).ToList());
                LogHelper.WriteEndTraceLog(ModuleType.Gallery, UpLogType.Gallery_Web, GetType().Name, "SyncRecycleDeleteItem");
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.Other_client30103,
                    new Dictionary<string, object>() { { "SyncRecycleDeleteItem", ex.Message } });
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// 修改消息识别处理
        /// 收藏和重命名
        /// </summary>
        /// <param name="tempFiles"></param>
        private void SyncModifyItem(IEnumerable<FileInfo> tempFiles)
        {
            try
            {
                if (null == tempFiles || tempFiles.Count() < 1)
                {
                    return;
                }
                LogHelper.WriteBeginTraceLog(ModuleType.Gallery, UpLogType.Gallery_Web, GetType().Name, "SyncModifyItem", "tempFilesCount".PairedWith(tempFiles.Count()));
                Dictionary<string, List<GalleryFile>> syncMoved = new Dictionary<string, List<GalleryFile>>();
                foreach (FileInfo item in tempFiles)
                {
                    // FirstOrDefault returns null for an id that is not held locally. Such an
                    // entry is skipped so the rest of the batch is still applied.
                    GalleryFile file = originalSource.FirstOrDefault(x => Object.Equals(x.UniqueId, item.uniqueId));
                    if (file == null)
                    {
                        continue;
                    }

                    // The LCD and thumbnail file ids are overwritten on every notice, even when
                    // they are unchanged.
                    file.LcdFileId = item.lcdFileId;
                    file.ThumbFileId = item.thumbFileId;

                    // SetFavorite runs only when the favorite state differs, so a repeated notice
                    // with the same value does nothing.
                    if (!Object.Equals(item.favorite, file.IsFavorite))
                    {
                        LogHelper.WriteTraceLog("SyncModifyItem:SetFavorite");
                        SetFavorite(file, item.favorite);
                    }

                    if (!Object.Equals(item.fileName, file.FileName))
                    {
                        file.FileName = item.fileName;
                    }

                    if (item.expand != null)
                    {
                        if (item.expand.ContainsKey("rotate"))
                        {
                            // DealRotate gets the current file.Expand before the assignment below
                            // replaces it, so it sees both the old and the new expand data. Moving
                            // that assignment above this call would hand it the new value twice.
                            DownloadThumbnailHelper.DealRotate(file, file.Expand, item.expand);
                        }
                    }

                    // An expand map with no keys leaves the stored Expand as it was; a non-empty
                    // one replaces it entirely with its JSON form.
                    if (item.expand != null && item.expand.Keys.Count > 0)
                    {
                        file.Expand = JsonConvert.SerializeObject(item.expand);
                    }

                    // Album changes are grouped by target album id so that each target gets one
                    // MoveGalleryFiles call after the loop. For example, three files moving to
                    // album A and one to album B give two calls.
                    if (!Object.Equals(item.albumId, file.AlbumId))
                    {
                        if (!syncMoved.ContainsKey(item.albumId))
                        {
                            syncMoved.Add(item.albumId, new List<GalleryFile>()
                            {
                                file,
                            });
                        }
                        else
                        {
                            syncMoved[item.albumId].Add(file);
                        }
                    }
                }
                // Moves run only after every file in the batch has had its other fields updated.
                foreach (var keyValuePair in syncMoved)
                {
                    LogHelper.WriteTraceLog("SyncModifyItem:MoveGalleryFiles");
                    MoveGalleryFiles(keyValuePair.Key, keyValuePair.Value);
                }
                LogHelper.WriteEndTraceLog(ModuleType.Gallery, UpLogType.Gallery_Web, GetType().Name, "SyncModifyItem");
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.Other_client30103,
                    new Dictionary<string, object>() { { "SyncModifyItem", ex.Message } });
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// 恢复文件消息处理
        /// </summary>
        /// <param name="tempFiles"></param>
        private void SyncRecoverItem(IEnumerable<FileInfo> tempFiles)
        {
            try
            {
                if (null == tempFiles || tempFiles.Count() < 1)
                {
                    return;
                }
                // Mirrors SyncDeleteItem: only online local entries that are currently in the
                // recycle bin are recovered.
                List<GalleryFile> galleryFiles = originalSource.Where(
                                x => tempFiles.Any((y => y.uniqueId == x.UniqueId))
                                        && x.IsRecycle
                                        && x.GalleryState == GalleryState.Online).ToList();
                if (null == galleryFiles || galleryFiles.Count() < 1)
                {
                    return;
                }

                // The logged count is the number of matched local files, not the size of the
                // notice batch.
                LogHelper.WriteBeginTraceLog(ModuleType.Gallery, UpLogType.Gallery_Web, GetType().Name, "SyncRecoverItem", "tempFilesCount".PairedWith(galleryFiles.Count));
                if (galleryFiles.Count > 0)
                {
                    LogHelper.WriteTraceLog("SyncRecoverItem:Recover count {0}", galleryFiles.Count);
                    DealDeleteOrRecover(GalleryOperateType.Recover, galleryFiles);
                }
                LogHelper.WriteEndTraceLog(ModuleType.Gallery, UpLogType.Gallery_Web, GetType().Name, "SyncRecoverItem");
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.Other_client30103,
                    new Dictionary<string, object>() { { "SyncRecoverItem", ex.Message } });
                LogHelper.WriteErrorLog(ex.Message);
            }
        }


        /// <summary>
        /// FileInfo转换为GalleryFile格式
        /// </summary>
        /// <param name="item">需要转换的数据</param>
        /// <returns></returns>
        private GalleryFile ModelConvert(FileInfo item)
        {
            LogHelper.WriteTraceLog("FileInfo to GalleryFile,uniqueid is {0}", item.uniqueId);

            FileType temptype;
            // Enum.TryParse accepts a member name, case-sensitive, or a numeric string. Any other
            // text, including null or empty, falls back to Photo.
            FileType fileType = Enum.TryParse(item.fileType, out temptype)
                ? temptype
                : FileType.Photo;
            // AlbumId and ServerAlbumId both start as the server's albumId, and the state is
            // Online because the record came from the server. A null expand stays null; otherwise
            // it is stored as JSON and also passed with createTime to GetFirstUpdateTime.
            GalleryFile galleryFile = new GalleryFile()
            {
                FileId = item.fileId,
                UniqueId = item.uniqueId,
                CreateTime = item.createTime,
                SavedFileType = fileType,
                IsFavorite = item.favorite,
                GalleryState = GalleryState.Online,
                RecycleAlbumId = item.recycleAlbumId,
                AlbumId = item.albumId,
                ServerAlbumId = item.albumId,
                FileName = item.fileName,
                RecycleTime = item.recycletime,
                VideoThumbId = item.videoThumbId,
                Size = item.size,
                Hash = item.hash,
                LcdFileId = item.lcdFileId,
                ThumbFileId = item.thumbFileId,
                Expand = item.expand == null ? null : JsonConvert.SerializeObject(item.expand),
                FirstUpdateTime = ConvertHelper.GetFirstUpdateTime(item.expand, item.createTime),
                Sdsmtime = Convert.ToDateTime(item.sdsmtime)
            };

            return galleryFile;
        }
        /// <summary>
        /// 获取连拍图片的连拍基本信息
        /// </summary>
        /// <param name="uniqueId"></param>
        /// <returns></returns>
        public GalleryFile GetContinuous(string uniqueId)
        {
            // Returns null when uniqueId has not been registered by ClassifyContinuous.
            GalleryFile file = null;
            if (dicContinuous.ContainsKey(uniqueId))
            {
                file = dicContinuous[uniqueId];
            }
            return file;
        }

        /// <summary>
        /// 文件分类到连拍文件列表  包括_COVER图片
        /// </summary>
        /// <param name="galleryFile"></param>
        /// <param name="saveForDataBase"></param>
        /// <returns></returns>
        public bool ClassifyContinuous(GalleryFile galleryFile, bool saveForDataBase = false)
        {
            bool isContinuous = false;
            try
            {

                LogHelper.WriteDebugLog(ModuleType.Gallery, UpLogType.Gallery_ThumbnailOperate, GetType().Name, "ClassifyContinuous", "UniqueId".PairedWith(galleryFile?.UniqueId));

                // A file with a null or empty name is never classified, and the method returns
                // false.
                if (!string.IsNullOrEmpty(galleryFile.FileName))
                {
                    if (Regex.IsMatch(galleryFile.FileName, REGEX_BURST) || Regex.IsMatch(galleryFile.FileName, REGEX_BURST_COVER))
                    {
                        LogHelper.WriteDebugLog("ClassifyContinuous:" + galleryFile?.FileName);
                        // Regex.Split keeps captured groups, so "IMG_1_BURST001_COVER.jpg" yields
                        // ["IMG_1", "_BURST", "001", "_COVER.jpg"] and the group name becomes
                        // "IMG_1". Split always returns at least one element, so the check below
                        // always passes. A name with no "_BURST" plus three digits keeps its whole
                        // text as ContinuousName.
                        string[] sArray = Regex.Split(galleryFile.FileName, "(_BURST)(\\d{3})");
                        if (sArray.Count() > 0)
                        {
                            galleryFile.ContinuousName = sArray[0];
                        }
                        // "_COVER" anywhere in the name marks the cover frame, which stores its
                        // own UniqueId as CoverUniqueId. Other frames become BURST and get no
                        // CoverUniqueId here.
                        if (galleryFile.FileName.Contains("_COVER"))
                        {
                            galleryFile.CoverUniqueId = galleryFile.UniqueId;
                            galleryFile.ContinuousType = ContinuousShootingType.BURST_COVER;
                            isContinuous = true;
                        }
                        else
                        {
                            galleryFile.ContinuousType = ContinuousShootingType.BURST;
                            isContinuous = true;
                        }
                        // With saveForDataBase true, only the fields on galleryFile are set and
                        // the dictionary is untouched. Classifying an already known UniqueId again
                        // replaces the stored object with the new one.
                        if (!saveForDataBase)
                        {
                            lock (_continuouslock)
                            {
                                if (!dicContinuous.ContainsKey(galleryFile.UniqueId))
                                {
                                    dicContinuous.Add(galleryFile.UniqueId, galleryFile);
                                }
                                else
                                {
                                    dicContinuous[galleryFile.UniqueId] = galleryFile;
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {

                // A null galleryFile throws NullReferenceException at galleryFile.FileName. That
                // exception is caught here, so the method returns false.
                BiLogManager.Instance.OperateLog(UpLogType.Gallery_ThumbnailLoadError,
                    new Dictionary<string, object>() { { "ClassifyContinuous", ex.Message } });
                LogHelper.WriteErrorLog(ex.Message);
            }
            return isContinuous;
        }



        /// <summary>
        /// 删除文件从连拍文件列表
        /// </summary>
        /// <param name="galleryFiles"></param>
        /// <param name="isrecycle"></param>
        /// <returns></returns>
        private List<GalleryFile> AddOrDeleteContinuous(List<GalleryFile> galleryFiles, bool isrecycle = false, bool writeDB = true)
        {
            LogHelper.WriteDebugLog(ModuleType.Gallery, UpLogType.Gallery_ThumbnailOperate, GetType().Name, "AddOrDeleteContinuous", "galleryFiles".PairedWith(galleryFiles.Count), "isrecycle".PairedWith(isrecycle), "writeDB".PairedWith(writeDB));
            // The batch is filtered by recycle state and then grouped by album. It only decides
            // which groups to recompute, because the members themselves are read from
            // dicContinuous below.
            var albumClassFiles = galleryFiles.Where(x => Object.Equals(x.IsRecycle, isrecycle))
                                              .OrderBy(x => x.FileName).ThenBy(x => x.CreateTime).GroupBy(x => x.AlbumId).ToList();
            List<GalleryFile> updateFiles = new List<GalleryFile>();
            lock (_continuouslock)
            {

                foreach (var albumfiles in albumClassFiles)
                {
                    foreach (var name in albumfiles.GroupBy(x => x.ContinuousName).ToList())
                    {

                        // Group members share album, continuous name and recycle state, so
                        // earlier-arrived frames are included with the new ones. Sorting by
                        // FileName orders frames of one prefix by their three-digit number, and
                        // CreateTime breaks ties.
                        var originfiles = dicContinuous.Values.Where(x => x.AlbumId.Equals(albumfiles.Key) && x.ContinuousName.Equals(name.Key) && Object.Equals(x.IsRecycle, isrecycle)).OrderBy(x => x.FileName).ThenBy(x => x.CreateTime).ToList();

                        updateFiles.AddRange(ContinuousChanged(originfiles, writeDB));
                    }

                }
            }

            // Files from the incoming batch are dropped, leaving only other files returned by
            // ContinuousChanged. After each RemoveAt, i steps back so the element shifted into
            // that slot is checked: with [A,B,C] and B in the batch, C is checked next at index 1.
            for (int i = 0; i < updateFiles.Count; i++)
            {
                if (galleryFiles.Contains(updateFiles[i]))
                {
                    updateFiles.RemoveAt(i);
                    i--;
                }
            }
            return updateFiles;
        }

        /// <summary>
        /// For each burst name, it takes the matching frames from all albums and splits them by
        /// album. The non-recycled frames left in originalbumid and those in targetalbumid are
        /// passed to ContinuousChanged separately with writeDB true, so both groups are recomputed;
        /// the returned lists are not kept.
        /// </summary>
        private void MovedContinuous(List<string> continuousname, string originalbumid, string targetalbumid)
        {
            LogHelper.WriteTraceLog(ModuleType.Gallery, UpLogType.Gallery_ThumbnailOperate, GetType().Name, "MovedContinuous", "continuousname".PairedWith(continuousname.Count), "originalbumid".PairedWith(originalbumid), "targetalbumid".PairedWith(targetalbumid));
            // With no registered burst frames there is no group to recompute, so nothing runs and
            // the lock is not taken.
            if (dicContinuous != null && dicContinuous.Count > 0)
            {
                lock (_continuouslock)
                {
                    foreach (var name in continuousname)
                    {
                        var originfiles = dicContinuous.Values.Where(x => x.ContinuousName.Equals(name)).OrderBy(x => x.FileName).ThenBy(x => x.CreateTime).ToList();

                        var files = originfiles.Where(x => x.AlbumId.Equals(originalbumid) && !x.IsRecycle);
                        // files is a lazy query, so it is evaluated inside ContinuousChanged while
                        // _continuouslock is still held.
                        ContinuousChanged(files, true);
                        files = originfiles.Where(x => x.AlbumId.Equals(targetalbumid) && !x.IsRecycle);
                        ContinuousChanged(files, true);
                    }
                }
            }

        }
        #endregion WS操作-消息通知
    }
}
