using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PushProxy;
using PushProxy.Service;
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Service.Others;
using SyreBex.Service.Static;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using SyreBex.WebBrowser.Handlers;
using Xunit;
using static SyreBex.Service.FeedBackLogRequest;

namespace RalvaNia.Tests
{
    /// <summary>
    /// What the parts below the windows share in these tests: the replacement cloud started
    /// in-process, every service address pointed at it, and the statics a fresh start of the
    /// program has (the program restarts itself on logout, so SaveManager, the database key and
    /// the push start flag are set up once per process).
    /// </summary>
    internal static class JobSetup
    {
        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public static void PointEveryServiceAt(string url)
        {
            InterfaceDescription.BasicUrl = InterfaceDescription.BusinessUrl = InterfaceDescription.CBSUrl = url;
            InterfaceDescription.FamilyShareUrl = InterfaceDescription.SyncServerUrl = InterfaceDescription.CloudPhotoUrl = url;
            InterfaceDescription.NspUrl = InterfaceDescription.PortalUrl = InterfaceDescription.PIMDSUrl = url;
            InterfaceDescription.CASBaseUrl = InterfaceDescription.GOpenUserUrl = InterfaceDescription.ConfigBasicUrl = url;
            InterfaceDescription.OperqrtServerIdUrl = InterfaceDescription.AgreementUrl = url;
            InterfaceDescription.FeedBackAnnexUrl = url + "/feedback/annex";
            InterfaceDescription.FeedBackWithAnnexUrl = url + "/feedback/withAnnex";
            InterfaceDescription.FeedBackLogUrl = url + "/feedback/log";
        }

        public static bool Wait(Func<bool> condition, int milliseconds = 30000)
        {
            for (int waited = 0; waited < milliseconds; waited += 50)
            {
                if (condition())
                {
                    return true;
                }
                Thread.Sleep(50);
            }
            return condition();
        }

        /// <summary>DataTimingCheck.ATLost has a private setter: tests put it back.</summary>
        public static void SetATLost(bool lost)
        {
            typeof(DataTimingCheck).GetField("atIsLost", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, lost);
        }

