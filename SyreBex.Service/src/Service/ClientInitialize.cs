/*
 * Prepares a signed-in user's local client state: it writes default values into the settings INI
 * files, loads them into ShareData, gets or creates the SQLite database password, creates the
 * local tables, and merges stored user properties with defaults by reflection. UserInitialize runs
 * CreateTables, which calls checkUserSecretkey first, and then InitializeUserProperties.
 * InitializeUserProperties reads the UserProperties rows and passes them to SetModel, which fills
 * ShareData.UserPropertiesShow and ShareData.OtherUserProperties, inserts missing keys, resets
 * thread counts that are out of range, reloads the INI settings and starts the log services. All
 * shared state is static, in ShareData, HttpsHeader and the singleton. SetClientEncryptDeviceInfo
 * runs separately: it fetches a public key and a domain whitelist, then stores an RSA-encrypted
 * device description for later request headers.
 */
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Service.OperationLog;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using System.Web.Security;
using System.Xml;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
using SyreBex.Common;
using System.IO;

namespace SyreBex.Service
{
    /// <summary>
    /// Singleton whose methods work only on static state (ShareData, INI files, the SQLite
    /// database), so the one instance carries no data of its own.
    /// </summary>
    public class ClientInitialize
    {
        /// <summary>
        /// Backing field for Instance; it stays null until the getter is first read.
        /// </summary>
        private static ClientInitialize _checkManager;
        /// <summary>
        /// 客户端单例对象
        /// </summary>
        public static ClientInitialize Instance
        {
            get
            {
                // The first read creates the instance, and every later read returns that same
                // object.
                if (_checkManager == null)
                {
                    _checkManager = new ClientInitialize();
                }
                return _checkManager;
            }
        }
        public static string baseUri;
        #region 配置文件
        /// <summary>
        /// 创建配置文件客户端
        /// </summary>
        /// <param name="version"></param>
        public void CreateOrUpdateSettingFile(string version)
        {
            // Failures are only logged, so a caller cannot tell whether the settings file was
            // written.
            try
            {
                // Passes the caller's version so WriteIniData can either seed a new Setting
                // section or update the stored Version.
                WriteIniData(FileHelper.SettingPath, version);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[CreateOrUpdateSettingFile]error:" + ex.Message);
            }
        }
        /// <summary>
        /// 创建同步设置文件
        /// </summary>
        public void CreateOrUpdateSyncSettingFile()
        {
            try
            {
                // Like CreateOrUpdateSettingFile, this swallows and logs any exception, including
                // one from a ShareData value that was not set yet.
                WriteSyncIniData(FileHelper.SettingSyncPath);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[CreateOrUpdateSettingFile]error,WriteSyncIniData:" + ex.Message);
            }
        }

        /// <summary>
        /// 设置文件默认值
        /// </summary>
        /// <param name="path"></param>
        private void WriteSyncIniData(string path)
        {
            // The helper is bound to the sync settings path given by the caller, and each later
            // read or write goes to that file.
            var iniFileHelper = new IniFileHelper(path);
            // Reading the section with a null key is treated as a test for whether the section
            // exists; an empty result is traced as a new install, and the defaults below are
            // applied either way.
            if (string.IsNullOrEmpty(iniFileHelper.IniReadValue("SyncSetting", null)))
            {
                LogHelper.WriteTraceLog(ModuleType.客户端安装,UpLogType.新安装,GetType().Name, "WriteSyncIniData");
            }
            // Both port lookups run on every call, even when the keys already exist, because the
            // arguments are evaluated before IniCheckOrAddValue is entered.
            iniFileHelper.IniCheckOrAddValue("SyncSetting", "MainPort", GetAvailablePortHelper.GetFirstAvailablePort().ToString());
            iniFileHelper.IniCheckOrAddValue("SyncSetting", "SyncPort", GetAvailablePortHelper.GetNextAvailablePort().ToString());
            iniFileHelper.IniCheckOrAddValue("SyncSetting", "ServerUrl", InterfaceDescription.SyncServerUrl);
            iniFileHelper.IniCheckOrAddValue("SyncSetting", "FamilyShareUrl", InterfaceDescription.FamilyShareUrl);
            // ShareData.MacAddressEncrypt and ShareData.UserPropertiesShow must already be set, or
            // the stored values reflect whatever they hold; a null UserPropertiesShow throws here
            // and is caught by CreateOrUpdateSyncSettingFile.
            iniFileHelper.IniCheckOrAddValue("SyncSetting", "MacAddressEncrypt", ShareData.MacAddressEncrypt);
            iniFileHelper.IniCheckOrAddValue("SyncSetting", "PcVersion", ShareData.UserPropertiesShow.Version);
        }

        /// <summary>
        /// 获取同步端口
        /// </summary>
        public void GetSyncSetting()
        {
            // Reads back the ports that WriteSyncIniData stored, so the sync settings file is
            // expected to exist before this runs.
            var iniFileHelper = new IniFileHelper(FileHelper.SettingSyncPath);
            // Convert.ToInt32 returns 0 for a null string and throws FormatException for
            // non-numeric text; nothing here catches it, so the exception reaches the caller.
            ShareData.MainPort = Convert.ToInt32(iniFileHelper.IniReadValue("SyncSetting", "MainPort"));
            ShareData.SyncPort = Convert.ToInt32(iniFileHelper.IniReadValue("SyncSetting", "SyncPort"));
        }

