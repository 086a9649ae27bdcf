// Stand-in replacement of the cloud services (CloudServer) for running and testing the client:
// the cloud photo service (/JPJX/CloudPhoto, /CloudPhoto4Web, /CloudPhotoRecycle, /BaseAPI,
// /CloudPhoto[/cycle]/querymodifyinfos): JSON bodies with a "cmd", answers with "code"/"info".
// Albums, files, versions, locks, recycle bin and uploaded bytes live in CloudState.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    public partial class Server
    {
        private const string RecycleAlbum = "default-album-3";
        private const int LockSeconds = 120;

        /// <summary>Disables the user's cloud photo (status not 0) with its data deleted at deleteTime (ms), or enables it (0).</summary>
        public void SetAlbumStatus(string uid, int status, long disableTime, long deleteTime)
        {
            lock (State.Sync)
            {
                var u = State.User(uid);
                u.AlbumStatus = status;
                u.AlbumDisableTime = disableTime;
                u.AlbumDeleteTime = deleteTime;
            }
        }

        private void CloudPhoto(Req r)
        {
            bool bad;
            var u = Who(r, out bad);
            var body = r.Obj;
            string cmd = (string)body["cmd"] ?? (r.Path.EndsWith("/querymodifyinfos") ? "cloudphoto.file.querymodifyinfos" : null);
            if (bad) { Code(r, 401, "access token invalid"); return; }
            string dev = r.Header("x-hw-device-id");
            switch (cmd)
            {
                case "cloudphoto.version.query": r.Json(Versions(u)); return;
                case "cloudphoto.lock":
                    if (u.LockToken != null && u.LockExpires > DateTime.UtcNow && u.LockDevice != dev) { Code(r, 33, "locked by another device"); return; }
                    u.LockToken = State.NewId("lock");
                    u.LockDevice = dev;
                    u.LockExpires = DateTime.UtcNow.AddSeconds(LockSeconds);
                    var l = Versions(u);
                    l["syncLockToken"] = u.LockToken; l["expire"] = LockSeconds; l["interval"] = LockSeconds / 2; l["albumLimit"] = 100; l["fileLimit"] = 100;
                    r.Json(l);
                    return;
                case "cloudphoto.keeplock":
                    if (!LockValid(u, r)) { Code(r, 34, "lock not exist"); return; }
                    u.LockExpires = DateTime.UtcNow.AddSeconds(LockSeconds);
                    r.Json(new JObject { ["code"] = 0, ["info"] = "success", ["expire"] = LockSeconds, ["interval"] = LockSeconds / 2 });
                    return;
                case "cloudphoto.unlock":
                    if (!LockValid(u, r)) { Code(r, 34, "lock not exist"); return; }
                    u.LockToken = null;
                    Code(r, 0, "success");
                    return;
                case "cloudphoto.album.batchquery":
                case "cloudphoto.album.query": QueryAlbums(r, u, body); return;
                case "cloudphoto.album.batchcreate":
                case "cloudphoto.album.batchupdate":
                case "cloudphoto.album.batchdelete":
                case "cloudphoto.file.batchupdate":
                case "cloudphoto.file.batchdelete":
                    if (!LockValid(u, r)) { Code(r, 37, "lock token invalid"); return; }
                    if (cmd.StartsWith("cloudphoto.album.")) AlbumWrite(r, u, cmd.Substring("cloudphoto.album.batch".Length), body["albumList"] as JArray ?? new JArray((body["albumIds"] as JArray ?? new JArray()).Select(a => new JObject { ["albumId"] = a })), true);
                    else if (cmd.EndsWith("update")) UpdateFiles(r, u, body, dev);
                    else DeleteFiles(r, u, body, dev);
                    return;
                case "cloudphoto.album.create":
                case "cloudphoto.album.update":
                case "cloudphoto.album.delete":
                    AlbumWrite(r, u, cmd.Substring("cloudphoto.album.".Length), new JArray(body), false);
                    return;
                case "bapi.cloudphoto.getUploadUrl":
                    string objectId = (string)body["objectId"] ?? State.NewId("obj");
                    r.Json(new JObject
                    {
                        ["code"] = 0, ["info"] = "success", ["url"] = BaseUrl + "/photo/upload/" + objectId, ["method"] = "PUT", ["objectId"] = objectId,
                        ["headers"] = new JObject { ["Content-Type"] = "application/octet-stream" },
                    });
                    return;
                case "cloudphoto.file.create": CreateFile(r, u, body["fileInfo"] as JObject ?? new JObject(), dev); return;
                case "cloudphoto.file.querychange": QueryChange(r, u, body); return;
                case "cloudphoto.file.batchquery":
                    bool recy = Albums(body) != null && Albums(body).Contains(RecycleAlbum);
                    var all = Live(u).Where(f => recy ? f.InRecycle : !f.InRecycle && (Albums(body) == null || Albums(body).Contains(f.AlbumId)))
                        .OrderByDescending(f => f.CreateTime).ThenBy(f => f.UniqueId).ToList();
                    int off = Math.Abs(body.Value<int?>("offset") ?? 0), lim = Math.Max(1, body.Value<int?>("limit") ?? 100);
                    r.Json(new JObject
                    {
                        ["code"] = 0, ["info"] = "success", ["total"] = all.Count, ["hasMore"] = off + lim < all.Count, ["latestVersion"] = u.LatestVersion,
                        ["fileList"] = new JArray(all.Skip(off).Take(lim).Select(f => FileJson(u, f, null, body.Value<bool?>("needUrl") == true))),
                    });
                    return;
                case "cloudphoto.file.query":
                    string only = (string)body["uniqueId"], inAlbum = (string)body["albumId"];
                    var q = Live(u).Where(f => (only == null || f.UniqueId == only) && (inAlbum == null || (f.InRecycle ? RecycleAlbum : f.AlbumId) == inAlbum))
                        .OrderByDescending(f => f.CreateTime).ThenBy(f => f.UniqueId).ToList();
                    int start = Cursor(body), n = Math.Max(1, body.Value<int?>("queryNum") ?? 100);
                    r.Json(new JObject
                    {
                        ["code"] = 0, ["info"] = "success", ["cursor"] = start + n < q.Count ? (start + n).ToString() : null,
                        ["fileList"] = new JArray(q.Skip(start).Take(n).Select(f => FileJson(u, f, null, body.Value<bool?>("needUrl") == true))),
                    });
                    return;
                case "cloudphoto.file.querymodifyinfos":
                    bool cycle = Albums(body) != null && Albums(body).Contains(RecycleAlbum);
                    var mods = Live(u).Where(f => f.InRecycle == cycle).OrderBy(f => f.UniqueId, StringComparer.Ordinal).ToList();
                    int from = Cursor(body), size = Math.Max(1, body.Value<int?>("limit") ?? 200);
                    r.Json(new JObject
                    {
                        ["code"] = 0, ["info"] = "success", ["total"] = mods.Count, ["usescenario"] = body.Value<int?>("usescenario") ?? 0,
                        ["cursor"] = from + size < mods.Count ? (from + size).ToString() : null,
                        ["fileList"] = new JArray(mods.Skip(from).Take(size).Select(f => new JObject
                        {
                            ["AlbumId"] = f.InRecycle ? RecycleAlbum : f.AlbumId, ["UniqueId"] = f.UniqueId, ["Sdsmtime"] = TimeText(f.Sdsmtime), ["CreateTime"] = f.CreateTime,
                        })),
                    });
                    return;
                case "cloudphoto.file.queryspecified":
                    var found = new JArray();
                    var missing = new JArray();
                    foreach (var a in body["fileList"] as JArray ?? new JArray())
                    {
                        PhotoFile f;
                        if (u.Files.TryGetValue((string)a["uniqueId"] ?? "", out f) && !f.Deleted) found.Add(FileJson(u, f, null, body.Value<bool?>("needUrl") == true));
                        else missing.Add(Fail((string)a["uniqueId"], "301", "file not exist"));
                    }
                    r.Json(new JObject { ["code"] = BatchCode(found.Count, missing.Count), ["info"] = "success", ["successList"] = found, ["failList"] = missing });
                    return;
                case "cloudphoto.file.geturl":
                    var urls = new JObject();
                    foreach (var ids in (body["fileIdList"] as JArray ?? new JArray()).Select(x => new JObject { ["fileId"] = x }).Concat((body["srcInfoList"] as JArray ?? new JArray()).OfType<JObject>()))
                    {
                        string fid = (string)ids["fileId"];
                        PhotoFile f;
                        if (string.IsNullOrEmpty(fid) && u.Files.TryGetValue((string)ids["uniqueId"] ?? "", out f) && !f.Deleted) fid = f.FileId;
                        if (!string.IsNullOrEmpty(fid) && OwnsObject(u, fid)) urls[fid] = ObjectUrl(ObjectFor(u, fid), body.Value<int?>("width"), body.Value<int?>("height"));
                    }
                    r.Json(new JObject { ["code"] = 0, ["info"] = "success", ["urlList"] = urls });
                    return;
                case "cloudphoto.web.geturl":
                    var web = new JObject();
                    foreach (var a in body["fileList"] as JArray ?? new JArray())
                    {
                        PhotoFile f;
                        string uid = ((string)a["uniqueId"] ?? "").Split('_')[0];
                        if (u.Files.TryGetValue(uid, out f) && !f.Deleted) web[uid] = BaseUrl + "/photo/objects/" + f.FileId + "/" + Uri.EscapeDataString(f.FileName) + "?fileId=" + f.FileId;
                    }
                    r.Json(new JObject { ["code"] = 0, ["info"] = "success", ["urlList"] = web });
                    return;
                case "cloudphoto.web.querycoverfile":
                    var covers = new JObject();
                    foreach (var a in (body["albumIds"] as JArray ?? new JArray()).SelectMany(x => x is JObject ? (IEnumerable<JToken>)((JObject)x).PropertyValues() : new JToken[] { x }))
                    {
                        var cover = Live(u).Where(f => !f.InRecycle && f.AlbumId == (string)a).OrderByDescending(f => f.CreateTime).FirstOrDefault();
                        if (cover != null) covers[(string)a] = ObjectUrl(cover.ThumbFileId ?? cover.FileId, 24, 24);
                    }
                    r.Json(new JObject { ["code"] = 0, ["info"] = "success", ["urlList"] = covers });
                    return;
                case "cloudphoto.recycle.getTime":
                    r.Json(new JObject { ["code"] = "0", ["info"] = "success", ["serverTime"] = NowMs() });
                    return;
                case "cloudphoto.recycle.delete":
                case "cloudphoto.recycle.deleteAll":
                case "cloudphoto.recycle.restore":
                    Recycle(r, u, cmd.Substring("cloudphoto.recycle.".Length), body, dev);
                    return;
                case "cloudphoto.status.querydisabledstatus":
                    // remain: whole days left before a disabled gallery's data is deleted
                    int remain = u.AlbumStatus == 0 ? 0 : (int)Math.Max(0, Math.Ceiling((u.AlbumDeleteTime - NowMs()) / 86400000.0));
                    r.Json(new JObject { ["code"] = 0, ["info"] = "success", ["status"] = u.AlbumStatus, ["disableTime"] = u.AlbumDisableTime, ["deleteTime"] = u.AlbumDeleteTime, ["remain"] = remain });
                    return;
                case "bapi.dbank.queryspace":
                case "queryUserSpace":
                    long recycled = u.Files.Values.Where(f => !f.Deleted && f.InRecycle).Sum(f => f.Size);
                    r.Json(new JObject
                    {
                        ["code"] = 0, ["info"] = "success", ["totalSpaceSize"] = u.QuotaTotal, ["useSpaceSize"] = PhotoUsed(u) + DriveUsed(u),
                        ["cloudPhotoSize"] = PhotoUsed(u) - recycled, ["recyclePhotoSize"] = recycled,
                    });
                    return;
            }
            Code(r, 2, "unknown cmd " + cmd);
        }

        #region helpers

        private static void Code(Req r, int code, string info) { r.Json(new JObject { ["code"] = code, ["info"] = info }); }

        private static int BatchCode(int ok, int failed) { return failed == 0 ? 0 : ok == 0 ? 1 : 31; }

        private static JObject Fail(string uniqueId, string errCode, string msg)
        {
            return new JObject { ["uniqueId"] = uniqueId, ["errCode"] = errCode, ["errMsg"] = msg, ["hash"] = null, ["fileName"] = null };
        }

        private static List<string> Albums(JObject body)
        {
            var a = body["albumIds"] as JArray;
            return a == null ? null : a.Select(x => (string)x).ToList();
        }

        private static int Cursor(JObject body)
        {
            int c;
            return int.TryParse((string)body["cursor"], out c) ? c : 0;
        }

        private static IEnumerable<PhotoFile> Live(UserData u) { return u.Files.Values.Where(f => !f.Deleted); }

        private static bool LockValid(UserData u, Req r)
        {
            string t = r.Header("Lock-Token");
            return t != null && t == u.LockToken && u.LockExpires > DateTime.UtcNow;
        }

        private JObject Versions(UserData u)
        {
            return new JObject
            {
                ["code"] = 0, ["info"] = "success", ["albumVersion"] = u.AlbumListVersion.ToString(), ["albumListVersion"] = u.AlbumListVersion.ToString(),
                ["latestVersion"] = u.LatestVersion, ["clearVersion"] = u.ClearVersion, ["synctokenExpired"] = false, ["synctoken"] = "st" + u.LatestVersion,
            };
        }

        private bool OwnsObject(UserData u, string id)
        {
            return State.Objects.ContainsKey(ObjectFor(u, id)) && u.Files.Values.Any(f => !f.Deleted && (f.FileId == id || f.ThumbFileId == id || f.LcdFileId == id || f.VideoThumbId == id));
        }

        /// <summary>A thumbnail or LCD id with no bytes of its own is served from the original.</summary>
        private string ObjectFor(UserData u, string id)
        {
            if (State.Objects.ContainsKey(id)) return id;
            var f = u.Files.Values.FirstOrDefault(x => x.ThumbFileId == id || x.LcdFileId == id || x.VideoThumbId == id);
            return f != null ? f.FileId : id;
        }

        private string ObjectUrl(string objectId, int? w, int? h)
        {
            return BaseUrl + "/photo/objects/" + objectId + (w.HasValue ? "?w=" + w + "&h=" + h : "");
        }

        private JObject FileJson(UserData u, PhotoFile f, string otype, bool withUrl)
        {
            Album a;
            u.Albums.TryGetValue(f.AlbumId ?? "", out a);
            return new JObject
            {
                ["fileId"] = f.FileId, ["videoThumbId"] = f.VideoThumbId, ["fileName"] = f.FileName, ["createTime"] = f.CreateTime,
                ["fileUrl"] = withUrl ? ObjectUrl(f.FileId, null, null) : null, ["thumbUrl"] = withUrl ? ObjectUrl(f.ThumbFileId ?? f.FileId, 300, 300) : null,
                ["albumId"] = f.InRecycle ? RecycleAlbum : f.AlbumId, ["hash"] = f.Hash, ["size"] = f.Size, ["source"] = f.Source, ["fileType"] = f.FileType,
                ["expand"] = f.Expand ?? new JObject(), ["oversion"] = f.Oversion, ["otype"] = otype, ["sdsctime"] = TimeText(f.Sdsctime), ["sdsmtime"] = TimeText(f.Sdsmtime),
                ["uniqueId"] = f.UniqueId, ["recycleAlbumId"] = f.InRecycle ? RecycleAlbum : null, ["recycletime"] = f.InRecycle ? f.RecycleTime : 0,
                ["favorite"] = f.Favorite, ["thumbFileId"] = f.ThumbFileId, ["lcdFileId"] = f.LcdFileId, ["srcAlbumId"] = f.AlbumId,
                ["srcAlbumName"] = a != null ? a.Name : null, ["srcAlbumCreateTime"] = a != null ? a.CreateTime.ToString() : null, ["deviceId"] = f.DeviceId,
            };
        }

        /// <summary>A change to a file: new version, modify time and the device that made it.</summary>
        private static void Touch(UserData u, PhotoFile f, string dev)
        {
            f.Oversion = ++u.LatestVersion;
            f.Sdsmtime = NowMs();
            f.DeviceId = dev;
        }

        private static void ToRecycle(UserData u, PhotoFile f, string dev)
        {
            f.InRecycle = f.WasInRecycle = true;
            f.RecycleTime = NowMs();
            Touch(u, f, dev);
        }

        /// <summary>Tells the user's other devices (push "101", album sync) that photos changed.</summary>
        private void NotifyOthers(UserData u, string dev)
        {
            Device d;
            string own = dev != null && u.Devices.TryGetValue(dev, out d) ? d.PushToken : null;
            string devHash = dev == null ? null : Sha256Hex(System.Text.Encoding.UTF8.GetBytes(dev));
            foreach (var t in State.PushTokens.Values.Where(t => t.UserId == u.Id).ToList())
                if (t.Token != own && t.DeviceId != dev && !string.Equals(t.DeviceId, devHash, StringComparison.OrdinalIgnoreCase))
                    SendPush(t.Token, "101", "{\"latestVersion\":" + u.LatestVersion + "}");
        }

        #endregion

        #region albums

        private void QueryAlbums(Req r, UserData u, JObject body)
        {
            var types = body["albumType"] as JArray;
            string id = (string)body["albumId"];
            var list = u.Albums.Values.Where(a => !a.Deleted && (types == null || types.Any(t => (string)t == a.Type)) && (id == null || a.Id == id))
                .OrderBy(a => a.CreateTime).ThenBy(a => a.Id, StringComparer.Ordinal).ToList();
            int start = Cursor(body), limit = Math.Max(1, body.Value<int?>("limit") ?? body.Value<int?>("maxNum") ?? 100);
            r.Json(new JObject
            {
                ["code"] = 0, ["info"] = "success", ["cursor"] = start + limit < list.Count ? (start + limit).ToString() : null,
                ["albumList"] = new JArray(list.Skip(start).Take(limit).Select(a =>
                {
                    var files = Live(u).Where(f => !f.InRecycle && f.AlbumId == a.Id).ToList();
                    if (a.Id == RecycleAlbum) files = Live(u).Where(f => f.InRecycle).ToList();
                    return new JObject
                    {
                        ["albumId"] = a.Id, ["albumName"] = a.Name, ["createTime"] = a.CreateTime, ["photoNum"] = files.Count, ["source"] = a.Source,
                        ["flversion"] = a.Version, ["iversion"] = (int)a.Version, ["size"] = files.Sum(f => f.Size), ["lpath"] = a.Lpath, ["albumType"] = a.Type,
                        ["expand"] = a.Expand ?? new JObject(),
                    };
                })),
            });
        }

        /// <summary>create / update / delete of albums; batch answers carry successList and failList
        /// (errCode "21" exists [existAlbumId], "5" name taken, "301" no such album, "403" system album).</summary>
        private void AlbumWrite(Req r, UserData u, string op, JArray items, bool batch)
        {
            var ok = new JArray();
            var fail = new JArray();
            string dev = r.Header("x-hw-device-id");
            foreach (JObject it in items.OfType<JObject>())
            {
                string id = (string)it["albumId"], name = (string)it["albumName"], lpath = (string)it["lpath"];
                Album a = null;
                if (id != null) u.Albums.TryGetValue(id, out a);
                bool live = a != null && !a.Deleted;
                Func<string, string, string, JObject> failRet = (code, msg, exist) => new JObject { ["albumId"] = id, ["errCode"] = code, ["errMsg"] = msg, ["existAlbumId"] = exist };
                Album other = u.Albums.Values.FirstOrDefault(x => !x.Deleted && x.Id != id && ((!string.IsNullOrEmpty(lpath) && x.Lpath == lpath && op == "create") || (name != null && x.Name == name)));
                if (op == "create")
                {
                    if (live) { fail.Add(failRet("21", "album exists", id)); continue; }
                    if (other != null && other.Lpath == lpath && !string.IsNullOrEmpty(lpath)) { fail.Add(failRet("21", "album path exists", other.Id)); continue; }
                    if (other != null) { fail.Add(failRet("5", "album name exists", other.Id)); continue; }
                    if (id == null) id = State.NewId("default-album-300-");
                    a = u.Albums[id] = new Album
                    {
                        Id = id, Name = name ?? id, Lpath = lpath ?? "/Pictures/PC/" + name, Type = (string)it["albumType"] ?? "3",
                        CreateTime = it.Value<long?>("createTime") ?? NowMs(), Source = (string)it["source"] ?? "PC", Expand = it["expand"] as JObject,
                    };
                }
                else if (!live) { fail.Add(failRet("301", "album not exist", null)); continue; }
                else if (op == "delete")
                {
                    if (id.StartsWith("default-album-") && id.Length == "default-album-1".Length) { fail.Add(failRet("403", "system album", null)); continue; }
                    a.Deleted = true;
                    foreach (var f in Live(u).Where(f => !f.InRecycle && f.AlbumId == id).ToList()) ToRecycle(u, f, dev);
                }
                else
                {
                    if (other != null && name != null) { fail.Add(failRet("5", "album name exists", other.Id)); continue; }
                    if (name != null) a.Name = name;
                    if (it["expand"] is JObject) a.Expand = (JObject)it["expand"];
                    if (lpath != null) a.Lpath = lpath;
                }
                a.Version = ++u.AlbumListVersion;
                ok.Add(id);
            }
            if (ok.Count > 0) { NoteOperation(u, r, "album." + op, ok.Count); NotifyOthers(u, dev); }
            var res = new JObject { ["code"] = BatchCode(ok.Count, fail.Count), ["info"] = fail.Count == 0 ? "success" : (string)fail[0]["errMsg"] };
            if (batch) { res["successList"] = ok; res["failList"] = fail; }
            else if (ok.Count > 0) res["albumId"] = ok[0];
            r.Json(res);
        }

        #endregion

        #region files

        private void CreateFile(Req r, UserData u, JObject fi, string dev)
        {
            string albumId = (string)fi["albumId"], fileId = (string)fi["fileId"], hash = (string)fi["hash"];
            Album a;
            if (albumId == null || albumId == RecycleAlbum || !u.Albums.TryGetValue(albumId, out a) || a.Deleted) { Code(r, 2, "album not exist"); return; }
            if (fileId == null || !State.Objects.ContainsKey(fileId)) { Code(r, 2, "file object not uploaded"); return; }
            var same = hash == null ? null : Live(u).FirstOrDefault(f => !f.InRecycle && f.AlbumId == albumId && f.Hash == hash);
            if (same == null)
            {
                same = new PhotoFile
                {
                    UniqueId = State.NewId("p"), FileId = fileId, ThumbFileId = (string)fi["thumbFileId"], LcdFileId = (string)fi["lcdFileId"],
                    VideoThumbId = (string)fi["videoThumbId"], FileName = (string)fi["fileName"] ?? fileId, AlbumId = albumId, Hash = hash,
                    Size = fi.Value<long?>("size") ?? State.Objects[fileId].Length, CreateTime = fi.Value<long?>("createTime") ?? NowMs(),
                    FileType = (string)fi["fileType"], Source = (string)fi["source"] ?? "p7", Expand = fi["expand"] as JObject, Sdsctime = NowMs(),
                };
                Touch(u, same, dev);
                same.CreatedVersion = same.Oversion;
                u.Files[same.UniqueId] = same;
                NoteOperation(u, r, "upload", 1);
                NotifyOthers(u, dev);
            }
            r.Json(new JObject { ["code"] = 0, ["info"] = "success", ["uniqueId"] = same.UniqueId, ["fileName"] = same.FileName, ["sdsctime"] = TimeText(same.Sdsctime), ["fileId"] = same.FileId });
        }

        /// <summary>file.batchupdate: rename, favourite, move to another album, move into the recycle
        /// album (albumId "default-album-3") or back out of it. errCode "301" no file, "302" no album,
        /// "104" name taken in the target album.</summary>
        private void UpdateFiles(Req r, UserData u, JObject body, string dev)
        {
            var ok = new JArray();
            var fail = new JArray();
            foreach (JObject it in (body["fileInfoList"] as JArray ?? new JArray()).OfType<JObject>())
            {
                string id = (string)it["uniqueId"], target = (string)it["albumId"], name = (string)it["fileName"];
                PhotoFile f;
                Album a = null;
                if (!u.Files.TryGetValue(id ?? "", out f) || f.Deleted) { fail.Add(Fail(id, "301", "file not exist")); continue; }
                if (target != null && target != RecycleAlbum && (!u.Albums.TryGetValue(target, out a) || a.Deleted)) { fail.Add(Fail(id, "302", "album not exist")); continue; }
                string dest = target == null || target == RecycleAlbum ? f.AlbumId : target;
                if (name != null && Live(u).Any(x => x != f && !x.InRecycle && x.AlbumId == dest && x.FileName == name)) { fail.Add(Fail(id, "104", "file name exists")); continue; }
                if (name != null) f.FileName = name;
                if (it["favorite"] != null) f.Favorite = (bool)it["favorite"];
                if (it["expand"] is JObject) f.Expand = (JObject)it["expand"];
                if (target == RecycleAlbum) { if (!f.InRecycle) ToRecycle(u, f, dev); else Touch(u, f, dev); }
                else { f.InRecycle = false; f.RecycleTime = 0; f.AlbumId = dest; Touch(u, f, dev); }
                u.Albums.TryGetValue(f.AlbumId, out a);
                ok.Add(new JObject { ["uniqueId"] = f.UniqueId, ["albumId"] = f.InRecycle ? RecycleAlbum : f.AlbumId, ["fileName"] = f.FileName, ["albumName"] = a?.Name, ["lpath"] = a?.Lpath });
            }
            if (ok.Count > 0) { NoteOperation(u, r, "modify", ok.Count); NotifyOthers(u, dev); }
            r.Json(new JObject { ["code"] = BatchCode(ok.Count, fail.Count), ["info"] = "success", ["successList"] = ok, ["failList"] = fail });
        }

        /// <summary>file.batchdelete: deletes for good (from the recycle album, or directly).</summary>
        private void DeleteFiles(Req r, UserData u, JObject body, string dev)
        {
            var ok = new JArray();
            var fail = new JArray();
            foreach (JObject it in (body["deleteFileList"] as JArray ?? new JArray()).OfType<JObject>())
            {
                string id = (string)it["uniqueId"];
                PhotoFile f;
                if (!u.Files.TryGetValue(id ?? "", out f) || f.Deleted || ((string)it["albumId"] == RecycleAlbum && !f.InRecycle)) { fail.Add(Fail(id, "301", "file not exist")); continue; }
                f.Deleted = true;
                f.InRecycle = false;
                Touch(u, f, dev);
                ok.Add(id);
            }
            if (ok.Count > 0) { NoteOperation(u, r, "delete", ok.Count); NotifyOthers(u, dev); }
            r.Json(new JObject { ["code"] = BatchCode(ok.Count, fail.Count), ["info"] = "success", ["successList"] = ok, ["failList"] = fail });
        }

        private void Recycle(Req r, UserData u, string op, JObject body, string dev)
        {
            var ids = op == "deleteAll" ? Live(u).Where(f => f.InRecycle).Select(f => f.UniqueId).ToList()
                : (body["uniqueId"] as JArray ?? new JArray()).Select(x => (string)x).ToList();
            var ok = new JArray();
            var fail = new JArray();
            foreach (string id in ids)
            {
                PhotoFile f;
                if (!u.Files.TryGetValue(id ?? "", out f) || f.Deleted || !f.InRecycle) { fail.Add(Fail(id, "301", "file not in recycle")); continue; }
                if (op == "restore")
                {
                    Album a;
                    if (!u.Albums.TryGetValue(f.AlbumId, out a) || a.Deleted) f.AlbumId = "default-album-1";
                    f.InRecycle = false;
                    f.RecycleTime = 0;
                }
                else f.Deleted = true;
                Touch(u, f, dev);
                Album al;
                u.Albums.TryGetValue(f.AlbumId, out al);
                if (op == "delete") ok.Add(id);
                else ok.Add(new JObject { ["uniqueId"] = id, ["albumId"] = f.AlbumId, ["fileName"] = f.FileName, ["albumName"] = al?.Name, ["lpath"] = al?.Lpath });
            }
            if (ok.Count > 0) { NoteOperation(u, r, "recycle." + op, ok.Count); NotifyOthers(u, dev); }
            r.Json(new JObject { ["code"] = BatchCode(ok.Count, fail.Count), ["info"] = "success", ["successList"] = ok, ["failList"] = fail });
        }

        /// <summary>
        /// file.querychange: changes after latestVersion, ordered by version; the cursor is the
        /// version of the last file sent. General query (no albumIds): files in albums, otype "0"
        /// new since then / "1" changed, and "2" for files deleted without passing the recycle bin.
        /// Recycle query (albumIds ["default-album-3"]): otype "1" now in the bin, "2" deleted from it.
        /// </summary>
        private void QueryChange(Req r, UserData u, JObject body)
        {
            long since = body.Value<long?>("latestVersion") ?? 0, after = since;
            string cursor = (string)body["cursor"];
            if (!string.IsNullOrEmpty(cursor) && !long.TryParse(cursor, out after)) { Code(r, 37, "cursor invalid"); return; }
            bool recy = Albums(body) != null && Albums(body).Contains(RecycleAlbum);
            var changed = u.Files.Values.Where(f => f.Oversion > Math.Max(since, after) && (recy
                    ? f.InRecycle || (f.Deleted && f.WasInRecycle)
                    : (!f.Deleted && !f.InRecycle) || (f.Deleted && !f.WasInRecycle)))
                .OrderBy(f => f.Oversion).ToList();
            int limit = Math.Max(1, body.Value<int?>("limit") ?? 500);
            var page = changed.Take(limit).ToList();
            r.Json(new JObject
            {
                ["code"] = 0, ["info"] = "success", ["total"] = changed.Count,
                ["cursor"] = changed.Count > limit ? page.Last().Oversion.ToString() : null,
                ["fileList"] = new JArray(page.Select(f => FileJson(u, f, f.Deleted ? "2" : recy ? "1" : f.CreatedVersion > since ? "0" : "1", false))),
            });
        }

        /// <summary>PUT /photo/upload/{objectId} stores bytes; GET /photo/objects/{objectId}[/{fileName}] serves them.</summary>
        private void PhotoObject(Req r)
        {
            if (r.Path.StartsWith("/photo/upload/") && (r.Method == "PUT" || r.Method == "POST"))
            {
                string id = r.Path.Substring("/photo/upload/".Length);
                State.Objects[id] = r.Body;
                r.Json(new JObject { ["objectId"] = id, ["size"] = r.Body.Length, ["md5"] = Md5Hex(r.Body) });
                return;
            }
            byte[] data;
            if (r.Path.StartsWith("/photo/objects/") && State.Objects.TryGetValue(r.Path.Substring("/photo/objects/".Length).Split('/')[0], out data)) SendRange(r, data, "application/octet-stream");
            else r.Status(404);
        }

        #endregion
    }
}
