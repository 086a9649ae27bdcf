/*
 * Sends a POST with a JSON body to an OM config endpoint and turns the answer text into a model
 * with Newtonsoft.Json. One constructor builds the body for a changes query from a config name and
 * a local version; the other takes a ready-made body. GetCloudConfigResponse adds a trace id,
 * sends the body as UTF-8 through the overridden GetResponse and deserializes the reply, giving
 * default(T) for an empty one.
 */
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace SyreBex.Service.Static
{
    /// <summary>
    /// OM配置请求：查询配置变化（changes）或取某个配置；HTTP错误以WebException抛给调用方
    /// </summary>
    public class OMCloudConfigRequest : BaseHttp
    {
        /// <summary>
        /// JSON request body, sent as UTF-8. A null body goes out as zero bytes.
        /// </summary>
        private readonly string body;

        /// <summary>
        /// 查询配置变化：请求体列出要查询的配置及本地版本
        /// </summary>
        /// <param name="url">changes地址</param>
        /// <param name="config">配置名</param>
        /// <param name="version">本地版本</param>
        public OMCloudConfigRequest(string url, string config, long version) : base(url)
        {
            // For config CloudPCSpace and version 3, this produces
            // {"configs":[{"key":"CloudPCSpace","version":3}]}.
            body = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "configs", new[] { new Dictionary<string, object> { { "key", config }, { "version", version } } } }
            });
        }

        /// <summary>
        /// 取配置：请求体由调用方给出
        /// </summary>
        public OMCloudConfigRequest(string url, string body) : base(url)
        {
            this.body = body;
        }

        /// <summary>
        /// 发送请求并把应答转为T
        /// </summary>
        /// <param name="config">配置名（日志用）</param>
        public T GetCloudConfigResponse<T>(string config)
        {
            // Errors from sending are not caught here, so WebException and JSON errors reach the
            // caller.
            string response = GetResponse(TraceIdHelper.GetTraceId(Common.Enum.UpLogType.OMCloudConfigeLog), Encoding.UTF8.GetBytes(body ?? string.Empty));
            LogHelper.WriteTraceLog("[OMCloudConfigRequest]" + config + " " + Url + " answered");
            return string.IsNullOrEmpty(response) ? default(T) : JsonConvert.DeserializeObject<T>(response);
        }

        /// <summary>
        /// Replaces the base send with a POST carrying a JSON content type and the trace id header.
        /// timeOut is in milliseconds, so the default 100 * 1000 is 100 seconds.
        /// </summary>
        public override string GetResponse(string traceId, byte[] postdatabytes = null, int timeOut = 100 * 1000, double progressRatio = 1)
        {
            HttpRequest.Method = "POST";
            HttpRequest.Timeout = timeOut;
            HttpRequest.ContentType = "application/json;charset=UTF-8";
            HttpsHeader.SetHeaderValue(HttpRequest.Headers, "x-hw-trace-id", traceId);
            // ContentLength has to be set before the request stream is opened. A null payload
            // becomes an empty array, which gives a length of 0.
            postdatabytes = postdatabytes ?? new byte[0];
            HttpRequest.ContentLength = postdatabytes.Length;
            using (Stream stream = HttpRequest.GetRequestStream())
            {
                stream.Write(postdatabytes, 0, postdatabytes.Length);
            }
            // HttpWebRequest.GetResponse throws WebException for HTTP error statuses. It isn't
            // caught here, so the caller receives it.
            using (HttpWebResponse response = (HttpWebResponse)HttpRequest.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
