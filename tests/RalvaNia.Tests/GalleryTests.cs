/*
 * Runs the gallery's sync, briefing, download, zoom and preview code against a CloudServer started
 * in-process for each test, with a fresh user id and a fresh temp folder. The constructor points
 * every service URL at that server, issues the user's tokens, initializes the user's database,
 * swaps AppManager's Gallery, GalleryAlbums and App for the nested recording classes, and seeds
 * one AlbumLocalVersion row. Dispose stops the server, puts the saved AppManager members back and
 * deletes the user's folders. A test seeds the cloud through CloudPhoto or CloudAlbum, brings it
 * down with SyncDownAndLoad, changes photos or albums as a view model would, runs RunSync, then
 * checks cloud state through CloudRead and local rows through the SQL helpers. Background database
 * writes are awaited by polling with Eventually.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using SyreBex.Common;
using SyreBex.Common.Enum;
using SyreBex.Gallery.Model;
using SyreBex.Gallery.ViewModel;
using SyreBex.Gallery.ViewModel.Sync;
using SyreBex.Global;
using SyreBex.Global.Enums;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.ServiceModel.CloudPhoto;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Service;
using SyreBex.Service.Briefing;
using SyreBex.Service.Static;
using SyreBex.Service.Sync;
using SyreBex.Service.UpDownLoad;
using SyreBex.Service.UpDownLoad.CloudPhoto;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using SyreBex.ViewModel;
using Xunit;
using CloudFileInfo = SyreBex.Model.ServiceModel.FileInfo;

namespace RalvaNia.Tests
{
    /// <summary>
    /// SyreBex.Gallery.ViewModel, the gallery's cloud jobs (G1, G3-G7) and its zoom and preview (G2), against stubs/CloudServer in-process, through
    /// the classes the gallery view models call: SyncHelper joined with SyreBex.Gallery.ViewModel's SyncLocalOperation and
    /// SyncServiceOperation as SyreBex.ViewModel's MainWindowViewModel joins them, BriefingHelper, and the photo
    /// download task the transfer list builds (SyreBex.ViewModel's GalleryDownloadViewModel). The view models
    /// themselves (GalleryUserControlViewModel, GalleryViewModel) hold WPF-typed fields that Mono
    /// cannot load, so GalleryView and AlbumList below take their IGallery/IGalleryAlbums places:
    /// they hold the photos and albums the sync reads from those view models and only record the
    /// calls the program makes on them. A step a view model takes before the sync (a favourite, a
    /// delete, a new album) is the state it leaves on the photos and albums it holds, named at that
    /// step, which is what the sync reads; the view model's own database write there, and the rest
    /// of each job, are followed through the code (README).
    /// </summary>
    [Collection("SQLiteDBHelper")]
    public class GalleryTests : IDisposable
    {
        /// <summary>
        /// Album id that the recycle-bin fields point to; G1 finds its Album row with AlbumType
        /// "4", and MoveToRecycle writes it into both RecycleAlbumId and OriginalAlbumId.
        /// </summary>
        private const string Recycle = "default-album-3";

        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own server. The
        /// constructor starts it before any URL is read from it, and Dispose stops it.
        /// </summary>
        private readonly CloudServer.Server _server = new CloudServer.Server();

        /// <summary>
        /// "gallery-" plus 12 hex characters of a new GUID, 20 characters in all, so tests sharing
        /// the process never share a cloud user or a local database. The MD5 of this id names the
        /// roaming folder that Dispose deletes.
        /// </summary>
        private readonly string _uid = "gallery-" + Guid.NewGuid().ToString("N").Substring(0, 12);

        /// <summary>
        /// Becomes the cache folder, the root of G4's downloads and the home of G3's photo file.
        /// Dispose removes it.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "GalleryTests_" + Guid.NewGuid().ToString("N"));

        private readonly GalleryView _gallery = new GalleryView();

        private readonly AlbumList _albums = new AlbumList();

        /// <summary>
        /// Field initializers run before the constructor body, so these three capture AppManager's
        /// members before the constructor replaces them, and Dispose restores them.
        /// </summary>
        private readonly IGallery _savedGallery = AppManager.Instance.Gallery;

        private readonly IGalleryAlbums _savedAlbums = AppManager.Instance.GalleryAlbums;

        private readonly IApp _savedApp = AppManager.Instance.App;

        #region stand-ins for the view models and the app

        /// <summary>
        /// The photo grid (GalleryUserControlViewModel) as the sync and the briefing see it: the
        /// photos it holds (its original source: the GalleryFile rows it loads, and a photo added to
        /// it) and the calls made on it.
        /// </summary>
        private class GalleryView : IGallery
        {
            /// <summary>
            /// The sync and the briefing work on these same GalleryFile objects. A test therefore
            /// keeps a reference to a photo and later sees the fields the sync changed on it, such
            /// as GalleryState going back to Sync. Load fills this list, and G3 adds a photo to it
            /// directly.
            /// </summary>
            public readonly ObservableCollectionWithLock<GalleryFile> Source = new ObservableCollectionWithLock<GalleryFile>();
            /// <summary>
            /// Each entry is the method name followed by its arguments, separated by spaces, for
            /// example "RemoveGalleryFile a,b". Tests search these strings.
            /// </summary>
            public readonly List<string> Calls = new List<string>();

            public void Load()
            {
                // Clearing first means a second Load, as in G7, replaces the rows instead of
                // appending duplicates. The rows arrive newest CreateTime first.
                Source.Clear();
                SQLiteDBHelper.Instance.ExecuteReaderList("SELECT * FROM GalleryFile order by CreateTime desc", SaveManager.Instance.GalleryFileTrans).ForEach(Source.Add);
            }

            /// <summary>
            /// Uses First, so it throws InvalidOperationException when no held photo has that
            /// UniqueId.
            /// </summary>
            public GalleryFile this[string uniqueId] => Source.First(x => x.UniqueId == uniqueId);

            private void Record(string call)
            {
                lock (Calls) Calls.Add(call);
            }

            public bool Called(string call)
            {
                // Matches the whole recorded string, so the argument has to follow the exact
                // format the recording method builds.
                lock (Calls) return Calls.Contains(call);
            }

            public ObservableCollectionWithLock<GalleryFile> GetOriginalSource() => Source;
            public bool IsLocalDataLoaded() => true;
            /// <summary>
            /// The methods that record a call let a test check what the program asked of the grid.
            /// ClassifyContinuous always returns false and GetContinuous always returns null, so no
            /// photo is ever treated as part of a continuous group.
            /// </summary>
            public bool ClassifyContinuous(GalleryFile galleryFile, bool saveForDataBase = false) { Record("ClassifyContinuous " + galleryFile.FileName); return false; }
            public GalleryFile GetContinuous(string uniqueId) => null;
            /// <summary>
            /// Records the uniqueIds joined with commas and no spaces, for example "SetSdsmTime
            /// p1,p2".
            /// </summary>
            public void SetSdsmTime(List<CloudFileInfo> modifyFile) { Record("SetSdsmTime " + string.Join(",", modifyFile.Select(f => f.uniqueId))); }
            public void RemoveGalleryFile(List<string> uniqueId) { Record("RemoveGalleryFile " + string.Join(",", uniqueId)); }
            public void MoveFiles(string oldAlbum, string newAlbum) { Record("MoveFiles " + oldAlbum + " " + newAlbum); }
            public void SetOriginalSource(string uniqueid, GalleryFile albumItemModel) { Record("SetOriginalSource " + uniqueid); }
            public void SyncUpdatedRefresh(List<CloudFileInfo> fileInfos) { }
            public void DisplayAblumImage(string defaultId) { }
            public void ChangeAlbum(string albumId, bool highLight = false, GalleryFile centerFile = null) { }
            /// <summary>
            /// bool.ToString gives "False" or "True", which is why G2 expects "ChangePerRowNumber 3
            /// False".
            /// </summary>
            public void ChangePerRowNumber(double count, bool isDetailPage) { Calls.Add("ChangePerRowNumber " + count + " " + isDetailPage); }
            public void RefreshGallery(List<GalleryFile> addFiles) { }
            public void DownloadSelectPhotos(bool isDownloadAll = false) { }
            public void DeleteOrRestoreGalleryFiles(GalleryOperateType operateType) { }
            public void MoveGalleryFiles(string albumId, bool isDragMove, bool writeDB = true) { }
            /// <summary>
            /// G2 reads this entry with Last, so it must be the final call recorded by the
            /// preview's favourite command.
            /// </summary>
            public void SetFavorite(string uniqueId, bool favorite, bool writeDB = true) { Calls.Add("SetFavorite " + uniqueId + " " + favorite); }
            public void ChangeSelectGalleryItem(GalleryFile albumItemModel, CurrentGalleryStatus currentGalleryStatus) { }
            public void DeleteAlbumGalleryFiles(string albumId, bool isLocalDelete = true) { }
            public void CancelGallerySelect() { }
            public bool ExistSameName(string albumid, string filename, string uniqueid, out GalleryFile samemodel) { samemodel = null; return false; }
            public void RemoveContinuous(string uniqueId) { }
            public void RefreshExtendHeight(double height, double position, double change = 0, bool isBottom = false) { }
            public void MouseWheelMove() { }
            public void UpdateVideoPath(string uniqueId, string path) { }
            public void HighLightGallerySelected(GalleryFile galleryFile) { }
            public void TimeLineVisible(bool isVisible) { }
            public void TimeLineTopYearChange(double percent) { }
        }

        /// <summary>
        /// The album list (GalleryViewModel) as the sync sees it: the albums it holds by id
        /// (ListDBAlbums: the Album rows) and the calls made on it.
        /// </summary>
        private class AlbumList : IGalleryAlbums
        {
            /// <summary>
            /// Load replaces the whole dictionary. G6 inserts a new album into it directly, without
            /// a database row, because GetAlbums hands the sync this same dictionary.
            /// </summary>
            public Dictionary<string, Album> Albums = new Dictionary<string, Album>();

            public void Load()
            {
                // ToDictionary throws if two Album rows share an AlbumId.
                Albums = SQLiteDBHelper.Instance.ExecuteReaderList("SELECT * FROM Album order by CreateTime desc", SaveManager.Instance.AlbumTrans).ToDictionary(x => x.AlbumId);
            }

            public readonly List<string> Calls = new List<string>();

            public Dictionary<string, Album> GetAlbums() => Albums;
            public void SetAlbum(string oldAlbumId, Album newAlbum) { lock (Calls) Calls.Add("SetAlbum " + oldAlbumId + " " + newAlbum.AlbumId); }
            /// <summary>
            /// Returns null for an id not held, instead of throwing.
            /// </summary>
            public string GetAlbumName(string albumid) => Albums.TryGetValue(albumid, out Album a) ? a.AlbumName : null;
            public void DeleteDisplayAlbum(string albumId, bool isLocalDelete = true) { lock (Calls) Calls.Add("DeleteDisplayAlbum " + albumId + " " + isLocalDelete); }
            /// <summary>
            /// Always true, whatever the albums hold.
            /// </summary>
            public bool HasDeleteAlbum() => true;
            /// <summary>
            /// Returns the name unchanged, so every album name passes as legal.
            /// </summary>
            public string VertifyAlbumNameIllegal(string albumName) => albumName;
            public GalleryAlbum AddAlbum(string albumName, bool isUpload = false) => null;
            public bool AddSrcAlbum(Album album) => false;
            public void ShowSelectAlbumsWindow(bool isNeedSelectFile = true) { }
            public void CanDownloadMoveGallery(bool canDownloadMove) { }
            public void MenuMoveGallery() { }
            public void GalleryGoToNextOrBackStep(CurrentGalleryStatus currentGalleryStatus, bool isBack) { }
            public void RefreshAlbumList(AlbumOperateType operateType, System.Collections.Specialized.NotifyCollectionChangedAction action, GalleryFile albumItemModel, string albumId) { }
            public void RefreshVirtualSystemAlbumList(DefaultSystemAlbumType defaultSystemAlbums, bool isShow) { }
            public void RefreshDefaultVisibilitySystemAlbumList(string albumId) { }
            public void HasOrNoPicturesStatus(bool hasPictures) { }
            public void ShowDownloadAll(bool isDownload, bool visibility) { }
            public void OperateAlbumChangeLog(OperateType operateType, System.Diagnostics.Stopwatch stopwatch = null, OprTypeDelayedFlag oprTypeDelayedFlag = OprTypeDelayedFlag.none) { }
            public void OperateScrollPageLog(string direct, int num) { }
            public void ListBoxFocus() { }
        }

        /// <summary>
        /// The application window: enough cloud space, no windows.
        /// </summary>
        private class App : IApp
        {
            /// <summary>
            /// Hands back an already completed task holding true, so any caller awaiting it goes on
            /// without a space check and without a message.
            /// </summary>
            public System.Threading.Tasks.Task<bool> HasEnoughSpace(bool isShowMessage = true, bool querySpace = true) => System.Threading.Tasks.Task.FromResult(true);
            public void LoadLanguage(string language) { }
            public void OpenWaitingWindow(string title = null) { }
            public void OpenWaitingWindow(int count, string title) { }
            public void SetRemainingCount() { }
            public void CloseWaitingWindow() { }
            public void OpenDataMigratingWindow() { }
            public void CloseDataMigratingWindow() { }
            public void Init() { }
            public void Logout() { }
            public void Exit() { }
            public void DirectoryNotExist() { }
            public void ShowPortal() { }
            public void HidePortal() { }
            public void ShowMask(bool isShowMask) { }
            public bool CertifyOwnedWindow() => true;
            public bool? ShowDownloadWindow() => true;
            public void ChangeModules(PageType pageType) { }
            public void ShowPurchaseSpaceWindow() { }
            public void ShowPurchaseSpaceMessage() { }
            public void ShowTopBanner() { }
            public bool ShowNotice() => false;
            public void ShowNoticeDetail() { }
            public void HideAllNotice(NoticeTriggerType triggerType) { }
            public void ShowUpSpaceWindow() { }
        }

        #endregion

        public GalleryTests()
        {
            Directory.CreateDirectory(_folder);
            // Must start before the next lines, because they read the URL from BaseUrl.
            _server.Start(0, 0);
            ShareData.UserPropertiesShow.Version = "12.0.0.300";
            ShareData.UserPropertiesShow.Language = "zh-CN";
            // The network check also goes to the test server.
            ShareData.PcclientProperties = new PcclientProperties { CheckNetUrl = _server.BaseUrl + "/checkNetWork" };
            string url = _server.BaseUrl;
            // All the interface base URLs point at the same server, so every request the client
            // makes reaches CloudServer.
            InterfaceDescription.BasicUrl = InterfaceDescription.BusinessUrl = InterfaceDescription.CBSUrl = url;
            InterfaceDescription.FamilyShareUrl = InterfaceDescription.SyncServerUrl = InterfaceDescription.CloudPhotoUrl = url;
            // Sets DataTimingCheck's private static field atIsLost to false through reflection. If
            // that field is renamed, GetField returns null and the SetValue call throws
            // NullReferenceException, so every test in the class fails at construction.
            typeof(DataTimingCheck).GetField("atIsLost", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            // tokens[0] becomes the access token (AT) and tokens[1] becomes the refresh token
            // (RT).
            string[] tokens = _server.IssueTokens(_uid);
            ShareData.UserInfo = new UserInfoModel { AT = tokens[0], RT = tokens[1], UserId = _uid, CountryCode = "CN" };
            // it goes on in the background (SetModel); a test as short as G2 would delete the
            // database under it
            Assert.True(JobSetup.UserInitializing(ClientInitialize.Instance.UserInitialize));
            // Cache files then land under the test's own folder, which Dispose deletes.
            ShareData.UserPropertiesShow.CacheFileRealFolder = _folder;
            // Clears state that static members could carry over from an earlier test. The lock
            // token starts empty, and a LimitedTime of MinValue leaves the sync free to run. G7
            // sets LimitedTime itself.
            ShareData.LockToken = null;
            ShareData.LimitedTime = DateTime.MinValue;
            ShareData.AlbumsStatus = 0;

            // From here on, whatever the program asks of the gallery, the album list or the window
            // reaches the recording classes above.
            AppManager.Instance.Gallery = _gallery;
            AppManager.Instance.GalleryAlbums = _albums;
            AppManager.Instance.App = new App();
            SyncHelper.Init(new SyncLocalOperation(), new SyncServiceOperation());

            // The first full download is done and nothing is known yet (versions 0), as
            // MainPlugin.CacheAlbumData leaves it for a cloud with nothing in it.
            SQLiteDBHelper.Instance.FastExecuteListSync("INSERT OR REPLACE INTO AlbumLocalVersion (AlbumVersion, AlbumListVersion, LatestVersion, ClearVersion, UpdateTime, HasDownAll, TempVersion) VALUES (@AlbumVersion, @AlbumListVersion, @LatestVersion, @ClearVersion, @UpdateTime, @HasDownAll, @TempVersion);",
                new[] { new AlbumLocalVersion { AlbumVersion = "0", AlbumListVersion = "0", LatestVersion = 0, ClearVersion = "0", HasDownAll = 1, TempVersion = -1 } }, SaveManager.Instance.AlbumLocalVersionTrans);
        }

        public void Dispose()
        {
            // Stops the server first, so no request is still running while the globals are put
            // back.
            _server.Stop();
            AppManager.Instance.Gallery = _savedGallery;
            AppManager.Instance.GalleryAlbums = _savedAlbums;
            AppManager.Instance.App = _savedApp;
            ShareData.LockToken = null;
            ShareData.LimitedTime = DateTime.MinValue;
            // The user's roaming folder is named by the MD5 of the uid. IOException, which
            // includes DirectoryNotFoundException, is ignored so a missing or busy folder does not
            // fail the test. Any other exception still propagates.
            try { Directory.Delete(FileHelper.UserRoamingPath + EncryptHelper.MD5Encrypt(_uid), true); } catch (IOException) { }
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }

        #region helpers

        /// <summary>
        /// Reads the server's shared state without locking. The helpers below use it only while
        /// they already hold State.Sync.
        /// </summary>
        private CloudServer.UserData Cloud => _server.State.User(_uid);

        /// <summary>
        /// A photo another device put in the cloud.
        /// </summary>
        private CloudServer.PhotoFile CloudPhoto(string albumId, string name, byte[] content, long createTime, bool inRecycle = false)
        {
            // Holds the server's Sync lock so that a request running on a server thread never sees
            // a half-added photo or the version counter without the file that took it.
            lock (_server.State.Sync)
            {
                CloudServer.UserData u = Cloud;
                string fileId = _server.State.NewId("obj");
                _server.State.Objects[fileId] = content;
                long now = CloudServer.Server.NowMs();
                // Each photo takes the next LatestVersion as its Oversion and CreatedVersion, so
                // every photo added raises the user's file version by one. Hash is the MD5 of the
                // name, not of the content. A photo created in the recycle bin also gets
                // WasInRecycle and a RecycleTime of now; otherwise RecycleTime is 0.
                var f = new CloudServer.PhotoFile
                {
                    UniqueId = _server.State.NewId("p"), FileId = fileId, FileName = name, AlbumId = albumId, Hash = EncryptHelper.MD5Encrypt(name),
                    Size = content.Length, CreateTime = createTime, FileType = "1", Source = "p7", Sdsctime = now, Sdsmtime = now,
                    Oversion = ++u.LatestVersion, DeviceId = "another-device", InRecycle = inRecycle, WasInRecycle = inRecycle, RecycleTime = inRecycle ? now : 0,
                };
                f.CreatedVersion = f.Oversion;
                u.Files[f.UniqueId] = f;
                return f;
            }
        }

        private void CloudAlbum(string id, string name)
        {
            lock (_server.State.Sync)
            {
                CloudServer.UserData u = Cloud;
                // Each album raises AlbumListVersion by one, and G1 compares that counter with the
                // local AlbumListVersion. Type "3" is the value G1 expects to find back in the
                // album's AlbumType.
                u.Albums[id] = new CloudServer.Album { Id = id, Name = name, Lpath = "/Pictures/" + name, Type = "3", CreateTime = CloudServer.Server.NowMs(), Version = ++u.AlbumListVersion };
            }
        }

        private T CloudRead<T>(Func<CloudServer.UserData, T> read)
        {
            // Every cloud read in the tests runs through here under the server's lock, so it sees
            // state the server is not changing at that moment.
            lock (_server.State.Sync)
            {
                return read(Cloud);
            }
        }

        private static byte[] Bytes(int length, int seed)
        {
            byte[] data = new byte[length];
            // A fixed seed gives the same bytes each time it is used in a run. Each test uses a
            // different seed for each file, so the files' contents differ and can be compared
            // exactly after an upload or download.
            new Random(seed).NextBytes(data);
            return data;
        }

        private static List<GalleryFile> Rows(string where)
        {
            // The where text is pasted into the SQL unchanged. "1 = 1" selects every row.
            return SQLiteDBHelper.Instance.ExecuteReaderList("SELECT * FROM GalleryFile WHERE " + where, SaveManager.Instance.GalleryFileTrans);
        }

        private static GalleryFile Row(string uniqueId)
        {
            // Returns null when no row has the id, and throws when two rows share it.
            return Rows("UniqueId = '" + uniqueId + "'").SingleOrDefault();
        }

        private static Album AlbumRow(string albumId)
        {
            return SQLiteDBHelper.Instance.ExecuteReaderList("SELECT * FROM Album WHERE AlbumId = '" + albumId + "'", SaveManager.Instance.AlbumTrans).SingleOrDefault();
        }

        private static AlbumLocalVersion LocalVersion()
        {
            // Single throws unless the table holds exactly one row, which the constructor's INSERT
            // OR REPLACE keeps true.
            return SQLiteDBHelper.Instance.ExecuteReaderList("SELECT * FROM AlbumLocalVersion", SaveManager.Instance.AlbumLocalVersionTrans).Single();
        }

        /// <summary>
        /// The view models' database writes run on the thread pool without being awaited.
        /// </summary>
        private static void Eventually(Func<bool> condition, string what)
        {
            // Checks the condition first, so a condition that is already true returns at once.
            // Otherwise it polls every 20 ms and fails the test with the message once 15 seconds
            // have passed.
            DateTime end = DateTime.Now.AddSeconds(15);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out waiting for: " + what);
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// One sync pass as the gallery starts it (SyncHelper.Sync) until it ends; returns the
        /// statuses it went through.
        /// </summary>
        private static List<SyncStatus> RunSync()
        {
            var statuses = new List<SyncStatus>();
            // Statuses arrive from the sync's own threads, so both the handler and the first wait
            // lock the list.
            Action<SyncStatus> record = s => { lock (statuses) { statuses.Add(s); } };
            // Subscribes before starting the sync so that no early status is missed.
            SyncHelper.StatusUpdate += record;
            try
            {
                SyncHelper.Sync(SyncType.Open);
                // Waits for the sync to start before waiting for it to end. Without this,
                // IsSyncing could still read false before the pass began, and the method would
                // return without any sync having run.
                Eventually(() => { lock (statuses) { return statuses.Contains(SyncStatus.PendingSync) || statuses.Contains(SyncStatus.NotSupport); } }, "the sync to start");
                Eventually(() => !SyncHelper.IsSyncing, "the sync to end");
            }
            finally
            {
                // The event is static, so unsubscribing in finally keeps a timed-out test from
                // leaving a handler that would record the statuses of later tests.
                SyncHelper.StatusUpdate -= record;
            }
            // Fails the test if the pass reported a failure, or if it reported that the sync is
            // not supported.
            Assert.DoesNotContain(SyncStatus.SyncFaild, statuses);
            Assert.DoesNotContain(SyncStatus.NotSupport, statuses);
            return statuses;
        }

        /// <summary>
        /// Cloud albums and files brought down, the rows loaded into the grid and the album list.
        /// </summary>
        private void SyncDownAndLoad(int expectedRows)
        {
            RunSync();
            // Rows can still be written after IsSyncing goes false, so this waits for the exact
            // count before loading. A count that never matches times out the test.
            Eventually(() => Rows("1 = 1").Count == expectedRows, expectedRows + " GalleryFile rows");
            // Loads after the rows exist, so the grid and the album list hold the synced objects
            // that later steps change.
            _gallery.Load();
            _albums.Load();
        }

        /// <summary>
        /// GalleryUserControlViewModel.DeleteOrRestoreDisplayChange(Delete) on an uploaded file.
        /// </summary>
        private static void MoveToRecycle(GalleryFile file)
        {
            // Stamps the delete with the current time in milliseconds through TimeHelper, drops
            // the favourite and sets GalleryState to Modfiy so the next sync uploads the change.
            // G5 also uses this helper as the first half of a permanent delete, before setting
            // IsDeleted.
            long now = TimeHelper.ConvertDateTimeToLong(DateTime.Now);
            file.RecycleTime = now;
            file.IsFavorite = false;
            file.RecycleAlbumId = Recycle;
            file.OperateTime = now;
            file.OriginalAlbumId = Recycle;
            file.GalleryState = GalleryState.Modfiy;
            file.Sdsmtime = DateTime.Now;
        }

        #endregion

        [Fact]
        public void G1_Sync_BringsCloudAlbumsAndFilesIntoGalleryFile_AndPushesLocalChangesBackUnderALock()
        {
            // The recycled photo still counts as a GalleryFile row, which is why three rows are
            // expected.
            CloudAlbum("album-trip", "Trip");
            CloudServer.PhotoFile beach = CloudPhoto("default-album-1", "beach.jpg", Bytes(100, 1), 1600000000000);
            CloudServer.PhotoFile hill = CloudPhoto("album-trip", "hill.jpg", Bytes(100, 2), 1600000100000);
            CloudServer.PhotoFile old = CloudPhoto("default-album-1", "old.jpg", Bytes(100, 3), 1500000000000, inRecycle: true);

            SyncDownAndLoad(3);

            Album trip = AlbumRow("album-trip");
            Assert.Equal("Trip", trip.AlbumName);
            Assert.Equal("3", trip.AlbumType);
            Assert.True(string.IsNullOrEmpty(trip.Operation));
            // The built-in recycle bin and default-album-1 come down as Album rows even though
            // CloudAlbum never created them.
            Assert.Equal("4", AlbumRow(Recycle).AlbumType);
            Assert.Equal("0", AlbumRow("default-album-1").AlbumType);

            GalleryFile beachRow = Row(beach.UniqueId);
            Assert.Equal("default-album-1", beachRow.AlbumId);
            Assert.Equal(beach.FileId, beachRow.FileId);
            Assert.Equal(GalleryState.Sync, beachRow.GalleryState);
            Assert.False(beachRow.IsRecycle);
            Assert.Equal("album-trip", Row(hill.UniqueId).AlbumId);
            GalleryFile oldRow = Row(old.UniqueId);
            // A photo in the recycle bin keeps its album as AlbumId and carries the bin in
            // RecycleAlbumId.
            Assert.Equal(Recycle, oldRow.RecycleAlbumId);
            Assert.Equal("default-album-1", oldRow.AlbumId);

            // The stored version is written in the background, so this polls until it equals the
            // cloud's counter.
            Eventually(() => LocalVersion().LatestVersion == CloudRead(u => u.LatestVersion), "the local file version");
            Assert.Equal(CloudRead(u => u.AlbumListVersion.ToString()), LocalVersion().AlbumListVersion);

            // GalleryUserControlViewModel.SetFavorite: the photo changes in the grid and waits for the sync
            GalleryFile favourite = _gallery[beach.UniqueId];
            // Changes the very object the grid holds, because that object is what the sync reads.
            favourite.IsFavorite = true;
            favourite.OperateTime = TimeHelper.ConvertDateTimeToLong(DateTime.Now);
            favourite.GalleryState = GalleryState.Modfiy;
            favourite.Sdsmtime = DateTime.Now;

            List<SyncStatus> statuses = RunSync();
            // Uploading must appear among the pass's statuses, which shows the favourite was
            // pushed and not just read back.
            Assert.Contains(SyncStatus.Uploading, statuses);
            Assert.True(CloudRead(u => u.Files[beach.UniqueId].Favorite));
            // the change went through under the sync lock (file.batchupdate refuses without it),
            // which was released at the end
            Assert.Null(CloudRead(u => u.LockToken));
            // Both the server and the client show no lock after the pass, so the lock taken for
            // the upload was released on both sides.
            Assert.Null(ShareData.LockToken);
            Assert.Equal(GalleryState.Sync, favourite.GalleryState);
            Eventually(() => LocalVersion().LatestVersion == CloudRead(u => u.LatestVersion), "the local file version after the upload");
        }

        [Fact]
        public void G2_TheZoomSliderSetsThePhotosPerRow_AndUnfavouringInTheFavouritesAlbumTakesThePhotoOutOfThePreview()
        {
            // The zoom view model reads its starting position from GalleryRowCount when it is
            // built, so this must be set before constructing it.
            ShareData.OtherUserProperties = new OtherUserProperties { GalleryRowCount = 4 };
            var zoom = new GalleryZoomControlViewModel();
            Assert.Equal(4, zoom.CurrentPosion);
            // a double click on the slider jumps to its end; the drag's end saves the layout
            zoom.PositionToMaxOrMinCommand.Execute("3");
            zoom.ChangeSliderValueCommand.Execute("true");
            // Across both commands the grid receives exactly one call, setting three photos per
            // row outside the detail page.
            Assert.Equal(new[] { "ChangePerRowNumber 3 False" }, _gallery.Calls);

            // Taking the worked example: a CreateTime of 17 May 2020, 08:30 gives "2020/05/17
            // 08:30", and GetDateText appends the suffix it is given unchanged.
            var photo = new GalleryFile { UniqueId = "u2", IsFavorite = true, CreateTime = TimeHelper.ConvertDateTimeToLong(new DateTime(2020, 5, 17, 8, 30, 0)) };
            // The album id is the Favorite enum name, the case in which removing a favourite has
            // to take the photo out of the preview. The handler ignores the event's second
            // argument.
            var preview = new AlbumDetailDisplayViewModel(DefaultSystemAlbumType.Favorite.ToString()) { SelectedAlbumItem = photo };
            GalleryFile left = null;
            preview.RemoveDetailItem += (file, all) => left = file;
            preview.GetDateText("  (2/5)");
            Assert.Equal("2020/05/17 08:30  (2/5)", preview.DateText);
            preview.SetFavoriteCommand.Execute(null);
            Assert.Equal("SetFavorite u2 False", _gallery.Calls.Last());
            // The event hands back the same object that was selected, not a copy.
            Assert.Same(photo, left);
        }

        [Fact]
        public void G3_APhotoAddedLocally_IsUploadedByTheSync_AndTakesTheCloudIds()
        {
            // With an empty cloud, zero rows are expected, and the pass still leaves the grid and
            // album list loaded.
            SyncDownAndLoad(0);
            byte[] photo = Bytes(50 * 1000, 7);
            string path = Path.Combine(_folder, "sunset.jpg");
            File.WriteAllBytes(path, photo);
            // UniqueId and Guid both start as the local GUID. After the upload, UniqueId holds the
            // cloud's id, as checked below.
            string guid = Guid.NewGuid().ToString();
            // Gallery.AddToLocal: a photo waiting for upload (GalleryState.Thumbnail) in the grid, with its thumbnail
            var added = new GalleryFile
            {
                UniqueId = guid, Guid = guid, AlbumId = "default-album-1", ServerAlbumId = "default-album-1", FileName = "sunset.jpg", LocalPath = path,
                Hash = FileHelper.GetFileMd5(path, out long size), Size = size, CreateTime = 1600000000000, IsLocalUpload = true,
                LocalUploadTime = TimeHelper.ConvertDateTimeToLong(DateTime.Now), SavedFileType = FileType.Image, FileType = FileType.Image,
                GalleryState = GalleryState.Thumbnail, Expand = "{\"rotate\":\"1\"}",
            };
            // Added only to the grid's list, with no database row, because the sync finds its
            // upload candidates there.
            _gallery.Source.Add(added);
            // The thumbnail is stored under the local GUID. After the sync the same three bytes
            // must be found under the cloud UniqueId.
            File.WriteAllBytes(ShareData.CacheThumbNailFolder + guid, new byte[] { 1, 2, 3 });

            RunSync();

            // Single also proves that exactly one file reached the cloud.
            CloudServer.PhotoFile cloud = CloudRead(u => u.Files.Values.Single());
            Assert.Equal("sunset.jpg", cloud.FileName);
            Assert.Equal("default-album-1", cloud.AlbumId);
            // The server's stored object must match the local file byte for byte.
            Assert.Equal(photo, _server.State.Objects[cloud.FileId]);
            Assert.Equal(cloud.FileId, added.FileId);
            Assert.Equal(cloud.UniqueId, added.UniqueId);
            Assert.Equal(GalleryState.Sync, added.GalleryState);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(ShareData.CacheThumbNailFolder + cloud.UniqueId));
            Assert.Null(CloudRead(u => u.LockToken));
        }

        [Fact]
        public void G4_SelectedFiles_AreDownloadedToTheDownloadFolder_AndOneTheCloudNoLongerHasIsUnavailable()
        {
            byte[] first = Bytes(40 * 1000, 11);
            byte[] second = Bytes(1000, 12);
            CloudPhoto("default-album-1", "one.jpg", first, 1600000000000);
            CloudPhoto("default-album-1", "two.jpg", second, 1600000100000);
            SyncDownAndLoad(2);
            // Ids the cloud never issued, and a photo the grid does not hold, so its task must end
            // as FileUnavailable.
            var gone = new GalleryFile { UniqueId = "p-gone", FileId = "obj-gone", FileName = "gone.jpg", AlbumId = "default-album-1", ServerAlbumId = "default-album-1", Size = 10 };
            // The download folder is saved here and put back in the finally block, because it is
            // shared global state.
            string oldDownloadFolder = ShareData.UserPropertiesShow.DownLoadFolder;
            ShareData.UserPropertiesShow.DownLoadFolder = Path.Combine(_folder, "Downloads");
            TaskManager<DownloadTask>.Instance.Init(3);
            var ended = new Dictionary<string, TaskException>();
            // Records each finished task's TaskException keyed by the photo's UniqueId. The
            // handler casts the task action to DownloadViewModel.
            Action<ITaskAction<DownloadTask>> onEnd = a => { lock (ended) ended[a.GetTask().UniqueId] = ((DownloadViewModel)a).TaskException; };
            TaskManager<DownloadTask>.Instance.TaskCompelete += onEnd;
            var tasks = new List<GalleryDownloadViewModel>();
            try
            {
                // the selection (GetSelectedGallery) handed to the transfer list, which builds a
                // task for each file (TransferWindowViewModel.StartDownloadTasks) and starts it
                foreach (GalleryFile file in _gallery.Source.Concat(new[] { gone }))
                {
                    var downloadTask = new DownloadTask
                    {
                        TaskType = TaskType.GalleryDownload, TransferId = Guid.NewGuid().ToString(),
                        FileName = $"{ModuleType.Gallery}{Path.DirectorySeparatorChar}{file.FileName}", StartTime = DateTime.Now,
                        UniqueId = file.UniqueId, AlbumId = file.AlbumId, TotalLength = file.Size, FileId = file.FileId,
                        OriginalFileLocalPath = file.LocalPath, IsLocalFileDownload = file.IsExistLocalFile,
                    };
                    var downloadViewModel = new GalleryDownloadViewModel(downloadTask, true, file);
                    // Registered in the task cache before starting, and removed again in finally,
                    // whether the downloads end or time out.
                    CloudTaskCacheSource<DownloadViewModel, DownloadTask>.Instance.Add(downloadViewModel);
                    tasks.Add(downloadViewModel);
                }
                tasks.ForEach(t => t.StartToThreadPool());
                Eventually(() => { lock (ended) return ended.Count == 3; }, "the three downloads to end");
            }
            finally
            {
                TaskManager<DownloadTask>.Instance.TaskCompelete -= onEnd;
                tasks.ForEach(t => CloudTaskCacheSource<DownloadViewModel, DownloadTask>.Instance.Remove(t));
                ShareData.UserPropertiesShow.DownLoadFolder = oldDownloadFolder;
            }

            string gallery = Path.Combine(_folder, "Downloads", ModuleType.Gallery.ToString());
            Assert.Equal(first, File.ReadAllBytes(Path.Combine(gallery, "one.jpg")));
            Assert.Equal(second, File.ReadAllBytes(Path.Combine(gallery, "two.jpg")));
            // The missing photo ends with FileUnavailable and leaves no file behind.
            Assert.Equal(TaskException.FileUnavailable, ended["p-gone"]);
            Assert.False(File.Exists(Path.Combine(gallery, "gone.jpg")));
        }

        [Fact]
        public void G5_DeleteToTheRecycleBin_Restore_AndDeleteForGood()
        {
            CloudServer.PhotoFile x = CloudPhoto("default-album-1", "x.jpg", Bytes(100, 21), 1600000000000);
            SyncDownAndLoad(1);
            GalleryFile photo = _gallery[x.UniqueId];

            // delete: to the recycle bin
            MoveToRecycle(photo);
            RunSync();
            Assert.True(CloudRead(u => u.Files[x.UniqueId].InRecycle));
            // The sync resets the grid object's state to Sync once the cloud has taken the delete.
            Assert.Equal(GalleryState.Sync, photo.GalleryState);

            // restore (DeleteOrRestoreDisplayChange(Recover))
            photo.RecycleTime = 0;
            photo.RecycleAlbumId = string.Empty;
            photo.OperateTime = TimeHelper.ConvertDateTimeToLong(DateTime.Now);
            photo.OriginalAlbumId = Recycle;
            photo.GalleryState = GalleryState.Modfiy;
            photo.Sdsmtime = DateTime.Now;
            RunSync();
            Assert.False(CloudRead(u => u.Files[x.UniqueId].InRecycle));
            Assert.Equal("default-album-1", CloudRead(u => u.Files[x.UniqueId].AlbumId));
            Assert.Equal(GalleryState.Sync, photo.GalleryState);

            // delete for good from the bin (DeleteOrRestoreDisplayChange(DeleteDirect))
            MoveToRecycle(photo);
            // A recycle change with IsDeleted set becomes a permanent delete in the cloud, and the
            // grid is told to drop the photo.
            photo.IsDeleted = true;
            RunSync();
            Assert.True(CloudRead(u => u.Files[x.UniqueId].Deleted));
            Assert.True(_gallery.Calls.Any(c => c.StartsWith("RemoveGalleryFile") && c.Contains(x.UniqueId)), "the grid told to drop x");
        }

        [Fact]
        public void G6_CreateRenameAndDeleteAnAlbum_AndMoveAPhotoIntoIt()
        {
            CloudServer.PhotoFile p = CloudPhoto("default-album-1", "p.jpg", Bytes(100, 31), 1600000000000);
            SyncDownAndLoad(1);

            // GalleryViewModel.SubmitAlbumInfo(Add)
            long ms = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
            string lpath = "/Pictures/PC/Holiday" + ms;
            string albumId = "default-album-300-" + lpath.ToLower().GetHashCode() + "-" + ms;
            // Operation "0" is the mark left when an album is added, and "1" is the one left at
            // the rename below. After each sync the row's Operation is expected to be empty.
            var album = new Album
            {
                AlbumId = albumId, AlbumName = "Holiday", Lpath = lpath, CreateTime = TimeHelper.ConvertDateTimeToLong(DateTime.Now),
                AlbumType = "0", Operation = "0", Expand = "{\"emptyShow\":\"1\"}",
            };
            // The new album exists only in the album list's dictionary. The sync uploads it from
            // there and writes its row, which the Eventually below then reads.
            _albums.Albums[albumId] = album;
            RunSync();
            Assert.Equal("Holiday", CloudRead(u => u.Albums[albumId].Name));
            Assert.Equal(lpath, CloudRead(u => u.Albums[albumId].Lpath));
            Eventually(() => string.IsNullOrEmpty(AlbumRow(albumId).Operation), "the created album marked synced");

            // GalleryUserControlViewModel.MoveGalleryFiles into the new album
            GalleryFile moved = _gallery[p.UniqueId];
            // The old album is kept in OriginalAlbumId before AlbumId changes, which is the order
            // a move leaves the fields in.
            moved.OriginalAlbumId = moved.AlbumId;
            moved.AlbumId = albumId;
            moved.OperateTime = TimeHelper.ConvertDateTimeToLong(DateTime.Now);
            moved.GalleryState = GalleryState.Modfiy;
            moved.Sdsmtime = DateTime.Now;
            RunSync();
            Assert.Equal(albumId, CloudRead(u => u.Files[p.UniqueId].AlbumId));
            Assert.Equal(GalleryState.Sync, moved.GalleryState);

            // GalleryViewModel.SubmitAlbumInfo(Rename)
            album.AlbumName = "Holiday 2024";
            album.Operation = "1";
            // The rename goes into both the database row and the object the album list holds,
            // since they are the same Album instance.
            SQLiteDBHelper.Instance.UpdateObject(album, SaveManager.Instance.AlbumTrans);
            RunSync();
            Assert.Equal("Holiday 2024", CloudRead(u => u.Albums[albumId].Name));
            Eventually(() => string.IsNullOrEmpty(AlbumRow(albumId).Operation), "the renamed album marked synced");

            // GalleryViewModel.DeleteDisplayAlbum (local) with DeleteAlbumGalleryFiles: the list
            // keeps the album marked deleted, its photos go to the bin
            album.IsDelete = 1;
            // In the same pass the album's only photo goes to the bin, and the cloud shows both
            // changes.
            MoveToRecycle(moved);
            RunSync();
            Assert.True(CloudRead(u => u.Albums[albumId].Deleted));
            Assert.True(CloudRead(u => u.Files[p.UniqueId].InRecycle));
            Eventually(() => AlbumRow(albumId)?.IsDelete == 2, "the deleted album settled");
        }

        [Fact]
        public void G7_Briefing_AddsNewCloudFiles_UpdatesChangedOnes_AndDropsOnesTheCloudNoLongerHas()
        {
            CloudServer.PhotoFile kept = CloudPhoto("default-album-1", "kept.jpg", Bytes(100, 51), 1600000000000);
            CloudServer.PhotoFile changed = CloudPhoto("default-album-1", "changed.jpg", Bytes(100, 52), 1600000100000);
            CloudServer.PhotoFile gone = CloudPhoto("default-album-1", "gone.jpg", Bytes(100, 54), 1500000000000);
            SyncDownAndLoad(3);
            // changes made in the cloud since, one photo deleted there for good
            Thread.Sleep(20);
            lock (_server.State.Sync)
            {
                CloudServer.PhotoFile f = Cloud.Files[changed.UniqueId];
                f.FileName = "renamed.jpg";
                // Each cloud change takes a new LatestVersion, above the one the first sync stored
                // locally.
                f.Oversion = ++Cloud.LatestVersion;
                f.Sdsmtime = CloudServer.Server.NowMs();
                Cloud.Files[gone.UniqueId].Deleted = true;
                Cloud.Files[gone.UniqueId].Oversion = ++Cloud.LatestVersion;
            }
            // CloudPhoto takes the server lock itself, so this call sits outside the block above.
            CloudServer.PhotoFile added = CloudPhoto("default-album-1", "added.jpg", Bytes(100, 53), 1600000200000);
            // Reloading puts the rows written by the first sync back into the grid before the
            // briefing compares against them.
            _gallery.Load();

            var deleted = new List<string>();
            var updates = new List<Tuple<int, List<string>>>();
            Action<GalleryFile> onDelete = f => deleted.Add(f.UniqueId);
            // Type 0 carries the newly added file and type 1 the changed one, as the asserts below
            // show.
            Action<List<CloudFileInfo>, int> onUpdate = (files, type) => updates.Add(Tuple.Create(type, files.Select(f => f.uniqueId).ToList()));
            BriefingHelper.Instance.DeleteFile += onDelete;
            BriefingHelper.Instance.UpdataLocalFiles += onUpdate;
            // the sync a successful briefing asks for is held off (a limited account)
            ShareData.LimitedTime = DateTime.Now;
            BriefingResult result;
            try
            {
                result = BriefingHelper.Instance.BeginBriefing(BriefingType.OPENPHOTO);
            }
            finally
            {
                BriefingHelper.Instance.DeleteFile -= onDelete;
                BriefingHelper.Instance.UpdataLocalFiles -= onUpdate;
                ShareData.LimitedTime = DateTime.MinValue;
            }

            // the value GalleryUserControlViewModelBase.DownloadAllAction (SyncMode.Sync) finishes on
            Assert.Equal(BriefingResult.BriefingSuccess, result);
            // Only the photo deleted for good in the cloud is reported as deleted. The renamed and
            // the untouched photos are not.
            Assert.Equal(new[] { gone.UniqueId }, deleted);
            Assert.Contains(updates, u => u.Item1 == 0 && u.Item2.SequenceEqual(new[] { added.UniqueId }));
            Assert.Contains(updates, u => u.Item1 == 1 && u.Item2.SequenceEqual(new[] { changed.UniqueId }));
            // The row changes land in the background, so each one is polled. The untouched photo
            // keeps its name, and the briefing stores a positive BriefingTime.
            Eventually(() => Row(gone.UniqueId) == null, "the gone row deleted");
            Eventually(() => Row(added.UniqueId) != null, "the added row");
            Eventually(() => Row(changed.UniqueId).FileName == "renamed.jpg", "the changed row");
            Assert.Equal("kept.jpg", Row(kept.UniqueId).FileName);
            Assert.True(LocalVersion().BriefingTime > 0);
        }
    }
}
