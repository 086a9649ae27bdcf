/*
 * Posts a stop-channel call to the sync server's /drive/v1/channels/stop endpoint with the current
 * user's bearer token. It reports the outcome as T converted from a bool. HttpRequest builds its
 * own HttpWebRequest rather than using the base request path. The CheckAT and
 * CheckResponseForRetry overrides always return true.
 */
using System;
using System.Net;
using System.Text;
using System.IO;
using System.Collections.Generic;
using SyreBex.Global;
using SyreBex.Utils.Helpers;


namespace SyreBex.Service
{
    /// <summary>
    /// 重新通知订阅请求
    /// </summary>
    public class DriveStopChannelRequest<T> : PCHttpRequest<T>

    {
        public DriveStopChannelRequest()
            : base(InterfaceDescription.SyncServerUrl)
        { }

        public T HttpRequest(SyncDriveType interfaceName, object postData, string method = "POST")
        {
            // HttpWebRequest.GetResponse throws WebException for error statuses, so this usually
            // still holds its initial OK when the catch logs it.
            HttpStatusCode statusCode = HttpStatusCode.OK;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(InterfaceDescription.SyncServerUrl + "/drive/v1/channels/stop");
                request.Method = method;
                request.Headers.Add("Authorization", "Bearer " + ShareData.UserInfo.AT);

                // Only POST writes a body: postData.ToString() encoded as UTF-8, with
                // ContentLength set before the stream is opened.
                if (request.Method.Equals("POST"))
                {
                    byte[] byteData = Encoding.UTF8.GetBytes(postData.ToString());
                    request.ContentLength = byteData.Length;

                    using (Stream requestStream = request.GetRequestStream())
                    {
                        requestStream.Write(byteData, 0, byteData.Length);
                    }
                }

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                statusCode = response.StatusCode;
                // Only 204 No Content counts as success. Any other status that does not throw
                // falls through to false.
                if (response.StatusCode == HttpStatusCode.NoContent)
                {
                    return (T)Convert.ChangeType(true, typeof(T));
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[DriveStopChannelRequest]{/drive/v1/channels/stop} error:" + ex.Message);
                // GetHashCode on the status enum gives its numeric value, so a failure before any
                // response is logged as 200.
                BiLogManager.Instance.OperateLog(Common.Enum.UpLogType.DriveStopChannel, statusCode.GetHashCode() + "", ex.Message, null);
            }

            // T must be a type that Convert.ChangeType can produce from a bool, such as bool or
            // string. For any other T this line throws, because it is outside the try.
            return (T)Convert.ChangeType(false, typeof(T));
        }

        /// <summary>
        /// 添加restFul请求header
        /// </summary>
        public override void SetHeaders()
        {
            // Replaces any headers set earlier, leaving only the bearer Authorization header.
            this.Headers = new Dictionary<string, string>();
            this.Headers.Add("Authorization", "Bearer " + ShareData.UserInfo.AT);
        }

        protected override bool CheckAT(T response)
        {
            return true;
        }

        protected override bool CheckResponseForRetry(T response)
        {
            return true;
        }
    }
}
