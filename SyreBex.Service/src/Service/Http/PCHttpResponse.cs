/*
 * Reads the answer to a prepared HttpWebRequest by running GetResponse and taking the status code,
 * headers and body, and times the exchange for the network BI log. A WebException that carries a
 * response counts as an answer, so 4xx and 5xx statuses and bodies come back like successes. Other
 * failures leave status 0 and an empty body. The two GetResponseString overloads wrap Read for
 * callers outside the request classes, and one of them also returns a named response header.
 */
using SyreBex.Utils.Helpers;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;

namespace SyreBex.Service
{
    /// <summary>
    /// 读取HttpWebRequest的应答：状态码、应答体，并记录网络BI日志
    /// </summary>
    public static class PCHttpResponse
    {
        /// <summary>
        /// 发送请求并读取应答体；expandValue传入应答头的名称，返回该应答头的值（没有时为空串）
        /// </summary>
        /// <param name="interfaceName">接口名称（日志用）</param>
        /// <param name="request">已写好请求体的请求</param>
        /// <param name="traceId">跟踪ID</param>
        /// <param name="statusCode">HTTP状态码，没有应答时为0</param>
        /// <param name="expandValue">传入应答头名称，返回其值</param>
        /// <returns>应答体，没有应答时为空串</returns>
        public static string GetResponseString(string interfaceName, HttpWebRequest request, string traceId, out int statusCode, ref string expandValue)
        {
            WebHeaderCollection headers;
            // This overload always writes the BI log and passes it no request body.
            string response = Read(interfaceName, request, traceId, out statusCode, out headers, null, true);
            // The ref value is first read as a header name and then overwritten with that header's
            // value, or with an empty string when the header is missing, empty, or no answer came.
            string name = expandValue;
            expandValue = string.Empty;
            if (headers != null && !string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(headers[name]))
            {
                expandValue = headers[name];
            }
            return response;
        }

        /// <summary>
        /// 发送请求并读取应答体
        /// </summary>
        /// <param name="interfaceName">接口名称（日志用）</param>
        /// <param name="request">已写好请求体的请求</param>
        /// <param name="traceId">跟踪ID</param>
        /// <param name="statusCode">HTTP状态码，没有应答时为0</param>
        /// <param name="postData">请求体（日志用）</param>
        /// <param name="writeNetBiLog">是否记录网络BI日志（日志上报本身不记录）</param>
        /// <returns>应答体，没有应答时为空串</returns>
        public static string GetResponseString(string interfaceName, HttpWebRequest request, string traceId, out int statusCode, byte[] postData = null, bool writeNetBiLog = true)
        {
            WebHeaderCollection headers;
            // The response headers are read but dropped by this overload.
            return Read(interfaceName, request, traceId, out statusCode, out headers, postData, writeNetBiLog);
        }

        /// <summary>
        /// 取应答；错误状态码（4xx/5xx）的应答体同样返回
        /// </summary>
        internal static string Read(string interfaceName, HttpWebRequest request, string traceId, out int statusCode, out WebHeaderCollection headers,
            object postData, bool writeNetBiLog)
        {
            // These defaults stay if no answer arrives: status 0, null headers and an empty body.
            statusCode = 0;
            headers = null;
            string response = string.Empty;
            string errorMessage = null;
            // The stopwatch times GetResponse plus reading the body, on both the success and the
            // error path.
            Stopwatch stopwatch = Stopwatch.StartNew();
            try
            {
                using (HttpWebResponse webResponse = (HttpWebResponse)request.GetResponse())
                {
                    statusCode = (int)webResponse.StatusCode;
                    headers = webResponse.Headers;
                    response = ReadBody(webResponse);
                }
            }
            catch (WebException ex)
            {
                errorMessage = ex.Message;
                // ex.Response is null for failures with no HTTP answer, such as timeouts or
                // aborts; then only the message is kept.
                HttpWebResponse webResponse = ex.Response as HttpWebResponse;
                if (webResponse != null)
                {
                    using (webResponse)
                    {
                        // errorMessage stays set even when a status and body are read, so the BI
                        // log gets both the HTTP error and its body.
                        statusCode = (int)webResponse.StatusCode;
                        headers = webResponse.Headers;
                        response = ReadBody(webResponse);
                    }
                }
                LogHelper.WriteNetLog("[PCHttpResponse]{0} {1} failed: {2}", interfaceName, request.RequestUri, ex.Message);
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                LogHelper.WriteNetLog("[PCHttpResponse]{0} {1} failed: {2}", interfaceName, request.RequestUri, ex.Message);
            }
            stopwatch.Stop();
            if (writeNetBiLog)
            {
                try
                {
                    // Failures in BI logging are caught so they cannot discard a response that was
                    // already read.
                    BiLogManager.Instance.WriteNetBiLog(request, statusCode, errorMessage, traceId, stopwatch.ElapsedMilliseconds, response, postData);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog("[PCHttpResponse]WriteNetBiLog:" + ex.Message);
                }
            }
            return response;
        }

        private static string ReadBody(HttpWebResponse webResponse)
        {
            using (Stream stream = webResponse.GetResponseStream())
            {
                // A response without a stream is read as an empty body.
                if (stream == null)
                {
                    return string.Empty;
                }
                Stream body = stream;
                string encoding = webResponse.ContentEncoding ?? string.Empty;
                // Only gzip is checked, by a case-insensitive substring match on Content-Encoding,
                // so "GZIP" and "x-gzip" both match.
                if (encoding.IndexOf("gzip", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    body = new GZipStream(stream, CompressionMode.Decompress);
                }
                // The body is always decoded as UTF-8, whatever charset the answer declares.
                // Disposing the reader also closes the gzip wrapper and the network stream.
                using (StreamReader reader = new StreamReader(body, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
