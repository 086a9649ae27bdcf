/*
 * Builds one HttpWebRequest per instance for a URL, with default headers applied, and leaves
 * sending and reading the response to subclasses through GetResponse. Construction also installs
 * the certificate check, which hands each decision to SSLHelper. SetHeader lets subclasses set any
 * header by name, routing restricted ones to request properties.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Web;

namespace SyreBex.Service
{
    public abstract class BaseHttp
    {
        protected string Url { get; set; }

        /// <summary>
        /// Created once in the constructor and never rebuilt here, so every header and body setting
        /// a subclass makes lands on this one request.
        /// </summary>
        protected HttpWebRequest HttpRequest { get; set; }

        public BaseHttp(string url)
        {
            Url = url;
            // ServicePointManager's callback is static, so this affects every request in the
            // process and is reassigned by each new instance.
            ServicePointManager.ServerCertificateValidationCallback = CheckValidationResult;
            // The cast needs an http or https URL; WebRequest.Create returns other request types
            // for other schemes, throwing InvalidCastException here.
            HttpRequest = (HttpWebRequest)WebRequest.Create(url);
            HttpsHeader.SetDefaultHeaders(HttpRequest.Headers);
        }

        /// <summary>
        /// 验证SSL证书
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="certificate"></param>
        /// <param name="chain"></param>
        /// <param name="errors"></param>
        /// <returns></returns>
        private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            return SSLHelper.GetInstance().CheckValidationResult(sender, certificate, chain, errors);
        }

        /// <summary>
        /// 设置一个请求头。Content-Type, Content-Length, Host and User-Agent are restricted on
        /// WebHeaderCollection and go through the request's properties; the rest are added as is.
        /// </summary>
        protected static void SetHeader(HttpWebRequest request, string name, string value)
        {
            if (string.Equals(name, "Content-Type", StringComparison.OrdinalIgnoreCase))
            {
                request.ContentType = value;
            }
            else if (string.Equals(name, "Content-Length", StringComparison.OrdinalIgnoreCase))
            {
                // long.Parse throws on bad input, e.g. "12a" raises FormatException.
                request.ContentLength = long.Parse(value);
            }
            else if (string.Equals(name, "Host", StringComparison.OrdinalIgnoreCase))
            {
                request.Host = value;
            }
            else if (string.Equals(name, "User-Agent", StringComparison.OrdinalIgnoreCase))
            {
                request.UserAgent = value;
            }
            else
            {
                // The indexer replaces an existing value rather than adding a second one.
                request.Headers[name] = value;
            }
        }

        /// <summary>
        /// 获取Http的Request Response
        /// </summary>
        /// <param name="traceId"></param>
        /// <param name="postdatabytes"></param>
        /// <param name="timeOut"></param>
        /// <param name="progressRatio"></param>
        /// <returns></returns>
        public abstract string GetResponse(string traceId, byte[] postdatabytes = null, int timeOut = 100 * 1000, double progressRatio = 1);
    }
}
