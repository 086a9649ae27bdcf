/*
 * Keeps all local settings in one dictionary keyed by ConfigEntityType and stores it in a single
 * file: the dictionary is written as JSON, then passed through SecurityHelper.Protect. Load reads
 * and decrypts the file once, on first access. After that, every read and update works on the
 * cached dictionary, and each update rewrites the whole file through Save. A shared lock guards
 * the cache, and GetInstance returns the one process-wide instance. Updating MainPort also copies
 * the port into the ini file that the sync process reads.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 本地加密配置管理：各类配置按ConfigEntityType存于一个文件，整体以DPAPI加密
    /// </summary>
    public class ConfigEntityManager
    {
        #region private members

        /// <summary>
        /// The type each stored entry is read back as; entries not listed are text.
        /// </summary>
        private static readonly Dictionary<ConfigEntityType, Type> EntryTypes = new Dictionary<ConfigEntityType, Type>
        {
            { ConfigEntityType.AutoLogin, typeof(byte[]) },
            { ConfigEntityType.PcUserSecretKey, typeof(Dictionary<string, byte[]>) },
            { ConfigEntityType.CacheInfo, typeof(Dictionary<string, string>) },
            { ConfigEntityType.MainPort, typeof(int) },
        };

        private static readonly ConfigEntityManager _instance = new ConfigEntityManager();

        private readonly object _locker = new object();

        private readonly string _filePath = FileHelper.UserLocalPath + "ConfigFile";

        /// <summary>
        /// Null until the first Load. After that it stays the live cache, even when the file was
        /// missing or could not be read.
        /// </summary>
        private Dictionary<ConfigEntityType, object> _entries;

        #endregion

        public static ConfigEntityManager GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// 配置文件是否存在
        /// </summary>
        public bool IsFileExist
        {
            get { return File.Exists(_filePath); }
        }

        /// <summary>
        /// 读取配置，没有时为null
        /// </summary>
        public object GetConfigContentByType(ConfigEntityType type)
        {
            lock (_locker)
            {
                // Values reloaded from the file come back typed as EntryTypes says: MainPort as
                // int, CacheInfo as Dictionary<string,string>, and any type not listed as string.
                // Values set by UpdateConfigContent in this session come back as the object the
                // caller passed.
                return Load().TryGetValue(type, out object value) ? value : null;
            }
        }

        /// <summary>
        /// 更新配置并保存；MainPort同时写入同步盘进程读取的配置文件
        /// </summary>
        public void UpdateConfigContent(ConfigEntityType type, object content)
        {
            lock (_locker)
            {
                Load()[type] = content;
                Save();
            }
            // The ini write runs after the lock is released and stores content's ToString, so a
            // port of 30000 is written as "30000".
            if (type == ConfigEntityType.MainPort)
            {
                new IniFileHelper(FileHelper.SettingSyncPath).IniWriteValue("SyncSetting", "MainPort", content?.ToString());
            }
        }

        /// <summary>
        /// 保存用户的缓存目录
        /// </summary>
        public void SaveCacheDir(string userId, string cacheDir)
        {
            lock (_locker)
            {
                // Already inside _locker; the nested calls take the same lock again, which Monitor
                // allows on the same thread, so no other caller can change the map between this
                // read and the update.
                var cacheInfo = GetConfigContentByType(ConfigEntityType.CacheInfo) as Dictionary<string, string> ?? new Dictionary<string, string>();
                // A null userId is stored under the key "".
                cacheInfo[userId ?? ""] = cacheDir;
                UpdateConfigContent(ConfigEntityType.CacheInfo, cacheInfo);
            }
        }

        #region private methods

        private Dictionary<ConfigEntityType, object> Load()
        {
            if (_entries != null)
            {
                return _entries;
            }
            _entries = new Dictionary<ConfigEntityType, object>();
            if (!IsFileExist)
            {
                return _entries;
            }
            try
            {
                byte[] plain = SecurityHelper.Unprotect(File.ReadAllBytes(_filePath));
                var stored = JsonConvert.DeserializeObject<Dictionary<int, JToken>>(Encoding.UTF8.GetString(plain));
                foreach (var item in stored)
                {
                    var type = (ConfigEntityType)item.Key;
                    // Keys were written as the enum's int values. Each JToken is converted to the
                    // type listed in EntryTypes, or to string when the type is not listed.
                    _entries[type] = item.Value.ToObject(EntryTypes.TryGetValue(type, out Type valueType) ? valueType : typeof(string));
                }
            }
            catch (Exception ex)
            {
                // A read or decrypt failure is only logged. Entries converted before the failure
                // stay in the cache, and the file is not read again while the process runs.
                LogHelper.WriteErrorLog("[ConfigEntityManager.Load]" + ex.Message);
            }
            return _entries;
        }

        private void Save()
        {
            var stored = new Dictionary<int, object>();
            foreach (var item in _entries)
            {
                stored[(int)item.Key] = item.Value;
            }
            // Creates the local data folder if it is missing, so the first save succeeds.
            Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
            File.WriteAllBytes(_filePath, SecurityHelper.Protect(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(stored))));
        }

        #endregion
    }
}
