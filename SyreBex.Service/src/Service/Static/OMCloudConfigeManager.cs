/*
 * Fetches operations configuration from a cloud config server and downloads JSON config files,
 * through one lazily created shared instance. GetOMConfigDatas first asks the server which
 * versions of a named config have changed. Only when one is newer than the caller's local version
 * does it fetch that version and deserialize it to T; being offline and every failure yield
 * default(T). ParseOmJosnFile downloads a file into a dated folder under the user's local path,
 * reads its JSON text and then removes the folder tree. The body for the second config request is
 * built from the current user and device data in ShareData.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Model.Basic;
using SyreBex.Model.UpdateModels;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service.Static
{
    public class OMCloudConfigeManager
    {
        /// <summary>
        /// Lazy in its default mode creates the instance once, even if several threads read
        /// Instance at the same time.
        /// </summary>
        private static readonly Lazy<OMCloudConfigeManager> lazy =
        new Lazy<OMCloudConfigeManager>(() => new OMCloudConfigeManager());
        private OMCloudConfigeManager()
        {
        }

        public static OMCloudConfigeManager Instance
        {
            get
            {
                return lazy.Value;
            }
        }

        #region 公共方法

        /// <summary>
        /// Callers must tell default(T) apart from real data themselves, since offline, no changes,
        /// already up to date and every error all return it.
        /// </summary>
        public T GetOMConfigDatas<T>(string config, long localConfigVersion = 0)
        {
            if (!CheckNetHelper.Instance.OnlineStatus)
            {
                LogHelper.WriteTraceLog(ModuleType.ConfigChanged, UpLogType.OMCloudConfigeLog, "OMCloudConfigeManager", "GetOMConfigDatas", "GetOMConfigDatas-NoNetork");
                return default(T);
            }
            else
            {
                try
                {
                    OMCloudConfigRequest request = new OMCloudConfigRequest(NetHelper.CombineUrl(InterfaceDescription.ConfigBasicUrl, "/configserver/v1/telbevex/configs/changes"), config, localConfigVersion);
                    CloudChangedCfgModel cloudChangedCfgModel = request.GetCloudConfigResponse<CloudChangedCfgModel>(config);
                    // A response with no changes means there is nothing to fetch. A null changes
                    // list throws and ends in the general catch, which also returns default(T).
                    if (cloudChangedCfgModel == null || cloudChangedCfgModel.changes.Count == 0)
                    {
                        LogHelper.WriteTraceLog(ModuleType.ConfigChanged, UpLogType.OMCloudConfigeLog, "OMCloudConfigeManager", "GetOMConfigDatas", "OMCloudConfigRequest-ErrorParamete");
                        return default(T);
                    }
                    // The change with the highest version wins. With local version 5 and changes
                    // at versions 3, 7 and 6, version 7 is picked and fetched; if the highest were
                    // 5 or lower, nothing would be fetched.
                    Change maxChange = (cloudChangedCfgModel.changes.OrderByDescending(p => p.version)).ToList().First();
                    if (maxChange.version <= localConfigVersion)
                    {
                        return default(T);
                    }
                    string url = string.Format("/configserver/v1/telbevex/configs/{0}", maxChange.key);
                    // The second request addresses the config by the chosen change's key and sends
                    // the body from CreateRequestBody.
                    OMCloudConfigRequest request2 = new OMCloudConfigRequest(InterfaceDescription.ConfigBasicUrl + url, CreateRequestBody());
                    return request2.GetCloudConfigResponse<T>("");
                }
                catch (WebException webex)
                {
                    // Only a 400 response has its body read and logged. Other HTTP errors write
                    // just a generic trace, and errors without any response also send a BI log
                    // entry.
                    if (webex.Response != null)
                    {
                        HttpWebResponse response = (HttpWebResponse)webex.Response;
                        LogHelper.WriteTraceLog(ModuleType.ConfigChangedError, UpLogType.OMCloudConfigeLog, "OMCloudConfigeManager", "GetOMConfigDatas", "GetOMConfigDatas-webexception");
                        if (response != null && response.StatusCode == System.Net.HttpStatusCode.BadRequest)
                        {
                            using (var stream = response.GetResponseStream())
                            using (var reader = new StreamReader(stream))
                            {
                                string contents = reader.ReadToEnd();
                                LogHelper.WriteTraceLog(ModuleType.ConfigChangedError, UpLogType.OMCloudConfigeLog, "OMCloudConfigeManager", "GetOMConfigDatas-webexception", contents ?? "");
                                BiLogManager.Instance.OperateLog(UpLogType.WebExceptionLog,
                                   new System.Collections.Generic.Dictionary<string, object> { { "Module", "GetOMConfigDatas" }, { "msg", contents ?? "" } });
                            }
                        }
                    }
                    else
                    {
                        LogHelper.WriteTraceLog(ModuleType.ConfigChangedError, UpLogType.OMCloudConfigeLog, "OMCloudConfigeManager", "GetOMConfigDatas", "webexception");
                        BiLogManager.Instance.OperateLog(UpLogType.WebExceptionLog,
                           new System.Collections.Generic.Dictionary<string, object> { { "Module", "GetOMConfigDatas" }, { "msg", "webexception" } });
                    }
                    return default(T);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog("class:" + GetType().Name + "-Method:GetOMConfigDatas-Exception:" + ex.Message);
                    BiLogManager.Instance.OperateLog(UpLogType.WebExceptionLog,
                           new System.Collections.Generic.Dictionary<string, object> { { "Module", "GetOMConfigDatas" }, { "msg", ex.Message ?? "" } });
                    return default(T);
                }
            }
        }

        public string ParseOmJosnFile(string url)
        {
            // An empty url, like any failure below, returns an empty string rather than throwing.
            if (string.IsNullOrEmpty(url))
            {
                return string.Empty;
            }
            try
            {
                string directoryName = "OmConfigJson\\";
                string downloadFilePath = Path.Combine(FileHelper.UserLocalPath, directoryName);
                // Files land under OmConfigJson, in a folder named with the current yyyyMMdd date,
                // and take the last segment of the url as their name; for example, a url ending in
                // config.json is saved as config.json in that day's folder.
                string downloadFolder = Path.Combine(downloadFilePath, DateTime.Now.ToString("yyyyMMdd"));
                if (!File.Exists(downloadFolder))
                {
                    Directory.CreateDirectory(downloadFolder);
                }
                string localPath = Path.Combine(downloadFolder, Path.GetFileName(url));
                using (System.Net.WebClient client = new System.Net.WebClient())
                {
                    client.DownloadFile(new Uri(url), localPath);
                }
                string json = OmConfigHelper.ReaderJsonFile(localPath);
                // FileHelper.DeleteFolderAndFiles is given the OmConfigJson root rather than the
                // dated folder, so the cleanup covers every day's folder.
                if (Directory.Exists(Path.Combine(downloadFilePath)))
                {
                    FileHelper.DeleteFolderAndFiles(downloadFilePath);
                }
                return json;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("class:" + GetType().Name + "-Method:OmDownloadJosnFile-Exception:" + ex.Message);
                return string.Empty;
            }
        }
        #endregion
        #region 私有方法

        /// <summary>
        /// The user id falls back to an empty string before login. The country code, language and
        /// udid are read from ShareData at call time, so they are only as current as login has made
        /// them.
        /// </summary>
        private string CreateRequestBody()
        {
            return UpdateHelper.ObjectToJson(new LatestConfigRequest()
            {
                etag = "",
                client = new Model.UpdateModels.Client
                {
                    app = new Model.UpdateModels.App
                    {
                        id = "YOUR_APP_ID",
                        version = ShareData.UserPropertiesShow.Version,
                        userId = (string.IsNullOrEmpty(ShareData.UserInfo.UserId) ? "" : ShareData.UserInfo.UserId),
                        accountId = ""
                    },
                    device = new Device
                    {
                        model = "PC",
                        emuiVersion = "",
                        romVersion = "",
                        osVersion = "",
                        homeCountry = ShareData.UserInfo.CountryCode,
                        lang = ShareData.UserPropertiesShow.Language,
                        deliveryPlace = "CN",
                        plmn = "",
                        deviceType = "3",
                        platform = "4",
                        imei = "",
                        oaid = "",
                        udid = ShareData.MacAddressEncrypt,
                        sn = "",
                        network = "",
                        gaid = ""
                    }
                }
            });
        }

        #endregion
    }
}
