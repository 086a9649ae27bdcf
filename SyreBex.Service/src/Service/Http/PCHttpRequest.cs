/*
 * Base class for all interface requests: it builds headers, address and body, sends with
 * HttpWebRequest, reads through PCHttpResponse.Read and deserializes to T. HttpRequest makes up to
 * three attempts. Each attempt asks DataTimingCheck whether token-based requests are allowed, and
 * the request is re-sent after a network failure or when CheckResponseForRetry says so. A token
 * rejection triggers one refresh and one recursive re-send. Status, raw text and error details are
 * stored on the instance, so one object serves one call at a time. CancelRequest may run on
 * another thread.
 */
using SyreBex.Model.ServiceModel;
using SyreBex.Service.Static;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;

namespace SyreBex.Service
{
    /// <summary>
    /// 所有接口请求的基类：地址 = 基础地址 + 接口枚举的InterfaceDescriptionType.InterfaceAddress（或显式地址），
    /// 请求头 = HttpsHeader默认头 + 子类SetHeaders + 调用方附加头，请求体与应答均为JSON。
    /// CheckAT为false时用RT刷新AT后重发一次；CheckResponseForRetry为false时重发（最多MaxTryTimes次）。
    /// </summary>
    /// <typeparam name="T">应答类型</typeparam>
    public abstract class PCHttpRequest<T>
    {
        #region Fields

        /// <summary>
        /// 一次调用最多发送的次数
        /// </summary>
        protected const int MaxTryTimes = 3;

        /// <summary>
        /// Null members are left out of JSON bodies instead of being sent as null.
        /// </summary>
        private static readonly JsonSerializerSettings PostDataSettings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

        /// <summary>
        /// Guards currentRequest, which Send sets and clears and which CancelRequest aborts from
        /// another thread.
        /// </summary>
        private readonly object requestLocker = new object();
        private HttpWebRequest currentRequest;
        /// <summary>
        /// Volatile so a cancel set on another thread is seen by the loop and by Send without
        /// taking the lock.
        /// </summary>
        private volatile bool isCanceled;

        #endregion

        #region Constructors

        /// <param name="baseUrl">服务基础地址（InterfaceDescription）</param>
        protected PCHttpRequest(string baseUrl)
        {
            BaseUrl = baseUrl;
            Headers = new Dictionary<string, string>();
            // 60,000 ms, used in Send for both Timeout and ReadWriteTimeout.
            Timeout = 60 * 1000;
        }

        #endregion

        #region Properties

        /// <summary>
        /// 服务基础地址
        /// </summary>
        public string BaseUrl { get; protected set; }

        /// <summary>
        /// 本次请求的请求头（SetHeaders填写）
        /// </summary>
        public Dictionary<string, string> Headers { get; set; }

        /// <summary>
        /// 本次请求的跟踪ID
        /// </summary>
        public string TraceId { get; protected set; }

        /// <summary>
        /// 显式地址：绝对地址，或基础地址下的路径（含查询串）；为空时用接口枚举的地址
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// 调用方附加的请求头（如Lock-Token）
        /// </summary>
        public Dictionary<string, string> RequestHeaders { get; set; }

        /// <summary>
        /// 调用方传入的错误信息，请求后填写跟踪ID、接口和错误
        /// </summary>
        public ErrorModel ErrorModel { get; set; }

        /// <summary>
        /// 超时（毫秒）
        /// </summary>
        public int Timeout { get; set; }

        /// <summary>
        /// 最后一次应答的HTTP状态码（没有应答时为0）
        /// </summary>
        public int StatusCode { get; private set; }

        /// <summary>
        /// 最后一次应答的原文
        /// </summary>
        public string ResponseText { get; private set; }

        #endregion

        #region Request

