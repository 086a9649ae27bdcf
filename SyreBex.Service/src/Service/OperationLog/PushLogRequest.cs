/*
 * Sends compressed operation-log payloads to a log server whose base URL is looked up by the
 * current user's country code. The URL is cached in a static field, resolved in the static
 * constructor and again before each send while still empty, and written to the sync settings ini
 * file. GetResponse posts with up to three attempts. GetPostData and Deflater build compressed
 * bodies, and GetRequestId builds ids from the device id and the current time.
 */
using SyreBex.Global;
using SyreBex.Utils.Helpers;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SyreBex.Service.OperationLog
{
    public class PushLogRequest
    {
        public const string SERVICEID_OPERQRT = "hmshioperqrt";
        public const string SERVICEID_MAINTQRT = "hmshimaintqrt";

        private const string sdk_name = "HiCloudPC";
        private const string sdk_ver = "1";
        private const string decive_type = "HiCloudPC";
        private static string baseUri;
        private static string app_ver = null;//接口请求需要，初始化后方便继续使用，不用每次请求赋值

        /// <summary>
        /// Runs on first use of the type and blocks on the server lookup.
        /// </summary>
        static PushLogRequest()
        {
            InitServerDomain();
        }

        /// <summary>
        /// Looks up the URL only while the cached value is empty, so a failed lookup is repeated on
        /// each later send. Returns true only when a URL is cached.
        /// </summary>
        private static bool InitServerDomain()
        {
            if (string.IsNullOrEmpty(baseUri))
            {
                // .Result blocks the caller until the lookup task finishes; the task returns null
                // on any failure.
                baseUri = GetLogServerDomain().Result;
            }
            //存入ini文件
            IniFileHelper helper = new IniFileHelper(FileHelper.SettingSyncPath);
            helper.IniCheckOrAddValue("SyncSetting", "BaseUri", baseUri);
            return !string.IsNullOrEmpty(baseUri);
        }
        #region 上报日志
        private static readonly object locker_requestid = new object();
        /// <summary>
        /// 上报数据并获取返回信息或错误信息
        /// </summary>
        /// <param name="postdata"></param>
        /// <param name="loginterfacename"></param>
        /// <param name="requestId"></param>
        /// <returns></returns>
        public static bool GetResponse(byte[] postdata, string loginterfacename, string requestId)
        {
            if (!CheckNetHelper.Instance.OnlineStatus)
            {
                return false;
            }
            if (!InitServerDomain())
            {
                return false;
            }
            // The version is taken once from the user properties and reused, and it stays empty
            // while those properties are null.
            if (string.IsNullOrEmpty(app_ver))
            {
                if (ShareData.UserPropertiesShow != null)
                {
                    app_ver = ShareData.UserPropertiesShow.Version;
                }
            }
            int num = 0;
            int statusCode = -1;
            while (num < 3)
            {
                try
                {
                    HttpWebRequest request = WebRequest.CreateHttp(baseUri + loginterfacename);
                    request.Method = "POST";
                    request.ContentType = "application/json";
                    request.ContentLength = postdata.Length;
                    request.Headers.Add("Request-Id", requestId);
                    request.Headers.Add("App-Ver", app_ver);
                    request.Headers.Add("App-Id", "com.galvorio.cloud.pc");
                    request.Headers.Add("Sdk-Name", sdk_name);
                    request.Headers.Add("Sdk-Ver", sdk_ver);
                    request.Headers.Add("Device-Type", decive_type);
                    request.Timeout = 1000 * 30;
                    using (var writer = request?.GetRequestStream())
                    {
                        writer?.Write(postdata, 0, postdata.Length);
                    }
                    PCHttpResponse.GetResponseString(loginterfacename, request, string.Empty, out statusCode, postdata, false);
                    if (statusCode == 200)
                    {
                        LogHelper.WriteDebugLog("PushLog Success,RequestId:" + requestId);
                        break;
                    }
                    num++;
                }
                catch (System.Exception ex)
                {
                    LogHelper.WriteErrorLog("upload uploadOperateLog err:" + ex.Message);
                    num++;
                }
            }
            if (statusCode != 200)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// 获取操作日志上报域名
        /// </summary>
        /// <returns></returns>
        public static Task<string> GetLogServerDomain()
        {
            return Task.Factory.StartNew(() =>
            {
                string baseUri = null;
                try
                {
                    //通过CountryCode获取日志服务器域名
                    if (ShareData.UserInfo == null || string.IsNullOrEmpty(ShareData.UserInfo.CountryCode))
                    {
                        return baseUri;
                    }

                    HttpWebRequest request = WebRequest.CreateHttp(InterfaceDescription.OperqrtServerIdUrl + "/getServerInfo");
                    request.Method = "POST";
                    request.ContentType = "application/json";
                    string postdata = "{\"isoCode\":\"" + ShareData.UserInfo.CountryCode + "\"}";
                    byte[] bytes = Encoding.UTF8.GetBytes(postdata);
                    using (var writer = request?.GetRequestStream())
                    {
                        writer?.Write(bytes, 0, bytes.Length);
                    }
                    int statusCode;
                    string redata = PCHttpResponse.GetResponseString("/getServerInfo", request, string.Empty, out statusCode, bytes, false);
                    if (!string.IsNullOrEmpty(redata))
                    {
                        Dictionary<string, string> res = JsonConvert.DeserializeObject<Dictionary<string, string>>(redata);
                        if (res.ContainsKey("resultcode") && res["resultcode"].Equals("0") && res.ContainsKey("serverUrl"))
                        {
                            baseUri = res["serverUrl"];
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog($"[{typeof(PushLogRequest).Name}] uploadOperateLog Error msg:{ex.Message}");
                }
                return baseUri;
            });
        }
        /// <summary>
        /// 合并数据
        /// </summary>
        /// <param name="logdatas"></param>
        /// <returns></returns>
        public static byte[] GetPostData(object logdatas, string serviceid, out string requestid)
        {
            requestid = GetRequestId();
            Dictionary<string, object> eheader = new Dictionary<string, object>
                {
                    { "Request-Id",requestid},
                    { "App-Id","com.galvorio.cloud.pc"},
                    { "serviceid",serviceid },
                    { "timestamp",TimeHelper.GetTimeStamp(DateTime.Now)},
                };
            return Deflater(JsonConvert.SerializeObject(new Dictionary<string, object>
                    {
                        { "header", eheader},
                        { "event",logdatas}
                    }));
        }
        /// <summary>
        /// Only compresses. PushLog uses it both for the plain log JSON and for the final
        /// header-plus-event body.
        /// </summary>
        public static byte[] GetPostData(string logdata)
        {
            return Deflater(logdata);
        }
        /// <summary>
        /// 数据压缩,并转换为字节数组
        /// </summary>
        /// <param name="strSource"></param>
        /// <returns></returns>
        private static byte[] Deflater(string strSource)
        {
            var data = Encoding.UTF8.GetBytes(strSource);
            MemoryStream newStream = new MemoryStream();
            // 使用压缩流Write(压缩数据)
            using (var wstream = new DeflaterOutputStream(newStream))
            {
                wstream.Write(data, 0, data.Length);
                // 必须调用Flush,不然有报‘解压失败’的可能
                wstream.Flush();
                wstream.Close();
            }
            // 返回数据
            return newStream.ToArray();
        }
        /// <summary>
        /// 获取requestId（记录时间，一直保证唯一性）
        /// </summary>
        /// <returns></returns>
        public static string GetRequestId()
        {
            string requestId = string.Empty;
            lock (locker_requestid)
            {
                Thread.Sleep(TimeSpan.FromMilliseconds(1));
                requestId = ShareData.MacAddressEncrypt + DateTime.Now.ToString("yyyyMMddHHmmssffff", DateTimeFormatInfo.InvariantInfo);
            }
            return requestId;
        }
        #endregion 上报日志
    }
}
