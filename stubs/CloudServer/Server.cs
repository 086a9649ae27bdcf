// Stand-in replacement of the cloud services (CloudServer) for running and testing the client:
// the HTTP side (one HttpListener bound to 127.0.0.1), request helpers, identity, routing, and
// the public API that tests and the admin routes (/stub/...) use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    /// <summary>
    /// The stand-in cloud. <c>Start(httpPort, pushPort)</c> (0 picks a free port) binds
    /// http://127.0.0.1:httpPort/ for every HTTP service and 127.0.0.1:pushPort for the push
    /// channel. Every service address that the address lookup (GRS) hands out points at this server.
    /// </summary>
    public partial class Server : IDisposable
    {
        public int HttpPort { get; private set; }
        public int PushPort { get; private set; }
        public string BaseUrl { get { return "http://127.0.0.1:" + HttpPort; } }
        public CloudState State { get; } = new CloudState();

        /// <summary>Called with one line per request handled (method, path, status).</summary>
        public Action<string> Trace = s => { };

        private HttpListener _listener;
        private Thread _thread;
        private volatile bool _running;

        public void Start(int httpPort, int pushPort)
        {
            if (_running) throw new InvalidOperationException("already started");
            if (httpPort == 0) httpPort = FreePort();
            _listener = new HttpListener();
            _listener.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
            _listener.Start();
            HttpPort = httpPort;
            StartPush(pushPort);
            _running = true;
            _thread = new Thread(Loop) { IsBackground = true, Name = "CloudServer.Http" };
            _thread.Start();
        }

        public void Stop()
        {
            if (!_running) return;
            _running = false;
            try { _listener.Close(); } catch { }
            StopPush();
        }

        public void Dispose() { Stop(); }

        public static long NowMs() { return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds; }

        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private void Loop()
        {
            while (_running)
            {
                HttpListenerContext ctx;
                try { ctx = _listener.GetContext(); }
                catch { if (!_running) return; Thread.Sleep(10); continue; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            Req r = null;
            try
            {
                r = new Req(ctx);
                lock (State.Sync) { Route(r); }
                if (!r.Sent) r.Json(new JObject { ["error"] = "not found", ["path"] = r.Path }, 404);
            }
            catch (Exception ex)
            {
                try { if (r != null && !r.Sent) r.Json(new JObject { ["error"] = ex.Message }, 500); } catch { }
            }
            finally
            {
                try { Trace((r == null ? "?" : r.Method + " " + r.Path) + " -> " + ctx.Response.StatusCode); } catch { }
                try { ctx.Response.Close(); } catch { }
            }
        }

        private void Route(Req r)
        {
            string p = r.Path;
            if (p.StartsWith("/stub/")) Admin(r);
            else if (p.StartsWith("/grs/")) Grs(r);
            else if (p == "/AccountServer/IUserInfoMng/getResource") AsResource(r);
            else if (p.StartsWith("/pcclient/") || p == "/contact/exportContacts") Portal(r);
            else if (p.StartsWith("/HiCloudUserFoundationService/PC/")) Basic(r);
            else if (p.StartsWith("/oauth2/")) { if (p.Contains("tokeninfo")) Uid(r); else UserInfo(r); }
            else if (p.StartsWith("/JPJX/")) CloudPhoto(r);
            else if (p.StartsWith("/photo/")) PhotoObject(r);
            else if (p.StartsWith("/user/v1/")) Quota(r);
            else if (p.StartsWith("/user/avatar/")) r.Bytes(Png1x1, "image/png");
            else if (p.StartsWith("/common/v1/") || p.StartsWith("/drive/")) Drive(r);
            else if (p == "/getServerInfo" || p.StartsWith("/common/hmshi")) LogUpload(r);
            else if (p.StartsWith("/feedback/")) Feedback(r);
            else if (p.StartsWith("/configserver/") || p.StartsWith("/update/")) Config(r);
            else if (p.StartsWith("/agreementservice")) Agreement(r);
            else if (p.StartsWith("/TRSServer/") || p.StartsWith("/PushTokenServer/")) PushHttp(r);
            else if (p.StartsWith("/nsp/") || p.StartsWith("/rest.php") || r.Param("nsp_svc") != null) Nsp(r);
            else if (p.StartsWith("/Statistic/") || p == "/recyclebin/query") Pimds(r);
            else if (p == "/CloudBackup/ClientServlet") Cbs(r);
            else if (p == "/pcLogin" || p == "/others/login.action" || p == "/pcHome" || p == "/home" || p == RemoteLoginPath) Web(r);
            else if (p == "/cloudpay/user") Business(r);
            else if (p == "/" || p == "/checkNetWork") r.Bytes(Encoding.UTF8.GetBytes("ok"), "text/plain");
        }

        #region identity

        /// <summary>
        /// The access token a request presents: Authorization "Bearer AT" or the Base64
        /// "8:device:route::urlencoded(AT)" form, the accessToken header, or access_token.
        /// </summary>
        private string PresentedToken(Req r)
        {
            string auth = r.Header("Authorization");
            if (!string.IsNullOrEmpty(auth) && !auth.StartsWith("HMAC"))
            {
                if (auth.StartsWith("Bearer ")) return auth.Substring(7).Trim();
                try
                {
                    string[] parts = Encoding.UTF8.GetString(Convert.FromBase64String(auth.Trim())).Split(':');
                    if (parts.Length >= 5) return WebUtility.UrlDecode(string.Join(":", parts.Skip(4)));
                }
                catch (FormatException) { }
            }
            return r.Header("accessToken") ?? r.Header("access_token") ?? r.Param("access_token") ?? r.Param("accessToken");
        }

        /// <summary>
        /// The user of a request: the presented access token, or else a known access token
        /// anywhere in the request (cookies too). With none, or one that is not live,
        /// <paramref name="bad"/> is set and null returned (the caller refuses the request).
        /// </summary>
        internal UserData Who(Req r, out bool bad)
        {
            string at = PresentedToken(r);
            if (string.IsNullOrEmpty(at)) at = r.AllStrings().FirstOrDefault(s => State.AccessTokens.ContainsKey(s));
            TokenInfo t;
            bad = string.IsNullOrEmpty(at) || !State.AccessTokens.TryGetValue(at, out t) || t.Expires <= DateTime.UtcNow;
            return bad ? null : State.User(State.AccessTokens[at].UserId);
        }

        /// <summary>Issues an access and refresh token pair for the user (sign-in).</summary>
        public string[] IssueTokens(string uid)
        {
            lock (State.Sync)
            {
                State.User(uid);
                string at = State.NewId("AT"), rt = State.NewId("RT");
                State.AccessTokens[at] = new TokenInfo { UserId = uid, Expires = DateTime.UtcNow.AddHours(1) };
                State.RefreshTokens[rt] = new TokenInfo { UserId = uid, Expires = DateTime.UtcNow.AddDays(30) };
                return new[] { at, rt };
            }
        }

        /// <summary>Makes every access token of the user expired (refresh tokens stay).</summary>
        public void ExpireAccessTokens(string uid)
        {
            lock (State.Sync)
                foreach (var t in State.AccessTokens.Values.Where(t => t.UserId == uid)) t.Expires = DateTime.UtcNow.AddSeconds(-1);
        }

        public bool IsAccessTokenValid(string at)
        {
            lock (State.Sync) { TokenInfo t; return at != null && State.AccessTokens.TryGetValue(at, out t) && t.Expires > DateTime.UtcNow; }
        }

        public bool IsRefreshTokenValid(string rt)
        {
            lock (State.Sync) return rt != null && State.RefreshTokens.ContainsKey(rt);
        }

        #endregion

        #region public API for tests (also reachable through /stub/...)

        /// <summary>Publishes (or replaces) an OM config; its version goes up by one.</summary>
        public void PublishConfig(string key, string json)
        {
            lock (State.Sync)
            {
                ConfigEntry e;
                if (!State.Configs.TryGetValue(key, out e)) State.Configs[key] = e = new ConfigEntry { Key = key };
                e.Version++;
                e.Json = json;
            }
        }

        /// <summary>Adds a contact that the contacts export (.vcf) will list.</summary>
        public void AddContact(string uid, string name, string tel)
        {
            lock (State.Sync) State.User(uid).Contacts.Add(new[] { name, tel });
        }

        /// <summary>Puts a file into the NSP (vfs) store, e.g. a sound recording.</summary>
        public void AddNspFile(string path, byte[] data)
        {
            lock (State.Sync) State.NspFiles[path] = data;
        }

        /// <summary>Sets the user status that sysConfInit/Refresh and getUserRegister report.</summary>
        public void SetUserStatus(string uid, string status)
        {
            lock (State.Sync) State.User(uid).UserStatus = status;
        }

        private void Admin(Req r)
        {
            string what = r.Path.Substring("/stub/".Length);
            switch (what)
            {
                case "push":
                    int n = PushMessage(r.Param("target"), r.Param("cmd"), r.Text);
                    r.Json(new JObject { ["delivered"] = n });
                    return;
                case "update":
                    PublishUpdateLocked(r.Param("version"), r.Body, r.Param("force") == "true", r.Param("notes") ?? "", r.Param("name") ?? "RalvaNiaSetup.exe");
                    r.Json(new JObject { ["ok"] = true });
                    return;
                case "config":
                    ConfigEntry e;
                    string key = r.Param("key");
                    if (!State.Configs.TryGetValue(key, out e)) State.Configs[key] = e = new ConfigEntry { Key = key };
                    e.Version++;
                    e.Json = r.Text;
                    r.Json(new JObject { ["version"] = e.Version });
                    return;
                case "contact":
                    State.User(r.Param("user")).Contacts.Add(new[] { r.Param("name"), r.Param("tel") });
                    r.Json(new JObject { ["ok"] = true });
                    return;
                case "nsp":
                    State.NspFiles[r.Param("path")] = r.Body;
                    r.Json(new JObject { ["ok"] = true });
                    return;
                case "account":
                    SetPassword(r.Param("user"), r.Param("password"));
                    r.Json(new JObject { ["ok"] = true });
                    return;
                case "userStatus":
                    State.User(r.Param("user")).UserStatus = r.Param("status");
                    r.Json(new JObject { ["ok"] = true });
                    return;
                case "state":
                    var users = new JObject();
                    foreach (var u in State.Users.Values)
                        users[u.Id] = new JObject
                        {
                            ["albums"] = u.Albums.Values.Count(a => !a.Deleted),
                            ["files"] = u.Files.Values.Count(f => !f.Deleted && !f.InRecycle),
                            ["recycle"] = u.Files.Values.Count(f => !f.Deleted && f.InRecycle),
                            ["latestVersion"] = u.LatestVersion,
                            ["albumListVersion"] = u.AlbumListVersion,
                            ["driveFiles"] = u.DriveFiles.Count,
                            ["devices"] = u.Devices.Count,
                        };
                    r.Json(new JObject
                    {
                        ["users"] = users,
                        ["accessTokens"] = State.AccessTokens.Count,
                        ["refreshTokens"] = State.RefreshTokens.Count,
                        ["pushTokens"] = State.PushTokens.Count,
                        ["pushConnections"] = PushConnectionCount(),
                        ["logs"] = State.Logs.Count,
                        ["feedback"] = State.Feedback.Count,
                    });
                    return;
            }
        }

        #endregion

        #region helpers

        internal static string Sha256Hex(byte[] data)
        {
            using (var sha = SHA256.Create()) return BitConverter.ToString(sha.ComputeHash(data)).Replace("-", "").ToLowerInvariant();
        }

        internal static string Md5Hex(byte[] data)
        {
            using (var md5 = MD5.Create()) return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "").ToLowerInvariant();
        }

        internal static string TimeText(long ms)
        {
            return new DateTime(1970, 1, 1).AddMilliseconds(ms).ToString("yyyy-MM-dd HH:mm:ss.fff");
        }

        /// <summary>Answers a GET of stored bytes, honouring "Range: bytes=a-" and "bytes=a-b".</summary>
        internal static void SendRange(Req r, byte[] data, string type)
        {
            string range = r.Header("Range");
            long start = 0, end = data.Length - 1;
            if (!string.IsNullOrEmpty(range) && range.StartsWith("bytes="))
            {
                string[] se = range.Substring(6).Split(',')[0].Split('-');
                if (se[0].Length > 0) start = long.Parse(se[0]);
                else if (se.Length > 1 && se[1].Length > 0) start = Math.Max(0, data.Length - long.Parse(se[1]));
                if (se[0].Length > 0 && se.Length > 1 && se[1].Length > 0) end = Math.Min(end, long.Parse(se[1]));
                if (start >= data.Length && data.Length > 0)
                {
                    r.Ctx.Response.Headers["Content-Range"] = "bytes */" + data.Length;
                    r.Bytes(new byte[0], type, 416);
                    return;
                }
                var part = new byte[Math.Max(0, end - start + 1)];
                Array.Copy(data, start, part, 0, part.Length);
                r.Ctx.Response.Headers["Content-Range"] = "bytes " + start + "-" + end + "/" + data.Length;
                r.Bytes(part, type, 206);
                return;
            }
            r.Bytes(data, type);
        }

        internal static readonly byte[] Png1x1 = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

        #endregion
    }

    /// <summary>One HTTP request: path, query, body (read whole), lazy JSON and form views.</summary>
    public class Req
    {
        public readonly HttpListenerContext Ctx;
        public readonly string Method, Path;
        public readonly Dictionary<string, string> Query;
        public readonly byte[] Body;
        public bool Sent;
        private string _text;
        private JToken _json;
        private bool _jsonDone;
        private Dictionary<string, string> _form;

        public Req(HttpListenerContext ctx)
        {
            Ctx = ctx;
            Method = ctx.Request.HttpMethod;
            string raw = ctx.Request.RawUrl ?? "/";
            if (raw.StartsWith("http")) raw = new Uri(raw).PathAndQuery;
            int q = raw.IndexOf('?');
            Path = Uri.UnescapeDataString(q < 0 ? raw : raw.Substring(0, q));
            Query = ParseForm(q < 0 ? "" : raw.Substring(q + 1));
            using (var ms = new MemoryStream())
            {
                if (ctx.Request.HasEntityBody) ctx.Request.InputStream.CopyTo(ms);
                Body = ms.ToArray();
            }
        }

        public string Text { get { return _text ?? (_text = Encoding.UTF8.GetString(Body)); } }

        /// <summary>The body as JSON (a JSON string holding JSON is unwrapped), or null.</summary>
        public JToken JsonBody
        {
            get
            {
                if (_jsonDone) return _json;
                _jsonDone = true;
                _json = ParseJson(Text);
                if (_json == null && Body.Length == 0 && Query.Count > 0)
                {
                    var o = new JObject();
                    foreach (var kv in Query) o[kv.Key] = ParseJson(kv.Value) ?? new JValue(kv.Value);
                    _json = o;
                }
                return _json;
            }
        }

        public JObject Obj { get { return JsonBody as JObject ?? new JObject(); } }

        public Dictionary<string, string> Form
        {
            get
            {
                if (_form == null) _form = JsonBody == null && Text.Contains("=") ? ParseForm(Text) : new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                return _form;
            }
        }

        public string Header(string name) { return Ctx.Request.Headers[name]; }

        /// <summary>A value from the query, the JSON body (top level) or the form body.</summary>
        public string Param(string name)
        {
            string v;
            if (Query.TryGetValue(name, out v)) return v;
            var t = JsonBody as JObject;
            JToken jv;
            if (t != null && t.TryGetValue(name, StringComparison.OrdinalIgnoreCase, out jv) && jv.Type != JTokenType.Null)
                return jv.Type == JTokenType.String ? (string)jv : jv.ToString(Formatting.None);
            if (Form.TryGetValue(name, out v)) return v;
            return null;
        }

        /// <summary>Every string the request carries: query and form values, JSON leaves (also
        /// inside JSON-holding values), cookie values, and header values.</summary>
        public IEnumerable<string> AllStrings()
        {
            return AllStringsRaw().Where(s => s != null);
        }

        private IEnumerable<string> AllStringsRaw()
        {
            foreach (var v in Query.Values) foreach (var s in Leaves(v)) yield return s;
            if (JsonBody != null) foreach (var s in Leaves(JsonBody)) yield return s;
            foreach (var v in Form.Values) foreach (var s in Leaves(v)) yield return s;
            foreach (Cookie c in Ctx.Request.Cookies) yield return c.Value;
            string cookie = Header("Cookie");
            if (cookie != null)
                foreach (var part in cookie.Split(';'))
                {
                    int eq = part.IndexOf('=');
                    yield return (eq < 0 ? part : part.Substring(eq + 1)).Trim();
                }
            foreach (string h in Ctx.Request.Headers.AllKeys) yield return Ctx.Request.Headers[h];
        }

        private static IEnumerable<string> Leaves(string v)
        {
            yield return v;
            var j = ParseJson(v);
            if (j != null) foreach (var s in Leaves(j)) yield return s;
        }

        private static IEnumerable<string> Leaves(JToken t)
        {
            if (t.Type == JTokenType.String) { yield return (string)t; yield break; }
            foreach (var d in t.Children()) foreach (var s in Leaves(d is JProperty ? ((JProperty)d).Value : d)) yield return s;
        }

        public static JToken ParseJson(string text)
        {
            string s = (text ?? "").Trim();
            if (s.Length == 0 || (s[0] != '{' && s[0] != '[' && s[0] != '"')) return null;
            try
            {
                var t = JToken.Parse(s);
                if (t.Type == JTokenType.String) return ParseJson((string)t);
                return t;
            }
            catch (JsonException) { return null; }
        }

        public static Dictionary<string, string> ParseForm(string text)
        {
            var d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var part in (text ?? "").Split('&'))
            {
                if (part.Length == 0) continue;
                int eq = part.IndexOf('=');
                string k = WebUtility.UrlDecode(eq < 0 ? part : part.Substring(0, eq));
                d[k] = eq < 0 ? "" : WebUtility.UrlDecode(part.Substring(eq + 1));
            }
            return d;
        }

        public void Json(JToken body, int status = 200)
        {
            Bytes(Encoding.UTF8.GetBytes(body.ToString(Formatting.None)), "application/json;charset=UTF-8", status);
        }

        public void Bytes(byte[] data, string type, int status = 200)
        {
            Sent = true;
            var resp = Ctx.Response;
            resp.StatusCode = status;
            if (status == 204) return;
            resp.ContentType = type;
            resp.ContentLength64 = data.Length;
            if (Method != "HEAD") resp.OutputStream.Write(data, 0, data.Length);
        }

        public void Status(int status)
        {
            if (status == 204) { Sent = true; Ctx.Response.StatusCode = 204; return; }
            Bytes(new byte[0], "text/plain", status);
        }
    }
}
