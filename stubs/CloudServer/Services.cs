// Stand-in replacement of the cloud services (CloudServer) for running and testing the client:
// address lookup (GRS), account resource, portal (sign-in code/token exchange, refresh,
// properties, tasks, logout, contacts export), user id and info, the Basic user foundation
// service (devices, user register, sysConfInit/Refresh), space quota, OM config and update,
// agreements, NSP files, PIM statistics, phone backups (CBS), business, operation/BI log upload
// and feedback.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    public partial class Server
    {
        /// <summary>The keys GRSInterface maps onto InterfaceDescription.</summary>
        private static readonly string[] GrsKeys =
        {
            "cas", "upas", "portal", "basic", "vfs", "cloudphoto", "business", "terms", "gw", "user", "contact",
            "club", "consumer", "cbs", "pim", "hianalytics", "openapigw", "feedbackannex", "feedbackwithannex",
            "feedbacklog", "operqrtserverid", "testhmshioperqrturl", "configbasic", "consumerbusiness", "syncserverurl",
        };

        private void Grs(Req r)
        {
            var map = new JObject();
            foreach (var k in GrsKeys) map[k] = BaseUrl;
            map["feedbackannex"] = BaseUrl + "/feedback/annex";
            map["feedbackwithannex"] = BaseUrl + "/feedback/withAnnex";
            map["feedbacklog"] = BaseUrl + "/feedback/log";
            // validity (seconds) ~ server time; GRSInterface caches the answer for that long
            r.Ctx.Response.Headers["ExtraInfo"] = "86400~" + NowMs();
            r.Json(new JObject { ["isSuccess"] = 1, ["services"] = new JObject { ["com.galvorio.cloud.pc"] = map } });
        }

        /// <summary>
        /// The casLogin RSA public key (Base64 SubjectPublicKeyInfo, 4096 bits, so that OAEP-SHA256
        /// takes the client's device JSON). Fixed: the stand-in never decrypts the "ED" header, and
        /// making a 4096-bit key under Mono takes half a minute.
        /// </summary>
        private const string AsPublicKey =
            "MIICIjANBgkqhkiG9w0BAQEFAAOCAg8AMIICCgKCAgEAoMmBDAB0PIJDjg7u4B1k+ri7oitp2p5GPd/K+ZrXlVyTPyWFsruvYLjo" +
            "LIvKUrZCMoDilwvS6vOpmIw+PLMG6kxPdkOfZSMqfmLuMMXUrqhfuYqhbRyawJvXqRzRe31FEb9G80FXFTRpSdAD46OiTbWSe9N0" +
            "/kZWnWOMS8SMiTaDGG3TDv4hm2dRDuQF6R6yyBVhZzL8LVXaQIuiPhyOnVHI77TMDqE+O6Oshoc4X82Q/e3SzKgSN2yqZhrpBDPT" +
            "k8h/w2RN6OqL8niluGKDAT/+Iul3LiCr5lsRFvlJG/UJ+wLNlemPuUWFFShkEixE+wPlsOVql94VfMWLcncld8VmULgPJzZfZAFN" +
            "rHHOdSct6JhUy+tjygB1yZ5sWx7L5nbAx3EOReJEbqzgKIc8vRa3M8l9Y8ZMxQ1ydldqh5AnjsLyLZIOsQjCahLdew77AOULX//q" +
            "sdOLNyAtpkY8egZQxkGCDQXpP3dzVX+v5POFztvO0Z6xDHf5BMC0rNitHay9vD3EiULFsnn465omxtLmSN4LsR95PbPuDnEx7RWG" +
            "bDyhqafwFe7k07oJQQf0S1Hu1eD0k+wwRSISesILazoYWu6JahMuZaQ2jomTEqd2F26YOTBE+V6LlfguZuGGB4mGJznILZja8tDz" +
            "60jT0NnGKMZC4+FJ3QQjONCfLZcCAwEAAQ==";

        /// <summary>casLogin resource: the public key and the domain whitelist.</summary>
        private void AsResource(Req r)
        {
            var content = new JObject { ["public-key"] = AsPublicKey, ["domain-whitelist"] = new JArray("127.0.0.1", "localhost") };
            string xml = "<result resultCode=\"0\"><GetResourceRsp><resourceVer>1.0</resourceVer><ResourceContent>"
                + WebUtility.HtmlEncode(content.ToString(Newtonsoft.Json.Formatting.None)) + "</ResourceContent></GetResourceRsp></result>";
            r.Bytes(Encoding.UTF8.GetBytes(xml), "text/xml;charset=UTF-8");
        }

        #region portal

        private void Portal(Req r)
        {
            string op = r.Path;
            if (op == "/pcclient/getAccessTokenByCode")
            {
                string code = r.Param("authorizationCode") ?? r.Param("code");
                string uid;
                // only a code remoteLogin issued, and only once
                if (string.IsNullOrEmpty(code) || !State.AuthCodes.TryGetValue(code, out uid)) { r.Json(new JObject { ["code"] = "1", ["desc"] = "authorizationCode invalid" }); return; }
                State.AuthCodes.Remove(code);
                string[] t = IssueTokens(uid);
                r.Json(new JObject
                {
                    ["code"] = "0", ["desc"] = "success", ["accessToken"] = t[0], ["refreshToken"] = t[1],
                    ["expires"] = 3600, ["oauthHttpStatusCode"] = 200, ["oauthSubErrorCode"] = 0, ["errorNo"] = 0,
                });
                return;
            }
            if (op == "/pcclient/refreshtoken")
            {
                string rt = r.AllStrings().FirstOrDefault(s => State.RefreshTokens.ContainsKey(s));
                if (rt == null)
                {
                    var fail = new JObject { ["code"] = "401", ["desc"] = "refresh token invalid" };
                    r.Json(new JObject { ["Result"] = fail, ["result"] = fail.DeepClone(), ["token"] = "" });
                    return;
                }
                string uid = State.RefreshTokens[rt].UserId;
                string at = State.NewId("AT");
                State.AccessTokens[at] = new TokenInfo { UserId = uid, Expires = DateTime.UtcNow.AddHours(1) };
                var ok = new JObject { ["code"] = "0", ["desc"] = "success" };
                r.Json(new JObject { ["Result"] = ok, ["result"] = ok.DeepClone(), ["token"] = at, ["expires"] = 3600 });
                return;
            }
            if (op == "/pcclient/getproperties")
            {
                r.Json(new JObject { ["result"] = new JObject { ["code"] = "0", ["desc"] = "success" }, ["properties"] = State.Properties.DeepClone() });
                return;
            }
            bool bad;
            var u = Who(r, out bad);
            if (bad) { r.Json(new JObject { ["code"] = "401", ["desc"] = "access token invalid", ["result"] = new JObject { ["code"] = "401" } }); return; }
            switch (op)
            {
                case "/pcclient/querytask":
                    JObject task;
                    string id = r.Param("taskID") ?? "";
                    if (u.PortalTasks.TryGetValue(id, out task))
                        r.Json(new JObject { ["result"] = new JObject { ["code"] = "0", ["desc"] = "success" }, ["taskInfo"] = task, ["taskStatus"] = task.Value<int?>("pCTaskStatus") ?? 0 });
                    else
                        r.Json(new JObject { ["result"] = new JObject { ["code"] = "1", ["desc"] = "task not found" } });
                    return;
                case "/pcclient/pushlog":
                    State.Logs.Add(new StoredLog { Service = "pushlog", RequestId = r.Header("traceId"), Json = r.Text });
                    r.Json(new JObject { ["code"] = "0", ["desc"] = "success" });
                    return;
                case "/pcclient/logout":
                    // the session ends: every refresh token of the user goes; the access tokens run
                    // out by themselves (the client still unregisters its device with its AT after
                    // this call)
                    foreach (var k in State.RefreshTokens.Where(kv => kv.Value.UserId == u.Id).Select(kv => kv.Key).ToList()) State.RefreshTokens.Remove(k);
                    r.Json(new JObject { ["code"] = "0", ["desc"] = "success" });
                    return;
                case "/contact/exportContacts":
                    var vcf = new StringBuilder();
                    foreach (var c in u.Contacts)
                        vcf.Append("BEGIN:VCARD\r\nVERSION:3.0\r\nFN:").Append(c[0]).Append("\r\nTEL;TYPE=CELL:").Append(c[1]).Append("\r\nEND:VCARD\r\n");
                    r.Ctx.Response.Headers["Content-Disposition"] = "attachment; filename=contacts.vcf";
                    r.Bytes(Encoding.UTF8.GetBytes(vcf.ToString()), "text/vcard;charset=UTF-8");
                    return;
            }
        }

        /// <summary>Adds a portal task (what /pcclient/querytask answers for its taskID).</summary>
        public void AddPortalTask(string uid, string taskId, string taskInfoJson)
        {
            lock (State.Sync) State.User(uid).PortalTasks[taskId] = JObject.Parse(taskInfoJson);
        }

        #endregion

        #region user id and info

        private void Uid(Req r)
        {
            bool bad;
            var u = Who(r, out bad);
            if (bad)
            {
                r.Json(new JObject { ["error"] = "invalid_token", ["error_description"] = "access token invalid" }, 401);
                return;
            }
            r.Json(new JObject { ["uid"] = u.Id, ["open_id"] = "open-" + u.Id, ["expire_in"] = "3600", ["client_id"] = "cloudpc" });
        }

        private void UserInfo(Req r)
        {
            bool bad;
            var u = Who(r, out bad);
            if (bad) { r.Json(new JObject { ["error"] = "invalid_token" }, 401); return; }
            r.Json(new JObject { ["openID"] = "open-" + u.Id, ["displayName"] = "User " + u.Id, ["headPictureURL"] = BaseUrl + "/user/avatar/" + u.Id + ".png" });
        }

        #endregion

        #region Basic (HiCloudUserFoundationService)

        private void Basic(Req r)
        {
            bool bad;
            var u = Who(r, out bad);
            if (bad) { r.Json(new JObject { ["result"] = 401, ["info"] = "access token invalid" }); return; }
            string op = r.Path.Substring("/HiCloudUserFoundationService/PC/".Length);
            string devId = r.Header("x-hw-device-id") ?? "";
            var body = r.Obj;
            switch (op)
            {
                case "userDeviceRegister":
                    Device d;
                    if (!u.Devices.TryGetValue(devId, out d)) u.Devices[devId] = d = new Device { DeviceId = devId, RegisterTime = NowMs() };
                    d.Terminal = r.Header("x-hw-terminal");
                    d.AliasName = WebUtility.UrlDecode(r.Header("x-hw-device-name") ?? "");
                    d.PushToken = body.Value<string>("pushToken");
                    d.HistoryDeviceType = body.Value<int?>("historyDeviceType") ?? 0;
                    d.HistoryDeviceId = body.Value<string>("historyDeviceId");
                    PushToken pt;
                    if (d.PushToken != null && State.PushTokens.TryGetValue(d.PushToken, out pt)) pt.UserId = u.Id;
                    r.Json(new JObject { ["result"] = 0, ["info"] = "success" });
                    return;
                case "userDeviceUnRegister":
                    Device gone;
                    if (u.Devices.TryGetValue(devId, out gone))
                    {
                        u.Devices.Remove(devId);
                        PushToken p2;
                        if (gone.PushToken != null && State.PushTokens.TryGetValue(gone.PushToken, out p2) && p2.UserId == u.Id) p2.UserId = null;
                    }
                    r.Json(new JObject { ["result"] = 0, ["info"] = "success" });
                    return;
                case "getUserDeviceInfo":
                    r.Json(new JObject
                    {
                        ["result"] = 0, ["info"] = "success",
                        ["deviceList"] = new JArray(u.Devices.Values.Select(x => new JObject
                        {
                            ["deviceId"] = x.DeviceId, ["deviceType"] = 8, ["deviceAliasName"] = x.AliasName, ["terminalType"] = x.Terminal,
                            ["devDisplayName"] = x.AliasName, ["appVersion"] = r.Header("User-Agent"), ["pushToken"] = x.PushToken, ["logoutTime"] = "",
                        })),
                    });
                    return;
                case "getLastOperationRecord":
                    r.Json(new JObject
                    {
                        ["result"] = 0, ["info"] = "success",
                        ["opRecordList"] = new JArray(u.Devices.Values.Where(x => x.LastOpTime > 0).OrderByDescending(x => x.LastOpTime).Select(x => new JObject
                        {
                            ["deviceId"] = x.DeviceId, ["deviceType"] = 8, ["terminalType"] = x.Terminal, ["aliasName"] = x.AliasName,
                            ["devDisplayName"] = x.AliasName, ["opTimeTag"] = x.LastOpTime.ToString(), ["dataType"] = 1, ["opType"] = x.LastOpType,
                            ["opCNT"] = x.LastOpCount.ToString(), ["opDesc"] = x.LastOpType, ["lastUpdateTime"] = x.LastOpTime.ToString(), ["deviceCategory"] = "pc",
                        })),
                    });
                    return;
                case "getUserRegister":
                    var all = new Dictionary<string, string> { ["regPlace"] = u.RegPlace, ["clientLogReport"] = u.ClientLogReport, ["userStatus"] = u.UserStatus };
                    var wanted = body["params"] as JArray;
                    var map = new JObject();
                    foreach (var kv in all)
                        if (wanted == null || wanted.Any(w => (string)w == kv.Key)) map[kv.Key] = kv.Value;
                    r.Json(new JObject { ["result"] = 0, ["info"] = "success", ["resultMap"] = map });
                    return;
                case "sysConfInit":
                case "sysConfRefresh":
                    r.Json(new JObject
                    {
                        ["Result"] = 0, ["UserStatus"] = u.UserStatus, ["Params"] = new JObject { ["country"] = body.Value<string>("country") ?? u.RegPlace },
                        ["ForcedUpdate"] = "0", ["Toggle_Default"] = new JObject(), ["Info"] = "success",
                    });
                    return;
                case "postDeviceSwitch":
                    var sw = body["swStatusMap"] as JObject;
                    if (sw != null) foreach (var kv in sw) u.Switches[kv.Key] = (string)kv.Value;
                    r.Json(new JObject { ["result"] = 0, ["info"] = "success" });
                    return;
            }
            r.Json(new JObject { ["result"] = 2, ["info"] = "unknown interface " + op });
        }

        /// <summary>Records a device's last data operation (getLastOperationRecord).</summary>
        internal void NoteOperation(UserData u, Req r, string type, int count)
        {
            string devId = r.Header("x-hw-device-id");
            if (string.IsNullOrEmpty(devId)) return;
            Device d;
            if (!u.Devices.TryGetValue(devId, out d)) u.Devices[devId] = d = new Device { DeviceId = devId, RegisterTime = NowMs(), Terminal = r.Header("x-hw-terminal") };
            d.LastOpTime = NowMs();
            d.LastOpType = type;
            d.LastOpCount = count;
        }

        #endregion

        #region space

        internal static long PhotoUsed(UserData u) { return u.Files.Values.Where(f => !f.Deleted).Sum(f => f.Size); }
        internal static long DriveUsed(UserData u) { return u.DriveFiles.Values.Where(f => !f.IsFolder).Sum(f => f.Size); }

        private void Quota(Req r)
        {
            bool bad;
            var u = Who(r, out bad);
            if (bad) { r.Json(new JObject { ["retCode"] = 401, ["retDesc"] = "access token invalid" }); return; }
            var used = new Dictionary<string, long> { ["backup"] = 0, ["drive"] = DriveUsed(u), ["photos"] = PhotoUsed(u), ["other"] = 0, ["family"] = 0 };
            if (r.Path.StartsWith("/user/v1/quota/"))
            {
                string key = r.Path.Substring("/user/v1/quota/".Length);
                long v;
                if (!used.TryGetValue(key, out v)) { r.Json(new JObject { ["retCode"] = 404, ["retDesc"] = "unknown quota item" }); return; }
                r.Json(new JObject { ["retCode"] = 0, ["retDesc"] = "success", ["used"] = v });
                return;
            }
            long total = used.Values.Sum();
            r.Json(new JObject
            {
                ["retCode"] = 0, ["retDesc"] = "success",
                ["retBody"] = new JObject
                {
                    ["quota.detailtype"] = "url",
                    ["quota.detaillist"] = new JArray(used.Select(kv => new JObject { ["key"] = kv.Key, ["service"] = kv.Key, ["url"] = BaseUrl + "/user/v1/quota/" + kv.Key, ["used"] = kv.Value })),
                    ["quota.summary"] = new JObject { ["quotaSpaceInfo"] = new JObject { ["total"] = u.QuotaTotal, ["used"] = total, ["available"] = Math.Max(0, u.QuotaTotal - total) } },
                },
            });
        }

        private void Business(Req r)
        {
            bool bad;
            var u = Who(r, out bad);
            if (bad) { r.Json(new JObject { ["resultCode"] = 3, ["resultDesc"] = "access token invalid" }); return; }
            r.Json(new JObject { ["resultCode"] = 0, ["resultDesc"] = "success", ["allStorage"] = u.QuotaTotal, ["usedSpace"] = PhotoUsed(u) + DriveUsed(u), ["gallery"] = PhotoUsed(u) });
        }

        private void Pimds(Req r)
        {
            bool bad;
            var u = Who(r, out bad);
            if (bad) { r.Json(new JObject { ["result"] = new JObject { ["code"] = 401, ["info"] = "access token invalid" } }); return; }
            // the statistic is the path's last part; the contacts count under the source "contact"
            // (the client's space management reads it so), beside any other source stored
            string statistic = r.Path.Substring(r.Path.LastIndexOf('/') + 1);
            var data = new JArray();
            if (statistic == "Contact") data.Add(new JObject { ["source"] = "contact", ["sumNum"] = u.Contacts.Count });
            Dictionary<string, int> sources;
            if (u.PimCounts.TryGetValue(statistic, out sources))
                foreach (var kv in sources) data.Add(new JObject { ["source"] = kv.Key, ["sumNum"] = kv.Value });
            r.Json(new JObject { ["result"] = new JObject { ["code"] = 0, ["info"] = "success" }, ["data"] = data });
        }

        /// <summary>Sets a PIMDS count: statistic (Browser, Notepad, Recorder, HiKeyLock...), source, number.</summary>
        public void SetPimCount(string uid, string statistic, string source, int count)
        {
            lock (State.Sync)
            {
                var u = State.User(uid);
                Dictionary<string, int> sources;
                if (!u.PimCounts.TryGetValue(statistic, out sources)) u.PimCounts[statistic] = sources = new Dictionary<string, int>();
                sources[source] = count;
            }
        }

        /// <summary>
        /// The phone backup service (CloudBackup ClientServlet), told by the body's cmd: 36 lists
        /// every device's backups, 9 counts the backed-up items of a type by device, 5 deletes the
        /// items of the listed types, 27 deletes a device's backups.
        /// </summary>
        private void Cbs(Req r)
        {
            bool bad;
            var u = Who(r, out bad);
            if (bad) { r.Json(new JObject { ["result"] = 401, ["info"] = "access token invalid" }); return; }
            var body = r.Obj;
            switch (body.Value<int?>("cmd"))
            {
                case 36:
                    r.Json(new JObject { ["result"] = 0, ["info"] = "success", ["backupRecords"] = new JArray(u.Backups.Select(b => b.DeepClone())) });
                    return;
                case 9:
                    string type = (string)body["type"] ?? "";
                    var asked = (body["deviceList"] as JArray ?? new JArray()).Select(d => (string)d["deviceId"]).ToList();
                    var counts = new JArray();
                    foreach (var kv in u.BackupCounts.Where(kv => asked.Count == 0 || asked.Contains(kv.Key)))
                    {
                        int n = kv.Value.Where(c => string.Equals(c.Key, type, StringComparison.OrdinalIgnoreCase)).Sum(c => c.Value);
                        if (n > 0) counts.Add(new JObject { ["device"] = new JObject { ["deviceId"] = kv.Key }, ["count"] = n });
                    }
                    // one answer holds every device: no further device list to ask for
                    r.Json(new JObject { ["result"] = 0, ["info"] = "success", ["countRet"] = counts, ["deviceList"] = new JArray() });
                    return;
                case 5:
                    var types = (body["typeList"] as JArray ?? new JArray()).Select(t => (string)t).ToList();
                    int removed = 0;
                    foreach (var byType in u.BackupCounts.Values)
                        foreach (var k in byType.Keys.Where(k => types.Any(t => string.Equals(t, k, StringComparison.OrdinalIgnoreCase))).ToList()) { byType.Remove(k); removed++; }
                    r.Json(removed > 0 ? new JObject { ["result"] = 0, ["info"] = "success" } : new JObject { ["result"] = 1, ["info"] = "nothing backed up of these types" });
                    return;
                case 27:
                    string device = (string)body["deviceId"];
                    int gone = u.Backups.RemoveAll(b => (string)b["device"]?["deviceId"] == device);
                    r.Json(gone > 0 ? new JObject { ["result"] = 0, ["info"] = "success" } : new JObject { ["result"] = 1, ["info"] = "no backup of this device" });
                    return;
            }
            r.Json(new JObject { ["result"] = 2, ["info"] = "unknown cmd " + body["cmd"] });
        }

        /// <summary>Adds a phone backup of a device (what cmd 36 lists) of the given size.</summary>
        public void AddBackup(string uid, string deviceId, string aliasName, long size, long endTime)
        {
            lock (State.Sync)
                State.User(uid).Backups.Add(new JObject
                {
                    ["device"] = new JObject { ["deviceId"] = deviceId, ["deviceType"] = 9, ["aliasName"] = aliasName, ["devDisplayName"] = aliasName },
                    ["status"] = 0, ["type"] = 0, ["size"] = size, ["backupId"] = State.NewId("backup"), ["startTime"] = endTime, ["endTime"] = endTime,
                    ["appIdInfos"] = new JArray(new JObject { ["appId"] = "backup", ["size"] = size, ["createTime"] = endTime }),
                });
        }

        /// <summary>Sets how many items of a type (sms, calllog) a device has backed up (cmd 9).</summary>
        public void SetBackupCount(string uid, string deviceId, string type, int count)
        {
            lock (State.Sync)
            {
                var u = State.User(uid);
                Dictionary<string, int> byType;
                if (!u.BackupCounts.TryGetValue(deviceId, out byType)) u.BackupCounts[deviceId] = byType = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                byType[type] = count;
            }
        }

        #endregion

        #region OM config and update

        private void Config(Req r)
        {
            string p = r.Path;
            if (p == "/configserver/v1/telbevex/configs/changes")
            {
                var asked = r.AllStrings().Where(State.Configs.ContainsKey).Distinct().ToList();
                r.Json(new JObject { ["changes"] = new JArray(asked.Select(k => new JObject { ["key"] = k, ["version"] = State.Configs[k].Version })) });
                return;
            }
            ConfigEntry e;
            if (p.StartsWith("/configserver/v1/telbevex/configs/"))
            {
                if (!State.Configs.TryGetValue(p.Substring("/configserver/v1/telbevex/configs/".Length), out e)) { r.Json(new JObject { ["error"] = "config not found" }, 404); return; }
                string hash = Sha256Hex(Encoding.UTF8.GetBytes(e.Json));
                r.Json(new JObject
                {
                    ["key"] = e.Key, ["version"] = e.Version.ToString(),
                    ["config"] = new JObject { ["etag"] = hash, ["type"] = 0, ["content"] = e.Json, ["file"] = new JObject { ["hash"] = hash, ["url"] = BaseUrl + "/configserver/files/" + e.Key + ".json" } },
                });
                return;
            }
            if (p.StartsWith("/configserver/files/") && State.Configs.TryGetValue(Path.GetFileNameWithoutExtension(p), out e))
            {
                r.Bytes(Encoding.UTF8.GetBytes(e.Json), "application/json;charset=UTF-8");
                return;
            }
            byte[] data;
            if (p.StartsWith("/update/") && State.Packages.TryGetValue(p.Substring("/update/".Length), out data))
                SendRange(r, data, p.StartsWith("/update/notes/") ? "text/xml;charset=UTF-8" : "application/octet-stream");
        }

        /// <summary>Config key under which the client update is published.</summary>
        public const string UpdateConfigKey = "CloudPCUpdate";

        /// <summary>
        /// Publishes a client version: the package is served at /update/package/{version}/{name}
        /// and the notes at /update/notes/{version}, and the OM config <see cref="UpdateConfigKey"/>
        /// (UpdateConfigContent: configurations.version, forceUpgrade, fileInfo[url, size, hash])
        /// gets a new version.
        /// </summary>
        public void PublishUpdate(string version, byte[] package, bool force, string notes, string name = "RalvaNiaSetup.exe")
        {
            lock (State.Sync) PublishUpdateLocked(version, package, force, notes, name);
        }

        private void PublishUpdateLocked(string version, byte[] package, bool force, string notes, string name)
        {
            State.Packages["package/" + version + "/" + name] = package;
            State.Packages["notes/" + version] = Encoding.UTF8.GetBytes(notes ?? "");
            ConfigEntry e;
            if (!State.Configs.TryGetValue(UpdateConfigKey, out e)) State.Configs[UpdateConfigKey] = e = new ConfigEntry { Key = UpdateConfigKey };
            e.Version++;
            long now = NowMs();
            e.Json = new JObject
            {
                ["date"] = DateTime.UtcNow.ToString("o"), ["id"] = UpdateConfigKey, ["version"] = e.Version,
                ["configurations"] = new JObject
                {
                    ["country"] = new JArray("CN"), ["expireTime"] = now + 365L * 86400000, ["forceUpgrade"] = force ? 1 : 0, ["id"] = UpdateConfigKey + "-" + version,
                    ["name"] = name, ["positiveUpgrade"] = 1, ["publishStatus"] = 1, ["publishTime"] = now, ["scope"] = new JArray("all"), ["type"] = 1,
                    ["upgradeNotes"] = notes ?? "", ["version"] = version,
                    ["language"] = new JObject { ["hash"] = Sha256Hex(Encoding.UTF8.GetBytes(notes ?? "")), ["url"] = BaseUrl + "/update/notes/" + version, ["version"] = 1 },
                    ["fileInfo"] = new JArray(new JObject
                    {
                        ["type"] = 1, ["name"] = name, ["size"] = package.Length, ["hash"] = Sha256Hex(package),
                        ["url"] = BaseUrl + "/update/package/" + version + "/" + name, ["path"] = "", ["uploadTime"] = DateTime.UtcNow.ToString("o"),
                    }),
                },
            }.ToString(Newtonsoft.Json.Formatting.None);
        }

        #endregion

        #region agreements

        private void Agreement(Req r)
        {
            bool bad;
            var u = Who(r, out bad);
            if (bad) { r.Json(new JObject { ["errorCode"] = "401", ["errorMessage"] = "access token invalid" }); return; }
            // the request object is the body, or a JSON value in a form or query field
            JObject req = new[] { r.JsonBody }.Concat(r.Form.Values.Concat(r.Query.Values).Select(Req.ParseJson))
                .OfType<JObject>().FirstOrDefault(o => o["signInfo"] != null || o["agrInfo"] != null) ?? r.Obj;
            var sign = req["signInfo"] as JArray;
            var list = sign ?? req["agrInfo"] as JArray ?? new JArray();
            var result = new JArray();
            foreach (JObject a in list.OfType<JObject>())
            {
                string type = (string)a["agrType"];
                long latest;
                if (!State.AgreementVersions.TryGetValue(type, out latest)) latest = 1;
                if (sign != null)
                {
                    if (a.Value<bool?>("isAgree") ?? true) u.Agreements[type] = latest; else u.Agreements.Remove(type);
                }
                long signed;
                bool has = u.Agreements.TryGetValue(type, out signed);
                result.Add(new JObject
                {
                    ["agrType"] = type, ["country"] = (string)a["country"], ["language"] = (string)a["language"] ?? "zh-CN",
                    ["version"] = has ? signed.ToString() : "", ["signTime"] = has ? NowMs() : 0, ["isAgree"] = has ? "true" : "false",
                    ["latestVersion"] = latest, ["needSign"] = !has || signed < latest,
                });
            }
            r.Json(new JObject { ["errorCode"] = "0", ["errorMessage"] = "success", [sign != null ? "signInfo" : "agrInfo"] = result });
        }

        /// <summary>Raises the latest version of an agreement type, so users must sign again.</summary>
        public void SetAgreementVersion(string agrType, long version)
        {
            lock (State.Sync) State.AgreementVersions[agrType] = version;
        }

        #endregion

        #region NSP (vfs)

        private void Nsp(Req r)
        {
            string svc = r.Param("nsp_svc") ?? "";
            if (svc.IndexOf("User", StringComparison.OrdinalIgnoreCase) >= 0) { UserInfo(r); return; }
            byte[] data;
            if (r.Path == "/nsp/file")
            {
                if (State.NspFiles.TryGetValue(r.Param("path") ?? "", out data)) SendRange(r, data, "application/octet-stream");
                else r.Status(404);
                return;
            }
            bool bad;
            Who(r, out bad);
            if (bad) { r.Json(new JObject { ["NSP_STATUS"] = "102", ["successList"] = new JArray(), ["failList"] = new JArray(new JObject { ["errCode"] = "401" }) }); return; }
            var paths = r.AllStrings().Where(s => s.StartsWith("/") && !s.StartsWith("//")).Distinct().ToList();
            var ok = new JArray();
            var fail = new JArray();
            var files = new JArray();
            foreach (var path in paths)
            {
                string dir = path.TrimEnd('/') + "/";
                if (svc.IndexOf("delete", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    var keys = State.NspFiles.Keys.Where(k => k == path || k.StartsWith(dir)).ToList();
                    keys.ForEach(k => State.NspFiles.Remove(k));
                    if (keys.Count > 0) ok.Add(new JObject { ["path"] = path, ["name"] = path });
                    else fail.Add(new JObject { ["path"] = path, ["name"] = path, ["errCode"] = "404" });
                }
                else if (svc.IndexOf("mkdir", StringComparison.OrdinalIgnoreCase) >= 0 || svc.IndexOf("createdir", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    State.NspFiles[dir] = null;
                    ok.Add(new JObject { ["path"] = path, ["name"] = path, ["type"] = "Directory" });
                }
                else if (State.NspFiles.TryGetValue(path, out data) && data != null)
                {
                    ok.Add(NspEntry(path, data));
                }
                else if (State.NspFiles.Keys.Any(k => k.StartsWith(dir)) && svc.IndexOf("lsdir", StringComparison.OrdinalIgnoreCase) >= 0 && r.Param("type") == "Directory")
                {
                    // listing the folders (type Directory): the ones directly under the path
                    foreach (string sub in State.NspFiles.Keys.Where(k => k.StartsWith(dir) && k.IndexOf('/', dir.Length) > 0)
                        .Select(k => k.Substring(0, k.IndexOf('/', dir.Length))).Distinct())
                    {
                        files.Add(new JObject { ["path"] = sub, ["name"] = sub, ["type"] = "Directory" });
                    }
                    ok.Add(new JObject { ["path"] = path, ["name"] = path, ["type"] = "Directory" });
                }
                else if (State.NspFiles.Keys.Any(k => k.StartsWith(dir)))
                {
                    var children = State.NspFiles.Where(kv => kv.Key.StartsWith(dir) && kv.Value != null).Select(kv => NspEntry(kv.Key, kv.Value)).ToList();
                    children.ForEach(files.Add);
                    long space = children.Sum(c => (long)c["size"]);
                    ok.Add(new JObject { ["path"] = path, ["name"] = path, ["type"] = "Directory", ["size"] = space, ["space"] = space, ["fileCount"] = children.Count, ["childList"] = new JArray(children) });
                }
                else fail.Add(new JObject { ["path"] = path, ["name"] = path, ["errCode"] = "404", ["errMsg"] = "not found" });
            }
            r.Json(new JObject { ["successList"] = ok, ["failList"] = fail, ["fileList"] = files });
        }

        private JObject NspEntry(string path, byte[] data)
        {
            return new JObject
            {
                ["path"] = path, ["name"] = path, ["type"] = "File", ["size"] = data.Length, ["md5"] = Md5Hex(data),
                ["sslUrl"] = BaseUrl + "/nsp/file?path=" + Uri.EscapeDataString(path), ["url"] = BaseUrl + "/nsp/file?path=" + Uri.EscapeDataString(path),
            };
        }

        #endregion

        #region operation / BI log upload

        private void LogUpload(Req r)
        {
            if (r.Path == "/getServerInfo")
            {
                r.Json(new JObject { ["resultcode"] = "0", ["serverUrl"] = BaseUrl, ["isoCode"] = r.Param("isoCode") });
                return;
            }
            string service = r.Path.Substring("/common/".Length);
            string json = Inflate(r.Body);
            if (json == null || Req.ParseJson(json) == null) { r.Json(new JObject { ["resultcode"] = "1", ["desc"] = "body is not deflated JSON" }, 400); return; }
            State.Logs.Add(new StoredLog { Service = service, RequestId = r.Header("Request-Id"), Json = json });
            r.Json(new JObject { ["resultcode"] = "0", ["desc"] = "success" });
        }

        /// <summary>zlib (SharpZipLib DeflaterOutputStream) or raw deflate; plain JSON is taken as is.</summary>
        private static string Inflate(byte[] body)
        {
            if (body.Length > 0 && (body[0] == '{' || body[0] == '[')) return Encoding.UTF8.GetString(body);
            foreach (int skip in new[] { 2, 0 })
            {
                try
                {
                    if (body.Length < skip) continue;
                    using (var z = new DeflateStream(new MemoryStream(body, skip, body.Length - skip), CompressionMode.Decompress))
                    using (var sr = new StreamReader(z, Encoding.UTF8)) return sr.ReadToEnd();
                }
                catch (InvalidDataException) { }
            }
            return null;
        }

        #endregion

        #region feedback

        private const string FeedbackLogPrefix = "/feedback/log";

        private void Feedback(Req r)
        {
            string p = r.Path;
            if (p.StartsWith(FeedbackLogPrefix + "/upload/"))
            {
                FeedbackUpload up;
                if (!State.FeedbackUploads.TryGetValue(p.Substring((FeedbackLogPrefix + "/upload/").Length), out up)) { r.Status(404); return; }
                if (up.Sha256 != null && !string.Equals(up.Sha256, Sha256Hex(r.Body), StringComparison.OrdinalIgnoreCase)) { r.Status(400); return; }
                up.Data = r.Body;
                r.Status(200);
                return;
            }
            if (p.StartsWith(FeedbackLogPrefix))
            {
                FeedbackLog(r, p.Substring(FeedbackLogPrefix.Length));
                return;
            }
            bool bad;
            var u = Who(r, out bad);
            if (bad) { r.Json(new JObject { ["responseCode"] = "401", ["responseDesc"] = "access token invalid" }); return; }
            if (p == "/feedback/annex")
            {
                byte[] file = MultipartFile(r);
                if (file == null) { r.Json(new JObject { ["responseCode"] = "400", ["responseDesc"] = "no file part" }); return; }
                string id = State.NewId("attach");
                State.FeedbackAttachments[id] = file;
                r.Json(new JObject { ["responseCode"] = "200", ["responseDesc"] = "success", ["responseData"] = new JObject { ["attachId"] = id } });
                return;
            }
            if (p == "/feedback/withAnnex")
            {
                var report = r.Obj;
                var missing = (report["attachs"] as JArray ?? new JArray()).Select(a => (string)a).Where(a => !State.FeedbackAttachments.ContainsKey(a)).ToList();
                if (string.IsNullOrEmpty((string)report["problemDesc"]) || missing.Count > 0)
                {
                    r.Json(new JObject { ["responseCode"] = "400", ["responseDesc"] = missing.Count > 0 ? "unknown attachment " + missing[0] : "problemDesc missing" });
                    return;
                }
                string problemId = State.NewId("problem");
                report["problemId"] = problemId;
                report["userId"] = u.Id;
                State.Feedback.Add(report);
                r.Json(new JObject { ["responseCode"] = "200", ["responseDesc"] = "success", ["responseData"] = new JObject { ["problemId"] = problemId } });
            }
        }

        /// <summary>
        /// The signed feedback-log chain (FeedBackLogRequest): server domain, upload info, PUT,
        /// upload success. The step is told by the form fields, so any path under /feedback/log
        /// works. Steps 2 and 3 are checked against the HMAC-SHA256 signature made with the access
        /// token step 1 gave out.
        /// </summary>
        private void FeedbackLog(Req r, string signedPath)
        {
            var form = r.Form;
            if (!form.ContainsKey("fileHashList") && !form.ContainsKey("fileUniqueFlag"))
            {
                string token = State.NewId("fbk");
                State.FeedbackTokens.Add(token);
                r.Json(new JObject { ["resCode"] = 0, ["reason"] = "success", ["serverDomain"] = "127.0.0.1:" + HttpPort + FeedbackLogPrefix, ["accessToken"] = token });
                return;
            }
            string auth = r.Header("Authorization") ?? "";
            var m = Regex.Match(auth, "appID=([^,]*),\\s*signature=\"([^\"]*)\"");
            bool signed = m.Success && State.FeedbackTokens.Any(key =>
            {
                string content = "POST&" + signedPath + "&appID=" + WebUtility.UrlEncode(m.Groups[1].Value) + "&" + r.Text + "&appID=" + m.Groups[1].Value;
                using (var h = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
                    return Convert.ToBase64String(h.ComputeHash(Encoding.UTF8.GetBytes(content))) == m.Groups[2].Value;
            });
            if (!signed) { r.Json(new JObject { ["resCode"] = 1, ["reason"] = "signature check failed" }); return; }
            if (form.ContainsKey("fileHashList"))
            {
                var hashes = Req.ParseJson(form["fileHashList"]) as JArray;
                long size;
                long.TryParse(form.ContainsKey("fileSize") ? form["fileSize"] : "0", out size);
                var up = new FeedbackUpload
                {
                    Flag = State.NewId("log"), FileName = form.ContainsKey("fileName") ? form["fileName"] : "log.zip", Size = size,
                    Sha256 = hashes != null && hashes.Count > 0 ? (string)hashes[0]["fileSha256"] : null,
                };
                State.FeedbackUploads[up.Flag] = up;
                r.Json(new JObject
                {
                    ["resCode"] = 0, ["reason"] = "success", ["fileUniqueFlag"] = up.Flag, ["currentTime"] = NowMs().ToString(), ["policy"] = "",
                    ["uploadInfoList"] = new JArray(new JObject
                    {
                        ["uploadUrl"] = BaseUrl + FeedbackLogPrefix + "/upload/" + up.Flag, ["method"] = "PUT", ["objectId"] = up.Flag,
                        ["headers"] = new JObject { ["Content-Type"] = "application/octet-stream", ["Host"] = "127.0.0.1:" + HttpPort, ["Content-Length"] = size.ToString(), ["user-agent"] = "CloudPC" },
                    }),
                    ["patchPolicyList"] = new JObject { ["patchNum"] = "1", ["patchVer"] = "0", ["patchSize"] = size.ToString() },
                });
                return;
            }
            FeedbackUpload done;
            if (State.FeedbackUploads.TryGetValue(form["fileUniqueFlag"], out done) && done.Data != null)
            {
                done.Confirmed = true;
                r.Json(new JObject { ["resCode"] = 0, ["reason"] = "success", ["dataStatus"] = "uploaded" });
            }
            else r.Json(new JObject { ["resCode"] = 1, ["reason"] = "file not uploaded", ["dataStatus"] = "missing" });
        }

        /// <summary>The bytes of the first part named "file" of a multipart body.</summary>
        private static byte[] MultipartFile(Req r)
        {
            var m = Regex.Match(r.Header("Content-Type") ?? "", "boundary=([^;]+)");
            if (!m.Success) return null;
            byte[] body = r.Body;
            string latin = Encoding.GetEncoding(28591).GetString(body);
            string boundary = "--" + m.Groups[1].Value.Trim();
            int part = latin.IndexOf(boundary);
            while (part >= 0)
            {
                int headEnd = latin.IndexOf("\r\n\r\n", part);
                if (headEnd < 0) return null;
                string head = latin.Substring(part, headEnd - part);
                int next = latin.IndexOf("\r\n" + boundary, headEnd + 4);
                if (next < 0) next = latin.Length;
                if (head.Contains("name=\"file\""))
                {
                    var data = new byte[next - headEnd - 4];
                    Array.Copy(body, headEnd + 4, data, 0, data.Length);
                    return data;
                }
                part = latin.IndexOf(boundary, next + 2);
            }
            return null;
        }

        #endregion
    }
}
