/*
 * Queries the user's cloud storage quota and publishes it through shared state. QuerySpace reads
 * the response's key-value body. quota.summary gives total and used space, and quota.detaillist
 * gives per-category entries. quota.detailtype says whether each entry's usage is inline (val) or
 * must be fetched from its url through GetSpaceLength. Totals go to ShareData.UsedSpace and
 * AllSpace. When detail is requested, the per-category figures go to ShareData.UserSpaceFromServer
 * and a CloudFullProperty message is sent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Model.FamilyShare;
using SyreBex.Model.ServiceModel;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SyreBex.Service
{
    class UserSpaceManager
    {
        /// <summary>
        /// Returns null only when the body lacks the summary or the detail list. A null or
        /// non-zero-retCode response still returns the current time, so the return value alone does
        /// not show that the request succeeded.
        /// </summary>
        public static DateTime? QuerySpace( bool isQueryDetail)
        {
            QutoInfoDetailResponse result;

            result = PCInterfaceFactory.Instance.HttpRequest<QutoInfoDetailResponse>(FamilyShareType.QuerySpace);

            if (result != null && result.retCode == 0 && result.retBody != null)
            {
                // Inline values are used when detailtype is absent or holds anything other than
                // val or url.
                Boolean UseUrl = false;
                List<UsedSpaceInfo> quotaList = null;
                QuotaInfo quotaInfo = null;
                // All three keys are collected before use, so their order in the body does not
                // matter. Unknown keys are ignored, and a repeated key overwrites the earlier
                // value.
                foreach (var v in result.retBody)
                {
                    if (v.Key.Equals("quota.detailtype"))
                    {
                        BiLogManager.Instance.OperateLog(UpLogType.CLOUD_DRIVE_USER_SPACE_QUERY, "0", "QuerySpace", new Dictionary<string, object> { { "Get Space Method", v.Value.ToString() } });
                        if (v.Value.Equals("val"))
                        {
                            UseUrl = false;
                        }
                        else if (v.Value.Equals("url"))
                        {
                            UseUrl = true;
                        }
                    }
                    else if (v.Key.Equals("quota.detaillist"))
                    {
                        BiLogManager.Instance.OperateLog(UpLogType.CLOUD_DRIVE_USER_SPACE_QUERY, "0", "QuerySpace", new Dictionary<string, object> { { "Get Detail Space", v.Value.ToString() } });
                        // The list value is converted through JArray into UsedSpaceInfo entries,
                        // while the summary value is parsed from its string form.
                        quotaList = JArray.FromObject(v.Value).ToObject<List<UsedSpaceInfo>>();
                    }
                    else if (v.Key.Equals("quota.summary"))
                    {
                        BiLogManager.Instance.OperateLog(UpLogType.CLOUD_DRIVE_USER_SPACE_QUERY, "0", "QuerySpace", new Dictionary<string, object> { { "Get Summary Space", v.Value.ToString() } });
                        quotaInfo = JsonConvert.DeserializeObject<QuotaInfo>(v.Value.ToString());
                    }
                }
                // The summary is checked first, so a body missing both logs only the summary
                // failure.
                if (quotaInfo == null)
                {
                    LogHelper.WriteErrorLog("Get Summary Space Failed");
                    return null;
                }
                else if (quotaList == null)
                {
                    LogHelper.WriteErrorLog("Get Detail Space Failed");
                    return null;
                }

                var spaceResponse = new UserSpaceResponse();
                if (quotaInfo.quotaSpaceInfo != null)
                {
                    // Negative used or total values are clamped to 0 and written to ShareData and
                    // to the response in one assignment. When quotaSpaceInfo is null, ShareData
                    // keeps its previous totals.
                    spaceResponse.usedSpace = ShareData.UsedSpace = quotaInfo.quotaSpaceInfo.used > 0 ? quotaInfo.quotaSpaceInfo.used : 0;
                    spaceResponse.allStorage = ShareData.AllSpace = quotaInfo.quotaSpaceInfo.total > 0 ? quotaInfo.quotaSpaceInfo.total : 0;
                }
                // Without detail only the totals are refreshed; UserSpaceFromServer is not
                // replaced and no message is sent.
                if (isQueryDetail)
                {
                    foreach (UsedSpaceInfo b in quotaList)
                    {
                        // Server category keys map to response fields: backup to backup, drive to
                        // collection, photos to gallery, other to app and family to family. Other
                        // keys are skipped, and a category absent from the list keeps the
                        // response's default.
                        if (b.key.Equals("backup"))
                        {
                            if (!UseUrl)
                            {
                                spaceResponse.backup = b.used;
                            }
                            else
                            {
                                // In url mode each category costs a separate blocking HTTP
                                // request.
                                spaceResponse.backup = GetSpaceLength(b.url);
                            }
                        }
                        else if (b.key.Equals("drive"))
                        {
                            if (!UseUrl)
                            {
                                spaceResponse.collection = b.used;
                            }
                            else
                            {
                                spaceResponse.collection = GetSpaceLength(b.url);
                            }
                        }
                        else if (b.key.Equals("photos"))
                        {
                            if (!UseUrl)
                            {
                                spaceResponse.gallery = b.used;
                            }
                            else
                            {
                                spaceResponse.gallery = GetSpaceLength(b.url);
                            }
                        }
                        else if (b.key.Equals("other"))
                        {
                            if (!UseUrl)
                            {
                                spaceResponse.app = b.used;
                            }
                            else
                            {
                                spaceResponse.app = GetSpaceLength(b.url);
                            }
                        }
                        else if (b.key.Equals("family"))
                        {
                            if (!UseUrl)
                            {
                                spaceResponse.family = b.used;
                            }
                            else
                            {
                                spaceResponse.family = GetSpaceLength(b.url);
                            }
                        }
                    }
                    // Negative category values from either source are raised to 0 before
                    // publishing; for example, a used value of -5 is stored as 0.
                    if (spaceResponse.app < 0) spaceResponse.app = 0;
                    if (spaceResponse.backup < 0) spaceResponse.backup = 0;
                    if (spaceResponse.collection < 0) spaceResponse.collection = 0;
                    if (spaceResponse.family < 0) spaceResponse.family = 0;
                    if (spaceResponse.gallery < 0) spaceResponse.gallery = 0;
                    ShareData.UserSpaceFromServer = spaceResponse;
                    // Listeners are notified only after UserSpaceFromServer is replaced, so they
                    // read the new figures.
                    Messenger.Instance().Notify("CloudFullProperty");
                }

                // Without detail, the category values logged here are the new response's defaults.
                LogHelper.WriteTraceLog(ModuleType.DRIVESERVICE, UpLogType.CLOUD_DRIVE_USER_SPACE_QUERY, "UserSpaceManager", "QuerySpace", Pairing.PairedWith("UsedSpace", spaceResponse.usedSpace),
                                                            Pairing.PairedWith("AllSpace", spaceResponse.allStorage),
                                                            Pairing.PairedWith("AppSpace", spaceResponse.app),
                                                            Pairing.PairedWith("BackUpSpace", spaceResponse.backup),
                                                            Pairing.PairedWith("CollectionSpace", spaceResponse.collection),
                                                            Pairing.PairedWith("FamilySpace", spaceResponse.family),
                                                            Pairing.PairedWith("GallerySpace", spaceResponse.gallery));
            }

            return DateTime.Now;
        }

        /// <summary>
        /// Fetches one category's usage from its url, sending the current access token as a bearer
        /// header. Returns the used value only when the JSON body parses with retCode 0. Any
        /// exception while sending, reading or parsing is swallowed and yields 0, which the caller
        /// cannot tell apart from an empty category.
        /// </summary>
        private static long GetSpaceLength(string Url)
        {
            long result = 0;
            HttpWebRequest http = (HttpWebRequest)WebRequest.Create(Url);
            try
            {
                http.Headers.Add("Authorization", "Bearer " + ShareData.UserInfo.AT);
                HttpWebResponse response = (HttpWebResponse)http.GetResponse();
                using (Stream stream = http.GetResponse().GetResponseStream())
                {
                    using (StreamReader sr = new StreamReader(stream))
                    {
                        string str = sr.ReadToEnd();
                        // The raw body is reported together with the url before parsing.
                        BiLogManager.Instance.OperateLog(UpLogType.CLOUD_DRIVE_USER_SPACE_QUERY, "0", "QuerySpace", new Dictionary<string, object> { { "Get Space From Url", Url+" "+str } });
                        GetSpaceFromUrl getSpaceFromUrl = JsonConvert.DeserializeObject<GetSpaceFromUrl>(str);
                        if (getSpaceFromUrl != null && getSpaceFromUrl.retCode == 0)
                        {
                            result = getSpaceFromUrl.used;
                        }
                    }
                }
            }
            catch
            {
            }
            return result;
        }
    }
}