        /// <summary>
        /// 发送请求并把应答反序列化为T
        /// </summary>
        /// <param name="interfaceName">接口枚举值（地址和跟踪ID取自其特性）</param>
        /// <param name="method">GET/POST/PUT/DELETE（不区分大小写）</param>
        /// <param name="postData">请求体：字符串原样发送，其它对象序列化为JSON</param>
        /// <param name="headers">附加请求头</param>
        /// <param name="isRetry">是否为刷新AT后的重发（重发不再刷新AT）</param>
        /// <returns>应答；被拒绝、取消或没有可用应答时为default(T)</returns>
        public T HttpRequest(object interfaceName, string method, object postData, Dictionary<string, string> headers = null, bool isRetry = false)
        {
            T response = default(T);
            // Cleared at the start of each call, so a cancel made before the call starts has no
            // effect on it.
            isCanceled = false;
            // Read once per call; an override returning false skips both the DataTimingCheck
            // permission check and CheckAT.
            bool needAccessToken = NeedAccessToken(interfaceName);
            for (int tryTimes = 1; tryTimes <= MaxTryTimes; tryTimes++)
            {
                // Checked before every attempt, so a token lost between retries stops the loop;
                // the refusal is written to ErrorModel and default(T) is returned.
                if (needAccessToken && !DataTimingCheck.CheckAllowHttpRequest())
                {
                    LogHelper.WriteNetLog("[PCHttpRequest]{0} refused: access token lost or restart pending", interfaceName);
                    SetError(interfaceName, "request refused: access token lost or restart pending");
                    return default(T);
                }

                bool received;
                // Per-call headers replace RequestHeaders completely rather than being merged with
                // them.
                response = Send(interfaceName, method, postData, headers ?? RequestHeaders, out received);
                if (isCanceled)
                {
                    return default(T);
                }
                // A missing answer (status 0) uses up an attempt with no delay; if all three
                // attempts fail this way, the default(T) from the last Send is returned.
                if (!received)
                {
                    // 没有应答（网络错误）时重发
                    continue;
                }
                if (needAccessToken && !CheckAT(response))
                {
                    LogHelper.WriteNetLog("[PCHttpRequest]{0} access token rejected, traceId:{1}", interfaceName, TraceId);
                    // The refresh is tried only on a first pass. The re-send passes isRetry true
                    // and gets its own three attempts, so a second rejection returns that response
                    // instead of recursing again.
                    if (!isRetry && DataTimingCheck.ATCheckAndUpdate(DateTime.Now, false))
                    {
                        return HttpRequest(interfaceName, method, postData, headers, true);
                    }
                    // Also reached when the refresh fails, so the caller gets the rejected
                    // response.
                    return response;
                }
                if (CheckResponseForRetry(response))
                {
                    return response;
                }
                LogHelper.WriteNetLog("[PCHttpRequest]{0} answer asks for a retry ({1}/{2}), traceId:{3}", interfaceName, tryTimes, MaxTryTimes, TraceId);
                if (tryTimes < MaxTryTimes)
                {
                    // The delay grows with each attempt: 200 ms after the first and 400 ms after
                    // the second. There is no wait after the third, because the loop ends.
                    Thread.Sleep(200 * tryTimes);
                }
            }
            // After three retry-worthy answers, the last one is returned as it is, so a caller can
            // receive a 5xx body.
            return response;
        }

        /// <summary>
        /// 取消正在进行的请求
        /// </summary>
        public void CancelRequest()
        {
            // The flag is set before the lock, so a Send that has not yet stored its request still
            // sees the cancel at its own check after storing.
            isCanceled = true;
            lock (requestLocker)
            {
                try
                {
                    // Aborting makes a blocked GetResponse or request-stream write fail with a
                    // WebException, caught in Read or Send; HttpRequest then sees the flag and
                    // returns default(T).
                    currentRequest?.Abort();
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog("[PCHttpRequest]CancelRequest:" + ex.Message);
                }
            }
        }

        /// <summary>
        /// 默认请求头（HttpsHeader.DefaultHeaders）；子类在此之后添加自己的头
        /// </summary>
        public virtual void SetHeaders()
        {
            // A fresh copy is made each time, so headers added for one attempt or by the caller
            // never reach HttpsHeader.DefaultHeaders or the next attempt.
            Headers = new Dictionary<string, string>(HttpsHeader.DefaultHeaders);
        }