        /// <summary>
        /// 设置文件默认值
        /// </summary>
        /// <param name="path"></param>
        private void WriteIniData(string path, string version)
        {
            // Setting section of the main settings file; GetSettings and UpdateSettings use the
            // same path and section.
            IniFileHelper iniFileHelper = new IniFileHelper(path);
            // An empty result for the whole section means the file is new, so the section is
            // written in one call with just the Version entry and the remaining keys are added
            // below.
            if (string.IsNullOrEmpty(iniFileHelper.IniReadValue("Setting", null)))
            {
                LogHelper.WriteTraceLog(ModuleType.客户端安装, UpLogType.新安装,GetType().Name, "WriteIniData", "ReWriteVersion: " + version);
                // Writes the section as a block of items, and this is the only place the
                // fresh-install version is stored.
                iniFileHelper.INIWriteItems(path, "Setting", "Version=" + version);
            }
            else if (!iniFileHelper.IniReadValue("Setting", "Version").Equals(version))
            {
                // For an existing file, Version is rewritten only when it differs from the value
                // passed in, e.g. a stored "1.0" with a passed "1.1" is overwritten.
                iniFileHelper.IniWriteValue("Setting", "Version", version);
            }
            // Only the exact culture name "zh-CN" keeps Chinese; any other culture, for example
            // "zh-TW" or "en-GB", maps to "en-US".
            iniFileHelper.IniCheckOrAddValue("Setting", "Language", Thread.CurrentThread.CurrentCulture.Name.Equals("zh-CN") ? "zh-CN" : "en-US");
            iniFileHelper.IniCheckOrAddValue("Setting", "InstallLanguage", Thread.CurrentThread.CurrentCulture.Name.Equals("zh-CN") ? "zh-CN" : "en-US");
            iniFileHelper.IniCheckOrAddValue("Setting", "IsAutoCheckUpdate", "true");
            iniFileHelper.IniCheckOrAddValue("Setting", "CheckTime", "");
            iniFileHelper.IniCheckOrAddValue("Setting", "IsJoinUserExperiencePlan", "true");
            // Uses the operating system's bitness rather than the process's, so a 32-bit process
            // on 64-bit Windows still records "x64".
            iniFileHelper.IniCheckOrAddValue("Setting", "Platform", Environment.Is64BitOperatingSystem ? "x64" : "x86");
            iniFileHelper.IniCheckOrAddValue("Setting", "DiscreteTime", "1440");
            iniFileHelper.IniCheckOrAddValue("Setting", "SapceOMVersion", "0");
            iniFileHelper.IniCheckOrAddValue("Setting", "NoticeOMVersion", "0");
            iniFileHelper.IniCheckOrAddValue("Setting", "NoticeCreateLink", "1");
            iniFileHelper.IniCheckOrAddValue("Setting", "ErrorLimitingTime", "");
            // Runs on every call, fresh install or not, and hands an empty CheckTipTime value to
            // UpdateHelper.
            UpdateHelper.Instance.WriteConfigValueToLocalIniFile("CheckTipTime", "");
        }

