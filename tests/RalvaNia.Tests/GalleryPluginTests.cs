using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Service;
using SyreBex.Service.Briefing;
using SyreBex.Service.Static;
using SyreBex.Service.Sync;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using Xunit;

namespace RalvaNia.Tests
{
    /// <summary>
    /// G1, entering the gallery: 005's MainPlugin.EnterModuleHandle (CacheAlbumData) picks the sync
    /// mode from the local AlbumLocalVersion row and the cloud version, and resets stale GalleryFile
    /// rows. MainPlugin holds a WPF-typed field (Gallery, a UserControl), so Mono cannot load it; the
    /// test follows its code instead: the same statements, in its order, through the classes it
    /// calls (SQLiteDBHelper with SaveManager's AlbumLocalVersionTrans, LockOperation.GetVersion
    /// against stubs/CloudServer, BriefingHelper.GetMinNum) on the user database ClientInitialize
    /// makes.
    /// </summary>
    [Collection("SQLiteDBHelper")]
    public class GalleryPluginTests : IDisposable
    {
        private readonly CloudServer.Server _server = new CloudServer.Server();
        private readonly string _uid = "g1-" + Guid.NewGuid().ToString("N").Substring(0, 12);

        private class BiLog : IBiLog
        {
            public void OperateLog(UpLogType logType, Dictionary<string, object> dicextend) { }
            public void OperateLog(UpLogType logType, string code, string info, Dictionary<string, object> dicextend) { }
            public void OperateLog(UpLogType logType, string msg, string serialnumber = null) { }
            public void OperateLog(UpLogType logType, string code, string info, string msg, string serialnumber = null) { }
        }

        public GalleryPluginTests()
        {
            _server.Start(0, 0);
            if (AppManager.Instance.Bilog == null)
            {
                AppManager.Instance.Bilog = new BiLog();
            }
            ShareData.UserPropertiesShow.Version = "12.0.0.300";
            ShareData.UserPropertiesShow.Language = "zh-CN";
            ShareData.PcclientProperties = new PcclientProperties { CheckNetUrl = _server.BaseUrl + "/checkNetWork" };
            string url = _server.BaseUrl;
            InterfaceDescription.BasicUrl = InterfaceDescription.BusinessUrl = InterfaceDescription.CBSUrl = url;
            InterfaceDescription.FamilyShareUrl = InterfaceDescription.SyncServerUrl = InterfaceDescription.CloudPhotoUrl = url;
            InterfaceDescription.NspUrl = InterfaceDescription.PortalUrl = InterfaceDescription.PIMDSUrl = url;
            InterfaceDescription.CASBaseUrl = InterfaceDescription.GOpenUserUrl = InterfaceDescription.ConfigBasicUrl = url;
            SetATLost(false);

            string[] tokens = _server.IssueTokens(_uid);
            ShareData.UserInfo = new UserInfoModel { AT = tokens[0], RT = tokens[1], UserId = _uid, CountryCode = "CN" };
            Assert.True(JobSetup.UserInitializing(ClientInitialize.Instance.UserInitialize));
        }

        public void Dispose()
        {
            _server.Stop();
            SetATLost(false);
            try { Directory.Delete(FileHelper.UserRoamingPath + EncryptHelper.MD5Encrypt(_uid), true); } catch (IOException) { }
        }

        private static void SetATLost(bool lost)
        {
            typeof(DataTimingCheck).GetField("atIsLost", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, lost);
        }

