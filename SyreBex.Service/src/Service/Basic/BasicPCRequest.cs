/*
 * Sends requests to the basic user service under its PC path. Each request carries an
 * Authorization value built from the device id and the current user's AT, and a version header
 * with every part padded to two digits. For GetLastOperation it also sends a lowercased
 * Accept-Language. HttpRequest records the interface type before delegating to the base class, so
 * SetHeaders can read it.
 */
using SyreBex.Global;
using SyreBex.Model.Basic;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using System;
using System.Security.Cryptography;
using System.Text;

namespace SyreBex.Service.Basic
{
    public class BasicPCRequest<T> : PCHttpRequest<T>
    {
        private BasicType currentType;
        public BasicPCRequest() : base(InterfaceDescription.BasicUrl + "/HiCloudUserFoundationService/PC")
        {
        }

        public T HttpRequest(BasicType interfaceName, object postData = null, string method = "Get")
        {
            this.currentType = interfaceName;
            return base.HttpRequest(interfaceName, method, postData);
        }
        /// <summary>
        /// Returns false only when a BaseResponse carries result 401 or 402. Any other result, and
        /// any response that isn't a BaseResponse, returns true.
        /// </summary>
        protected override bool CheckAT(T response)
        {
            if (response is BaseResponse baseResponse)
            {
                if (baseResponse.result == 401 ||
                    baseResponse.result == 402)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false when a BaseResponse has result 1 or 503. Every other result, and any
        /// response of another type, returns true.
        /// </summary>
        protected override bool CheckResponseForRetry(T response)
        {
            if (response is BaseResponse baseResponse)
            {
                if (baseResponse.result == 1 ||//超时设置长之后认为不应该超时，但我们的打印日志有超时
                    baseResponse.result == 503)//服务不可用
                {
                    return false;
                }
            }
            return true;
        }

        public override void SetHeaders()
        {
            base.SetHeaders();
            Headers.Add("Authorization", this.GetAuthorizationHeader());
            Headers.Add("x-hw-trace-id", "");
            Headers.Add("version", this.VersionConvert(ShareData.UserPropertiesShow.Version));
            Headers.Add("x-hw-device-category", "pc");
            // Accept-Language is replaced only when the base class already added it and the
            // current call is GetLastOperation.
            if (this.currentType.Equals(BasicType.GetLastOperation) && Headers.ContainsKey("Accept-Language"))
            {
                Headers["Accept-Language"] = ShareData.UserPropertiesShow.Language.ToLower();
            }
        }



        /// <summary>
        /// Pads each dot-separated part to at least two digits and joins them, so "1.2.10" gives
        /// "010210". Longer parts stay whole, so "1.2.100" gives "0102100". Null or empty input
        /// gives an empty string, and a value without dots is returned unchanged.
        /// </summary>
        private string VersionConvert(string version)
        {
            if (string.IsNullOrEmpty(version)) { return string.Empty; }
            if (version.Contains("."))
            {
                string[] vers = version.Split('.');
                string result = "";
                for (int i = 0; i < vers.Length; i++)
                {
                    result += vers[i].ToString().PadLeft(2, '0');
                }
                return result;
            }
            return version;
        }

        /// <summary>
        /// The field order is fixed: uid type, device id, app id, sz, then the URL-encoded AT. The
        /// server reads them by position, so sz keeps its slot between separators.
        /// </summary>
        public string GetAuthorizationHeader()
        {
            string uidType = "8";//Store uidType 8
            string uid = ShareData.MacAddressEncrypt;//DeviceId
            string appId = "com.galvorio.cloud.pc";
            string sz = "";//Sz没用到 也没生效 默认空
            string stAES = EncoderHelper.UrlEncode(ShareData.UserInfo.AT);//StAES
            //计算值中间使用冒号分隔。最后使用base64编码
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(uidType + ":" + uid + ":" + appId + ":" + sz + ":" + stAES));
        }
    }
}
