/*
 * Downloads a large display-size copy of one cloud album file in the background and stores it in
 * the LCD cache folder under its uniqueId. DownLoadLcd cancels any running download and starts
 * GetLcdImage on the thread pool. GetLcdImage builds a download-URL request and takes the first
 * non-empty URL returned. WebClientDownloadInstallerFile streams that URL to a temp file, moves it
 * into the cache, then shrinks or rotates it. Progress is raised through downLoadPercent on the
 * worker thread, and completion through hasDownLoad on the dispatcher.
 */
using SyreBex.Service.OperationLog;
using SyreBex.Service.Static;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.ServiceModel.CloudPhoto;
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using FileInfo = System.IO.FileInfo;

namespace SyreBex.Service.UpDownLoad
{
    /// <summary>
    /// 下载大图类
    /// </summary>
    public class DownloadLcdImageHelper
    {
        /// <summary>
        /// Token source of the current download; each DownLoadLcd call replaces it, so only the
        /// most recent request keeps running.
        /// </summary>
        CancellationTokenSource cts = new CancellationTokenSource();
        /// <summary>
        /// 下载成功后回调，文件id
        /// </summary>
        public event Action<string> hasDownLoad;

        /// <summary>
        /// 下载大图进度变化
        /// </summary>
        public event Action<double, string> downLoadPercent;
        /// <summary>
        /// 大图大小
        /// </summary>
        private const int LCD_SIZE = 1920;
        public DownloadLcdImageHelper()
        { }

        /// <summary>
        /// 开始下载大图
        /// </summary>
        public void DownLoadLcd(string uniqueId, string albumId, string lcdFileId, string fileId, string videoThumbId, string fileName, string expand)
        {
            if (cts != null)
            {
                // Cancel comes before Dispose so that a running GetLcdImage sees cancellation at
                // its next ThrowIfCancellationRequested check.
                cts.Cancel();
                cts.Dispose();
            }
            cts = new CancellationTokenSource();
            // Passing the token to StartNew means a task that is cancelled before it starts never
            // runs; DenyChildAttach with the default scheduler keeps the work on the thread pool.
            Task.Factory.StartNew(() => GetLcdImage(albumId, uniqueId, lcdFileId, fileId, videoThumbId, fileName, cts.Token, expand),
                cts.Token, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default);
        }

