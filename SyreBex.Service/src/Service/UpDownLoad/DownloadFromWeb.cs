/*
 * Opens HTTP(S) downloads for DownLoadHelper. GetStream builds an HttpWebRequest, applies the
 * default and given headers, an optional timeout and a resume range, and returns the response body
 * for Download or DriveDownload to read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service
{
    /// <summary>
    /// 网络文件下载（云相册、云盘地址）
    /// </summary>
    public class DownloadFromWeb : DownLoadHelper
    {
        /// <summary>
        /// GET with the client's default headers plus the given ones; a start position above 0
        /// asks for the rest of the file with a Range header. Returns null on any failure, with
        /// the HTTP status (1 when no reply came).
        /// </summary>
        public override Stream GetStream(string filePathOrUrl, out int statusCode, out long contentLength, long startPosition = 0,
            int timeout = 0, string traceid = "", Dictionary<string, string> headers = null)
        {
            contentLength = 0L;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(filePathOrUrl);
                HttpsHeader.SetDefaultHeaders(request.Headers);
                // A timeout of 0 keeps the framework defaults. A positive value, in milliseconds,
                // limits both the wait for the response and each read from the returned stream.
                if (timeout > 0)
                {
                    request.Timeout = timeout;
                    request.ReadWriteTimeout = timeout;
                }
                if (!string.IsNullOrEmpty(traceid))
                {
                    request.Headers["x-hw-trace-id"] = traceid;
                }
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> header in headers)
                    {
                        // The indexer replaces headers with the same name, so given headers
                        // override the defaults and the trace id.
                        request.Headers[header.Key] = header.Value;
                    }
                }
                if (startPosition > 0)
                {
                    // Asks for bytes from startPosition to the end; with a ranged reply,
                    // contentLength then counts only the remaining bytes.
                    request.AddRange(startPosition);
                }
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                statusCode = (int)response.StatusCode;
                contentLength = response.ContentLength;
                // The response is not closed here; closing the returned stream, as Stop and
                // Dispose do, releases it.
                return response.GetResponseStream();
            }
            catch (WebException ex)
            {
                // Error statuses arrive as WebException. The status is read from the attached
                // response, which is then closed because no stream is returned.
                HttpWebResponse exResponse = ex.Response as HttpWebResponse;
                statusCode = exResponse != null ? (int)exResponse.StatusCode : 1;
                exResponse?.Close();
                LogHelper.WriteErrorLog("[DownloadFromWeb]" + ex.Message);
            }
            catch (Exception ex)
            {
                statusCode = 1;
                LogHelper.WriteErrorLog("[DownloadFromWeb]" + ex.Message);
            }
            return null;
        }
    }
}
