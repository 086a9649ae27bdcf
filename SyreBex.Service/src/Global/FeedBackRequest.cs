/*
 * Sends a user feedback report as a multipart/form-data POST and returns the server's reply text.
 * GetResponse calls SetPostData, which fills the inherited _postData by calling SetBody once per
 * form field, then encodes that text and writes it to the request stream. The boundary in the
 * Content-Type header and the one SetBody writes must stay identical, or the server cannot split
 * the parts. ZipFilePath and Question are read at send time, so set them before GetResponse.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using SyreBex.Interface;
using SyreBex.Service.Static;
using SyreBex.Utils.Helpers;

namespace SyreBex.Global
{
    public class FeedBackRequest: AHttpRequest
    {
        private string _host;

        private string _zipFilePath;

        private string _question;

        public string ZipFilePath
        {
            get { return _zipFilePath; }
            set { _zipFilePath = value; }
        }

        public string Question
        {
            get { return _question; }
            set { _question = value; }
        }

        /// <summary>
        /// Any postData given here is replaced by SetPostData before sending, so the body always
        /// comes from the form fields.
        /// </summary>
        public FeedBackRequest(string baseUri, string host = null, string postData = null) : base(baseUri, postData)
        {
            _host = host;
        }

        public FeedBackRequest(string baseUri, string host = null) : base(baseUri)
        {
            _host = host;
        }
        public override string GetResponse()
        {
            // If DataTimingCheck refuses the request, nothing is sent and the caller gets an empty
            // string.
            if (!DataTimingCheck.CheckAllowHttpRequest())
            {
                return string.Empty;
            }

            var req = (HttpWebRequest)WebRequest.Create(_baseUri);

            req.Method = "POST";

            if (!string.IsNullOrEmpty(_host))
            {
                req.Host = _host;
            }

            req.Headers.Add(HttpRequestHeader.AcceptLanguage, "zh-cn");
           
            req.Headers.Add("cache-control", "no-cache");

            req.ContentType = "multipart/form-data; boundary=!QAZ----1234561qaz; charset=utf-8";

            SetPostData();

            byte[] bs = Encoding.UTF8.GetBytes(_postData);

            // ContentLength counts UTF-8 bytes, not characters: the four-character question type
            // alone takes twelve bytes.
            req.ContentLength = bs.Length;

            using (Stream reqStream = req.GetRequestStream())
            {
                reqStream.Write(bs, 0, bs.Length);

            }
            var resp = (HttpWebResponse)req.GetResponse();

            string respMsg = string.Empty;
            using (Stream respStream = resp.GetResponseStream())
            {
                respMsg = new StreamReader(respStream, Encoding.UTF8).ReadToEnd();
            }
            return respMsg;
        }
        private void SetPostData()
        {
            StringBuilder sb = new StringBuilder();
            string deviceType = "PC";
            string sysVersion = UpdateHelper.GetOSVersion();
            string deviceId = "864500000002452";
            string deviceToken = "sadfsafsafkjkweiun";
            string contactAddress = "";
            string appVersion = "";
            if (ShareData.UserPropertiesShow != null && ShareData.UserPropertiesShow.Version != null)
            {
                appVersion = ShareData.UserPropertiesShow.Version;
            }
            string questionType = "设备连接";
            string appId = "20";
            // The screenshot part is added only when a zip path is set; its bytes travel as Base64
            // text, and a missing file gives an empty part because File2Bytes returns an empty
            // array.
            if (!string.IsNullOrEmpty(_zipFilePath))
            {
                string picStr = Convert.ToBase64String(FileBinaryConvertHelper.File2Bytes(_zipFilePath));
                SetBody(sb, "screenshot", "totalPic.zip", "application/octet-stream", picStr, false);
               
            }
            SetBody(sb, "deviceType", "", "text/plain", deviceType, false);
            SetBody(sb, "sysVersion", "", "text/plain", sysVersion, false);
            SetBody(sb, "deviceID", "", "text/plain", deviceId, false);
            SetBody(sb, "deviceToken", "", "text/plain", deviceToken, false);
            SetBody(sb, "contactAddress", "", "text/plain", contactAddress, false);
            SetBody(sb, "question", "", "text/plain", _question, false);
            SetBody(sb, "appId", "", "text/plain", appId, false);
            SetBody(sb, "appVersion", "", "text/plain", appVersion, false);
            // Only this last call passes end as true, which appends the closing boundary; a field
            // added after it would fall outside the form.
            SetBody(sb, "questionType", "", "text/plain", questionType, true);

            _postData = sb.ToString();
        }
        /// <summary>
        /// A CRLF separator is written only when the builder already holds text, so the body starts
        /// directly with the first boundary line. An empty filename leaves the filename attribute
        /// out, and a null content appends nothing, so an unset Question goes out as an empty
        /// field.
        /// </summary>
        private void SetBody(StringBuilder body, string name, string filename, string contentType, string content, bool end)
        {
            //CRLF:\r\n
            if (body.Length > 0)
                body.Append("\r\n");
            body.Append("--");
            body.Append("!QAZ----1234561qaz");
            body.Append("\r\n");
            body.Append("Content-Disposition: form-data; name=\"");
            body.Append(name);
            body.Append("\"");
            if (filename.Length > 0)
            {
                body.Append("; filename=\"");
                body.Append(filename);
                body.Append("\"");
            }
            body.Append("\r\n");
            body.Append("Content-Type: ");
            body.Append(contentType);
            body.Append("\r\n" + "\r\n");
            body.Append(content);
            if (end)
            {
                body.Append("\r\n");
                body.Append("--");
                body.Append("!QAZ----1234561qaz");
                body.Append("--");
            }
        }
    }

}
