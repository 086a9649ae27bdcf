using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using Newtonsoft.Json;
using SyreBex.Common.Enum;
using SyreBex.Common.EventParameter;
using SyreBex.Common.Mvvm;
using SyreBex.Common.Virtualization;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Model.SQLiteTableTrans;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Model.UpdateModels;
using SyreBex.Service;
using SyreBex.Service.Static;
using SyreBex.Service.UpDownLoad.Drive;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using SyreBex.ViewModel;
using SyreBex.ViewModel.Base.Proxy;
using Xunit;
using TaskStatus = SyreBex.Common.Enum.TaskStatus;

namespace RalvaNia.Tests
{
    /// <summary>
    /// SyreBex.ViewModel (RalvaNia.ViewModel) against the replacement cloud (stubs/CloudServer) in-process:
    /// the transfer list's task view models (C11), the portal calls reaching Portal.Business (C8),
    /// the update check, "later" and package download (C17) and the space management's per-type
    /// space and delete (C15). View models holding WPF types (Visibility, RoutedEventArgs) can't
    /// load under Mono: for those the work beneath is run through the classes they call.
    /// </summary>
    [Collection("SQLiteDBHelper")]
    public class ViewModelTests : IDisposable
    {
        private readonly CloudServer.Server _server = new CloudServer.Server();

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ViewModelTests_" + Guid.NewGuid().ToString("N"));

        private string _uid;

        public ViewModelTests()
        {
            Directory.CreateDirectory(_folder);
            _server.Start(0, 0);
            JobSetup.Common(_server);
        }

        public void Dispose()
        {
            _server.Stop();
            JobSetup.Forget();
            if (_uid != null)
            {
                JobSetup.NewProcess();
                JobSetup.ForgetUser(_uid);
            }
            try
            {
                Directory.Delete(_folder, true);
            }
            catch (IOException)
            {
            }
        }

        private static byte[] RandomBytes(int length, int seed)
        {
            byte[] data = new byte[length];
            new Random(seed).NextBytes(data);
            return data;
        }

        /// <summary>
        /// The transfer window's side (TransferWindowViewModel, which holds WPF types): the
        /// transferred sizes the task view models report, kept as it keeps them (C11, and C12 in
        /// TransferTests).
        /// </summary>
        internal class TransferWindow : ITransferManager
        {
            private readonly object _locker = new object();
            public long DownloadSize, UploadSize;
            public void RefreshDownLoadSize(long size, bool isTaskEmpty = false) { lock (_locker) DownloadSize = isTaskEmpty ? 0 : Math.Max(0, DownloadSize + size); }
            public void RefreshUploadSize(long size) { lock (_locker) UploadSize = size; }
            public long GetDownLoadSuccessedSize() { lock (_locker) return DownloadSize; }
            public long GetUploadSuccessedSize() { lock (_locker) return UploadSize; }
            public void UploadCloudDrive(int taskType, string uploadserverpath) { }
            public void UploadGallery(string albumId) { }
            public void SelectGalleryUploadFiles() { }
            public void UploadCloudDisk(int uploadtype, string serverpath) { }
            public void CloudDiskDragDrop(string serverpath) { }
            public readonly List<object> Downloads = new List<object>();
            public void AddDownloadTasks<T>(List<T> transferTask, TaskType taskType) { lock (_locker) Downloads.AddRange(transferTask.Cast<object>()); }
            public void GetSelectAlbumId(string albumId) { }
            public void PCDragUpload() { }
            public void GalleryPicDetail(bool isGalleryPicDetail) { }
            public void ShowPortalTriggerTransferError(string error) { }
            public bool ExsitLoadingTask(string fileName) { return false; }
            public string ExsitCompleteTask(string uniqueId) { return string.Empty; }
            public void DriveDownloadFilesAsync<T>(T data) { }
            public void DragDropUploadCloudDrive(string uploadserverpath) { }
        }

        #region C11 transfer list: upload and download task view models

        private const int SliceSize = 64 * 1024;