        /// <summary>
        /// The per-process state of a new start: no SaveManager and no database key yet (both are
        /// made for the user who signs in).
        /// </summary>
        public static void NewProcess()
        {
            typeof(SaveManager).GetField("_saveManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            ShareData.Sqlite3DBPwd = null;
            ShareData.IsSqliteInitSuccess = false;
        }

        /// <summary>
        /// Runs a sign-in step that ends in ClientInitialize.UserInitialize in a new process's
        /// state, after the sync settings file that App.InitSetting writes first, off the test's
        /// synchronization context as the login windows do, and waits for
        /// the part that goes on in the background (SetModel is async void; its last step starts
        /// the BI log timer). The log upload timers it started are stopped then, as the end of the
        /// process stops them, so that none of it runs into the tests that follow.
        /// </summary>
        public static T UserInitializing<T>(Func<T> step)
        {
            FieldInfo timer = typeof(BiLogHelper).GetField("LogTimer", BindingFlags.NonPublic | BindingFlags.Instance);
            object before = timer.GetValue(BiLogHelper.Instance);
            ClientInitialize.Instance.CreateOrUpdateSyncSettingFile();
            T result = Task.Run(() =>
            {
                NewProcess();
                return step();
            }).Result;
            Assert.True(Wait(() => !ReferenceEquals(timer.GetValue(BiLogHelper.Instance), before)), "UserInitialize did not finish");
            StopLogTimers();
            return result;
        }

        /// <summary>The upload timers of the operation and maintenance logs, as the exit stops them.</summary>
        public static void StopLogTimers()
        {
            OperationLogService.Instance.CloseCommitLocalLogService();
            BiLogHelper.Instance.Close();
        }

        /// <summary>
        /// The settings file as the start (CefInit) writes it, holding the version and language
        /// the tests run with, so that UserInitialize, which reads it back, keeps them.
        /// </summary>
        public static void SettingsFile()
        {
            ClientInitialize.Instance.CreateOrUpdateSettingFile(ShareData.UserPropertiesShow.Version);
            ClientInitialize.Instance.UpdateSettings();
        }

        /// <summary>
        /// Leaves no address of a stopped cloud behind (the service addresses and the log server
        /// found through them: PushLogRequest asks once a process), and no user database for the
        /// logs of the tests that follow.
        /// </summary>
        public static void Forget()
        {
            ShareData.IsSqliteInitSuccess = false;
            PointEveryServiceAt(string.Empty);
            typeof(SyreBex.Service.OperationLog.PushLogRequest).GetField("baseUri", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            SetATLost(false);
        }

        public static string UserFolder(string uid)
        {
            return FileHelper.UserRoamingPath + EncryptHelper.MD5Encrypt(uid);
        }

        public static string UserDatabase(string uid)
        {
            return UserFolder(uid) + Path.DirectorySeparatorChar + EncryptHelper.MD5Encrypt(uid + "Gallery") + ".dat";
        }

        /// <summary>Removes a test user's database and stored key.</summary>
        public static void ForgetUser(string uid)
        {
            try { Directory.Delete(UserFolder(uid), true); } catch (IOException) { }
            var keys = ConfigEntityManager.GetInstance().GetConfigContentByType(ConfigEntityType.PcUserSecretKey) as Dictionary<string, byte[]>;
            if (keys != null && keys.Remove(EncryptHelper.SHA256Encrypt(uid)))
            {
                ConfigEntityManager.GetInstance().UpdateConfigContent(ConfigEntityType.PcUserSecretKey, keys);
            }
        }

        public static void Common(CloudServer.Server server)
        {
            ShareData.UserPropertiesShow.Version = "12.0.0.300";
            ShareData.UserPropertiesShow.Language = "zh-CN";
            ShareData.PcclientProperties = new PcclientProperties { CheckNetUrl = server.BaseUrl + "/checkNetWork" };
            PointEveryServiceAt(server.BaseUrl);
            SetATLost(false);
        }

        /// <summary>A signed-in user with a live token pair on the server.</summary>
        public static string SignIn(CloudServer.Server server, string prefix)
        {
            string uid = prefix + "-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            string[] tokens = server.IssueTokens(uid);
            ShareData.UserInfo = new UserInfoModel { AT = tokens[0], RT = tokens[1], UserId = uid, CountryCode = "CN" };
            return uid;
        }
    }

    /// <summary>
    /// The jobs of ../shared/JOBS.md whose work below the windows lies in SyreBex.Global, PushProxy and SyreBex.Service, each
    /// through the client classes the program joins, against the replacement cloud
    /// (stubs/CloudServer) in-process. They set ShareData, InterfaceDescription and open the
    /// user database through SQLiteDBHelper, so they share the "SQLiteDBHelper" collection.
    /// C12 is in TransferTests; C9 and C24 (push) are in JobPushTests.
    /// </summary>
    [Collection("SQLiteDBHelper")]
    public class JobTests : IDisposable
    {
        private readonly CloudServer.Server _server = new CloudServer.Server();
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "JobTests_" + Guid.NewGuid().ToString("N"));
        private readonly List<string> _users = new List<string>();

        /// <summary>The main window's side of the app: records what the services ask of it.</summary>
        internal class AppWindow : IApp
        {
            public readonly List<string> Calls = new List<string>();
            private void Call(string name) { lock (Calls) Calls.Add(name); }
            public void LoadLanguage(string language) { }
            public void OpenWaitingWindow(string title = null) { }
            public void OpenWaitingWindow(int count, string title) { }
            public void SetRemainingCount() { }
            public void CloseWaitingWindow() { }
            public void OpenDataMigratingWindow() { Call("OpenDataMigratingWindow"); }
            public void CloseDataMigratingWindow() { Call("CloseDataMigratingWindow"); }
            public void Init() { }
            public void Logout() { }
            public void Exit() { }
            public void DirectoryNotExist() { }
            public void ShowPortal() { }
            public void HidePortal() { }
            public Task<bool> HasEnoughSpace(bool isShowMessage = true, bool querySpace = true) { return Task.FromResult(true); }
            public void ShowMask(bool isShowMask) { }
            public bool CertifyOwnedWindow() { return true; }
            public bool? ShowDownloadWindow() { return null; }
            public void ChangeModules(PageType pageType) { }
            public void ShowPurchaseSpaceWindow() { }
            public void ShowPurchaseSpaceMessage() { }
            public void ShowTopBanner() { Call("ShowTopBanner"); }
            public bool ShowNotice() { Call("ShowNotice"); return true; }
            public void ShowNoticeDetail() { }
            public void HideAllNotice(NoticeTriggerType triggerType) { Call("HideAllNotice " + triggerType); }
            public void ShowUpSpaceWindow() { }
        }

        public JobTests()
        {
            Directory.CreateDirectory(_folder);
            _server.Start(0, 0);
            JobSetup.Common(_server);
        }

        public void Dispose()
        {
            _server.Stop();
            JobSetup.Forget();
            foreach (string uid in _users)
            {
                JobSetup.ForgetUser(uid);
            }
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }

        private string SignIn(string prefix)
        {
            string uid = JobSetup.SignIn(_server, prefix);
            _users.Add(uid);
            return uid;
        }

        #region C2 start-up checks

        [Fact]
        public void C2_FirstStartHasNoCachedAddresses_TheBackgroundLookupFallsBackToTheBackupServer_AndTheHashCheckStays()
        {
            // the integrity check of ServerConfig stays in force: a file naming this server is not the shipped one
            string serverConfig = Path.Combine(_folder, "ServerConfig");
            File.WriteAllText(serverConfig, "{\"cn\":{\"PUSH\":\"" + _server.BaseUrl + "\",\"checkNetWork\":\"" + _server.BaseUrl + "/checkNetWork\"}}");
            Assert.NotEqual(ShareData.ServerConfigHash, EncryptHelper.GetFileHash(serverConfig));

            // InitSetting: the ports of the sync settings, then the lookup from the local copy, which a first start lacks
            ClientInitialize.Instance.CreateOrUpdateSyncSettingFile();
            ClientInitialize.Instance.GetSyncSetting();
            Assert.True(ShareData.MainPort > 0 && ShareData.SyncPort > 0 && ShareData.MainPort != ShareData.SyncPort);
            ConfigEntityManager.GetInstance().UpdateConfigContent(ConfigEntityType.GRS, null);
            JobSetup.PointEveryServiceAt(string.Empty);
            GRSInterface.InitUrlByGRS(true, out bool hasGrsInfo);
            Assert.False(hasGrsInfo);
            Assert.Equal(string.Empty, InterfaceDescription.PortalUrl);

            // the lookup over the network: the main GRS server does not answer, the backup does
            InterfaceDescription.GRSUrl = "http://127.0.0.1:" + JobSetup.FreePort();
            InterfaceDescription.GRSBakUrl = _server.BaseUrl;
            InterfaceDescription.GRSBakUrl1 = string.Empty;
            GRSInterface.InitUrlByGRS(false, out hasGrsInfo);
            Assert.True(hasGrsInfo);
            Assert.Equal(_server.BaseUrl, InterfaceDescription.BasicUrl);
            Assert.Equal(_server.BaseUrl, InterfaceDescription.CASBaseUrl);
            Assert.Equal(_server.BaseUrl + "/feedback/log", InterfaceDescription.FeedBackLogUrl);

            // the next start finds the answer in the local copy
            JobSetup.PointEveryServiceAt(string.Empty);
            GRSInterface.InitUrlByGRS(true, out hasGrsInfo);
            Assert.True(hasGrsInfo);
            Assert.Equal(_server.BaseUrl, InterfaceDescription.PortalUrl);
        }

        #endregion

        #region C3 web sign-in, C5 auto sign-in

        /// <summary>
        /// The sign-in window's browser (BaseWebBrowser's BaseRequestHandler on the CefSharp
        /// stand-in) opens the URL LoginWindowViewModel.LoadedLoginWindow builds; the user fills in
        /// the page's form and sends it; the handler chain takes the code out of the transit URL
        /// the portal redirects to (the load is cancelled) as BaseWebBrowser raises it.
        /// </summary>
        private string SignInOnThePage(string uid, string password, BaseRequestHandler handler = null)
        {
            return CodeFromThePortal(browser =>
            {
                var loaded = new ManualResetEventSlim();
                browser.FrameLoadEnd += (o, e) => loaded.Set();
                // LoginWindowViewModel can't load under Mono (its base holds WPF types): its URL
                browser.Load(InterfaceDescription.PortalUrl + "/pcLogin?lang=" + ShareData.UserPropertiesShow.Language.ToLower());
                Assert.True(loaded.Wait(20000), "the sign-in page did not load");
                CefSharp.IFrame frame = browser.GetBrowser().MainFrame;
                string page = frame.GetSourceAsync().Result;
                Assert.Contains("id=\"login_userName\"", page);
                string action = System.Text.RegularExpressions.Regex.Match(page, "<form[^>]*action=\"([^\"]+)\"").Groups[1].Value;

                CefSharp.IRequest submit = frame.CreateRequest();
                submit.Url = new Uri(new Uri(frame.Url), action).ToString();
                submit.Method = "POST";
                var headers = submit.Headers;
                headers["Content-Type"] = "application/x-www-form-urlencoded";
                submit.Headers = headers;
                submit.PostData.Elements.Add(new CefSharp.Internals.PostDataElement { Bytes = Encoding.UTF8.GetBytes("userName=" + Uri.EscapeDataString(uid) + "&password=" + Uri.EscapeDataString(password)) });
                frame.LoadRequest(submit);
            }, handler);
        }

        /// <summary>
        /// Runs the loads through the browser with BaseWebBrowser's request handler and gives the
        /// one code it raises from the transit URL (whose load is cancelled).
        /// </summary>
        private static string CodeFromThePortal(Action<WebBrowserTests.Browser> load, BaseRequestHandler handler = null)
        {
            var codes = new List<string>();
            handler = handler ?? new BaseRequestHandler();
            handler.GetAuthCode += url => { lock (codes) codes.Add(BaseRequestHandler.GetAuthCodeFromUrl(url)); };
            using (var browser = new WebBrowserTests.Browser { RequestHandler = handler })
            {
                var failed = new ManualResetEventSlim();
                browser.LoadError += (o, e) => failed.Set();
                load(browser);
                Assert.True(failed.Wait(20000), "the transit load was not cancelled");
            }
            lock (codes) return Assert.Single(codes);
        }

        [Fact]
        public void C3_WebSignIn_ExchangesTheCode_TakesUserIdAndRegion_KeepsTheRefreshToken_AndOpensTheUserDatabase()
        {
            string uid = "c3-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            _users.Add(uid);
            _server.SetPassword(uid, "pw-" + uid);
            RTChangeAT.DeleteRT();
            // CefInit: an empty user; "keep me signed in" ticked
            ShareData.UserInfo = new UserInfoModel { CountryCode = "CN", IsAutoLogin = true };
            ShareData.UserPropertiesShow.CacheFileRealFolder = null;
            JobSetup.SettingsFile();

            // BaseLoginViewModel.GetAuthCode: the code for the AT and RT, then the user's start
            var handler = new BaseRequestHandler();
            int beginLogin = 0;
            handler.BeginLogin += () => beginLogin++;
            ShareData.OnBeforeBrowseFlag = false;
            string code = SignInOnThePage(uid, "pw-" + uid, handler);
            // the page's navigation is flagged for WinformWebBrowser's check, the form's POST raises BeginLogin
            Assert.True(ShareData.OnBeforeBrowseFlag);
            Assert.Equal(1, beginLogin);
            // the code comes out of the transit URL unescaped; a URL without one gives none
            Assert.Equal("ab+c=", BaseRequestHandler.GetAuthCodeFromUrl(InterfaceDescription.PortalUrl + "/pcHomeTransit?code=ab%2Bc%3D&state=1"));
            Assert.Null(BaseRequestHandler.GetAuthCodeFromUrl(InterfaceDescription.PortalUrl + "/pcHomeTransit"));
            Assert.Equal(LoginErrorCode.Success, LoginOperation.Instance.LoginBeginOperation(code, false));
            Assert.True(_server.IsAccessTokenValid(ShareData.UserInfo.AT));
            Assert.True(_server.IsRefreshTokenValid(ShareData.UserInfo.RT));
            // a code signs in once
            Assert.Equal(LoginErrorCode.GetATFail, LoginOperation.Instance.LoginBeginOperation(code, false));

            Assert.Equal(LoginErrorCode.Success, JobSetup.UserInitializing(LoginOperation.Instance.LoginEndOperation));
            Assert.Equal(uid, ShareData.UserInfo.UserId);
            Assert.Equal("CN", ShareData.UserInfo.CountryCode);
            Assert.True(RTChangeAT.ExistRT());
            Assert.True(ShareData.IsSqliteInitSuccess);
            Assert.True(File.Exists(JobSetup.UserDatabase(uid)));
            Assert.EndsWith(EncryptHelper.MD5Encrypt(uid), ShareData.UserPropertiesShow.CacheFileRealFolder);

            // an account registered outside CN is turned away before its database is made
            string abroad = "c3-de-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            _server.SetPassword(abroad, "pw-de");
            lock (_server.State.Sync) _server.State.User(abroad).RegPlace = "DE";
            Assert.Equal(LoginErrorCode.Success, LoginOperation.Instance.LoginBeginOperation(SignInOnThePage(abroad, "pw-de"), false));
            Assert.Equal(LoginErrorCode.CheckCountryCodeFail, LoginOperation.Instance.LoginEndOperation());
            Assert.Null(ShareData.UserInfo.UserId);
            Assert.False(Directory.Exists(JobSetup.UserFolder(abroad)));
        }

        [Fact]
        public void C4_PCManagerSignIn_WithNoSdkInstalled_TheWebSignInIsTaken_WithNoManagerUserOrCallback()
        {
            // App.LoginSelection: the SDK's signature fails, and its Init answers "not installed" -> LoginWithWeb
            Assert.False(VerifyDigitalSignatureHelper.VerifyDigitalSignature(AppDomain.CurrentDomain.BaseDirectory + HWAccountOauthSdk.DllName, false));
            var callbacks = new List<LoginErrorCode>();
            Assert.Equal(OauthErrorType.ERR_NOT_INSTALLED, LoginBySDK.Instance.InitSDK((code, authCode) => callbacks.Add(code)));
            Assert.False(LoginBySDK.Instance.HasInstallPCManager);
            LoginBySDK.Instance.Login();
            Assert.False(LoginBySDK.Instance.GetStatus());
            Assert.Empty(callbacks);
            Assert.Null(LoginBySDK.Instance.GetUserid());

            // the code then comes from the web page; a sign-in flagged as the manager's takes no manager user id
            ShareData.PCManagerUserid = string.Empty;
            ShareData.UserInfo = new UserInfoModel { CountryCode = "CN" };
            string uid = "c4-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.Equal(LoginErrorCode.Success, LoginOperation.Instance.LoginBeginOperation(_server.IssueCode(uid), true));
            Assert.True(_server.IsAccessTokenValid(ShareData.UserInfo.AT));
            Assert.Equal(string.Empty, ShareData.PCManagerUserid);
            // the logout's manager step does nothing without the SDK
            LoginBySDK.Instance.Logout(LogOutType.LogoffFromWebPage);
            Assert.Empty(callbacks);
        }

        [Fact]
        public void C5_AutoSignIn_TheStoredRefreshTokenGivesAnAccessToken_UntilItIsRevokedOrDeleted()
        {
            string uid = SignIn("c5");
            string rt = ShareData.UserInfo.RT;
            RTChangeAT.EncryptSaveRT(rt);
            Assert.True(RTChangeAT.ExistRT());
            Assert.DoesNotContain(rt, (string)ConfigEntityManager.GetInstance().GetConfigContentByType(ConfigEntityType.RT));

            // the next start: a new, empty user takes the stored RT and gets an AT for it
            ShareData.UserInfo = new UserInfoModel { CountryCode = "CN" };
            ResultAT answer = RTChangeAT.DecryptGetAT(true);
            Assert.Equal("0", answer.Result.code);
            Assert.True(_server.IsAccessTokenValid(answer.token));
            Assert.Equal(rt, ShareData.UserInfo.RT);
            Assert.True(RTChangeAT.ExistRT());

            // AutoLoginWindow: LoginControl.AutoLogin loads /pcLogin with that AT; the code from the transit URL signs in
            ShareData.UserInfo.AT = answer.token;
            string code = CodeFromThePortal(browser =>
            {
                CefSharp.IRequest request = browser.GetBrowser().MainFrame.CreateRequest(false);
                request.Url = InterfaceDescription.PortalUrl + "/pcLogin";
                request.Method = "GET";
                var headers = request.Headers;
                headers["Authorization"] = HttpsHeader.GetAuthorizationHeader();
                request.Headers = headers;
                browser.GetBrowser().MainFrame.LoadRequest(request);
            });
            Assert.Equal(LoginErrorCode.Success, LoginOperation.Instance.LoginBeginOperation(code, false));
            lock (_server.State.Sync) Assert.Equal(uid, _server.State.AccessTokens[ShareData.UserInfo.AT].UserId);

            // revoked on the server: no AT (the auto sign-in window then reports DecryptATFailed)
            lock (_server.State.Sync) _server.State.RefreshTokens.Remove(rt);
            Assert.Equal(string.Empty, RTChangeAT.DecryptGetAT().token);

            RTChangeAT.DeleteRT();
            Assert.False(RTChangeAT.ExistRT());
            Assert.Null(RTChangeAT.DecryptGetAT());
        }

        #endregion

        #region C6 per-user encrypted database

        [Fact]
        public void C6_UserInitialize_MakesTheEncryptedTables_RoundTripsUserProperties_AndTheDatabaseRefusesAWrongKey()
        {
            string uid = SignIn("c6");
            JobSetup.SettingsFile();
            ShareData.UserPropertiesShow.CacheFileRealFolder = null;
            Assert.True(JobSetup.UserInitializing(ClientInitialize.Instance.UserInitialize));
            Assert.NotNull(ShareData.UserPropertiesShow.CacheFileRealFolder);
            string key = ShareData.Sqlite3DBPwd;
            Assert.Matches("^[a-zA-Z0-9_]{16}$", key);

            Assert.Equal("8", SQLiteDBHelper.Instance.StringReader("SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name IN " +
                "('AlbumLocalVersion', 'Album', 'DownloadTask', 'GalleryFile', 'TransferCompleteCloudTask', 'UploadTask', 'UserLog', 'UserProperties')"));
            Assert.Equal(ShareData.PcclientProperties.DownloadThreadCount.ToString(),
                SQLiteDBHelper.Instance.StringReader(string.Format(SyreBex.Model.SQLiteTableTrans.UserPropertiesTrans.SelectUserProperties, "DownloadThreadCount")));

            // the settings window saves a value; the next start reads it back with the stored key
            SQLiteDBHelper.Instance.ExecuteNonQuery(new SyreBex.Model.SQLiteTableTrans.UserPropertiesTrans().TransToUpdateSQL(new UserProperties { Key = "DownloadThreadCount", Value = "7" }));
            SQLiteDBHelper.Instance.ExecuteNonQuery(new SyreBex.Model.SQLiteTableTrans.UserPropertiesTrans().TransToUpdateSQL(new UserProperties { Key = "DownLoadFolder", Value = "/home/it's mine" }));
            ShareData.UserPropertiesShow.DownloadThreadCount = 3;
            ShareData.UserPropertiesShow.DownLoadFolder = null;
            ShareData.UserPropertiesShow.CacheFileRealFolder = null;
            Assert.True(JobSetup.UserInitializing(ClientInitialize.Instance.UserInitialize));
            Assert.Equal(key, ShareData.Sqlite3DBPwd);
            Assert.NotNull(ShareData.UserPropertiesShow.CacheFileRealFolder);
            Assert.Equal(7, ShareData.UserPropertiesShow.DownloadThreadCount);
            Assert.Equal("/home/it's mine", ShareData.UserPropertiesShow.DownLoadFolder);

            // the file is encrypted: without the key, or with another, it is not a database
            foreach (string wrong in new[] { "", ";Password=" + key.Substring(1) + "x" })
            {
                using (var connection = new SQLiteConnection("Data Source=" + JobSetup.UserDatabase(uid) + ";Pooling=false" + wrong))
                {
                    Assert.ThrowsAny<SQLiteException>(() =>
                    {
                        connection.Open();
                        using (var command = new SQLiteCommand("SELECT count(*) FROM UserProperties", connection)) command.ExecuteScalar();
                    });
                }
            }
            using (var connection = new SQLiteConnection("Data Source=" + JobSetup.UserDatabase(uid) + ";Pooling=false;Password=" + key))
            {
                connection.Open();
                using (var command = new SQLiteCommand("SELECT Value FROM UserProperties WHERE Key = 'DownloadThreadCount'", connection))
                {
                    Assert.Equal("7", command.ExecuteScalar());
                }
            }
        }

        #endregion

        #region C7 tray menu

        [Fact]
        public void C7_OpeningTheTrayMenu_QueriesTheSpace_AndAsksTheCloudViewsToReload()
        {
            string uid = SignIn("c7");
            lock (_server.State.Sync)
            {
                CloudServer.UserData user = _server.State.User(uid);
                user.QuotaTotal = 20 * 1024 * 1024;
                user.DriveFiles["d1"] = new CloudServer.DriveFile { Id = "d1", Size = 15 * 1024 * 1024 };
            }
            var reloads = new List<bool>();
            Messenger.Instance().Register<bool>("ReInitCloudDataCommand", r => { lock (reloads) reloads.Add(r); });

            // NotifyIconWindow's right click: QuerySpaceAsync(true, false); under 10 MB free the
            // purchase item shows "cloud almost full"
            DataTimingCheck.QuerySpaceAsync(true, false).Wait();
            Assert.Equal(20 * 1024 * 1024, ShareData.UserSpaceFromServer.allStorage);
            Assert.True(ShareData.UserSpaceFromServer.allStorage - ShareData.UserSpaceFromServer.usedSpace < 10 * 1024 * 1024);
            lock (reloads) Assert.Contains(false, reloads);
        }

        #endregion

        #region C15 cloud space

        [Fact]
        public void C15_QuerySpace_FillsTheTotalsAndTheUseOfEachService_FromTheCloud()
        {
            string uid = SignIn("c15");
            lock (_server.State.Sync)
            {
                CloudServer.UserData user = _server.State.User(uid);
                user.QuotaTotal = 1000000;
                user.Files["p1"] = new CloudServer.PhotoFile { UniqueId = "p1", FileId = "p1", Size = 3000 };
                user.Files["p2"] = new CloudServer.PhotoFile { UniqueId = "p2", FileId = "p2", Size = 500, InRecycle = true };
                user.DriveFiles["d1"] = new CloudServer.DriveFile { Id = "d1", Size = 20000 };
            }
            ShareData.AllSpace = ShareData.UsedSpace = 0;

            // RefaceSpace (AppManager.QuerySpace): the summary, then each service's use from its url
            Assert.NotNull(RefaceSpace.Instance.QuerySpace(true));
            Assert.Equal(1000000, ShareData.AllSpace);
            Assert.Equal(23500, ShareData.UsedSpace);
            Assert.Equal(3500, ShareData.UserSpaceFromServer.gallery);
            Assert.Equal(20000, ShareData.UserSpaceFromServer.collection);
            Assert.Equal(0, ShareData.UserSpaceFromServer.backup);

            // an expired session gives no figures (the quota stays as it was)
            _server.ExpireAccessTokens(uid);
            ShareData.UserInfo.RT = "revoked";
            Assert.NotNull(RefaceSpace.Instance.QuerySpace(true));
            Assert.Equal(1000000, ShareData.AllSpace);
        }

        #endregion

        #region C18 problem feedback

        [Fact]
        public void C18_Feedback_UploadsThePictures_AndTheReportNamingThem()
        {
            // ProblemFeedbackWindowViewModel's log part builds https:// addresses from the log
            // server's domain, which the stand-in cloud (http only) can't serve: it fails there and
            // the report goes without the log link, as the view model sends it then
            string uid = SignIn("c18");
            string picture = Path.Combine(_folder, "screen.png");
            byte[] pictureBytes = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0, 1, 2, 255, 13, 10 };
            File.WriteAllBytes(picture, pictureBytes);

            // the picture, then the report with its id
            var annex = new FeedBackAnnexRequest(InterfaceDescription.FeedBackAnnexUrl, "") { IsAnnex = true, fileSimpleInfo = new FileSimpleInfo { fileName = "screen.png", filePath = picture } };
            var attach = JsonConvert.DeserializeObject<ProblemAnnexFeedbackModel>(annex.GetResponse());
            Assert.Equal("200", attach.responseCode);
            var report = new FeedBackAnnexRequest(InterfaceDescription.FeedBackWithAnnexUrl, "")
            {
                IsAnnex = false, CountryCode = "CN", ModelCode = "Linux", Question = "Once:sync stops", QusetionContactInformation = "me@example.com",
                attendId = new List<string> { attach.responseData.attachId },
            };
            var answer = JsonConvert.DeserializeObject<ProblemNewFeedbackModel>(report.GetResponse());
            Assert.Equal("200", answer.responseCode);

            lock (_server.State.Sync)
            {
                JObject stored = _server.State.Feedback.Single(f => (string)f["problemId"] == answer.responseData.problemId);
                Assert.Equal(uid, (string)stored["userId"]);
                Assert.Equal("Once:sync stops", (string)stored["problemDesc"]);
                Assert.Equal(pictureBytes, _server.State.FeedbackAttachments[(string)stored["attachs"][0]]);
            }
        }

