// Stand-in replacement of the cloud services (CloudServer) for running and testing the client:
// the state the server keeps in memory and answers from. Every access holds CloudState.Sync.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    /// <summary>
    /// All data of the stand-in cloud. Lock <see cref="Sync"/> around any read or write.
    /// </summary>
    public class CloudState
    {
        public readonly object Sync = new object();

        public readonly Dictionary<string, UserData> Users = new Dictionary<string, UserData>();
        public readonly Dictionary<string, TokenInfo> AccessTokens = new Dictionary<string, TokenInfo>();
        public readonly Dictionary<string, TokenInfo> RefreshTokens = new Dictionary<string, TokenInfo>();

        /// <summary>Sign-in codes remoteLogin issued and the code exchange has not taken yet: code -> user id.</summary>
        public readonly Dictionary<string, string> AuthCodes = new Dictionary<string, string>();

        /// <summary>Uploaded objects (cloud photo files, drive slices), by object id.</summary>
        public readonly Dictionary<string, byte[]> Objects = new Dictionary<string, byte[]>();

        /// <summary>Push tokens by token.</summary>
        public readonly Dictionary<string, PushToken> PushTokens = new Dictionary<string, PushToken>();
        public readonly List<PushRecord> PushLog = new List<PushRecord>();
        public readonly List<string> StoppedChannels = new List<string>();

        /// <summary>Operation, maintenance (BI) and portal logs, inflated.</summary>
        public readonly List<StoredLog> Logs = new List<StoredLog>();

        public readonly List<JObject> Feedback = new List<JObject>();
        public readonly Dictionary<string, byte[]> FeedbackAttachments = new Dictionary<string, byte[]>();
        public readonly Dictionary<string, FeedbackUpload> FeedbackUploads = new Dictionary<string, FeedbackUpload>();
        public readonly HashSet<string> FeedbackTokens = new HashSet<string>();

        /// <summary>OM configs (configserver), by key.</summary>
        public readonly Dictionary<string, ConfigEntry> Configs = new Dictionary<string, ConfigEntry>();

        /// <summary>Published client packages, by "version/name".</summary>
        public readonly Dictionary<string, byte[]> Packages = new Dictionary<string, byte[]>();

        /// <summary>NSP (vfs) files, by path.</summary>
        public readonly Dictionary<string, byte[]> NspFiles = new Dictionary<string, byte[]>();

        /// <summary>Portal properties (/pcclient/getproperties), merged over the client's defaults.</summary>
        public JObject Properties = new JObject { ["RetryCount"] = 3, ["RefreshATTime"] = 50 };

        /// <summary>Latest version of each agreement type; unknown types are at 1.</summary>
        public readonly Dictionary<string, long> AgreementVersions = new Dictionary<string, long>();

        private long _counter = DateTime.UtcNow.Ticks % 100000000;

        /// <summary>A new unique id with the given prefix.</summary>
        public string NewId(string prefix)
        {
            _counter++;
            return prefix + _counter.ToString("x") + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>The user, created on first use with the system albums every account has.</summary>
        public UserData User(string uid)
        {
            UserData u;
            if (!Users.TryGetValue(uid, out u))
            {
                u = new UserData { Id = uid };
                long now = Server.NowMs();
                u.Albums["default-album-1"] = new Album { Id = "default-album-1", Name = "Camera", Lpath = "/DCIM/Camera", Type = "0", CreateTime = now };
                u.Albums["default-album-2"] = new Album { Id = "default-album-2", Name = "Screenshots", Lpath = "/Pictures/Screenshots", Type = "0", CreateTime = now };
                u.Albums["default-album-3"] = new Album { Id = "default-album-3", Name = "Recycle", Lpath = "/Recycle", Type = "4", CreateTime = now };
                Users[uid] = u;
            }
            return u;
        }
    }

    public class TokenInfo
    {
        public string UserId;
        public DateTime Expires;
    }

    public class UserData
    {
        public string Id;
        /// <summary>The sign-in page's password (the user id is the user name); null: no page sign-in.</summary>
        public string Password;
        public string RegPlace = "CN";
        public string UserStatus = "0";
        public string ClientLogReport = "true";
        public long QuotaTotal = 5L * 1024 * 1024 * 1024;
        public bool DataMigrating;

        /// <summary>Registered devices by device id (x-hw-device-id).</summary>
        public readonly Dictionary<string, Device> Devices = new Dictionary<string, Device>();
        public readonly Dictionary<string, string> Switches = new Dictionary<string, string>();

        // cloud photo
        public readonly Dictionary<string, Album> Albums = new Dictionary<string, Album>();
        public readonly Dictionary<string, PhotoFile> Files = new Dictionary<string, PhotoFile>();
        public long AlbumListVersion = 1;
        public long LatestVersion = 1;
        public string ClearVersion = "0";
        public string LockToken;
        public string LockDevice;
        public DateTime LockExpires;

        // drive
        public readonly Dictionary<string, DriveFile> DriveFiles = new Dictionary<string, DriveFile>();
        public readonly Dictionary<string, UploadSession> UploadSessions = new Dictionary<string, UploadSession>();
        public byte[] SyncKey1;
        public byte[] SyncKey3;
        public string SyncKey1Uuid;
        public string SyncKey3Uuid;

        public readonly List<string[]> Contacts = new List<string[]>();
        /// <summary>Signed agreements: type -> version.</summary>
        public readonly Dictionary<string, long> Agreements = new Dictionary<string, long>();
        public readonly Dictionary<string, JObject> PortalTasks = new Dictionary<string, JObject>();

        /// <summary>Phone backups (CBS): one BackupRecord JSON each (device, size, endTime, appIdInfos).</summary>
        public readonly List<JObject> Backups = new List<JObject>();
        /// <summary>Backed-up item counts (CBS): device id -> type (sms, calllog) -> count.</summary>
        public readonly Dictionary<string, Dictionary<string, int>> BackupCounts = new Dictionary<string, Dictionary<string, int>>();
        /// <summary>PIMDS statistics: statistic (the path's last part, e.g. Browser) -> source -> count.</summary>
        public readonly Dictionary<string, Dictionary<string, int>> PimCounts = new Dictionary<string, Dictionary<string, int>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Cloud photo status (querydisabledstatus): 0 in use, else disabled at DisableTime, data deleted at DeleteTime (ms).</summary>
        public int AlbumStatus;
        public long AlbumDisableTime, AlbumDeleteTime;
    }

    public class Device
    {
        public string DeviceId;
        public string Terminal;
        public string AliasName;
        public string PushToken;
        public int HistoryDeviceType;
        public string HistoryDeviceId;
        public long RegisterTime;
        public long LastOpTime;
        public string LastOpType;
        public int LastOpCount;
    }

    public class Album
    {
        public string Id, Name, Lpath, Type = "3", Source = "PC";
        public long CreateTime;
        public long Version;
        public bool Deleted;
        public JObject Expand;
    }

    public class PhotoFile
    {
        public string UniqueId, FileId, ThumbFileId, LcdFileId, VideoThumbId, FileName, AlbumId, Hash, FileType, Source, DeviceId;
        public long Size, CreateTime, Sdsctime, Sdsmtime, RecycleTime;
        public long Oversion, CreatedVersion;
        public bool Favorite, InRecycle, Deleted, WasInRecycle;
        public JObject Expand;
    }

    public class DriveFile
    {
        public string Id, FileName, MimeType, ParentFolder, Sha256, Md5, BucketId, TimeStamp;
        public long Size, SliceSize;
        public bool IsFolder;
        public long Created;
        public List<string> ObjectKeys = new List<string>();
        public List<string> SyncKeys = new List<string>();
        public JArray EncFekList = new JArray();
    }

    public class UploadSession
    {
        public string Version, Sha256, ParentFolder;
        public long FileSize, SliceSize;
        /// <summary>objectId -> [synckey, time, length]</summary>
        public readonly Dictionary<string, string[]> Items = new Dictionary<string, string[]>();
        public readonly List<string> Order = new List<string>();
        /// <summary>objectId -> expected [md5, sha256] announced by obsAddress</summary>
        public readonly Dictionary<string, string[]> Expected = new Dictionary<string, string[]>();
        public readonly HashSet<string> Completed = new HashSet<string>();
    }

    public class PushToken
    {
        public string Token, DeviceId, UserId;
        public long Created;
    }

    public class PushRecord
    {
        public string MsgId, Token, Cmd, Content;
        public bool Delivered, Acked;
        public int AckResult = -1;
    }

    public class StoredLog
    {
        /// <summary>hmshioperqrt, hmshimaintqrt or pushlog.</summary>
        public string Service;
        public string RequestId;
        public string Json;
        public DateTime Time = DateTime.Now;
    }

    public class FeedbackUpload
    {
        public string Flag, FileName, Sha256;
        public long Size;
        public byte[] Data;
        public bool Confirmed;
    }

    public class ConfigEntry
    {
        public string Key;
        public long Version;
        public string Json;
    }
}
