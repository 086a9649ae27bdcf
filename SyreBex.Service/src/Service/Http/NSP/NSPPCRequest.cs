/*
 * Sends NSP file service requests as URL-encoded form POSTs to the NSP entry point rest.php. A
 * request body object is flattened into one form field per public member: strings are sent as they
 * are, lists and other values as compact JSON, and null members are left out. The access token
 * travels in the form, not in a header. Token rejection is detected by NSP_STATUS "102" in the
 * parsed body, and retries are wanted for any 5xx status.
 */
using SyreBex.Model.ServiceModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Net;

namespace SyreBex.Service.UpDownLoad.NSP
{
    /// <summary>
    /// NSP（文件服务）请求：POST表单到NSP入口，nsp_svc与access_token在请求体中
    /// </summary>
    public class NSPPCRequest<T> : PCHttpRequest<T>
    {
        /// <summary>
        /// 所有NSP请求都发往NSP入口 /rest.php（NSPRequestType 的成员不带地址）
        /// </summary>
        public NSPPCRequest() : base(InterfaceDescription.NspUrl + "/rest.php")
        {
        }

        /// <summary>
        /// NSP请求
        /// </summary>
        /// <param name="interfaceName">请求类型</param>
        /// <param name="postData">请求体（NSPRequestBody，或已编码的表单串）</param>
        /// <param name="errorModel">错误信息</param>
        /// <returns></returns>
        public T HttpRequest(NSPRequestType interfaceName, object postData, ErrorModel errorModel = null)
        {
            if (errorModel != null)
            {
                ErrorModel = errorModel;
            }
            return base.HttpRequest(interfaceName, "POST", postData);
        }

        public override void SetHeaders()
        {
            base.SetHeaders();
            Headers.Add("x-hw-trace-id", this.TraceId);
            Headers.Add("Content-Type", "application/x-www-form-urlencoded;charset=UTF-8");
        }

        /// <summary>
        /// 请求体对象转为表单：字符串字段原样，其它字段为JSON
        /// </summary>
        protected override string GetPostString(object postData)
        {
            // A string is treated as an already encoded form and sent unchanged; null gives no
            // body, which Send then sends as an empty POST body.
            if (postData == null || postData is string)
            {
                return postData as string;
            }
            // Example: for NSPFiles with the path "/a", nsp_svc is sent as nsp.vfs.lsdir and the
            // folders list as folders=%5B%22%2Fa%22%5D, with both names and values URL-encoded.
            JObject fields = JObject.FromObject(postData);
            return string.Join("&", fields.Properties()
                .Where(p => p.Value.Type != JTokenType.Null)
                .Select(p => WebUtility.UrlEncode(p.Name) + "=" + WebUtility.UrlEncode(
                    p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None))));
        }

        /// <summary>
        /// An HTTP 401 status by itself does not count as a rejected token here; only the body
        /// status does.
        /// </summary>
        protected override bool CheckAT(T response)
        {
            // NSP_STATUS 102：凭证失效
            return !"102".Equals(GetMemberValue(response, "NSP_STATUS")?.ToString());
        }

        protected override bool CheckResponseForRetry(T response)
        {
            // Only the HTTP status decides a retry; an error reported in the NSP body with a
            // status below 500 is returned without retrying.
            return StatusCode < 500;
        }
    }
}