        #endregion

        #region C19 agreements

        [Fact]
        public void C19_SignAgreement_RecordsTheLatestVersionsForTheUser_AndAnExpiredSessionIsNotSigned()
        {
            string uid = SignIn("c19");
            _server.SetAgreementVersion("118", 3);

            JObject signed = AgreementInterface.Instance().SignAgreement(ShareData.UserInfo.AT, "118,10009", "CN", "zh-CN", true).Result;
            Assert.Equal("0", signed["errorCode"].ToString());
            Assert.Equal(new[] { "118", "10009" }, signed["signInfo"].Select(a => (string)a["agrType"]));
            Assert.All(signed["signInfo"], a => Assert.False((bool)a["needSign"]));
            lock (_server.State.Sync)
            {
                Assert.Equal(3, _server.State.User(uid).Agreements["118"]);
                Assert.Equal(1, _server.State.User(uid).Agreements["10009"]);
            }

            _server.ExpireAccessTokens(uid);
            JObject refused = AgreementInterface.Instance().SignAgreement(ShareData.UserInfo.AT, "118", "CN", "zh-CN", true).Result;
            Assert.NotEqual("0", refused["errorCode"].ToString());
        }

        #endregion

        #region C20 notices

        [Fact]
        public void C20_TheUserStatusFromSysConfInit_MatchesTheNoticePolicyFromOM_AndShowsTheTopBanner()
        {
            string uid = SignIn("c20");
            _server.SetUserStatus(uid, "7");
            _server.PublishConfig(GetPcclientProperties.NoticeConfigKey, JsonConvert.SerializeObject(new
            {
                id = GetPcclientProperties.NoticeConfigKey, version = 1,
                PCConfig = new
                {
                    policies = new[]
                    {
                        new { id = "storage-full", action = new[] { "ManuNotify" }, noticeType = new[] { "TOP", "SCREEN" },
                            scenario = new { id = "s1", userStatus = new[] { "7" }, errorScenarioIds = new string[0] },
                            ontop = new { content = "Your cloud space is full" }, notice = new { title = "Space", content = "Full", dayonce = 1, times = 2 } },
                    },
                },
            }));
            new IniFileHelper(FileHelper.SettingPath).IniWriteValue("Setting", "NoticeOMVersion", "0");
            var app = new AppWindow();
            ShareData.UserStatus = string.Empty;
            ShareData.HasShowTop = ShareData.HasShowNotice = false;
            ShareData.NoticeConfig = null;
            ShareData.NoticeShowCount = 0;
            ShareData.NoticeShowTime = DateTime.MinValue;
            AppManager.Instance.App = app;
            try
            {
                GetPcclientProperties.GetNoticeOMConfig();
                Assert.Equal("storage-full", ShareData.PcclientProperties.NoticeOMConfig.PCConfig.policies.Single().id);

                SysConfInitManger.SysConfInit();
                Assert.True(JobSetup.Wait(() => ShareData.UserStatus == "7"));
                SetNotice.SwitchNoticeByUserStatus(ShareData.UserStatus);
                lock (app.Calls) Assert.Equal(new[] { "ShowTopBanner", "ShowNotice" }, app.Calls);
                Assert.Equal("storage-full", ShareData.NoticeConfig.id);
                Assert.Equal(NoticeTriggerType.Time, ShareData.TriggerType);
                Assert.Equal(1, ShareData.NoticeShowCount);

                // while a notice shows, another status changes nothing; with none shown, a status no policy names
                // hides the time-triggered notices
                lock (app.Calls) app.Calls.Clear();
                SetNotice.SwitchNoticeByUserStatus("0");
                ShareData.HasShowNotice = false;
                SetNotice.SwitchNoticeByUserStatus("0");
                lock (app.Calls) Assert.Equal(new[] { "HideAllNotice Time" }, app.Calls);
            }
            finally
            {
                // the repeat thread keeps running: it waits again for a first display
                ShareData.NoticeShowTime = DateTime.MinValue;
                ShareData.NoticeShowCount = 0;
                ShareData.HasShowNotice = ShareData.HasShowTop = false;
                AppManager.Instance.App = null;
            }
        }

