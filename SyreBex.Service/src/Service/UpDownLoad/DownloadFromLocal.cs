using System;
using System.Collections.Generic;
using System.IO;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service
{
    /// <summary>
    /// 本地文件“下载”（复制已在本机的原文件）
    /// </summary>
    public class DownloadFromLocal : DownLoadHelper
    {
        /// <summary>
        /// Opens the local file for reading from its start (Download seeks to the resume point).
        /// Status 200 when opened, 404 when the file is missing, 1 on any other failure.
        /// </summary>
        public override Stream GetStream(string filePathOrUrl, out int statusCode, out long contentLength, long startPosition = 0,
            int timeout = 0, string traceid = "", Dictionary<string, string> headers = null)
        {
            contentLength = 0L;
            try
            {
                FileStream stream = new FileStream(FileHelper.PathTooLong(filePathOrUrl), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                if (startPosition > 0)
                {
                    stream.Seek(startPosition, SeekOrigin.Begin);
                }
                statusCode = 200;
                contentLength = stream.Length - startPosition;
                return stream;
            }
            catch (FileNotFoundException ex)
            {
                statusCode = 404;
                LogHelper.WriteErrorLog("[DownloadFromLocal]" + ex.Message);
            }
            catch (Exception ex)
            {
                statusCode = 1;
                LogHelper.WriteErrorLog("[DownloadFromLocal]" + ex.Message);
            }
            return null;
        }
    }
}
