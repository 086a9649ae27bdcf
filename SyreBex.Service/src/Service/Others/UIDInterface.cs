/*
 * Looks up token data and user profile data for an AT by posting it as a form field to two fixed
 * endpoints, both through the shared Post<T> helper. Post<T> returns null for an empty AT, a
 * non-200 status, an empty body or an exception inside its try block, so callers only have to test
 * for null.
 */
using SyreBex.Model.ServiceModel.Others;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Text;

namespace SyreBex.Service.Others
{
    /// <summary>
    /// 用AT查询用户ID（tokeninfo）和用户信息（userinfo）
    /// </summary>
    public static class UIDInterface
    {
        /// <summary>
        /// AT对应的用户ID
        /// </summary>
        /// <returns>失败时为null</returns>
        public static UIDResponse GetUID(string at)
        {
            return Post<UIDResponse>(InterfaceDescription.CASBaseUrl + "/oauth2/v3/tokeninfo", at);
        }

        /// <summary>
        /// AT对应的用户信息（昵称、头像）
        /// </summary>
        /// <returns>失败时为null</returns>
        public static GOpenUser GetUserInfo(string at)
        {
            return Post<GOpenUser>(InterfaceDescription.GOpenUserUrl + "/oauth2/v3/userinfo", at);
        }

        private static T Post<T>(string url, string at) where T : class
        {
            // A null or empty AT returns null before any connection is made.
            if (string.IsNullOrEmpty(at))
            {
                return null;
            }
            try
            {
                HttpWebRequest request = WebRequest.CreateHttp(url);
                request.Method = "POST";
                request.Timeout = 30 * 1000;
                request.ContentType = "application/x-www-form-urlencoded";
                HttpsHeader.SetDefaultHeaders(request.Headers);
                // The AT is URL-encoded before it goes into the form body, and ContentLength is
                // set from the encoded byte count, so characters such as + or = reach the server
                // intact.
                byte[] body = Encoding.UTF8.GetBytes("access_token=" + WebUtility.UrlEncode(at));
                request.ContentLength = body.Length;
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
                int statusCode;
                string traceId = TraceIdHelper.GetTraceId(Common.Enum.UpLogType.PCLoginLog);
                string response = PCHttpResponse.GetResponseString(url, request, traceId, out statusCode, body, true);
                if (statusCode != 200 || string.IsNullOrEmpty(response))
                {
                    LogHelper.WriteErrorLog("[UIDInterface]" + url + " answered " + statusCode);
                    return null;
                }
                // A body that is not valid JSON for T throws and is caught below, giving null; a
                // body holding the JSON literal null also deserializes to null.
                return JsonConvert.DeserializeObject<T>(response);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[UIDInterface]" + url + ":" + ex.Message);
                return null;
            }
        }
    }
}
