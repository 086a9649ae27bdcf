/*
 * Sends the drive call once more, with its method and body, to read what the server answers,
 * including the body of an HTTP error reply. The answer is then checked for the DATA_MIGRATING
 * marker. CheckDriveDataMigratingState builds the request and calls the overridden GetResponse,
 * which adds the trace and bearer headers and returns the body text, or "" when nothing arrives.
 * When the marker is found, the shared user flag is set and the app is asked to show its migration
 * window.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using SyreBex.Global;
using SyreBex.Service.Static;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service.UpDownLoad.Drive
{
    /// <summary>
    /// 网盘迁移状态检查：a drive call that failed is sent once more here, so that its error body
    /// can be read. A DATA_MIGRATING reason marks the user as migrating and opens the migration
    /// window.
    /// </summary>
    public class DriveDataMigratingHandler : BaseHttp
    {
        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="fullUrl">失败请求的完整地址</param>
        public DriveDataMigratingHandler(string fullUrl) : base(fullUrl)
        {
        }

        /// <summary>
        /// 重发请求并检查迁移状态
        /// </summary>
        /// <param name="interfaceName">接口类型（用于traceId）</param>
        /// <param name="response">应答报文，失败时为错误报文</param>
        /// <param name="body">请求报文，GET时为空</param>
        /// <param name="method">请求方法</param>
        /// <returns>是否迁移中</returns>
        public bool CheckDriveDataMigratingState(DriveRequestType interfaceName, out string response, string body, string method)
        {
            // An empty method falls back to GET. The name is upper-cased, so "get" and "GET" both
            // skip the body on the next line.
            HttpRequest.Method = string.IsNullOrEmpty(method) ? "GET" : method.ToUpperInvariant();
            // A body is sent only for a non-GET method with non-empty text, encoded as UTF-8. Null
            // data makes GetResponse send no content.
            byte[] data = string.IsNullOrEmpty(body) || HttpRequest.Method == "GET" ? null : Encoding.UTF8.GetBytes(body);
            // The trace id is built from the interface type. GetResponse blocks until a reply
            // arrives or the request fails.
            response = GetResponse(InterfaceTraceID.CreateTraceID(interfaceName), data);
            // This is a plain substring test over the whole reply, so the marker counts wherever
            // it appears. An empty reply ("") never matches.
            if (!response.Contains("DATA_MIGRATING"))
            {
                return false;
            }
            LogHelper.WriteErrorLog("DATA_MIGRATING");
            // The shared flag is set before the window call, so it stays set even when there is no
            // App instance and the call is skipped.
            ShareData.UserInfo.DoPreDataMigrating = true;
            AppManager.Instance.App?.OpenDataMigratingWindow();
            return true;
        }

        /// <summary>
        /// 发送请求，返回应答报文；HTTP错误时返回错误报文，无应答时返回""
        /// </summary>
        public override string GetResponse(string traceId, byte[] postdatabytes = null, int timeOut = 100 * 1000, double progressRatio = 1)
        {
            try
            {
                // When the timing check refuses requests, nothing is sent, and the empty reply
                // makes the caller report "not migrating".
                if (!DataTimingCheck.CheckAllowHttpRequest())
                {
                    return "";
                }
                HttpRequest.Timeout = timeOut;
                HttpRequest.Headers["traceId"] = traceId;
                // The bearer value is read from ShareData.UserInfo.AT at send time.
                HttpRequest.Headers["Authorization"] = "Bearer " + ShareData.UserInfo.AT;
                if (postdatabytes != null)
                {
                    HttpRequest.ContentType = "application/json";
                    // The body is written before GetResponse because the request must be fully
                    // sent before the reply can be read.
                    using (Stream requestStream = HttpRequest.GetRequestStream())
                    {
                        requestStream.Write(postdatabytes, 0, postdatabytes.Length);
                    }
                }
                using (WebResponse webResponse = HttpRequest.GetResponse())
                {
                    return ReadBody(webResponse);
                }
            }
            catch (WebException ex)
            {
                // An HTTP error status arrives here together with a response. Its body holds the
                // error text with the reason, so it is returned just like a success body.
                if (ex.Response != null)
                {
                    using (ex.Response)
                    {
                        return ReadBody(ex.Response);
                    }
                }
                // No response at all, for example after a timeout or a refused connection, is
                // logged and falls through to the empty reply.
                LogHelper.WriteErrorLog("[DriveDataMigratingHandler]" + ex.Message);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[DriveDataMigratingHandler]" + ex.Message);
            }
            return "";
        }

        private static string ReadBody(WebResponse webResponse)
        {
            // The body is decoded as UTF-8 whatever charset the reply declares. Disposing the
            // reader also disposes the response stream.
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
