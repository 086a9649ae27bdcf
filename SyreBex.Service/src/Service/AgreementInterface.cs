/*
 * Signs or declines user agreements by posting a URL-encoded form to the agreement service on a
 * worker task. Callers get the one instance through Instance() and then call SignAgreement, which
 * builds one entry per agreement type, posts it with the access token and returns the parsed JSON
 * reply or null.
 */
using SyreBex.Model;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace SyreBex.Service
{
    /// <summary>
    /// 协议服务：签署用户协议（表单：access_token、request = {"signInfo":[...]}）
    /// </summary>
    public class AgreementInterface
    {
        /// <summary>
        /// The Lazy uses its default thread-safe mode, so the instance is created once, on the
        /// first Instance() call.
        /// </summary>
        private static readonly Lazy<AgreementInterface> lazy = new Lazy<AgreementInterface>(() => new AgreementInterface());

        private AgreementInterface()
        {
        }

        /// <summary>
        /// 单例
        /// </summary>
        public static AgreementInterface Instance()
        {
            return lazy.Value;
        }

        /// <summary>
        /// 签署（或拒绝）协议
        /// </summary>
        /// <param name="at">访问凭证</param>
        /// <param name="services">协议类型，逗号分隔</param>
        /// <param name="country">国家码</param>
        /// <param name="language">语言码</param>
        /// <param name="isAgree">是否同意</param>
        /// <returns>应答（errorCode为"0"表示成功）；没有应答时为null</returns>
        public Task<JObject> SignAgreement(string at, string services, string country, string language, bool isAgree)
        {
            return Task.Run(() =>
            {
                try
                {
                    // A services value such as "1,2 3" splits into 1, 2 and 3, and each entry
                    // shares country, language and isAgree. A token that is not a short makes
                    // short.Parse throw, which ends up in the catch block.
                    RequestSignInfo request = new RequestSignInfo
                    {
                        signInfo = (services ?? string.Empty).Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                            .Select(s => new SignAgreement { agrType = short.Parse(s), country = country, language = language, isAgree = isAgree })
                            .ToList()
                    };
                    // Both values are URL-encoded, so the braces and quotes in the JSON come
                    // through the form body intact.
                    string body = "access_token=" + WebUtility.UrlEncode(at) + "&request=" + WebUtility.UrlEncode(JsonConvert.SerializeObject(request));
                    string url = InterfaceDescription.AgreementUrl + "/agreementservice/user/sign";
                    HttpWebRequest webRequest = WebRequest.CreateHttp(url);
                    webRequest.Method = "POST";
                    webRequest.Timeout = 30 * 1000;
                    webRequest.ContentType = "application/x-www-form-urlencoded;charset=UTF-8";
                    HttpsHeader.SetDefaultHeaders(webRequest.Headers);
                    byte[] data = Encoding.UTF8.GetBytes(body);
                    webRequest.ContentLength = data.Length;
                    using (var stream = webRequest.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }
                    int statusCode;
                    string response = PCHttpResponse.GetResponseString("SignAgreement", webRequest, string.Empty, out statusCode, data, true);
                    // An empty reply gives null instead of a parse error. A reply that is not a
                    // JSON object makes the parse throw, and the catch block handles it.
                    return string.IsNullOrEmpty(response) ? null : JObject.Parse(response);
                }
                catch (Exception ex)
                {
                    // Every failure, including network errors, is logged and returned as null, the
                    // same result as an empty reply.
                    LogHelper.WriteErrorLog("[AgreementInterface]SignAgreement:" + ex.Message);
                    return null;
                }
            });
        }
    }
}