        /// <summary>
        /// Collects the states in which TaskManager reports a view model's task as ended.
        /// </summary>
        private sealed class Ends<T> : IDisposable where T : CloudTask, new()
        {
            private readonly ITaskAction<T> _action;
            public readonly List<TaskStatus> States = new List<TaskStatus>();

            public Ends(ITaskAction<T> action)
            {
                _action = action;
                TaskManager<T>.Instance.TaskCompelete += OnEnd;
            }

            private void OnEnd(ITaskAction<T> action)
            {
                if (action == _action)
                {
                    lock (States) States.Add(action.GetTask().TaskStatus);
                }
            }

            public TaskStatus WaitFor(int count)
            {
                Assert.True(JobSetup.Wait(() => { lock (States) return States.Count >= count; }, 60000), "the task did not end");
                lock (States) return States[count - 1];
            }

            public void Dispose()
            {
                TaskManager<T>.Instance.TaskCompelete -= OnEnd;
            }
        }

        /// <summary>
        /// Pauses the task view model from its transfer thread once two slices have gone through.
        /// </summary>
        private static void PauseInTheThirdSlice<T>(CloudTaskViewModel<T> vm) where T : CloudTask, new()
        {
            bool paused = false;
            vm.Task.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "Position" && vm.Task.Position > 2 * SliceSize && !paused)
                {
                    paused = true;
                    vm.Pause(false, false);
                }
            };
        }

        [Fact]
        public void C11_UploadAndDownloadTaskViewModels_RunThroughTaskManager_PauseMidway_AndResumeToTheSameFile()
        {
            _uid = JobSetup.SignIn(_server, "c11");
            JobSetup.NewProcess();
            ShareData.Sqlite3DBPwd = "c11key";
            Assert.NotNull(SaveManager.Instance.DownloadTaskTrans);
            SQLiteDBHelper.Instance.ExecuteMulitNoQuerySQL(new List<string> { UploadTaskTrans.CrteateSQL, DownloadTaskTrans.CrteateSQL });
            string oldDownloadFolder = ShareData.UserPropertiesShow.DownLoadFolder;
            IQuerySpace oldQuerySpace = AppManager.Instance.QuerySpace;
            ITransferManager oldTransfer = AppManager.Instance.TransferManager;
            ShareData.UserPropertiesShow.DownLoadFolder = _folder;
            AppManager.Instance.QuerySpace = RefaceSpace.Instance;
            AppManager.Instance.TransferManager = new TransferWindow();
            ShareData.LastRefaceSpaceTime = DateTime.MinValue;
            TaskManager<UploadTask>.Instance.Init(1);
            TaskManager<DownloadTask>.Instance.Init(1);

            _server.DriveSliceSize = SliceSize;
            byte[] content = RandomBytes(8 * SliceSize - 1000, 11);
            string source = Path.Combine(_folder, "report.bin");
            File.WriteAllBytes(source, content);
            int objectsBefore;
            lock (_server.State.Sync) objectsBefore = _server.State.Objects.Count;

            // upload (drive file): paused after two slices, resumed from its breakpoint
            var upload = new UploadViewModel(new UploadTask
            {
                TaskType = TaskType.FilesUpload, TransferId = Guid.NewGuid().ToString(), FileName = "report.bin", LocalPath = source,
                TotalLength = content.Length, RelativePath = "folder-11", StartTime = DateTime.Now,
            });
            PauseInTheThirdSlice(upload);
            // the upload list (BaseListViewModel) adds it to the shared task cache, and its pages read it from there
            var uploads = CloudTaskCacheSource<UploadViewModel, UploadTask>.Instance;
            var page = new VirtualizingObservableCollection<UploadViewModel>(new CloudTaskPageProvider<UploadViewModel, UploadTask>(), null, null, 100, 100);
            int listed = page.Count;
            uploads.Add(upload);
            page.Add(upload);
            Assert.Equal(listed + 1, page.Count);
            Assert.Same(upload, page[page.IndexOf(upload)]);
            using (var ends = new Ends<UploadTask>(upload))
            {
                upload.StartToThreadPool();
                Assert.Equal(TaskStatus.Paused, ends.WaitFor(1));
                var breakpoint = JsonConvert.DeserializeObject<DriveBreakpointInfo>(upload.Task.OriginalFileLocalPath);
                Assert.InRange(breakpoint.alreadyUploadSliceNum, 2, 7);
                Assert.Null(upload.helper);

                upload.Resume(false);
                Assert.Equal(TaskStatus.Successed, ends.WaitFor(2));
            }
            string fileId = upload.Task.FileId;
            Assert.False(string.IsNullOrEmpty(fileId));
            CloudServer.DriveFile stored;
            lock (_server.State.Sync)
            {
                stored = _server.State.User(_uid).DriveFiles[fileId];
                // each slice went up once: the resumed run went on from the breakpoint
                Assert.Equal(8, stored.ObjectKeys.Count);
                Assert.Equal(objectsBefore + 8, _server.State.Objects.Count);
            }
            Assert.Equal("report.bin", stored.FileName);
            Assert.Equal("folder-11", stored.ParentFolder);
            Assert.True(uploads.GetPositionSum() >= content.Length);
            Assert.True(page.Remove(upload));
            Assert.True(uploads.Remove(upload));
            Assert.Equal(listed, page.Count);
            Assert.DoesNotContain(upload, uploads);

            // download of the same drive file: paused inside a slice, resumed from the partial file
            string target = Path.Combine(_folder, "down", "report.bin");
            var download = new DownloadViewModel(new DownloadTask
            {
                TaskType = TaskType.下载文件, TransferId = Guid.NewGuid().ToString(), FileId = fileId, FileName = "report.bin",
                UniqueId = stored.Sha256, TotalLength = content.Length, LocalPath = target, StartTime = DateTime.Now,
            });
            PauseInTheThirdSlice(download);
            using (var ends = new Ends<DownloadTask>(download))
            {
                download.StartToThreadPool();
                TaskStatus first = ends.WaitFor(1);
                Assert.True(first == TaskStatus.Paused, first + " " + download.TaskException + " " + download.TaskMessage);
                Assert.True(File.Exists(target + ".download"));
                Assert.False(File.Exists(target));

                download.Resume(false);
                Assert.Equal(TaskStatus.Successed, ends.WaitFor(2));
            }
            Assert.Equal(TaskException.None, download.TaskException);
            Assert.Equal(content, File.ReadAllBytes(target));
            Assert.False(File.Exists(target + ".download"));

            // a finished task is not started again
            download.StartToThreadPool();
            Assert.Equal(TaskStatus.Successed, download.Task.TaskStatus);
            ShareData.UserPropertiesShow.DownLoadFolder = oldDownloadFolder;
            AppManager.Instance.QuerySpace = oldQuerySpace;
            AppManager.Instance.TransferManager = oldTransfer;
        }

        #endregion

        #region C8 portal calls to Portal.Business

        /// <summary>
        /// The main window's side the portal calls reach: MainWindowViewModel (AppManager.Global)
        /// and PurchaseSpaceWindow (AppManager.PurchaseSpace) hold WPF types and can't load here.
        /// </summary>
        private class MainWindowSide : IGlobal, IPurchaseSpace
        {
            public readonly List<string> Calls = new List<string>();
            public readonly List<PageType> Pages = new List<PageType>();
            public void RefreshPC(string json) { }
            public void Init() { }
            public void SkipToPage(PageType pageType) { Pages.Add(pageType); }
            public void DeleteLocalUserInfoFiles() { }
            public void StopTaskSyncShowMessageWindow() { }
            public void QuerySyncSwitchOpen() { }
            public void OpenSyncFolder() { }
            public void LoadedPage(string pageName) { Calls.Add("LoadedPage " + pageName); }
            public void CloseUpPage(string param) { Calls.Add("CloseUpPage " + param); }
        }

        /// <summary>A short silent recording (8 kHz, 16 bit, mono; also AppTests' sound file).</summary>
        internal static byte[] Wave()
        {
            const int samples = 800;
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write("RIFF".ToCharArray());
                writer.Write(36 + samples * 2);
                writer.Write("WAVEfmt ".ToCharArray());
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(8000);
                writer.Write(16000);
                writer.Write((short)2);
                writer.Write((short)16);
                writer.Write("data".ToCharArray());
                writer.Write(samples * 2);
                writer.Write(new byte[samples * 2]);
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// PortalControlViewModel hands a portal call to the class SyreBex.Portal.Business.&lt;Proxy&gt;
        /// and its method by name; the view model can't load here (its command takes a WPF
        /// RoutedEventArgs), so the test calls those classes as the dispatch does.
        /// </summary>
        [Fact]
        public void C8_PortalCalls_SwitchTheModule_CloseThePurchasePage_AndPlayACloudRecording()
        {
            _uid = JobSetup.SignIn(_server, "c8");
            var said = new List<PCCallPortalEventArgs>();
            Action<PCCallPortalEventArgs> listen = e => { lock (said) said.Add(e); };
            Messenger.Instance().Register("SoundPlayPCCallCommand", listen);
            Messenger.Instance().Register("SoundEndPCCallCommand", listen);
            IApp oldApp = AppManager.Instance.App;
            IGlobal oldGlobal = AppManager.Instance.Global;
            IPurchaseSpace oldPurchase = AppManager.Instance.PurchaseSpace;
            ISoundPlayManager oldPlayer = AppManager.Instance.SoundPlayManager;
            var main = new MainWindowSide();
            AppManager.Instance.App = new JobTests.AppWindow();
            AppManager.Instance.Global = main;
            AppManager.Instance.PurchaseSpace = main;
            // as App registers it
            AppManager.Instance.SoundPlayManager = new SyreBex.SoundPlayManager();
            try
            {
                // the module name comes bare or as a JSON string
                var global = new SyreBex.Portal.Business.Global();
                global.ChangeModule("\"Gallery\"");
                global.ChangeModule("CloudView");
                global.PageLoaded("purchase");
                global.CloseUpPage("{\"close\":true}");
                Assert.Equal(new List<PageType> { PageType.Gallery, PageType.CloudView }, main.Pages);
                Assert.Equal(new[] { "LoadedPage purchase", "CloseUpPage {\"close\":true}" }, main.Calls);

                // a recording on the cloud: its address is asked for, the player loads it and tells the page it plays
                _server.AddNspFile("/Recorder/r1.wav", Wave());
                var sound = new SyreBex.Portal.Business.SoundRecording();
                sound.Play("{\"fullpath\":\"/Recorder/r1.wav\",\"name\":\"r1\"}");
                Assert.True(JobSetup.Wait(() => { lock (said) return said.Count >= 1; }), "the recording did not play");
                lock (said)
                {
                    Assert.Equal("Play", said[0].MethodName);
                    Assert.Equal(new object[] { "/Recorder/r1.wav" }, said[0].ArrParams);
                }

                // one the cloud doesn't have: the playing ends and the page is told
                sound.Play("{\"fullpath\":\"/Recorder/none.wav\",\"name\":\"none\"}");
                lock (said)
                {
                    Assert.Equal(2, said.Count);
                    Assert.Equal("End", said[1].MethodName);
                    Assert.Equal(new object[] { true }, said[1].ArrParams);
                }
                Assert.Null(((SyreBex.SoundPlayManager)AppManager.Instance.SoundPlayManager).Current);
            }
            finally
            {
                AppManager.Instance.App = oldApp;
                AppManager.Instance.Global = oldGlobal;
                AppManager.Instance.PurchaseSpace = oldPurchase;
                AppManager.Instance.SoundPlayManager = oldPlayer;
            }
        }

        /// <summary>
        /// A recording the portal asks to download (with the default download folder set, no
        /// folder dialog) is queued under the recording module's folder: the task's file name is
        /// ModuleType.Sound's name, then the recording's name and extension; the transfer list's
        /// DownloadViewModel then finds its address on the cloud disk and fetches it. Photos the
        /// portal asks to download are queued under the gallery's folder with the names their
        /// cloud addresses carry, and fetched from the cloud; one the cloud doesn't have is left out.
        /// </summary>
        [Fact]
        public void C8_PortalDownloads_ARecordingIsQueuedInTheSoundFolder_PhotosTheCloudHasInTheGalleryFolder_AndEachIsFetched()
        {
            _uid = JobSetup.SignIn(_server, "c8rec");
            IApp oldApp = AppManager.Instance.App;
            ITransferManager oldTransfer = AppManager.Instance.TransferManager;
            int oldDefaultFolder = ShareData.UserPropertiesShow.IsDefaultDownLoadFolder;
            string oldDownloadFolder = ShareData.UserPropertiesShow.DownLoadFolder;
            var transfers = new TransferWindow();
            AppManager.Instance.TransferManager = transfers;
            ShareData.UserPropertiesShow.IsDefaultDownLoadFolder = (int)IsDefaultDownLoadFolderEnum.YES;
            try
            {
                new SyreBex.Portal.Business.SoundRecording().Download(
                    "[{\"name\":\"call 1\",\"fullpath\":\"/Hicloud/devA/media/recording/r1.amr\",\"size\":\"400\"}]");
                var task = Assert.IsType<DownloadTask>(Assert.Single(transfers.Downloads));
                Assert.Equal("Sound" + Path.DirectorySeparatorChar + "call 1.amr", task.FileName);
                Assert.Equal("/Hicloud/devA/media/recording/r1.amr", task.RelativePath);

                byte[] recording = RandomBytes(400, 8);
                _server.AddNspFile(task.RelativePath, recording);
                ShareData.UserPropertiesShow.DownLoadFolder = _folder;
                TaskManager<DownloadTask>.Instance.Init(ShareData.PcclientProperties.DownloadThreadCount);
                var download = new SyreBex.ViewModel.DownloadViewModel(task, true);
                download.StartToThreadPool();
                Assert.True(JobSetup.Wait(() => task.TaskStatus == TaskStatus.Successed || task.TaskStatus == TaskStatus.Error));
                Assert.True(task.TaskStatus == TaskStatus.Successed, download.TaskException + " " + download.TaskMessage);
                Assert.Equal(recording, File.ReadAllBytes(task.LocalPath));

                // two photos on the cloud and an id it doesn't know, sent as the portal sends them (objects without an array)
                byte[][] photos = { RandomBytes(300, 81), RandomBytes(500, 82) };
                var ids = new List<string>();
                lock (_server.State.Sync)
                {
                    foreach (byte[] photo in photos)
                    {
                        string fileId = _server.State.NewId("obj");
                        _server.State.Objects[fileId] = photo;
                        var f = new CloudServer.PhotoFile { UniqueId = _server.State.NewId("p"), FileId = fileId, FileName = "beach " + ids.Count + ".jpg", AlbumId = "default-album-1", Size = photo.Length };
                        _server.State.User(_uid).Files[f.UniqueId] = f;
                        ids.Add(f.UniqueId);
                    }
                }
                AppManager.Instance.App = new JobTests.AppWindow();
                new SyreBex.Portal.Business.Gallery().Download(string.Join(",", ids.Concat(new[] { "p-unknown" }).Select((id, i) =>
                    "{\"albumId\":\"default-album-1\",\"uniqueId\":\"" + id + "\",\"fileSize\":" + (i < 2 ? photos[i].Length : 100) + "}")));
                Assert.True(JobSetup.Wait(() => transfers.Downloads.Count > 1), "no photo was queued");
                var queued = transfers.Downloads.Skip(1).Cast<DownloadTask>().ToList();
                Assert.Equal(ids, queued.Select(t => t.UniqueId));
                foreach (DownloadTask photoTask in queued)
                {
                    new SyreBex.ViewModel.DownloadViewModel(photoTask, true).StartToThreadPool();
                }
                Assert.True(JobSetup.Wait(() => queued.All(t => t.TaskStatus == TaskStatus.Successed || t.TaskStatus == TaskStatus.Error)));
                for (int i = 0; i < photos.Length; i++)
                {
                    Assert.Equal(TaskStatus.Successed, queued[i].TaskStatus);
                    Assert.Equal("Gallery" + Path.DirectorySeparatorChar + "beach " + i + ".jpg", queued[i].FileName);
                    Assert.Equal(photos[i], File.ReadAllBytes(queued[i].LocalPath));
                }

                // a recording whose path has no extension is queued, without one, with the rest of its batch
                new SyreBex.Portal.Business.SoundRecording().Download(
                    "[{\"name\":\"call 2\",\"fullpath\":\"/Hicloud/devA/media/recording/r2\",\"size\":\"10\"},{\"name\":\"call 3\",\"fullpath\":\"/Hicloud/devA/media/recording/r3.amr\",\"size\":\"10\"}]");
                Assert.Equal(new[] { "Sound" + Path.DirectorySeparatorChar + "call 2", "Sound" + Path.DirectorySeparatorChar + "call 3.amr" },
                    transfers.Downloads.Skip(3).Cast<DownloadTask>().Select(t => t.FileName));
            }
            finally
            {
                TaskManager<DownloadTask>.Instance.UnInit();
                AppManager.Instance.App = oldApp;
                AppManager.Instance.TransferManager = oldTransfer;
                ShareData.UserPropertiesShow.IsDefaultDownLoadFolder = oldDefaultFolder;
                ShareData.UserPropertiesShow.DownLoadFolder = oldDownloadFolder;
            }
        }

        #endregion

        #region C17 software update

        private class UpgradeWindows : IUpgrade
        {
            public readonly List<UpdateParameterModel> Reminders = new List<UpdateParameterModel>();
            public readonly List<UpdateParameterModel> Downloads = new List<UpdateParameterModel>();
            public void ShowUpdateReminderWindow(UpdateParameterModel model) { lock (Reminders) Reminders.Add(model); }
            public void ShowUpdateDownLoadWindow(UpdateParameterModel model) { lock (Downloads) Downloads.Add(model); }
            public bool GetMainWindowState() { return false; }
        }

        [Fact]
        public void C17_UpdateCheck_FindsTheNewerVersion_DownloadsAVerifiedPackage_AndLaterPostponesTheReminder()
        {
            UpdateHelper ini = UpdateHelper.Instance;
            string oldConfigVersion = ini.GetConfigValueFromLocalIniFile("configVersion");
            string oldLazy = ini.GetConfigValueFromLocalIniFile("LazyUpdata");
            IUpgrade oldUpgrade = AppManager.Instance.Upgrade;
            bool oldAutoCheck = ShareData.UserPropertiesShow.IsAutoCheckUpdate;
            string version = ShareData.UserPropertiesShow.Version;
            var windows = new UpgradeWindows();
            try
            {
                ini.WriteConfigValueToLocalIniFile("configVersion", "0");
                ini.WriteConfigValueToLocalIniFile("LazyUpdata", "false");
                AppManager.Instance.Upgrade = windows;
                ShareData.UserPropertiesShow.IsAutoCheckUpdate = true;
                UpdateSoftwareManager manager = UpdateSoftwareManager.Instance;

                // nothing published
                Assert.Null(manager.CheckUpdate(CheckUpdaeStatuTimeTypes.ClientInitToCheckUpdate));
                Assert.Equal(UpdateStateTypes.Newest, manager.RequestCheckUpgrade(CheckUpdaeStatuTimeTypes.Force).UpdateStateType);

                // a newer version
                byte[] package = RandomBytes(300 * 1000, 17);
                string notes = "<resource><zh-CN><item name=\"n1\" value=\"faster/nfixes\"/></zh-CN></resource>";
                _server.PublishUpdate("12.1.0.0", package, false, notes);
                UpdateParameterModel update = manager.CheckUpdate(CheckUpdaeStatuTimeTypes.ClientInitToCheckUpdate);
                Assert.NotNull(update);
                Assert.Equal("12.1.0.0", update.Version);
                Assert.False(update.ForceUpgrade);
                Assert.Equal(UpdateStateTypes.UpdateLow, update.UpdateStateType);
                Assert.Equal(CheckUpdaeStatuTimeTypes.ClientInitToCheckUpdate, update.CheckUpdaeStatuTimeType);
                Assert.Equal(package.Length, update.PackageFileInfo.size);
                Assert.False(string.IsNullOrEmpty(update.Etag));
                Assert.Equal("1", update.CloudConfigVersion);

                // the download window's work: the package, checked with the published sha256, and the notes
                string packageFile = Path.Combine(_folder, Path.GetFileName(update.PackageFileInfo.url));
                using (var client = new WebClient())
                {
                    client.DownloadFile(new Uri(update.PackageFileInfo.url), packageFile);
                    Assert.Equal(notes, Encoding.UTF8.GetString(client.DownloadData(update.UpdateNoteInfo.url)));
                }
                Assert.Equal(package, File.ReadAllBytes(packageFile));
                Assert.Equal(update.PackageFileInfo.hash.ToUpper(), UpdateHelper.HashFile(packageFile, "sha256").ToUpper());

                // once the package's config version is recorded (as the install does) only a
                // manual check still offers it; a client at that version is up to date
                ini.WriteConfigValueToLocalIniFile("configVersion", update.CloudConfigVersion);
                Assert.Null(manager.CheckUpdate(CheckUpdaeStatuTimeTypes.AfterLogin));
                Assert.Equal(UpdateStateTypes.UpdateLow, manager.RequestCheckUpgrade(CheckUpdaeStatuTimeTypes.Force).UpdateStateType);
                ShareData.UserPropertiesShow.Version = "12.1.0.0";
                Assert.Equal(UpdateStateTypes.Newest, manager.RequestCheckUpgrade(CheckUpdaeStatuTimeTypes.Force).UpdateStateType);
                ShareData.UserPropertiesShow.Version = version;
                ini.WriteConfigValueToLocalIniFile("configVersion", "0");

                // after sign-in the reminder opens
                manager.CheckUpdateAfterLogin().Wait();
                Assert.Equal("12.1.0.0", Assert.Single(windows.Reminders).Version);

                // "later": closing the choice without one postpones nothing; a choice of 60 minutes
                // marks the next start for the update and keeps the reminder away meanwhile
                Messenger.Instance().Notify("LazyUpdateSoftWare", 0);
                Assert.Equal("false", ini.GetConfigValueFromLocalIniFile("LazyUpdata"));
                Messenger.Instance().Notify("LazyUpdateSoftWare", 60);
                Assert.Equal("true", ini.GetConfigValueFromLocalIniFile("LazyUpdata"));
                Assert.InRange(manager.LazyUpdateTime.Value, DateTime.Now.AddMinutes(59), DateTime.Now.AddMinutes(61));
                manager.CheckUpdateAfterLogin().Wait();
                Assert.Single(windows.Reminders);

                // a forced update is not postponed
                _server.PublishUpdate("12.2.0.0", package, true, notes);
                manager.CheckUpdateAfterLogin().Wait();
                Assert.Equal(2, windows.Reminders.Count);
                Assert.Equal("12.2.0.0", windows.Reminders[1].Version);
                Assert.True(windows.Reminders[1].ForceUpgrade);
                Assert.Equal(UpdateStateTypes.UpdateHigh, windows.Reminders[1].UpdateStateType);
                Assert.Empty(windows.Downloads);
            }
            finally
            {
                ini.WriteConfigValueToLocalIniFile("configVersion", oldConfigVersion);
                ini.WriteConfigValueToLocalIniFile("LazyUpdata", oldLazy);
                AppManager.Instance.Upgrade = oldUpgrade;
                ShareData.UserPropertiesShow.IsAutoCheckUpdate = oldAutoCheck;
                ShareData.UserPropertiesShow.Version = version;
            }
        }

        #endregion

        #region C15 space management

        [Fact]
        public void C15_SpaceManagement_PerTypeSpace_AndDeletingTheHarassmentInterceptionData()
        {
            _uid = JobSetup.SignIn(_server, "c15");
            lock (_server.State.Sync)
            {
                CloudServer.UserData user = _server.State.User(_uid);
                user.Files["p1"] = new CloudServer.PhotoFile { UniqueId = "p1", FileId = "p1", Size = 4000 };
                user.Files["p2"] = new CloudServer.PhotoFile { UniqueId = "p2", FileId = "p2", Size = 600, InRecycle = true };
                user.DriveFiles["d1"] = new CloudServer.DriveFile { Id = "d1", Size = 20000 };
            }
            _server.AddContact(_uid, "Li", "10086");
            _server.AddContact(_uid, "Wang", "10010");
            _server.AddNspFile("/Hicloud/devA/sysdata/PhoneManager_block.db", new byte[1200]);
            _server.AddNspFile("/Hicloud/devA/sysdata/settings.db", new byte[300]);
            _server.AddNspFile("/Hicloud/devB/sysdata/phonemanager_calls.db", new byte[800]);
            _server.AddNspFile("/Hicloud/devA/media/recording/r1.amr", new byte[400]);
            _server.AddNspFile("/Hicloud/devB/media/recording/r2.amr", new byte[250]);
            _server.AddNspFile("/Sync/note/n1.txt", new byte[50]);

            // CloudSpaceManagementWindow's view model. Its constructors build the bound model,
            // whose Visibility fields (PresentationCore) can't load here; GetItemSpace and
            // DeleteMessage, which the window calls, read none of what they build but the
            // lock GetItemSpace takes around the list it adds the item to.
            var vm = (CloudSpaceManagementViewModel)FormatterServices.GetUninitializedObject(typeof(CloudSpaceManagementViewModel));
            typeof(CloudSpaceManagementViewModel).GetField("SyncObj", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(vm, new object());

            // PICTURE: the cloud photos and their recycle bin
            CloudSpaceItem pictures = vm.GetItemSpace(CloudSpaceType.PICTURE, new List<CloudSpaceItem>());
            Assert.Equal(4600, pictures.Size);
            Assert.Equal(600, pictures.RecySize);
            // MEDIA_COLLECT: the drive's use
            Assert.Equal(20000, vm.GetItemSpace(CloudSpaceType.MEDIA_COLLECT, new List<CloudSpaceItem>()).Size);
            // ADDRESSBOOK: the contact count; NOTES: the size of the note folder
            Assert.Equal("2", vm.GetItemSpace(CloudSpaceType.ADDRESSBOOK, new List<CloudSpaceItem>()).Number);
            Assert.Equal(50, vm.GetItemSpace(CloudSpaceType.NOTES, new List<CloudSpaceItem>()).Size);
            // MEDIA_RECODE: the recording folders of every device under /Hicloud
            CloudSpaceItem recordings = vm.GetItemSpace(CloudSpaceType.MEDIA_RECODE, new List<CloudSpaceItem>());
            Assert.Equal(650, recordings.Size);
            Assert.Equal("2", recordings.Number);
            // HARASSMENT_INTERCEPTION: the phone manager files in each device's sysdata
            Assert.Equal(2000, vm.GetItemSpace(CloudSpaceType.HARASSMENT_INTERCEPTION, new List<CloudSpaceItem>()).Size);

            // deleting it removes those files only, and the type has no space left
            Assert.Equal(DeleteResult.OK, vm.DeleteMessage(CloudSpaceType.HARASSMENT_INTERCEPTION));
            Assert.Null(vm.GetItemSpace(CloudSpaceType.HARASSMENT_INTERCEPTION, new List<CloudSpaceItem>()));
            Assert.True(_server.State.NspFiles.ContainsKey("/Hicloud/devA/sysdata/settings.db"));
            Assert.True(_server.State.NspFiles.ContainsKey("/Hicloud/devA/media/recording/r1.amr"));
            Assert.Equal(650, vm.GetItemSpace(CloudSpaceType.MEDIA_RECODE, new List<CloudSpaceItem>()).Size);

            // a second delete finds nothing to delete
            Assert.Equal(DeleteResult.NOK, vm.DeleteMessage(CloudSpaceType.HARASSMENT_INTERCEPTION));
        }

        #endregion
    }
}