        /// <summary>
        /// 获取配置
        /// </summary>
        public void GetSettings()
        {
            // Every exception in this method is caught and logged; a failure partway leaves the
            // ShareData fields after that point unchanged.
            try
            {
                IniFileHelper iniFileHelper = new IniFileHelper(FileHelper.SettingPath);
                // Language and the fields below are copied from the INI file into the shared
                // UserPropertiesShow object, replacing any values SetModel loaded earlier from the
                // database.
                ShareData.UserPropertiesShow.Language = iniFileHelper.IniReadValue("Setting", "Language");
                LogHelper.WriteTraceLog(ModuleType.Default, UpLogType.默认, GetType().Name, "GetSettings", "Current language:" + ShareData.UserPropertiesShow.Language);
                BiLogManager.Instance.OperateLog(UpLogType.默认, new Dictionary<String, Object> { { GetType().Name, ("Current language:" + ShareData.UserPropertiesShow.Language) } });
                ShareData.UserPropertiesShow.Version = iniFileHelper.IniReadValue("Setting", "Version");
                ShareData.UserPropertiesShow.VersionType = iniFileHelper.IniReadValue("Setting", "VersionType");
                // bool.Parse accepts only "True" or "False" (ignoring case); an empty or other
                // value throws FormatException, so FirstStart, auto-start and ErrorLimitingTime
                // are then skipped.
                ShareData.UserPropertiesShow.IsAutoCheckUpdate = bool.Parse(iniFileHelper.IniReadValue("Setting", "IsAutoCheckUpdate"));
                ShareData.UserPropertiesShow.IsJoinUserExperiencePlan = bool.Parse(iniFileHelper.IniReadValue("Setting", "IsJoinUserExperiencePlan"));
                string firstStart = iniFileHelper.IniReadValue("Setting", "FirstStart");
                // A FirstStart of "0" or a missing value means the auto-start registration has not
                // been done yet.
                if ("0".Equals(firstStart) || "".Equals(firstStart))
                {
                    RegistryHepler hepler = new RegistryHepler(Registry.CurrentUser, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
                    // The executable path is quoted so that spaces survive, and the "/background"
                    // argument is appended for starts from the Run key.
                    string path = "\"" + Process.GetCurrentProcess().MainModule.FileName + "\"" + " /background";
                    // Writes the Run entry under the upper-cased literal name; the same name is
                    // read back below.
                    hepler.Write("RalvaNia".ToUpper(), path);

                    // Setting FirstStart to "1" keeps the Run entry from being re-added on later
                    // starts, even if the user has since removed it.
                    iniFileHelper.IniWriteValue("Setting", "FirstStart", "1");
                }
                // The auto-start flag follows whether the Run value is present in the registry,
                // not anything stored in the INI file.
                string autoStatus = new RegistryHepler(Registry.CurrentUser, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run").Read("RalvaNia".ToUpper());
                if (!string.IsNullOrEmpty(autoStatus))
                {
                    ShareData.UserPropertiesShow.IsAutoStartUp = true;
                }
                else
                {
                    ShareData.UserPropertiesShow.IsAutoStartUp = false;
                }
                string errorLimittingStr = iniFileHelper.IniReadValue("Setting", "ErrorLimitingTime");
                // An empty ErrorLimitingTime leaves ShareData.ErrorLimitingTime unchanged.
                if (!string.IsNullOrEmpty(errorLimittingStr))
                {
                    // Convert.ToDateTime parses with the current culture; text it cannot parse
                    // throws and is caught below.
                    ShareData.ErrorLimitingTime = Convert.ToDateTime(errorLimittingStr);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 更新配置
        /// </summary>
        public void UpdateSettings()
        {
            // Writes back only Language, Version and the two bool flags; other settings in the
            // file are left as they are.
            IniFileHelper iniFileHelper = new IniFileHelper(FileHelper.SettingPath);
            // With no UserPropertiesShow loaded, nothing is written and nothing is logged.
            if (ShareData.UserPropertiesShow != null)
            {
                iniFileHelper.IniWriteValue("Setting", "Language", ShareData.UserPropertiesShow.Language);
                iniFileHelper.IniWriteValue("Setting", "Version", ShareData.UserPropertiesShow.Version);
                // bool.ToString gives "True" or "False", which bool.Parse in GetSettings reads
                // back.
                iniFileHelper.IniWriteValue("Setting", "IsAutoCheckUpdate", ShareData.UserPropertiesShow.IsAutoCheckUpdate.ToString());
                iniFileHelper.IniWriteValue("Setting", "IsJoinUserExperiencePlan", ShareData.UserPropertiesShow.IsJoinUserExperiencePlan.ToString());
                LogHelper.WriteTraceLog(ModuleType.志云日志, UpLogType.用户设置相册, GetType().Name, "UpdateSettings", "Settings Success");
                BiLogManager.Instance.OperateLog(UpLogType.用户设置相册, new Dictionary<String, Object> { { GetType().Name, ("Settings Success") } });

            }
        }
        #endregion

        #region 创建表
        /// <summary>
        /// 建表
        /// </summary>
        public bool CreateTables()
        {
            try
            {
                // Runs first so ShareData.Sqlite3DBPwd is set before any database access; if a new
                // key is generated, the old database file is deleted and the statements below
                // build a fresh one.
                checkUserSecretkey();
                LogHelper.WriteTraceLog("[ClientInitialize][CreateTables] create table begin");
                var logLocalData = SaveManager.Instance.UserLogTrans.ToString();
                //表不存在则创建表
                try
                {
                    List<string> tableSql = new List<string>();
                    // Every statement uses IF NOT EXISTS, so an existing table is left as it is,
                    // and column changes made here do not reach an existing database file.
                    tableSql.Add(@"CREATE TABLE IF NOT EXISTS AlbumLocalVersion (
                                            AlbumVersion VARCHAR PRIMARY KEY
                                                                     NOT NULL,
                                            AlbumListVersion VARCHAR,
                                            LatestVersion INTEGER,
                                            ClearVersion     VARCHAR,
                                            UpdateTime INTEGER,
                                            HasDownAll       INTEGER,
                                            TempVersion INTEGER,
                                            Cursor           VARCHAR,
                                            RecyCursor VARCHAR,
                                            BriefingTime INTEGER,
                                            SyncToken VARCHAR
                                        );");
                    tableSql.Add(@"CREATE TABLE IF NOT EXISTS Album (
                                            AlbumId    VARCHAR PRIMARY KEY
                                                               NOT NULL,
                                            AlbumName  VARCHAR,
                                            CreateTime INTEGER,
                                            Lpath      VARCHAR,
                                            AlbumType  VARCHAR,
                                            Operation  VARCHAR,
                                            IsDelete   INTEGER,
                                            Expand     VARCHAR
                                        );");
                    // DownloadTask, TransferCompleteCloudTask and UploadTask share one column
                    // layout, each with an autoincrement Id key.
                    tableSql.Add(@"CREATE TABLE IF NOT EXISTS DownloadTask (
                                            FileName              VARCHAR,
                                            RelativePath          VARCHAR,
                                            AlbumId               VARCHAR,
                                            FileId                VARCHAR,
                                            UniqueId              VARCHAR,
                                            TotalLength           INTEGER,
                                            Speed                 INTEGER,
                                            OldPosition           INTEGER,
                                            Position              INTEGER,
                                            LocalPath             VARCHAR,
                                            OriginalFileLocalPath VARCHAR,
                                            TaskStatus            INTEGER,
                                            TaskType              INTEGER,
                                            StartTime             DATETIME,
                                            EndTime               DATETIME,
                                            RealTime              FLOAT,
                                            IsFastUpload          INTEGER,
                                            TransferId            VARCHAR,
                                            IsLocalFileDownload   INTEGER,
                                            Id                    INTEGER  PRIMARY KEY AUTOINCREMENT
                                                                           NOT NULL
                                        );");
                    // GalleryFile is keyed by UniqueId and, unlike the other statements, has no
                    // trailing semicolon.
                    tableSql.Add(@"CREATE TABLE IF NOT EXISTS GalleryFile (
                                            UniqueId               VARCHAR  PRIMARY KEY
                                                                            NOT NULL,
                                            FileId                 VARCHAR,
                                            VideoThumbId           VARCHAR,
                                            Hash                   VARCHAR,
                                            CreateTime             INTEGER,
                                            FirstUpdateTime        INTEGER,
                                            ThumbFileId            VARCHAR,
                                            LcdFileId              VARCHAR,
                                            Size                   INTEGER,
                                            RecycleAlbumId         VARCHAR,
                                            RecycleTime            INTEGER,
                                            Guid                   VARCHAR,
                                            Expand                 VARCHAR,
                                            GalleryState           INTEGER,
                                            IsLocalUpload          INTEGER,
                                            LocalUploadTime        INTEGER,
                                            OriginalAlbumId        VARCHAR,
                                            ServerAlbumId          VARCHAR,
                                            Offset               INTEGER,
                                            LocalPath              VARCHAR,
                                            OperateTime            INTEGER,
                                            CoverUniqueId          VARCHAR,
                                            ContinuousType         INTEGER,
                                            ContinuousName         VARCHAR,
                                            IsDeleted              INTEGER,
                                            FileName               VARCHAR,
                                            AlbumId                VARCHAR,
                                            IsFavorite             INTEGER,
                                            SavedFileType          INTEGER,
                                            CheckSumn              VARCHAR,
                                            Sdsmtime               DATETIME,
                                            VideoDownloadLocalPath VARCHAR
                                        )");


                    tableSql.Add(@"CREATE TABLE IF NOT EXISTS TransferCompleteCloudTask (
                                            FileName              VARCHAR,
                                            RelativePath          VARCHAR,
                                            AlbumId               VARCHAR,
                                            FileId                VARCHAR,
                                            UniqueId              VARCHAR,
                                            TotalLength           INTEGER,
                                            Speed                 INTEGER,
                                            OldPosition           INTEGER,
                                            Position              INTEGER,
                                            LocalPath             VARCHAR,
                                            OriginalFileLocalPath VARCHAR,
                                            TaskStatus            INTEGER,
                                            TaskType              INTEGER,
                                            StartTime             DATETIME,
                                            EndTime               DATETIME,
                                            RealTime              FLOAT,
                                            IsFastUpload          INTEGER,
                                            TransferId            VARCHAR,
                                            IsLocalFileDownload   INTEGER,
                                            Id                    INTEGER  PRIMARY KEY AUTOINCREMENT
                                                                           NOT NULL
                                        );");
                    tableSql.Add(@"CREATE TABLE IF NOT EXISTS UploadTask (
                                            FileName              VARCHAR,
                                            RelativePath          VARCHAR,
                                            AlbumId               VARCHAR,
                                            FileId                VARCHAR,
                                            UniqueId              VARCHAR,
                                            TotalLength           INTEGER,
                                            Speed                 INTEGER,
                                            OldPosition           INTEGER,
                                            Position              INTEGER,
                                            LocalPath             VARCHAR,
                                            OriginalFileLocalPath VARCHAR,
                                            TaskStatus            INTEGER,
                                            TaskType              INTEGER,
                                            StartTime             DATETIME,
                                            EndTime               DATETIME,
                                            RealTime              FLOAT,
                                            IsFastUpload          INTEGER,
                                            TransferId            VARCHAR,
                                            IsLocalFileDownload   INTEGER,
                                            Id                    INTEGER  PRIMARY KEY AUTOINCREMENT
                                                                           NOT NULL
                                        );");
                    // Action is bracketed because it is also an SQL keyword.
                    tableSql.Add(@"CREATE TABLE IF NOT EXISTS UserLog (
                                                Time             VARCHAR,
                                                [Action]         VARCHAR,
                                                UserId           VARCHAR,
                                                DevId            VARCHAR,
                                                Code             VARCHAR,
                                                Info             VARCHAR,
                                                Extend           VARCHAR,
                                                TraceId          VARCHAR,
                                                UseTime          DOUBLE,
                                                StartTime        DOUBLE,
                                                Model            VARCHAR,
                                                Romversion       VARCHAR,
                                                Appversion       VARCHAR,
                                                Reqsize          VARCHAR,
                                                Rspsize          VARCHAR,
                                                Logversion       INTEGER,
                                                TraceEndFlag     INTEGER,
                                                CurModule        VARCHAR,
                                                Actiontype       VARCHAR,
                                                NextModule       VARCHAR,
                                                CountryCode      VARCHAR,
                                                ResidenceTime    DOUBLE,
                                                OprType          VARCHAR,
                                                IsMaintenanceLog INTEGER NOT NULL,
                                                Id               INTEGER NOT NULL
                                                                         PRIMARY KEY AUTOINCREMENT
                                            );");
                    // Key/value store read by InitializeUserProperties and filled by SetModel: one
                    // row per saved property, named in key and stored as text in Value.
                    tableSql.Add(@"CREATE TABLE IF NOT EXISTS UserProperties (
                                                key VARCHAR,
                                                Value VARCHAR,
                                                Id    INTEGER PRIMARY KEY AUTOINCREMENT
                                                              NOT NULL
                                            );");
                    // All the statements go to the helper in one list, in the order they were
                    // added.
                    SQLiteDBHelper.Instance.ExecuteMulitNoQuerySQL(tableSql);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteTraceLog("Table Has Created OR Create Fail" + ex.Message);
                }
                LogHelper.WriteTraceLog("[ClientInitialize][CreateTables] create table end");
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reports the install or upgrade time recorded in the Setting section once, then clears
        /// that key so the event is not reported again.
        /// </summary>
        private void InstallUpgradeLog()
        {
            IniFileHelper iniFileHelper = new IniFileHelper(FileHelper.SettingPath);
            string installtime = iniFileHelper.IniReadValue("Setting", "InstallTime");
            string upgradetime = iniFileHelper.IniReadValue("Setting", "UpgradeTime");
            if (!string.IsNullOrEmpty(installtime))
            {
                // Only the seconds part of the parsed time is sent; a stored time whose seconds
                // are 42 reports 42.
                BiLogManager.Instance.OperateLog(UpLogType.安装成功, new Dictionary<string, object>() { { "installtime", Convert.ToDateTime(installtime).Second } });
                // Writing null here is what stops the report from repeating on the next run,
                // provided IniWriteValue leaves the key empty or removes it.
                iniFileHelper.IniWriteValue("Setting", "InstallTime", null);
            }
            if (!string.IsNullOrEmpty(upgradetime))
            {
                // Unlike the install case, the upgrade time is passed on as the raw string, not
                // parsed.
                BiLogManager.Instance.OperateLog(UpLogType.版本升级成功, upgradetime, null);
                iniFileHelper.IniWriteValue("Setting", "UpgradeTime", null);
            }
        }

        public bool InitializeUserProperties()
        {
            try
            {
                // If either user object asks for auto-login, the IsAutoLogin row is set to the
                // text "True", which String.Format makes from the bool.
                if (ShareData.UserInfo.IsAutoLogin || ShareData.UserPropertiesShow.IsAutoLogin)
                {
                    SQLiteDBHelper.Instance.ExecuteNonQueryAsync(String.Format(@"Update UserProperties Set Value='{0}' where Key='{1}';", true, "IsAutoLogin"));
                }
                // SetModel is async void, so it returns to this method at its first await;
                // exceptions after that point never reach these catch blocks, and true can be
                // returned before its inserts and updates finish.
                SetModel(SQLiteDBHelper.Instance.ExecuteReaderList<UserProperties>("SELECT * FROM UserProperties", SaveManager.Instance.UserPropertiesTrans));
                InstallUpgradeLog();//升级与安装日志
            }
            catch (FormatException fex)
            {
                LogHelper.WriteErrorLog(fex);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                return false;
            }
            return true;
        }

        public bool UserInitialize()
        {
            // The && short-circuits, so user properties are not loaded when table creation reports
            // failure.
            if (CreateTables() && InitializeUserProperties())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Merges the stored property rows into ShareData.UserPropertiesShow and
        /// ShareData.OtherUserProperties, inserts rows for properties that are not stored yet, then
        /// loads the INI settings and starts the log services.
        /// </summary>
        private async void SetModel(List<UserProperties> userProperties)
        {
            var dicproperties = new Dictionary<string, UserProperties>();
            var addlist = new List<Model.SqlTable.Main.UserProperties>();
            #region 判断是否为第一次运行解压 不是则赋默认值
            // When several rows share a key, the first one read wins; for example, two
            // DownloadThreadCount rows holding "3" and "5" leave 3.
            if (userProperties != null && userProperties.Count > 0)
            {
                foreach (var pro in userProperties)
                {
                    if (!dicproperties.ContainsKey(pro.Key))
                    {
                        dicproperties.Add(pro.Key, pro);
                    }
                }
            }
            else if (ShareData.UserPropertiesShow != null)
            {
                //备份和下载根目录
                ShareData.UserPropertiesShow.DownLoadFolder = FileHelper.UserProfilePath + Path.DirectorySeparatorChar + "RalvaNia" + Path.DirectorySeparatorChar + "Downloads";
                // An empty table is taken as the first run, so default folders and thread counts
                // are put on the in-memory object before its values are copied into new rows
                // below.
                ShareData.UserPropertiesShow.DownloadThreadCount = ShareData.PcclientProperties.DownloadThreadCount;
                ShareData.UserPropertiesShow.UploadThreadCount = ShareData.PcclientProperties.UploadThreadCount;
                // GetSyncCloudFolder returns a path ending in a separator, so the sync disk name
                // is joined directly.
                ShareData.UserPropertiesShow.SyncCloudFolder = GetSyncCloudFolder() + GlobalConstDescription.syncDiskName;
                ShareData.UserPropertiesShow.CacheFolder = FileHelper.UserProfilePath + Path.DirectorySeparatorChar + "RalvaNia" + Path.DirectorySeparatorChar + "Cache";
            }
            #endregion
            #region 拷贝偏好设置路径
            // This check runs before the stored rows are applied, so a non-empty stored
            // SyncCloudFolder still overrides this value.
            if (string.IsNullOrEmpty(ShareData.UserPropertiesShow.SyncCloudFolder))
            {
                ShareData.UserPropertiesShow.SyncCloudFolder = GetSyncCloudFolder() + GlobalConstDescription.syncDiskName;
            }
            // Both models share one dictionary and one add list, so stored rows are matched only
            // by property name.
            GetorSetUserProperties<UserPropertiesShow>(ShareData.UserPropertiesShow, dicproperties, addlist);
            GetorSetUserProperties<OtherUserProperties>(ShareData.OtherUserProperties, dicproperties, addlist);
            #region 批量插入不存在的用户偏好设置
            // Inserts rows only for keys that had no row yet, using the values the models held at
            // that moment.
            if (addlist.Count > 0)
            {
                await SQLiteDBHelper.Instance.FastExecuteListAsync(
                    @"INSERT INTO UserProperties (
                                            key,
                                            Value
                                            )
                                            VALUES (
                                            @key,
                                            @Value
                                            );", addlist, SaveManager.Instance.UserPropertiesTrans);
            }
            #endregion
            #region 下载线程数不符合要求，自动设置为默认值
            // Any stored count outside 1..10, e.g. 0 or 12, is reset to the client default and
            // written back to its row.
            if (ShareData.UserPropertiesShow.DownloadThreadCount > 10 || ShareData.UserPropertiesShow.DownloadThreadCount <= 0)
            {
                ShareData.UserPropertiesShow.DownloadThreadCount = ShareData.PcclientProperties.DownloadThreadCount;
                await SQLiteDBHelper.Instance.ExecuteNonQueryAsync(
                String.Format(@"UPDATE UserProperties
                                           SET Value = '{0}'
                                         WHERE key = '{1}';",
                ShareData.UserPropertiesShow.DownloadThreadCount,
                PropertyHelper.GetPropertyName<UserPropertiesShow>(p => p.DownloadThreadCount)));
            }
            #endregion

            #region 上传线程数不符合要求，自动设置为默认值
            if (ShareData.UserPropertiesShow.UploadThreadCount > 10 || ShareData.UserPropertiesShow.UploadThreadCount <= 0)
            {
                ShareData.UserPropertiesShow.UploadThreadCount = ShareData.PcclientProperties.UploadThreadCount;
                await SQLiteDBHelper.Instance.ExecuteNonQueryAsync(
                String.Format(@"UPDATE UserProperties
                                           SET Value = '{0}'
                                         WHERE key = '{1}';",
                ShareData.UserPropertiesShow.UploadThreadCount,
                PropertyHelper.GetPropertyName<UserPropertiesShow>(p => p.UploadThreadCount)));
            }
            #endregion
           
            // Each user gets their own cache subfolder, named by the MD5 of the user id, under the
            // shared cache root.
            ShareData.UserPropertiesShow.CacheFileRealFolder = ShareData.UserPropertiesShow.CacheFolder + Path.DirectorySeparatorChar + EncryptHelper.MD5Encrypt(ShareData.UserInfo.UserId); 
            ConfigEntityManager.GetInstance().SaveCacheDir(ShareData.UserInfo.UserId, ShareData.UserPropertiesShow.CacheFileRealFolder);
            // Runs after the database merge, so Language, Version, VersionType and the two bool
            // flags from the INI file replace the values loaded from the database.
            GetSettings();
            // Needs the sync settings file written by CreateOrUpdateSyncSettingFile; a port value
            // that does not parse throws here inside this async void method.
            GetSyncSetting();
            OperationLogService.Instance.LoadCommitLocalLogService();
            BiLogManager.Instance.StartBiTask();
            BiLogHelper.Instance.Start();
            #endregion


        }

        /// <summary>
        /// 获取同步盘
        /// </summary>
        /// <returns></returns>
        private string GetSyncCloudFolder()
        {
            // Drives are checked in the order GetDrives returns them, and the first one that
            // qualifies is used.
            var allDrivers = DriveInfo.GetDrives();
            // The system drive root, for example "C:" plus the separator, is compared with each
            // DriveInfo.Name so it can be skipped.
            string systemDir = Environment.GetEnvironmentVariable("systemdrive") + Path.DirectorySeparatorChar;
            string driverDir = string.Empty;
            foreach (DriveInfo drive in allDrivers)
            {
                try
                {
                    // True when more than 100 MiB is free, with integer division: 150 MiB free
                    // gives 150 > 100, true; 100 MiB exactly gives false.
                    bool IsNotEnoughSpace = drive.TotalFreeSpace / 1024 / 1024 > 100;
                    bool isHiddenDir = FileHelper.IsHiddenDirectory(drive.Name + GlobalConstDescription.syncDiskName);
                    // A drive qualifies only if it is not the system drive, has that free space,
                    // is a fixed disk, passes the permission check, and its sync folder is not
                    // hidden.
                    if (!systemDir.Equals(drive.Name) && IsNotEnoughSpace && drive.DriveType == DriveType.Fixed && KnownFolderHelper.HasOperationPermission(drive.Name) && !isHiddenDir)
                    {
                        driverDir = drive.Name;
                        break;
                    }
                }
                catch (Exception ex)
                {
                    // A drive that throws, e.g. one that is not ready when TotalFreeSpace is read,
                    // is logged and skipped.
                    LogHelper.WriteErrorLog(ex.Message);
                    continue;
                }
            }
            if (string.IsNullOrEmpty(driverDir))
            {
                // The fallback drops the first three characters of the profile path and adds the
                // rest to the system root; a profile at "C:\Users\name" gives "C:\Users\name\".
                driverDir = systemDir + FileHelper.UserProfilePath.Substring(3) + Path.DirectorySeparatorChar;
            }
            return driverDir;
        }
        /// <summary>
        /// Uses reflection to copy stored values into the model's saved properties, and adds a new
        /// row to addlist for each saved property that has no stored value.
        /// </summary>
        public void GetorSetUserProperties<T>(T model, Dictionary<string, UserProperties> dicproperties, List<Model.SqlTable.Main.UserProperties> addlist)
        {
            foreach (System.Reflection.PropertyInfo pro in model.GetType().GetProperties())
            {
                bool isSave = false;
                // Only the first SqlDataAttribute counts; a property with no such attribute, or
                // with IsSave false, is neither loaded nor stored.
                foreach (var attribute in pro.GetCustomAttributes(false))
                {
                    if (attribute is SqlDataAttribute)
                    {
                        isSave = (attribute as SqlDataAttribute).IsSave;
                        break;
                    }
                }
                if (!isSave)
                {
                    continue;
                }
                //判断是否为第一次加载
                if (dicproperties != null && dicproperties.Count > 0 && dicproperties.ContainsKey(pro.Name))
                {
                    // Convert.ChangeType turns the stored text into the property type, e.g. "5"
                    // into int 5 or "True" into true; target types it cannot reach from string,
                    // such as enums, throw InvalidCastException.
                    var convertVal = dicproperties[pro.Name].Value == null ? null : Convert.ChangeType(dicproperties[pro.Name].Value, pro.PropertyType);
                    // For a null stored value on a value-type property, SetValue stores that
                    // type's default value.
                    pro.SetValue(model, convertVal, null);
                }
                else
                {
                    // The type check compares type names only; DateTime properties are stored as
                    // DateTime.MinValue in a fixed invariant format, not as their current value.
                    var userPropertie = new UserProperties
                    {
                        Key = pro.Name,
                        Value = !pro.PropertyType.Name.Equals(typeof(DateTime).Name) ? pro.GetValue(model, null)?.ToString() : DateTime.MinValue.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo)
                    };
                    // Rows collected here are inserted in one batch by SetModel.
                    addlist.Add(userPropertie);
                }
            }
        }
        #region 获取或生成dbkey
        /// <summary>
        /// Sets ShareData.Sqlite3DBPwd, either by unprotecting this user's stored key or by
        /// creating, protecting and saving a new one.
        /// </summary>
        private void checkUserSecretkey()
        {
            Dictionary<string, byte[]> configContent = null;
            LogHelper.WriteTraceLog("[ClientInitialize][CheckUserSecretkey] get dbkey from configfile begin");
            // The config map is keyed by the SHA-256 hash of the user id, held in md5userid, so
            // one file can keep keys for several users.
            var md5userid = EncryptHelper.SHA256Encrypt(ShareData.UserInfo.UserId);
            if (ConfigEntityManager.GetInstance().IsFileExist)
            {
                configContent = ConfigEntityManager.GetInstance().GetConfigContentByType(ConfigEntityType.PcUserSecretKey) as Dictionary<string, byte[]>;
                // An entry is used only if it exists and holds at least one byte.
                if (configContent != null && configContent.ContainsKey(md5userid) && configContent[md5userid] != null && configContent[md5userid].Length != 0)
                {
                    // The stored bytes are unprotected and decoded as UTF-8, the reverse of how a
                    // new key is saved below.
                    ShareData.Sqlite3DBPwd = Encoding.UTF8.GetString(SecurityHelper.Unprotect(configContent[md5userid]));
                    BiLogManager.Instance.OperateLog(UpLogType.默认, new Dictionary<string, Object> { { "CheckUserSecretkey" , ("Get dbkey from configfile") } });
                }
            }
            LogHelper.WriteTraceLog("[ClientInitialize][CheckUserSecretkey] get dbkey from configfile end");
            // A new key is made only when no usable one was found and ShareData does not already
            // hold one from an earlier call.
            if (string.IsNullOrEmpty(ShareData.Sqlite3DBPwd))
            {
                LogHelper.WriteTraceLog("[ClientInitialize][CheckUserSecretkey] creat&save new dbkey begin");
                // GeneratePassword(16, 1) gives 16 characters with at least one non-alphanumeric;
                // each character outside letters, digits and underscore becomes a random digit
                // from 0 to 8, so "aB3$" would become, for example, "aB37".
                ShareData.Sqlite3DBPwd = Regex.Replace(Membership.GeneratePassword(16, 1), "[^a-zA-Z0-9_]", m => GetSecureDigit());
                var encryptConfigContent = SecurityHelper.Protect(Encoding.UTF8.GetBytes(ShareData.Sqlite3DBPwd));
                // When the config file or its PcUserSecretKey entry was missing, a new map is
                // started.
                if (configContent == null)
                {
                    configContent = new Dictionary<string, byte[]>();
                }
                // Adds or replaces only this user's entry, so keys saved for other users stay in
                // the map.
                configContent[md5userid] = encryptConfigContent;
                ConfigEntityManager.GetInstance().UpdateConfigContent(ConfigEntityType.PcUserSecretKey, configContent);
                // The existing database file is deleted because it was created under a different
                // or unknown key; CreateTables then creates the tables again.
                SaveManager.DeltetDbFile();
                LogHelper.WriteTraceLog("[ClientInitialize][CheckUserSecretkey] create&save new dbkey end");
                BiLogManager.Instance.OperateLog(UpLogType.默认, new Dictionary<string, Object> { { "CheckUserSecretkey", ("Create&save new dbkey") } });
            }
            LogHelper.WriteTraceLog("[ClientInitialize][CheckUserSecretkey] init dbkey end");
            var p1 = EncryptHelper.MD5Encrypt(ShareData.UserInfo.UserId + "Gallery");
            LogHelper.WriteDebugLog("[ClientInitialize][CheckUserSecretkey]SqliteInitialization:" + p1);
        }

        /// <summary>
        /// 生成0-8之间的随机数字
        /// </summary>
        /// <returns></returns>
        private static string GetSecureDigit()
        {
            // Draws bytes from a cryptographic random generator rather than System.Random.
            using (var rng = new RNGCryptoServiceProvider())
            {
                var buffer = new byte[1];
                do
                {
                    rng.GetBytes(buffer);
                } while (buffer[0] >= 252);
                return (buffer[0] % 9).ToString();
            }
        }
        #endregion

        /// <summary>
        /// As an async void method, it cannot be awaited and returns to the caller at the first
        /// await; HttpsHeader is updated only if the whole exchange succeeds, and any failure
        /// leaves its previous values in place.
        /// </summary>
        public static async void SetClientEncryptDeviceInfo()
        {
            // The request is an XML GetResourceReq for the "casLogin" resource, and every field
            // value is fixed.
            string url = InterfaceDescription.ASBaseUrl + "/AccountServer/IUserInfoMng/getResource";
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement body = xmlDoc.CreateElement("GetResourceReq");
            xmlDoc.AppendChild(body);

            XmlElement version = xmlDoc.CreateElement("version");
            body.AppendChild(version);
            version.InnerText = "10000";

            XmlElement resourceID = xmlDoc.CreateElement("resourceID");
            body.AppendChild(resourceID);
            resourceID.InnerText = "casLogin";

            XmlElement resourceOldVer = xmlDoc.CreateElement("resourceOldVer");
            body.AppendChild(resourceOldVer);
            resourceOldVer.InnerText = "1.0";

            XmlElement reqClientType = xmlDoc.CreateElement("reqClientType");
            body.AppendChild(reqClientType);
            reqClientType.InnerText = "0";

            XmlElement languageCode = xmlDoc.CreateElement("languageCode");
            body.AppendChild(languageCode);
            languageCode.InnerText = "zh-CN";

            // InnerXml gives the bare element tree, with no XML declaration.
            var postData = xmlDoc.InnerXml;
            try
            {
                LogHelper.WriteNetLog("[SetClientEncryptDeviceInfo]GetResource Url:" + url);
                LogHelper.WriteNetLog("[SetClientEncryptDeviceInfo]GetResource PostData:" + postData);
                // StringContent sends the body as UTF-8 text/plain, and no content type is set
                // here.
                HttpContent httpContent = new StringContent(postData);
                string responseString = string.Empty;
                using (HttpClient http = new HttpClient())
                {
                    HttpResponseMessage response = await http.PostAsync(url, httpContent);
                    responseString = await response.Content.ReadAsStringAsync();
                }
                // An empty response is logged as an error; a response with a result code other
                // than "0" is dropped without a log entry.
                if (!string.IsNullOrEmpty(responseString))
                {
                    LogHelper.WriteNetLog("[SetClientEncryptDeviceInfo]GetResource ResponseData:" + responseString);
                    var retXmlDoc = new XmlDocument();
                    retXmlDoc.LoadXml(responseString);
                    // SelectSingleNode("result") on the document expects the root element to be
                    // named result; if it is not, the null result throws on the next line and is
                    // caught by the general handler.
                    XmlNode result = retXmlDoc.SelectSingleNode("result");
                    if ("0".Equals(result.Attributes["resultCode"].Value))
                    {
                        // ResourceContent's text is parsed as a JSON object that must hold
                        // "public-key" and "domain-whitelist"; a missing key throws and is caught
                        // below.
                        var resourceContentGzip = result.SelectSingleNode("GetResourceRsp").SelectSingleNode("ResourceContent").InnerText;
                        var resourceContent = (JObject)JsonConvert.DeserializeObject(resourceContentGzip);
                        var jsondata = new JObject();
                        string deviceAliasName = ShareData.CurrentDeviceType;
                        jsondata.Add("terminalType", "PC");
                        jsondata.Add("deviceAliasName", deviceAliasName);
                        jsondata.Add("deviceType", "8");
                        jsondata.Add("deviceID", ShareData.MacAddressEncrypt);
                        // deviceID2 is the SHA-256 of the UTF-8 bytes of the already-encrypted MAC
                        // address, and deviceID3 is written as JSON null.
                        jsondata.Add("deviceID2", EncryptHelper.SHA256Encrypt(System.Text.Encoding.UTF8.GetBytes(ShareData.MacAddressEncrypt)));
                        jsondata.Add("deviceID3", null);
                        var publickey = resourceContent["public-key"].ToString();
                        // The domain whitelist is replaced before encryption, so it is updated
                        // even if the RSA step then throws.
                        HttpsHeader.DomainwhiteList = JsonConvert.DeserializeObject<List<string>>(resourceContent["domain-whitelist"].ToString());
                        //Rsa加密
                        var paramsData = new JObject();
                        // The whole device JSON is encrypted with the server's public key and
                        // wrapped as a single "ED" field.
                        paramsData.Add("ED", RSAUtils.RSAEncryptByPublicKey(publickey, JsonConvert.SerializeObject(jsondata)));
                        // The serialized {"ED": ...} string is kept in HttpsHeader, and a
                        // successful run ends here.
                        HttpsHeader.EncryptDeviceInfo = JsonConvert.SerializeObject(paramsData);
                        return;
                    }
                }
                else
                {
                    LogHelper.WriteErrorLog("[SetClientEncryptDeviceInfo]publickey is null");
                }
            }
            catch (XmlException ex)
            {
                LogHelper.WriteErrorLog("Incorrect XML Format:" + ex.Message);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("Get public-key And domain-whitelist From casLogin  Failed: " + ex.Message);
            }
        }

        #endregion
    }
}
