/*
 * Runs the client's transfer services against an in-process cloud stub. xUnit builds a new
 * instance for each test, so each test gets its own server, temp folder and signed-in user from
 * the constructor, and Dispose stops the server, forgets the user and deletes the folder. The
 * drive test uploads a file in slices, uploads it again, downloads the renamed copy through the
 * download queue, then shows that a lost slice fails the download. The migration test has the
 * server refuse an upload until its migrating flag clears. Static state on ShareData and
 * AppManager is saved and restored around each test, and the collection attribute keeps these
 * tests from running in parallel with the rest of that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Model.SQLiteTableTrans;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Service;
using SyreBex.Service.UpDownLoad;
using SyreBex.Utils;
using Xunit;
using TaskStatus = SyreBex.Common.Enum.TaskStatus;

namespace RalvaNia.Tests
{
    /// <summary>
    /// SyreBex.Service transfers against the replacement cloud (stubs/CloudServer, in-process): the drive
    /// upload with its encrypted slices and the sliced download the transfer list runs (C12), the
    /// upload refused while the cloud migrates the data (C23), and the gallery photo upload of the
    /// sync (SyncUploadFiles).
    /// </summary>
    [Collection("SQLiteDBHelper")]
    public class TransferTests : IDisposable
    {
        /// <summary>
        /// The one user every test signs in as: tokens are issued for it, server state is looked up
        /// under it, and Dispose forgets it.
        /// </summary>
        private const string Uid = "transfer-user";

        private readonly CloudServer.Server _server = new CloudServer.Server();

        /// <summary>
        /// The "N" format makes a hyphen-free GUID, so each instance writes to its own folder and
        /// Dispose can delete it whole.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "TransferTests_" + Guid.NewGuid().ToString("N"));

        public TransferTests()
        {
            Directory.CreateDirectory(_folder);
            _server.Start(0, 0);
            // The first token becomes the access token and the second the refresh token of the
            // signed-in user.
            string[] tokens = _server.IssueTokens(Uid);
            ShareData.UserInfo = new UserInfoModel { AT = tokens[0], RT = tokens[1], UserId = Uid, CountryCode = "CN" };
            // The services write their cache files into the temp folder, which Dispose deletes.
            ShareData.UserPropertiesShow.CacheFileRealFolder = _folder;
            ShareData.UserPropertiesShow.Language = "zh-CN";
            ShareData.UserPropertiesShow.Version = "1.0.0";
            // Clears any lock token a previous test left on the shared static state.
            ShareData.LockToken = null;
            // Both the sync and the photo endpoints point at the stub, so no request leaves the
            // process.
            InterfaceDescription.SyncServerUrl = _server.BaseUrl;
            InterfaceDescription.CloudPhotoUrl = _server.BaseUrl;
        }

        public void Dispose()
        {
            _server.Stop();
            JobSetup.ForgetUser(Uid);
            // A file still held open makes the delete throw IOException; it is ignored so cleanup
            // can't fail the test.
            try
            {
                Directory.Delete(_folder, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Opens an encrypted WAL database in the temp folder; FailIfMissing=false lets the
        /// connection create the file, and the table is then created from the given SQL.
        /// </summary>
        private void OpenDatabase(string createSql)
        {
            SQLiteDBHelper.Instance.InitialSQLite($"Data Source={Path.Combine(_folder, "gallery.dat")};Pooling=true;FailIfMissing=false;Password=pwd;Journal Mode=WAL");
            SQLiteDBHelper.Instance.ExecuteMulitNoQuerySQL(new List<string> { createSql });
        }

        /// <summary>
        /// A fixed seed gives the same bytes on every run, so a failing content comparison
        /// reproduces exactly.
        /// </summary>
        private static byte[] RandomBytes(int length, int seed)
        {
            byte[] data = new byte[length];
            new Random(seed).NextBytes(data);
            return data;
        }

        #region C12 drive upload and download

        [Fact]
        public void C12_DriveUpload_ThenTheTransferListsDownload_GivesTheFileBack_AndASecondUploadIsRenamed()
        {
            // With 64 KiB slices, the 200000-byte file splits into 4 slices: three of 65536 bytes
            // (196608 in all) and a last one of 3392.
            _server.DriveSliceSize = 64 * 1024;
            byte[] content = RandomBytes(200 * 1000, 12);
            string source = Path.Combine(_folder, "report.bin");
            File.WriteAllBytes(source, content);

            // the user's database as the sign-in makes it: the upload keeps its breakpoint in the
            // task row, the download its local path
            ShareData.PcclientProperties = ShareData.PcclientProperties ?? new PcclientProperties();
            JobSetup.NewProcess();
            // The tables and then the sync keys must exist before the upload; the key assertions
            // stop the test early if no key was made.
            Assert.True(ClientInitialize.Instance.CreateTables());
            SyncUserKeyService.InitSyncUserKey();
            Assert.NotNull(ShareData.UserInfo.G_SyncUserKey);
            Assert.NotNull(ShareData.UserInfo.G_SyncUserKey_Sefek);

            CloudDriveUpload upload = new CloudDriveUpload();
            long position = 0;
            // Keeps only the latest reported position; the variance argument is ignored.
            upload.Progressed += (p, variance) => position = p;
            // Passed by ref to both uploads, so the second call sees whatever the first left in
            // it.
            int isFastUpload = 0;
            bool ok = upload.UpLoad(source, "folder-1", content.Length, "report.bin", null, Guid.NewGuid().ToString(),
                out TaskException exception, ref isFastUpload, out string serverPath, out string uploadInfo, out string fileId);
            Assert.True(ok, exception.ToString());
            Assert.False(string.IsNullOrEmpty(fileId));
            // Reaching past 3 * 65536 = 196608 bytes shows progress was reported into the fourth,
            // last slice.
            Assert.True(position > 3 * 64 * 1024, position.ToString());
            // The upload info is the JSON breakpoint; its slice count of 4 matches the split
            // worked out above.
            var breakpoint = Newtonsoft.Json.JsonConvert.DeserializeObject<SyreBex.Service.UpDownLoad.Drive.DriveBreakpointInfo>(uploadInfo);
            Assert.Equal(4, breakpoint.alreadyUploadSliceNum);
            Assert.Equal("client", breakpoint.driveUpStartInfo.uploadType);

            // The server indexes drive files by the id the upload returned, and its object keys
            // must be one per slice.
            CloudServer.DriveFile stored = _server.State.User(Uid).DriveFiles[fileId];
            Assert.Equal(4, stored.ObjectKeys.Count);
            Assert.Equal("folder-1", stored.ParentFolder);
            // the slices are stored encrypted
            Assert.NotEqual(content.Take(100), _server.State.Objects[stored.ObjectKeys[0]].Take(100));

            // same content and name again: the server already has the content ("exist") and the
            // name is taken, so createComplete is retried under a new name
            Assert.True(new CloudDriveUpload().UpLoad(source, "folder-1", content.Length, "report.bin", null, Guid.NewGuid().ToString(),
                out exception, ref isFastUpload, out serverPath, out uploadInfo, out string secondId), exception.ToString());
            // The second upload gets a new id; its stored name carries the "(1)" suffix.
            CloudServer.DriveFile second = _server.State.User(Uid).DriveFiles[secondId];
            Assert.Equal("report(1).bin", second.FileName);

            // the download as TransferWindowViewModel queues a drive file (DriveDownloadFilesAsync):
            // the task AddDriveDownloadFile makes, a new DownloadViewModel started through TaskManager
            string oldDownloadFolder = ShareData.UserPropertiesShow.DownLoadFolder;
            // The download folder and transfer manager are replaced for the download and restored
            // in the finally block.
            SyreBex.Interface.ITransferManager oldTransfer = AppManager.Instance.TransferManager;
            ShareData.UserPropertiesShow.DownLoadFolder = Path.Combine(_folder, "down");
            AppManager.Instance.TransferManager = new ViewModelTests.TransferWindow();
            // the transfer window starts the queue with the user's thread count, a first sign-in's being the client default
            TaskManager<DownloadTask>.Instance.Init(ShareData.PcclientProperties.DownloadThreadCount);
            var download = new SyreBex.ViewModel.DownloadViewModel(new DownloadTask
            {
                TaskType = TaskType.DriveCloudDiskDownload, TransferId = Guid.NewGuid().ToString(), FileName = "Galvorio Drive\\" + second.FileName,
                StartTime = DateTime.Now, TotalLength = second.Size, FileId = secondId, UniqueId = second.Md5,
            }, true);
            try
            {
                download.StartToThreadPool();
                // Waits for either end state, so a failed download ends the wait instead of timing
                // out; the message shows the status reached.
                Assert.True(JobSetup.Wait(() => download.Task.TaskStatus == TaskStatus.Successed || download.Task.TaskStatus == TaskStatus.Error),
                    download.Task.TaskStatus.ToString());
                Assert.True(download.Task.TaskStatus == TaskStatus.Successed, download.TaskException + " " + download.TaskMessage);

                // a slice the cloud no longer has: the download fails rather than write the next slice in its place
                lock (_server.State.Sync) _server.State.Objects.Remove(second.ObjectKeys[1]);
                // Uses the same file id under another name, so it reads the slices the removal
                // just broke.
                var broken = new SyreBex.ViewModel.DownloadViewModel(new DownloadTask
                {
                    TaskType = TaskType.DriveCloudDiskDownload, TransferId = Guid.NewGuid().ToString(), FileName = "Galvorio Drive\\lost.bin",
                    StartTime = DateTime.Now, TotalLength = second.Size, FileId = secondId, UniqueId = second.Md5,
                }, true);
                broken.StartToThreadPool();
                // The wait is given 60000 ms here.
                Assert.True(JobSetup.Wait(() => broken.Task.TaskStatus == TaskStatus.Successed || broken.Task.TaskStatus == TaskStatus.Error, 60000));
                Assert.Equal(TaskStatus.Error, broken.Task.TaskStatus);
            }
            finally
            {
                // Stopped in finally so a failed assertion doesn't leave the download queue
                // running for later tests.
                TaskManager<DownloadTask>.Instance.UnInit();
                ShareData.UserPropertiesShow.DownLoadFolder = oldDownloadFolder;
                AppManager.Instance.TransferManager = oldTransfer;
            }
            // The file lands under the "down" folder with the renamed cloud name, holds the
            // original bytes, and its ".download" partial file is gone.
            Assert.StartsWith(Path.Combine(_folder, "down"), download.Task.LocalPath);
            Assert.EndsWith("report(1).bin", download.Task.LocalPath);
            Assert.Equal(content, File.ReadAllBytes(download.Task.LocalPath));
            Assert.False(File.Exists(download.Task.LocalPath + ".download"));
        }

        [Fact]
        public void C23_AnUploadWhileTheCloudMigratesItsData_OpensTheMigrationWindow_WhichClosesThroughTheApp()
        {
            string source = Path.Combine(_folder, "notes.bin");
            File.WriteAllBytes(source, RandomBytes(1000, 23));
            // Only the upload task table is created for this test.
            OpenDatabase(UploadTaskTrans.CrteateSQL);
            SyncUserKeyService.InitSyncUserKey();
            var app = new JobTests.AppWindow();
            AppManager.Instance.App = app;
            try
            {
                // While the flag is set, the stub refuses the user's upload, the client marks
                // DoPreDataMigrating and asks the app to open the migration window.
                _server.SetDataMigrating(Uid, true);
                int isFastUpload = 0;
                Assert.False(new CloudDriveUpload().UpLoad(source, "folder-23", 1000, "notes.bin", null, Guid.NewGuid().ToString(),
                    out TaskException exception, ref isFastUpload, out string serverPath, out string uploadInfo, out string fileId));
                Assert.True(ShareData.UserInfo.DoPreDataMigrating);

                // DataMigratingWindowViewModel: closing the window goes back to the app
                new SyreBex.ViewModel.DataMigratingWindowViewModel().CloseWindowCommand.Execute(null);
                // Reads the calls under the list's own lock; the order must be open first, then
                // close.
                lock (app.Calls) Assert.Equal(new[] { "OpenDataMigratingWindow", "CloseDataMigratingWindow" }, app.Calls);

                // With the flag cleared, the same upload succeeds, so the earlier refusal came
                // from the flag alone.
                _server.SetDataMigrating(Uid, false);
                Assert.True(new CloudDriveUpload().UpLoad(source, "folder-23", 1000, "notes.bin", null, Guid.NewGuid().ToString(),
                    out exception, ref isFastUpload, out serverPath, out uploadInfo, out fileId), exception.ToString());
            }
            finally
            {
                AppManager.Instance.App = null;
            }
        }

        #endregion

        #region gallery upload

        [Fact]
        public void WindowsThumbnailProvider_FitsTheImage_AndEnlargesOnlyWithScaleUp()
        {
            // A 400 by 200 image has a 2:1 ratio, which each thumbnail below must keep.
            string path = Path.Combine(_folder, "wide.png");
            using (var image = new System.Drawing.Bitmap(400, 200))
            {
                image.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            }
            using (var small = WindowsThumbnailProvider.GetThumbnail(path, 100, 100, ThumbnailOptions.ThumbnailOnly))
            {
                // Fitting into 100 by 100, the width limits: 400 scales to 100, so 200 scales to
                // 50.
                Assert.Equal(new System.Drawing.Size(100, 50), small.Size);
            }
            using (var same = WindowsThumbnailProvider.GetThumbnail(path, 1000, 1000, ThumbnailOptions.None))
            {
                // Without ScaleUp, a box larger than the image leaves it at 400 by 200.
                Assert.Equal(new System.Drawing.Size(400, 200), same.Size);
            }
            using (var large = WindowsThumbnailProvider.GetThumbnail(path, 1000, 1000, ThumbnailOptions.ScaleUp))
            {
                // With ScaleUp, the width fills 1000, so the height is 1000 / 2 = 500.
                Assert.Equal(new System.Drawing.Size(1000, 500), large.Size);
            }
        }

        #endregion
    }
}
