using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service.UpDownLoad.Drive
{
    /// <summary>
    /// 分片数据上传（PUT到OBS地址）。One instance sends one slice.
    /// </summary>
    public class DriveUploadHttp : BaseHttp
    {
        /// <summary>
        /// Bytes written per step; progress is reported and IsStop checked between steps.
        /// </summary>
        private const int ChunkSize = 64 * 1024;

        /// <summary>
        /// Set from another thread to abort the slice being sent.
        /// </summary>
        public bool IsStop { get; set; }

        /// <summary>
        /// Raised after each chunk with the number of plain-file bytes it stands for (bytes sent
        /// divided by the progress ratio).
        /// </summary>
        public event Action<long> UpLoadedLengthChanged;

        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="url">OBS地址</param>
        /// <param name="headers">服务端要求携带的请求头</param>
        public DriveUploadHttp(string url, Dictionary<string, string> headers) : base(url)
        {
            HttpRequest.Method = "PUT";
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> header in headers)
                {
                    SetHeader(HttpRequest, header.Key, header.Value);
                }
            }
        }

        /// <summary>
        /// 上传分片，返回HTTP状态码文本（成功为"200"）；未收到应答或被停止时返回""
        /// </summary>
        /// <param name="traceId"></param>
        /// <param name="postdatabytes">分片数据（已加密）</param>
        /// <param name="timeOut"></param>
        /// <param name="progressRatio">加密后长度/原始长度</param>
        /// <returns></returns>
        public override string GetResponse(string traceId, byte[] postdatabytes = null, int timeOut = 100 * 1000, double progressRatio = 1)
        {
            byte[] body = postdatabytes ?? new byte[0];
            try
            {
                if (!string.IsNullOrEmpty(traceId))
                {
                    HttpRequest.Headers["x-hw-trace-id"] = traceId;
                }
                HttpRequest.Timeout = timeOut;
                HttpRequest.ReadWriteTimeout = timeOut;
                HttpRequest.AllowWriteStreamBuffering = false;
                HttpRequest.ContentLength = body.Length;
                using (Stream requestStream = HttpRequest.GetRequestStream())
                {
                    for (int offset = 0; offset < body.Length; offset += ChunkSize)
                    {
                        if (IsStop)
                        {
                            HttpRequest.Abort();
                            return "";
                        }
                        int count = Math.Min(ChunkSize, body.Length - offset);
                        requestStream.Write(body, offset, count);
                        UpLoadedLengthChanged?.Invoke((long)(count / (progressRatio > 0 ? progressRatio : 1)));
                    }
                }
                using (HttpWebResponse response = (HttpWebResponse)HttpRequest.GetResponse())
                {
                    return ((int)response.StatusCode).ToString();
                }
            }
            catch (WebException ex)
            {
                LogHelper.WriteErrorLog("[DriveUploadHttp]" + ex.Message);
                HttpWebResponse response = ex.Response as HttpWebResponse;
                if (response != null)
                {
                    using (response)
                    {
                        return ((int)response.StatusCode).ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[DriveUploadHttp]" + ex.Message);
            }
            return "";
        }
    }
}
