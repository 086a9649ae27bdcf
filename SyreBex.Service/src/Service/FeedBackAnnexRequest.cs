/*
 * Sends a feedback report either as a multipart/form-data upload of one file or as a JSON problem
 * description, chosen by IsAnnex. GetResponse builds a fresh POST on each attempt with the user's
 * access token, writes the body, and reads the reply as UTF-8 text. It repeats until it gets 200
 * or reaches the configured retry count. Callers fill the public fields before calling
 * GetResponse: fileSimpleInfo for the upload; Question, CountryCode, ModelCode, attendId,
 * uploadUrls and the contact for JSON. In JSON mode GetJson maps these into JsonModel. In
 * multipart mode SetPostData reads the file into byteArray and builds the part header in
 * _postData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using SyreBex.Service.Static;
using SyreBex.Common.Enum;

namespace SyreBex.Service
{
    public class FeedBackAnnexRequest : AHttpRequest
    {
        #region 声明变量

        private string _host;

        public FileSimpleInfo fileSimpleInfo { get; set; }

        /// <summary>
        /// Defaults to the multipart upload; set it to false to send the JSON body instead.
        /// </summary>
        public bool IsAnnex = true;

        /// <summary>
        /// 问题描述
        /// </summary>
        public string Question;

        /// <summary>
        /// 问题联系方式
        /// </summary>
        public string QusetionContactInformation;

        public string CountryCode;

        public string ModelCode;

        /// <summary>
        /// Sent as the attachs list in the JSON body.
        /// </summary>
        public List<string> attendId;

        public string logPath;

        /// <summary>
        /// Starts empty, so GetJson takes its branch without uploadUrls and logPath unless entries
        /// are added.
        /// </summary>
        public List<LogZipBean> uploadUrls = new List<LogZipBean>();

        #endregion

        #region 构造函数

        /// <summary>
        /// baseuri
        /// </summary>
        /// <param name="baseUri">基本URI baseUri=URI+ACCDID+VER</param>
        /// <param name="signKey">signKey</param>
        /// <param name="host"></param>
        public FeedBackAnnexRequest(string baseUri, string signKey, string host = null)
            : base(baseUri)
        {
            _host = host;
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// 向服务器发送请求，若状态码非OK则重发
        /// </summary>
        /// <returns></returns>
        public override string GetResponse()
        {
            try
            {
                // When DataTimingCheck disallows requests, no network call is made and the same
                // empty string that the catch returns comes back.
                if (!DataTimingCheck.CheckAllowHttpRequest())
                {
                    return string.Empty;
                }
                int retryCount = 0;
                string httpResponse = string.Empty;
                // Continue is only a non-OK starting value. With RetryCount at 0 or less, no
                // request is sent and an empty string is returned.
                HttpStatusCode statusCode = HttpStatusCode.Continue;

                // For example, RetryCount 3 allows up to three attempts, and the loop stops at the
                // first 200. Error statuses throw out of GetResponse into the outer catch, so
                // repeats happen only for other non-200 statuses that do not throw.
                while (retryCount < ShareData.PcclientProperties.RetryCount && statusCode != HttpStatusCode.OK)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(_baseUri);
                    request.Method = "POST";
                    if (IsAnnex)
                    {
                        // This boundary must match the one written by SetBody and the closing
                        // delimiter below.
                        request.ContentType = "multipart/form-data; boundary=!QAZ----1234561qaz; charset=utf-8";
                    }
                    else
                    {
                        request.ContentType = "application/json; boundary=!QAZ----1234561qaz; charset=utf-8";
                    }

                    request.Headers.Add("accessToken", ShareData.UserInfo.AT);

                    if (IsAnnex)
                    {
                        // Runs on every attempt, so the file is read again into byteArray each
                        // time.
                        SetPostData();

                        // The closing delimiter is CRLF, then "--", the boundary, and "--".
                        StringBuilder sbEnd = new StringBuilder();
                        sbEnd.Append("\r\n");
                        sbEnd.Append("--");
                        sbEnd.Append("!QAZ----1234561qaz");
                        sbEnd.Append("--");
                        byte[] endData = Encoding.UTF8.GetBytes(sbEnd.ToString());

                        byte[] byteData = Encoding.UTF8.GetBytes(this._postData);

                        // Writes the part header, then the raw file bytes, then the closing
                        // delimiter. If no file has ever been read, byteArray is null, Write
                        // throws, and the outer catch returns an empty string.
                        using (Stream requestStream = request.GetRequestStream())
                        {
                            requestStream.Write(byteData, 0, byteData.Length);
                            requestStream.Write(byteArray, 0, byteArray.Length);
                            requestStream.Write(endData, 0, endData.Length);
                        }
                    }
                    else
                    {
                        using (StreamWriter streamWriter = new StreamWriter(request.GetRequestStream()))
                        {
                            // StreamWriter encodes the JSON as UTF-8, and disposing it completes
                            // the request body.
                            string json = GetJson();
                            streamWriter.Write(json);
                        }
                    }


                    HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                    statusCode = response.StatusCode;
                    LogHelper.WriteTraceLog("Response:" + response.StatusCode);
                    BiLogManager.Instance.OperateLog(UpLogType.FeedBackRequest, new Dictionary<string, object>() { { "Response", response.StatusCode } });
                    using (Stream resStream = response.GetResponseStream())
                    {
                        // The body is read on every attempt, so if no attempt got 200 the last
                        // reply read is returned.
                        httpResponse = new StreamReader(resStream, Encoding.UTF8).ReadToEnd();
                    }


                    if (statusCode == HttpStatusCode.OK)
                    {
                        break;
                    }
                    retryCount++;
                }
                LogHelper.WriteNetLog("Respomse" + httpResponse);
                return httpResponse;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.FeedBackRequest, new Dictionary<string, object>() { { "ex", ex.Message } });
                return string.Empty;
            }
        }

        public string GetJson()
        {
            // A non-empty uploadUrls adds uploadUrls and sets logPath to the first entry's
            // filename. Otherwise both are serialized as null.
            if (uploadUrls!=null&&uploadUrls.Count>0)
            {
                JavaScriptSerializer js = new JavaScriptSerializer();
                // The source code and language fields are constants. The access token goes in the
                // body as well as in the header.
                var jsonObject = new JsonModel()
                {
                    accessToken = ShareData.UserInfo.AT,
                    problemSourceCode = "2001",
                    countryCode = CountryCode,
                    languageCode = "zh",
                    emuiLanguageCode = "zh-CN",
                    problemDesc = Question,
                    attachs = attendId,
                    sn = ShareData.MacAddressEncrypt,
                    emuiVersion = UpdateHelper.GetOSVersion(),
                    appVersion = ShareData.UserPropertiesShow.Version,
                    model = ModelCode,
                    uploadUrls = uploadUrls,
                    contact = QusetionContactInformation,
                    parentProblemId = "",
                    logPath = uploadUrls[0].filename
                };
                return js.Serialize(jsonObject);
            }
            else
            {
                JavaScriptSerializer js = new JavaScriptSerializer();
                var jsonObject = new JsonModel()
                {
                    accessToken = ShareData.UserInfo.AT,
                    problemSourceCode = "2001",
                    countryCode = CountryCode,
                    languageCode = "zh",
                    emuiLanguageCode = "zh-CN",
                    problemDesc = Question,
                    attachs = attendId,
                    sn = ShareData.MacAddressEncrypt,
                    emuiVersion = UpdateHelper.GetOSVersion(),
                    appVersion = ShareData.UserPropertiesShow.Version,
                    model = ModelCode,
                    contact = QusetionContactInformation,
                    parentProblemId = "",
                };
                return js.Serialize(jsonObject);
            }
            
        }

        #region 私有方法

        private void SetPostData()
        {
            StringBuilder sb = new StringBuilder();
            // Without an existing file, _postData becomes empty and byteArray keeps its previous
            // value.
            if (fileSimpleInfo != null && File.Exists(fileSimpleInfo.filePath))
            {
                byteArray = FileBinaryConvertHelper.File2Bytes(fileSimpleInfo.filePath);
                // str goes to SetBody, which writes only the part header from its arguments. The
                // file bytes are written later from byteArray.
                string str = System.Text.Encoding.UTF8.GetString(byteArray);
                SetBody(sb, "file", fileSimpleInfo.fileName, "application/octet-stream", str, true);
            }
            _postData = sb.ToString();
        }

        private byte[] byteArray;

        #endregion

        #region 私有方法
        /// <summary>
        /// Appends one multipart part header: a CRLF if the builder already has text, the "--"
        /// boundary line, Content-Disposition with the name and optional filename, Content-Type,
        /// then the blank line that ends the headers. For name file and filename a.log this gives:
        /// "--boundary", "Content-Disposition: form-data; name="file"; filename="a.log"",
        /// "Content-Type:application/octet-stream", then an empty line.
        /// </summary>
        private void SetBody(StringBuilder body, string name, string filename, string contentType, string content, bool end)
        {
            if (body.Length != 0)
                body.Append("\r\n");
            body.Append("--");
            body.Append("!QAZ----1234561qaz");
            body.Append("\r\n");
            body.Append("Content-Disposition: form-data; name=\"");
            body.Append(name);
            body.Append("\"");
            // filename must not be null. An empty filename leaves out the filename parameter.
            if (filename.Length != 0)
            {
                body.Append("; filename=\"");
                body.Append(filename);
                body.Append("\"");
            }
            body.Append("\r\n");
            body.Append("Content-Type:");
            body.Append(contentType);
            body.Append("\r\n\r\n");
        }

        #endregion

        #endregion

        /// <summary>
        /// JavaScriptSerializer uses these property names as the JSON keys, so renaming one changes
        /// what is sent.
        /// </summary>
        public class JsonModel
        {
            public string accessToken { get; set; }
            public string appVersion { get; set; }
            public List<string> attachs { get; set; }
            public string logPath { get; set; }
            public string contact { get; set; }
            public string countryCode { get; set; }
            public string emuiLanguageCode { get; set; }
            public string emuiVersion { get; set; }
            public string languageCode { get; set; }
            public string model { get; set; }
            public string parentProblemId { get; set; }
            public string problemDesc { get; set; }
            public string problemSourceCode { get; set; }
            public string sn { get; set; }
            public List<LogZipBean> uploadUrls { get; set; }
        }
    }
}
