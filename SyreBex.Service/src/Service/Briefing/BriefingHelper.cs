/*
 * Reconciles the local gallery database with the cloud's briefing lists. A briefing starts from a
 * push command, a retry timer or a direct call to BeginBriefing. BriefingFullUpdate first gets the
 * local files and sorts them by UniqueId. It then pages through two cloud listings, the default
 * albums and then "default-album-3", using a server cursor. DetailedProcessing binary-searches
 * each cloud entry against the sorted local list to find files that are new or changed, fetches
 * their details in pages of 100 with retries, and writes them to SQLite. Local files that neither
 * listing reported, apart from purely local ones, are deleted. Blocked background briefings are
 * queued in pauseTypes and retried after ten seconds.
 */
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Global.Enums;
using SyreBex.Model.ServiceModel.CloudPhoto;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Service;
using SyreBex.Service.Sync;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;

namespace SyreBex.Service.Briefing
{
    /// <summary>
    /// Process-wide coordinator for briefing runs, reached through Instance; IsExecuting is the
    /// shared flag that keeps runs from overlapping.
    /// </summary>
    public class BriefingHelper
    {
        /// <summary>
        /// Lazily created singleton with double-checked locking: the outer null test skips the lock
        /// once the instance exists, and the inner test stops two threads that both passed the
        /// outer test from each building one.
        /// </summary>
        private static readonly object instanceLock = new object();
        private static BriefingHelper instance = null;
        public static BriefingHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (instanceLock)
                    {
                        if (instance == null)
                        {
                            instance = new BriefingHelper();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Raised after added or modified cloud files are written to the database; the int is 0 for
        /// newly added files and 1 for modified ones.
        /// </summary>
        public event System.Action<List<Model.ServiceModel.FileInfo>, int> UpdataLocalFiles;

        /// <summary>
        /// Raised once for each local file the cloud no longer lists, before the batch delete of
        /// their rows.
        /// </summary>
        public event Action<GalleryFile> DeleteFile;

        /// <summary>
        /// True only while BriefingFullUpdate runs; BeginBriefing reads it to reject a second
        /// concurrent run with InExecute.
        /// </summary>
        public bool IsExecuting { get; private set; }

        /// <summary>
        /// Holds briefing types that were blocked by a sync or a first full download; adding an
        /// item fires PauseTypes_CollectionChanged, which schedules the retry.
        /// </summary>
        private ObservableCollection<BriefingType> pauseTypes = new ObservableCollection<BriefingType>();

        /// <summary>
        /// Defaults that Init replaces with values from ShareData.PcclientProperties, and with a
        /// random draw for discrete_Time; this class only hands them out through the getters.
        /// </summary>
        private int intervals = 7;
        private int discrete_Time = 1440;
        private int minNum = 50;

        /// <summary>
        /// Private so that Instance is the only way to build the object; Init runs here once,
        /// during the first access to Instance.
        /// </summary>
        private BriefingHelper()
        {
            Init();
        }
        /// <summary>
        /// Wires the push and retry handlers and loads the settings. The random time is drawn with
        /// Random.Next, which returns a value from 0 up to but excluding its bound. The bound is
        /// the "DiscreteTime" value from the setting file's "Setting" section when it parses as an
        /// int, and otherwise the 1440 default.
        /// </summary>
        public void Init()
        {
            // Push messages reach GetPush, which starts a background briefing only for command
            // "103".
            PushProxy.PushProxyService.GetInstance().PushMsgEvent += GetPush;
            // Subscribing here means every pauseTypes.Add in BeginBriefing turns into a delayed
            // retry.
            pauseTypes.CollectionChanged += PauseTypes_CollectionChanged;
            this.intervals = ShareData.PcclientProperties.Intervals;
            this.minNum = ShareData.PcclientProperties.MinNum;
            LogHelper.WriteSyncLog("[Briefing]Briefing intervals " + this.intervals.ToString());
            LogHelper.WriteSyncLog("[Briefing]Briefing MinNum " + this.minNum.ToString());
            Random rd = new Random();
            // Example: a setting of 600 gives a random time in the range 0 to 599, and the method
            // returns before the fallback below.
            if (int.TryParse(new IniFileHelper(FileHelper.SettingPath).IniReadValue("Setting", "DiscreteTime"), out int t))
            {
                this.discrete_Time = rd.Next(t);
                LogHelper.WriteSyncLog("[Briefing]Briefing Random Time " + this.discrete_Time.ToString());
                return;
            }
            // Fallback path: the log line records the 1440 default, and the random draw from that
            // default comes after the log.
            LogHelper.WriteSyncLog("[Briefing]Briefing Random Time " + this.discrete_Time.ToString());
            this.discrete_Time = rd.Next(discrete_Time);
        }


        /// <summary>
        /// Handles push messages: command "103" starts a BackGround briefing on its own thread so
        /// that the push callback does not wait for the whole reconciliation.
        /// </summary>
        private void GetPush(object data)
        {
            if ((data as PushProxy.PushToClientParameter).Cmd.Equals("103"))
            {
                // A background thread does not keep the process alive, so a briefing in progress
                // does not block the application from exiting.
                new Thread(() =>
                {
                    BeginBriefing(BriefingType.BackGround);

                })
                {
                    IsBackground = true
                }.Start();
            }
        }

        /// <summary>
        /// Reacts only to Add actions, so the Remove inside the retry thread does not schedule
        /// anything. Each added type gets its own thread, which waits ten seconds, removes the type
        /// and calls BeginBriefing again. If the run is still blocked, BeginBriefing adds the type
        /// back, so a BackGround briefing keeps retrying about every ten seconds until it can run.
        /// </summary>
        private void PauseTypes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (object item in e.NewItems)
                {
                    new Thread(() =>
                    {
                        Thread.Sleep(10 * 1000);
                        // The item is taken out before the retry so that BeginBriefing can add it
                        // again if it is still blocked; removing it afterwards would delete the
                        // newly queued entry.
                        pauseTypes.Remove((BriefingType)item);
                        BeginBriefing((BriefingType)item);
                    })
                    {
                        IsBackground = true
                    }.Start();

                }
            }
        }

