using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Model.SQLiteTableTrans;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Service;
using SyreBex.Service.UpDownLoad;
using SyreBex.Utils;
using Xunit;

namespace RalvaNia.Tests
{
    /// <summary>
    /// Part 010 transfers against the replacement cloud (stubs/CloudServer, in-process): the drive
    /// upload with its encrypted slices and the sliced download the transfer list runs (C12), the
    /// upload refused while the cloud migrates the data (C23), and the gallery photo upload of the
    /// sync (SyncUploadFiles).
    /// </summary>
    [Collection("SQLiteDBHelper")]
    public class TransferTests : IDisposable
    {
        private const string Uid = "transfer-user";

        private readonly CloudServer.Server _server = new CloudServer.Server();

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "TransferTests_" + Guid.NewGuid().ToString("N"));

        private class BiLog : SyreBex.Interface.IBiLog
        {
            public void OperateLog(UpLogType logType, Dictionary<string, object> dicextend) { }
            public void OperateLog(UpLogType logType, string code, string info, Dictionary<string, object> dicextend) { }
            public void OperateLog(UpLogType logType, string msg, string serialnumber = null) { }
            public void OperateLog(UpLogType logType, string code, string info, string msg, string serialnumber = null) { }
        }

        public TransferTests()
        {
            Directory.CreateDirectory(_folder);
            if (AppManager.Instance.Bilog == null)
            {
                AppManager.Instance.Bilog = new BiLog();
            }
            _server.Start(0, 0);
            string[] tokens = _server.IssueTokens(Uid);
            ShareData.UserInfo = new UserInfoModel { AT = tokens[0], RT = tokens[1], UserId = Uid, CountryCode = "CN" };
            ShareData.UserPropertiesShow.CacheFileRealFolder = _folder;
            ShareData.UserPropertiesShow.Language = "zh-CN";
            ShareData.UserPropertiesShow.Version = "1.0.0";
            ShareData.LockToken = null;
            InterfaceDescription.SyncServerUrl = _server.BaseUrl;
            InterfaceDescription.CloudPhotoUrl = _server.BaseUrl;
        }

        public void Dispose()
        {
            _server.Stop();
            JobSetup.ForgetUser(Uid);
            try
            {
                Directory.Delete(_folder, true);
            }
            catch (IOException)
            {
            }
        }

        private void OpenDatabase(string createSql)
        {
            SQLiteDBHelper.Instance.InitialSQLite($"Data Source={Path.Combine(_folder, "gallery.dat")};Pooling=true;FailIfMissing=false;Password=pwd;Journal Mode=WAL");
            SQLiteDBHelper.Instance.ExecuteMulitNoQuerySQL(new List<string> { createSql });
        }

        private static byte[] RandomBytes(int length, int seed)
        {
            byte[] data = new byte[length];
            new Random(seed).NextBytes(data);
            return data;
        }

        #region C12 drive upload and download

        /// <summary>
        /// Downloads a drive file the way DownloadViewModel does: download address, then per slice
        /// its address, GetStream and DriveDownload into the partial file.
        /// </summary>
        private static string DownloadDriveFile(string fileId, string localPath, long totalLength)
        {
            DriveDownloadAddressResponseModel address = PCInterfaceFactory.Instance.HttpRequest<DriveDownloadAddressResponseModel>(
                DriveRequestType.GetDownloadAddress, null, "Get", null, null, "/drive/v1/files/" + fileId + "/downloadAddress");
            Assert.NotNull(address);
            Assert.NotEmpty(address.encFekList);
            DriveDownloadAddressObjectInfo objectInfo = address.objectInfoList[0];

            DownLoadHelper helper = new DownloadFromDrive();
            string started = null;
            helper.Started += path => started = path;
            long startPosition = helper.GetStartPosition(ShareData.LocalFileLocker, localPath, true, ".download",
                out TaskException taskException, out bool isUniqueId, out string tempLocalPath, false);
            Assert.Equal(TaskException.None, taskException);
            Assert.Equal(0, startPosition);
            for (int i = 0; i < objectInfo.objectKeys.Count; i++)
            {
                string url = string.Format("/drive/v1/objects/{0}/obsAddress?loadType=download&objectSize={1}&objectBucketId={2}&syncKey={3}&timeStamp={4}",
                    objectInfo.objectKeys[i], objectInfo.sliceSize, objectInfo.objectBucketId, objectInfo.synckeys[i], objectInfo.timeStamp);
                DriveGetSliceAddressResponseModel slice = PCInterfaceFactory.Instance.HttpRequest<DriveGetSliceAddressResponseModel>(
                    DriveRequestType.GetSliceAddress, null, "Get", null, null, url);
                Assert.NotNull(slice);
                using (Stream stream = helper.GetStream(slice.url, out int statusCode, out long length, 0, 100000, "", slice.headers))
                {
                    Assert.Equal(200, statusCode);
                    bool isLastSlice = i == objectInfo.objectKeys.Count - 1;
                    Assert.True(helper.DriveDownload(startPosition, totalLength, tempLocalPath, address.encFekList[0].encFek, address.encFekList[0].IV,
                        length, ".download", stream, 1, isLastSlice, out taskException), taskException.ToString());
                }
                startPosition += objectInfo.sliceSize;
            }
            helper.Dispose();
            return started ?? tempLocalPath;
        }