        #endregion

        #region C21 operation and maintenance logs

        [Fact]
        public void C21_LogsMadeOffline_AreKeptInUserLog_AndReachTheCloudOnceItAnswers()
        {
            string uid = SignIn("c21");
            JobSetup.NewProcess();
            Assert.True(ClientInitialize.Instance.CreateTables());
            ShareData.UserPropertiesShow.LogSwitchState = true;
            ShareData.UserPropertiesShow.IsJoinUserExperiencePlan = true;
            // a fresh process has not asked for the log server yet
            typeof(PushLogRequest).GetField("baseUri", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            string mark = Guid.NewGuid().ToString("N");
            Func<int, long> rows = maintenance => long.Parse(SQLiteDBHelper.Instance.StringReader(
                "SELECT count(*) FROM UserLog WHERE IsMaintenanceLog = " + maintenance + " AND Extend LIKE '%" + mark + "%'"));

            // offline: the log server's address does not answer
            InterfaceDescription.OperqrtServerIdUrl = "http://127.0.0.1:" + JobSetup.FreePort();
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.ExportContacts, OperateType.Success, 1,
                OperationLogManger.GetExtend(new KeyValuePair<string, object>("mark", mark)), 0, OprTypeDelayedFlag.Immediate);
            Assert.Equal(1, rows(0));
            BiLogManager.Instance.OperateLog(UpLogType.FeedBackRequest, "004_00000", "Operation success", "{\"mark\":\"" + mark + "\"}");
            BiLogManager.Instance.StartBiTask();
            Assert.True(JobSetup.Wait(() => rows(1) == 1));
            BiLogHelper.Instance.CheckBiLogs();
            Assert.Equal(1, rows(1));

            // online again: the maintenance rows go up at the next check, the operation rows with the upload timer
            int operationLogs;
            lock (_server.State.Sync) operationLogs = _server.State.Logs.Count(l => l.Service == PushLogRequest.SERVICEID_OPERQRT);
            InterfaceDescription.OperqrtServerIdUrl = _server.BaseUrl;
            BiLogHelper.Instance.CheckBiLogs();
            Assert.Equal(0, rows(1));
            lock (_server.State.Sync) Assert.Contains(_server.State.Logs, l => l.Service == PushLogRequest.SERVICEID_MAINTQRT && l.Json.Contains(mark));
            OperationLogService.Instance.LoadCommitLocalLogService();
            try
            {
                Assert.True(JobSetup.Wait(() => rows(0) == 0));
                lock (_server.State.Sync) Assert.True(_server.State.Logs.Count(l => l.Service == PushLogRequest.SERVICEID_OPERQRT) > operationLogs);
            }
            finally
            {
                JobSetup.StopLogTimers();
            }
        }