        /// <summary>
        /// Returns the interval value read from ShareData.PcclientProperties in Init, or 7 if Init
        /// did not replace it.
        /// </summary>
        public int GetIntervals()
        {
            return intervals;
        }

        /// <summary>
        /// Returns the random value chosen once in Init; it stays the same for the life of the
        /// singleton.
        /// </summary>
        public int GetRandomTime()
        {
            return discrete_Time;
        }

        public int GetMinNum()
        {
            return minNum;
        }



        #region Briefing
        /// <summary>
        /// Runs one full briefing, or explains why it did not. A run already in progress gives
        /// InExecute. A sync in progress gives IsSyncing, unless the type is OpenEngine. A
        /// BackGround run during the first full download gives IsAllDowning. Only BackGround
        /// requests are queued for a retry. After a successful run a BriefingFinishSync is started;
        /// a failure only logs.
        /// </summary>
        public BriefingResult BeginBriefing(BriefingType type)
        {
            // This guard does not make the run atomic: two threads that both read false here
            // before either sets the flag can both go on.
            if (IsExecuting)
            {
                LogHelper.WriteSyncLog("[Briefing]Is Briefing Now");
                return BriefingResult.InExecute;
            }
            // OpenEngine briefings skip the sync check. Other types are refused while SyncHelper
            // reports a sync, but only BackGround is queued for the automatic retry.
            if (SyncHelper.IsSyncing && type != BriefingType.OpenEngine)
            {
                LogHelper.WriteSyncLog("[Briefing]Is Syncing Now");
                if (type == BriefingType.BackGround)
                {
                    pauseTypes.Add(type);
                }
                return BriefingResult.IsSyncing;
            }
            // Only BackGround briefings wait for the first full download; Cycle, OpenEngine and
            // any other type run through it.
            if (type == BriefingType.BackGround && ShareData.IsFirstDown)
            {
                LogHelper.WriteSyncLog("[Briefing]Is AllDown Now");
                pauseTypes.Add(type);
                return BriefingResult.IsAllDowning;
            }
            LogHelper.WriteSyncLog("[Briefing]-------Begin Briefing By " + type.ToString() + "----------");
            BiLogManager.Instance.OperateLog(UpLogType.BriefingResult, "0", "Begin Briefing");
            // The flag is set just before the work and cleared right after. BriefingFullUpdate
            // catches its own exceptions and returns false, so the flag is reset even when a run
            // fails.
            IsExecuting = true;
            // Cycle briefings pass 1, which selects the V2 album-group interface and sends
            // usescenario 1 in GetCloudBriefing; every other type passes 0.
            int cycle = type == BriefingType.Cycle ? 1 : 0;
            bool result = BriefingFullUpdate(cycle);
            IsExecuting = false;
            if (!result)
            {
                LogHelper.WriteSyncLog("[Briefing]Briefing Failed!");
            }
            LogHelper.WriteSyncLog("[Briefing]-----------Briefing End-------------");
            BiLogManager.Instance.OperateLog(UpLogType.BriefingResult, "0", "Briefing End");
            // The follow-up sync is started only after the flag is cleared and only on success, so
            // a failed or partial briefing does not trigger it.
            if (result)
            {
                SyncHelper.Sync(SyncType.BriefingFinishSync);
            }
            return result ? BriefingResult.BriefingSuccess : BriefingResult.BriefingFailed;
        }

