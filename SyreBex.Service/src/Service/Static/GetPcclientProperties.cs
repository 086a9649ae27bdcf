/*
 * Keeps the shared client properties object in ShareData up to date from three sources. The first
 * is the portal's getproperties answer, which is merged into the object and cached as the
 * pcClientInfo config entry. The second is that cached entry, used when offline. The third is two
 * OM configs, space colours and notice policy, each downloaded only when the server has a newer
 * version than the one recorded in the settings INI file; it is saved as a JSON file under the
 * user's local folder and then applied onto the properties object. The OM apply steps do nothing
 * while ShareData.PcclientProperties is null, so GetProperties or GetPropertiesWithOutLine has to
 * create it first.
 */
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.FamilyShare;
using SyreBex.Model.OM;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SyreBex.Service.Static
{
    /// <summary>
    /// 客户端配置：门户下发的属性（ShareData.PcclientProperties，本地缓存一份），
    /// 以及OM下发的空间配色和通知策略
    /// </summary>
    public static class GetPcclientProperties
    {
        #region Fields

        /// <summary>
        /// 空间配色的OM配置名
        /// </summary>
        public const string SpaceConfigKey = "CloudPCSpace";

        /// <summary>
        /// 通知策略的OM配置名
        /// </summary>
        public const string NoticeConfigKey = "CloudPCNotice";

        /// <summary>
        /// Serializes the online and offline loaders, so one can't populate an object while the
        /// other is replacing it. The OM apply steps below write to the same object without taking
        /// this lock.
        /// </summary>
        private static readonly object locker = new object();

        /// <summary>
        /// Folder for the saved OM configs, one file per config name, for example
        /// CloudPCSpace.json. SaveOmCache creates it on the first save.
        /// </summary>
        private static string OmCacheFolder
        {
            get { return Path.Combine(FileHelper.UserLocalPath, "OmConfigCache"); }
        }

        #endregion

        #region Properties

        /// <summary>
        /// 从门户取属性并覆盖本地属性，成功后缓存到本地配置
        /// </summary>
        public static bool GetProperties()
        {
            // Every failure, network and JSON parse errors included, is logged and reported as
            // false. Nothing in ShareData changes unless the answer got past the checks below.
            try
            {
                string response = PCInterfaceFactory.Instance.HttpRequest<string>(PortalInferfaceType.GetProperties, new Dictionary<string, string>
                {
                    { "traceId", TraceIdHelper.GetTraceId(UpLogType.ACTION_GETPROPERTIES) }
                });
                if (string.IsNullOrEmpty(response))
                {
                    return false;
                }
                JObject answer = JObject.Parse(response);
                JToken properties = answer["properties"];
                // The result code may sit under result.code or at the top level. A missing code
                // counts as success, and any value other than "0" counts as failure. Example:
                // {"result":{"code":"1"},"properties":{...}} is rejected, while
                // {"properties":{...}} alone is accepted.
                string code = (string)answer.SelectToken("result.code") ?? (string)answer["code"];
                // Properties must be a JSON object; an array or a plain value is rejected here
                // rather than failing later in PopulateObject.
                if (properties == null || properties.Type != JTokenType.Object || (code != null && code != "0"))
                {
                    LogHelper.WriteErrorLog("[GetPcclientProperties]getproperties answered without properties, code:" + code);
                    return false;
                }
                lock (locker)
                {
                    // The object is created only when absent. Otherwise the answer is merged into
                    // the existing instance, so any holder of that reference sees the update.
                    if (ShareData.PcclientProperties == null)
                    {
                        ShareData.PcclientProperties = new PcclientProperties();
                    }
                    // PopulateObject overwrites only the members present in the JSON, so members
                    // the portal leaves out keep their current values. The compact JSON of the
                    // same answer is then saved so the offline path can rebuild from it.
                    JsonConvert.PopulateObject(properties.ToString(), ShareData.PcclientProperties);
                    ConfigEntityManager.GetInstance().UpdateConfigContent(ConfigEntityType.pcClientInfo, properties.ToString(Formatting.None));
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[GetPcclientProperties]GetProperties:" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 不联网取属性：默认值覆盖以本地缓存
        /// </summary>
        public static void GetPropertiesWithOutLine()
        {
            lock (locker)
            {
                // Starts from a new object holding default values and lays the cached portal
                // answer over it. A missing or unreadable cache leaves the defaults, and the
                // object is published in both cases.
                PcclientProperties properties = new PcclientProperties();
                try
                {
                    string cached = ConfigEntityManager.GetInstance().GetConfigContentByType(ConfigEntityType.pcClientInfo) as string;
                    if (!string.IsNullOrEmpty(cached))
                    {
                        JsonConvert.PopulateObject(cached, properties);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog("[GetPcclientProperties]GetPropertiesWithOutLine:" + ex.Message);
                }
                // Replaces the shared reference, which drops any OM-derived values the previous
                // object held. The two replays below restore them from the saved files.
                ShareData.PcclientProperties = properties;
            }
            // Both replays run after the new object is in place, because their apply steps write
            // into ShareData.PcclientProperties and skip the work while it is null.
            GetLocalSpaceProperties();
            GetLocalNoticeOMConfig();
        }

        /// <summary>
        /// 相册的“垃圾”（系统临时）目录显示名：取通知语言包中键为“garbage:路径”的文本；没有时为null，相册用自己的名称
        /// </summary>
        /// <param name="lpath">相册本地路径</param>
        public static string GetAlbumGarbage(string lpath)
        {
            // The lookup key is "garbage:" plus the path lower-cased with the invariant culture.
            // For example, C:\Pics\Tmp is looked up as garbage:c:\pics\tmp. A null or empty path,
            // no language package or no entry all give null.
            Dictionary<string, string> language = ShareData.PcclientProperties?.NoticeLanguage;
            string name;
            if (string.IsNullOrEmpty(lpath) || language == null || !language.TryGetValue("garbage:" + lpath.ToLowerInvariant(), out name))
            {
                return null;
            }
            return name;
        }

        #endregion

        #region OM

        /// <summary>
        /// 从OM取空间配色（有新版本时）并保存到本地
        /// </summary>
        public static void GetSpaceOMConfig()
        {
            // Content comes back only when the OM server reports a newer version and the file
            // download succeeds. It is saved before it is applied, so a later offline start
            // replays the same colours.
            string json = DownloadOmConfig(SpaceConfigKey, "SapceOMVersion");
            if (!string.IsNullOrEmpty(json))
            {
                SaveOmCache(SpaceConfigKey, json);
                ApplySpaceConfig(json);
            }
        }

        /// <summary>
        /// 从本地保存的OM配置取空间配色（名称随当前语言）
        /// </summary>
        public static void GetLocalSpaceProperties()
        {
            // Replays the saved space config. ApplySpaceConfig fetches the language package named
            // in that JSON again and picks the current language, so the names follow the language
            // in effect at the time of the call.
            string json = ReadOmCache(SpaceConfigKey);
            if (!string.IsNullOrEmpty(json))
            {
                ApplySpaceConfig(json);
            }
        }

        /// <summary>
        /// 从OM取通知策略（有新版本时）并保存到本地；没有新版本时用本地保存的策略
        /// </summary>
        public static void GetNoticeOMConfig()
        {
            // Unlike the space config, the notice policy falls back to the saved file when nothing
            // new was downloaded, so NoticeOMConfig is filled either way.
            string json = DownloadOmConfig(NoticeConfigKey, "NoticeOMVersion");
            if (!string.IsNullOrEmpty(json))
            {
                SaveOmCache(NoticeConfigKey, json);
                ApplyNoticeConfig(json);
            }
            else
            {
                GetLocalNoticeOMConfig();
            }
        }

        /// <summary>
        /// Applies the saved notice policy if a file exists. Without one, NoticeOMConfig and
        /// NoticeLanguage stay as they are.
        /// </summary>
        private static void GetLocalNoticeOMConfig()
        {
            string json = ReadOmCache(NoticeConfigKey);
            if (!string.IsNullOrEmpty(json))
            {
                ApplyNoticeConfig(json);
            }
        }

        /// <summary>
        /// 取OM配置内容：版本比[Setting]中记录的新时下载配置文件，并记录新版本
        /// </summary>
        private static string DownloadOmConfig(string key, string versionKey)
        {
            try
            {
                // versionKey names the entry under [Setting] in the settings INI file that holds
                // the last version fetched for this config.
                IniFileHelper ini = new IniFileHelper(FileHelper.SettingPath);
                long localVersion;
                // A missing or non-numeric entry parses to 0, so the first run asks for whatever
                // version the server has.
                long.TryParse(ini.IniReadValue("Setting", versionKey), out localVersion);
                // SpaceOMModel serves as the envelope for both config names. Only version and
                // config.file.url are read from it.
                SpaceOMModel model = OMCloudConfigeManager.Instance.GetOMConfigDatas<SpaceOMModel>(key, localVersion);
                if (model == null || model.config == null || model.config.file == null)
                {
                    return null;
                }
                // The new version is recorded only after the content came back non-empty, so a
                // failed download is asked for again on the next call.
                string json = OMCloudConfigeManager.Instance.ParseOmJosnFile(model.config.file.url);
                if (!string.IsNullOrEmpty(json))
                {
                    ini.IniWriteValue("Setting", versionKey, model.version.ToString());
                }
                return json;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[GetPcclientProperties]DownloadOmConfig " + key + ":" + ex.Message);
                return null;
            }
        }

        private static void ApplySpaceConfig(string json)
        {
            try
            {
                SpaceJsonModel model = JsonConvert.DeserializeObject<SpaceJsonModel>(json);
                // Nothing changes when the JSON has no item list or the properties object doesn't
                // exist yet.
                if (model?.cloud_space_usage?.items == null || ShareData.PcclientProperties == null)
                {
                    return;
                }
                // Display names come from the language package for the current language. Without a
                // package, each theme is named by its raw key.
                Dictionary<string, string> names = DownloadLanguage(model.cloud_space_usage.language?.url);
                List<SpaceControlTheme> themes = new List<SpaceControlTheme>();
                foreach (SpaceColor item in model.cloud_space_usage.items)
                {
                    SpaceNameType type;
                    // Keys are matched to SpaceNameType names ignoring case. Null items and keys
                    // that don't parse are skipped one by one instead of failing the whole list.
                    // Enum.TryParse also accepts numeric strings such as "2".
                    if (item?.key == null || !Enum.TryParse(item.key, true, out type))
                    {
                        continue;
                    }
                    string name;
                    themes.Add(new SpaceControlTheme
                    {
                        Type = type,
                        Color = item.color,
                        Name = names != null && names.TryGetValue(item.key, out name) ? name : item.key
                    });
                }
                // The theme list is replaced as a whole and keeps item order. A config with no
                // usable keys therefore yields an empty list rather than keeping the previous one.
                ShareData.PcclientProperties.UserSpaceProperties = new SpaceProperties { ControlThemes = themes };
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[GetPcclientProperties]ApplySpaceConfig:" + ex.Message);
            }
        }

        private static void ApplyNoticeConfig(string json)
        {
            try
            {
                NoticeOMModel model = JsonConvert.DeserializeObject<NoticeOMModel>(json);
                if (model == null || ShareData.PcclientProperties == null)
                {
                    return;
                }
                // NoticeOMConfig is set before the language download, so the policy is kept even
                // if loading the package throws. A null package keeps the previously loaded
                // NoticeLanguage.
                ShareData.PcclientProperties.NoticeOMConfig = model;
                Dictionary<string, string> language = DownloadLanguage(model.PCConfig?.language?.url);
                if (language != null)
                {
                    ShareData.PcclientProperties.NoticeLanguage = language;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[GetPcclientProperties]ApplyNoticeConfig:" + ex.Message);
            }
        }

        /// <summary>
        /// 语言包：{语言: {键: 文本}}，取当前语言的一份
        /// </summary>
        private static Dictionary<string, string> DownloadLanguage(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }
            // Returns null when there is no URL or no content.
            string json = OMCloudConfigeManager.Instance.ParseOmJosnFile(url);
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            var languages = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(json);
            // With no user settings loaded, an empty string is matched, which normally falls
            // through to the first language.
            string current = ShareData.UserPropertiesShow?.Language ?? string.Empty;
            // Takes the entry whose name equals the current language ignoring case, otherwise the
            // first entry in the file. For example, current "FR" with entries "fr" and "de" gives
            // the "fr" map. An empty outer object yields null.
            return languages.FirstOrDefault(l => string.Equals(l.Key, current, StringComparison.OrdinalIgnoreCase)).Value
                ?? languages.Values.FirstOrDefault();
        }

        private static void SaveOmCache(string key, string json)
        {
            try
            {
                // CreateDirectory does nothing if the folder exists. A failed write is only
                // logged, so the config still applies for this session but is not replayed
                // offline.
                Directory.CreateDirectory(OmCacheFolder);
                File.WriteAllText(Path.Combine(OmCacheFolder, key + ".json"), json);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[GetPcclientProperties]SaveOmCache:" + ex.Message);
            }
        }

        private static string ReadOmCache(string key)
        {
            try
            {
                string file = Path.Combine(OmCacheFolder, key + ".json");
                // A missing file gives null, which every caller treats as nothing to apply.
                return File.Exists(file) ? File.ReadAllText(file) : null;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[GetPcclientProperties]ReadOmCache:" + ex.Message);
                return null;
            }
        }

        #endregion
    }
}