        #endregion

        #region C22 contacts export

        [Fact]
        public void C22_ContactsExport_WritesTheUsersVcfWithThePortalSession()
        {
            string uid = SignIn("c22");
            _server.AddContact(uid, "Ann", "+86 100 0001");
            _server.AddContact(uid, "Bo", "+86 100 0002");
            string vcf = Path.Combine(_folder, "contacts.vcf");
            var cookies = new Dictionary<string, Cookie> { { "session", new Cookie("accessToken", ShareData.UserInfo.AT, "/", "127.0.0.1") } };

            Assert.True(new ExportContactsHelper().Download(InterfaceDescription.PortalUrl + "/contact/exportContacts?traceId=" + InterfaceTraceID.CreateTraceID(PortalInferfaceType.InterfaceType_ExportContacts),
                vcf, cookies));
            Assert.Equal(2, ExportContactsHelper.GetContactNumFormVcfFile(vcf));
            Assert.Contains("TEL;TYPE=CELL:+86 100 0002", File.ReadAllText(vcf));
        }

        #endregion
    }

    /// <summary>
    /// The push channel and logout (C9, C24): PushProxyService, TrsService and TcpService against
    /// the replacement cloud's TRS and push port, plus the HTTP services ShareData points at.
    /// Both sets of statics are used, so the "Push" collection runs on its own (see below).
    /// </summary>
    [Collection("Push")]
    public class JobPushTests : IDisposable
    {
        private readonly CloudServer.Server _server = new CloudServer.Server();
        private readonly List<PushToClientParameter> _got = new List<PushToClientParameter>();
        private readonly PushMsgDelegate _subscriber;

