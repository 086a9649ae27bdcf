/*
 * Turns gallery requests from the portal, which arrive as JSON text, into transfer-manager calls,
 * and builds download tasks for cloud photos. DownloadFile runs on a worker thread and resolves
 * download URLs for the selected photos in batches of 100. When a URL comes back empty, it falls
 * back to a query for that single file. DownloadAllAction instead pages through the file list of
 * each album. Both open the shared waiting window first, close it in a finally block, and pass the
 * tasks they collected to AddDownloadTasks. ToLocalFileName cleans each task file name before it
 * is placed under the Gallery folder.
 */
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Model.ServiceModel;
using SyreBex.Service;
using SyreBex.Service.Static;
using SyreBex.Utils.Helpers;
using SyreBex.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Common.EventParameter;
using Newtonsoft.Json.Linq;
using System.Drawing.Imaging;

namespace SyreBex.Portal.Business
{
    public class Gallery : BaseDownload
    {
        /// <summary>
        /// The first and last characters (such as the quotes of a JSON string) are cut off before
        /// the rest is passed on. A string shorter than two characters makes Substring throw.
        /// </summary>
        public void Upload(string json)
        {
            string strJson = json.Substring(1, json.Length - 2);
            AppManager.Instance.TransferManager.UploadGallery(strJson);
        }