        /// <summary>
        /// MainPlugin.CacheAlbumData, statement for statement (its comments are left out). mode is
        /// MainPlugin._syncMode, which starts as Init and keeps its value across entries.
        /// </summary>
        private static async Task<bool> CacheAlbumData(Ref<SyncMode> mode)
        {
            var albumLocalVersions =
                await SQLiteDBHelper.Instance.ExecuteReaderListAsync<AlbumLocalVersion>(
                    "SELECT * FROM AlbumLocalVersion", SaveManager.Instance.AlbumLocalVersionTrans);
            if (albumLocalVersions == null || albumLocalVersions.Count <= 0 || albumLocalVersions[0] == null)
            {
                var versionResult = LockOperation.GetVersion();
                if (versionResult == null || versionResult.code != 0)
                {
                    mode.Value = SyncMode.Offline;
                    return false;
                }

                var version = new AlbumLocalVersion
                {
                    AlbumVersion = versionResult.albumVersion,
                    AlbumListVersion = versionResult.albumListVersion,
                    LatestVersion = versionResult.latestVersion,
                    ClearVersion = versionResult.clearVersion,
                    SyncToken = versionResult.synctoken,
                    TempVersion = -1
                };
                if (versionResult.latestVersion == 0)
                {
                    version.HasDownAll = 1;
                    version.UpdateTime = TimeHelper.GetTimeStamp(DateTime.Now);
                }

                SQLiteDBHelper.Instance.ExecuteNonQuery("Delete From GalleryFile Where Offset != 0 And GalleryState = 0;");
                SQLiteDBHelper.Instance.ExecuteNonQuery("UPDATE GalleryFile SET Offset = 0;");
                await SQLiteDBHelper.Instance.ExecuteNonQueryAsync("DELETE FROM AlbumLocalVersion");
                await SQLiteDBHelper.Instance.FastExecuteItemAsync<AlbumLocalVersion>(@"INSERT OR REPLACE INTO AlbumLocalVersion (
                                            SyncToken, BriefingTime, RecyCursor, Cursor, TempVersion, HasDownAll, UpdateTime,
                                            ClearVersion, LatestVersion, AlbumListVersion, AlbumVersion)
                                            VALUES (@SyncToken, @BriefingTime, @RecyCursor, @Cursor, @TempVersion, @HasDownAll, @UpdateTime,
                                            @ClearVersion, @LatestVersion, @AlbumListVersion, @AlbumVersion);", version, SaveManager.Instance.AlbumLocalVersionTrans);
                mode.Value = SyncMode.OnlineQueueAlbum;
                return true;
            }

            var albumLocalVersion = albumLocalVersions[0];
            if (albumLocalVersion != null && albumLocalVersion.HasDownAll != 1)
            {
                var cloudVersion = LockOperation.GetVersion();
                if (cloudVersion == null || cloudVersion.code != 0)
                {
                    mode.Value = SyncMode.OnlineAlbum;
                }
                else if (cloudVersion.latestVersion > albumLocalVersion.LatestVersion)
                {
                    var recyMinNum = BriefingHelper.Instance.GetMinNum();
                    var galleryMaxOffset = await SQLiteDBHelper.Instance.CountReaderAsync("SELECT Max(Offset) FROM GalleryFile;");
                    var galleryMinOffset = await SQLiteDBHelper.Instance.CountReaderAsync("SELECT Min(Offset) FROM GalleryFile;");
                    if (galleryMinOffset > 0)
                    {
                        galleryMinOffset = 0;
                    }

                    if (recyMinNum > (galleryMaxOffset + galleryMinOffset))
                    {
                        SQLiteDBHelper.Instance.ExecuteNonQuery("Delete From GalleryFile Where Offset != 0 And GalleryState = 0;");
                        SQLiteDBHelper.Instance.ExecuteNonQuery("UPDATE GalleryFile SET Offset = 0;");
                        SQLiteDBHelper.Instance.ExecuteNonQuery($"UPDATE AlbumLocalVersion SET LatestVersion = {cloudVersion.latestVersion}, UpdateTime = {0}");
                        mode.Value = SyncMode.OnlineQueueAlbum;
                    }
                    else
                    {
                        mode.Value = SyncMode.Sync;
                    }
                }
                else
                {
                    mode.Value = SyncMode.OnlineAlbum;
                }
            }

            return mode.Value != SyncMode.Offline;
        }

        private class Ref<T>
        {
            public T Value;
        }

        private static void AddGalleryFile(string uniqueId, int offset, GalleryState state)
        {
            SQLiteDBHelper.Instance.ExecuteNonQuery(string.Format(
                "INSERT INTO GalleryFile (UniqueId, Offset, GalleryState, IsDeleted) VALUES ('{0}', {1}, {2}, 0);", uniqueId, offset, (int)state));
        }

        private static AlbumLocalVersion LocalVersion()
        {
            List<AlbumLocalVersion> rows = SQLiteDBHelper.Instance.ExecuteReaderList("SELECT * FROM AlbumLocalVersion", SaveManager.Instance.AlbumLocalVersionTrans);
            Assert.Single(rows);
            return rows[0];
        }

        private static string Count(string where)
        {
            return SQLiteDBHelper.Instance.StringReader("SELECT count(*) FROM GalleryFile WHERE " + where);
        }

