using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Model.ServiceModel.CloudPhoto;
using SyreBex.Model.SQLiteTableTrans;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Service;
using SyreBex.Utils;
using Xunit;
using TaskStatus = SyreBex.Common.Enum.TaskStatus;

namespace RalvaNia.Tests
{
    /// <summary>
    /// Parts 008 (SyreBex.Model) and 007 (SyreBex.Global): the transfer queue TaskManager&lt;T&gt;
    /// on the STP pool, and the *Trans row mappings through SQLiteDBHelper.
    /// </summary>
    [Collection("SQLiteDBHelper")]
    public class ModelGlobalTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "RalvaNiaModel" + Guid.NewGuid().ToString("N"));

        private readonly string _uid = "model-" + Guid.NewGuid().ToString("N").Substring(0, 12);

        public ModelGlobalTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
            JobSetup.ForgetUser(_uid);
        }

        #region TaskManager

        /// <summary>
        /// A transfer task type of its own, so the TaskManager singleton of this test is not shared.
        /// </summary>
        public class CopyTask : CloudTask { }

        /// <summary>
        /// Copies LocalPath to OriginalFileLocalPath in 64 KB steps, counting how many copies run
        /// at once, and raises OnRemoveTask(Successed) at the end, as the transfer helpers do.
        /// </summary>
        private class CopyAction : ITaskAction<CopyTask>
        {
            private static int _running;
            public static int MaxRunning;
            private CopyTask _task;

            public bool IsCheckedSpace { get; set; }
            public bool IsSuccessed { get; set; }
            public int ThreadId;

            public event Action<ITaskAction<CopyTask>, TaskStatus, TaskException> OnRemoveTask;

            public void SetTask(CopyTask task) { _task = task; }

            public CopyTask GetTask() { return _task; }

            public void Start()
            {
                ThreadId = Thread.CurrentThread.ManagedThreadId;
                int running = Interlocked.Increment(ref _running);
                lock (typeof(CopyAction))
                {
                    MaxRunning = Math.Max(MaxRunning, running);
                }
                using (var source = File.OpenRead(_task.LocalPath))
                using (var target = File.Create(_task.OriginalFileLocalPath))
                {
                    var buffer = new byte[64 * 1024];
                    int read;
                    while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        target.Write(buffer, 0, read);
                        _task.Position += read;
                        Thread.Sleep(20);
                    }
                }
                IsSuccessed = true;
                Interlocked.Decrement(ref _running);
                OnRemoveTask?.Invoke(this, TaskStatus.Successed, TaskException.None);
            }

            public void Pause(bool isAllPause, bool isPauseToWait) { }

            public void Resume(bool isAllResume) { }
        }

        [Fact]
        public void TaskManager_RunsTasksOnThePoolWithinTheTaskCount()
        {
            const int taskCount = 2;
            var manager = TaskManager<CopyTask>.Instance;
            manager.Init(taskCount);
            var random = new Random(7);
            var actions = new List<CopyAction>();
            for (int i = 0; i < 6; i++)
            {
                string source = Path.Combine(_folder, "src" + i);
                var data = new byte[300 * 1024 + i];
                random.NextBytes(data);
                File.WriteAllBytes(source, data);
                var action = new CopyAction();
                action.SetTask(new CopyTask { LocalPath = source, OriginalFileLocalPath = Path.Combine(_folder, "dst" + i), TotalLength = data.Length });
                actions.Add(action);
            }

            // Like the task list view models: a finished task frees its slot and the next queued
            // task is started from the TaskCompelete handler.
            var completed = new ConcurrentQueue<ITaskAction<CopyTask>>();
            var allDone = new CountdownEvent(actions.Count);
            manager.TaskCompelete += done =>
            {
                completed.Enqueue(done);
                var next = actions.FirstOrDefault(a => a.GetTask().TaskStatus == TaskStatus.QUEUE);
                if (next != null)
                {
                    manager.Start(next);
                }
                allDone.Signal();
            };
            try
            {
                foreach (var action in actions)
                {
                    manager.Start(action);
                }
                Assert.Equal(actions.Count - taskCount, actions.Count(a => a.GetTask().TaskStatus == TaskStatus.QUEUE));

                Assert.True(allDone.Wait(TimeSpan.FromSeconds(60)), "tasks did not complete");
                Assert.Equal(actions.Count, completed.Distinct().Count());
                Assert.Equal(taskCount, CopyAction.MaxRunning);
                Assert.DoesNotContain(actions, a => a.ThreadId == Thread.CurrentThread.ManagedThreadId);
                for (int i = 0; i < actions.Count; i++)
                {
                    CopyTask task = actions[i].GetTask();
                    Assert.Equal(TaskStatus.Successed, task.TaskStatus);
                    Assert.Equal(task.TotalLength, task.Position);
                    Assert.Equal(File.ReadAllBytes(task.LocalPath), File.ReadAllBytes(task.OriginalFileLocalPath));
                }
                Assert.Equal(0, manager.TaskListCount);
                Assert.Equal(taskCount, manager.CanStartCount);
            }
            finally
            {
                manager.UnInit();
            }
        }

        private class QuerySpaceStub : IQuerySpace
        {
            public int Calls;
            public DateTime? Answer;

            public DateTime? QuerySpace(bool isDetail)
            {
                Calls++;
                return Answer;
            }
        }

        /// <summary>
        /// Below the check point, the space check asks AppManager.QuerySpace (RefaceSpace in the
        /// program) first and fails while that query fails.
        /// </summary>
        [Fact]
        public void TaskManager_SpaceCheckAsksAppManagerQuerySpace()
        {
            var manager = TaskManager<CopyTask>.Instance;
            var query = new QuerySpaceStub();
            var saved = (ShareData.PcclientProperties, ShareData.AllSpace, ShareData.UsedSpace, ShareData.LocalUsedSpace, AppManager.Instance.QuerySpace);
            ShareData.PcclientProperties = new SyreBex.Model.ServiceModel.PcclientProperties();
            ShareData.AllSpace = 1L << 30;
            ShareData.UsedSpace = (1L << 30) - (100L << 20);
            ShareData.LocalUsedSpace = 0;
            AppManager.Instance.QuerySpace = query;
            manager.Init(2);
            try
            {
                Assert.False(manager.HasEnoughSpace());
                query.Answer = DateTime.Now;
                Assert.True(manager.HasEnoughSpace());
                Assert.Equal(2, query.Calls);
                Assert.Equal(query.Answer.Value, ShareData.LastRefaceSpaceTime);
                Assert.True(manager.HasEnoughSpace(80L << 20));
                Assert.False(manager.HasEnoughSpace(95L << 20));
            }
            finally
            {
                manager.UnInit();
                (ShareData.PcclientProperties, ShareData.AllSpace, ShareData.UsedSpace, ShareData.LocalUsedSpace, AppManager.Instance.QuerySpace) = saved;
            }
        }

        #endregion

        #region *Trans through SQLiteDBHelper

        /// <summary>
        /// The user database with the tables the program makes (ClientInitialize.CreateTables), for
        /// a user of this test alone.
        /// </summary>
        private void OpenDatabase()
        {
            ShareData.UserInfo = new UserInfoModel { UserId = _uid };
            ShareData.PcclientProperties = ShareData.PcclientProperties ?? new SyreBex.Model.ServiceModel.PcclientProperties();
            JobSetup.NewProcess();
            Assert.True(ClientInitialize.Instance.CreateTables());
        }

        /// <summary>
        /// The INSERT the gallery view models write GalleryFile rows with.
        /// </summary>
        private static readonly string GalleryFileInsert = "INSERT OR REPLACE INTO GalleryFile (UniqueId, FileId, VideoThumbId, Hash, CreateTime, FirstUpdateTime, ThumbFileId, LcdFileId, Size, RecycleAlbumId, RecycleTime, Guid, Expand, GalleryState, IsLocalUpload, LocalUploadTime, OriginalAlbumId, ServerAlbumId, Offset, LocalPath, OperateTime, CoverUniqueId, ContinuousType, ContinuousName, IsDeleted, FileName, AlbumId, IsFavorite, SavedFileType, CheckSumn, Sdsmtime, VideoDownloadLocalPath) VALUES (@UniqueId, @FileId, @VideoThumbId, @Hash, @CreateTime, @FirstUpdateTime, @ThumbFileId, @LcdFileId, @Size, @RecycleAlbumId, @RecycleTime, @Guid, @Expand, @GalleryState, @IsLocalUpload, @LocalUploadTime, @OriginalAlbumId, @ServerAlbumId, @Offset, @LocalPath, @OperateTime, @CoverUniqueId, @ContinuousType, @ContinuousName, @IsDeleted, @FileName, @AlbumId, @IsFavorite, @SavedFileType, @CheckSumn, @Sdsmtime, @VideoDownloadLocalPath);";

        [Fact]
        public async Task GalleryFileTrans_InsertSelectAndUpdateRoundTrip()
        {
            OpenDatabase();
            var db = SQLiteDBHelper.Instance;
            var trans = new GalleryFileTrans();
            var full = new GalleryFile
            {
                UniqueId = "u1", FileId = "f1", VideoThumbId = "v1", Hash = "h'1", CreateTime = 1600000000000, FirstUpdateTime = 1600000000001,
                ThumbFileId = "t1", LcdFileId = "l1", Size = 123456789012, RecycleAlbumId = "default-album-3", RecycleTime = 77, Guid = "g1",
                Expand = "{\"rotate\":\"90\"}", IsLocalUpload = true, LocalUploadTime = 55, OriginalAlbumId = "oa", ServerAlbumId = "sa",
                Offset = 3, LocalPath = "C:\\pic\\a.jpg", OperateTime = 9, CoverUniqueId = "c1", ContinuousType = ContinuousShootingType.ToN,
                ContinuousName = "burst", IsDeleted = false, FileName = "a.jpg", AlbumId = "album1", IsFavorite = true,
                SavedFileType = FileType.Video, CheckSumn = "ck", Sdsmtime = new DateTime(2021, 5, 6, 7, 8, 9), VideoDownloadLocalPath = "vd"
            };
            full.GalleryState = GalleryState.IsAdded;
            var sparse = new GalleryFile { UniqueId = "u2", AlbumId = "album1" };

            await db.FastExecuteListAsync(GalleryFileInsert, new List<GalleryFile> { full, sparse }, trans);
            var rows = db.ExecuteReaderList("SELECT * FROM GalleryFile ORDER BY UniqueId", trans);

            Assert.Equal(2, rows.Count);
            var read = rows[0];
            foreach (string name in new[] { "UniqueId", "FileId", "VideoThumbId", "Hash", "CreateTime", "FirstUpdateTime", "ThumbFileId", "LcdFileId", "Size",
                "RecycleAlbumId", "RecycleTime", "Guid", "Expand", "GalleryState", "IsLocalUpload", "LocalUploadTime", "OriginalAlbumId", "ServerAlbumId",
                "Offset", "LocalPath", "OperateTime", "CoverUniqueId", "ContinuousType", "ContinuousName", "IsDeleted", "FileName", "AlbumId", "IsFavorite",
                "SavedFileType", "CheckSumn", "Sdsmtime", "VideoDownloadLocalPath", "FileType", "IsRecycle", "SyncState", "DateText" })
            {
                PropertyInfo property = typeof(GalleryFile).GetProperty(name);
                Assert.True(Equals(property.GetValue(full), property.GetValue(read)), name);
            }
            Assert.Equal(read.DateText, read.GroupTimeKey);
            Assert.Null(rows[1].FileId);
            Assert.Equal((GalleryState)0, rows[1].GalleryState);

            // The parameter builders of the sync code, with its UPDATE statements.
            await db.ExecuteUpdateAsync("UPDATE GalleryFile SET GalleryState = @GalleryState,ServerAlbumId = @ServerAlbumId WHERE UniqueId = @UniqueId;",
                trans.UpdateModfiyFileParameter((int)GalleryState.Sync, "album2", "u2"));
            var cover = new Dictionary<string, GalleryFile> { { "u1", new GalleryFile { UniqueId = "u1", CoverUniqueId = "u9" } } };
            await db.ExecuteUpdateListAsync("UPDATE GalleryFile SET CoverUniqueId=@CoverUniqueId where UniqueId=@UniqueId;", trans.UpdateContinuousParameter(cover));
            var cloud = new GalleryFile { UniqueId = "u2", AlbumId = "album3", IsFavorite = true, FileName = "b.jpg", FileId = "f2", Sdsmtime = new DateTime(2020, 1, 2) };
            await db.ExecuteUpdateListAsync("UPDATE GalleryFile SET AlbumId =@AlbumId ,IsFavorite = @IsFavorite, RecycleAlbumId = @RecycleAlbumId, RecycleTime = @RecycleTime, FileName = @FileName, Sdsmtime = @Sdsmtime,FileId = @FileId, ThumbFileId = @ThumbFileId, LcdFileId = @LcdFileId WHERE UniqueId == @UniqueId;",
                trans.UpdateGalleryFormCloudParameter(new List<GalleryFile> { cloud }));
            var failed = new List<AlbumFailRet> { new AlbumFailRet { albumId = "album1", errCode = "21", existAlbumId = "cloud1" }, new AlbumFailRet { albumId = "x", errCode = "5" } };
            await db.ExecuteUpdateListAsync("UPDATE GalleryFile SET AlbumId = @ExistAlbumId WHERE AlbumId = @AlbumId;", trans.UpdateFileAlbumParameter(failed));
            Assert.Equal("cloud1", db.StringReader("SELECT AlbumId FROM GalleryFile WHERE UniqueId = 'u1'"));
            await db.ExecuteUpdateAsync(trans.TransToUpdateSQL(read), trans.TransToParameter(new GalleryFile { UniqueId = "u1", FileName = "renamed", AlbumId = "album9" }));

            rows = db.ExecuteReaderList("SELECT * FROM GalleryFile ORDER BY UniqueId", trans);
            Assert.Equal(new[] { "renamed", "b.jpg" }, rows.Select(r => r.FileName));
            Assert.Equal(new[] { "album9", "album3" }, rows.Select(r => r.AlbumId));
            Assert.Null(rows[0].FileId);
            Assert.Equal(GalleryState.Sync, rows[1].GalleryState);
            Assert.Equal("album2", rows[1].ServerAlbumId);
            Assert.Equal("f2", rows[1].FileId);
            Assert.True(rows[1].IsFavorite);
            Assert.Equal(new DateTime(2020, 1, 2), rows[1].Sdsmtime);
        }

        [Fact]
        public async Task AlbumLocalVersionTrans_InsertSelectAndTempVersionUpdate()
        {
            OpenDatabase();
            var db = SQLiteDBHelper.Instance;
            var trans = new AlbumLocalVersionTrans();
            var version = new AlbumLocalVersion
            {
                AlbumVersion = "av", AlbumListVersion = "alv", LatestVersion = 42, ClearVersion = "cv", UpdateTime = 1700000000000,
                HasDownAll = 1, TempVersion = 7, Cursor = "c", RecyCursor = "rc", BriefingTime = 99, SyncToken = "st"
            };

            // The statement MainPlugin writes the row with (columns in reverse order).
            await db.FastExecuteItemAsync(@"INSERT OR REPLACE INTO AlbumLocalVersion (SyncToken, BriefingTime, RecyCursor, Cursor, TempVersion, HasDownAll, UpdateTime, ClearVersion, LatestVersion, AlbumListVersion, AlbumVersion)
                VALUES (@SyncToken, @BriefingTime, @RecyCursor, @Cursor, @TempVersion, @HasDownAll, @UpdateTime, @ClearVersion, @LatestVersion, @AlbumListVersion, @AlbumVersion);", version, trans);
            var read = db.ExecuteReaderList("SELECT * FROM AlbumLocalVersion", trans).Single();
            foreach (PropertyInfo property in typeof(AlbumLocalVersion).GetProperties())
            {
                Assert.True(Equals(property.GetValue(version), property.GetValue(read)), property.Name);
            }

            await db.ExecuteUpdateAsync("UPDATE AlbumLocalVersion SET TempVersion = @TempVersion , Cursor = @Cursor , RecyCursor = @RecyCursor",
                trans.UpdateTempVersionParameter(8, "c2", null));
            read = db.ExecuteReaderList(AlbumLocalVersionTrans.SelectALL, trans).Single();
            Assert.Equal(8, read.TempVersion);
            Assert.Equal("c2", read.Cursor);
            Assert.Null(read.RecyCursor);
            Assert.Equal(42, read.LatestVersion);
        }

        /// <summary>
        /// UserPropertiesShow is stored as one UserProperties row per [SqlData(IsSave = true)]
        /// property (key = property name, value = ToString()), and read back with
        /// Convert.ChangeType, as ClientInitialize.GetorSetUserProperties does.
        /// </summary>
        [Fact]
        public async Task UserPropertiesShow_RoundTripsThroughUserPropertiesRows()
        {
            OpenDatabase();
            var db = SQLiteDBHelper.Instance;
            var trans = new UserPropertiesTrans();
            var saved = typeof(UserPropertiesShow).GetProperties()
                .Where(p => p.GetCustomAttributes(false).OfType<SqlDataAttribute>().Any(a => a.IsSave)).ToList();
            Assert.Contains(saved, p => p.Name == "SyncCloudFolder");
            Assert.Contains(saved, p => p.Name == "isFirstLogin");
            Assert.DoesNotContain(saved, p => p.Name == "CacheFileRealFolder");

            var show = new UserPropertiesShow
            {
                CacheFolder = "D:\\Cache", OriginalCacheFileRealFolder = "old", DownLoadFolder = "D:\\It's mine", IsDefaultDownLoadFolder = 1,
                SyncCloudFolder = "E:\\Sync", DeskTopSyncFolder = "E:\\Sync\\Desktop", DocumentsSyncFolder = "E:\\Sync\\Documents", IsDeskTopChecked = true,
                IsSyncSwitchOpen = true, IsSyncSwitchFirstOpen = 1, DownloadThreadCount = 4, UploadThreadCount = 6, isFirstLogin = 1,
                IsFirstEnterAlbum = 0, IsFirstEnterCloudView = 1, IsRemindLater = 1, IsDelCacheFile = 1, IsAutoLogin = true
            };
            var rows = saved.Select(p => new UserProperties { Key = p.Name, Value = p.GetValue(show)?.ToString() }).ToList();
            await db.FastExecuteListAsync(UserPropertiesTrans.InsertSQL, rows, trans);

            var loaded = new UserPropertiesShow { CacheFileRealFolder = "kept" };
            foreach (UserProperties row in db.ExecuteReaderList(UserPropertiesTrans.SelectALL, trans))
            {
                PropertyInfo property = typeof(UserPropertiesShow).GetProperty(row.Key);
                property.SetValue(loaded, Convert.ChangeType(row.Value, property.PropertyType));
            }
            foreach (PropertyInfo property in saved)
            {
                Assert.True(Equals(property.GetValue(show), property.GetValue(loaded)), property.Name);
            }
            Assert.Equal("kept", loaded.CacheFileRealFolder);

            // One setting changed the way the settings window saves it.
            db.ExecuteNonQuery(trans.TransToUpdateSQL(new UserProperties { Key = nameof(UserPropertiesShow.IsSyncSwitchOpen), Value = false.ToString() }));
            Assert.False(Convert.ToBoolean(db.StringReader(string.Format(UserPropertiesTrans.SelectUserProperties, "IsSyncSwitchOpen"))));
            Assert.Equal("D:\\It's mine", db.StringReader(string.Format(UserPropertiesTrans.SelectUserProperties, "DownLoadFolder")));
        }

        #endregion
    }
}