        public void Play(string url)
        {
        }
        /// <summary>
        /// Accepts a JSON array of photo objects, or several comma-separated objects without the
        /// brackets. Each object is read for albumId, uniqueId and fileSize. The method returns to
        /// its caller once the worker task starts, and the waiting window stays open until that
        /// task's finally block runs.
        /// </summary>
        public override async void DownloadFile(string json)
        {
            if (!string.IsNullOrEmpty(json))
            {///多个json对象传送过来的时候没有传对象数组，需要手动添加一下
                // Wrapping turns a bare list such as {"a":1},{"a":2} into [{"a":1},{"a":2}], which
                // JArray.Parse accepts. Input that already starts with '[' is left as it is.
                if ("{".Equals(json.Substring(0, 1)))
                {
                    json = "[" + json + "]";
                }
            }
            var jArray = JArray.Parse(json);
            if (jArray != null && jArray.Count > 0)
            {
                AppManager.Instance.App.OpenWaitingWindow();
                await Task.Run(() =>
                {
                    // Photos are resolved 100 at a time. With 250 entries the loop runs for
                    // offsets 0, 100 and 200, and it stops when num reaches 3 because 300 is not
                    // below 250.
                    var unit = 100;
                    var num = 0;
                    var tasks = new List<DownloadTask>();
                    try
                    {
                        while (num * unit < jArray.Count)
                        {
                            try
                            {
                                var query = new CloudPhotoQueryImgInfo();
                                // Select is lazy, so this projection runs once for ToList and
                                // again for the foreach below, which therefore gets its own
                                // AlbumFile objects. Only the part of uniqueId before the first
                                // '_' is kept, e.g. "abc_2" becomes "abc".
                                var partjson = jArray.Skip(num * unit).Take(unit).Select(x =>
                                {
                                    try
                                    {
                                        AlbumFile file = new AlbumFile
                                        {
                                            albumId = x["albumId"] + string.Empty,
                                            uniqueId = (x["uniqueId"] + string.Empty).Split('_')[0],
                                            fileSize = 0
                                        };
                                        // A missing or non-numeric fileSize leaves 0, because
                                        // TryParse writes 0 on failure.
                                        long.TryParse((x["fileSize"] + string.Empty), out file.fileSize);
                                        return file;
                                    }
                                    catch (Exception e)
                                    {
                                        LogHelper.WriteErrorLog(e);
                                    }
                                    return null;
                                });
                                // num is advanced before any continue, so a skipped batch still
                                // moves on to the next offset instead of repeating forever.
                                num++;
                                if (partjson == null)
                                {
                                    continue;
                                }
                                query.fileList = partjson.ToList();
                                query.type = "0";
                                DownLoadUrlInfo downLoadUrlInfo = null;
                                //获取画廊图片URL
                                downLoadUrlInfo = PCInterfaceFactory.Instance.HttpRequest<DownLoadUrlInfo>
                                    (CloudPhotoInterfaceType.GalleryImgUrl, query, "Get");
                                // A null reply or a nonzero code drops the whole batch, and none
                                // of its photos get a task.
                                if (downLoadUrlInfo == null || downLoadUrlInfo.code != 0)
                                {
                                    continue;
                                }
                                //创建下载任务
                                foreach (var item in partjson)
                                {
                                    if (item == null)
                                    {
                                        continue;
                                    }
                                    string imageID = item.uniqueId.Split('_')[0];
                                    // Only photos whose id appears as a key in the returned
                                    // urlList get a task; the others are skipped without logging.
                                    if (string.IsNullOrEmpty(imageID) || !downLoadUrlInfo.urlList.Keys.Contains(imageID))
                                    {
                                        continue;
                                    }
                                    string url = downLoadUrlInfo.urlList[imageID];
                                    if (string.IsNullOrEmpty(url))
                                    {/*如果获取到的图片URL为空的场合 重新查询图片URL再调用下载
                                        */
                                        var flag = false;
                                        // The fallback asks QueryAlbumFile for one file by album
                                        // and id, with needUrl set. It then takes the first
                                        // entry's fileUrl and also replaces the item's size with
                                        // that entry's size.
                                        QueryAlbumFilesBody query2 = new QueryAlbumFilesBody();
                                        query2.ownerId = ShareData.UserInfo.UserId;
                                        query2.albumId = item.albumId;
                                        query2.queryNum = 1;
                                        query2.uniqueId = imageID;
                                        query2.needUrl = true;
                                        ErrorModel errorModel = new ErrorModel();
                                        var resault = PCInterfaceFactory.Instance.HttpRequest<AlbumFilesInfo>
                                        (CloudPhotoInterfaceType.QueryAlbumFile, query2, "Get", errorModel);
                                        if (resault != null && resault.code == 0)
                                        {
                                            if (resault.fileList != null && resault.fileList.Count > 0)
                                            {
                                                var fileInfo = resault.fileList.First();
                                                if (fileInfo != null)
                                                {
                                                    url = fileInfo.fileUrl;
                                                    item.fileSize = fileInfo.size;
                                                    flag = true;
                                                }
                                            }
                                            else
                                            {
                                                LogHelper.WriteTraceLog("UniqueID:" + imageID + ",AlbumID:" + item.albumId + "file not exist");
                                            }
                                        }
                                        // flag stays false after a failed request, an empty file
                                        // list or a null first entry. In those cases the photo is
                                        // skipped after its ids and the errorModel details are
                                        // logged.
                                        if (!flag)
                                        {
                                            LogHelper.WriteErrorLog("Empty DownloadUrl,UniqueID:" + item.uniqueId + ",AlbumID:" + item.albumId);
                                            if (errorModel!=null)
                                            {
                                                LogHelper.WriteErrorLog("TraceId:"+errorModel.TraceId + ";Interfaceinfo:" + errorModel.Interfaceinfo + ";ErrorMsg:" + errorModel.ErrorMsg);
                                            }
                                            continue;
                                        }
                                    }
                                    DownloadTask task = new DownloadTask();
                                    //获取任务ID
                                    string transId = Guid.NewGuid().ToString();
                                    // The file name is the decoded text between the last '/' and
                                    // the last '?', or the end of the URL when no '?' follows the
                                    // last '/'.
                                    int startIndex = url.LastIndexOf('/');
                                    int endIndex = url.LastIndexOf('?');
                                    // endIndex <= startIndex covers both a missing '?' (-1) and a
                                    // '?' that sits before the last '/'. For .../p/img%20a.jpg?t=1
                                    // the slice is img%20a.jpg, which decodes to img a.jpg and
                                    // becomes Gallery\img a.jpg on Windows. With no '/' at all,
                                    // startIndex is -1 and the slice starts at index 0.
                                    if (endIndex <= startIndex)
                                    {
                                        endIndex = url.Length;
                                    }
                                    task.TaskType = TaskType.Download;
                                    task.TransferId = transId;
                                    task.FileName = ModuleType.Gallery.ToString() + System.IO.Path.DirectorySeparatorChar
                                        + ToLocalFileName(EncoderHelper.UrlDecode(url.Substring(startIndex + 1, endIndex - startIndex - 1)));
                                    task.StartTime = DateTime.Now;
                                    // The resolved URL is kept as ServerPath. TotalLength is the
                                    // size from the request JSON, or the fallback's size when the
                                    // fallback ran.
                                    task.ServerPath = url;
                                    task.UniqueId = imageID;
                                    task.AlbumId = item.albumId;
                                    task.TotalLength = item.fileSize;
                                    tasks.Add(task);
                                }
                            }
                            catch (Exception exx)
                            {
                                LogHelper.WriteErrorLog(exx);
                            }
                        }
                    }
                    finally
                    {
                        // This block runs even if a batch throws outside its own catch, so the
                        // window is always closed and any tasks built before the failure are still
                        // queued. The list may be empty.
                        AppManager.Instance.App.CloseWaitingWindow();
                        AppManager.Instance.TransferManager.AddDownloadTasks(tasks, TaskType.Download);

                    }

                });
            }

        }
        #region download all 

