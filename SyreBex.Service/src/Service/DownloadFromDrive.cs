/*
 * Opens a readable HTTP stream for downloading a file, optionally resuming from a byte offset, and
 * hands the open stream back to the caller. The caller owns the returned stream and should close
 * it to release the response and its connection. Status and length come back through out
 * parameters. On any failure it logs to the error log and the operation log and returns null,
 * leaving contentLength at 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service
{
    /// <summary>
    /// 文件下载助手
    /// </summary>
    public class DownloadFromDrive : DownLoadHelper
    {
       
        public override Stream GetStream(string filePathOrUrl, out int statusCode, out long contentLength, long startPosition = 0,
            int timeout=0, string traceid = "", Dictionary<string, string> headers = null)
        {
            contentLength = 0L;
            HttpWebResponse response = null;
            try
            {
                // This sets the protocol for the whole process, so every later request made
                // through ServicePointManager also uses TLS 1.2 only.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(filePathOrUrl);
                request.KeepAlive = false;
                // HttpWebRequest rejects a timeout below -1; a zero timeout keeps the request's
                // default.
                if (timeout != 0) request.Timeout = timeout;
                // The ServicePoint is shared by all requests to the same host, so this limit
                // applies process-wide for that host and not just to this request.
                request.ServicePoint.ConnectionLimit = 1000;
                request.AllowWriteStreamBuffering = false;
                // Clearing first means only the caller's headers plus those set below are sent.
                request.Headers.Clear();

                // 补充header
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> keyValuePair in headers)
                    {
                        switch (keyValuePair.Key.ToLowerInvariant())
                        {
                            // These names are restricted on WebHeaderCollection and must go
                            // through properties. The match ignores case.
                            case "content-type":
                                request.ContentType = keyValuePair.Value;
                                break;
                            case "host":
                                request.Host = keyValuePair.Value;
                                break;
                            case "user-agent":
                                request.UserAgent = keyValuePair.Value;
                                break;
                            default:
                                request.Headers.Add(keyValuePair.Key, keyValuePair.Value);
                                break;
                        }
                    }
                }
                // AddRange(1000) sends "Range: bytes=1000-", asking for everything from offset
                // 1000 to the end; offset 0 sends no Range and fetches the whole file.
                if (startPosition > 0)
                {
                    request.AddRange(startPosition);
                }
                // GetResponse throws WebException for 4xx/5xx statuses, so this line only
                // continues on success.
                response = (HttpWebResponse)request.GetResponse();
                statusCode = (int)response.StatusCode;
                // ContentLength is -1 when the server sends no length; for a range request it
                // counts only the remaining bytes, not the full file size.
                contentLength = response.ContentLength;
                // The response is not disposed here because disposing it would close the stream
                // being returned.
                return response?.GetResponseStream();
            }
            catch (WebException ex)
            {
                response?.Close();
                response?.Dispose();
                var exResponse = (HttpWebResponse)ex.Response;
                // Status 1 marks a failure with no HTTP response at all, such as DNS failure,
                // refused connection or timeout, so callers can tell it apart from a real server
                // status.
                statusCode = exResponse != null ? (int)exResponse.StatusCode : 1;
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(Common.Enum.UpLogType.DownLoadFileByGetStreamException, new Dictionary<string, object> { { "DownloadFromDrive", this.GetType().Name }, { "Exception", ex.Message } });
            }
            catch (Exception ex)
            {
                response?.Close();
                response?.Dispose();
                statusCode = 1;
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(Common.Enum.UpLogType.DownLoadFileByGetStreamException, new Dictionary<string, object> { { "DownloadFromDrive", this.GetType().Name }, { "Exception", ex.Message } });
            }

            return null;
        }
    }
}
