/*
 * Runs the service layer against real local endpoints instead of mocks. A HttpListener-based
 * Loopback records every request and answers from a per-test function, and CloudServer.Server
 * backs the token, address lookup and properties tests. Thrift servers on free ports carry the IPC
 * test, and a temporary SQLite file holds the task table tests. Every test mutates static state
 * (ShareData, InterfaceDescription and the private DataTimingCheck flag), so the constructor
 * resets the signed-in user before each test and Dispose clears the lost-token flag and deletes
 * the folder. Waits for background writes are polling loops with a bounded number of short sleeps.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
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
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Model.Basic;
using SyreBex.Model.Business;
using SyreBex.Model.CBS;
using SyreBex.Model.FamilyShare;
using SyreBex.Model.PIMDS;
using SyreBex.Model.SQLiteTableTrans;
using SyreBex.Model.ServiceModel.CloudPhoto;
using SyreBex.Model.ServiceModel.Portal;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Service;
using SyreBex.Service.Others;
using SyreBex.Service.OperationLog;
using SyreBex.Service.Static;
using SyreBex.Service.SyncCommunicate;
using SyreBex.Service.UpDownLoad.CloudPhoto;
using SyreBex.Utils;
using Thrift.Protocol;
using Thrift.Server;
using Thrift.Transport;
using Xunit;

// The jobs share the per-user settings, database and push singletons: test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalvaNia.Tests
{
    /// <summary>
    /// SyreBex.Service: the HTTP core (PCInterfaceFactory and the request classes), the address lookup,
    /// the IPC channel with the Drive process and the task table observer. These
    /// tests set ShareData and InterfaceDescription, which the transfer tests set too, and open
    /// SQLiteDBHelper, so they share the "SQLiteDBHelper" collection.
    /// </summary>
    [Collection("SQLiteDBHelper")]
    public class ServiceTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder and its own
        /// SQLite file.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ServiceTests_" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Runs before every test. The AT "at-1" set here is what the header assertions later
        /// expect to find in the Authorization headers.
        /// </summary>
        public ServiceTests()
        {
            Directory.CreateDirectory(_folder);
            // The HTTP layer turns this version into the "version" header, which the factory test
            // asserts.
            ShareData.UserPropertiesShow.Version = "12.0.0.300";
            ShareData.UserPropertiesShow.Language = "zh-CN";
            ShareData.UserInfo = new UserInfoModel { AT = "at-1", RT = "rt-1", UserId = "u1", CountryCode = "CN" };
            // A test that loses the token leaves the flag true, and while it is true every request
            // is refused, so each test starts from false.
            SetATLost(false);
        }

        public void Dispose()
        {
            // An IOException, such as from a database file still held open, is ignored so cleanup
            // never fails the test.
            SetATLost(false);
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }

        /// <summary>DataTimingCheck.ATLost has a private setter: tests put it back.</summary>
        private static void SetATLost(bool lost)
        {
            // Writes the private static backing field directly. If the field were renamed,
            // GetField would return null and the SetValue call would throw NullReferenceException.
            typeof(DataTimingCheck).GetField("atIsLost", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, lost);
        }

        /// <summary>
        /// Binding port 0 lets the OS pick a free port. The port is read from the bound endpoint
        /// and then released for the caller to reuse.
        /// </summary>
        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        #region loopback HTTP listener

        /// <summary>
        /// A snapshot of one received request, taken before it is answered.
        /// </summary>
        private class Captured
        {
            public string Method, PathAndQuery, Body;
            public NameValueCollectionCopy Headers;
        }

        /// <summary>
        /// A case-insensitive key comparer, so lookups such as "Authorization" match however
        /// HttpListener reports the header name.
        /// </summary>
        private class NameValueCollectionCopy : Dictionary<string, string>
        {
            public NameValueCollectionCopy() : base(StringComparer.OrdinalIgnoreCase) { }
        }

        /// <summary>
        /// Answers each request with answer(request) = (status, JSON body) and records what it got.
        /// </summary>
        private sealed class Loopback : IDisposable
        {
            private readonly HttpListener _http = new HttpListener();
            /// <summary>
            /// Filled on the listener task and read on the test thread, so every access takes a
            /// lock on the list.
            /// </summary>
            public readonly List<Captured> Requests = new List<Captured>();
            public readonly string BaseUrl;

            /// <summary>
            /// Requests are served one at a time on a single background task. The answer function
            /// therefore never runs concurrently with itself.
            /// </summary>
            public Loopback(Func<Captured, Tuple<int, string>> answer)
            {
                int port = FreePort();
                BaseUrl = "http://127.0.0.1:" + port;
                _http.Prefixes.Add(BaseUrl + "/");
                _http.Start();
                Task.Run(() =>
                {
                    while (_http.IsListening)
                    {
                        HttpListenerContext ctx;
                        // GetContext throws once Dispose stops the listener, and returning ends
                        // the loop.
                        try { ctx = _http.GetContext(); } catch { return; }
                        var c = new Captured
                        {
                            Method = ctx.Request.HttpMethod,
                            PathAndQuery = ctx.Request.Url.PathAndQuery,
                            Body = new StreamReader(ctx.Request.InputStream).ReadToEnd(),
                            Headers = new NameValueCollectionCopy(),
                        };
                        foreach (string key in ctx.Request.Headers.AllKeys) c.Headers[key] = ctx.Request.Headers[key];
                        // The request is recorded before the response is closed, so it is already
                        // in Requests when the client's call returns. Tests can call Last right
                        // after HttpRequest.
                        lock (Requests) Requests.Add(c);
                        Tuple<int, string> a = answer(c);
                        ctx.Response.StatusCode = a.Item1;
                        // No body is written for 204, the status the channel-stop path is answered
                        // with.
                        if (a.Item1 != 204)
                        {
                            // A null body is sent as an empty one.
                            byte[] data = Encoding.UTF8.GetBytes(a.Item2 ?? "");
                            ctx.Response.ContentType = "application/json";
                            ctx.Response.OutputStream.Write(data, 0, data.Length);
                        }
                        ctx.Response.Close();
                    }
                });
            }

            /// <summary>
            /// Returns the most recent request whose path and query start with pathStart.
            /// Enumerable.Last throws InvalidOperationException when nothing matches, so a request
            /// that was never sent fails the test here.
            /// </summary>
            public Captured Last(string pathStart)
            {
                lock (Requests) return Requests.Last(r => r.PathAndQuery.StartsWith(pathStart));
            }

            public void Dispose()
            {
                // Exceptions from stopping or closing are swallowed so disposal never throws.
                try { _http.Stop(); _http.Close(); } catch { }
            }
        }

        /// <summary>
        /// Newtonsoft keeps the anonymous type's property names, e.g. new { result = 0 } is sent as
        /// {"result":0}.
        /// </summary>
        private static Tuple<int, string> Ok(object body) { return Tuple.Create(200, JsonConvert.SerializeObject(body)); }

        /// <summary>
        /// One address for every service base URL, so whichever URL a request class reads, the call
        /// reaches the test server. Passing string.Empty clears them all, as the address lookup
        /// test needs.
        /// </summary>
        private static void PointEveryServiceAt(string url)
        {
            InterfaceDescription.BasicUrl = InterfaceDescription.BusinessUrl = InterfaceDescription.CBSUrl = url;
            InterfaceDescription.FamilyShareUrl = InterfaceDescription.SyncServerUrl = InterfaceDescription.CloudPhotoUrl = url;
            InterfaceDescription.NspUrl = InterfaceDescription.PortalUrl = InterfaceDescription.PIMDSUrl = url;
            InterfaceDescription.CASBaseUrl = InterfaceDescription.GOpenUserUrl = InterfaceDescription.ConfigBasicUrl = url;
            InterfaceDescription.OperqrtServerIdUrl = InterfaceDescription.AgreementUrl = url;
        }

        /// <summary>The "8:device:route::AT" of the Base64 Authorization form.</summary>
        private static string[] AuthorizationParts(Captured c)
        {
            // Decodes the Base64 header and splits on ':'. For example "8:dev:route::at-1" gives
            // ["8","dev","route","","at-1"]: the empty fourth part keeps the AT at index 4 and the
            // route at index 2.
            return Encoding.UTF8.GetString(Convert.FromBase64String(c.Headers["Authorization"])).Split(':');
        }

        #endregion

        #region PCInterfaceFactory and the request classes

        /// <summary>
        /// Each request class gets one call, and the canned answer is chosen by path. Any unlisted
        /// path gets 404 with "{}".
        /// </summary>
        [Fact]
        public void PCInterfaceFactory_BuildsUrlHeadersAndBodyForEachRequestClass_AndParsesTheAnswer()
        {
            using (var http = new Loopback(c =>
            {
                string p = c.PathAndQuery;
                // Matched by prefix because the Basic method name is appended to this path.
                if (p.StartsWith("/HiCloudUserFoundationService/PC/")) return Ok(new { result = 0, info = "ok" });
                if (p == "/cloudpay/user") return Ok(new { resultCode = 0, resultDesc = "ok" });
                if (p == "/CloudBackup/ClientServlet") return Ok(new { result = 0, info = "success" });
                if (p.StartsWith("/user/v1/getQuotaInfo")) return Ok(new { retCode = 0, retDesc = "ok" });
                if (p == "/drive/v1/channels/stop") return Tuple.Create(204, "");
                if (p == "/JPJX/CloudPhoto") return Ok(new { code = 0, info = "ok", urlList = new Dictionary<string, string> { { "f1", "http://obs/f1" } } });
                // size is a string here, and the test reads it back as "42".
                if (p == "/rest.php") return Ok(new { successList = new[] { new { name = "/Recordings/a.mp3", size = "42", sslUrl = "http://nsp/a.mp3" } }, failList = new object[0] });
                if (p.StartsWith("/drive/v1/files")) return Ok(new { files = new[] { new { id = "d1" } } });
                if (p == "/pcclient/getAccessTokenByCode") return Ok(new { code = "0", accessToken = "at-2", refreshToken = "rt-2", expires = 3600 });
                if (p == "/Statistic/Contact") return Ok(new { result = new { code = 0 }, data = new[] { new { source = "cloud", sumNum = 3 } } });
                return Tuple.Create(404, "{}");
            }))
            {
                // The factory is a singleton, so its state persists across tests in the process.
                PointEveryServiceAt(http.BaseUrl);
                var factory = PCInterfaceFactory.Instance;

                // Basic: POST JSON under /HiCloudUserFoundationService/PC, Authorization "8:device:app::AT", version "12.0.0.300" -> "120000300"
                var register = factory.HttpRequest<UserDeviceRegisterResponse>(BasicType.UserDeviceRegister, new UserDeviceRegisterRequest { pushToken = "tok", historyDeviceType = 4 });
                Assert.Equal(0, register.result);
                Captured basic = http.Last("/HiCloudUserFoundationService/PC/userDeviceRegister");
                Assert.Equal("POST", basic.Method);
                Assert.Equal("tok", JObject.Parse(basic.Body).Value<string>("pushToken"));
                // The device part at index 1 is left out of the comparison; the other four parts
                // are checked in order.
                Assert.Equal(new[] { "8", "com.galvorio.cloud.pc", "", "at-1" }, AuthorizationParts(basic).Where((s, i) => i != 1));
                Assert.Equal("120000300", basic.Headers["version"]);
                // HttpsHeader builds the default headers once a process (the version as then) and
                // adds the first signed-in user's id once
                Assert.Equal(HttpsHeader.DefaultHeaders["User-Agent"], basic.Headers["User-Agent"]);
                // Only non-empty is asserted because the header keeps whichever user signed in
                // first in the process, which need not be "u1".
                Assert.False(string.IsNullOrEmpty(basic.Headers["userId"]));

                // Business: route is the app id; CBS: encversion 0; FamilyShare: Bearer, path with its query
                Assert.Equal(0, factory.HttpRequest<BaseBusinessResponse>(BusinessType.GetUserSpace).resultCode);
                // Index 2 of the decoded Authorization parts is the route.
                Assert.Equal("YOUR_APP_ID", AuthorizationParts(http.Last("/cloudpay/user"))[2]);
                Assert.Equal(0, factory.HttpRequest<BaseRsp>(CBSType.COMMON_REQUEST, new { cmd = 1 }).result);
                Assert.Equal("0", http.Last("/CloudBackup/ClientServlet").Headers["encversion"]);
                Assert.Equal(0, factory.HttpRequest<QutoInfoDetailResponse>(FamilyShareType.QuerySpace).retCode);
                Captured quota = http.Last("/user/v1/getQuotaInfo");
                // The query repeats attrs for the summary and the details.
                Assert.Equal("/user/v1/getQuotaInfo?attrs=quota.summary&attrs=quota.details", quota.PathAndQuery);
                Assert.Equal("Bearer at-1", quota.Headers["Authorization"]);

                // SyncDrive: channel stop is true on 204 only
                Assert.True(factory.HttpRequest<bool>(SyncDriveType.ChannelStop, "{\"category\":\"api#channel\",\"id\":\"c1\",\"type\":\"push\"}"));
                // The body was passed as a raw JSON string, and the server reads the id back out
                // of it.
                Assert.Equal("c1", JObject.Parse(http.Last("/drive/v1/channels/stop").Body).Value<string>("id"));

                // CloudPhoto: the callers' name GetUrl joins GetDownLoadUrl; always POST, extra headers kept
                var urls = factory.HttpRequest<GetUrlResponse>(CloudPhotoInterfaceType.GetUrl, new { cmd = "cloudphoto.file.geturl", fileIdList = new[] { "f1" } },
                    "Get", null, new Dictionary<string, string> { { "Lock-Token", "lock-1" } });
                Assert.Equal("http://obs/f1", urls.urlList["f1"]);
                Captured photo = http.Last("/JPJX/CloudPhoto");
                Assert.Equal("POST", photo.Method);
                Assert.Equal("cloudphoto.file.geturl", JObject.Parse(photo.Body).Value<string>("cmd"));
                Assert.Equal("lock-1", photo.Headers["Lock-Token"]);
                // Only creates the request without sending it. The lowercase getUrl member is also
                // mapped to the CloudPhoto class.
                Assert.IsType<CloudPhotoPCRequest<GetUrlResponse>>(factory.CreateHttpRequest<GetUrlResponse>(CloudPhotoInterfaceType.getUrl));

                // NSP: a form with nsp_svc, access_token and the paths as a JSON list
                var attr = factory.HttpRequest<NSPResponse>(NSPRequestType.NSPGETATTR, new GetDownlodAttr("at-1", new List<string> { "/Recordings/a.mp3" }), "Get");
                Assert.Equal("http://nsp/a.mp3", attr.successList[0].sslUrl);
                Assert.Equal("42", attr.successList[0].size);
                // The form body is split on '&' and '=', and each value is URL-decoded. The files
                // value is itself a JSON array string, parsed again below.
                var form = http.Last("/rest.php").Body.Split('&').Select(kv => kv.Split('=')).ToDictionary(kv => kv[0], kv => WebUtility.UrlDecode(kv[1]));
                Assert.Equal("nsp.vfs.getattr", form["nsp_svc"]);
                Assert.Equal("at-1", form["access_token"]);
                Assert.Equal(new[] { "/Recordings/a.mp3" }, JArray.Parse(form["files"]).Select(t => (string)t));

                // Drive: the explicit url is a path under SyncServerUrl; GET without a body, Bearer
                var files = factory.HttpRequest<JObject>(DriveRequestType.GetFileList, null, "Get", null, null, "/drive/v1/files?parentFolder=p1");
                // The file list comes from the path given as the explicit url, joined to
                // SyncServerUrl.
                Assert.Equal("d1", (string)files["files"][0]["id"]);
                Captured drive = http.Last("/drive/v1/files");
                Assert.Equal("GET", drive.Method);
                Assert.Equal("/drive/v1/files?parentFolder=p1", drive.PathAndQuery);
                Assert.Equal("Bearer at-1", drive.Headers["Authorization"]);

                // Portal and PIMDS
                var tokens = factory.HttpRequest<GetATByAuthCodeResponse>(PortalInferfaceType.PortalGetATByOuthCode, new GetATByAuthCodeRequest { traceId = "t1", authorizationCode = "code-1" });
                Assert.Equal("at-2", tokens.accessToken);
                Assert.Equal("code-1", JObject.Parse(http.Last("/pcclient/getAccessTokenByCode").Body).Value<string>("authorizationCode"));
                // The statistic answer's first entry carries sumNum 3.
                Assert.Equal(3, factory.HttpRequest<StatisticResponse>(PIMDSType.PIMCONTACTS).data[0].sumNum);
                // The last Authorization part holds the AT, as for Basic.
                Assert.Equal("at-1", AuthorizationParts(http.Last("/Statistic/Contact")).Last());

                // the classes that send a trace id take it from the enum's log type (Basic and Business send it empty)
                Assert.All(http.Requests.Where(r => !r.PathAndQuery.StartsWith("/drive/v1/channels") && !r.PathAndQuery.StartsWith("/HiCloud") && r.PathAndQuery != "/cloudpay/user"),
                    r => Assert.False(string.IsNullOrEmpty(r.Headers["x-hw-trace-id"]), r.PathAndQuery));
            }
        }

        /// <summary>
        /// Every answer carries regPlace "CN", and the result field decides whether the client
        /// tries again.
        /// </summary>
        [Fact]
        public void PCHttpRequest_RetriesAsCheckResponseForRetrySays_AndGivesUpAfterThreeTries()
        {
            // Interlocked.Decrement returns 1, 0, then -1. So the first two answers carry result
            // 503 and the third carries 0, which makes three requests for one call.
            int busy = 2;
            // Interlocked because the counter is read on the listener task while the test thread
            // writes it.
            using (var http = new Loopback(c => Ok(new { result = Interlocked.Decrement(ref busy) >= 0 ? 503 : 0, resultMap = new { regPlace = "CN" } })))
            {
                PointEveryServiceAt(http.BaseUrl);
                var answer = PCInterfaceFactory.Instance.HttpRequest<GetUserRegisterResponse>(BasicType.GetUserRegister, "{\"params\":[\"regPlace\"]}");
                Assert.Equal(0, answer.result);
                Assert.Equal("CN", answer.resultMap["regPlace"]);
                Assert.Equal(3, http.Requests.Count);

                // Now every answer is 503. The client stops after three more requests and returns
                // the last answer, giving 3 + 3 = 6 requests in all.
                busy = 100;
                answer = PCInterfaceFactory.Instance.HttpRequest<GetUserRegisterResponse>(BasicType.GetUserRegister, "{\"params\":[\"regPlace\"]}");
                Assert.Equal(503, answer.result);
                Assert.Equal(6, http.Requests.Count);
            }
        }

        [Fact]
        public void PCHttpRequest_RefreshesAnExpiredAccessTokenOnce_AndRefusesEverythingOnceTheRefreshTokenIsGone()
        {
            // This test uses CloudServer.Server because it issues and expires real tokens.
            using (var server = new CloudServer.Server())
            {
                server.Start(0, 0);
                int requests = 0;
                // Counts every request the server sees, so the last phase can prove that nothing
                // was sent.
                server.Trace = s => Interlocked.Increment(ref requests);
                PointEveryServiceAt(server.BaseUrl);
                // Element 0 is the AT and element 1 is the RT, as the UserInfo below uses them.
                string[] tokens = server.IssueTokens("u1");
                ShareData.UserInfo = new UserInfoModel { AT = tokens[0], RT = tokens[1], UserId = "u1", CountryCode = "CN" };

                // CheckAT false (result 401) -> RT refresh -> the call is sent again with the new AT
                server.ExpireAccessTokens("u1");
                var answer = PCInterfaceFactory.Instance.HttpRequest<GetUserRegisterResponse>(BasicType.GetUserRegister, "{\"params\":[\"regPlace\"]}");
                Assert.Equal(0, answer.result);
                Assert.Equal("CN", answer.resultMap["regPlace"]);
                // The refresh stored a new AT in ShareData.UserInfo, and the server accepts it.
                Assert.NotEqual(tokens[0], ShareData.UserInfo.AT);
                Assert.True(server.IsAccessTokenValid(ShareData.UserInfo.AT));
                Assert.False(DataTimingCheck.ATLost);

                // the refresh token no longer works: the 401 answer comes back once and the token is lost
                server.ExpireAccessTokens("u1");
                // The refresh can only fail now, since the server knows no such RT.
                ShareData.UserInfo.RT = "no-such-rt";
                answer = PCInterfaceFactory.Instance.HttpRequest<GetUserRegisterResponse>(BasicType.GetUserRegister, "{\"params\":[\"regPlace\"]}");
                // The 401 answer is handed back instead of being retried further, and ATLost is
                // set.
                Assert.Equal(401, answer.result);
                Assert.True(DataTimingCheck.ATLost);

                // while the token is lost nothing is sent
                Thread.Sleep(100);
                // The sleep before this lets any trace from the earlier calls land first, so the
                // count starts settled.
                int before = requests;
                var errorModel = new SyreBex.Model.ServiceModel.ErrorModel();
                // With the token lost, the call returns null and fills the error model rather than
                // sending.
                Assert.Null(PCInterfaceFactory.Instance.HttpRequest<GetUrlResponse>(CloudPhotoInterfaceType.GetDownLoadUrl, new { cmd = "cloudphoto.file.geturl" }, "POST", errorModel));
                Assert.Contains("refused", errorModel.ErrorMsg);
                // Gives a stray request time to reach the server before the count is compared.
                Thread.Sleep(100);
                Assert.Equal(before, requests);
            }
        }

        #endregion

        #region network check

        /// <summary>
        /// With the push channel reported down, each of the five retries must reach the check URL
        /// and succeed.
        /// </summary>
        [Fact]
        public void CheckNetHelper_WithThePushChannelDown_ProbesTheCheckUrlOnEveryRetry_AndStaysOnline()
        {
            using (var server = new CloudServer.Server())
            {
                server.Start(0, 0);
                // The check URL points at the test server's /checkNetWork path.
                ShareData.PcclientProperties = new SyreBex.Model.ServiceModel.PcclientProperties { CheckNetUrl = server.BaseUrl + "/checkNetWork" };
                SyreBex.Utils.Helpers.CheckNetHelper.Instance.SetPushStatus(false);
                try
                {
                    for (int i = 0; i < 5; i++)
                    {
                        Assert.True(SyreBex.Utils.Helpers.CheckNetHelper.Instance.RetryConnection());
                    }
                }
                finally
                {
                    // CheckNetHelper is a singleton, so the push status is put back even if an
                    // assertion fails.
                    SyreBex.Utils.Helpers.CheckNetHelper.Instance.SetPushStatus(true);
                }
            }
        }

        #endregion

        #region address lookup (GRS)

        /// <summary>
        /// The first lookup runs against a live server and caches its answer. The second runs with
        /// the server gone and must fall back to that cache.
        /// </summary>
        [Fact]
        public void GRSInterface_WithTheLookupServerGone_UsesItsCachedAnswer()
        {
            string grsUrl;
            using (var server = new CloudServer.Server())
            {
                server.Start(0, 0);
                grsUrl = server.BaseUrl;
                // Clearing every service URL means only the lookup can fill them.
                PointEveryServiceAt(string.Empty);
                InterfaceDescription.GRSUrl = server.BaseUrl;
                // With empty backup URLs, the single lookup server is the only source.
                InterfaceDescription.GRSBakUrl = InterfaceDescription.GRSBakUrl1 = string.Empty;
                GRSInterface.InitUrlByGRS(false, out bool hasGrsInfo);
                Assert.True(hasGrsInfo);
            }

            // the lookup server is gone: the cached answer (valid for the ExtraInfo seconds) is used
            PointEveryServiceAt(string.Empty);
            // A freshly freed port has nothing listening, so this lookup cannot reach a server.
            InterfaceDescription.GRSUrl = "http://127.0.0.1:" + FreePort();
            GRSInterface.InitUrlByGRS(false, out bool fromCache);
            Assert.True(fromCache);
            // The cached answer pointed the services at the old server, so PortalUrl still carries
            // its base URL.
            Assert.Equal(grsUrl, InterfaceDescription.PortalUrl);
        }

        [Fact]
        public void GetPcclientProperties_TakesThePortalProperties_AndKeepsACopyForOfflineStarts()
        {
            using (var server = new CloudServer.Server())
            {
                server.Start(0, 0);
                PointEveryServiceAt(server.BaseUrl);
                // RefreshATTime is set on the server so that the assertion below can only pass if
                // the value came from the portal.
                lock (server.State.Sync) server.State.Properties["RefreshATTime"] = 35;
                // Empty properties, so the 35 cannot come from an earlier test.
                ShareData.PcclientProperties = new SyreBex.Model.ServiceModel.PcclientProperties();
                Assert.True(GetPcclientProperties.GetProperties());
                Assert.Equal(35, ShareData.PcclientProperties.RefreshATTime);
            }
            // With the properties cleared, the offline load can only return 35 from the copy
            // GetProperties kept.
            ShareData.PcclientProperties = null;
            GetPcclientProperties.GetPropertiesWithOutLine();
            Assert.Equal(35, ShareData.PcclientProperties.RefreshATTime);
        }

        #endregion

        #region IPC with the Drive process

        /// <summary>The Drive process's side of the IPC service: records what the main program sends.</summary>
        private class DrivePeer : IPC.Iface
        {
            /// <summary>
            /// Filled on Thrift worker threads, so reads and writes lock the list.
            /// </summary>
            public readonly List<string> Got = new List<string>();
            public int ContextMenusCommand(int command, string message) { return 0; }
            public int GetFileState(string message) { return 0; }
            public string GetMessageCommand(int command, string message) { return ""; }
            public List<string> GetMessageListCommand(int command, string message) { return new List<string>(); }
            public bool KeepServeListener(int command, bool status) { return true; }
            /// <summary>
            /// Returns true only for command 2, which is the command the main side sends below.
            /// </summary>
            public bool PushMessageCommand(int command, string message) { lock (Got) Got.Add("message " + command + " " + message); return command == 2; }
            public bool PushMessageListCommand(int command, List<string> messageList) { return true; }
            public bool PushStatusCommand(int command, bool status) { lock (Got) Got.Add("status " + command + " " + status); return true; }
            public void TransferMessageCommand(int command, string message) { }
            public void TransferStatusCommand(int command, bool status) { }
        }

        /// <summary>
        /// Up to 100 connection attempts 50 ms apart, about five seconds. If none succeeds it
        /// throws TimeoutException instead of letting the test hang.
        /// </summary>
        private static void WaitForListener(int port)
        {
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (var c = new TcpClient()) { c.Connect(IPAddress.Loopback, port); return; }
                }
                catch (SocketException) { Thread.Sleep(50); }
            }
            throw new TimeoutException("nothing listens on " + port);
        }

        /// <summary>
        /// Two Thrift endpoints: the test plays the Drive process on SyncPort, and IPCServer
        /// listens on MainPort.
        /// </summary>
        [Fact]
        public void IPCServer_AndIPCClient_ExchangePushAndStatusCommandsWithTheDriveProcess()
        {
            // Both ports are fresh, so nothing left over from another run answers.
            ShareData.MainPort = FreePort();
            ShareData.SyncPort = FreePort();
            var peer = new DrivePeer();
            var driveTransport = new TServerSocket(ShareData.SyncPort);
            var driveServer = new TThreadPoolServer(new IPC.Processor(peer), driveTransport);
            // Serve blocks, so it runs on a background task until Stop in the finally block.
            Task.Run(() => driveServer.Serve());
            IPCServer.GetInstance().StartServe();
            try
            {
                // The clients below connect only after both listeners accept connections.
                WaitForListener(ShareData.MainPort);
                WaitForListener(ShareData.SyncPort);

                // Drive -> main: a status command, a query, and 7 = "connect back to me"
                var socket = new TSocket("127.0.0.1", ShareData.MainPort);
                using (var toMain = new IPC.Client(new TBinaryProtocol(socket)))
                {
                    socket.Open();
                    // Set false first, so the assertion after the call proves that command 2
                    // turned it on.
                    ShareData.IsDriveTransfering = false;
                    Assert.True(toMain.PushStatusCommand(2, true));
                    Assert.True(ShareData.IsDriveTransfering);
                    // Returns the same "u1" the constructor put in ShareData.UserInfo.
                    Assert.Equal("u1", toMain.GetMessageCommand(1, ""));
                    Assert.True(toMain.PushStatusCommand(7, true));
                    socket.Close();
                }
                // Command 7 made the main side connect back to the Drive port.
                Assert.True(ShareData.IsSyreBexConnectToDrive);

                // main -> Drive over the connection IPCClient opened: a push and a status command
                Assert.True(IPCClient.GetInstance().PushMessageCommand(2, "GetFileTransStatus"));
                Assert.True(IPCClient.GetInstance().PushStatusCommand(6, true));
                // Compared in order: the push is recorded before the status.
                lock (peer.Got) Assert.Equal(new[] { "message 2 GetFileTransStatus", "status 6 True" }, peer.Got);
            }
            finally
            {
                // Drops the client's connection so a later test does not reuse it.
                IPCClient.ResetClient();
                driveServer.Stop();
                driveTransport.Close();
                ((TServer)typeof(IPCServer).GetField("server", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))?.Stop();
                ((TServerTransport)typeof(IPCServer).GetField("transport", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))?.Close();
            }
        }

        #endregion

        #region task table observer

        /// <summary>
        /// Two rows are inserted, and every operation names only t1. Row t2 must come out
        /// unchanged.
        /// </summary>
        [Fact]
        public void TaskObserber_UpdatesAndDeletesOnlyTheTaskItNames()
        {
            // A fresh SQLite file in this test's folder, opened in WAL journal mode.
            SQLiteDBHelper.Instance.InitialSQLite($"Data Source={Path.Combine(_folder, "tasks.dat")};Pooling=true;FailIfMissing=false;Password=pwd;Journal Mode=WAL");
            // the transfer list's table and rows, as the program makes and adds them
            var trans = new DownloadTaskTrans();
            SQLiteDBHelper.Instance.ExecuteNonQuery(DownloadTaskTrans.CrteateSQL);
            // Rows are added as the program adds them. Position is not set, so it stays 0.
            SQLiteDBHelper.Instance.FastExecuteListSync(DownloadTaskTrans.InsertSQL, new[] { "t1", "t2" }.Select(id =>
                new DownloadTask { FileName = id + ".jpg", TransferId = id, TaskType = TaskType.DownloadCloudDisk, TotalLength = 100 }), trans);

            // The apostrophe in the name and the time to the second both have to come back
            // unchanged.
            var task = new DownloadTask { FileName = "t1's.jpg", TransferId = "t1", TaskType = TaskType.DownloadCloudDisk, TotalLength = 100, Position = 60,
                StartTime = new DateTime(2024, 5, 6, 15, 4, 5) };
            TaskObserber.Operate(task, new CloudTask.SqliteEventArgs(UpLogType.SERVICE_CLOUD_TASK_OBSERVE_UPDATE));
            // Re-reads the whole table on each call. SingleOrDefault returns null once the row is
            // gone.
            Func<string, DownloadTask> row = id => SQLiteDBHelper.Instance.ExecuteReaderList(DownloadTaskTrans.SelectALL, trans).SingleOrDefault(t => t.TransferId == id);
            // The update is not visible at once, so the test polls up to 100 times at 20 ms, about
            // two seconds.
            for (int i = 0; i < 100 && row("t1").Position != 60; i++) Thread.Sleep(20);
            Assert.Equal("t1's.jpg", row("t1").FileName);
            Assert.Equal(new DateTime(2024, 5, 6, 15, 4, 5), row("t1").StartTime);
            // t2's name is untouched by the update to t1.
            Assert.Equal("t2.jpg", row("t2").FileName);

            // the callers' PAUSE is an update, DELETE removes the named task only
            task.Position = 70;
            // PAUSE is written as an update, so the new position 70 must appear.
            TaskObserber.Operate(task, new CloudTask.SqliteEventArgs(UpLogType.PAUSE));
            for (int i = 0; i < 100 && row("t1").Position != 70; i++) Thread.Sleep(20);
            Assert.Equal(70, row("t1").Position);
            // After DELETE, the poll waits until t1 is gone.
            TaskObserber.Operate(task, new CloudTask.SqliteEventArgs(UpLogType.DELETE));
            for (int i = 0; i < 100 && row("t1") != null; i++) Thread.Sleep(20);
            Assert.Null(row("t1"));
            // t2 still has the Position 0 it was inserted with.
            Assert.Equal(0, row("t2").Position);
        }

        /// <summary>
        /// The transfer lists save a task with UpdateObject, the UPDATE text of its table's trans;
        /// where the decimal mark is a comma, RealTime still goes in as one number.
        /// </summary>
        [Fact]
        public void TaskTrans_UpdateObject_WritesRealTimeInACommaDecimalCulture()
        {
            // Each test instance has its own folder, so this file is new to this test.
            SQLiteDBHelper.Instance.InitialSQLite($"Data Source={Path.Combine(_folder, "tasks.dat")};Pooling=true;FailIfMissing=false;Password=pwd;Journal Mode=WAL");
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as decimal mark, so 2.5 formats as "2,5".
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // The three task tables are each checked the same way.
                SavesRealTime(new DownloadTaskTrans(), DownloadTaskTrans.CrteateSQL, DownloadTaskTrans.InsertSQL, DownloadTaskTrans.SelectALL);
                SavesRealTime(new UploadTaskTrans(), UploadTaskTrans.CrteateSQL, UploadTaskTrans.InsertSQL, UploadTaskTrans.SelectALL);
                SavesRealTime(new TransferCompleteCloudTaskTrans(), TransferCompleteCloudTaskTrans.CrteateSQL, TransferCompleteCloudTaskTrans.InsertSQL, TransferCompleteCloudTaskTrans.SelectALL);
            }
            finally
            {
                // The thread's culture is restored even if an assertion fails.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Creates the table, inserts one task, reads it back, then changes Position and RealTime
        /// and saves them with UpdateObject. Both values must read back exactly.
        /// </summary>
        private static void SavesRealTime<T>(ITransObject<T> trans, string create, string insert, string selectAll) where T : CloudTask, new()
        {
            SQLiteDBHelper.Instance.ExecuteNonQuery(create);
            SQLiteDBHelper.Instance.FastExecuteListSync(insert, new[] { new T { FileName = "t1.jpg", TransferId = "t1", TotalLength = 100 } }, trans);
            // Reading the row back gives a task object as the database built it, which
            // UpdateObject then saves.
            T task = SQLiteDBHelper.Instance.ExecuteReaderList(selectAll, trans).Single();
            task.Position = 60;
            // In de-DE, 2.5 turned into SQL text would read "2,5", two values rather than one. The
            // assertion below shows 2.5 is stored as one number.
            task.RealTime = 2.5;
            SQLiteDBHelper.Instance.UpdateObject(task, trans);
            T saved = SQLiteDBHelper.Instance.ExecuteReaderList(selectAll, trans).Single();
            Assert.Equal(60, saved.Position);
            // Exact equality works because 2.5 is exactly representable as a double.
            Assert.Equal(2.5, saved.RealTime);
        }

        #endregion
    }
}