        [Fact]
        public void C12_DriveUpload_ThenSlicedDownload_GivesTheFileBack_AndASecondUploadIsRenamed()
        {
            _server.DriveSliceSize = 64 * 1024;
            byte[] content = RandomBytes(200 * 1000, 12);
            string source = Path.Combine(_folder, "report.bin");
            File.WriteAllBytes(source, content);

            // the upload keeps its breakpoint in the task row
            OpenDatabase(UploadTaskTrans.CrteateSQL);
            SyncUserKeyService.InitSyncUserKey();
            Assert.NotNull(ShareData.UserInfo.G_SyncUserKey);
            Assert.NotNull(ShareData.UserInfo.G_SyncUserKey_Sefek);

            CloudDriveUpload upload = new CloudDriveUpload();
            long position = 0;
            upload.Progressed += (p, variance) => position = p;
            int isFastUpload = 0;
            bool ok = upload.UpLoad(source, "folder-1", content.Length, "report.bin", null, Guid.NewGuid().ToString(),
                out TaskException exception, ref isFastUpload, out string serverPath, out string uploadInfo, out string fileId);
            Assert.True(ok, exception.ToString());
            Assert.False(string.IsNullOrEmpty(fileId));
            Assert.True(position > 3 * 64 * 1024, position.ToString());
            var breakpoint = Newtonsoft.Json.JsonConvert.DeserializeObject<SyreBex.Service.UpDownLoad.Drive.DriveBreakpointInfo>(uploadInfo);
            Assert.Equal(4, breakpoint.alreadyUploadSliceNum);
            Assert.Equal("client", breakpoint.driveUpStartInfo.uploadType);

            CloudServer.DriveFile stored = _server.State.User(Uid).DriveFiles[fileId];
            Assert.Equal(4, stored.ObjectKeys.Count);
            Assert.Equal("folder-1", stored.ParentFolder);
            // the slices are stored encrypted
            Assert.NotEqual(content.Take(100), _server.State.Objects[stored.ObjectKeys[0]].Take(100));

            string downloaded = DownloadDriveFile(fileId, Path.Combine(_folder, "down", "report.bin"), content.Length);
            Assert.Equal(content, File.ReadAllBytes(downloaded));
            Assert.False(File.Exists(downloaded + ".download"));

            // same content and name again: the server already has the content ("exist") and the
            // name is taken, so createComplete is retried under a new name
            CloudDriveUpload again = new CloudDriveUpload();
            Assert.True(again.UpLoad(source, "folder-1", content.Length, "report.bin", null, Guid.NewGuid().ToString(),
                out exception, ref isFastUpload, out serverPath, out uploadInfo, out string secondId), exception.ToString());
            Assert.Equal("report(1).bin", _server.State.User(Uid).DriveFiles[secondId].FileName);
            string second = DownloadDriveFile(secondId, Path.Combine(_folder, "down", "report.bin"), content.Length);
            Assert.Equal(Path.Combine(_folder, "down", "report(1).bin"), second);
            Assert.Equal(content, File.ReadAllBytes(second));
        }