        /// <summary>
        /// 获取云相册的图片
        /// </summary>
        private void GetLcdImage(string albumId, string uniqueId, string lcdFileId, string fileId, string videoThumbId, string fileName, CancellationToken ct, string expand)
        {
            try
            {
                Stopwatch stopwatch;
                // This stopwatch times the whole fetch; it is stopped only in the success
                // callback, for the basic operation log.
                OperationLogManger.Instance.operateEventBegin(out stopwatch);
                string result = string.Empty;
                // A one-item list, so the request-building loop below handles exactly this file.
                List<AlbumFile> source = new List<AlbumFile>();
                source.Add(new AlbumFile { albumId = albumId, uniqueId = uniqueId, lcdFileId = lcdFileId, fileId = fileId, videoThumbId = videoThumbId, fileName = fileName });
                ct.ThrowIfCancellationRequested();

                GetUrl req = new GetUrl();
                req.srcInfoList = new List<UrlSourceInfo>();
                foreach (var item in source)
                {
                    UrlSourceInfo info = new UrlSourceInfo();
                    info.fileName = item.fileName;
                    // GIFs ask only for the original fileId (type 0) and leave width and height
                    // unset; if fileId is empty, the entry is sent without an id.
                    if (Path.GetExtension(item.fileName) == ".gif")
                    {
                        if (!string.IsNullOrEmpty(item.fileId))
                        {
                            info.fileId = item.fileId;
                            info.fileIdType = 0;
                        }
                    }
                    else
                    {
                        // Other files request 1920x1920 and prefer lcdFileId (type 1), then
                        // videoThumbId (type 3), then fileId (type 0); e.g. with no lcd id but a
                        // video thumb id, type 3 is sent.
                        req.width = LCD_SIZE;
                        req.height = LCD_SIZE;
                        if (!string.IsNullOrEmpty(item.lcdFileId))
                        {
                            info.fileId = item.lcdFileId;
                            info.fileIdType = 1;
                        }
                        else if (!string.IsNullOrEmpty(item.videoThumbId))
                        {
                            info.fileId = item.videoThumbId;
                            info.fileIdType = 3;
                        }
                        else if (!string.IsNullOrEmpty(item.fileId))
                        {
                            info.fileId = item.fileId;
                            info.fileIdType = 0;
                        }
                    }

                    info.albumId = item.albumId;
                    info.uniqueId = item.uniqueId;

                    req.srcInfoList.Add(info);
                }

                // On a nonzero code or a null urlList, result stays empty and nothing is
                // downloaded or reported.
                var task = PCInterfaceFactory.Instance.HttpRequest<GetUrlResponse>(CloudPhotoInterfaceType.GetDownLoadUrl, req);
                if (task != null && task.code == 0 && task.urlList != null)
                {
                    foreach (KeyValuePair<string, string> pair in task.urlList)
                    {
                        if (!string.IsNullOrEmpty(pair.Value))
                        {
                            result = pair.Value;
                            break;
                        }
                    }
                }
                if (!string.IsNullOrEmpty(result))
                {
                    ct.ThrowIfCancellationRequested();
                    // The destination is the cache folder string concatenated with uniqueId, with
                    // no extension added.
                    if (WebClientDownloadInstallerFile(uniqueId, result, ShareData.CacheLcdThumbNailFolder + uniqueId, ct, expand))
                    {
                        // The callback and the log run through DispatcherHelper, so hasDownLoad
                        // handlers are not called on the worker thread.
                        DispatcherHelper.RunAsync(new Action(() =>
                        {
                            if (hasDownLoad != null)
                            {
                                hasDownLoad(uniqueId);
                            }
                            stopwatch.Stop();
                            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.LOOK_DOWNLOADORIGINALCHANGE, Common.Enum.OperateType.ADVANCE, 1, OperationLogManger.GetExtend(
                                       Pairing.PairedWith("total", (object)AppManager.Instance.Gallery.GetOriginalSource().Count),
                                       Pairing.PairedWith("id", (object)fileId)), stopwatch.ElapsedMilliseconds);
                        }));
                    }
                }
            }
            catch (OperationCanceledException)
            {
                //取消任务，loading状态不受影响                
            }
            catch (Exception ex)
            {
                
                // Failures are logged by message only; no event is raised, so subscribers simply
                // never receive hasDownLoad.
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// 生成LCD图片
        /// </summary>
        private bool WebClientDownloadInstallerFile(string uniqueId, string url, string fileName, CancellationToken ct, string expand)
        {
            bool ret = false;
            // When requests are not allowed, this returns false before any temp file is created.
            if (!DataTimingCheck.CheckAllowHttpRequest())
                return ret;
            Stream istream = null;
            FileStream ostream = null;
            // GetTempFileName creates an empty temp file; data goes there and is moved to the
            // cache path only after a full download, so a partial file never sits at the cache
            // path.
            string tempFileName = Path.GetTempFileName();
            try
            {
                Stopwatch stopwatch;
                OperationLogManger.Instance.operateEventBegin(out stopwatch);
                Uri uri = new Uri(url);
                // This sets the protocol process-wide through ServicePointManager, not just for
                // this client.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                using (WebClient webClient = new WebClient())
                {
                    webClient.Credentials = CredentialCache.DefaultNetworkCredentials;
                    HttpsHeader.SetDefaultHeaders(webClient.Headers);
                    ostream = new FileStream(tempFileName, FileMode.Create);

                    istream = webClient.OpenRead(uri);
                    // The headers are available only after OpenRead; a missing or unparsable
                    // Content-Length gives 0, which turns off progress reporting.
                    double totalSize = GetContentLength(webClient);

                    byte[] buffer = new byte[BufferSize];
                    long totalSizeByte = 0;
                    int bytesRead;
                    // The loop reads up to BufferSize bytes per pass and checks cancellation after
                    // each read, before writing.
                    while ((bytesRead = istream.Read(buffer, 0, BufferSize)) > 0)
                    {
                        ct.ThrowIfCancellationRequested();
                        ostream.Write(buffer, 0, bytesRead);
                        totalSizeByte += bytesRead;
                        if (totalSize > 0)
                        {
                            // Percent is a fraction, not 0–100: 512,000 of 2,048,000 bytes gives
                            // 0.25.
                            double percent = totalSizeByte / totalSize;
                            if (downLoadPercent != null)
                            {
                                downLoadPercent(percent, uniqueId);
                            }
                        }
                    }
                    // bytesRead is 0 when the loop ends normally, so this holds whenever the
                    // stream was read to its end without an exception.
                    if (bytesRead >= 0)
                    {
                        ret = true;
                        stopwatch.Stop();
                        OperationLogManger.Instance.OperateLogAsync(OperateFileTranslateEventType.DOWNLOAD, Common.Enum.OperateType.ADVANCE,
                        1, OperationLogManger.GetExtend(Pairing.PairedWith("id", (object)uniqueId),
                        Pairing.PairedWith("type", (object)2),
                        Pairing.PairedWith("domain", (object)uri.Host)), "Gallery", null, 0, totalSizeByte, stopwatch.ElapsedMilliseconds);
                    }

                }
            }
            catch (OperationCanceledException)
            {
                // A cancelled download returns false, and the temp file is deleted below.
                ret = false;
            }
            catch (WebException e)
            {
                LogHelper.WriteErrorLog(e.Message);
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog(e.Message);
            }

            finally
            {
                // Both streams are closed here, before File.Move, because an open handle on the
                // temp file would block the move.
                if (ostream != null)
                {
                    ostream.Close();
                }

                if (istream != null)
                {
                    istream.Close();
                }
            }

            if (ret)
            {
                // File.Move throws if fileName already exists; that exception leaves this method
                // and is logged by GetLcdImage.
                File.Move(tempFileName, fileName);
                FileInfo info = new FileInfo(fileName);
                RotateFlipType rotateFlipType = DownloadThumbnailHelper.GetRotateType(expand);

                // 10 << 20 is 10,485,760 bytes. A larger file is copied to a .jpeg path, and a
                // thumbnail of at most 1920 pixels is written over fileName with the rotation
                // applied. The copy is then deleted.
                if (info.Length > (10 << 20))
                {
                    File.Copy(fileName, fileName + ".jpeg");
                    CreateThumbNailByPath(fileName + ".jpeg", fileName, LCD_SIZE, rotateFlipType);
                    File.Delete(fileName + ".jpeg");
                }
                else
                {
                    // Files of 10 MiB or less are kept as downloaded and rewritten only when
                    // expand calls for a rotation.
                    if (rotateFlipType != RotateFlipType.RotateNoneFlipNone)
                    {
                        DownloadThumbnailHelper.RotateFile(uniqueId, fileName, rotateFlipType, true);
                    }
                }
            }
            else
            {
                if (File.Exists(tempFileName))
                {
                    File.Delete(tempFileName);
                }

                // Removes any .jpeg copy left at the destination path.
                if (File.Exists(fileName + ".jpeg"))
                {
                    File.Delete(fileName + ".jpeg");
                }
            }
            return ret;
        }

        /// <summary>
        /// 生成指定图片的文件
        /// </summary>
        /// <param name="orgPath">原图片的物理路径信息</param>
        /// <param name="path">缩略图要保存的物理路径信息</param>
        /// <param name="size">缩略图的大小</param>
        private static void CreateThumbNailByPath(string orgPath, string path, int size, RotateFlipType rotateFlipType = RotateFlipType.RotateNoneFlipNone)
        {
            // The Windows shell thumbnail provider returns a bitmap bounded by size×size.
            Bitmap b = WindowsThumbnailProvider.GetThumbnail(orgPath, size, size, ThumbnailOptions.Win8ScaleUp);

            try
            {
                if (rotateFlipType != RotateFlipType.RotateNoneFlipNone)
                {
                    b.RotateFlip(rotateFlipType);
                }

                b.Save(path, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            catch (Exception err)
            {
                // Rotation or save failures go to the caller; the bitmap is still disposed in
                // finally.
                throw err;
            }
            finally
            {
                b.Dispose();
            }
        }

        /// <summary>
        /// 获取最新的文件大小
        /// </summary>
        /// <param name="webClient"></param>
        /// <returns></returns>
        private static double GetContentLength(WebClient webClient)
        {
            // A missing header leaves 0, and a failed TryParse also yields 0, so callers only see
            // 0 or the parsed length.
            double totalSize = 0;
            if (webClient.ResponseHeaders["Content-Length"] != null && !double.TryParse(
                webClient.ResponseHeaders["Content-Length"], out totalSize))
            {
                totalSize = 0;
            }
            return totalSize;
        }

        /// <summary>
        /// Used both to allocate the read buffer and as the per-read byte count.
        /// </summary>
        private static readonly int BufferSize = 1024;
    }
}