        #region 更新
        /// <summary>
        /// Returns true only when the local list loaded, every cloud page was fetched, and each
        /// page's detail requests finished without leftover failures. Any false result returns
        /// before the delete step and before SetLocalFileVersion, so a failed run removes no local
        /// rows and does not stamp the briefing time. Exceptions are logged and reported to
        /// BiLogManager, and the method returns false.
        /// </summary>
        private bool BriefingFullUpdate(int isCycle)
        {
            try
            {
                List<GalleryFile> localFiles = GetLocalFile();
                if (localFiles == null)
                    return false;
                // Sorting by UniqueId is what makes BinarySearch in DetailedProcessing valid.
                // OrderBy's default string comparer and string.CompareTo in BinarySearch use the
                // same ordering.
                List<GalleryFile> localFileOrdered = localFiles.OrderBy(m => m.UniqueId).ToList();
                // Starts as every local file; each UniqueId reported by the cloud in either pass
                // is removed, so the files left over are those the cloud no longer lists.
                List<GalleryFile> missFiles = localFileOrdered.ToList();
                string cursor = null;
                LogHelper.WriteSyncLog("[Briefing]Begin Defalut Album Briefing");
                BiLogManager.Instance.OperateLog(UpLogType.BriefingResult, "0", "Begin Defalut Album Briefing");
                // Pages until the server returns a null cursor. The first pass leaves cursor null
                // when it ends, so the recycle pass below also starts from the first page.
                do
                {
                    var ret = GetCloudBriefing(null, cursor, isCycle);
                    if (ret == null)
                    {
                        return false;
                    }
                    cursor = ret.cursor;
                    var briefingFiles = ret.fileList;
                    // Keeps only entries whose AlbumId starts with "default-album"; the rest are
                    // counted and logged as share files and never reach DetailedProcessing or the
                    // missing-file check.
                    int count = briefingFiles.RemoveWhere(x => !x.AlbumId.StartsWith("default-album"));
                    if (count > 0)
                    {
                        LogHelper.WriteSyncLog("[Briefing]Remove ShareFiles Count " + count);
                    }
                    if (!DetailedProcessing(localFileOrdered, briefingFiles))
                    {
                        return false;
                    }
                    // DetailedProcessing has already removed newly added entries from
                    // briefingFiles. Those entries had no local match, so removing them does not
                    // change which local files are treated as missing.
                    missFiles.RemoveAll(x =>
                    {
                        return briefingFiles.Any(y => y.UniqueId == x.UniqueId);
                    });


                }
                while (cursor != null);
                LogHelper.WriteSyncLog("[Briefing]Begin Recy Album Briefing");
                BiLogManager.Instance.OperateLog(UpLogType.BriefingResult, "0", "Begin Recy Album Briefing");
                // Second pass over "default-album-3", with the same filtering, processing and
                // missing-file bookkeeping as the first pass.
                do
                {
                    var ret = GetCloudBriefing(new[] { "default-album-3" }, cursor, isCycle);
                    if (ret == null)
                    {
                        return false;
                    }
                    cursor = ret.cursor;
                    var briefingFiles = ret.fileList;
                    int count = briefingFiles.RemoveWhere(x => !x.AlbumId.StartsWith("default-album"));
                    if (count > 0)
                    {
                        LogHelper.WriteSyncLog("[Briefing]Remove ShareFiles Count " + count);
                    }
                    if (!DetailedProcessing(localFileOrdered, briefingFiles))
                    {
                        return false;
                    }
                    missFiles.RemoveAll(x =>
                    {
                        return briefingFiles.Any(y => y.UniqueId == x.UniqueId);
                    });

                }
                while (cursor != null);
                // Files in the Local state are never deleted here, even if no cloud listing
                // reports them.
                missFiles.RemoveAll(x => x.GalleryState == GalleryState.Local);
                if (missFiles.Count > 0)
                {
                    LogHelper.WriteSyncLog("[Briefing]Briefing GetCloudDelFiles Count " + missFiles.Count);
                    List<string> deleteIds = new List<string>();
                    foreach (GalleryFile galleryFile in missFiles)
                    {
                        deleteIds.Add(galleryFile.UniqueId);
                        DeleteFile?.Invoke(galleryFile);
                    }
                    // Rows are deleted by UniqueId in one batch call after every DeleteFile
                    // handler has seen its file.
                    SQLiteDBHelper.Instance.DeleteList("DELETE FROM GalleryFile WHERE UniqueId = '{0}'", deleteIds);
                }

                // Reached only after both passes and the deletions succeed; it stamps the time of
                // this successful briefing.
                SetLocalFileVersion();
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteSyncLog("[Briefing]Briefing Failed : " + ex.Message.ToString());
                BiLogManager.Instance.OperateLog(UpLogType.BriefingResult, "1", "Briefing Failed", new Dictionary<string, object>() { { "Briefing Failed", ex.Message.ToString() } });
                return false;
            }
        }