        /// <summary>
        /// 接口是否用AT访问；不用AT的接口（如换取凭证）不受AT失效的限制，也不检查AT
        /// </summary>
        protected virtual bool NeedAccessToken(object interfaceName)
        {
            return true;
        }

        /// <summary>
        /// AT是否有效；false时刷新AT后重发
        /// </summary>
        protected abstract bool CheckAT(T response);

        /// <summary>
        /// 应答是否可用；false时重发
        /// </summary>
        protected abstract bool CheckResponseForRetry(T response);

        /// <summary>
        /// 请求地址：显式地址优先（路径时拼在基础地址后），否则为基础地址 + 接口地址
        /// </summary>
        protected virtual string GetRequestUrl(object interfaceName)
        {
            if (!string.IsNullOrEmpty(Url))
            {
                return Url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || Url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)
                    ? Url : BaseUrl + Url;
            }
            InterfaceDescriptionType description = AttributesHelper<InterfaceDescriptionType>.GetCommonType(interfaceName);
            // An enum value without an InterfaceDescriptionType attribute sends to the bare base
            // address.
            return BaseUrl + (description == null ? string.Empty : description.InterfaceAddress);
        }

        /// <summary>
        /// 请求体文本
        /// </summary>
        protected virtual string GetPostString(object postData)
        {
            if (postData == null)
            {
                return null;
            }
            string text = postData as string;
            // A string is sent verbatim, so callers can pass JSON they have already serialized.
            return text ?? JsonConvert.SerializeObject(postData, PostDataSettings);
        }

        /// <summary>
        /// 应答文本转为T
        /// </summary>
        protected virtual T ParseResponse(string responseText)
        {
            // When T is string the raw text is returned, even if it is empty.
            if (typeof(T) == typeof(string))
            {
                return (T)(object)responseText;
            }
            if (string.IsNullOrWhiteSpace(responseText))
            {
                return default(T);
            }
            // Malformed JSON throws here. Send's catch then returns default(T), but received is
            // already true, so the attempt is not re-sent as a network failure.
            return JsonConvert.DeserializeObject<T>(responseText);
        }

        /// <summary>
        /// 读取应答对象的成员（字段或属性）值，成员不存在时为null
        /// </summary>
        protected static object GetMemberValue(object obj, string name)
        {
            if (obj == null)
            {
                return null;
            }
            Type type = obj.GetType();
            // The lookup ignores case and tries public instance fields before properties, so
            // "code" also matches a Code property.
            FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
            if (field != null)
            {
                return field.GetValue(obj);
            }
            PropertyInfo property = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
            // Indexers are skipped because reading them would need arguments.
            return property != null && property.GetIndexParameters().Length == 0 ? property.GetValue(obj, null) : null;
        }

