/*
 * Runs one download task from start to finish. It picks a helper that copies a local file, fetches
 * from the web, or fetches from the drive service. It then places the target under the user's
 * download folder and renames it if the name is already taken. Next it gets a URL from the album,
 * cloud-disk or drive services and streams into a ".download" temp file, retrying up to the
 * configured count. StartTask is the entry point; the helper's Started, Progressed and Log events
 * write back into the task's path, position and message log. Pause, Stop and Delete share
 * CancelRequest, and DisposeHelper clears the helper so a later start can run again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Web;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Service;
using SyreBex.Service.Static;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using SyreBex.Service.UpDownLoad.CloudPhoto;
using SyreBex.Model.ServiceModel.CloudPhoto;
using SyreBex.Service.UpDownLoad.NSP;
using TaskStatus = SyreBex.Common.Enum.TaskStatus;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// View model that wraps one DownloadTask. It reads and writes the task through the base
    /// class's Task and _task, and reports failures through Excepted. It also accumulates a
    /// human-readable trace in TaskMessage.
    /// </summary>
    public class DownloadViewModel : CloudTaskViewModel<DownloadTask>
    {
        /// <summary>
        /// Helper for the current run. While it is non-null, both start methods return the stored
        /// status at once instead of starting a second transfer. DisposeHelper sets it back to
        /// null.
        /// </summary>
        private DownLoadHelper helper;
        /// <summary>
        /// Filled by the service requests with TraceId, Md5 and ErrorMsg. A new one is created
        /// before each address lookup, and AddErrorMessage copies its non-null fields into the task
        /// message.
        /// </summary>
        private ErrorModel errorModel;
        /// <summary>
        /// True when the task's destination has just been assigned or moved. RenameDownloadFile
        /// then picks a fresh name if the file already exists, and the flag is passed to
        /// GetStartPosition. It is cleared after a rename or any failed attempt, so retries reuse
        /// the same path.
        /// </summary>
        private bool _isNew;

        /// <summary>
        /// The pending service requests are kept in fields so CancelRequest can abort them from
        /// another call such as Pause or Stop.
        /// </summary>
        private CloudPhotoPCRequest<GetUrlResponse> getUrlRequest;
        private CloudPhotoPCRequest<AlbumFilesInfo> albumFilesInfoRequest;
        private NSPPCRequest<NSPResponse> nspRequest;

        public DownloadViewModel(DownloadTask task)
            : this(task, false)
        {

        }

        /// <summary>
        /// Times each phase: address lookup, transfer and retry. It is reset at the start of each
        /// phase, and Helper_Log and the address methods append its elapsed time to the messages.
        /// </summary>
        private Stopwatch st = new Stopwatch();

        /// <summary>
        /// A task built with isNew false is treated as resumed: an existing target or temp file is
        /// kept and not renamed, unless SetDownloadUserLocalPath later decides the path has moved.
        /// </summary>
        public DownloadViewModel(DownloadTask task, bool isNew)
            : base(task)
        {
            this._isNew = isNew;
        }

        /// <summary>
        /// Makes sure LocalPath lies under the current download folder. A task with no path gets
        /// "folder + separator + FileName", where the separator is added only if the folder lacks a
        /// trailing one. Both "D:\Down" and "D:\Down\" with "a.jpg" give "D:\Down\a.jpg". A task
        /// with a path is rebased if the folder changed.
        /// </summary>
        private void SetDownloadUserLocalPath()
        {
            if (string.IsNullOrEmpty(Task.LocalPath))
            {
                string defaultFolder = ShareData.UserPropertiesShow.DownLoadFolder;
                if (defaultFolder.LastIndexOf(Path.DirectorySeparatorChar) == (defaultFolder.Length - 1))
                {
                    Task.LocalPath = defaultFolder + Task.FileName;
                }
                else
                {
                    Task.LocalPath = defaultFolder + Path.DirectorySeparatorChar + Task.FileName;
                }
                Task.LocalPath = FileHelper.PathTooLong(Task.LocalPath);
                // A freshly built path counts as new, so RenameDownloadFile will avoid overwriting
                // an existing file with the same name.
                this._isNew = true;
            }
            else
            {
                try
                {
                    string userSettingFloder = this.Task.LocalPath;
                    // Drops the last two path components. "D:\Down\sub\a.jpg" yields "D:\Down":
                    // the inner Substring gives "D:\Down\sub", and its last separator cuts the
                    // original path there. A path with fewer than two separators makes Substring
                    // throw, which the catch below logs, leaving LocalPath unchanged.
                    userSettingFloder = userSettingFloder.Substring(0, userSettingFloder.Substring(0, userSettingFloder.LastIndexOf(Path.DirectorySeparatorChar)).LastIndexOf(Path.DirectorySeparatorChar));
                    // When the download folder is a drive root such as "D:\", the stripped prefix
                    // ("D:") lacks the trailing separator, so one is appended before comparing.
                    if (Path.GetPathRoot(ShareData.UserPropertiesShow.DownLoadFolder) == ShareData.UserPropertiesShow.DownLoadFolder)
                        userSettingFloder = userSettingFloder + Path.DirectorySeparatorChar;
                    // The folder differs from the current setting. The part after the old folder
                    // ("\sub\a.jpg") is kept and put under the new folder. The bytes already
                    // counted for this task are taken off the transfer manager's total, and the
                    // task is marked new at its new location.
                    if (userSettingFloder != ShareData.UserPropertiesShow.DownLoadFolder)
                    {
                        var fullpath = Task.LocalPath.Remove(0, userSettingFloder.Length);
                        Task.LocalPath = ShareData.UserPropertiesShow.DownLoadFolder + fullpath;
                        Task.LocalPath = FileHelper.PathTooLong(Task.LocalPath);
                        AppManager.Instance.TransferManager.RefreshDownLoadSize(-Task.OldPosition);
                        Task.OldPosition = 0;
                        this._isNew = true;
                    }
                }
                catch (Exception ex)
                {
                    SyreBex.Utils.Helpers.LogHelper.WriteErrorLog(ex.Message);
                    BiLogManager.Instance.OperateLog(UpLogType.下载文件打开路径异常, new Dictionary<string, object> { {this.GetType().Name,ex.Message } });
                }
            }
        }

        /// <summary>
        /// 检测下载文件命名
        /// </summary>
        private void RenameDownloadFile()
        {
            // Guarantees the target directory exists. If a new task's ".download" temp file or
            // final file already exists, the task moves to a path from CreateNewLocalPath. A
            // resumed task (_isNew false) keeps an existing temp file so its data can be resumed.
            // Any exception is logged and swallowed, and the start continues with the current
            // path.
            try
            {
                bool isLocalPathChange = false;

                Directory.CreateDirectory(Path.GetDirectoryName(Task.LocalPath));
                if (File.Exists(this.Task.LocalPath + ".download"))
                {
                    if (this._isNew)
                    {
                        isLocalPathChange = true;
                    }
                }
                else if (File.Exists(this.Task.LocalPath) && this._isNew)
                {
                    isLocalPathChange = true;
                }
                if (isLocalPathChange)
                {
                    // The shared cache-source lock serializes choosing a name and creating its
                    // empty temp file. A task entering afterwards therefore finds the claimed name
                    // via the File.Exists checks above and picks another.
                    lock (CloudTaskCacheSource<DownloadViewModel, DownloadTask>.Instance.Locker)
                    {
                        Task.LocalPath = helper.CreateNewLocalPath(Task.LocalPath, ".download");
                        var filestream = new FileStream(FileHelper.PathTooLong(Task.LocalPath + ".download"),
                            FileMode.Create, FileAccess.ReadWrite);
                        // Records the new path and file name on the task and saves it to the
                        // database before any bytes are written.
                        Helper_Started(Task.LocalPath);
                        filestream.Dispose();
                        // Cleared so the rename is not repeated on the same task.
                        this._isNew = false;
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog(e);
                BiLogManager.Instance.OperateLog(UpLogType.下载文件启动总异常, new Dictionary<string, object> { { this.GetType().Name.ToString(), e.Message } });
            }
        }

        /// <summary>
        /// 开始任务
        /// </summary>
        /// <returns></returns>
        protected override TaskStatus StartTask()
        {
            // The task type TaskType.下载文件 uses the drive flow. Its requests need the sync user
            // key, so the key is initialized first when missing. Every other type goes through the
            // URL-based flow below.
            if (this.Task.TaskType == TaskType.下载文件)
            {
                if (ShareData.UserInfo.G_SyncUserKey == null)
                {
                    LogHelper.WriteTraceLog("DownloadFiles InitSyncUserKey!");
                    SyreBex.Service.BiLogManager.Instance.OperateLog(SyreBex.Common.Enum.UpLogType.文件上传下载文件命名规则新增test的埋点, new Dictionary<string, object> { { "startTask", "DownloadFiles InitSyncUserKey!!" } });
                    SyncUserKeyService.InitSyncUserKey();//赋值SyncKey操作
                }

                return StartDriveDwonloadTask();
            }
            // Declared outside the try so the finally block can close whatever stream the last
            // attempt opened, even after an exception or early return.
            Stream downloadStream = null;
            try
            {

                // A helper still attached means a run is already in progress or was not disposed,
                // so the current status is returned instead of starting again.
                if (helper != null)
                {
                    return this.Task.TaskStatus;
                }

                this._task.Speed = 0;
                this.TaskMessage = string.Empty;
                AddTaskMessage(this.Task.FileName + "任务开始");

                st.Start();
                string downUrl = this.Task.ServerPath;
                // A task flagged as a local-file download copies from OriginalFileLocalPath with
                // DownloadFromLocal. Otherwise the server path is used with DownloadFromWeb.
                if (this.Task.IsLocalFileDownload)
                {
                    downUrl = this.Task.OriginalFileLocalPath;
                    helper = new DownloadFromLocal();
                }
                else
                {
                    helper = new DownloadFromWeb();
                }
                // Starts as None, so on the first attempt the last GetStartPosition argument
                // (previous failure was IOPathFail) is false. Later attempts pass whatever the
                // previous attempt reported.
                TaskException taskException = TaskException.None;
                bool isUniqueId = false;

                helper.Started += Helper_Started;
                helper.Progressed += Helper_Progressed;
                helper.Log += Helper_Log;
                // Path resolution and renaming must finish before the loop, because
                // GetStartPosition and the temp file name are both derived from LocalPath.
                SetDownloadUserLocalPath();
                RenameDownloadFile();
                bool wcfRet = false;

                // Starting at 1 caps total attempts at RetryCount. With RetryCount 3, attempts run
                // at counts 1, 2 and 3. After the third failure, 3 < 3 is false and Excepted is
                // called.
                int retryCount = 1;
                do
                {
                    // A local source that still exists needs no URL lookup, but an offline state
                    // ends the task with NetDisconnected.
                    if (this.Task.IsLocalFileDownload && File.Exists(downUrl))
                    {
                        this.Task.IsLocalFileDownload = true;
                        if (DataTimingCheck.IsOffLine)
                        {
                            Excepted(TaskException.NetDisconnected);
                            return TaskStatus.Error;
                        }
                    }
                    else
                    {
                        bool isNetUrl = false;
                        // isNetUrl reports whether the service answered at all. An answer with an
                        // empty path means the file has no URL: offline gives NetDisconnected,
                        // otherwise FileUnavailable. Both end the task without retrying.
                        this.Task.ServerPath = GetServerPath(out isNetUrl);
                        if (isNetUrl)
                        {
                            if (string.IsNullOrEmpty(this.Task.ServerPath))
                            {
                                //强制登出时，不用发送失败和取消信号
                                if (!CheckNetHelper.Instance.OnlineStatus)
                                {
                                    Excepted(TaskException.NetDisconnected);
                                }
                                else
                                {
                                    Excepted(TaskException.FileUnavailable);
                                }
                                return TaskStatus.Error;
                            }
                        }
                        else
                        {
                            // No answer from the service: retry the lookup while attempts remain,
                            // unless the helper was stopped. A stop returns Wait or Stop depending
                            // on whether it was a pause-to-wait.
                            if (!helper.IsStop)
                            {
                                if (retryCount < ShareData.PcclientProperties.RetryCount)
                                {
                                    retryCount++;
                                    continue;
                                }
                            }
                            else
                            {
                                return helper.IsPauseToWait ? TaskStatus.Wait : TaskStatus.Stop;
                            }
                        }

                        // Reached only when the lookup got no answer and attempts are used up.
                        if (!isNetUrl)
                        {
                            //强制登出时，不用发送失败和取消信号
                            if (!CheckNetHelper.Instance.OnlineStatus)
                            {
                                Excepted(TaskException.NetDisconnected);
                            }
                            else
                            {
                                Excepted(TaskException.TransferFailed);
                            }
                            return TaskStatus.Error;
                        }

                        // A fresh ErrorModel is created here. Its TraceId is the value the web
                        // GetStream call below receives.
                        errorModel = new ErrorModel();
                        downUrl = this.Task.ServerPath;
                        // Once a server URL is in use the local-file flag is cleared, so the
                        // stream call and later attempts take the web branch.
                        this.Task.IsLocalFileDownload = false;
                    }

                    AddTaskMessage("开始下载");

                    st.Reset();
                    st.Start();

                    // GetStartPosition returns the resume offset and, through tempLocalPath, the
                    // path actually used. That path is written back to the task before the stream
                    // is opened.
                    string tempLocalPath = this.Task.LocalPath;
                    long startPosition = helper.GetStartPosition(ShareData.LocalFileLocker, this.Task.LocalPath,
                        _isNew, ".download", out taskException, out isUniqueId, out tempLocalPath, taskException == TaskException.IOPathFail);
                    this.Task.LocalPath = tempLocalPath;
                    int statusCode = 0;
                    // A local copy always opens from offset 0 with no trace id. A web download
                    // opens at the resume offset and passes the request's TraceId.
                    if (this.Task.IsLocalFileDownload)
                    {
                        long localTotalLength = 0L;
                        downloadStream = helper.GetStream(downUrl, out statusCode, out localTotalLength, 0, 0, "");
                    }
                    else
                    {
                        long remoteTotalLength = 0L;
                        downloadStream = helper.GetStream(downUrl, out statusCode, out remoteTotalLength, startPosition, 100000, errorModel.TraceId);
                    }

                    // A null stream means the attempt could not start. The helper is disposed and
                    // the exception is chosen from the online state. ServerPath is set to null,
                    // not empty, so the album lookup takes its batch branch and fetches a new URL
                    // next time.
                    if (downloadStream != null)
                    {
                        wcfRet = helper.Download(this.Task.UniqueId, downUrl, this.Task.TotalLength,
                            this.Task.LocalPath,
                            this.Task.IsLocalFileDownload,
                            ".download", downloadStream, isUniqueId,
                            startPosition, out taskException);
                    }
                    else
                    {
                        helper.Dispose();
                        //发大并行下，获取文件地址地城出现此处文件地址不存在，置地下载地址为null，从下一次调用时重新获取地址
                        //强制登出时，不用发送失败和取消信号
                        if (!CheckNetHelper.Instance.OnlineStatus)
                        {
                            taskException = TaskException.NetDisconnected;
                        }
                        else
                        {
                            taskException = TaskException.TransferFailed;
                        }
                        this.Task.ServerPath = null;
                    }
                    // Leave the loop on success or when the helper was stopped. The code after the
                    // loop turns a stop into Wait or Stop.
                    if (wcfRet || helper == null || helper.IsStop)
                    {
                        break;
                    }
                    AddTaskMessage("开始重试下载");
                    st.Reset();
                    st.Start();
                    // Failed attempts clear _isNew so the retry resumes the same temp file instead
                    // of renaming it.
                    this._isNew = false;
                    if (retryCount < ShareData.PcclientProperties.RetryCount)
                    {
                        retryCount++;
                        continue;
                    }

                    // Attempts exhausted: the last attempt's exception is reported and the loop
                    // ends. The method then falls through to the final Error return.
                    Excepted(taskException);


                    break;
                } while (true);

                // Complete requires a helper that was not stopped and no exception from the last
                // attempt. An empty ServerPath is filled with the URL or local path actually used.
                // Any other outcome reaches the final Error return.
                this._isNew = false;
                if (helper != null)
                {
                    if (!helper.IsStop)
                    {
                        if (taskException == TaskException.None)
                        {
                            this.TaskException = TaskException.None;
                            if (string.IsNullOrEmpty(Task.ServerPath))
                            {
                                Task.ServerPath = string.IsNullOrEmpty(downUrl) ? "" : downUrl;
                            }
                            return TaskStatus.Complete;
                        }
                    }
                    else
                    {
                        return helper.IsPauseToWait ? TaskStatus.Wait : TaskStatus.Stop;
                    }
                }
            }
            catch (HttpListenerException he)
            {
                LogHelper.WriteErrorLog(he);
                BiLogManager.Instance.OperateLog(UpLogType.下载文件启动总异常, new Dictionary<string, object> { { this.GetType().Name.ToString(), he.Message } });
                Excepted(TaskException.TransferFailed);
            }
            catch (WebException webEx)
            {
                LogHelper.WriteErrorLog(webEx);
                BiLogManager.Instance.OperateLog(UpLogType.下载文件启动总异常, new Dictionary<string, object> { { this.GetType().Name.ToString(), webEx.Message } });
                if (webEx.Status == WebExceptionStatus.Timeout)
                {
                    Excepted(TaskException.NetReadTimeOut);//网络超时
                }
                else
                {
                    Excepted(NetErrorHelper.CheckNetError(TaskException.TransferFailed));
                }
            }
            catch (PathTooLongException ex)
            {
                this.Excepted(TaskException.FileNameTooLong);
                LogHelper.WriteErrorLog(ex);
                BiLogManager.Instance.OperateLog(UpLogType.下载文件启动总异常, new Dictionary<string, object> { { this.GetType().Name.ToString(), ex.Message } });
            }
            catch (Exception e)
            {
                Excepted(TaskException.ExceptionException);
                LogHelper.WriteErrorLog(e);
                BiLogManager.Instance.OperateLog(UpLogType.下载文件启动总异常, new Dictionary<string, object> { { this.GetType().Name.ToString(), e.Message } });
            }
            finally
            {
                // Always runs, including on early returns. It stops the timer, marks the end in
                // the task message and closes the last opened stream.
                st.Stop();
                this.TaskMessage += "任务执行结束";
                if (downloadStream != null)
                {
                    downloadStream.Close();
                }
                downloadStream?.Dispose();
            }

            return TaskStatus.Error;
        }

        /// <summary>
        /// 文件内文件下载任务
        /// </summary>
        private TaskStatus StartDriveDwonloadTask()
        {
            // Drive flow. The file's download address is requested first. A response with
            // encryption keys is fetched slice by slice, each slice getting its own address and
            // passing through DriveDownload with the key and IV. A response with a plain
            // downloadURL is fetched as one stream. Any other response is logged and ends in
            // Error.
            Stream downloadStream = null;
            try
            {
                if (helper != null)
                {
                    return this.Task.TaskStatus;
                }

                // Unlike StartTask, TaskMessage is not cleared here, so messages from earlier runs
                // stay in the log.
                this._task.Speed = 0;
                st.Start();

                helper = new DownloadFromDrive();

                TaskException taskException = TaskException.None;
                bool isUniqueId = false;

                helper.Started += Helper_Started;
                helper.Progressed += Helper_Progressed;
                helper.Log += Helper_Log;
                SetDownloadUserLocalPath();
                RenameDownloadFile();
                // Only the first encFekList entry is used; its key and IV are passed unchanged to
                // every slice.
                string encFekStr = "";
                string ivStr = "";
                // Starting at 0 allows RetryCount + 1 attempts. With RetryCount 3, a slice may
                // fail four times before Excepted is called. Each retry re-requests the file
                // address from the start.
                int retryCount = 0;
                do
                {
                    // The relative query URL comes from SetQueryUrl with the task's FileId.
                    DriveDownloadAddressResponseModel driveDownloadAddressResponse = PCInterfaceFactory.Instance.HttpRequest<DriveDownloadAddressResponseModel>(DriveRequestType.文件内文件下载地址, null, "Get", null, null, SetQueryUrl(this.Task.FileId));
                    if (driveDownloadAddressResponse != null)
                    {
                        if (driveDownloadAddressResponse.encFekList != null && driveDownloadAddressResponse.encFekList.Count > 0)
                        {
                            // A non-empty cursor is appended to every slice address query and also
                            // disables the slice exclusion below.
                            string recordCursor = "";
                            if (!string.IsNullOrEmpty(driveDownloadAddressResponse.recordCursor))
                            {
                                recordCursor = driveDownloadAddressResponse.recordCursor;
                            }
                            encFekStr = driveDownloadAddressResponse.encFekList[0].encFek;
                            ivStr = driveDownloadAddressResponse.encFekList[0].IV;
                            // Persists the current path and file name before any slice is written.
                            Helper_Started(Task.LocalPath);
                            // When there is no cursor and the object has more than one attribute
                            // with a named second entry, the last object key is left out of the
                            // loop. With 5 keys and excludId 1, slices 0 to 3 are fetched.
                            int excludId = 0;
                            DriveDownloadAddressObjectInfo objectInfo = driveDownloadAddressResponse.objectInfoList[0];
                            if (objectInfo.attributes != null && objectInfo.attributes.Count > 1 && objectInfo.attributes[1].name != null && string.IsNullOrEmpty(recordCursor))
                            {
                                excludId = 1;
                            }
                            string tempLocalPath = this.Task.LocalPath;
                            long startPosition = helper.GetStartPosition(ShareData.LocalFileLocker, this.Task.LocalPath,
                            _isNew, ".download", out taskException, out isUniqueId, out tempLocalPath, taskException == TaskException.IOPathFail);
                            this.Task.LocalPath = tempLocalPath;
                            int driveCode = 0;
                            // Resuming is allowed only when the task's UniqueId equals the
                            // response's sha256. The offset is rounded down to a slice boundary.
                            // Example: offset 250 with sliceSize 100 gives driveCode 2;
                            // Helper_Progressed and the transfer manager get -50; startPosition
                            // becomes 200, and the loop starts at slice 2. Without a match the
                            // loop starts at slice 0 with the offset as returned.
                            if (Task.UniqueId == driveDownloadAddressResponse.sha256)
                            {
                                driveCode = (int)Math.Floor(((double)startPosition / objectInfo.sliceSize));
                                Helper_Progressed(-(startPosition % objectInfo.sliceSize));
                                AppManager.Instance.TransferManager.RefreshDownLoadSize(-(startPosition % objectInfo.sliceSize));
                                startPosition = driveCode * objectInfo.sliceSize;
                            }
                            bool isRetry = false;
                            for (int i = driveCode; i < objectInfo.objectKeys.Count - excludId; i++)
                            {
                                // objectKeys and synckeys are read at the same index, so the two
                                // lists are expected to line up slice for slice.
                                DownloadFragmentInfo fragmentInfo = new DownloadFragmentInfo
                                {
                                    loadType = "download",
                                    objectBucketId = objectInfo.objectBucketId,
                                    objectId = objectInfo.objectKeys[i],
                                    objectSize = objectInfo.sliceSize.ToString(),
                                    timeStamp = objectInfo.timeStamp,
                                    syncKey = objectInfo.synckeys[i]
                                };
                                // Each slice needs its own address from SetGetSliceQueryUrl. A
                                // null reply marks the attempt as failed, clears ServerPath and
                                // leaves the slice loop without retrying.
                                DriveGetSliceAddressResponseModel driveGetSliceAddressResponse =
                                    PCInterfaceFactory.Instance.HttpRequest<DriveGetSliceAddressResponseModel>
                                        (DriveRequestType.获取分片下载地址, null, "Get", null, null,
                                            SetGetSliceQueryUrl(fragmentInfo, recordCursor));
                                if (driveGetSliceAddressResponse != null)
                                {
                                    long _totalLength = 0;
                                    this.Task.ServerPath = driveGetSliceAddressResponse.url;
                                    int statusCode;
                                    // Each slice stream opens at offset 0 with the headers
                                    // returned for that slice; _totalLength receives the stream's
                                    // length.
                                    downloadStream = helper.GetStream(driveGetSliceAddressResponse.url, out statusCode, out _totalLength, 0, 100000, "", driveGetSliceAddressResponse.headers);

                                    if (downloadStream != null)
                                    {
                                        // Ratio of the slice's bytes to the stream's length,
                                        // passed to DriveDownload. Example: TotalLength 250,
                                        // sliceSize 100, last slice i = 2 and a 64-byte stream
                                        // give (250 − 200) / 64 = 0.78125. A non-last slice uses
                                        // 100 / 64 = 1.5625.
                                        double sliceNum = 1;
                                        bool isLastSlice = true;
                                        if (i < objectInfo.objectKeys.Count - excludId - 1)
                                        {
                                            isLastSlice = false;
                                            sliceNum = (double)objectInfo.sliceSize / (double)_totalLength;
                                        }
                                        else
                                        {
                                            isLastSlice = true;
                                            sliceNum = ((double)(this.Task.TotalLength - objectInfo.sliceSize * i)) / (double)_totalLength;
                                        }
                                        bool wcfRet = helper.DriveDownload(startPosition,
                                                this.Task.TotalLength, this.Task.LocalPath,
                                                encFekStr, ivStr, _totalLength,
                                            ".download", downloadStream, sliceNum, isLastSlice, out taskException);
                                        // A written slice advances the target offset by one full
                                        // slice; the last slice is the only one allowed to be
                                        // shorter.
                                        if (wcfRet)
                                        {
                                            startPosition += objectInfo.sliceSize;
                                        }
                                        else
                                        {
                                            // A failed slice that was caused by a stop just leaves
                                            // the loop. Disk-full and name-too-long failures set
                                            // the count to the maximum so they are reported at
                                            // once. Other failures dispose the helper, flag a
                                            // retry and break, and the outer loop starts over with
                                            // a new address request.
                                            if (helper == null || helper.IsStop)
                                            {
                                                break;
                                            }
                                            AddTaskMessage("开始重试下载");
                                            st.Reset();
                                            st.Start();
                                            this._isNew = false;
                                            if (taskException == TaskException.IODiskNotEnoughSpace || taskException == TaskException.FileNameTooLong)
                                            {
                                                retryCount = ShareData.PcclientProperties.RetryCount;
                                            }
                                            if (retryCount < ShareData.PcclientProperties.RetryCount)
                                            {
                                                retryCount++;
                                                helper.Dispose();
                                                this._isNew = false;
                                                isRetry = true;
                                                break;
                                            }

                                            Excepted(taskException);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // A null slice stream is not retried. A 404 status marks
                                        // the file unavailable on both the property and the local
                                        // result. Other statuses give NetDisconnected or
                                        // TransferFailed and clear ServerPath.
                                        helper.Dispose();

                                        //获取文件地址错误码处理
                                        if (statusCode == 404)
                                        {
                                            TaskException = TaskException.FileUnavailable;
                                            taskException = TaskException.FileUnavailable;
                                        }
                                        else
                                        {
                                            //强制登出时，不用发送失败和取消信号
                                            if (!CheckNetHelper.Instance.OnlineStatus)
                                            {
                                                taskException = TaskException.NetDisconnected;
                                            }
                                            else
                                            {
                                                taskException = TaskException.TransferFailed;
                                            }

                                            this.Task.ServerPath = null;
                                        }
                                        break;
                                    }
                                }
                                else
                                {
                                    LogHelper.WriteErrorLog("driveGetSliceAddressResponse is null!");
                                    //强制登出时，不用发送失败和取消信号
                                    if (!CheckNetHelper.Instance.OnlineStatus)
                                    {
                                        taskException = TaskException.NetDisconnected;
                                    }
                                    else
                                    {
                                        taskException = TaskException.TransferFailed;
                                    }

                                    this.Task.ServerPath = null;
                                    break;
                                }
                            }
                            // A retry restarts the outer loop, which re-requests the address and
                            // recomputes the resume offset from the temp file.
                            if (isRetry)
                            {
                                continue;
                            }
                            // After the slice loop: with no stop and no exception the task is
                            // Complete. A stop clears TaskException and returns Wait or Stop.
                            helper.Dispose();
                            this._isNew = false;
                            if (helper != null)
                            {
                                if (!helper.IsStop)
                                {
                                    if (taskException == TaskException.None)
                                    {
                                        this.TaskException = TaskException.None;
                                        return TaskStatus.Complete;
                                    }
                                }
                                else
                                {
                                    this.TaskException = TaskException.None;
                                    return helper.IsPauseToWait ? TaskStatus.Wait : TaskStatus.Stop;
                                }
                            }
                            // Breaking here, when the loop did not complete, leaves the method
                            // returning Error. No Excepted call is made for slice-address or
                            // stream failures that ended the loop.
                            break;
                        }
                        else if (driveDownloadAddressResponse.downloadURL != null)
                        {
                            // A plain URL is fetched as one stream from the resume offset.
                            // Download's bool result is not read; the outcome is judged from
                            // taskException and the helper's stop state, as in StartTask.
                            this.Task.ServerPath = driveDownloadAddressResponse.downloadURL;
                            var addr = this.Task.ServerPath;

                            st.Reset();
                            st.Start();
                            string tempLocalPath = this.Task.LocalPath;
                            long startPosition = helper.GetStartPosition(ShareData.LocalFileLocker, this.Task.LocalPath,
                                _isNew, ".download", out taskException, out isUniqueId, out tempLocalPath, taskException == TaskException.IOPathFail);
                            this.Task.LocalPath = tempLocalPath;
                            long localTotalLength = 0L;
                            int statusCode;
                            downloadStream = helper.GetStream(addr, out statusCode, out localTotalLength, startPosition, 100000, "");

                            if (downloadStream != null)
                            {
                                helper.Download(this.Task.UniqueId, addr, this.Task.TotalLength,
                                    this.Task.LocalPath,
                                    this.Task.IsLocalFileDownload,
                                    ".download", downloadStream, isUniqueId,
                                    startPosition, out taskException);
                                if (helper != null)
                                {
                                    if (!helper.IsStop)
                                    {
                                        if (taskException == TaskException.None)
                                        {
                                            this.TaskException = TaskException.None;
                                            if (string.IsNullOrEmpty(Task.ServerPath))
                                            {
                                                Task.ServerPath = string.IsNullOrEmpty(addr) ? "" : addr;
                                            }
                                            return TaskStatus.Complete;
                                        }
                                    }
                                    else
                                    {
                                        return helper.IsPauseToWait ? TaskStatus.Wait : TaskStatus.Stop;
                                    }
                                }
                            }
                            else
                            {
                                // A null stream sets a local exception and clears ServerPath, then
                                // reaches the break below, so the method returns Error.
                                helper.Dispose();
                                //强制登出时，不用发送失败和取消信号
                                if (!CheckNetHelper.Instance.OnlineStatus)
                                {
                                    taskException = TaskException.NetDisconnected;
                                }
                                else
                                {
                                    taskException = TaskException.TransferFailed;
                                }

                                this.Task.ServerPath = null;
                            }
                        }
                        else
                        {
                            // The response had neither keys nor a URL. This is logged only and
                            // then ends in Error through the break below.
                            LogHelper.WriteErrorLog("get downloadurl  failer" + this.Task.FileId);
                        }
                    }
                    else
                    {
                        //强制登出时，不用发送失败和取消信号
                        if (!CheckNetHelper.Instance.OnlineStatus)
                        {
                            taskException = TaskException.NetDisconnected;
                        }
                        else
                        {
                            taskException = TaskException.TransferFailed;
                        }

                        LogHelper.WriteErrorLog("driveDownloadAddressResponse is null,Fileid is " + this.Task.FileId);
                        return TaskStatus.Error;
                    }
                    // The do-loop repeats only through the retry continue; every other path leaves
                    // here.
                    break;
                } while (true);

            }
            catch (HttpListenerException he)
            {
                LogHelper.WriteErrorLog(he);
                BiLogManager.Instance.OperateLog(UpLogType.下载文件启动总异常, new Dictionary<string, object> { { this.GetType().Name.ToString(), he.Message } });
                Excepted(TaskException.TransferFailed);
            }
            catch (WebException webEx)
            {
                LogHelper.WriteErrorLog(webEx);
                BiLogManager.Instance.OperateLog(UpLogType.下载文件启动总异常, new Dictionary<string, object> { { this.GetType().Name.ToString(), webEx.Message } });
                if (webEx.Status == WebExceptionStatus.Timeout)
                {
                    Excepted(TaskException.NetReadTimeOut);//网络超时
                }
                else
                {
                    Excepted(NetErrorHelper.CheckNetError(TaskException.TransferFailed));
                }
            }
            catch (PathTooLongException ex)
            {
                this.Excepted(TaskException.FileNameTooLong);
                LogHelper.WriteErrorLog(ex);
                BiLogManager.Instance.OperateLog(UpLogType.下载文件启动总异常, new Dictionary<string, object> { { this.GetType().Name.ToString(), ex.Message } });
            }
            catch (Exception e)
            {
                Excepted(TaskException.ExceptionException);
                LogHelper.WriteErrorLog(e);
                BiLogManager.Instance.OperateLog(UpLogType.下载文件启动总异常, new Dictionary<string, object> { { this.GetType().Name.ToString(), e.Message } });
            }
            finally
            {
                st.Stop();
                this.TaskMessage += "任务执行结束";
                if (downloadStream != null)
                {
                    downloadStream.Close();
                }
                downloadStream?.Dispose();
            }

            return TaskStatus.Error;
        }

        /// <summary>
        /// Builds "/drive/v1/objects/{objectId}/obsAddress?" followed by each "key=value&amp;"
        /// pair. The object id is URL-encoded. Without a cursor the URL ends in a trailing "&amp;";
        /// with one it ends in "recordCursor=" plus the cursor as given, unencoded.
        /// </summary>
        private string SetGetSliceQueryUrl(DownloadFragmentInfo downloadFragmentInfo, string recordCursor)
        {
            string retStr = "";
            retStr += string.Format("/drive/v1/objects/{0}/obsAddress?", HttpUtility.UrlEncode(downloadFragmentInfo.objectId));
            foreach (var item in GetDownloadObsAddressRequestQuery(downloadFragmentInfo))
            {
                retStr += item.Key;
                retStr += "=";
                retStr += item.Value;
                retStr += "&";
            }
            if (!string.IsNullOrEmpty(recordCursor))
            {
                retStr += "recordCursor=";
                retStr += recordCursor;
            }
            return retStr;
        }
        /// <summary>
        /// Only syncKey is URL-encoded here. objectSize carries the slice size as text, and
        /// loadType is always "download" from the caller.
        /// </summary>
        private Dictionary<string, string> GetDownloadObsAddressRequestQuery(DownloadFragmentInfo downloadFragmentInfo)
        {
            Dictionary<string, string> queryPairs = new Dictionary<string, string>()
            {
                { "loadType", downloadFragmentInfo.loadType},
                { "objectSize", downloadFragmentInfo.objectSize },
                { "objectBucketId", downloadFragmentInfo.objectBucketId },
                { "syncKey", HttpUtility.UrlEncode(downloadFragmentInfo.syncKey)},
                { "timeStamp", downloadFragmentInfo.timeStamp },
            };
            return queryPairs;
        }
        /// <summary>
        /// The file id is inserted as is, without encoding, into the relative address path.
        /// </summary>
        private string SetQueryUrl(string fileId)
        {
            string retStr = "";
            retStr += string.Format("/drive/v1/files/{0}/downloadAddress", fileId);
            return retStr;
        }

        /// <summary>
        /// Every message becomes its own line in TaskMessage, which keeps growing across attempts
        /// until StartTask clears it.
        /// </summary>
        private void AddTaskMessage(string message)
        {
            TaskMessage += message + Environment.NewLine;
        }

        /// <summary>
        /// Copies only the non-null TraceId, Md5 and ErrorMsg fields; an untouched ErrorModel adds
        /// nothing.
        /// </summary>
        private void AddErrorMessage(ErrorModel errormodel)
        {
            if (errormodel.TraceId != null)
            {
                AddTaskMessage("TraceId:" + errormodel.TraceId);
            }
            if (errormodel.Md5 != null)
            {
                AddTaskMessage("Md5:" + errormodel.Md5);
            }
            if (errormodel.ErrorMsg != null)
            {
                AddTaskMessage("ErrorMsg:" + errormodel.ErrorMsg);
            }
        }

        private void Helper_Log(string message)
        {
            // Elapsed time over 1000 ms is shown in whole seconds by integer division, so 2500 ms
            // prints as "2s". Smaller values print in milliseconds, so 800 prints as "800ms";
            // exactly 1000 prints as "1000ms".
            this.AddTaskMessage(message + (st.ElapsedMilliseconds > 1000 ? "【耗时：" + st.ElapsedMilliseconds / 1000 + "s】" : "【耗时：" + st.ElapsedMilliseconds + "ms】"));
        }

        /// <summary>
        /// Restarts the timer for the lookup and dispatches on task type. The two types handled by
        /// GetPathFromAlbumFile and the two handled by GetCloudDiskPath each get their own lookup.
        /// Any other type returns an empty path with ret false, which StartTask treats as no
        /// answer: it retries and then reports TransferFailed.
        /// </summary>
        public virtual string GetServerPath(out bool ret)
        {
            st.Reset();
            st.Start();
            AddTaskMessage("开始获取下载地址");
            if (this.Task.TaskType == TaskType.下载云相册文件 || this.Task.TaskType == TaskType.Download)
            {
                return GetPathFromAlbumFile(out ret);
            }
            else if (this.Task.TaskType == TaskType.下载云盘文件 || this.Task.TaskType == TaskType.云盘文件外链)
            {
                return GetCloudDiskPath(out ret);
            }
            ret = false;
            return string.Empty;
        }

        /// <summary>
        /// Single-file getUrl lookup by album and unique id. ret is true whenever any response
        /// object arrives, even if it carries no URL. The path is set only for code 0 with a
        /// non-empty first URL; otherwise the reply is serialized into the task message. Exceptions
        /// give ret false.
        /// </summary>
        private string GetAlbumPath(out bool ret)
        {
            string serverPath = string.Empty;
            CloudPhotoQueryImgInfo queryImgInfo = new CloudPhotoQueryImgInfo();
            queryImgInfo.fileList = new List<AlbumFile> { new AlbumFile {
                albumId = this.Task.AlbumId,
                uniqueId = this.Task.UniqueId
            } };
            queryImgInfo.type = "0";
            DownLoadUrlInfo downloadUrlInfo = null;
            this.errorModel = new ErrorModel();
            try
            {
                downloadUrlInfo = (PCInterfaceFactory.Instance.CreateHttpRequest<DownLoadUrlInfo>(CloudPhotoInterfaceType.getUrl) as CloudPhotoPCRequest<DownLoadUrlInfo>)
                                 .HttpRequest(CloudPhotoInterfaceType.getUrl, queryImgInfo, errorModel);
                AddTaskMessage("获取下载地址" + (st.ElapsedMilliseconds > 1000 ? "【耗时：" + st.ElapsedMilliseconds / 1000 + "s】" : "【耗时：" + st.ElapsedMilliseconds + "ms】"));
                if (downloadUrlInfo != null)
                {
                    ret = true;
                    if (downloadUrlInfo.code == 0 && downloadUrlInfo.urlList.Count > 0 && !string.IsNullOrEmpty(downloadUrlInfo.urlList.First().Value))
                    {
                        serverPath = downloadUrlInfo.urlList.First().Value;
                    }
                    else
                    {
                        AddTaskMessage("获取下载地址为空【相册ID：" + this.Task.AlbumId + "，图片ID：" + this.Task.UniqueId + "】");
                        AddTaskMessage(JsonConvert.SerializeObject(downloadUrlInfo));
                    }
                }
                else
                {
                    ret = false;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteTraceLog("获取下载地址失败：相册ID：" + this.Task.AlbumId + "；图片ID：" + this.Task.UniqueId + ";异常：" + ex.Message);
                ret = false;
            }
            AddErrorMessage(errorModel);
            return serverPath;
        }

        /// <summary>
        /// Album URL lookup under a shared lock, so concurrent tasks do not each request the same
        /// URLs. An existing non-empty ServerPath is returned directly. A null path on a task not
        /// in Error triggers a batch getUrl for this task and other tasks that still need one. An
        /// empty path, or an Error task, queries the single file's information instead, which also
        /// supplies TotalLength.
        /// </summary>
        private string GetPathFromAlbumFile(out bool ret)
        {
            string serverPath = string.Empty;
            this.errorModel = new ErrorModel();
            ret = false;
            try
            {
                lock (CloudTaskCacheSource<DownloadViewModel, DownloadTask>.Instance.PathGetLocker)
                {
                    // This task may already have been given a URL by another task's batch request
                    // while it waited for the lock.
                    if (!string.IsNullOrEmpty(this.Task.ServerPath))
                    {
                        ret = true;
                        AddErrorMessage(errorModel);
                        return Task.ServerPath;
                    }
                    else if (this.Task.ServerPath == null && this.Task.TaskStatus != TaskStatus.Error)
                    {
                        // Candidates are waiting or running tasks that still have no URL and are
                        // not local copies. The query is lazy, so the filter is applied again each
                        // time it is enumerated.
                        var model = CloudTaskCacheSource<DownloadViewModel, DownloadTask>.Instance
                            .Where(x =>
                            {
                                if (x.Task.TaskStatus == TaskStatus.Wait || x.Task.TaskStatus == TaskStatus.Execute)
                                {
                                    if (x.Task.ServerPath == null && !x.Task.IsLocalFileDownload)
                                    {
                                        return true;
                                    }
                                }
                                return false;
                            });
                        // With this task's own entry, the request carries at most 100 sources.
                        model = model.Take(99);
                        GetUrl queryBody = new GetUrl();
                        queryBody.srcInfoList = new List<UrlSourceInfo>();
                        UrlSourceInfo urlSourceInfo = new UrlSourceInfo { uniqueId = this.Task.UniqueId, albumId = this.Task.AlbumId, fileIdType = 0, fileId = this.Task.FileId, fileName = this.Task.FileName };
                        queryBody.srcInfoList.Add(urlSourceInfo);
                        foreach (var dwnload in model)
                        {
                            UrlSourceInfo urlSourceInfo2 = new UrlSourceInfo { albumId = dwnload.Task.AlbumId, fileIdType = 0, fileId = dwnload.Task.FileId, fileName = dwnload.Task.FileName, uniqueId = dwnload.Task.UniqueId };
                            queryBody.srcInfoList.Add(urlSourceInfo2);
                        }

                        GetUrlResponse downloadUrlInfo = null;
                        getUrlRequest = PCInterfaceFactory.Instance.CreateHttpRequest<GetUrlResponse>(CloudPhotoInterfaceType.getUrl) as CloudPhotoPCRequest<GetUrlResponse>;
                        downloadUrlInfo = getUrlRequest.HttpRequest(CloudPhotoInterfaceType.getUrl, queryBody, errorModel);
                        AddTaskMessage("获取文件信息" + (st.ElapsedMilliseconds > 1000 ? "【耗时：" + st.ElapsedMilliseconds / 1000 + "s】" : "【耗时：" + st.ElapsedMilliseconds + "ms】"));

                        if (downloadUrlInfo != null)
                        {
                            LogHelper.WriteTraceLog(ModuleType.phone, UpLogType.下载文件启动总异常, this.GetType().Name, "GetPathFromAlbumFile",
                                "AlbumId:".PairedWith(this.Task.AlbumId),
                                "UniquedId:".PairedWith(this.Task.UniqueId),
                                "FileId:".PairedWith(this.Task.FileId),
                                "SeverCode:".PairedWith(downloadUrlInfo.code),
                                "Count:".PairedWith(downloadUrlInfo.urlList.Count()),
                                "InterfaceName:".PairedWith("GetDownLoadUrl"));

                            BiLogManager.Instance.OperateLog(UpLogType.下载文件启动总异常, new Dictionary<string, object> {
                                {this.GetType().Name.ToString(), "GetPathFromAlbumFile" },
                                {"AlbumId", this.Task.AlbumId },
                                {"UniquedId",this.Task.UniqueId },
                                {"FileId",this.Task.FileId},
                                {"SeverCode",downloadUrlInfo.code},
                                {"Count",downloadUrlInfo.urlList.Count()},
                                {"InterfaceName:","GetDownLoadUrl"}});
                            // Code 0 is success. This task's URL is looked up by FileId, and every
                            // batched task gets its entry, or null if the reply lacks it, so a
                            // missing one is requested again later. Code 0 with an empty list
                            // returns ret true with an empty path, which StartTask reports as
                            // FileUnavailable.
                            if (downloadUrlInfo.code == 0)
                            {
                                if (downloadUrlInfo.urlList != null && downloadUrlInfo.urlList.Count > 0)
                                {
                                    string preferUrl;
                                    downloadUrlInfo.urlList.TryGetValue(this.Task.FileId, out preferUrl);
                                    if (preferUrl != null)
                                    {
                                        serverPath = preferUrl;
                                        ret = true;
                                    }

                                    foreach (var dwnload in model)
                                    {
                                        string url;
                                        downloadUrlInfo.urlList.TryGetValue(dwnload.Task.FileId, out url);
                                        dwnload.Task.ServerPath = url;
                                    }
                                }
                                else
                                {
                                    ret = true;
                                }
                            }
                            else
                            {
                                // A non-zero code gives ret false, so StartTask retries. The raw
                                // reply is kept in the task message for diagnosis.
                                ret = false;
                                AddTaskMessage(JsonConvert.SerializeObject(downloadUrlInfo));
                            }
                        }
                        else
                        {
                            // A null reply waits one second before returning ret false, spacing
                            // out the retries StartTask makes.
                            Thread.Sleep(1000);
                            LogHelper.WriteTraceLog(ModuleType.phone, UpLogType.下载文件启动总异常, this.GetType().Name, "GetPathFromAlbumFile",
                                "AlbumId:".PairedWith(this.Task.AlbumId),
                                "UniquedId:".PairedWith(this.Task.UniqueId),
                                "FileId:".PairedWith(this.Task.FileId),
                                "downloadUrlList".PairedWith(null),
                                "InterfaceName:".PairedWith("GetDownLoadUrl"));

                            BiLogManager.Instance.OperateLog(UpLogType.下载文件启动总异常,
                                new Dictionary<string, object>
                                {
                                    { this.GetType().Name.ToString() ,"GetPathFromAlbumFile"},
                                    {"AlbumId",this.Task.AlbumId },
                                    {"UniquedId",this.Task.UniqueId },
                                    {"FileId",this.Task.FileId},
                                    {"downloadUrlList",null},
                                    {"InterfaceName:","GetDownLoadUrl"}
                                });

                            ret = false;
                        }
                    }
                    else
                    {
                        #region 获取文件信息
                        // Asks for exactly one file, by album and unique id, with its URL
                        // included. A hit supplies both the URL and the task's TotalLength.
                        QueryAlbumFilesBody queryFileInfoBody = new QueryAlbumFilesBody();
                        queryFileInfoBody.ownerId = ShareData.UserInfo.UserId;
                        queryFileInfoBody.albumId = this.Task.AlbumId;
                        queryFileInfoBody.queryNum = 1;
                        queryFileInfoBody.uniqueId = this.Task.UniqueId;
                        queryFileInfoBody.needUrl = true;
                        AlbumFilesInfo fileInfo = null;
                        albumFilesInfoRequest = PCInterfaceFactory.Instance.CreateHttpRequest<AlbumFilesInfo>(CloudPhotoInterfaceType.queryPhotosByAlbumId) as CloudPhotoPCRequest<AlbumFilesInfo>;
                        fileInfo = albumFilesInfoRequest.HttpRequest(CloudPhotoInterfaceType.queryPhotosByAlbumId, queryFileInfoBody, errorModel);
                        AddTaskMessage("获取文件信息" + (st.ElapsedMilliseconds > 1000 ? "【耗时：" + st.ElapsedMilliseconds / 1000 + "s】" : "【耗时：" + st.ElapsedMilliseconds + "ms】"));
                        if (fileInfo != null)
                        {
                            LogHelper.WriteTraceLog(ModuleType.phone, UpLogType.下载文件启动总异常, this.GetType().Name, "GetPathFromAlbumFile",
                                "AlbumId:".PairedWith(this.Task.AlbumId),
                                "UniquedId:".PairedWith(this.Task.UniqueId),
                                "FileId:".PairedWith(this.Task.FileId),
                                "SeverCode:".PairedWith(fileInfo.code),
                                "Count:".PairedWith(fileInfo.fileList.Count()),
                                "InterfaceName:".PairedWith("QueryAlbumFiles"));

                            BiLogManager.Instance.OperateLog(UpLogType.下载文件启动总异常, new Dictionary<string, object> {
                                {this.GetType().Name.ToString(), "GetPathFromAlbumFile" },
                                {"AlbumId", this.Task.AlbumId },
                                {"UniquedId",this.Task.UniqueId },
                                {"FileId",this.Task.FileId},
                                {"SeverCode",fileInfo.code},
                                {"Count:",fileInfo.fileList.Count()},
                                {"InterfaceName", "QueryAlbumFiles"}
                            });

                            if (fileInfo.code == 0)
                            {
                                if (fileInfo.fileList != null && fileInfo.fileList.Count > 0)
                                {
                                    var item = fileInfo.fileList.First();
                                    if (item != null)
                                    {
                                        serverPath = item.fileUrl;
                                        this.Task.TotalLength = item.size;
                                        ret = true;
                                    }
                                }
                                else
                                {
                                    // Code 0 with no files waits one second and returns ret true
                                    // with an empty path, so StartTask reports FileUnavailable
                                    // instead of retrying.
                                    Thread.Sleep(1000);
                                    LogHelper.WriteTraceLog(ModuleType.phone, UpLogType.下载文件启动总异常, this.GetType().Name, "GetPathFromAlbumFile",
                                        "AlbumId:".PairedWith(this.Task.AlbumId),
                                        "UniquedId:".PairedWith(this.Task.UniqueId),
                                        "FileId:".PairedWith(this.Task.FileId),
                                        "SeverCode:".PairedWith(fileInfo.code),
                                        "Count:".PairedWith(fileInfo.fileList.Count()),
                                        "InterfaceName:".PairedWith("QueryAlbumFiles"));

                                    BiLogManager.Instance.OperateLog(UpLogType.下载文件启动总异常, new Dictionary<string, object> {
                                        {this.GetType().Name.ToString(), "GetPathFromAlbumFile" },
                                        {"AlbumId", this.Task.AlbumId },
                                        {"UniquedId",this.Task.UniqueId },
                                        {"FileId",this.Task.FileId},
                                        {"SeverCode",fileInfo.code},
                                        {"Count:",fileInfo.fileList.Count()},
                                        {"InterfaceName", "QueryAlbumFiles"}
                                    });
                                    ret = true;
                                }
                            }
                            else
                            {
                                ret = false;
                                AddTaskMessage(JsonConvert.SerializeObject(fileInfo));
                            }
                        }
                        else
                        {
                            // No reply: wait one second and return ret false so StartTask retries.
                            Thread.Sleep(1000);
                            ret = false;
                        }
                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the lookup, including one thrown while logging the reply, ends
                // with ret false and an empty path.
                LogHelper.WriteTraceLog("获取下载地址失败：相册ID：" + this.Task.AlbumId + "；图片ID：" + this.Task.UniqueId + ";异常：" + ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.下载文件启动总异常, new Dictionary<string, object> { { "Exception", this.GetType().Name }, { this.Task.UniqueId.ToString(), ex.Message } });
                ret = false;
            }

            // Reached on every path except the early return above, which appends the error details
            // itself.
            AddErrorMessage(errorModel);
            return serverPath;
        }

        /// <summary>
        /// Cloud-disk lookup by the task's RelativePath through the NSPGETATTR request with the
        /// user's AT. Each success entry whose size parses as a long sets ret, TotalLength and the
        /// sslUrl; a size of "1024" gives TotalLength 1024, and a non-numeric size is skipped. With
        /// several parseable entries the last one wins.
        /// </summary>
        private string GetCloudDiskPath(out bool ret)
        {
            string serverPath = string.Empty;
            ret = false;
            List<string> srcInfo = new List<string>();
            srcInfo.Add(this.Task.RelativePath);
            this.errorModel = new ErrorModel();
            try
            {
                nspRequest = PCInterfaceFactory.Instance.CreateHttpRequest<NSPResponse>(NSPRequestType.NSPGETATTR) as NSPPCRequest<NSPResponse>;
                NSPResponse downloadInfo = nspRequest.HttpRequest(NSPRequestType.NSPGETATTR, new GetDownlodAttr(ShareData.UserInfo.AT, srcInfo), errorModel);
                if (downloadInfo != null)
                {
                    LogHelper.WriteTraceLog(ModuleType.nspCloudDisk, UpLogType.NSP, this.GetType().Name, "GetCloudDiskPath",
                                "file:".PairedWith(srcInfo.Count()),
                                "successList:".PairedWith(downloadInfo.successList.Count()),
                                "InterfaceName:".PairedWith("NSPGETATTR"));

                    BiLogManager.Instance.OperateLog(UpLogType.下载文件启动总异常, new Dictionary<string, object>
                    {
                        { this.GetType().Name.ToString(), "GetCloudDiskPath"},
                        { "file", srcInfo.Count()},
                        {"successList",downloadInfo.successList.Count()},
                        {"InterfaceName","NSPGETATTR" }
                    });

                    if (downloadInfo.successList != null && downloadInfo.successList.Count > 0)
                    {
                        foreach (FolderOrFilesInfo folderOrFilesInfo in downloadInfo.successList)
                        {
                            long longTemp;
                            if (long.TryParse(folderOrFilesInfo.size, out longTemp))
                            {
                                ret = true;
                                this.Task.TotalLength = longTemp;
                                serverPath = folderOrFilesInfo.sslUrl;
                            }
                        }
                    }
                    else if (downloadInfo.failList != null && downloadInfo.failList.Count > 0)
                    {
                        ret = true;
                    }
                    else
                    {
                        AddTaskMessage("get empty download url");
                    }
                }
                else
                {
                    LogHelper.WriteTraceLog(ModuleType.nspCloudDisk, UpLogType.NSP, this.GetType().Name, "GetCloudDiskPath",
                                "file:".PairedWith(srcInfo.Count()),
                                "downloadInfo".PairedWith(null),
                                "InterfaceName:".PairedWith("NSPGETATTR"));

                    BiLogManager.Instance.OperateLog(UpLogType.下载文件启动总异常, new Dictionary<string, object>
                    {
                        {"exception","get null response" },
                        { this.GetType().Name.ToString(), "GetCloudDiskPath"},
                        { "file", srcInfo.Count()},
                        {"downloadInfo","null"},
                        {"InterfaceName","NSPGETATTR" }
                    });
                    AddTaskMessage("get null response");
                }
            }
            catch (Exception ex)
            {
                AddTaskMessage("get download url error:" + ex);
                LogHelper.WriteTraceLog("get download url failed:");
                BiLogManager.Instance.OperateLog(UpLogType.NSP, new Dictionary<string, object> {
                    { this.GetType().Name ,srcInfo.Count()},
                    {"exception","get download url error:"+ex.Message },
                    {"InterfaceName","NSPGETATTR" }
                });
            }
            AddErrorMessage(errorModel);
            return serverPath;
        }

        private void Helper_Exception(TaskException ex)
        {
            Excepted(ex);
        }
        #region 暂停停止

        /// <summary>
        /// 暂停 [上/下载任务]【已经执行的上传无参数状态不变，正在执行的状态变为下载中，未执行状态变为暂停】
        /// </summary>
        public override void Pause(bool isAllPause = false, bool isPauseToWait = false)
        {
            // The helper is stopped and pending lookups are cancelled before the base pause. The
            // flag goes to helper.Stop, and StartTask later reads helper.IsPauseToWait to choose
            // between Wait and Stop. The temp file is kept so the download can resume.
            CancelRequest(isPauseToWait);
            base.Pause(isAllPause, isPauseToWait);
        }

        /// <summary>
        /// [上/下载任务] 删除任务时调用
        /// </summary>
        public override void Delete()
        {
            // Cancels work and removes the temp file for every task. The cancel event is logged
            // and the base delete runs only for tasks that are not Complete.
            CancelRequest();
            DeleteCacheFile();
            if (Task.TaskStatus != TaskStatus.Complete)
            {
                SyreBex.Service.OperationLog.OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.下载文件, OperateType.取消, new Dictionary<string, object> { { "num", 1 } });
                base.Delete();
            }
        }

        /// <summary>
        /// 停止 [上/下载任务] 属性IsStop = true
        /// </summary>
        public override void Stop()
        {
            // Unlike Pause, Stop also deletes the ".download" temp file, so a later start cannot
            // resume from it.
            CancelRequest();
            DeleteCacheFile();
            base.Stop();
        }

        /// <summary>
        /// 暂停、删除、停止统一调用
        /// </summary>
        private void CancelRequest(bool isPauseToWait = false)
        {
            // Members that are null are skipped. The request fields are cleared afterwards so the
            // next lookup creates new requests instead of reusing cancelled ones.
            helper?.Stop(isPauseToWait);
            getUrlRequest?.CancelRequest();
            albumFilesInfoRequest?.CancelRequest();
            nspRequest?.CancelRequest();
            getUrlRequest = null;
            albumFilesInfoRequest = null;
            nspRequest = null;
        }

        /// <summary>
        /// Only the ".download" temp file is removed, never the finished file. A task without a
        /// LocalPath is skipped, and delete errors are logged without being rethrown.
        /// </summary>
        private void DeleteCacheFile()
        {
            try
            {
                if (this.Task.LocalPath != null && File.Exists(this.Task.LocalPath + ".download"))
                {
                    File.Delete(this.Task.LocalPath + ".download");
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog(e);
                BiLogManager.Instance.OperateLog(UpLogType.取消, new Dictionary<string, object> { { GetType().Name, e.Message } });
            }
        }

        /// <summary>
        /// Unhooks the three event handlers so the old helper no longer updates this task. Clearing
        /// the field lifts the guard in both start methods so the task can run again.
        /// </summary>
        protected override void DisposeHelper()
        {
            if (helper != null)
            {
                helper.Started -= Helper_Started;
                helper.Progressed -= Helper_Progressed;
                helper.Log -= Helper_Log;
            }
            helper = null;
        }

        private void Helper_Progressed(long length)
        {
            // The helper reports an absolute position, not an increment, so the value replaces
            // Position.
            this._task.Position = length;
        }

        /// <summary>
        /// Used by the helper's Started event, by RenameDownloadFile after a rename and by the
        /// drive flow before slicing. FileName always follows the path's last component, and the
        /// task is saved to SQLite through SaveManager's download transaction before speed is
        /// reset.
        /// </summary>
        private void Helper_Started(string localPath)
        {
            this._task.LocalPath = localPath;
            this._task.FileName = Path.GetFileName(localPath);
            AddTaskMessage("文件名修改为：" + this._task.FileName);

            SQLiteDBHelper.Instance.UpdateObject(_task, SaveManager.Instance.DownloadTaskTrans);

            this._task.Speed = 0;
        }
        #endregion
    }
}
