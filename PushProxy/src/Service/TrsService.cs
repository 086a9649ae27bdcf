/*
 * Gets the push server address, port and heartbeat period from TRS, and applies for or cancels the
 * push token. Results live in one PushInfo that the Info property loads lazily from saved config.
 * Each successful query updates it under locker and saves it again. TcpService reads the address,
 * port, interval, device id and token through the getters. SetDeviceId has to come first, because
 * the queries send deviceId and IsExistToken compares against it.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;

namespace PushProxy.Service
{
    /// <summary>
    /// TRS 查询（push 服务器地址、端口、心跳周期）与 push token 申请/注销。
    /// 结果缓存在内存，并以 ConfigEntityType.PushInfo 保存到本地，TRS 在有效期内、token 在同一设备下复用。
    /// </summary>
    public class TrsService
    {
        private static readonly TrsService instance = new TrsService();
        /// <summary>
        /// Guards the lazy load of info and every update to it; Save is called while it is held.
        /// </summary>
        private readonly object locker = new object();
        private PushInfo info;
        /// <summary>
        /// Kept only in memory and never saved on its own, so it must be set on each run before any
        /// query.
        /// </summary>
        private string deviceId;

        /// <summary>
        /// 本地保存的 push 信息
        /// </summary>
        private class PushInfo
        {
            /// <summary>
            /// The device the saved token was issued for.
            /// </summary>
            public string DeviceId;
            public string Ip;
            public int Port;
            /// <summary>
            /// Seconds as TRS sent them; 0 when TRS sent none.
            /// </summary>
            public int HeartBeat;
            /// <summary>
            /// TRS may replace this value, and every later TRS or token request sends it.
            /// </summary>
            public string BelongId = HttpConstant.BELONGID_DEFAULT;
            /// <summary>
            /// Millisecond timestamp after which the TRS result is stale.
            /// </summary>
            public long TrsExpire;
            public string Token;
        }

        private TrsService()
        {
        }

        public static TrsService GetInstance()
        {
            return instance;
        }

        public void SetDeviceId(string deviceId)
        {
            this.deviceId = deviceId;
        }

        public string GetDeviceId()
        {
            return deviceId;
        }

        /// <summary>
        /// push 服务器 IP
        /// </summary>
        public string GetPushIp()
        {
            return Info.Ip;
        }

        /// <summary>
        /// push 服务器端口
        /// </summary>
        public int GetPushPort()
        {
            return Info.Port;
        }

        /// <summary>
        /// 心跳周期（毫秒）；服务器未给出时用默认周期
        /// </summary>
        public long GetHeartBeatInterval()
        {
            // A value of 60 gives 60000 ms; 0 or a negative value gives the default.
            return Info.HeartBeat > 0 ? Info.HeartBeat * 1000L : HeartBeatConst.DEFAULT_HEARTBEAT_INTERVAL;
        }

        public string GetPushToken()
        {
            return Info.Token;
        }

        /// <summary>
        /// 有未过期的 TRS 结果
        /// </summary>
        public bool IsExistTrs()
        {
            // False when the address is empty, the port is not positive or the expiry has passed.
            return BaseHelper.IsStringValid(Info.Ip) && Info.Port > 0 && Info.TrsExpire > BaseHelper.GetTimesStampMilliseconds();
        }

        /// <summary>
        /// 有本设备的 token
        /// </summary>
        public bool IsExistToken()
        {
            // A token issued for another device id is not reused, so changing the device id forces
            // a new application.
            return BaseHelper.IsStringValid(Info.Token) && Info.DeviceId == deviceId;
        }

        /// <summary>
        /// 向 TRS 查询 push 服务器
        /// </summary>
        public bool QueryTRS()
        {
            JObject result = Post(HttpConstant.TRS_PATH, new JObject { ["deviceId"] = deviceId, ["belongId"] = Info.BelongId });
            // A null response (network or parse failure), a missing or non-success retCode, or an
            // empty ip all leave the cached info unchanged.
            if (result == null || (int?)result["retCode"] != TokenRetCode.SUCCESS || !BaseHelper.IsStringValid((string)result["ip"]))
            {
                return false;
            }
            lock (locker)
            {
                Info.Ip = (string)result["ip"];
                // A missing port falls back to DEFAULT_TRS_PORT; a missing heartbeat is stored as
                // 0, which selects the default interval.
                Info.Port = (int?)result["port"] ?? HttpConstant.DEFAULT_TRS_PORT;
                Info.HeartBeat = (int?)result["heartbeat"] ?? 0;
                Info.BelongId = (string)result["belongId"] ?? HttpConstant.BELONGID_DEFAULT;
                // Validity is in minutes and defaults to 1440; trsValid_min 30 gives now + 30 *
                // TimeBasic.MINUTES.
                Info.TrsExpire = BaseHelper.GetTimesStampMilliseconds() + ((long?)result["trsValid_min"] ?? 1440) * TimeBasic.MINUTES;
                Save();
            }
            return true;
        }

        /// <summary>
        /// 申请 push token
        /// </summary>
        public bool QueryTokenApply()
        {
            JObject result = Post(HttpConstant.TOKEN_APPLY_PATH, new JObject { ["deviceId"] = deviceId, ["belongId"] = Info.BelongId });
            if (result == null || (int?)result["retCode"] != TokenRetCode.SUCCESS || !BaseHelper.IsStringValid((string)result["token"]))
            {
                LogUtils.Error("token apply refused:" + result?["retCode"], true);
                return false;
            }
            lock (locker)
            {
                Info.Token = (string)result["token"];
                // Records the device so that IsExistToken matches on later runs.
                Info.DeviceId = deviceId;
                Save();
            }
            return true;
        }

        /// <summary>
        /// 注销 push token，并清除本地的 token
        /// </summary>
        public void QueryTokenLogout()
        {
            if (!BaseHelper.IsStringValid(Info.Token))
            {
                return;
            }
            // The reply is ignored: the local token is cleared even when the request fails.
            Post(HttpConstant.TOKEN_CANCEL_PATH, new JObject { ["deviceId"] = deviceId, ["token"] = Info.Token });
            lock (locker)
            {
                Info.Token = null;
                Save();
            }
        }

        private PushInfo Info
        {
            get
            {
                lock (locker)
                {
                    if (info == null)
                    {
                        string saved = ConfigEntityManager.GetInstance().GetConfigContentByType(ConfigEntityType.PushInfo) as string;
                        // A stored value that is not a string, is empty, or deserializes to null
                        // falls back to an empty PushInfo.
                        info = (BaseHelper.IsStringValid(saved) ? JsonConvert.DeserializeObject<PushInfo>(saved) : null) ?? new PushInfo();
                    }
                    return info;
                }
            }
        }

        private void Save()
        {
            // Serializes the field directly; every caller has gone through Info first, so the
            // field is already loaded.
            ConfigEntityManager.GetInstance().UpdateConfigContent(ConfigEntityType.PushInfo, JsonConvert.SerializeObject(info));
        }

        /// <summary>
        /// POST json 到 ServerConfig 中 PUSH 地址（未写协议时用 https）
        /// </summary>
        private JObject Post(string path, JObject body)
        {
            string host = HttpConstant.DEFAULT_TRS_URL;
            // A host without a scheme gets CONNECT_MODE as a prefix, and a trailing slash is
            // trimmed before the path is appended.
            string url = (host.Contains("://") ? host : HttpConstant.CONNECT_MODE + host).TrimEnd('/') + path;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Timeout = HttpConstant.CONNECT_TIMEOUT;
                request.ReadWriteTimeout = HttpConstant.READ_TIMEOUT;
                byte[] data = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    string text = reader.ReadToEnd();
                    LogUtils.Net(path + " response:" + text);
                    // A body that is not a JSON object throws here and ends as null.
                    return JObject.Parse(text);
                }
            }
            catch (Exception e)
            {
                // Every failure returns null, including HTTP error statuses, for which GetResponse
                // throws WebException.
                LogUtils.Error("request " + path + " error:" + e.Message, true);
                return null;
            }
        }
    }
}
