/*
 * Downloads a URL over HTTPS GET into a local file, sending the supplied cookies. It also counts
 * the vCard entries in a file. Download copies the response in 1 KB chunks into a newly created
 * file and reports success as a bool, logging and returning false on any exception.
 * GetContactNumFormVcfFile is static and separate from Download: it reads the file as UTF-8 lines
 * and counts those equal to END:VCARD, returning 0 when the file does not exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using SyreBex.Utils.Helpers;
namespace SyreBex.Service
{
    public class ExportContactsHelper
    {
        public bool Download(string url, string localPath, Dictionary<string, Cookie> dicCookie)
        {
            try
            {
                // ServicePointManager is process-wide, so this limits every later HttpWebRequest
                // in the process to TLS 1.2, not just this one.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
                request.Method = "GET";
                request.Accept = "application/json, text/plain, */*";
                request.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip, deflate");
                // With AutomaticDecompression set, the response stream is already decompressed, so
                // plain bytes are written to disk.
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                request.Headers.Add(HttpRequestHeader.AcceptLanguage, "zh-CN");
                request.Headers.Add("Cache-Control", "application/json, text/plain, */*");
                request.KeepAlive = true;
                request.ContentType = "application/force-download";
                request.Headers.Add("Content-Security-Policy", "default-src * blob: https: data: 'unsafe-inline' 'unsafe-eval'");
                request.Headers.Add("Content-Disposition", "attachment; filename='contacts.vcf'");
                request.ContentLength = 0;
                var cookies = new StringBuilder();
                // Only the Cookie values are used, each in its ToString form followed by a
                // semicolon. For example, cookies a=1 and b=2 give the header "a=1;b=2;". The
                // dictionary keys are ignored.
                foreach (var item in dicCookie)
                {
                    cookies.Append(item.Value + ";");
                }
                request.Headers.Add("Cookie", cookies.ToString());
                // 600000 ms is ten minutes. It bounds obtaining the response; reads from the
                // stream are governed by ReadWriteTimeout instead.
                request.Timeout = 600000;
                request.ServicePoint.ConnectionLimit = 1000;
                request.AllowWriteStreamBuffering = true;
                request.ProtocolVersion = HttpVersion.Version10;
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                FileStream fs = null;
                using (Stream resStream = response.GetResponseStream())
                {

                    byte[] arrBytes = new byte[1024];
                    // The first chunk is read before the file is created, so FileMode.Create
                    // truncates or creates localPath only once the response stream is open. An
                    // empty body still leaves an empty file.
                    int size = resStream.Read(arrBytes, 0, arrBytes.Length);
                    fs = new FileStream(localPath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                    // Read returns 0 only at end of stream. A shorter read simply writes fewer
                    // bytes.
                    while (size > 0)
                    {
                        // Write and read failures are caught one by one, logged, and reported as
                        // false.
                        try
                        {
                            fs.Write(arrBytes, 0, size);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteErrorLog(ex);
                            return false;
                        }
                        try
                        {
                            size = resStream.Read(arrBytes, 0, arrBytes.Length);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteErrorLog(ex);
                            return false;
                        }

                    }
                }
                // Reached only after the whole body has been copied.
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
                return false;
            }

            // True means the whole body was written to localPath. Its content is not inspected.
            return true;
        }

        public static int GetContactNumFormVcfFile(string filePath)
        {
            int count = 0;
            // A missing file returns 0 without logging.
            if (!File.Exists(filePath)) return count;
            try
            {
                using (FileStream vcfFs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (var reader = new StreamReader(vcfFs, System.Text.Encoding.UTF8))
                    {

                        while (!reader.EndOfStream)
                        {
                            // The match is exact and case-sensitive, so "end:vcard" or a line with
                            // trailing spaces is not counted. ReadLine strips CR/LF, so CRLF files
                            // work. For example, three cards each closed by END:VCARD return 3.
                            if (reader.ReadLine().Equals("END:VCARD")) count++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On a read error the count reached so far is returned, not 0.
                LogHelper.WriteErrorLog("ExportContactsHelper.GetContactNumFormVcfFile Error Msg:" + ex.Message);
            }
            return count;
        }
    }
}