        private T Send(object interfaceName, string method, object postData, Dictionary<string, string> headers, out bool received)
        {
            received = false;
            string url = string.Empty;
            try
            {
                // Each attempt gets a new trace ID, so every re-send is logged under its own ID
                // and ErrorModel ends up with the last one.
                TraceId = InterfaceTraceID.CreateTraceID(interfaceName);
                SetHeaders();
                if (headers != null)
                {
                    foreach (var pair in headers)
                    {
                        // Caller headers overwrite entries with the same key set by SetHeaders.
                        Headers[pair.Key] = pair.Value;
                    }
                }

                url = GetRequestUrl(interfaceName);
                // A missing method means POST; the verb is upper-cased so that "get" matches the
                // GET test below.
                string verb = string.IsNullOrEmpty(method) ? "POST" : method.ToUpperInvariant();
                string postString = GetPostString(postData);
                HttpWebRequest request = WebRequest.CreateHttp(url);
                request.Method = verb;
                request.Timeout = Timeout;
                request.ReadWriteTimeout = Timeout;
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                ApplyHeaders(request);
                // Subclasses set Content-Type through Headers; JSON is used only when none was
                // set.
                if (string.IsNullOrEmpty(request.ContentType))
                {
                    request.ContentType = "application/json;charset=UTF-8";
                }
                lock (requestLocker)
                {
                    currentRequest = request;
                }
                // A cancel that came in before currentRequest was stored had nothing to abort, so
                // the flag is checked again here, after storing.
                if (isCanceled)
                {
                    return default(T);
                }

                byte[] body = null;
                // GET and HEAD never carry a body, even when postData is given.
                if (verb != "GET" && verb != "HEAD")
                {
                    // a POST without a body still says Content-Length: 0
                    body = Encoding.UTF8.GetBytes(postString ?? string.Empty);
                    request.ContentLength = body.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }

                int statusCode;
                WebHeaderCollection responseHeaders;
                // Read also returns the bodies of error statuses, so a 4xx or 5xx answer counts as
                // received and is parsed.
                string text = PCHttpResponse.Read(interfaceName?.ToString(), request, TraceId, out statusCode, out responseHeaders, postData, true);
                StatusCode = statusCode;
                ResponseText = text;
                // Status 0 means no HTTP answer arrived at all, as with a connection failure, a
                // timeout or an abort.
                if (statusCode == 0)
                {
                    SetError(interfaceName, "no answer from " + url);
                    return default(T);
                }
                received = true;
                if (ErrorModel != null)
                {
                    ErrorModel.TraceId = TraceId;
                    ErrorModel.Interfaceinfo = interfaceName + " " + url;
                    // The MD5 covers the bytes actually sent; GET, HEAD and a null body text
                    // record none.
                    ErrorModel.Md5 = postString == null || body == null ? null : FileHelper.GetMD5Hash(body);
                    // Only statuses of 300 and above set ErrorMsg; a successful answer leaves any
                    // earlier message in place.
                    if (statusCode >= 300)
                    {
                        ErrorModel.ErrorMsg = "HTTP " + statusCode;
                    }
                }
                return ParseResponse(text);
            }
            catch (Exception ex)
            {
                // Any exception here, including an abort or a JSON parse error, is logged and
                // written to ErrorModel, and received keeps the value it had.
                LogHelper.WriteErrorLog("[PCHttpRequest]" + interfaceName + " " + url + " error:" + ex.Message);
                SetError(interfaceName, ex.Message);
                return default(T);
            }
            finally
            {
                lock (requestLocker)
                {
                    // Cleared in finally so CancelRequest never aborts a request that has already
                    // finished.
                    currentRequest = null;
                }
            }
        }

        private void ApplyHeaders(HttpWebRequest request)
        {
            foreach (var pair in Headers)
            {
                // Null values are skipped, so a caller can suppress a default header by passing
                // the same key with null.
                if (pair.Value == null)
                {
                    continue;
                }
                // Keys are matched ignoring case. Restricted headers go through HttpWebRequest
                // properties, because adding them to the Headers collection throws;
                // Content-Length, Host and Connection are dropped, since Send sets the length
                // itself.
                switch (pair.Key.ToLowerInvariant())
                {
                    case "content-type":
                        request.ContentType = pair.Value;
                        break;
                    case "user-agent":
                        request.UserAgent = pair.Value;
                        break;
                    case "accept":
                        request.Accept = pair.Value;
                        break;
                    case "content-length":
                    case "host":
                    case "connection":
                        break;
                    default:
                        HttpsHeader.SetHeaderValue(request.Headers, pair.Key, pair.Value);
                        break;
                }
            }
        }

        /// <summary>
        /// Does nothing without an ErrorModel; otherwise it overwrites all three fields, using the
        /// trace ID of the current attempt.
        /// </summary>
        private void SetError(object interfaceName, string message)
        {
            if (ErrorModel != null)
            {
                ErrorModel.TraceId = TraceId;
                ErrorModel.Interfaceinfo = interfaceName?.ToString();
                ErrorModel.ErrorMsg = message;
            }
        }

        #endregion
    }
}