        /// <summary>
        /// GalleryPicDetail(false) is called before anything else. Then, for non-empty input, the
        /// outer two characters are stripped and the album id is passed on; a one-character string
        /// makes Substring throw.
        /// </summary>
        public void SelectAlbumId(string json)
        {
            AppManager.Instance.TransferManager.GalleryPicDetail(false);
            if (!string.IsNullOrEmpty(json))
            {
                string id = json.Substring(1, json.Length - 2);
                AppManager.Instance.TransferManager.GetSelectAlbumId(id);
            }
        }

        public void PCDragUpload(object json)
        {
            AppManager.Instance.TransferManager.PCDragUpload();
        }

        /// <summary>
        /// The outer two characters are stripped and the rest is parsed as a boolean, so the quoted
        /// string "true" gives true. Anything that does not parse gives false, because TryParse
        /// writes false on failure.
        /// </summary>
        public void GalleryPicDetail(string json)
        {
            bool boolS;
            bool.TryParse(json.Substring(1, json.Length - 2), out boolS);
            AppManager.Instance.TransferManager.GalleryPicDetail(boolS);
        }

        /// <summary>
        /// Builds a confirm prompt from localized resources, plus a callback that runs
        /// DownloadAllAction only when the result is true.
        /// </summary>
        public void DownloadAll(object o)
        {
            string title = Application.Current.FindResource("Prompt_Title") as string;
            string content = Application.Current.FindResource("DownloadAllPrompt") as string;
            string confirmButtonContent = Application.Current.FindResource("Download") as string;
            string cancelButtonContent = Application.Current.FindResource("Prompt_CancelButton") as string;
            PromptModel pmodel = new PromptModel(title, content, confirmButtonContent, cancelButtonContent);

            ShowBoxEventArgs args = new ShowBoxEventArgs(pmodel, (ret) =>
            {
                if (!ret)
                {
                    return;
                }
                DownloadAllAction();
            });
        }