        [Fact]
        public async Task G1_FirstEntry_WritesTheCloudVersion_DropsStaleDownloadedRows_AndQueuesTheFullDownload()
        {
            CloudServer.UserData user = _server.State.User(_uid);
            user.LatestVersion = 42;
            user.AlbumListVersion = 7;
            AddGalleryFile("stale", 15, GalleryState.Normal);           // a downloaded row of an unfinished download
            AddGalleryFile("pending-upload", 3, GalleryState.Thumbnail); // a local file still to upload

            var mode = new Ref<SyncMode> { Value = SyncMode.Init };
            Assert.True(await CacheAlbumData(mode));

            Assert.Equal(SyncMode.OnlineQueueAlbum, mode.Value);
            AlbumLocalVersion local = LocalVersion();
            Assert.Equal("7", local.AlbumVersion);
            Assert.Equal("7", local.AlbumListVersion);
            Assert.Equal(42, local.LatestVersion);
            Assert.Equal("st42", local.SyncToken);
            Assert.Equal(-1, local.TempVersion);
            Assert.Equal(0, local.HasDownAll);
            Assert.Equal("0", Count("UniqueId = 'stale'"));
            Assert.Equal("1", Count("UniqueId = 'pending-upload' AND Offset = 0"));

            // the next entry finds the record: the cloud is no newer, so the gallery opens online
            mode.Value = SyncMode.Init;
            Assert.True(await CacheAlbumData(mode));
            Assert.Equal(SyncMode.OnlineAlbum, mode.Value);
        }

        [Fact]
        public async Task G1_AnEmptyCloud_IsMarkedFullyDownloaded_AndLaterEntriesMakeNoCloudCall()
        {
            _server.State.User(_uid).LatestVersion = 0;
            var mode = new Ref<SyncMode> { Value = SyncMode.Init };
            Assert.True(await CacheAlbumData(mode));
            Assert.Equal(SyncMode.OnlineQueueAlbum, mode.Value);
            Assert.Equal(1, LocalVersion().HasDownAll);
            Assert.True(LocalVersion().UpdateTime > 0);

            // HasDownAll = 1: no version query, the mode is left as it was (Init on a new entry)
            _server.Stop();
            mode.Value = SyncMode.Init;
            Assert.True(await CacheAlbumData(mode));
            Assert.Equal(SyncMode.Init, mode.Value);
        }

        [Fact]
        public async Task G1_NoRecordAndNoCloud_IsOffline_AndNoControlIsMade()
        {
            _server.Stop();
            var mode = new Ref<SyncMode> { Value = SyncMode.Init };
            Assert.False(await CacheAlbumData(mode));
            Assert.Equal(SyncMode.Offline, mode.Value);
            Assert.Equal("0", SQLiteDBHelper.Instance.StringReader("SELECT count(*) FROM AlbumLocalVersion"));
        }

        [Fact]
        public async Task G1_ACloudAheadOfTheRecord_ResetsWhenTheBriefingCannotBridgeTheGap_OrElseSyncs()
        {
            CloudServer.UserData user = _server.State.User(_uid);
            user.LatestVersion = 10;
            var mode = new Ref<SyncMode> { Value = SyncMode.Init };
            Assert.True(await CacheAlbumData(mode));

            // the cloud moved on; the local offsets (max 100) cover more than the briefing's minimum
            // number (50), so an incremental sync continues from the record
            user.LatestVersion = 30;
            AddGalleryFile("a", 100, GalleryState.Normal);
            Assert.True(await CacheAlbumData(mode));
            Assert.Equal(SyncMode.Sync, mode.Value);
            Assert.Equal(10, LocalVersion().LatestVersion);
            Assert.Equal(50, BriefingHelper.Instance.GetMinNum());

            // with offsets of at most 20 the gap cannot be bridged: the downloaded rows are dropped,
            // the record takes the cloud's version and the full download is queued again
            SQLiteDBHelper.Instance.ExecuteNonQuery("UPDATE GalleryFile SET Offset = 20 WHERE UniqueId = 'a';");
            AddGalleryFile("b", -5, GalleryState.Thumbnail);
            Assert.True(await CacheAlbumData(mode));
            Assert.Equal(SyncMode.OnlineQueueAlbum, mode.Value);
            Assert.Equal(30, LocalVersion().LatestVersion);
            Assert.Equal(0, LocalVersion().UpdateTime);
            Assert.Equal("0", Count("UniqueId = 'a'"));
            Assert.Equal("1", Count("UniqueId = 'b' AND Offset = 0"));

            // a cloud that cannot be reached leaves the local rows and opens online
            _server.Stop();
            Assert.True(await CacheAlbumData(mode));
            Assert.Equal(SyncMode.OnlineAlbum, mode.Value);
        }
    }
}
