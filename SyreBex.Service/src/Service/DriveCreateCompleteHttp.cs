/*
 * Sends the POST that tells the drive service a multipart upload is complete, and returns the
 * response body as text. There are two entry points: one builds a trace id from an interface enum
 * and reports the status code and error body, the other sends bytes the caller already encoded.
 * Both refuse to send when DataTimingCheck disallows HTTP requests, and both return "" on that
 * refusal or on any failure after logging it. They write to the same HttpRequest, which can only
 * be sent once, so each instance serves one call.
 */
using SyreBex.Global;
using System;
using System.IO;
using System.Net;
using System.Text;
using SyreBex.Service.Static;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service
{
    /// <summary>
    /// Drive分片上传全部完成的Http
    /// </summary>
    public class DriveCreateCompleteHttp : BaseHttp
    {
        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="url">URL</param>
        public DriveCreateCompleteHttp(string url) : base(url)
        {
            // The method must be set before GetRequestStream is called, which is why it is fixed
            // here rather than per call.
            HttpRequest.Method = "POST";
        }

        /// <summary>
        /// 呼叫完成后，获取响应
        /// </summary>
        /// <param name="interfaceName">接口名</param>
        /// <param name="json">Json报文</param>
        /// <param name="statusCode">statusCode</param>
        /// <param name="errorMessage">错误信息</param>
        /// <returns>响应报文</returns>
        public string GetCreateCompleteResponse(object interfaceName, String json, out int statusCode, out string errorMessage)
        {
            string resp = null;
            statusCode = -1;
            errorMessage = "";
            try
            {
                // When requests are blocked it returns "" with statusCode still -1, so callers
                // can't tell this from a network failure by the return value alone.
                if (!DataTimingCheck.CheckAllowHttpRequest())
                {
                    // 断流后禁止发送请求
                    LogHelper.WriteDebugLog("After ATLost  request " + interfaceName);
                    return "";
                }
                // A non-enum interfaceName sends nothing and returns "", because the trace id can
                // only be built from an enum.
                if (interfaceName is Enum)
                {

                    String traceId = InterfaceTraceID.CreateTraceID(interfaceName);
                    // Headers.Add appends, so a second call on the same instance would add
                    // duplicate traceId and Authorization values.
                    HttpRequest.Headers.Add("traceId", traceId);
                    HttpRequest.Headers.Add("Authorization", "Bearer " + ShareData.UserInfo.AT);
                    // The body always returns on its first pass, so this runs at most once and
                    // never retries.
                    while (resp == null)
                    {
                        byte[] postdatabytes = Encoding.UTF8.GetBytes(json);
                        using (Stream rs = HttpRequest?.GetRequestStream())
                        {
                            if (rs != null)
                            {
                                rs.Write(postdatabytes, 0, postdatabytes.Length);
                            }
                        }
                        // A non-success status throws WebException here, which is handled below.
                        HttpWebResponse response = (HttpWebResponse)HttpRequest.GetResponse();
                        statusCode = (int)response.StatusCode;
                        using (Stream respStream = response.GetResponseStream())
                        {
                            using (StreamReader rdr = new StreamReader(respStream, Encoding.UTF8))
                            {
                                resp = rdr.ReadToEnd();
                            }
                        }
                        return resp;
                    }

                    return resp;
                }
                return "";
            }
            catch (WebException ex)
            {
                // For HTTP errors, the server's status and body are passed out through statusCode
                // and errorMessage, while the method still returns "".
                var response = (HttpWebResponse)ex.Response;
                if (response != null)
                {
                    statusCode = (int)response.StatusCode;
                    using (Stream respStream = response.GetResponseStream())
                    {
                        using (StreamReader rdr = new StreamReader(respStream, Encoding.UTF8))
                        {
                            errorMessage = rdr.ReadToEnd();
                           
                        }
                    }
                }
                LogHelper.WriteErrorLog(errorMessage);
            }
            catch (Exception ex)
            {
                // Failures without an HTTP response leave statusCode at -1 and errorMessage empty.
                LogHelper.WriteErrorLog(ex.Message);
            }
            return "";
        }

        /// <summary>
        /// 发送已编码的报文，返回应答报文；失败时返回""
        /// </summary>
        /// <param name="traceId">traceId</param>
        /// <param name="postdatabytes">报文</param>
        /// <param name="timeOut">超时</param>
        /// <param name="progressRatio">未使用</param>
        /// <returns>应答报文</returns>
        public override string GetResponse(string traceId, byte[] postdatabytes = null, int timeOut = 100 * 1000, double progressRatio = 1)
        {
            try
            {
                if (!DataTimingCheck.CheckAllowHttpRequest())
                {
                    return "";
                }
                HttpRequest.Timeout = timeOut;
                // The indexer replaces any existing value instead of appending, unlike the Add
                // calls in GetCreateCompleteResponse.
                HttpRequest.Headers["traceId"] = traceId;
                HttpRequest.Headers["Authorization"] = "Bearer " + ShareData.UserInfo.AT;
                // A null payload is sent as an empty body so the write below still runs.
                byte[] body = postdatabytes ?? new byte[0];
                using (Stream rs = HttpRequest.GetRequestStream())
                {
                    rs.Write(body, 0, body.Length);
                }
                // Both the response and the reader are disposed, so the connection is released
                // once the body has been read.
                using (HttpWebResponse response = (HttpWebResponse)HttpRequest.GetResponse())
                using (StreamReader rdr = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    return rdr.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged, and the status code is not reported, so an HTTP
                // error looks the same to the caller as a blocked request.
                LogHelper.WriteErrorLog(ex.Message);
            }
            return "";
        }
    }
}