        /// <summary>
        /// 一键下载
        /// </summary>
        private async void DownloadAllAction()
        {
            // The waiting window is opened on the calling thread before the work moves to the
            // thread pool. It is closed in finally on every path, including the early return when
            // no albums come back.
            AppManager.Instance.App.OpenWaitingWindow();

            await Task.Run(() =>
            {
                List<DownloadTask> tasks = new List<DownloadTask>();
                try
                {
                    var albumsResult = CloudPhotoHelper.Instance.queryAlbum();
                    // A null album list ends the run with nothing queued. CheckNet decides which
                    // localized text, the network error or the server error, is shown through the
                    // transfer manager.
                    if (albumsResult == null)
                    {
                        //如果没有查询到相册的情况，需要区分是网络异常还是无数据导致
                        if (DataTimingCheck.CheckNet())
                        {
                            //无网络
                            AppManager.Instance.TransferManager.ShowPortalTriggerTransferError(Application.Current.FindResource
                                ("Error_" + TaskException.Clouddownload_NetError.ToString()) as string + "," +
                                Application.Current.FindResource("Export_Failed_End"));
                        }
                        else
                        {
                            //服务不可用
                            AppManager.Instance.TransferManager.ShowPortalTriggerTransferError(Application.Current.FindResource
                                ("Error_" + TaskException.Clouddownload_ServerError.ToString()) as string + "," +
                                Application.Current.FindResource("Net_Failed_End"));
                        }
                        return;
                    }
                    LogHelper.WriteTraceLog("DownloadAll:albums.count=" + albumsResult.Count);
                    foreach (var album in albumsResult)
                    {
                        // Null entries and the album whose id is default-album-3 are skipped.
                        if (album == null || "default-album-3".Equals(album.albumId))
                        {
                            continue;
                        }
                        LogHelper.WriteTraceLog("DownloadAll:for=>albumId=" + album.albumId + ";albumName=" + album.albumName);

                        // Pages of up to 1000 files are requested without URLs, and each later
                        // request sends the cursor returned by the one before.
                        var query = new QueryAlbumFilesBody
                        {
                            albumId = album.albumId,
                            queryNum = 1000,
                            ownerId = ShareData.UserInfo.UserId,
                            needUrl = false,
                        };
                        // Paging for an album stops when the shared cancel token is set, a page
                        // fails or is empty, the cursor comes back empty, or a request throws.
                        // Once the token is set, the while condition fails at once for every
                        // remaining album too.
                        while (!ShareData.TaskCancelToken.IsCancellationRequested)
                        {
                            try
                            {
                                var resault = PCInterfaceFactory.Instance.HttpRequest<AlbumFilesInfo>
                                    (CloudPhotoInterfaceType.QueryAlbumFile, query, "Get");
                                if (resault != null && resault.code == 0 && resault.fileList != null && resault.fileList.Count > 0)
                                {
                                    LogHelper.WriteTraceLog("DownloadAll:while=>fileList.count=" + resault.fileList.Count);
                                    query.cursor = resault.cursor;
                                    foreach (var item in resault.fileList)
                                    {
                                        // No ServerPath is set here; these tasks carry UniqueId,
                                        // AlbumId and size. UniqueId falls back to hash when
                                        // uniqueId is null.
                                        DownloadTask task = new DownloadTask();
                                        string transId = Guid.NewGuid().ToString();
                                        task.TaskType = TaskType.Download;
                                        task.TransferId = transId;
                                        task.FileName = ModuleType.Gallery.ToString() + System.IO.Path.DirectorySeparatorChar + ToLocalFileName(item.fileName);
                                        task.StartTime = DateTime.Now;
                                        task.UniqueId = item.uniqueId ?? item.hash;
                                        task.AlbumId = item.albumId;
                                        task.TotalLength = item.size;
                                        tasks.Add(task);
                                    }
                                    if (string.IsNullOrEmpty(resault.cursor))
                                    {
                                        break;
                                    }
                                }
                                else
                                {
                                    break;
                                }
                            }
                            catch (Exception ex)
                            {
                                LogHelper.WriteErrorLog(ex);
                                break;
                            }
                        }

                    }
                    // Tasks are queued once, after all albums are walked. An exception outside the
                    // per-page catch skips this call, so the collected tasks are not queued.
                    AppManager.Instance.TransferManager.AddDownloadTasks(tasks, TaskType.Download);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(ex);
                }
                finally
                {
                    AppManager.Instance.App.CloseWaitingWindow();
                }

            });
        }
        #endregion

        /// <summary>
        /// Each character from GetInvalidFileNameChars becomes '_', so on Windows "a:b?.jpg"
        /// becomes "a_b_.jpg". A name made only of dots and spaces also has its dots replaced, so
        /// ".." becomes "__". Null yields an empty string.
        /// </summary>
        private static string ToLocalFileName(string name)
        {
            string fileName = name ?? string.Empty;
            foreach (char c in System.IO.Path.GetInvalidFileNameChars())
            {
                fileName = fileName.Replace(c, '_');
            }
            if (fileName.Trim('.', ' ').Length == 0)
            {
                fileName = fileName.Replace('.', '_');
            }
            return fileName;
        }

    }
}