        /// <summary>
        /// Splits one page of cloud entries into new and changed files, fetches their full details
        /// and upserts them. An entry with no local UniqueId match is new. A matched entry counts
        /// as changed only if its Sdsmtime is later than the local one and the local file is in the
        /// Cloud state. Example: a local 10:00:00 against a cloud 10:00:01 gives 1000 ms, so the
        /// entry is changed; equal times give 0 and are skipped. Returns false on a failed request
        /// or on leftover detail failures, but still writes the details it did get.
        /// </summary>
        private bool DetailedProcessing(List<GalleryFile> localFiles, HashSet<FileModifyInfo> briefingFiles)
        {
            bool result = true;
            List<FailRet> failedFiles = new List<FailRet>();
            List<FileModifyInfo> addFiles = new List<FileModifyInfo>();
            List<FileModifyInfo> modifyFiles = new List<FileModifyInfo>();
            LogHelper.WriteDebugLog("Begin Binary Cloud Files");
            foreach (var briefingFile in briefingFiles)
            {
                // The upper bound is Count - 1, an inclusive index; an empty local list gives -1,
                // so every cloud entry is treated as new.
                int i = BinarySearch(localFiles, briefingFile, 0, localFiles.Count - 1);
                if (i == -1)
                {
                    addFiles.Add(briefingFile);
                }
                else
                {
                    GalleryFile localFile = localFiles[i];
                    if ((Convert.ToDateTime(briefingFile.Sdsmtime) - localFile.Sdsmtime).TotalMilliseconds > 0 && localFile.GalleryState == GalleryState.Cloud)
                    {
                        modifyFiles.Add(briefingFile);
                    }
                }
            }
            if (addFiles.Count > 0)
            {
                LogHelper.WriteSyncLog("[Briefing]Briefing GetCloudAddFiles Count " + addFiles.Count);
                // GetDetail replaces failedFiles with its own list, so the count checked below
                // covers only this batch of added files.
                List<Model.ServiceModel.FileInfo> fileInfos = GetDetail(FileModifyInfoToAlbumFile(addFiles), ref failedFiles);
                if (fileInfos == null)
                {
                    return false;
                }
                // Leftover failures after GetDetail's retries mark the page as failed, but the
                // successful details are still written below.
                if (failedFiles.Count > 0)
                {
                    LogHelper.WriteSyncLog("[Briefing]Briefing GetCloudAddFiles Detail Failed Count " + failedFiles.Count);
                    result = false;
                }
                if (fileInfos.Count > 0)
                {
                    LogHelper.WriteSyncLog("[Briefing]Briefing GetCloudAddFiles Detail Count " + fileInfos.Count);
                    // INSERT OR REPLACE replaces any existing row that conflicts on a unique key
                    // instead of failing. The write goes through SaveManager's shared
                    // GalleryFileTrans transaction.
                    SQLiteDBHelper.Instance.FastExecuteListAsync<GalleryFile>(@"INSERT OR REPLACE INTO GalleryFile (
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
                                            );", ConvertGalleryFiles(fileInfos), SaveManager.Instance.GalleryFileTrans);
                    // A 0 tells UpdataLocalFiles subscribers that these are newly added files.
                    UpdataLocalFiles?.Invoke(fileInfos, 0);
                }
                // Drops the new entries from the caller's set, leaving only entries that already
                // matched a local file.
                briefingFiles.RemoveWhere(x => addFiles.Exists(y => y.UniqueId == x.UniqueId));
            }
            // Same fetch-and-upsert flow as for added files; only the log text and the event code
            // differ.
            if (modifyFiles.Count > 0)
            {
                LogHelper.WriteSyncLog("[Briefing]Briefing GetCloudModifyFiles Count " + modifyFiles.Count);
                List<Model.ServiceModel.FileInfo> fileInfos = GetDetail(FileModifyInfoToAlbumFile(modifyFiles), ref failedFiles);
                if (fileInfos == null)
                {
                    return false;
                }
                if (failedFiles.Count > 0)
                {
                    LogHelper.WriteSyncLog("[Briefing]Briefing GetCloudModifyFiles Detail Failed Count " + failedFiles.Count);
                    result = false;
                }
                if (fileInfos.Count > 0)
                {
                    LogHelper.WriteSyncLog("[Briefing]Briefing GetCloudModifyFiles Detail Count " + fileInfos.Count);
                    SQLiteDBHelper.Instance.FastExecuteListAsync<GalleryFile>(@"INSERT OR REPLACE INTO GalleryFile (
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
                                            );", ConvertGalleryFiles(fileInfos), SaveManager.Instance.GalleryFileTrans);
                    // A 1 tells UpdataLocalFiles subscribers that these files replaced existing
                    // records.
                    UpdataLocalFiles?.Invoke(fileInfos, 1);
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the current timestamp into both UpdateTime and BriefingTime. The statement has no
        /// WHERE clause, so every row of AlbumLocalVersion is updated.
        /// </summary>
        public void SetLocalFileVersion()
        {
            long now = TimeHelper.GetTimeStamp(DateTime.Now);
            SQLiteDBHelper.Instance.ExecuteNonQuery(string.Format($"UPDATE AlbumLocalVersion SET  UpdateTime = {now}, BriefingTime = {now};"));
            LogHelper.WriteSyncLog("[Briefing]Briefing SetBriefing Time");
        }


        #region 帮助
        /// <summary>
        /// Maps each detail record with FileInfoToGalleryFile and keeps the input order; an empty
        /// input gives an empty list.
        /// </summary>
        private List<GalleryFile> ConvertGalleryFiles(List<Model.ServiceModel.FileInfo> files)
        {
            List<GalleryFile> list = new List<GalleryFile>();
            foreach (var file in files)
            {
                list.Add(FileInfoToGalleryFile(file));
            }
            return list;
        }

        /// <summary>
        /// Copies the cloud detail fields into a GalleryFile; albumId fills both AlbumId and
        /// ServerAlbumId. A fileType that does not parse as FileType falls back to IMG. expand is
        /// stored as JSON text, or null when absent. Sdsmtime goes through Convert.ToDateTime,
        /// which throws on text it cannot parse, and BriefingFullUpdate's catch handles that.
        /// </summary>
        private GalleryFile FileInfoToGalleryFile(Model.ServiceModel.FileInfo files)
        {
            GalleryFile galleryFile = new GalleryFile()
            {
                AlbumId = files.albumId,
                ServerAlbumId = files.albumId,
                CreateTime = files.createTime,
                IsFavorite = files.favorite,
                FileId = files.fileId,
                FileName = files.fileName,
                Hash = files.hash,
                LcdFileId = files.lcdFileId,
                RecycleAlbumId = files.recycleAlbumId,
                RecycleTime = files.recycletime,
                ThumbFileId = files.thumbFileId,
                UniqueId = files.uniqueId,
                VideoThumbId = files.videoThumbId,
                SavedFileType = Enum.TryParse(files.fileType, out FileType fileType) ? fileType : FileType.IMG,
                Size = files.size,
                Expand = files.expand == null ? null : JsonConvert.SerializeObject(files.expand),
                FirstUpdateTime = ConvertHelper.GetFirstUpdateTime(files.expand, files.createTime),
                Sdsmtime = Convert.ToDateTime(files.sdsmtime),
            };
            // If the gallery classifies the file as part of a continuous group, the group's name,
            // type and cover id are copied from the gallery's record for that UniqueId, when one
            // exists.
            if (AppManager.Instance.Gallery.ClassifyContinuous(galleryFile))
            {
                GalleryFile coverClassify = AppManager.Instance.Gallery.GetContinuous(galleryFile.UniqueId);
                if (coverClassify != null)
                {
                    galleryFile.ContinuousName = coverClassify.ContinuousName;
                    galleryFile.ContinuousType = coverClassify.ContinuousType;
                    galleryFile.CoverUniqueId = coverClassify.CoverUniqueId;
                }
            }
            return galleryFile;
        }


        /// <summary>
        /// Reduces each cloud entry to the albumId and uniqueId pair that the detail request sends.
        /// </summary>
        private List<Model.ServiceModel.AlbumFile> FileModifyInfoToAlbumFile(List<FileModifyInfo> fileModifyInfos)
        {
            List<Model.ServiceModel.AlbumFile> albumFiles = new List<Model.ServiceModel.AlbumFile>();
            foreach (var file in fileModifyInfos)
            {
                albumFiles.Add(new Model.ServiceModel.AlbumFile()
                {
                    albumId = file.AlbumId,
                    uniqueId = file.UniqueId,
                });
            }
            return albumFiles;
        }

        /// <summary>
        /// Requests details for all files, then retries up to three more times, each time only for
        /// the files still failing. Example: 250 files with 5 failures lead to a retry of those 5;
        /// if 2 fail again, only those 2 are retried. Successes from every round are collected. If
        /// any request returns null, the whole result is null. Failures left after the third retry
        /// stay in failedFiles for the caller.
        /// </summary>
        private List<Model.ServiceModel.FileInfo> GetDetail(List<Model.ServiceModel.AlbumFile> files, ref List<FailRet> failedFiles)
        {
            // The caller's list is replaced, not added to, so failures from earlier calls are not
            // carried over.
            failedFiles = new List<FailRet>();
            List<Model.ServiceModel.FileInfo> fileInfos = GetDetailRequest(files, ref failedFiles);
            if (fileInfos == null)
            {
                return null;
            }
            if (failedFiles.Count > 0)
            {
                for (int i = 0; i < 3; i++)
                {
                    // A ref parameter cannot be used inside a lambda in C#, so the current
                    // failures are copied to a local before filtering files by their uniqueId.
                    List<FailRet> fails = failedFiles;
                    List<Model.ServiceModel.AlbumFile> tmp = files.Where(x => fails.Exists(y => y.uniqueId == x.uniqueId)).ToList();
                    List<Model.ServiceModel.FileInfo> infos = GetDetailRequest(tmp, ref failedFiles);
                    if (infos == null)
                    {
                        return null;
                    }
                    fileInfos.AddRange(infos);
                    if (failedFiles.Count == 0)
                    {
                        break;
                    }
                }
            }
            return fileInfos;
        }

        /// <summary>
        /// Sends the files in pages of 100 and merges each page's successList and failList.
        /// Example: 250 files go out as pages of 100, 100 and 50. Code 0 counts as success. Codes
        /// 31 (part failed) and 1 (all failed) are logged but still merged. Any other code, or a
        /// null response, abandons the call and returns null, even if earlier pages succeeded.
        /// </summary>
        private List<Model.ServiceModel.FileInfo> GetDetailRequest(List<Model.ServiceModel.AlbumFile> files, ref List<FailRet> failedFiles)
        {
            failedFiles = new List<FailRet>();
            int pageNum = 100;
            List<Model.ServiceModel.FileInfo> fileInfos = new List<Model.ServiceModel.FileInfo>();
            for (int i = 0; i < files.Count; i += pageNum)
            {
                int count = pageNum;
                // The last page takes only what remains: with 250 files, i = 200 gives 250 < 300,
                // so count is 50.
                if (files.Count < i + pageNum)
                {
                    count = files.Count - i;
                }
                List<Model.ServiceModel.AlbumFile> related = files.GetRange(i, count);
                QueryspecifiedResponse queryspecifiedResponse = PCInterfaceFactory.Instance.HttpRequest<QueryspecifiedResponse>(CloudPhotoInterfaceType.GetBriefingDetail, new QueryspecifiedRequest()
                {
                    fileList = related
                });
                // Codes 2, 401 and 508 get fixed log texts; any other failing code logs the
                // server's info text.
                if (queryspecifiedResponse == null || (queryspecifiedResponse.code != 0 && queryspecifiedResponse.code != 31 && queryspecifiedResponse.code != 1))
                {
                    string log = "[Briefing]Briefing GetBriefingDetail Failed : ";
                    if (queryspecifiedResponse == null)
                    {
                        log += "Response is null";
                    }
                    else if (queryspecifiedResponse.code == 2)
                    {
                        log += "Params is error";
                    }
                    else if (queryspecifiedResponse.code == 401)
                    {
                        log += "Authentication Failed";
                    }
                    else if (queryspecifiedResponse.code == 508)
                    {
                        log += "Service is error";
                    }
                    else
                    {

                        log += queryspecifiedResponse.info;
                    }
                    LogHelper.WriteSyncLog(log);
                    BiLogManager.Instance.OperateLog(UpLogType.BriefingResult, log);

                    return null;
                }
                if (queryspecifiedResponse.code == 1)
                {
                    string log = "[Briefing]Briefing GetBriefingDetail All Failed : ";
                    foreach (var item in queryspecifiedResponse.failList)
                    {
                        log += item.uniqueId + " " + item.errMsg + ";";
                    }
                    LogHelper.WriteSyncLog(log);
                    BiLogManager.Instance.OperateLog(UpLogType.BriefingResult, log);
                }
                else if (queryspecifiedResponse.code == 31)
                {
                    string log = "[Briefing]Briefing GetBriefingDetail Part Failed : ";
                    foreach (var item in queryspecifiedResponse.failList)
                    {
                        log += item.uniqueId + " " + item.errMsg + ";";
                    }
                    LogHelper.WriteSyncLog(log);
                    BiLogManager.Instance.OperateLog(UpLogType.BriefingResult, log);
                }
                // Failed items are collected rather than thrown, so GetDetail can retry just those
                // uniqueIds.
                fileInfos.AddRange(queryspecifiedResponse.successList);
                failedFiles.AddRange(queryspecifiedResponse.failList);
            }
            return fileInfos;
        }

        /// <summary>
        /// Builds the local list from the gallery's original source, keeping only files with a
        /// FileId. Each kept file's ContinuousItemList entries are added as separate entries,
        /// without the FileId filter. Returns null, after logging, when the gallery is absent or
        /// reading it throws; BriefingFullUpdate treats null as a failed run.
        /// </summary>
        private List<GalleryFile> GetLocalFile()
        {
            try
            {
                if (AppManager.Instance.Gallery != null)
                {
                    List<GalleryFile> localFiles = new List<GalleryFile>();
                    List<GalleryFile> galleryFiles = AppManager.Instance.Gallery.GetOriginalSource().Where(x => x.FileId != null).ToList();
                    localFiles.AddRange(galleryFiles);
                    // Members of continuous groups are added as separate entries so that they can
                    // be matched and checked for deletion one by one, like top-level files.
                    for (int i = 0; i < galleryFiles.Count(); i++)
                    {
                        if (galleryFiles[i] != null && galleryFiles[i].ContinuousItemList != null && galleryFiles[i].ContinuousItemList.Count > 0)
                        {
                            localFiles.AddRange(galleryFiles[i].ContinuousItemList);
                        }
                    }
                    return localFiles;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteSyncLog(ex.Message.ToString());
            }
            string log = "[Briefing]Briefing Get LocalFiles Failed";
            LogHelper.WriteSyncLog(log);
            BiLogManager.Instance.OperateLog(UpLogType.BriefingResult, log);
            return null;
        }

        /// <summary>
        /// Builds briefing entries from local files, preferring RecycleAlbumId over AlbumId when it
        /// is set. The "zz" specifier writes the signed UTC offset hours, and "00" is literal text,
        /// so a +8 hour offset gives for example "2021-05-03 10:00:00+0800".
        /// </summary>
        private List<FileModifyInfo> GalleryFileToModifyInfo(List<GalleryFile> localFiles)
        {
            List<FileModifyInfo> files = new List<FileModifyInfo>();
            foreach (var file in localFiles)
            {
                files.Add(new FileModifyInfo()
                {
                    AlbumId = file.RecycleAlbumId != null ? file.RecycleAlbumId : file.AlbumId,
                    CreateTime = file.CreateTime,
                    Sdsmtime = file.Sdsmtime.ToString("yyyy-MM-dd HH:mm:sszz00"),
                    UniqueId = file.UniqueId,
                });
            }
            return files;
        }

        /// <summary>
        /// Fetches one cursor page of the cloud briefing. A null album array is sent as-is, and the
        /// caller filters the results. Returns null when the response is missing or its code is not
        /// 0; callers treat that as a failed run.
        /// </summary>
        private QueryBriefingResponse GetCloudBriefing(string[] albums, string cursor, int isCycle = 0)
        {


            // isCycle 0 uses GetAllbumGroup; any other value uses GetAllbumGroupV2. The same value
            // is sent as usescenario.
            CloudPhotoInterfaceType photoInterfaceType = isCycle == 0 ? CloudPhotoInterfaceType.GetAllbumGroup : CloudPhotoInterfaceType.GetAllbumGroupV2;
            QueryBriefingResponse result = PCInterfaceFactory.Instance.HttpRequest<QueryBriefingResponse>(photoInterfaceType, new QueryBriefingRequest()
            {
                albumIds = albums,
                usescenario = isCycle,
                cursor = cursor
            });
            if (result == null || result.code != 0)
            {
                string log = "[Briefing]Briefing Get Cloud Briefing Failed : ";
                if (result == null)
                {
                    log += "[Briefing]Response is null";
                }
                else if (result.code != 0)
                {
                    log += "ErrorCode Is " + result.code + " Info Is " + result.info;
                }

                LogHelper.WriteSyncLog(log);
                BiLogManager.Instance.OperateLog(UpLogType.BriefingResult, log);
                return null;
            }
            return result;
        }


        /// <summary>
        /// Recursive binary search over the inclusive index range indexLow to indexCount, where
        /// indexCount is the upper index, not a count. It expects files to be sorted ascending by
        /// UniqueId under the same comparison as string.CompareTo. It returns the matching index,
        /// or -1. Example: for ids a, c, e and a search for d, mid 1 (c) sends the search right,
        /// mid 2 (e) sends it left to the range 2 to 1, and the result is -1.
        /// </summary>
        private int BinarySearch(List<GalleryFile> files, FileModifyInfo source, int indexLow, int indexCount)
        {
            // Crossed bounds mean the range is empty: the key is absent, or the list is empty (0
            // to -1).
            if (indexLow > indexCount)
            {
                return -1;
            }
            // Both bounds are indices into a List, so their sum stays well within int range here.
            int indexMid = (indexLow + indexCount) / 2;
            if (files[indexMid].UniqueId.Equals(source.UniqueId))
            {
                return indexMid;
            }
            else
            {
                // string.CompareTo returns -1, 0 or 1. Equality was already handled above, so any
                // value other than -1 means the key sorts after the middle entry and the search
                // goes right.
                if (source.UniqueId.CompareTo(files[indexMid].UniqueId) != -1)
                {
                    return BinarySearch(files, source, indexMid + 1, indexCount);
                }
                else
                {
                    return BinarySearch(files, source, indexLow, indexMid - 1);
                }
            }
        }
        #endregion

        #endregion
        #endregion
    }
}
