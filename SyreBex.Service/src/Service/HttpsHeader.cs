/*
 * Builds HTTP request headers from values held in ShareData. A static default-header dictionary is
 * filled once, gains user and country entries once a user is known, and is copied into a
 * WebHeaderCollection by SetDefaultHeaders or SetHeaders, each writing every entry through
 * SetHeaderValue. GetAuthorizationHeader separately packs device and token fields into a Base64
 * string.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Reflection;
using System.Text;
using SyreBex.Global;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service {
    public static class HttpsHeader {


        /// <summary>
        /// Initialised once with the type, so version, language, site and device values are those
        /// in ShareData at first use; later changes there are not picked up.
        /// </summary>
        private static readonly Dictionary<string, string> defaultHeaders = new Dictionary<string, string>()
            {
				{"User-Agent", "CloudPC/" + ShareData.UserPropertiesShow.Version},
				{"x-hw-source-agent", "CloudPC"},
                {"SiteId", ShareData.SiteId},               
                {"Accept-Language", ShareData.UserPropertiesShow.Language.ToLower()},
                {"ClientIP", ShareData.ILocalIPv4},
                {"x-hw-device-id", ShareData.MacAddressEncrypt },
                
                {"x-hw-device-type", "8"},
                {"x-hw-terminal", ShareData.PCModel},
                {"x-hw-device-name", EncoderHelper.UrlEncode(ShareData.CurrentDeviceType)},
                {"x-hw-auth-version", "1"},
            };
        public static Dictionary<string, string> DefaultHeaders {
            get {
                // Each entry is added only the first time UserInfo carries it; the key check
                // prevents a duplicate-key throw on later reads, and a later user's values never
                // replace it.
                if (ShareData.UserInfo != null && ShareData.UserInfo.UserId != null && !defaultHeaders.ContainsKey("userId")) {
                    defaultHeaders.Add("userId" ,ShareData.UserInfo.UserId.ToString());
                }
                if (ShareData.UserInfo != null && ShareData.UserInfo.CountryCode != null && !defaultHeaders.ContainsKey("x-hw-country-code")) {
                    defaultHeaders.Add("x-hw-country-code", ShareData.UserInfo.CountryCode );
                }
                return defaultHeaders;
            }
        }

        public static void SetHeaders(WebHeaderCollection headerCollection, Dictionary<string, string> headers) {
            foreach (var pair in headers) {
                SetHeaderValue(headerCollection, pair.Key, pair.Value);
            }
        }

        public static void SetDefaultHeaders(WebHeaderCollection headerCollection) {
            foreach (var pair in DefaultHeaders) {
                SetHeaderValue(headerCollection, pair.Key, pair.Value);
            }
        }


        public static void SetHeaderValue(WebHeaderCollection header, string name, string value) {
            // Writes through the non-public InnerCollection found by reflection; the indexer
            // replaces any earlier value for the name, and if the property is absent the header is
            // skipped silently.
            var InnerCollection = typeof(WebHeaderCollection).GetProperty("InnerCollection",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (InnerCollection != null) {
                (InnerCollection.GetValue(header, null) as NameValueCollection)[name] = value;
            }
        }

        /// <summary>
        /// 加密的设备信息
        /// </summary>
        public static string EncryptDeviceInfo { get; set; }



        public static string GetAuthorizationHeader(string token = null) {

            var deviceType = "8";
            var deviceId = ShareData.MacAddressEncrypt;
            var isPwdNeverExpired = "";
            var accessToke = EncoderHelper.UrlEncode(ShareData.UserInfo.AT);
            var xHwProxyRoute = "com.galvorio.cloud.pc";
            if (token != null) {
                xHwProxyRoute = token;
            }
            // Five colon-joined fields, Base64-encoded as UTF-8; the empty password field gives
            // adjacent colons, e.g. 8:<deviceId>:com.galvorio.cloud.pc::<encoded token>. A
            // non-null token replaces only the route segment.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(deviceType + ":" + deviceId + ":" + xHwProxyRoute + ":" + isPwdNeverExpired + ":" + accessToke));

        }

        /// <summary>
        /// 请求域名是否符合规范
        /// </summary>
        public static List<string> DomainwhiteList { get; set; }

    }

}
