/*
 * Fetches thumbnail images for gallery files from the cloud and builds local thumbnail and large
 * (LCD) preview images in cache folders. AddTask hands files to QueryUrl on a pool thread.
 * QueryUrl asks the service for download URLs in batches, stores each URL on the matching
 * GalleryFile, then downloads every file that has a URL in parallel through DownloadThumbnail.
 * Downloaded bytes are checked by their first two bytes, scaled to fit THUMBNAIL_SIZE, rotated per
 * the file's expand JSON and saved as JPEG under the file's unique id; local files go through the
 * Windows thumbnail provider instead. Static events report downloaded, created, rotated and failed
 * items, and a static network-error counter is shared by all threads.
 */
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Model.ServiceModel.CloudPhoto;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Service.OperationLog;
using SyreBex.Service.Static;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace SyreBex.Service.UpDownLoad
{
    public class DownloadThumbnailHelper
    {
        /// <summary>
        /// Batch size for URL queries: 250 files are sent as batches of 100, 100 and 50.
        /// </summary>
        const int ACTIONCOUNT = 100;//每一次处理元素的个数
        /// <summary>
        /// Bounding box in pixels for cached thumbnails; it is also the width and height requested
        /// from the URL service.
        /// </summary>
        const int THUMBNAIL_SIZE = 350;//缩略图
        /// <summary>
        /// Bounding box in pixels for the LCD images built by CreateLcdImageByPath.
        /// </summary>
        const int LCD_SIZE = 1920;//LCD原图

        public delegate void HasCreated(string UniqueId);
        public delegate void HasDownLoad(string UniqueId);
        public delegate void HasLcdDownLoad(string UniqueId);
        public static event HasDownLoad HasDownLoadEvent;
        public static event HasLcdDownLoad HasLcdDownLoadEvent;
        public static event HasCreated HasCreatedEvent;
        /// <summary>
        /// Raised by RotateFile with the id it was given after a cached thumbnail is rotated and
        /// saved again.
        /// </summary>
        public static Action<string> HasThumbRotated;
        /// <summary>
        /// Raised by RotateFile after an image in the LCD cache folder is rotated and saved again.
        /// </summary>
        public static Action<string> HasLcdRotated;
        /// <summary>
        /// A thumbnail whose download failed after all retries
        /// </summary>
        public static event Action<GalleryFile> DownLoadFailEvent;
        private readonly List<GalleryFile> _modelQueue = new List<GalleryFile>();
        public DownloadThumbnailHelper()
        {
        }

        #region 静态部分
        /// <summary>
        /// 添加任务
        /// </summary>
        /// <param name="model"></param>
        public static void AddTask(GalleryFile model)
        {
            // QueryUrlAsync is async void, so this returns before any URL is fetched or any file
            // is downloaded; results arrive only through the static events.
            QueryUrlAsync(new List<GalleryFile> { model });
        }

        /// <summary>
        /// Checks for an empty list, then runs the blocking QueryUrl on a pool thread. The type
        /// argument is passed on unchanged.
        /// </summary>
        private static async void QueryUrlAsync(IEnumerable<GalleryFile> modelList, string type = "1")
        {
            if (modelList == null || modelList.Count() == 0)
            {
                return;
            }
            await Task.Run(() =>
            {
                QueryUrl(modelList, type);
            });
        }

        /// <summary>
        /// 获取缩略图地址
        /// </summary>
        public static void QueryUrl(IEnumerable<GalleryFile> modelList, string type = "1")
        {
            if (modelList == null || modelList.Count() == 0)
            {
                return;
            }
            LogHelper.WriteNetLog("QueryUrlCount:{0}", modelList.Count());

            try
            {
                int actionCount = ACTIONCOUNT;
                int index = 0;

                // Pages through modelList with Skip/Take. Each page gets its own retry loop, and
                // index advances only after that loop ends.
                while (index * actionCount < modelList.Count())
                {
                    try
                    {
                        var models = modelList.Skip(actionCount * index).Take(actionCount);
                        //遍历获取缩略图地址
                        if (models != null && models.Count() > 0)
                        {
                            // The do-while body always runs at least once, even when RetryCount is
                            // zero or negative. Each failed request and each reply with an empty
                            // URL uses up one retry and waits two seconds.
                            var retry = ShareData.PcclientProperties.RetryCount;
                            do
                            {
                                //获取缩略图地址失败时重试
                                bool isNeedRetry = false;
                                var req = new GetUrl
                                {
                                    width = THUMBNAIL_SIZE,
                                    height = THUMBNAIL_SIZE,
                                    srcInfoList = new List<UrlSourceInfo>()
                                };

                                // Builds one source entry per non-null file. The id is chosen in
                                // order of preference: ThumbFileId, then VideoThumbId, then
                                // FileId, each with its own fileIdType code. If all three are
                                // empty, fileId stays unset.
                                foreach (var model in models)
                                {
                                    if (model == null)
                                    {
                                        continue;
                                    }
                                    var src = new UrlSourceInfo();
                                    src.fileName = model.FileName;
                                    if (!string.IsNullOrEmpty(model.ThumbFileId))
                                    {
                                        src.fileId = model.ThumbFileId;
                                        src.fileIdType = 2;
                                    }
                                    else if (!string.IsNullOrEmpty(model.VideoThumbId))
                                    {
                                        src.fileId = model.VideoThumbId;
                                        src.fileIdType = 3;
                                    }
                                    else if (!string.IsNullOrEmpty(model.FileId))
                                    {
                                        src.fileId = model.FileId;
                                        src.fileIdType = 0;
                                    }
                                    // Files recycled from the safe take their album from
                                    // OriginalAlbumId. When that is "default-album-3", the current
                                    // AlbumId is used if the file is still recycled, and
                                    // "default-album-3" otherwise. When OriginalAlbumId is empty,
                                    // albumId is left unset.
                                    if (model.GalleryState == GalleryState.RecycleFromSafe)
                                    {
                                        if (!string.IsNullOrEmpty(model.OriginalAlbumId))
                                        {
                                            src.albumId = model.OriginalAlbumId == "default-album-3" ? src.albumId = model.IsRecycle ? model.AlbumId : "default-album-3" : model.OriginalAlbumId;
                                        }
                                    }
                                    else if (model.IsRecycle)
                                    {
                                        //回收站的云文件，使用回收站相册
                                        src.albumId = "default-album-3";
                                    }
                                    else
                                    {
                                        src.albumId = model.AlbumId;
                                    }
                                    src.uniqueId = model.UniqueId;
                                    req.srcInfoList.Add(src);
                                }
                                // A batch made only of null entries returns from the whole method.
                                // Later batches are then skipped, and so is the download phase
                                // below.
                                if (req.srcInfoList.Count <= 0)
                                {
                                    return;
                                }

                                var result = PCInterfaceFactory.Instance.HttpRequest<GetUrlResponse>(CloudPhotoInterfaceType.GetDownLoadUrl, req);
                                if (result != null && result.code == 0 && result.urlList != null)
                                {
                                    // A successful URL query resets the shared web-error counter,
                                    // which lets DownloadThumbnail try the network again after it
                                    // stopped at three errors.
                                    netExceptionCount = 0;
                                    LogHelper.WriteNetLog("QueryCount:{0}    GetUrlCount{1}:", req.srcInfoList.Count, result.urlList.Count);
                                    // urlList maps a file id to a URL. An empty URL marks the
                                    // batch for another request, but is still written to the
                                    // matching files.
                                    foreach (var item in result.urlList)
                                    {
                                        if (string.IsNullOrEmpty(item.Value))
                                        {
                                            isNeedRetry = true;
                                        }
                                        // Matches against the whole modelList, not just this
                                        // batch. Any file whose thumb, video-thumb or file id
                                        // equals the key gets the URL, so files that share an id
                                        // all get it.
                                        var thumbs = modelList.Where(m =>
                                        {
                                            return m != null && ((!string.IsNullOrEmpty(m.ThumbFileId) && m.ThumbFileId.Equals(item.Key))
                                        || (!string.IsNullOrEmpty(m.VideoThumbId) && m.VideoThumbId.Equals(item.Key))
                                        || (!string.IsNullOrEmpty(m.FileId) && m.FileId.Equals(item.Key)));
                                        });
                                        if (thumbs != null)
                                        {
                                            foreach (var galleryFile in thumbs)
                                            {
                                                galleryFile.ThumbnailUrl = item.Value;
                                            }
                                        }
                                    }

                                    // Leaves the retry loop only when every returned URL is
                                    // non-empty. Files that never receive a URL are skipped by the
                                    // download phase.
                                    if (!isNeedRetry)
                                    {
                                        break;
                                    }
                                    
                                    retry--;
                                    Thread.Sleep(2000);
                                    continue;
                                }
                                retry--;
                                Thread.Sleep(2000);
                                continue;
                            } while (retry > 0);
                        }
                        index++;
                    }
                    catch (ThreadAbortException) { return; }
                    catch (Exception ex)
                    {
                        // Any other exception ends paging for all remaining batches, but the
                        // download phase still runs for the URLs already stored.
                        LogHelper.WriteErrorLog(ex.Message);
                        break;
                    }
                }

                // Downloads all files that got a URL in parallel. Each file has its own retry
                // budget with two-second pauses. A null or empty result counts as a failure,
                // including the empty string returned for zero-length data.
                modelList.Where(x => x != null && !string.IsNullOrEmpty(x.ThumbnailUrl)).AsParallel().ForAll(x =>
                {
                    var retry = ShareData.PcclientProperties.RetryCount;

                    string url = null;
                    do
                    {
                        url = DownloadThumbnail(x.UniqueId, x.ThumbnailUrl, x.Expand);
                        if (!string.IsNullOrEmpty(url))
                        {
                            // The event receives DownloadThumbnail's return value, which is the
                            // file's UniqueId passed through CreateThumbNail.
                            HasDownLoadEvent?.Invoke(url);
                            break;
                        }
                       
                        retry--;
                        Thread.Sleep(2000);
                        continue;
                    }
                    while (retry > 0);

                    if (string.IsNullOrEmpty(url))
                    {
                        // Clears the URL so the failed file is not taken for downloaded, then
                        // reports it to listeners.
                        x.ThumbnailUrl = null; 
                        DownLoadFailEvent?.Invoke(x);
                    }
                });
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// Downloads one image and caches it as a thumbnail named uniqueId. It returns uniqueId on
        /// success, an empty string for an empty body, and null when it is not allowed to request,
        /// when the body is not a recognised image, or when an exception is caught.
        /// </summary>
        private static string DownloadThumbnail(string uniqueId, string downloadUrl, string expand)
        {
            if (string.IsNullOrEmpty(downloadUrl))
            {
                return null;
            }

            if (!DataTimingCheck.CheckAllowHttpRequest())
            {
                return null;
            }

            // This setting is process-wide, so every later ServicePointManager-based request in
            // the process also uses TLS 1.2.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            WebClient client = new WebClient();
            client.Credentials = CredentialCache.DefaultNetworkCredentials;
            try
            {
                // After three web errors recorded by any thread, downloads return null without
                // touching the network until QueryUrl resets the counter.
                if (netExceptionCount >= 3)
                {
                    return null;
                }

                OperationLogManger.Instance.operateEventBegin(out var stopWatch);
                var data = client.DownloadData(new Uri(downloadUrl));
                try
                {
                    if (data.Length == 0)
                    {
                        return string.Empty;
                    }
                    stopWatch.Stop();
                    // Logs the download with its duration and byte count. The stopwatch is stopped
                    // before image processing, so only the transfer time is measured.
                    OperationLogManger.Instance.OperateLogAsync(OperateFileTranslateEventType.DownLoadOriFileSuccess,
                        OperateType.DownLoadThumb, 1,
                        OperationLogManger.GetExtend(
                            "id".PairedWith(uniqueId),
                            "type".PairedWith(1),
                            "domain".PairedWith(new Uri(downloadUrl).Host)), "Gallery", null, 0f, data.Length,
                        stopWatch.ElapsedMilliseconds);
                    //处理旋转
                    var rotateType = GetRotateType(expand);
                    // Payloads larger than 10 MiB (10485760 bytes) skip the header check here and
                    // go through the Windows thumbnail provider via a temporary file; smaller ones
                    // must pass IsImageFormat and are decoded in memory.
                    if (data.Length > 10485760)
                    {
                        return CreateThumbNailByWindows(data, uniqueId, rotateType);
                    }
                    else
                    {
                        if (IsImageFormat(data))
                        {
                            return CreateThumbNail(data, uniqueId, rotateType);
                        }
                    }
                    return null;
                }
                finally
                {
                    data = null;
                }
            }
            catch (ArgumentException)
            {


            }
            catch (IOException)
            {
            }
            catch (ThreadAbortException) { }
            catch (WebException we)
            {
                // Only web errors count toward the three-error cutoff. Argument and IO errors
                // return null silently.
                netExceptionCount++;
                LogHelper.WriteNetLog(we.Message);

            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog(e.Message);
            }
            finally
            {
                if (client != null)
                {
                    client.Dispose();
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the "rotate" entry from the expand JSON object and maps it to the rotation to
        /// apply. "1" or any unknown value means no rotation, "3" gives 180°, "6" gives 90° and "8"
        /// gives 270°. Null input, a missing key or JSON that fails to parse also give no rotation.
        /// </summary>
        public static RotateFlipType GetRotateType(string expand)
        {
            try
            {
                if (expand != null)
                {
                    // The expand value must be a flat JSON object with string values; anything
                    // else throws and is caught below.
                    var expands = JsonConvert.DeserializeObject<Dictionary<string, string>>(expand);
                    if (expands != null && expands.ContainsKey("rotate"))
                    {
                        switch (expands["rotate"])
                        {
                            case "1":
                                return RotateFlipType.RotateNoneFlipNone;
                            case "3":
                                return RotateFlipType.Rotate180FlipNone;
                            case "6":
                                return RotateFlipType.Rotate90FlipNone;
                            case "8":
                                return RotateFlipType.Rotate270FlipNone;
                            default:
                                return RotateFlipType.RotateNoneFlipNone;
                        }
                    }

                }
                return RotateFlipType.RotateNoneFlipNone;
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog(e.Message);
                return RotateFlipType.RotateNoneFlipNone;
            }
        }

        /// <summary>
        /// 处理缩略图旋转
        /// </summary>
        public static void DealRotate(GalleryFile file, string expandOld, Dictionary<string, string> expandsNew)
        {
            try
            {
                //图片已经加载就查看folder中是否有缩略图，并旋转
                var expands = JsonConvert.DeserializeObject<Dictionary<string, string>>(expandOld);
                RotateFlipType rotateType = RotateFlipType.RotateNoneFlipNone;
                // Both sides have a rotate value, so the relative turn is derived from the pair.
                // Example: old "6" was cached turned 90°, and new "1" needs 0°, so a further 270°
                // brings the total to 360°. Equal values, or a pair missing from the tables, give
                // no rotation.
                if (expands != null && expands.ContainsKey("rotate") && expandsNew != null && expandsNew.ContainsKey("rotate"))
                {
                    //两个现在没有变化  不处理
                    if (expands["rotate"] == expandsNew["rotate"])
                    {
                        rotateType = RotateFlipType.RotateNoneFlipNone;
                    }
                    //原来无旋转
                    else if (expands["rotate"].Equals("1"))
                    {
                        switch (expandsNew["rotate"])
                        {
                            case "3":
                                rotateType = RotateFlipType.Rotate180FlipNone;
                                break;
                            case "6":
                                rotateType = RotateFlipType.Rotate90FlipNone;
                                break;
                            case "8":
                                rotateType = RotateFlipType.Rotate270FlipNone;
                                break;
                            default:
                                rotateType = RotateFlipType.RotateNoneFlipNone;
                                break;
                        }
                    }
                    else if (expands["rotate"].Equals("3"))
                    {
                        switch (expandsNew["rotate"])
                        {
                            case "1":
                                rotateType = RotateFlipType.Rotate180FlipNone;
                                break;
                            case "6":
                                rotateType = RotateFlipType.Rotate270FlipNone;
                                break;
                            case "8":
                                rotateType = RotateFlipType.Rotate90FlipNone;
                                break;
                            default:
                                rotateType = RotateFlipType.RotateNoneFlipNone;
                                break;
                        }
                    }
                    else if (expands["rotate"].Equals("6"))
                    {
                        switch (expandsNew["rotate"])
                        {
                            case "1":
                                rotateType = RotateFlipType.Rotate270FlipNone;
                                break;
                            case "3":
                                rotateType = RotateFlipType.Rotate90FlipNone;
                                break;
                            case "8":
                                rotateType = RotateFlipType.Rotate180FlipNone;
                                break;
                            default:
                                rotateType = RotateFlipType.RotateNoneFlipNone;
                                break;
                        }
                    }
                    else if (expands["rotate"].Equals("8"))
                    {
                        switch (expandsNew["rotate"])
                        {
                            case "1":
                                rotateType = RotateFlipType.Rotate90FlipNone;
                                break;
                            case "3":
                                rotateType = RotateFlipType.Rotate270FlipNone;
                                break;
                            case "6":
                                rotateType = RotateFlipType.Rotate180FlipNone;
                                break;
                            default:
                                rotateType = RotateFlipType.RotateNoneFlipNone;
                                break;
                        }
                    }
                }
                else if (expands == null || !expands.ContainsKey("rotate"))
                {
                    if (expandsNew != null && expandsNew.ContainsKey("rotate"))
                    {
                        switch (expandsNew["rotate"])
                        {
                            case "1":
                                rotateType = RotateFlipType.RotateNoneFlipNone;
                                break;
                            case "3":
                                rotateType = RotateFlipType.Rotate180FlipNone;
                                break;
                            case "6":
                                rotateType = RotateFlipType.Rotate90FlipNone;
                                break;
                            case "8":
                                rotateType = RotateFlipType.Rotate270FlipNone;
                                break;
                        }
                    }

                }
                // Cache files are only rewritten when there is a real turn to apply.
                if (rotateType != RotateFlipType.RotateNoneFlipNone)
                {
                    ThumbRotation(file, rotateType);
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog(e.Message);
            }
        }

        #region 筛子
        private static List<Func<string, string, string>> _actionQueue = new List<Func<string, string, string>>();
        private static List<KeyValuePair<string, string>> _urls = new List<KeyValuePair<string, string>>();
        private static readonly List<string> _downLoading = new List<string>();
        /// <summary>
        /// Web-error count shared by all download threads. WebException raises it, a successful URL
        /// query resets it, and three or more blocks downloads.
        /// </summary>
        private static int netExceptionCount = 0;
        #endregion

        /// <summary>
        /// The thumbnail and LCD folders are checked separately. In each one, a file named by
        /// UniqueId is preferred and the Guid-named file is used only when it is absent.
        /// </summary>
        private static void ThumbRotation(GalleryFile file, RotateFlipType rotateFlipType)
        {
            //旋转缩略图
            if (System.IO.File.Exists(ShareData.CacheThumbNailFolder + file.UniqueId))
            {
                RotateFile(file.UniqueId, ShareData.CacheThumbNailFolder + file.UniqueId, rotateFlipType, false);
            }
            else if (System.IO.File.Exists(ShareData.CacheThumbNailFolder + file.Guid))
            {
                RotateFile(file.Guid, ShareData.CacheThumbNailFolder + file.Guid, rotateFlipType, false);
            }
            //旋转LCD
            if (System.IO.File.Exists(ShareData.CacheLcdThumbNailFolder + file.UniqueId))
            {
                RotateFile(file.UniqueId, ShareData.CacheLcdThumbNailFolder + file.UniqueId, rotateFlipType, true);
            }
            else if (System.IO.File.Exists(ShareData.CacheLcdThumbNailFolder + file.Guid))
            {
                RotateFile(file.Guid, ShareData.CacheLcdThumbNailFolder + file.Guid, rotateFlipType, true);
            }
        }

        /// <summary>
        /// 旋转路径下的图片并保存
        /// </summary>
        /// <param name="path"></param>
        /// <param name="rotateFlipType"></param>
        public static void RotateFile(string uniqueId, string path, RotateFlipType rotateFlipType, bool isLcd)
        {
            // Reads the whole file into memory first, so the file on disk can be deleted and
            // written again at the same path. If the delete fails, the method stops and leaves the
            // original untouched.
            var fs = new MemoryStream(System.IO.File.ReadAllBytes(path));
            try
            {
                System.IO.File.Delete(path);
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog(e.Message);
                fs.Close();
                return;
            }
            try
            {
                var img = new Bitmap(fs);
                img.RotateFlip(rotateFlipType);
                // Always saved as JPEG at the original path, whatever the original format was.
                img.Save(path, ImageFormat.Jpeg);
                if (isLcd)
                {
                    HasLcdRotated?.Invoke(uniqueId);
                }
                else
                {
                    HasThumbRotated?.Invoke(uniqueId);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
            }
            finally
            {
                fs.Close();
            }
        }
        /// <summary>
        /// 判断下载的数据是否是图片
        ///   文件类型	 二进制开始
        ///    (jpg) 	          255216 
        ///    (gif) 	          7173 
        ///    (tif) 	          7369
        ///    (bmp) 	          6677 
        ///    (dwg) 	          6068 
        ///    (html) 	          6033  
        ///    (psd) 	          56666800 
        ///    (rtf) 	          92125 
        //     (xml) 	          6063 
        ///    (zip) 	          8075
        ///    (png) 	          13780 
        /// </summary>
        /// <param name="fileData"></param>
        /// <returns></returns>
        public static bool IsImageFormat(byte[] fileData)
        {
            // Builds a key from the decimal text of the first two bytes and accepts only four
            // entries of the table above: 255216, 7173, 6677 and 13780. Data shorter than two
            // bytes is rejected.
            if (fileData == null || fileData.Length < 2)
            {
                return false;
            }

            var fileClass = fileData[0].ToString() + fileData[1].ToString();
            if ("255216".Equals(fileClass) || "7173".Equals(fileClass) || "6677".Equals(fileClass) ||
                "13780".Equals(fileClass))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 根据服务器下载下来的数据创建缩略图
        /// </summary>
        /// <param name="data">服务器下载下来的数据</param>
        /// <param name="fileName">设置数据的文件名</param>
        /// <param name="rotateType">设置旋转角度</param>
        public static string CreateThumbNail(byte[] data, string fileName, RotateFlipType rotateType = RotateFlipType.RotateNoneFlipNone)
        {
            // An existing cache file is kept as it is and counts as success. The name is returned
            // even if the decode or save inside fails, because those errors are caught or thrown
            // further down.
            var path = ShareData.CacheThumbNailFolder + fileName;
            if (File.Exists(path))
            {
                return fileName;
            }
            CreateThumbNail(data, path, THUMBNAIL_SIZE, rotateType);
            return fileName;
        }

        /// <summary>
        /// Windows生成缩略图使用
        /// </summary>
        /// <param name="data">服务器下载下来的数据</param>
        /// <param name="fileName">设置数据的文件名</param>
        /// <param name="rotateType">设置旋转角度</param>
        public static string CreateThumbNailByWindows(byte[] data, string fileName, RotateFlipType rotateType = RotateFlipType.RotateNoneFlipNone)
        {
            // Callers must pass at least two bytes, because data[0] and data[1] are read without a
            // length check; DownloadThumbnail only calls this for payloads over 10 MiB.
            var path = ShareData.CacheThumbNailFolder + fileName;
            if (File.Exists(path))
            {
                return fileName;
            }


            #region 获取图片格式
            string fileClass = data[0].ToString() + data[1].ToString();
            string strTempFileName = string.Empty;
            // The temporary file gets an extension that matches its header so the thumbnail
            // provider can read it. An unknown header leaves it with no extension.
            switch (fileClass)
            {
                case "255216":
                    strTempFileName = ".jpg";
                    break;
                case "13780":
                    strTempFileName = ".png";
                    break;
                case "6677":
                    strTempFileName = ".bmp";
                    break;
                case "7173":
                    strTempFileName = ".gif";
                    break;
            }
            #endregion

            //创建临时文件
            var pathTemp = ShareData.CacheThumbNailFolder + fileName + strTempFileName;
            System.IO.File.WriteAllBytes(pathTemp, data);

            // A ".gif" temp file is copied whole to the cache path instead of being scaled; see
            // CreateThumbNailByPath.
            CreateThumbNailByPath(pathTemp, path, THUMBNAIL_SIZE, rotateType);

            //删除临时生成的缩略图文件
            FileHelper.DeleteFile(pathTemp);
            return fileName;
        }

        /// <summary>
        /// 本地直接生成缩略图
        /// </summary>
        public static CreateThumbResult LocalCreateThumbNailByPath(string orgPath, string guid)
        {
            CreateThumbResult ret = CreateThumbResult.SUCCESS;
            MutexHelper.MutexExec(guid, () =>
           {
               var path = ShareData.CacheThumbNailFolder + guid;
               if (!File.Exists(path))
               {
                   ret = CreateThumbNailByPath(orgPath, path, THUMBNAIL_SIZE);
                   if (File.Exists(path))
                   {
                       HasCreatedEvent?.Invoke(guid);
                   }
               }
           });
            return ret;
        }

        /// <summary>
        /// 本地生成LCD图片
        /// </summary>
        public static CreateThumbResult CreateLcdImageByPath(string oriPath, string guid)
        {
            // Same flow as LocalCreateThumbNailByPath but for the LCD folder and LCD_SIZE. Here
            // the LCD event is raised after any creation attempt, whatever ret holds.
            CreateThumbResult ret = CreateThumbResult.SUCCESS;
            MutexHelper.MutexExec(guid, () =>
           {
               var path = ShareData.CacheLcdThumbNailFolder + guid;
               if (!File.Exists(path))
               {
                   ret = CreateThumbNailByPath(oriPath, path, LCD_SIZE);
                   HasLcdDownLoadEvent?.Invoke(guid);
               }
           });
            return ret;
        }

        /// <summary>
        /// 根据字节流生成缩略图
        /// </summary>
        private static void CreateThumbNail(byte[] data, string path, int size, RotateFlipType rotateType = RotateFlipType.RotateNoneFlipNone)
        {
            // Images that already fit inside size×size keep their pixel size and are only rotated
            // and saved as JPEG; larger ones are scaled to fit. A failed save deletes any partial
            // file, but decode errors from Image.FromStream reach the caller.
            using (var fs = new MemoryStream(data))
            using (var initImage = (Bitmap)Image.FromStream(fs))
            {
                if (initImage.Width > size || initImage.Height > size)
                {
                    CreateThumbNail(initImage, path, size, size, rotateType);
                }
                else
                {
                    try
                    {
                        if (rotateType != RotateFlipType.RotateNoneFlipNone)
                        {
                            initImage.RotateFlip(rotateType);
                        }
                        initImage.Save(path, ImageFormat.Jpeg);

                    }
                    catch (Exception)
                    {
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                    }
                }
                fs.Close();
            }
        }

        /// <summary>
        /// Returns ERROR_ORI_NOT_FOUND for a missing source and ERROR_NO_ENOUGH_CACHE when the
        /// thumbnail folder has less than 200 MiB free. Otherwise it returns SUCCESS, even when
        /// saving failed and the partial file was removed.
        /// </summary>
        private static CreateThumbResult CreateThumbNailByPath(string orgPath, string path, int size, RotateFlipType rotateType = RotateFlipType.RotateNoneFlipNone)
        {
            if (!File.Exists(orgPath))
            {
                return CreateThumbResult.ERROR_ORI_NOT_FOUND;
            }

            // The extension compare is exact, so only a lowercase ".gif" is copied unchanged. A
            // copy overwrites any existing file at path.
            if(System.IO.Path.GetExtension(orgPath)==".gif")
            {
                System.IO.File.Copy(orgPath, path,true);
                return CreateThumbResult.SUCCESS;
            }

            // The Windows provider already returns an image bounded by size, so the call below
            // passes the image's own dimensions, and the aspect-ratio math then leaves its size
            // unchanged.
            var orgImage = WindowsThumbnailProvider.GetThumbnail(orgPath, size, size, ThumbnailOptions.ThumbnailOnly);
            //检测缓存
            long limitCapacity = (long)200 * 1024 * 1024;
            if (!OSHelper.HasEnoughSpace(ShareData.CacheThumbNailFolder, limitCapacity))
            {
                return CreateThumbResult.ERROR_NO_ENOUGH_CACHE;
            }

            try
            {
                if (rotateType != RotateFlipType.RotateNoneFlipNone)
                {
                    orgImage.RotateFlip(rotateType);
                }
                // This call disposes orgImage itself, as well as the bitmap it creates.
                CreateThumbNail(orgImage, path, orgImage.Width, orgImage.Height);
            }
            catch (Exception e)
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                LogHelper.WriteErrorLog("Cache Not Enough Or Image is Broken:" + e.ToString());
            }
            finally
            {
                orgImage.Dispose();
            }
            return CreateThumbResult.SUCCESS;
        }

        /// <summary>
        /// 生成图片并保存
        /// </summary>
        public static void CreateThumbNail(Bitmap originalImage, string savePath, int width, int height, RotateFlipType rotateType = RotateFlipType.RotateNoneFlipNone)
        {
            // Fits the image into width×height by scaling its longer side to the box. Example:
            // 1000×500 into 350×350 gives toheight = 500*350/1000 = 175, so 350×175; 600×1200
            // gives towidth = 600*350/1200 = 175. Integer division rounds down.
            int towidth = width;
            int toheight = height;

            int x = 0;
            int y = 0;
            int ow = originalImage.Width;
            int oh = originalImage.Height;
            if (ow >= oh)
            {
                toheight = originalImage.Height * width / originalImage.Width;
            }
            else
            {
                towidth = originalImage.Width * height / originalImage.Height;
            }
            Image bitmap = new Bitmap(towidth, toheight);
            Graphics g = Graphics.FromImage(bitmap);
            g.InterpolationMode = InterpolationMode.High;
            g.SmoothingMode = SmoothingMode.HighQuality;
            // The white fill shows through transparent pixels, because the result is saved as
            // JPEG, which has no alpha channel.
            g.Clear(Color.White);
            g.DrawImage(originalImage, new Rectangle(0, 0, towidth, toheight), new Rectangle(x, y, ow, oh), GraphicsUnit.Pixel);
            try
            {
                if (rotateType != RotateFlipType.RotateNoneFlipNone)
                {
                    bitmap.RotateFlip(rotateType);
                }
                bitmap.Save(savePath, ImageFormat.Jpeg);
            }
            catch (Exception)
            {
                if (File.Exists(savePath))
                {
                    File.Delete(savePath);
                }
            }
            finally
            {
                // Takes ownership of originalImage: it is disposed here whether or not the save
                // succeeds, so callers must not use it afterwards.
                originalImage.Dispose();
                bitmap.Dispose();
                g.Dispose();
            }
        }
        #endregion
    }
}