        public JobPushTests()
        {
            _server.Start(0, 0);
            JobSetup.Common(_server);
            _subscriber = o => { lock (_got) _got.Add((PushToClientParameter)o); };
        }

        public void Dispose()
        {
            PushProxyService.GetInstance().PushMsgEvent -= _subscriber;
            TcpService.GetInstance().Quit();
            _server.Stop();
            JobSetup.Forget();
        }

        /// <summary>
        /// Sign-in up to the device register: the push server's address and token are asked for
        /// anew (a stored TRS answer of an earlier cloud would be used for a day), the push
        /// connection starts, and the device is registered with its push token.
        /// </summary>
        private string RegisterDevice(string prefix)
        {
            string uid = JobSetup.SignIn(_server, prefix);
            HttpConstant.DEFAULT_TRS_URL = _server.BaseUrl;
            TrsService.GetInstance().QueryTokenLogout();
            Assert.True(TrsService.GetInstance().QueryTRS());
            typeof(PushProxyService).GetField("isStartSocket", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(PushProxyService.GetInstance(), false);
            PushProxyService.GetInstance().SetCurUserId(uid);
            PushProxyService.GetInstance().PushMsgEvent += _subscriber;

            Assert.Equal(LoginErrorCode.Success, LoginOperation.Instance.UserDeviceRegister());
            Assert.True(JobSetup.Wait(() => PushProxyService.GetInstance().IsOnline));
            return uid;
        }

        [Fact]
        public void C9_DeviceRegister_BindsThePushToken_AndAMessageTheCloudPushesReachesTheSubscribers()
        {
            string uid = RegisterDevice("c9");
            string token = TrsService.GetInstance().GetPushToken();
            lock (_server.State.Sync)
            {
                CloudServer.Device device = Assert.Single(_server.State.User(uid).Devices.Values);
                Assert.Equal(token, device.PushToken);
                Assert.Equal(4, device.HistoryDeviceType);
                Assert.Equal(uid, _server.State.PushTokens[token].UserId);
            }

            Assert.Equal(1, _server.PushMessage(uid, PushToClientCommand.CloudPhotoSyncCmd, "{\"albumId\":\"default-album-1\"}"));
            Assert.True(JobSetup.Wait(() => { lock (_got) return _got.Any(p => p.Cmd == "101"); }));
            lock (_got) Assert.Equal("{\"albumId\":\"default-album-1\"}", _got.Single(p => p.Cmd == "101").Content);
            Assert.True(JobSetup.Wait(() => { lock (_server.State.Sync) return _server.State.PushLog.Any(r => r.Cmd == "101" && r.Acked && r.AckResult == 0); }));

            // the log switch: read at the end of sign-in, and again when the cloud pushes 305
            ShareData.UserPropertiesShow.LogSwitchState = false;
            LoginOperation.Instance.LoginEnd();
            Assert.True(ShareData.UserPropertiesShow.LogSwitchState);
            lock (_server.State.Sync) _server.State.User(uid).ClientLogReport = "false";
            Assert.Equal(1, _server.PushMessage(uid, "305", string.Empty));
            Assert.True(JobSetup.Wait(() => !ShareData.UserPropertiesShow.LogSwitchState));
        }

        [Fact]
        public void C24_Logout_EndsTheSessionOnTheCloud_UnregistersTheDevice_DeletesTheStoredToken_AndNoPushReachesIt()
        {
            string uid = RegisterDevice("c24");
            string rt = ShareData.UserInfo.RT;
            RTChangeAT.EncryptSaveRT(rt);

            // MainWindow's logout: the portal logout, the device unregister (online), the stored RT, then the process ends
            PCInterfaceFactory.Instance.HttpRequest<BaseResult>(PortalInferfaceType.Logout);
            Assert.True(CheckNetHelper.Instance.OnlineStatus);
            PCInterfaceFactory.Instance.HttpRequest<object>(BasicType.UserDeviceUnRegister, new object());
            RTChangeAT.DeleteRT();

            Assert.False(RTChangeAT.ExistRT());
            Assert.False(_server.IsRefreshTokenValid(rt));
            Assert.Equal(string.Empty, RTChangeAT.GetAT(rt).token);
            lock (_server.State.Sync) Assert.Empty(_server.State.User(uid).Devices);
            Assert.Equal(0, _server.PushMessage(uid, PushToClientCommand.CloudPhotoSyncCmd, "{}"));
            Thread.Sleep(200);
            lock (_got) Assert.DoesNotContain(_got, p => p.Cmd == "101");
        }

        /// <summary>
        /// The push socket hands each chunk to OnReceive (TcpService.Receive) before it reads the
        /// next, so chunks reach the frame buffer in the order they came, even when one is slow.
        /// </summary>
        [Fact]
        public void SocketAsyncClient_HandsOnChunksInTheOrderTheyCame()
        {
            // the program's start has made the BI log that the push log reports to
            Assert.NotNull(BiLogManager.Instance);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var got = new List<byte>();
            var firstArrived = new ManualResetEventSlim();
            var client = new SocketAsyncClient
            {
                OnConnect = o => { }, OnSend = o => { }, OnErr = o => { }, OnClose = o => { },
                OnReceive = o =>
                {
                    if (!firstArrived.IsSet)
                    {
                        firstArrived.Set();
                        Thread.Sleep(500);
                    }
                    lock (got) got.AddRange((byte[])o);
                },
            };
            client.Init("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, 5000, 0);
            try
            {
                Assert.True(client.ConnectSync());
                using (Socket server = listener.AcceptSocket())
                {
                    client.Recieve();
                    server.Send(new byte[] { 1 });
                    Assert.True(firstArrived.Wait(5000));
                    server.Send(new byte[] { 2 });
                    Assert.True(JobSetup.Wait(() => { lock (got) return got.Count == 2; }));
                }
                lock (got) Assert.Equal(new byte[] { 1, 2 }, got);
            }
            finally
            {
                client.Close(false);
                listener.Stop();
            }
        }
    }

    /// <summary>
    /// The push tests (JobPushTests) and the rest share ShareData, the TRS answer and the
    /// push connection; the collection runs after the parallel ones, alone.
    /// </summary>
    [CollectionDefinition("Push", DisableParallelization = true)]
    public class PushCollection
    {
    }
}
