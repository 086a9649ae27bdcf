/*
 * Sends POST-by-default requests to the cloud backup service. Each request carries a JSON content
 * type, the call's trace id, the raw version string, an encversion of 0 and an Authorization value
 * in the same layout as the basic service's. Both response checks return true for every response.
 */
using SyreBex.Global;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using System;
using System.Security.Cryptography;
using System.Text;

namespace SyreBex.Service.CloudBackUp
{
    public class CloudBackUpRequest<T> : PCHttpRequest<T>
    {
        public CloudBackUpRequest() : base(InterfaceDescription.CBSUrl)
        {
        }

        public T HttpRequest(CBSType interfaceName, object postData, string method = "POST")
        {
            return base.HttpRequest(interfaceName, method, postData);
        }

        public override void SetHeaders()
        {
            base.SetHeaders();
            Headers.Add("Authorization", GetAuthorizationHeader());
            Headers.Add("x-hw-trace-id", this.TraceId);
            Headers.Add("Content-Type", "application/json");
            // Unlike the basic service, the version is sent exactly as stored, without two-digit
            // padding.
            Headers.Add("version", ShareData.UserPropertiesShow.Version);
            Headers.Add("encversion", "0");
        }

        protected override bool CheckAT(T response)
        {
            return true;
        }

        protected override bool CheckResponseForRetry(T response)
        {
            return true;
        }

        /// <summary>
        /// Same colon-joined, Base64-encoded layout as the basic service's header (uid type, device
        /// id, app id, sz, URL-encoded AT), kept private to this class.
        /// </summary>
        private string GetAuthorizationHeader()
        {
            string uidType = "8";//Store uidType 8
            string uid = ShareData.MacAddressEncrypt;//DeviceId
            string appId = "com.galvorio.cloud.pc";//AppPackage
            string sz = "";//Sz没用到 也没生效 默认空
            string stAES = EncoderHelper.UrlEncode(ShareData.UserInfo.AT);//StAES
            //计算值中间使用冒号分隔。最后使用base64编码
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(uidType + ":" + uid + ":" + appId + ":" + sz + ":" + stAES));
        }
    }
}