        [Fact]
        public void C23_AnUploadWhileTheCloudMigratesItsData_OpensTheMigrationWindow_WhichClosesThroughTheApp()
        {
            string source = Path.Combine(_folder, "notes.bin");
            File.WriteAllBytes(source, RandomBytes(1000, 23));
            OpenDatabase(UploadTaskTrans.CrteateSQL);
            SyncUserKeyService.InitSyncUserKey();
            var app = new JobTests.AppWindow();
            AppManager.Instance.App = app;
            try
            {
                _server.SetDataMigrating(Uid, true);
                int isFastUpload = 0;
                Assert.False(new CloudDriveUpload().UpLoad(source, "folder-23", 1000, "notes.bin", null, Guid.NewGuid().ToString(),
                    out TaskException exception, ref isFastUpload, out string serverPath, out string uploadInfo, out string fileId));
                Assert.True(ShareData.UserInfo.DoPreDataMigrating);

                // DataMigratingWindowViewModel: closing the window goes back to the app
                new SyreBex.ViewModel.DataMigratingWindowViewModel().CloseWindowCommand.Execute(null);
                lock (app.Calls) Assert.Equal(new[] { "OpenDataMigratingWindow", "CloseDataMigratingWindow" }, app.Calls);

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

        private static readonly string GalleryFileInsert = "INSERT OR REPLACE INTO GalleryFile (UniqueId, FileId, VideoThumbId, Hash, CreateTime, FirstUpdateTime, ThumbFileId, LcdFileId, Size, RecycleAlbumId, RecycleTime, Guid, Expand, GalleryState, IsLocalUpload, LocalUploadTime, OriginalAlbumId, ServerAlbumId, Offset, LocalPath, OperateTime, CoverUniqueId, ContinuousType, ContinuousName, IsDeleted, FileName, AlbumId, IsFavorite, SavedFileType, CheckSumn, Sdsmtime, VideoDownloadLocalPath) VALUES (@UniqueId, @FileId, @VideoThumbId, @Hash, @CreateTime, @FirstUpdateTime, @ThumbFileId, @LcdFileId, @Size, @RecycleAlbumId, @RecycleTime, @Guid, @Expand, @GalleryState, @IsLocalUpload, @LocalUploadTime, @OriginalAlbumId, @ServerAlbumId, @Offset, @LocalPath, @OperateTime, @CoverUniqueId, @ContinuousType, @ContinuousName, @IsDeleted, @FileName, @AlbumId, @IsFavorite, @SavedFileType, @CheckSumn, @Sdsmtime, @VideoDownloadLocalPath);";

        private GalleryFile LocalFile(string name, byte[] content)
        {
            string path = Path.Combine(_folder, name);
            if (content != null)
            {
                File.WriteAllBytes(path, content);
            }
            string guid = Guid.NewGuid().ToString();
            return new GalleryFile
            {
                UniqueId = guid, Guid = guid, AlbumId = "default-album-1", ServerAlbumId = "default-album-1", FileName = name, LocalPath = path,
                Hash = content == null ? "0" : SyreBex.Utils.Helpers.FileHelper.GetFileMd5(path, out long size), Size = content?.Length ?? 0,
                CreateTime = 1600000000000, IsLocalUpload = true, SavedFileType = FileType.Image, FileType = FileType.Image,
                GalleryState = GalleryState.Thumbnail, Expand = "{\"rotate\":\"1\"}",
            };
        }

        [Fact]
        public void SyncUploadFiles_UploadsGalleryFiles_AndMovesTheirRowsToTheCloudIds()
        {
            // the tables the program makes for the user
            JobSetup.NewProcess();
            Assert.True(ClientInitialize.Instance.CreateTables());
            var trans = new GalleryFileTrans();
            byte[] photo = RandomBytes(70 * 1000, 5);
            GalleryFile file = LocalFile("beach.jpg", photo);
            GalleryFile gone = LocalFile("gone.jpg", null);
            string localId = file.UniqueId;
            SQLiteDBHelper.Instance.FastExecuteListSync(GalleryFileInsert, new[] { file, gone }, trans);
            File.WriteAllBytes(ShareData.CacheThumbNailFolder + localId, new byte[] { 1, 2, 3 });

            var done = new List<Tuple<GalleryFile, bool>>();
            Action<GalleryFile, bool> onSuccess = (f, needDelete) => done.Add(Tuple.Create(f, needDelete));
            Func<GalleryFile, bool> onCheck = f => false;
            SyncUploadFiles uploader = SyncUploadFiles.Instance;
            uploader.UploadSuccess += onSuccess;
            uploader.CheckExistFile += onCheck;
            try
            {
                uploader.UploadFiles(new List<GalleryFile> { gone, file });
            }
            finally
            {
                uploader.UploadSuccess -= onSuccess;
                uploader.CheckExistFile -= onCheck;
            }

            Assert.False(uploader.UploadStatus);
            Assert.Equal(0, uploader.UploadCount);
            Assert.Equal(2, done.Count);
            Assert.Same(gone, done[0].Item1);
            Assert.True(done[0].Item2);
            Assert.Same(file, done[1].Item1);
            Assert.False(done[1].Item2);

            CloudServer.PhotoFile cloud = _server.State.User(Uid).Files[file.UniqueId];
            Assert.NotEqual(localId, file.UniqueId);
            Assert.Equal(localId, file.Guid);
            Assert.Equal(cloud.FileId, file.FileId);
            Assert.Equal("beach.jpg", cloud.FileName);
            Assert.Equal("default-album-1", cloud.AlbumId);
            Assert.Equal(file.Hash, cloud.Hash);
            Assert.Equal(photo, _server.State.Objects[cloud.FileId]);
            Assert.True(File.Exists(ShareData.CacheThumbNailFolder + file.UniqueId));

            List<GalleryFile> rows = SQLiteDBHelper.Instance.ExecuteReaderList("SELECT * FROM GalleryFile WHERE Guid = '" + localId + "'", trans);
            Assert.Single(rows);
            Assert.Equal(file.UniqueId, rows[0].UniqueId);
            Assert.Equal(cloud.FileId, rows[0].FileId);
            Assert.Equal(GalleryState.Sync, rows[0].GalleryState);
        }

        [Fact]
        public void CloudPhotoUpLoadHelper_ReadsOrientationAndShotTime_FromExif()
        {
            var exif = new Dictionary<int, System.Drawing.Imaging.PropertyItem>();
            Assert.Equal("1", CloudPhotoUpLoadHelper.GetRotateAngle(exif));
            string path = Path.Combine(_folder, "no-exif.bin");
            File.WriteAllBytes(path, new byte[] { 1, 2, 3 });
            Assert.Empty(CloudPhotoUpLoadHelper.GetExifInstance(path));
            DateTime written = new DateTime(2020, 3, 4, 5, 6, 7);
            File.SetLastWriteTime(path, written);
            Assert.Equal(SyreBex.Utils.Helpers.TimeHelper.ConvertDateTimeToLong(written), CloudPhotoUpLoadHelper.GetCreateTime(path, exif));
        }

        [Fact]
        public void WindowsThumbnailProvider_FitsTheImage_AndEnlargesOnlyWithScaleUp()
        {
            string path = Path.Combine(_folder, "wide.png");
            using (var image = new System.Drawing.Bitmap(400, 200))
            {
                image.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            }
            using (var small = WindowsThumbnailProvider.GetThumbnail(path, 100, 100, ThumbnailOptions.ThumbnailOnly))
            {
                Assert.Equal(new System.Drawing.Size(100, 50), small.Size);
            }
            using (var same = WindowsThumbnailProvider.GetThumbnail(path, 1000, 1000, ThumbnailOptions.None))
            {
                Assert.Equal(new System.Drawing.Size(400, 200), same.Size);
            }
            using (var large = WindowsThumbnailProvider.GetThumbnail(path, 1000, 1000, ThumbnailOptions.ScaleUp))
            {
                Assert.Equal(new System.Drawing.Size(1000, 500), large.Size);
            }
        }

        #endregion
    }
}
