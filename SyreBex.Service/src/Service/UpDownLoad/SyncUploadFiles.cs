/*
 * Runs one upload pass over gallery files on the calling thread. UploadFiles fills a locked FIFO
 * queue, takes files one at a time as the current file and hands each to UploadFile, which applies
 * skip and stop rules before uploading through a CloudPhotoUpLoadHelper. Other threads may add
 * files, remove queued ones or stop the pass. All of them share the queue, the current file and
 * the running helper under one lock, and StopUpload reaches a running upload through the helper's
 * IsStop. After a successful upload the SQLite row is re-keyed from the local id to the cloud id
 * and the cached thumbnail is copied before UploadSuccess is raised.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service.UpDownLoad
{
    /// <summary>
    /// 图库文件上传（同步的上传阶段）。UploadFiles uploads the gallery files that have no FileId yet,
    /// one after another, through CloudPhotoUpLoadHelper; files added meanwhile with AddUploadFiles
    /// join the same pass. An uploaded file takes the cloud's UniqueId (its local id stays in Guid)
    /// and its row is updated.
    /// </summary>
    public class SyncUploadFiles
    {
        /// <summary>
        /// Free space the thumbnail cache needs before another file is uploaded.
        /// </summary>
        private const long CacheLimit = 200L * 1024 * 1024;

        /// <summary>
        /// The WHERE clause finds the row by its old local id while SET writes the cloud id into
        /// UniqueId. The local id must therefore be captured before the file object is changed.
        /// </summary>
        private const string UpdateUploadedSql = "UPDATE GalleryFile SET UniqueId = @NewUniqueId, FileId = @FileId, GalleryState = @GalleryState, " +
            "ServerAlbumId = @ServerAlbumId, FileName = @FileName WHERE UniqueId = @UniqueId";

        /// <summary>
        /// Guards _queue, _current and _helper, and also AddFiles while files are added to it or it
        /// is replaced.
        /// </summary>
        private readonly object _locker = new object();
        private readonly List<GalleryFile> _queue = new List<GalleryFile>();
        /// <summary>
        /// The file taken from the queue and not yet finished. UploadCount counts it and
        /// CanDeleteFiles refuses to remove it.
        /// </summary>
        private GalleryFile _current;
        /// <summary>
        /// Non-null only while a helper upload runs, so that StopUpload can flag the running
        /// upload.
        /// </summary>
        private CloudPhotoUpLoadHelper _helper;
        /// <summary>
        /// Volatile so that a stop set on another thread is seen by the loop, and by the failure
        /// check in UploadFile, without taking the lock.
        /// </summary>
        private volatile bool _isStop;

        private SyncUploadFiles()
        {
        }

        /// <summary>
        /// The only instance, since the constructor is private.
        /// </summary>
        public static SyncUploadFiles Instance { get; } = new SyncUploadFiles();

        #region 状态

        /// <summary>
        /// 正在上传
        /// </summary>
        public bool UploadStatus { get; set; }

        /// <summary>
        /// 剩余上传数（含正在上传的文件）
        /// </summary>
        public int UploadCount
        {
            get
            {
                lock (_locker)
                {
                    // Example: three queued files while one file is uploading gives 4.
                    return _queue.Count + (_current != null ? 1 : 0);
                }
            }
        }

        /// <summary>
        /// 云空间足够；false stops the pass.
        /// </summary>
        public bool HasEnoughSpace { get; set; } = true;

        /// <summary>
        /// 本地缓存盘空间足够
        /// </summary>
        public bool DiskSpaceEnough { get; set; } = true;

        /// <summary>
        /// 本轮上传中通过AddUploadFiles加入的文件
        /// </summary>
        public List<GalleryFile> AddFiles { get; private set; } = new List<GalleryFile>();

        #endregion

        #region 事件

        /// <summary>
        /// 上传完成：(文件, 需要删除本地记录)。needDelete is true when the local file is gone and
        /// can never be uploaded.
        /// </summary>
        public event Action<GalleryFile, bool> UploadSuccess;

        /// <summary>
        /// 上传前检查同名的回收失败文件；the handler renames the file (ChangeName) and answers true.
        /// </summary>
        public event Func<GalleryFile, bool> CheckExistFile;

        /// <summary>
        /// 文件仍在图库中；a file the gallery no longer has is skipped.
        /// </summary>
        public event Func<string, bool> HasThisFile;

        /// <summary>
        /// 相册已同步到云端；files of an album not yet created in the cloud wait for a later pass.
        /// </summary>
        public event Func<string, bool> AlbumHasSync;

        /// <summary>
        /// 缓存盘空间不足提示
        /// </summary>
        public event Func<bool> ClearDisk;

        #endregion

        /// <summary>
        /// 上传文件（阻塞至本轮结束）
        /// </summary>
        public void UploadFiles(List<GalleryFile> files)
        {
            // Resets the queue and AddFiles under the lock. Files that AddUploadFiles put into the
            // queue before this call are dropped by the Clear.
            lock (_locker)
            {
                _isStop = false;
                _queue.Clear();
                // Null entries are filtered out, so UploadFile never receives null.
                _queue.AddRange(files.Where(x => x != null));
                AddFiles = new List<GalleryFile>();
            }
            UploadStatus = true;
            try
            {
                while (true)
                {
                    GalleryFile file;
                    lock (_locker)
                    {
                        // The queue is checked again on every turn, so files added meanwhile by
                        // AddUploadFiles are uploaded in this same pass, in the order they were
                        // added.
                        if (_isStop || _queue.Count == 0)
                        {
                            break;
                        }
                        file = _queue[0];
                        _queue.RemoveAt(0);
                        _current = file;
                    }
                    // A false result ends the pass at once. The remaining files are cleared in
                    // finally and wait for another UploadFiles call.
                    if (!UploadFile(file))
                    {
                        break;
                    }
                    lock (_locker)
                    {
                        _current = null;
                    }
                }
            }
            finally
            {
                // Runs even if UploadFile throws, so _current, the queue and UploadStatus never
                // stay in the uploading state.
                lock (_locker)
                {
                    _current = null;
                    _queue.Clear();
                }
                UploadStatus = false;
            }
        }

        /// <summary>
        /// 上传中加入文件（已在队列中的不重复加入）
        /// </summary>
        public void AddUploadFiles(List<GalleryFile> files)
        {
            lock (_locker)
            {
                foreach (GalleryFile file in files)
                {
                    // Removes duplicates by UniqueId, checking both the queue and the current
                    // file. A file listed twice in the argument is added only once, because its
                    // first copy is already queued when the second is checked.
                    if (file != null && !_queue.Any(x => x.UniqueId == file.UniqueId) && (_current == null || _current.UniqueId != file.UniqueId))
                    {
                        _queue.Add(file);
                        AddFiles.Add(file);
                    }
                }
            }
        }

        /// <summary>
        /// 停止上传（正在上传的文件被中止）
        /// </summary>
        public void StopUpload()
        {
            // Set before taking the lock, so the loop sees the stop even while StopUpload is still
            // waiting for the lock.
            _isStop = true;
            lock (_locker)
            {
                _queue.Clear();
                if (_helper != null)
                {
                    // Flags the running helper. A helper created after this point picks up _isStop
                    // when it is constructed.
                    _helper.IsStop = true;
                }
            }
            // Cleared at once. UploadFiles clears it again when its loop exits.
            UploadStatus = false;
        }

        /// <summary>
        /// 删除未上传的文件：true when it was taken out of the queue (or was not in it); false while
        /// it is being uploaded.
        /// </summary>
        public bool CanDeleteFiles(GalleryFile file)
        {
            lock (_locker)
            {
                // Only the file being uploaded is refused; a queued or unknown file can always be
                // deleted.
                if (_current != null && _current.UniqueId == file.UniqueId)
                {
                    return false;
                }
                // Removes every queued entry with that UniqueId and returns true even when none
                // matched.
                _queue.RemoveAll(x => x.UniqueId == file.UniqueId);
                return true;
            }
        }

        /// <summary>
        /// 重命名："a.jpg" -> "a(1).jpg"
        /// </summary>
        public string ChangeName(string fileName)
        {
            return FileHelper.RenameFileName(fileName);
        }

        /// <summary>
        /// Uploads one file; false when the pass has to end (stopped, no space).
        /// </summary>
        private bool UploadFile(GalleryFile file)
        {
            // Files that already have a FileId, or that HasThisFile reports as gone, are passed
            // over without ending the pass. With no HasThisFile handler, every file counts as
            // present.
            if (!string.IsNullOrEmpty(file.FileId) || (HasThisFile != null && !HasThisFile(file.UniqueId)))
            {
                return true;
            }
            // The file is not put back in the queue. It keeps no FileId, so a later pass picks it
            // up.
            if (AlbumHasSync != null && !AlbumHasSync(file.AlbumId))
            {
                LogHelper.WriteSyncLog("Album Not Sync,Upload Later:" + file.AlbumId);
                return true;
            }
            if (string.IsNullOrEmpty(file.LocalPath) || !File.Exists(file.LocalPath))
            {
                LogHelper.WriteSyncLog("Upload File Not Exist:" + file.UniqueId);
                // needDelete true tells the handler the record can be removed, because there is
                // nothing left to upload.
                UploadSuccess?.Invoke(file, true);
                return true;
            }
            // Cloud space is checked only after the skip rules, so skipped files never end the
            // pass for lack of space.
            if (!HasEnoughSpace)
            {
                return false;
            }
            // With less than 200 MB free in the thumbnail cache, the flag is cleared, ClearDisk is
            // raised and the pass ends. The handler's return value is not used.
            if (!CacheSpaceEnough())
            {
                DiskSpaceEnough = false;
                ClearDisk?.Invoke();
                return false;
            }
            // Runs before fileInfo is built, so a name changed by the handler is the one that gets
            // uploaded. Its return value is not used.
            CheckExistFile?.Invoke(file);

            // Expand is stored as JSON text and parsed into a string dictionary; empty text gives
            // null.
            CloudFileInfo fileInfo = new CloudFileInfo
            {
                fileName = file.FileName,
                createTime = file.CreateTime,
                albumId = file.AlbumId,
                hash = file.Hash,
                size = file.Size,
                fileType = ((int)file.SavedFileType).ToString(),
                expand = string.IsNullOrEmpty(file.Expand) ? null : JsonConvert.DeserializeObject<Dictionary<string, string>>(file.Expand),
            };
            lock (_locker)
            {
                // Created under the lock with the current stop flag, so a stop that arrives
                // between the loop's check and this point still reaches the upload.
                _helper = new CloudPhotoUpLoadHelper { IsStop = _isStop };
            }
            TaskException exception;
            CreateFileResponse created = _helper.UploadFile(file.LocalPath, fileInfo, out exception);
            // Cleared as soon as the upload returns, so StopUpload never flags a finished helper.
            lock (_locker)
            {
                _helper = null;
            }
            if (created == null)
            {
                LogHelper.WriteSyncLog("Upload File Failed:" + file.UniqueId + " " + exception);
                // A failed upload ends the pass only if it was stopped. Otherwise the next file is
                // tried, and this one keeps no FileId.
                return !_isStop;
            }

            // Saved before UniqueId is replaced, because SaveUploaded needs it for the WHERE
            // clause and for the old thumbnail name.
            string localId = file.UniqueId;
            // FileId is taken from fileInfo after the upload returns, while UniqueId and the name
            // come from the create response.
            file.FileId = fileInfo.fileId;
            file.UniqueId = created.uniqueId;
            file.ServerAlbumId = file.AlbumId;
            file.GalleryState = GalleryState.Sync;
            // The server's name replaces the local one only when it is non-empty.
            if (!string.IsNullOrEmpty(created.fileName))
            {
                file.FileName = created.fileName;
            }
            // The row is saved before UploadSuccess is raised, so handlers see the stored state.
            SaveUploaded(file, localId);
            UploadSuccess?.Invoke(file, false);
            return true;
        }

        /// <summary>
        /// Moves the row (and the cached thumbnail) from the local id to the cloud's.
        /// </summary>
        private static void SaveUploaded(GalleryFile file, string localId)
        {
            try
            {
                // Wait blocks until the update finishes. If it fails, the failure is logged and
                // the in-memory file keeps its new ids anyway.
                SQLiteDBHelper.Instance.ExecuteUpdateAsync(UpdateUploadedSql, new[]
                {
                    new SQLiteParameter("@NewUniqueId", DbType.String) { Value = file.UniqueId },
                    new SQLiteParameter("@FileId", DbType.String) { Value = file.FileId },
                    new SQLiteParameter("@GalleryState", DbType.Int32) { Value = (int)file.GalleryState },
                    new SQLiteParameter("@ServerAlbumId", DbType.String) { Value = (object)file.ServerAlbumId ?? DBNull.Value },
                    new SQLiteParameter("@FileName", DbType.String) { Value = (object)file.FileName ?? DBNull.Value },
                    new SQLiteParameter("@UniqueId", DbType.String) { Value = localId },
                }).Wait();
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[SyncUploadFiles]" + ex.Message);
            }
            try
            {
                // Thumbnails are cached under the file's UniqueId. The file is copied, overwriting
                // any file at the new name, and the old one is left in place.
                string thumbnail = ShareData.CacheThumbNailFolder + localId;
                if (File.Exists(thumbnail))
                {
                    File.Copy(thumbnail, ShareData.CacheThumbNailFolder + file.UniqueId, true);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[SyncUploadFiles]" + ex.Message);
            }
        }

        private static bool CacheSpaceEnough()
        {
            try
            {
                return OSHelper.HasEnoughSpace(ShareData.CacheThumbNailFolder, CacheLimit);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[SyncUploadFiles]" + ex.Message);
                // A failure to read the free space counts as "enough", so the upload goes on.
                return true;
            }
        }
    }
}
