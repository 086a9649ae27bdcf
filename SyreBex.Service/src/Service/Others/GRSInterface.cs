/*
 * Resolves service base URLs from a GRS routing response and writes them into static fields of
 * InterfaceDescription. InitUrlByGRS calls GetGRSInfo, which either reads cached GRS JSON from
 * local configuration, subject to an expiry check, or requests it over HTTP from a primary host
 * and two backup hosts in repeated rounds. If neither path yields a result with isSuccess equal to
 * 1, it falls back to the cached copy without checking expiry. A fetched response is stamped with
 * the current tick count and its effective period, then saved back to configuration so later local
 * reads can judge its age. Service maps are merged with "com.galvorio.cloud.pc" entries first, and
 * each recognised key sets one URL field.
 */
using SyreBex.Common.Enum;
using SyreBex.Model.ServiceModel.Others;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;

namespace SyreBex.Service.Others
{
    /// <summary>
    /// Holds no instance state. The shared state is the GRS entry in the configuration store and
    /// the static URL fields of InterfaceDescription.
    /// </summary>
    public class GRSInterface
    {
        #region GRS

        /// <summary>
        /// Get GRS information from local configuration.
        /// </summary>
        /// <returns></returns>
        private static GRSInfo GetGRSInfoFromLocal( bool isNeedCheck = true)
        {
            // Any failure in the configuration read, the JSON parse or the long.Parse calls is
            // logged here, and the method returns null.
            try
            {
                string grsInfoString = (string)ConfigEntityManager.GetInstance().GetConfigContentByType(ConfigEntityType.GRS);

                if (!string.IsNullOrEmpty(grsInfoString))
                {
                    GRSInfo grsInfo = JsonConvert.DeserializeObject<GRSInfo>(grsInfoString);
                    // The unchecked read returns the stored entry however old it is. GetGRSInfo
                    // uses it only as a last resort.
                    if (!isNeedCheck)
                    {
                        return grsInfo;
                    }
                    // An entry missing either stamp counts as expired, and the method falls
                    // through to return null.
                    if (grsInfo.currentTime != null && !grsInfo.currentTime.Equals("") && grsInfo.effectivePeriod != null && !grsInfo.effectivePeriod.Equals(""))
                    {
                        // currentTime holds DateTime ticks of 100 ns, and effectivePeriod holds
                        // seconds, so multiplying by 10,000,000 converts seconds to ticks. For
                        // example, an effectivePeriod of "3600" adds 36,000,000,000 ticks, so the
                        // entry stays valid for one hour after it was saved at the stamping step
                        // below.
                        if (long.Parse(grsInfo.currentTime) + (long.Parse(grsInfo.effectivePeriod) * 10000000) > System.DateTime.Now.Ticks)
                        {
                            return grsInfo;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[Local Grs]Failed to read local GRS information," + ex.Message);
            }
            return null;
        }
        /// <summary>
        /// Get GRS information according to grsUrl.
        /// </summary>
        /// <param name="grsUrl"></param>
        /// <returns></returns>
        private static GRSInfo GetGRSRequestInfo(string grsUrl)
        {
            GRSInfo grsInfo = null;
            // With the Replace applied, the request URL becomes grsUrl followed by
            // "/grs/1.0/cloudpc/router?reg_country=CN".
            string grsReqUrl = grsUrl + "/grs/1.0/" + "CloudPC".Replace("CloudPC", "cloudpc") + "/router?reg_country=CN";
            try
            {
                // This setting is process-wide, so every later ServicePointManager connection in
                // the process is limited to TLS 1.2.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpWebRequest request = (HttpWebRequest)WebRequest.CreateHttp(grsReqUrl);
                // HttpWebRequest.Timeout is in milliseconds. Each attempt can therefore block for
                // up to 10 s before it fails.
                request.Timeout = 10000;//Timeout period 10s
                string expandValue = "ExtraInfo";
                int resCode; //Not used here. 
                // expandValue is passed by ref and read back after the call. A non-empty value is
                // treated as '~'-separated segments. Exceptions from the call or the parse are
                // caught below, and the method then returns null.
                grsInfo = JsonConvert.DeserializeObject<GRSInfo>(PCHttpResponse.GetResponseString("GRS", request, string.Empty, out resCode, ref expandValue));
                if (!expandValue.Equals(""))
                {
                    string[] expandvals = expandValue.Split('~'); //The first segment is the effective period
                    grsInfo.effectivePeriod = expandvals[0];
                    // Stamping with the fetch time makes the local expiry check count the
                    // effective period from this moment.
                    grsInfo.currentTime = System.DateTime.Now.Ticks.ToString();
                    string val = JsonConvert.SerializeObject(grsInfo);
                    // Writing the entry back overwrites the cached copy that GetGRSInfoFromLocal
                    // reads, so an expired cache is refreshed here.
                    ConfigEntityManager.GetInstance().UpdateConfigContent(ConfigEntityType.GRS, val);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[PCHttpRequest]Request for GRS information failed," + ex.Message);
            }
            // A non-null result may still carry isSuccess other than 1. Callers check that field
            // rather than relying on null alone.
            return grsInfo;

        }
        /// <summary>
        /// get grs info
        /// 
        /// 1. first: local Config GRSInfo (isLocal) or http GetGRSRequestInfo() with backup urls
        /// 
        /// 2. last local Config GRSInfo without checking the effective period
        /// </summary>
        /// <returns></returns>
        private static GRSInfo GetGRSInfo(bool isLocal)
        {
            LogHelper.WriteBeginTraceLog(ModuleType.TransLayer, UpLogType.ASUpload, "GRSInterface", "GetGRSInfo");

            GRSInfo grsInfo = null;
            int result = 0;

            // A local request never touches the network, and only an unexpired cached entry is
            // accepted at this stage.
            if (isLocal)
            {
                grsInfo = GetGRSInfoFromLocal();
            }
            else
            {
                // Each round tries the primary URL and then the two backups, stopping at the first
                // non-null result. result starts at 0 and the loop continues while result <= 3,
                // which allows up to 4 rounds. That is at most 12 requests, or about 120 s of
                // timeouts in the worst case. A non-null but unsuccessful response also ends the
                // loop.
                do
                {
                    grsInfo = GetGRSRequestInfo(InterfaceDescription.GRSUrl);
                    if (grsInfo == null)
                    {
                        grsInfo = GetGRSRequestInfo(InterfaceDescription.GRSBakUrl);
                    }

                    if (grsInfo == null)
                    {
                        grsInfo = GetGRSRequestInfo(InterfaceDescription.GRSBakUrl1);
                    }
                    ++result;
                } while (result <= 3 && grsInfo == null);
            }

            // The fallback takes any stored entry regardless of age, so stale routing data is
            // preferred over none.
            if (grsInfo == null || grsInfo.isSuccess != 1)
            {
                grsInfo = GetGRSInfoFromLocal(false);
                if (grsInfo == null || grsInfo.isSuccess != 1)
                {
                    // Setting null here guarantees that the caller sees failure whenever no
                    // successful entry exists.
                    grsInfo = null;
                    LogHelper.WriteEndTraceLog(ModuleType.TransLayer, UpLogType.GetPortalData, "GRSInterface",
                       "GetGRSInfo", "Faild");
                }
                else
                {
                    LogHelper.WriteEndTraceLog(ModuleType.TransLayer, UpLogType.GetPortalData, "GRSInterface", "GetGRSInfo");
                }
            }
            else
            {
                LogHelper.WriteEndTraceLog(ModuleType.TransLayer, UpLogType.GetPortalData, "GRSInterface", "GetGRSInfo");
            }
            return grsInfo;
        }

        /// <summary>
        /// Call the interface according to grsUrl, if not called in the background use the local grs url
        /// Note: After obtaining the GRS information, by building the URL to process all request functions.
        /// </summary>
        /// <returns></returns>
        public static void InitUrlByGRS(bool isLocal,out bool hasGrsInfo)
        {
            // The out parameter hasGrsInfo is assigned on every path, including the catch block.
            try
            {
                LogHelper.WriteBeginTraceLog(ModuleType.TransLayer, UpLogType.GetPortalData, "GRSInterface", "InitUrlByGRS");

                GRSInfo grsInfo = GetGRSInfo(isLocal);
                if (grsInfo != null && grsInfo.isSuccess == 1 && grsInfo.services != null)
                {
                    hasGrsInfo = true;
                    Dictionary<string, string> serviceInfos = new Dictionary<string, string>();
                    // Entries under "com.galvorio.cloud.pc" take priority; other services only add
                    // keys that are not yet present.
                    if (grsInfo.services.Keys.Contains("com.galvorio.cloud.pc"))
                    {
                        Dictionary<string, string> pcDic = grsInfo.services["com.galvorio.cloud.pc"];
                        if (pcDic != null)
                        {
                            // This assignment aliases the deserialized dictionary rather than
                            // copying it. The Adds below therefore also modify
                            // grsInfo.services["com.galvorio.cloud.pc"].
                            serviceInfos = pcDic;
                        }
                    }
                    // Other services only fill keys that are still missing. For example, if the pc
                    // map already has "cas", another service's "cas" is ignored. Between two
                    // non-pc services that share a key, the one enumerated first wins.
                    foreach (string key in grsInfo.services.Keys)
                    {
                        if (!"com.galvorio.cloud.pc".Equals(key))
                        {
                            Dictionary<string, string> serviceDic = grsInfo.services[key];

                            if (serviceDic != null)
                            {
                                foreach (string kkey in serviceDic.Keys)
                                {
                                    if (!serviceInfos.Keys.Contains(kkey))
                                    {
                                        serviceInfos.Add(kkey, serviceDic[kkey]);
                                    }
                                }

                            }
                        }
                    }

                    // Keys with no matching case, and keys with empty values, are skipped, so
                    // those InterfaceDescription fields keep their previous values.
                    foreach (string key in serviceInfos.Keys)
                    {
                        string value = serviceInfos[key];
                        if (!string.IsNullOrEmpty(value))
                        {
                            switch (key)
                            {
                                // CAS base path.
                                case "cas":
                                    InterfaceDescription.CASBaseUrl = value;
                                    break;
                                case "upas"://AS
                                    InterfaceDescription.ASBaseUrl = value;
                                    break;
                                case "portal"://Set PortalUrl according to the return value of GRS
                                    InterfaceDescription.PortalUrl = value;
                                    break;
                                case "basic"://Basic
                                    InterfaceDescription.BasicUrl = value;
                                    break;
                                case "vfs"://VFS
                                    InterfaceDescription.NspUrl = value;
                                    break;
                                case "cloudphoto"://Photo
                                    InterfaceDescription.CloudPhotoUrl = value;
                                    break;
                                case "business"://Business
                                    InterfaceDescription.BusinessUrl = value;
                                    break;
                                case "terms"://Terms
                                    InterfaceDescription.AgreementUrl = value;
                                    break;
                                case "gw"://GW
                                    InterfaceDescription.GWUrl = value;
                                    break;

                                case "user"://User
                                    InterfaceDescription.GOpenUserUrl = value;
                                    break;
                                case "contact"://Contact
                                    InterfaceDescription.ContactUrl = value;
                                    break;

                                case "club"://Club
                                    InterfaceDescription.GalvorioClubUrl = value;
                                    break;
                                case "consumer"://Consumer
                                    InterfaceDescription.ConsumerUrl = value;
                                    break;
                                case "cbs"://CBS
                                    // new Uri throws on a relative or malformed value. The outer
                                    // catch then sets hasGrsInfo to false, while fields set
                                    // earlier in this loop remain changed.
                                    Uri cbsuri = new Uri(value);
                                    // scheme and host only (the request paths carry the servlet)
                                    InterfaceDescription.CBSUrl = cbsuri.GetLeftPart(UriPartial.Authority);
                                    break;
                                case "pim"://PIMDS
                                    InterfaceDescription.PIMDSUrl = value;
                                    break;
                                // Both "hianalytics" and "operqrtserverid" write
                                // OperqrtServerIdUrl, so whichever key is enumerated later sets
                                // the final value.
                                case "hianalytics"://HIAnalytics
                                    InterfaceDescription.OperqrtServerIdUrl = value;
                                    break;
                                case "openapigw"://OpenAPIGW
                                    InterfaceDescription.FamilyShareUrl = value;
                                    break;
                                case "feedbackannex"://feedback attachment
                                    InterfaceDescription.FeedBackAnnexUrl = value;
                                    break;
                                case "feedbackwithannex"://Feedback record
                                    InterfaceDescription.FeedBackWithAnnexUrl = value;
                                    break;
                                case "feedbacklog"://Feedback log
                                    InterfaceDescription.FeedBackLogUrl = value;
                                    break;
                                case "operqrtserverid":
                                    InterfaceDescription.OperqrtServerIdUrl = value;
                                    break;
                                case "testhmshioperqrturl":
                                    InterfaceDescription.TestHmshioperqrtUrl = value;
                                    break;
                                case "configbasic":
                                    InterfaceDescription.ConfigBasicUrl = value;
                                    break;
                                case "consumerbusiness":
                                    InterfaceDescription.ConsumerBusinessUrl = value;
                                    break;
                                case "syncserverurl":
                                    InterfaceDescription.SyncServerUrl = value;
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    hasGrsInfo = false;
                }
                LogHelper.WriteEndTraceLog(ModuleType.TransLayer, UpLogType.GetPortalData, "GRSInterface", "InitUrlByGRS");
            }
            catch (Exception ex)
            {
                // The catch does not undo any URL fields that were assigned before the exception.
                hasGrsInfo = false;
                LogHelper.WriteErrorLog("[GRSInterface]Initialization of GRS information failed," + ex.Message);

            }
        }

        #endregion
    }
}
