/*
 * Builds and sends signed form-encoded POST requests for a three-step log feedback exchange, and
 * defines the nested data holders and the PUT uploader used between those steps. The step is fixed
 * at construction by FeedBackLogRequestEnum, which chooses the signing key, the interface path and
 * the body fields. GetResponse builds the body, signs method, path, query and body with
 * HMAC-SHA256 into an Authorization header, and retries until an OK status or the configured retry
 * count. FeedBackUploadLogRequest sends the file bytes with headers from the first upload entry of
 * a GetUploadInfo.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;
using SyreBex.Utils.Helpers;
using SyreBex.Model;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Service.Static;

namespace SyreBex.Service
{
    public class FeedBackLogRequest : AHttpRequest
    {
        private string _host;
        public string authorization;
        public string ModelCode;
        public string CountryCode;
        /// <summary>
        /// Fixed at construction; GetInterfaceDescriptionExtend and GetLogJson both switch on it,
        /// so one instance always sends the same kind of request.
        /// </summary>
        public FeedBackLogRequestType.FeedBackLogRequestEnum _feedBackLogRequestEnum;
        public string secretKey;
        public GetUploadInfo _getUploadInfo;
        public FileSimpleInfo _fileSimpleInfo;

        /// <summary>
        /// This auto-property has its own storage, separate from _fileSimpleInfo; the constructor
        /// sets only the field, and only the field is read when building bodies.
        /// </summary>
        public FileSimpleInfo fileSimpleInfo { get; set; }

        public string initKey = "YOUR_INIT_KEY";
        public string appID = "YOUR_APP_ID";
        public string appKey = "com.galvorio.cloud.pc";
        public string channelId = "YOUR_CHANNEL_ID";
        public string channelKey = "com.galvorio.cloud.pc.channel";

        /// <summary>
        /// Only the GetUploadInfo step keeps fileSimpleInfo, so GetLogJson for that step needs a
        /// non-null fileSimpleInfo with fileName and filePath. Both GetUploadInfo and
        /// NotifyUploadSucc keep getUploadInfo; NotifyUploadSucc reads its fileUniqueFlag and
        /// patchPolicyList.patchVer.
        /// </summary>
        public FeedBackLogRequest(string baseUri, string signKey, FeedBackLogRequestType.FeedBackLogRequestEnum feedBackLogRequestEnum, GetUploadInfo getUploadInfo = null, FileSimpleInfo fileSimpleInfo = null,string host = null)
            : base(baseUri)
        {
            _feedBackLogRequestEnum = feedBackLogRequestEnum;
            // GetServerDomain signs with initKey and ignores signKey; the other two steps sign
            // with the caller's signKey. Any other value leaves secretKey null, which Hmac treats
            // as an empty key. The caller-facing aliases share these values, so they reach the
            // same cases.
            switch (feedBackLogRequestEnum)
            {
                case FeedBackLogRequestType.FeedBackLogRequestEnum.GetServerDomain:
                    this.secretKey = this.initKey;
                    break;
                case FeedBackLogRequestType.FeedBackLogRequestEnum.GetUploadInfo:
                    _fileSimpleInfo = fileSimpleInfo;
                    _getUploadInfo = getUploadInfo;
                    this.secretKey = signKey;
                    break;
                case FeedBackLogRequestType.FeedBackLogRequestEnum.NotifyUploadSucc:
                    this.secretKey = signKey;
                    _getUploadInfo = getUploadInfo;
                    break;
                default: break;
            }
            _host = host;
        }



        public override string GetResponse()
        {
            try
            {
                // When the gate refuses, no request is made and the caller gets an empty string.
                if (!DataTimingCheck.CheckAllowHttpRequest())
                {
                    return string.Empty;
                }

                int nTryTimes = 0;
                string resultData = string.Empty;
                // Continue is only a starting value that differs from OK, so the loop runs at
                // least once when RetryCount is 1 or more; with RetryCount 0 or less it never runs
                // and an empty string is returned.
                HttpStatusCode resultCode = HttpStatusCode.Continue;

                while (nTryTimes < ShareData.PcclientProperties.RetryCount && resultCode != HttpStatusCode.OK)
                {
                    HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(_baseUri);
                    // 设定请求方式：POST
                    httpRequest.Method = "POST";
                    httpRequest.ContentType = "application/x-www-form-urlencoded;charset=UTF-8";
                    // 添加header
                    string jsonContent = GetLogJson();

                    // The signature covers the exact body string written below, so the body must
                    // be built once and sent unchanged; rebuilding it would change the upload time
                    // or file hashes and no longer match the signature.
                    httpRequest.Headers.Add("Authorization", GetLogAuthorization("POST", GetInterfaceDescriptionExtend(), GetCanonicalizedQueryString(), jsonContent, appID, secretKey));

                    // Disposing the writer flushes the body and closes the request stream, which
                    // must happen before GetResponse is called.
                    using (var writer = new StreamWriter(httpRequest.GetRequestStream()))
                    {
                        writer.Write(jsonContent);
                    }

                    HttpWebResponse response = (HttpWebResponse)httpRequest.GetResponse();

                    // 获得应答情况，如果是OK
                    resultCode = response.StatusCode;
                    using (Stream respStream = response.GetResponseStream())
                    {
                        resultData = new StreamReader(respStream, Encoding.UTF8).ReadToEnd();
                    }

                    // Counts each completed round trip; an exception in any attempt leaves the
                    // loop at once and goes to the catch, so only non-throwing, non-OK responses
                    // lead to another try.
                    nTryTimes++;
                }
                return resultData;
            }
            catch (Exception ex)
            {
                // Any failure, in building the body, signing or the network call, is logged and
                // turned into an empty string, the same value returned when the gate refuses.
                LogHelper.WriteErrorLog(ex.Message);
                return string.Empty;
            }
        }
        /// <summary>
        /// Chooses the interface path that is signed as http_url_path; unknown values fall back to
        /// the server-domain path.
        /// </summary>
        private string GetInterfaceDescriptionExtend()
        {
            switch (_feedBackLogRequestEnum)
            {
                case FeedBackLogRequestType.FeedBackLogRequestEnum.GetServerDomain:
                    return InterfaceDescription.FeedBackLogGetServerDomain;
                case FeedBackLogRequestType.FeedBackLogRequestEnum.GetUploadInfo:
                    return InterfaceDescription.FeedBackLogGetUploadInfo;
                case FeedBackLogRequestType.FeedBackLogRequestEnum.NotifyUploadSucc:
                    return InterfaceDescription.FeedBackLogUploadSuccessInfo;
                default:
                    return InterfaceDescription.FeedBackLogGetServerDomain;
            }
        }


        /// <summary>
        /// 获取身份验证信息
        /// </summary>
        /// <param name="http_method">http请求方法</param>
        /// <param name="http_url_path">uri相对路径</param>
        /// <param name="canonical_query_string">规范化中的查询</param>
        /// <param name="http_payload">序列化后的请求体</param>
        /// <param name="appID"></param>
        /// <param name="secretKey"></param>
        /// <returns></returns>
        private string GetLogAuthorization(string http_method, string http_url_path, string canonical_query_string, string http_payload, string appID, string secretKey)
        {
            var content = new StringBuilder();
            // The string signed is method, path, query and body joined by "&", plus "&appID=" and
            // the raw appID. For example "POST&<path>&appID=<encoded id>&<body>&appID=<id>"; the
            // canonical query already carries appID, so it appears twice.
            content.Append(http_method).Append("&").Append(http_url_path).Append("&").Append(canonical_query_string).Append("&").Append(http_payload).Append("&appID=").Append(appID);
            StringBuilder authorization = new StringBuilder();
            // Produces a header of the form HMAC-SHA256 appID=<id>, signature="<base64>"; if Hmac
            // returned null, Append adds nothing and the quotes stay empty.
            authorization.Append("HMAC-SHA256 ").Append("appID=").Append(appID).Append(", signature=").Append("\"").Append(Hmac(content.ToString(), secretKey)).Append("\"");
            return authorization.ToString();
        }

        /// <summary>
        /// 生成sha256摘要
        /// </summary>
        /// <param name="value"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private static string Hmac(string value, string key)
        {
            try
            {
                // A null key is replaced with an empty one so the HMAC can still be computed, as
                // happens for an unknown request type.
                key = key ?? "";
                var utf8 = new UTF8Encoding();
                byte[] keyByte = utf8.GetBytes(key);
                byte[] messageBytes = utf8.GetBytes(value);
                using (var hmacsha256 = new HMACSHA256(keyByte))
                {
                    // Key and message are both UTF-8 bytes; the 32-byte HMAC-SHA256 digest is
                    // returned as a 44-character Base64 string.
                    return Convert.ToBase64String(hmacsha256.ComputeHash(messageBytes));
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                // Callers get null on failure rather than an exception; the error is only logged.
                return null;
            }
        }
        /// <summary>
        /// 获取请求体
        /// </summary>
        /// <returns></returns>
        private string GetLogJson()
        {
            // Each name and value is URL-encoded on its own and joined as name=value pairs with
            // "&", giving an application/x-www-form-urlencoded body.
            var stringBuilder = new StringBuilder();
            switch (_feedBackLogRequestEnum)
            {
                case FeedBackLogRequestType.FeedBackLogRequestEnum.GetServerDomain:
                    stringBuilder.Append(EncoderHelper.UrlEncode("model")).Append("=").Append(EncoderHelper.UrlEncode("MHA-AL10")).Append("&")
                                 .Append(EncoderHelper.UrlEncode("romVersion")).Append("=").Append(EncoderHelper.UrlEncode("v100f252")).Append("&")
                                 .Append(EncoderHelper.UrlEncode("emuiVersion")).Append("=").Append(EncoderHelper.UrlEncode("EMUI6.0")).Append("&")
                                 .Append(EncoderHelper.UrlEncode("osVersion")).Append("=").Append(EncoderHelper.UrlEncode(UpdateHelper.GetOSVersion())).Append("&")
                                 .Append(EncoderHelper.UrlEncode("countryCode")).Append("=").Append(EncoderHelper.UrlEncode("460")).Append("&")
                                 .Append(EncoderHelper.UrlEncode("shaSN")).Append("=").Append(EncoderHelper.UrlEncode(ShareData.MacAddressEncrypt));
                    return stringBuilder.ToString();
                case FeedBackLogRequestType.FeedBackLogRequestEnum.GetUploadInfo:
                    // Sent as the string "1" in the logType field.
                    sbyte logType = 1;
                    // GetFileHashList runs within this chain before the fileSize and patchSize
                    // pairs are appended, and it is what fills fileInfo, so those two fields read
                    // the size it just measured. Its JSON is appended without URL encoding.
                    // encryptKey is the Base64 of the UTF-8 bytes of secretKey.
                    stringBuilder.Append(EncoderHelper.UrlEncode("shaSN")).Append("=").Append(EncoderHelper.UrlEncode(ShareData.MacAddressEncrypt)).Append("&")
                                 .Append(EncoderHelper.UrlEncode("model")).Append("=").Append(EncoderHelper.UrlEncode("MHA-AL10")).Append("&")
                                 .Append(EncoderHelper.UrlEncode("romVersion")).Append("=").Append(EncoderHelper.UrlEncode("v100f252")).Append("&")
                                 .Append(EncoderHelper.UrlEncode("emuiVersion")).Append("=").Append(EncoderHelper.UrlEncode("EMUI6.0")).Append("&")
                                 .Append(EncoderHelper.UrlEncode("osVersion")).Append("=").Append(EncoderHelper.UrlEncode(UpdateHelper.GetOSVersion())).Append("&")
                                 .Append(EncoderHelper.UrlEncode("countryCode")).Append("=").Append(EncoderHelper.UrlEncode("460")).Append("&")
                                 .Append(EncoderHelper.UrlEncode("logType")).Append("=").Append(EncoderHelper.UrlEncode(logType.ToString())).Append("&")
                                 .Append(EncoderHelper.UrlEncode("fileName")).Append("=").Append(EncoderHelper.UrlEncode(_fileSimpleInfo.fileName)).Append("&")
                                 .Append(EncoderHelper.UrlEncode("fileHashList")).Append("=").Append(GetFileHashList()).Append("&")
                                 .Append(EncoderHelper.UrlEncode("fileSize")).Append("=").Append(EncoderHelper.UrlEncode(fileInfo.fileSize)).Append("&")
                                 .Append(EncoderHelper.UrlEncode("encryptKey")).Append("=").Append(EncoderHelper.UrlEncode(Convert.ToBase64String(Encoding.UTF8.GetBytes(secretKey)))).Append("&")
                                 .Append(EncoderHelper.UrlEncode("patchSize")).Append("=").Append(EncoderHelper.UrlEncode(fileInfo.fileSize)).Append("&")
                                 .Append(EncoderHelper.UrlEncode("patchNum")).Append("=").Append(EncoderHelper.UrlEncode("1")).Append("&")
                                 .Append(EncoderHelper.UrlEncode("patchVer")).Append("=").Append(EncoderHelper.UrlEncode("0")).Append("&")
                                 .Append(EncoderHelper.UrlEncode("others")).Append("=").Append(EncoderHelper.UrlEncode("test"));
                    return stringBuilder.ToString();
                case FeedBackLogRequestType.FeedBackLogRequestEnum.NotifyUploadSucc:
                    // uploadTime uses the pattern yyyyMMddHHmmssf, a 15-character local time
                    // ending in tenths of a second, so a notify body differs on each build.
                    stringBuilder.Append(EncoderHelper.UrlEncode("shaSN")).Append("=").Append(EncoderHelper.UrlEncode(ShareData.MacAddressEncrypt)).Append("&")
                                 .Append(EncoderHelper.UrlEncode("model")).Append("=").Append(EncoderHelper.UrlEncode("MHA-AL10")).Append("&")
                                 .Append(EncoderHelper.UrlEncode("romVersion")).Append("=").Append(EncoderHelper.UrlEncode("v100f252")).Append("&")
                                 .Append(EncoderHelper.UrlEncode("emuiVersion")).Append("=").Append(EncoderHelper.UrlEncode("EMUI6.0")).Append("&")
                                 .Append(EncoderHelper.UrlEncode("osVersion")).Append("=").Append(EncoderHelper.UrlEncode(UpdateHelper.GetOSVersion())).Append("&")
                                 .Append(EncoderHelper.UrlEncode("countryCode")).Append("=").Append(EncoderHelper.UrlEncode("460")).Append("&")
                                 .Append(EncoderHelper.UrlEncode("fileUniqueFlag")).Append("=").Append(EncoderHelper.UrlEncode(_getUploadInfo.fileUniqueFlag)).Append("&")
                                 .Append(EncoderHelper.UrlEncode("patchVer")).Append("=").Append(EncoderHelper.UrlEncode(_getUploadInfo.patchPolicyList.patchVer)).Append("&")
                                 .Append(EncoderHelper.UrlEncode("uploadTime")).Append("=").Append(EncoderHelper.UrlEncode(string.Format("{0:yyyyMMddHHmmssf}", DateTime.Now)));
                    return stringBuilder.ToString();
                default:
                    // Unknown types send an empty body, which is still signed and posted.
                    return "";
            }

        }
           
        /// <summary>
        /// Reads the file at _fileSimpleInfo.filePath three times, for MD5, byte length and
        /// SHA-256, and stores the results in fileInfo as a side effect. For a 1024-byte file it
        /// returns [{"fileMd5":"&lt;md5&gt;","fileSha256":"&lt;sha256&gt;","fileSize":"1024"}].
        /// </summary>
        public string GetFileHashList()
        {
            //文件属性
            fileInfo.fileMd5 = FileHelper.GetMD5HashFromFile(_fileSimpleInfo.filePath);
            fileInfo.fileSize = FileHelper.GetFileLenght(_fileSimpleInfo.filePath).ToString();
            fileInfo.fileSha256 = FileHelper.GetSHA256Stream(_fileSimpleInfo.filePath);
            var stringBuilder = new StringBuilder();
            stringBuilder.Append("[{").Append("\"fileMd5\"").Append(":").Append("\"").Append(fileInfo.fileMd5).Append("\"").Append(",")
                                      .Append("\"fileSha256\"").Append(":").Append("\"").Append(fileInfo.fileSha256).Append("\"").Append(",")
                                      .Append("\"fileSize\"").Append(":").Append("\"").Append(fileInfo.fileSize).Append("\"").Append("}]");
            return stringBuilder.ToString();
        }
        /// <summary>
        /// Shared between GetFileHashList, which writes it, and the GetUploadInfo body, which reads
        /// fileSize from it afterwards.
        /// </summary>
        public FileInfo fileInfo = new FileInfo();
        /// <summary>
        /// 获取规范化的查询
        /// </summary>
        /// <returns></returns>
        public string GetCanonicalizedQueryString()
        {
            var queryStringBuilder = new StringBuilder();
            // The only canonical query parameter is appID; it is used in the signature, not
            // appended to the request URI.
            queryStringBuilder.Append(EncoderHelper.UrlEncode("appID")).Append("=").Append(EncoderHelper.UrlEncode(appID));
            return queryStringBuilder.ToString();
        }



        public class GetUploadserverDomain
        {
            public string reason;
            public int resCode;
            public string serverDomain;
            public string accessToken;
        }
        public class FileInfo
        {
            public string fileMd5;
            public string fileSha256;
            public string fileSize;

        }
        /// <summary>
        /// GetLogJson reads fileUniqueFlag and patchPolicyList.patchVer from it, and
        /// FeedBackUploadLogRequest reads headers from the first uploadInfoList entry.
        /// </summary>
        public class GetUploadInfo
        {
            public string reason;
            public int resCode;
            public string fileUniqueFlag;
            public string currentTime;

            public List<UploadInfoList> uploadInfoList;
            public string policy;
            public PatchPolicyList patchPolicyList;
        }
        public class UploadInfoList
        {
            public string uploadUrl;
            public string method;

            /// <summary>
            /// Header names are matched case-sensitively by FeedBackUploadLogRequest, which needs
            /// "Content-Type", "Host", "Content-Length" and "user-agent" to be present exactly as
            /// spelled.
            /// </summary>
            public Dictionary<string, string> headers;
            public string objectId;
        }
        public class PatchPolicyList
        {
            public string patchNum;
            public string patchVer;
            public string patchSize;
        }
        public class FeedBackUploadLogRequest : AHttpRequest
        {
            public string _host;
            public GetUploadInfo _getUploadInfo;
            public FileSimpleInfo _fileSimpleInfo;
            /// <summary>
            /// Takes _getUploadInfo from an earlier step; its first uploadInfoList entry supplies
            /// every header, and the file at _fileSimpleInfo.filePath supplies the body.
            /// </summary>
            public FeedBackUploadLogRequest(string baseUri, GetUploadInfo getUploadInfo, FileSimpleInfo fileSimpleInfo, string host = null) : base(baseUri)
            {

                _fileSimpleInfo = fileSimpleInfo;
                _getUploadInfo = getUploadInfo;
                _host = host;
            }
            /// <summary>
            /// Unlike the signed POST, this returns the final status name, such as "OK", and
            /// rethrows failures instead of returning an empty string.
            /// </summary>
            public override string GetResponse()
            {
                try
                {
                    if (!DataTimingCheck.CheckAllowHttpRequest())
                    {
                        return string.Empty;
                    }

                    int nTryTimes = 0;
                    HttpStatusCode resultCode = HttpStatusCode.Continue;

                    while (nTryTimes < ShareData.PcclientProperties.RetryCount && resultCode != HttpStatusCode.OK)
                    {
                        HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(_baseUri);
                        // 设定请求方式：PUT
                        httpRequest.Method = "PUT";
                        // HttpWebRequest refuses restricted headers through Headers.Add, so
                        // Content-Type, Host, Content-Length and User-Agent are set through their
                        // properties here.
                        httpRequest.ContentType = _getUploadInfo.uploadInfoList[0].headers["Content-Type"];

                        httpRequest.Host = _getUploadInfo.uploadInfoList[0].headers["Host"];
                        // The parsed length must equal the number of bytes written below, or the
                        // write or the request fails.
                        httpRequest.ContentLength = Int64.Parse( _getUploadInfo.uploadInfoList[0].headers["Content-Length"]);
                        httpRequest.UserAgent = _getUploadInfo.uploadInfoList[0].headers["user-agent"];
                        // 添加header
                        foreach (KeyValuePair<string, string> item in _getUploadInfo.uploadInfoList[0].headers)
                        {
                            // Skips the headers already set through properties, and "connection",
                            // which Headers.Add also refuses.
                            if (item.Key != "connection" && item.Key != "Host" && item.Key != "Content-Length" && item.Key != "Content-Type" && item.Key != "user-agent")
                            {
                                httpRequest.Headers.Add(item.Key, item.Value);
                            }
                            
                        }
                        // Read again on each attempt, so a retry sends the file as it is at that
                        // moment.
                        byte[] jsonByte = SetPostData();

                        using (Stream reqStream = httpRequest.GetRequestStream())
                        {
                            reqStream.Write(jsonByte, 0, jsonByte.Length);
                        }

                        using (HttpWebResponse response = (HttpWebResponse)httpRequest.GetResponse())
                        {
                            // 获得应答情况，如果是OK
                            resultCode = response.StatusCode;
                        }
                        nTryTimes++;
                    }
                    // Returns the status name of the last attempt, for example "OK", or "Continue"
                    // when the loop never ran.
                    return resultCode.ToString();
                }
                catch (Exception ex)
                {
                    // Writes only to the console, then rethrows so the caller sees the original
                    // exception.
                    Console.WriteLine(ex.Message);
                    throw;
                }
            }

            /// <summary>
            /// Returns the whole file as bytes, or null when no file info was given or the path
            /// does not exist.
            /// </summary>
            private byte[] SetPostData()
            {
                if (_fileSimpleInfo != null)
                {
                    if (File.Exists(_fileSimpleInfo.filePath))
                    {
                        return FileBinaryConvertHelper.File2Bytes(_fileSimpleInfo.filePath);


                    }
                }
                return null;
            }
        }
        public class UploadLogSuccess
        {
            public string reason;
            public int resCode;
            public string dataStatus;
        }


        public class FeedBackLogRequestType
        {

            public enum FeedBackLogRequestEnum
            {
                //获取域名
                GetServerDomain,
                GetUploadInfo,
                NotifyUploadSucc,

                #region 调用方使用的名称
                /// <summary>
                /// Aliases share the values of the names above, so switches on the base names also
                /// cover them.
                /// </summary>
                FeedBackLogGetServerDomain = GetServerDomain,
                FeedBackLogGetFileUpload = GetUploadInfo,
                FeedBackLogJudgeUploadSuccess = NotifyUploadSucc
                #endregion
            }
        }
    }
}
