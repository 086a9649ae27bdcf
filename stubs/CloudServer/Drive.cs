// Stand-in replacement of the cloud services (CloudServer) for running and testing the client:
// the drive (sync disk) service: user sync keys, sliced upload (uploadStart, obsAddress, PUT to
// the object address, uploadComplete, files/createComplete), folders, listing, file info,
// download address and Range download, about, channel stop. Errors are HTTP status codes with
// {"error":{"errorDetail":[{"reason":...}]}} bodies, as CloudDriveUpload reads them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace CloudServer
{
    public partial class Server
    {
        /// <summary>Slice size uploadStart hands out (bytes of plain file per slice).</summary>
        public long DriveSliceSize = 4 * 1024 * 1024;

        /// <summary>
        /// The P-256 key pair of the temporary-key exchange: the client wraps its random AES key
        /// for this public key (TempAesKey's GetTempAesKey), and the user keys go back AES-GCM
        /// encrypted with that random key.
        /// </summary>
        private static readonly AsymmetricCipherKeyPair DriveKeyPair = NewDriveKeyPair();

        private static readonly string DrivePublicKey = Convert.ToBase64String(((ECPublicKeyParameters)DriveKeyPair.Public).Q.GetEncoded(false));

        private static AsymmetricCipherKeyPair NewDriveKeyPair()
        {
            X9ECParameters curve = ECNamedCurveTable.GetByName("secp256r1");
            var generator = new ECKeyPairGenerator();
            generator.Init(new ECKeyGenerationParameters(new ECDomainParameters(curve.Curve, curve.G, curve.N, curve.H), new SecureRandom()));
            return generator.GenerateKeyPair();
        }

        /// <summary>
        /// The client's random AES key from tempKey = hex(ephemeral point (65) || IV || wrapped key
        /// || tag), or null when it does not open.
        /// </summary>
        private static byte[] OpenTempKey(string tempKey)
        {
            try
            {
                byte[] data = Enumerable.Range(0, tempKey.Length / 2).Select(i => Convert.ToByte(tempKey.Substring(i * 2, 2), 16)).ToArray();
                var priv = (ECPrivateKeyParameters)DriveKeyPair.Private;
                var ephemeral = new ECPublicKeyParameters(priv.Parameters.Curve.DecodePoint(data.Take(65).ToArray()), priv.Parameters);
                return NativeStubs.TempAesKey.Decrypt(NativeStubs.TempAesKey.DeriveKek(priv, ephemeral), data.Skip(65).ToArray());
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>While set, createComplete answers 403 DATA_MIGRATING and about reports V1.0.</summary>
        public void SetDataMigrating(string uid, bool migrating)
        {
            lock (State.Sync) State.User(uid).DataMigrating = migrating;
        }

        private static byte[] RandomBytes(int n)
        {
            var b = new byte[n];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(b);
            return b;
        }

        private static string Hex(byte[] b) { return BitConverter.ToString(b).Replace("-", "").ToLowerInvariant(); }

        private static void DriveError(Req r, int status, string reason)
        {
            r.Json(new JObject
            {
                ["error"] = new JObject { ["code"] = status, ["message"] = reason, ["errorDetail"] = new JArray(new JObject { ["reason"] = reason, ["message"] = reason }) },
            }, status);
        }

        private void Drive(Req r)
        {
            string p = r.Path;
            if (p.StartsWith("/drive/obs/")) { Obs(r, p.Substring("/drive/obs/".Length)); return; }
            bool bad;
            var u = Who(r, out bad);
            if (bad) { DriveError(r, 401, "AUTH_FAILED"); return; }
            if (p == "/common/v1/keys/publicKey") { r.Json(new JObject { ["publicKey"] = DrivePublicKey, ["version"] = "1" }); return; }
            if (p == "/common/v1/keys")
            {
                byte[] tempKey = OpenTempKey(r.Param("tempKey") ?? "");
                if (tempKey == null) { DriveError(r, 400, "PARAM_INVALID"); return; }
                if (u.SyncKey1 == null)
                {
                    u.SyncKey1 = RandomBytes(16);
                    u.SyncKey3 = RandomBytes(32);
                    u.SyncKey1Uuid = Guid.NewGuid().ToString();
                    u.SyncKey3Uuid = Guid.NewGuid().ToString();
                }
                // the keys travel as their hex text, AES-GCM encrypted with the client's random key
                Func<byte[], string> wrap = k => Convert.ToBase64String(NativeStubs.TempAesKey.Encrypt(tempKey, Encoding.ASCII.GetBytes(Hex(k))));
                r.Json(new JObject
                {
                    ["keys"] = new JArray(
                        new JObject { ["encryptedKey"] = wrap(u.SyncKey1), ["keyType"] = 1, ["keyUuid"] = u.SyncKey1Uuid },
                        new JObject { ["encryptedKey"] = wrap(u.SyncKey3), ["keyType"] = 3, ["keyUuid"] = u.SyncKey3Uuid }),
                });
                return;
            }
            if (p == "/drive/v1/objects/uploadStart") { UploadStart(r, u); return; }
            var m = Regex.Match(p, "^/drive/v1/objects/([^/]+)/(obsAddress|uploadComplete)$");
            if (m.Success) { ObjectStep(r, u, m.Groups[1].Value, m.Groups[2].Value); return; }
            if (p == "/drive/v1/files/createComplete") { CreateComplete(r, u); return; }
            if (p == "/drive/v1/files" && r.Method == "POST") { CreateFolder(r, u); return; }
            if (p == "/drive/v1/files") { ListFiles(r, u); return; }
            m = Regex.Match(p, "^/drive/v1/files/([^/]+)(/downloadAddress|/content)?$");
            DriveFile f;
            if (m.Success)
            {
                if (!u.DriveFiles.TryGetValue(m.Groups[1].Value, out f)) { DriveError(r, 404, "FILE_NOT_FOUND"); return; }
                if (m.Groups[2].Value == "/content") SendRange(r, Content(f), f.MimeType ?? "application/octet-stream");
                else if (m.Groups[2].Value == "/downloadAddress") DownloadAddress(r, f);
                else r.Json(new JObject
                {
                    ["id"] = f.Id, ["fileName"] = f.FileName, ["size"] = f.Size, ["md5"] = f.Md5, ["sha256"] = f.Sha256, ["mimeType"] = f.MimeType,
                    ["parentFolder"] = new JArray(f.ParentFolder), ["category"] = "drive#file",
                });
                return;
            }
            if (p == "/drive/v1/about")
            {
                r.Json(new JObject
                {
                    ["category"] = "drive#about", ["dataVersion"] = u.DataMigrating ? "V1.0" : "V2.0", ["needUpdate"] = false, ["domain"] = "127.0.0.1",
                    ["maxFileUploadSize"] = "53687091200", ["maxThumbnailSize"] = 10485760, ["folderLevel"] = 20,
                    ["storageQuota"] = new JObject { ["userCapacity"] = u.QuotaTotal.ToString(), ["usedSpaceCapacity"] = DriveUsed(u).ToString() },
                    ["user"] = new JObject { ["userId"] = u.Id, ["displayName"] = "User " + u.Id, ["me"] = true, ["permissionId"] = u.Id, ["category"] = "drive#user" },
                });
                return;
            }
            if (p == "/drive/v1/channels/stop")
            {
                string id = r.Param("id");
                if (string.IsNullOrEmpty(id)) { DriveError(r, 400, "PARAM_INVALID"); return; }
                State.StoppedChannels.Add(id);
                r.Status(204);
            }
        }

        private void UploadStart(Req r, UserData u)
        {
            var b = r.Obj;
            long size = b.Value<long?>("fileSize") ?? -1;
            string sha = (string)b["fileSha256"] ?? (string)b["fileHash"];
            if (size < 0 || string.IsNullOrEmpty(sha)) { DriveError(r, 400, "PARAM_INVALID"); return; }
            var s = new UploadSession { Version = State.NewId("v"), Sha256 = sha, FileSize = size, ParentFolder = (string)b["parentFolder"], SliceSize = DriveSliceSize };
            u.UploadSessions[s.Version] = s;
            var existing = u.DriveFiles.Values.FirstOrDefault(f => !f.IsFolder && f.Sha256 == sha && f.Size == size);
            var res = new JObject { ["version"] = s.Version, ["recordCursor"] = r.Param("recordCursor") ?? "", ["sliceSize"] = existing != null ? existing.SliceSize : s.SliceSize };
            if (existing != null)
            {
                res["uploadType"] = "exist";
                res["items"] = null;
                r.Json(res);
                return;
            }
            var items = new JArray();
            long count = Math.Max(1, (size + s.SliceSize - 1) / s.SliceSize);
            for (long i = 0; i < count; i++)
            {
                string id = State.NewId("o"), key = Hex(RandomBytes(16)), time = NowMs().ToString();
                long len = Math.Min(s.SliceSize, size - i * s.SliceSize);
                s.Items[id] = new[] { key, time, len.ToString() };
                s.Order.Add(id);
                items.Add(new JObject { ["objectId"] = id, ["length"] = len, ["synckey"] = key, ["time"] = time });
            }
            res["uploadType"] = "client";
            res["items"] = items;
            r.Json(res);
        }

        private UploadSession SessionOf(UserData u, string objectId)
        {
            return u.UploadSessions.Values.FirstOrDefault(s => s.Items.ContainsKey(objectId));
        }

        /// <summary>obsAddress (upload: announces md5/sha256 of the slice and checks its syncKey;
        /// download: the address of a stored slice) and uploadComplete.</summary>
        private void ObjectStep(Req r, UserData u, string objectId, string step)
        {
            var s = SessionOf(u, objectId);
            if (step == "obsAddress" && r.Param("loadType") == "download")
            {
                if (!State.Objects.ContainsKey(objectId) || !u.DriveFiles.Values.Any(f => f.ObjectKeys.Contains(objectId))) { DriveError(r, 404, "OBJECT_NOT_FOUND"); return; }
                r.Json(new JObject { ["url"] = BaseUrl + "/drive/obs/" + objectId, ["headers"] = new JObject { ["Content-Type"] = "application/octet-stream" } });
                return;
            }
            if (s == null) { DriveError(r, 400, "PARAM_INVALID"); return; }
            if (step == "obsAddress")
            {
                if (r.Param("syncKey") != s.Items[objectId][0]) { DriveError(r, 400, "PARAM_INVALID"); return; }
                s.Expected[objectId] = new[] { r.Param("contentMd5"), r.Param("contentSha256") };
                r.Json(new JObject
                {
                    ["url"] = BaseUrl + "/drive/obs/" + objectId, ["objectBucketId"] = "bucket-" + u.Id,
                    ["headers"] = new JObject { ["Content-Type"] = "application/octet-stream" },
                });
                return;
            }
            if (!State.Objects.ContainsKey(objectId)) { DriveError(r, 400, "PARAM_INVALID"); return; }
            s.Completed.Add(objectId);
            r.Json(new JObject { ["objectId"] = objectId, ["objectBucketId"] = "bucket-" + u.Id, ["status"] = "complete" });
        }

        /// <summary>PUT of a slice to its object address (checked against the announced hashes) and GET of it.</summary>
        private void Obs(Req r, string objectId)
        {
            if (r.Method == "PUT" || r.Method == "POST")
            {
                var owner = State.Users.Values.Select(u => SessionOf(u, objectId)).FirstOrDefault(x => x != null);
                string[] expect;
                if (owner == null || !owner.Expected.TryGetValue(objectId, out expect)) { DriveError(r, 400, "PARAM_INVALID"); return; }
                if (!HashMatches(expect[0], Md5Hex(r.Body), r.Body, MD5.Create()) || !HashMatches(expect[1], Sha256Hex(r.Body), r.Body, SHA256.Create()))
                {
                    DriveError(r, 400, "CONTENT_HASH_MISMATCH");
                    return;
                }
                State.Objects[objectId] = r.Body;
                r.Status(200);
                return;
            }
            byte[] data;
            if (State.Objects.TryGetValue(objectId, out data)) SendRange(r, data, "application/octet-stream");
            else r.Status(404);
        }

        private static bool HashMatches(string announced, string hex, byte[] data, HashAlgorithm alg)
        {
            using (alg)
                return string.IsNullOrEmpty(announced) || string.Equals(announced, hex, StringComparison.OrdinalIgnoreCase)
                    || announced == Convert.ToBase64String(alg.ComputeHash(data));
        }

        private bool NameTaken(UserData u, string parent, string name)
        {
            return u.DriveFiles.Values.Any(f => f.ParentFolder == parent && f.FileName == name);
        }

        private void CreateComplete(Req r, UserData u)
        {
            var b = r.Obj;
            string parent = (b["parentFolder"] as JArray)?.Select(x => (string)x).FirstOrDefault();
            string name = (string)b["fileName"], sha = (string)b["sha256"];
            if (string.IsNullOrEmpty(name)) { DriveError(r, 400, "PARAM_INVALID"); return; }
            if (u.DataMigrating) { DriveError(r, 403, "DATA_MIGRATING"); return; }
            if (NameTaken(u, parent, name)) { DriveError(r, 403, "SAME_FILENAME_NOT_ALLOWED"); return; }
            var info = (b["objectInfoList"] as JArray)?.OfType<JObject>().FirstOrDefault();
            var keys = (info?["objectKeys"] as JArray)?.Select(x => (string)x).ToList() ?? new List<string>();
            var f = new DriveFile
            {
                Id = State.NewId("f"), FileName = name, MimeType = (string)b["mimeType"] ?? "application/octet-stream", ParentFolder = parent,
                Sha256 = sha, Md5 = (string)b["md5"] ?? sha, Size = b.Value<long?>("size") ?? b.Value<long?>("fileSize") ?? 0, Created = NowMs(),
                EncFekList = b["encFekList"] as JArray ?? new JArray(), TimeStamp = NowMs().ToString(),
            };
            var existing = u.DriveFiles.Values.FirstOrDefault(x => !x.IsFolder && x.Sha256 == sha && x.Size == f.Size);
            if (keys.Count == 0 && existing != null)
            {
                f.ObjectKeys.AddRange(existing.ObjectKeys);
                f.SyncKeys.AddRange(existing.SyncKeys);
                f.SliceSize = existing.SliceSize;
                f.BucketId = existing.BucketId;
            }
            else
            {
                var s = keys.Count > 0 ? SessionOf(u, keys[0]) : null;
                if (s == null || keys.Count != s.Order.Count || keys.Any(k => !s.Completed.Contains(k))) { DriveError(r, 400, "PARAM_INVALID"); return; }
                f.ObjectKeys.AddRange(keys);
                f.SyncKeys.AddRange(keys.Select(k => s.Items[k][0]));
                f.SliceSize = s.SliceSize;
                f.BucketId = (string)info["objectBucketId"] ?? "bucket-" + u.Id;
                u.UploadSessions.Remove(s.Version);
            }
            u.DriveFiles[f.Id] = f;
            NoteOperation(u, r, "drive.upload", 1);
            r.Json(new JObject
            {
                ["id"] = f.Id, ["fileName"] = f.FileName, ["category"] = "drive#file", ["mimeType"] = f.MimeType,
                ["parentFolder"] = new JArray(parent), ["contentVersion"] = f.TimeStamp,
            });
        }

        private void CreateFolder(Req r, UserData u)
        {
            var b = r.Obj;
            string parent = (b["parentFolder"] as JArray)?.Select(x => (string)x).FirstOrDefault();
            string name = (string)b["fileName"];
            if (string.IsNullOrEmpty(name)) { DriveError(r, 400, "PARAM_INVALID"); return; }
            if (u.DataMigrating) { DriveError(r, 403, "DATA_MIGRATING"); return; }
            if (NameTaken(u, parent, name)) { DriveError(r, 403, "SAME_FILENAME_NOT_ALLOWED"); return; }
            var f = new DriveFile { Id = State.NewId("d"), FileName = name, MimeType = (string)b["mimeType"], ParentFolder = parent, IsFolder = true, Created = NowMs() };
            u.DriveFiles[f.Id] = f;
            r.Json(new JObject { ["id"] = f.Id, ["fileName"] = name, ["mimeType"] = f.MimeType, ["category"] = "drive#file", ["parentFolder"] = new JArray(parent) });
        }

        private void ListFiles(Req r, UserData u)
        {
            var m = Regex.Match(r.Param("queryParam") ?? "", "'([^']*)'\\s+in\\s+parentFolder");
            var list = u.DriveFiles.Values.Where(f => !m.Success || f.ParentFolder == m.Groups[1].Value).OrderBy(f => f.Created).ThenBy(f => f.Id).ToList();
            int start;
            int.TryParse(r.Param("cursor"), out start);
            const int page = 100;
            r.Json(new JObject
            {
                ["category"] = "drive#fileList", ["nextCursor"] = start + page < list.Count ? (start + page).ToString() : null,
                ["files"] = new JArray(list.Skip(start).Take(page).Select(f => new JObject { ["fileName"] = f.FileName, ["id"] = f.Id, ["mimeType"] = f.MimeType, ["category"] = "drive#file" })),
            });
        }

        private void DownloadAddress(Req r, DriveFile f)
        {
            r.Json(new JObject
            {
                ["sha256"] = f.Sha256, ["downloadURL"] = BaseUrl + "/drive/v1/files/" + f.Id + "/content", ["encFekList"] = f.EncFekList,
                ["smallThumbnailDownloadLink"] = "", ["thumbnailDownloadLink"] = "", ["recordCursor"] = "",
                ["objectInfoList"] = new JArray(new JObject
                {
                    ["attributes"] = new JArray(new JObject { ["name"] = "length", ["length"] = f.Size }), ["objectBucketId"] = f.BucketId,
                    ["objectKeys"] = new JArray(f.ObjectKeys), ["synckeys"] = new JArray(f.SyncKeys), ["sliceSize"] = f.SliceSize, ["timeStamp"] = f.TimeStamp,
                }),
            });
        }

        /// <summary>The stored bytes of a drive file: its slices as uploaded, one after another.</summary>
        private byte[] Content(DriveFile f)
        {
            return f.ObjectKeys.SelectMany(k => State.Objects.ContainsKey(k) ? State.Objects[k] : new byte[0]).ToArray();
        }
    }
}
