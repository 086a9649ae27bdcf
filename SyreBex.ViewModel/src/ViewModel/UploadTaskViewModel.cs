/*
 * Holds the view models behind the cloud transfer panel: the active and completed upload and
 * download lists, and the per-task upload driver. The list classes give their generic bases a
 * trans object and prompt texts. They also log a confirmed clear-all and keep the success, total
 * and size figures in step when a task is removed. UploadViewModel.StartTask picks an upload
 * helper by task type, checks quota and, for album tasks, the file itself. It then calls
 * helper.UpLoad in a loop that renames on name clashes and retries listed errors. Pause, Delete
 * and DisposeHelper stop a running upload through the helper's IsStop flag, which that loop reads
 * after a failed attempt.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.EventParameter;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.SQLiteTableTrans;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using SyreBex.Utils.STP;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Threading;
using FileInfo = System.IO.FileInfo;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// Completed-uploads list; it differs from the generic base only in its trans object and the
    /// upload wording of its prompt.
    /// </summary>
    public class UploadTaskCompleteListViewModel : BaseCloudTaskCompleteListViewModel<UploadTaskCompleteViewModel, UploadTask, UploadTaskTrans>
    {
        public UploadTaskCompleteListViewModel()
        {
            trans = new UploadTaskTrans();
        }
        /// <summary>
        /// 设置弹出窗口model
        /// </summary>
        protected override void SetPromptModel()
        {
            // DownloadOrUpload is assigned before calling the base, so any prompt text the base
            // builds from it reads as upload.
            DownloadOrUpload = Application.Current.FindResource("Upload") as string;
            base.SetPromptModel();
        }
    }
    public class UploadTaskCompleteViewModel : CloudTaskCompleteViewModel<UploadTask>
    {
        public UploadTaskCompleteViewModel(UploadTask task) : base(task)
        {
        }
    }
    ///// <summary>
    ///// 上传列表
    ///// </summary>
    public class UploadTaskListViewModel : BaseCloudTaskListViewModel<UploadViewModel, UploadTask, UploadTaskTrans>
    {
        /// <summary>
        /// The trans instance is the UploadTaskTrans the generic base class works with for
        /// UploadTask rows.
        /// </summary>
        public UploadTaskListViewModel()
        {
            this.trans = new UploadTaskTrans();
        }

        /// <summary>
        /// Backing field for the upload panel flag; ConfirmDelete sets it to false when the user
        /// confirms clearing the list.
        /// </summary>
        private bool _uploadingManagerVisibility;
        /// <summary>
        /// 上传面板Visibility
        /// </summary>
        public bool UploadingManagerVisibility
        {
            get { return _uploadingManagerVisibility; }
            set { SetProperty(ref _uploadingManagerVisibility, value); }
        }


        /// <summary>
        /// Sends a FileUnlock notice for every path in ShareData.CloudDiskTaskFileLock, whatever
        /// its count, then replaces the dictionary with an empty one so all lock counts restart
        /// from zero. Each key loses its first 13 characters. A key shorter than that throws
        /// ArgumentOutOfRangeException, which the catch rethrows, and the dictionary is then left
        /// as it was.
        /// </summary>
        private void PCCallPortalUnlockFile()
        {
            try
            {
                if (ShareData.CloudDiskTaskFileLock != null)
                {
                    foreach (KeyValuePair<string, int> perDic in ShareData.CloudDiskTaskFileLock)
                    {
                        PCCallPortalEventArgs e = null;
                        FileLockObject filelock = new FileLockObject
                        {
                            EnablePath = perDic.Key.Substring(13),                           // 去掉“.\\micloud\”
                            OperationEnable = true,
                        };
                        // The payload is a JSON array holding one object, the same shape
                        // JudgeFileUnlock sends.
                        string result = JsonConvert.SerializeObject(new List<FileLockObject> { filelock });

                        //解锁
                        e = new PCCallPortalEventArgs(ModuleType.CloudDisk, "FileUnlock", new object[] { result });
                        Messenger.Instance().Notify("TransferCompletePCCallCommand", e);
                    }
                    ShareData.CloudDiskTaskFileLock = new Dictionary<string, int>();
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Clears the whole upload list as if the user had confirmed the prompt.
        /// </summary>
        public void DeleteAllWithoutConfirm()
        {
            ConfirmDelete(true);
        }

        /// <summary>
        /// On confirm the panel is hidden, and the base clear plus its log run under locker, the
        /// same lock Remove takes, so they cannot interleave with a removal. The click logs record
        /// TotalCount as it stands after the base call. On cancel only the click log with flag 0 is
        /// written.
        /// </summary>
        protected override void ConfirmDelete(bool isdelete)
        {
            if (isdelete)
            {

                UploadingManagerVisibility = false;
                lock (locker)
                {
                    base.ConfirmDelete(isdelete);
                    BiLogManager.Instance.OperateLog(UpLogType.ClearUploadTask);
                }
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.TransferModuleButtonClick, OperateType.ClICK, 1, JsonConvert.SerializeObject(new { num = TotalCount }));
                OperationLogManger.Instance.OperateSwitchModuleLog(OperateSwitchModuleEventType.RightTuningAreaShowButtonClick, OperateType.ClICK, null, 1, null);
            }
            else
            {
                //取消
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.TransferModuleButtonClick, OperateType.ClICK, 0, JsonConvert.SerializeObject(new { num = TotalCount }));
            }
        }


        protected override void SetPromptModel()
        {
            // DownloadOrUpload is cleared, and String.Format renders a null argument as an empty
            // string, so any {0} in these resource texts comes out blank instead of naming a
            // direction.
            DownloadOrUpload = null;
            PromptModel.Caption = String.Format(Application.Current.FindResource("CancelAllPrompt_Caption") as string, DownloadOrUpload);
            DeleteAllText = String.Format(Application.Current.FindResource("CancelAllPromptUpload") as string, DownloadOrUpload);
            DeleteSelectedText = String.Format(Application.Current.FindResource("CancelSelectedPrompt") as string, DownloadOrUpload);
            PromptModel.BtnOkContent = Application.Current.FindResource("CancelAllPrompt_OkButtonUpload") as string;
            PromptModel.BtnCancelContent = Application.Current.FindResource("CancelAllPrompt_CancelButton") as string;
        }

        /// <summary>
        /// 任务成功
        /// </summary>
        /// <param name="action"></param>
        protected override void TaskSuccessed(ITaskAction<UploadTask> action)
        {
            // The success count and its window-title copy are raised before TaskComplete is called
            // with true, so both already include this task when it runs.
            SuccessedCount++;
            TransferWindowTitleSuccessedCount = SuccessedCount;
            TaskComplete(action, true);
        }

        /// <summary>
        /// 删除任务表所有数据
        /// </summary>
        protected override void DeleteData()
        {
            // The table name comes from the type name, so the statement targets the UploadTask
            // table; "where 1=1" matches every row.
            string sql = string.Format("delete from {0} where 1=1", typeof(UploadTask).Name);
            SQLiteDBHelper.Instance.ExecuteNonQueryAsync(sql);
        }
        /// <summary>
        /// 删除任务
        /// </summary>
        /// <param name="action"></param>
        protected override void RemoveTask(ITaskAction<UploadTask> action)
        {
            // The cast requires every action reaching this list to be an UploadViewModel; any
            // other type throws InvalidCastException. IsSuccessed is passed so Remove knows
            // whether to lower the success count.
            Remove((UploadViewModel)action, action.IsSuccessed);
        }
        /// <summary>
        /// The lock covers only handing the delegate to DispatcherHelper.RunAsync; the counter
        /// changes happen inside the delegate, which receives item as model.
        /// </summary>
        public override void Remove(UploadViewModel item, bool isSuccess)
        {
            lock (locker)
            {
                try
                {
                    DispatcherHelper.RunAsync(new SyreBex.Utils.STP.Action<UploadViewModel>((model) =>
                    {
                        // Counters change only while Tasks still holds the model, so removing the
                        // same item twice lowers them once. For example, TotalCount 5,
                        // SuccessedCount 2 and a successful item give 4 and 1, and TotalSize drops
                        // by that item's TotalLength.
                        if (Tasks.Contains(model))
                        {
                            if (isSuccess) SuccessedCount--;
                            TotalCount--;
                            TransferWindowTitleSuccessedCount = SuccessedCount;
                            TransferWindowTitleTotalCount = TotalCount;
                            TotalSize = TotalSize - (item.Task as UploadTask).TotalLength;
                            Tasks.Remove(model);
                        }
                        // The cache entry is removed even when the item was no longer in Tasks.
                        CloudTaskCacheSource<UploadViewModel, UploadTask>.Instance.Remove(item);
                    }), item);

                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(ex);
                }
            }
        }
    }
}
namespace SyreBex.ViewModel
{
    /// <summary>
    /// Runs one upload task. It keeps the helper chosen for its task type, a stopwatch for log
    /// timings, and the gallery and cloud-disk results taken from that helper.
    /// </summary>
    public class UploadViewModel : CloudTaskViewModel<UploadTask>
    {
        /// <summary>
        /// 保存图库上传返回信息
        /// </summary>
        private PCCallPortalGallery _pCCallPortalGallery;
        private CloudDiskFileInfo _cloudDiskFileInfo;
        /// <summary>
        /// Both this and CloudDiskFileInfo are copied from the helper at the start of each upload
        /// attempt in StartTask.
        /// </summary>
        public PCCallPortalGallery PCCallPortalGallery
        {
            get { return _pCCallPortalGallery; }
            set { _pCCallPortalGallery = value; }
        }
        public CloudDiskFileInfo CloudDiskFileInfo
        {
            get { return _cloudDiskFileInfo; }
            set { _cloudDiskFileInfo = value; }
        }


        /// <summary>
        /// Created in StartTask by task type and set to null by DisposeHelper; Pause and Delete can
        /// only reach a running upload through it.
        /// </summary>
        public UpLoadHelper helper;
        /// <summary>
        /// Reset and restarted at each stage of StartTask, so Helper_Log reports time since the
        /// latest stage began.
        /// </summary>
        Stopwatch st = new Stopwatch();
        /// <summary>
        /// Per-instance lock; in this class only ReduceFileLockTask takes it.
        /// </summary>
        object locker = new object();
        private bool isAddUsedSpace = false;
        public UploadViewModel(UploadTask task) : base(task)
        {

        }

        private void AddTaskMessage(string message)
        {
            // TaskMessage gains one line per step until StartTask resets it to empty.
            TaskMessage = TaskMessage + message + Environment.NewLine;
        }

        private void Helper_Log(string message)
        {
            // Above 1000 ms the time shows as whole seconds, truncated, so 2500 ms gives "2s";
            // 1000 ms or less shows milliseconds, so 800 gives "800ms".
            AddTaskMessage(message + (st.ElapsedMilliseconds > 1000 ? "【耗时：" + st.ElapsedMilliseconds / 1000 + "s】" : "【耗时：" + st.ElapsedMilliseconds + "ms】"));
        }

        protected override TaskStatus StartTask()
        {
            if (_task.TaskType == TaskType.Album)
            {
                helper = new CloudPhotoUpLoadHelper();
            }
            else if (_task.TaskType == TaskType.CollectionUpload)
            {
                helper = new CloudCollectionUpLoad();
            }
            else if (_task.TaskType == TaskType.FilesUpload)
            {
                // Files uploads initialise the sync user key first when it is still null, and log
                // that this happened.
                if (ShareData.UserInfo.G_SyncUserKey == null)
                {
                    LogHelper.WriteTraceLog("uploadFiles InitSyncUserKey!");
                    BiLogManager.Instance.OperateLog(UpLogType.StartTask, new Dictionary<string, object> { { "startTask", "uploadFiles InitSyncUserKey!" } });
                    SyncUserKeyService.InitSyncUserKey();
                }

                helper = new CloudDriveUpload();
            }

            TaskMessage = string.Empty;
            AddTaskMessage("任务类别" + Task.TaskType);
            AddTaskMessage(Task.FileName + "任务开始");
            st.Start();
            _task.Speed = 0;
            // Starts as Success and is overwritten by CheckFile and by every UpLoad call; its last
            // value is what Excepted receives after the loop.
            TaskException exception = TaskException.Success;
            AddTaskMessage("剩余空间验证");
            st.Reset();
            st.Start();
            // The length is refreshed from disk when the file exists, so the quota check below
            // uses the current size; a missing file keeps the stored length.
            if (File.Exists(Task.LocalPath))
            {
                _task.TotalLength = (new FileInfo(Task.LocalPath)).Length;
            }
            // The quota check runs before the helper null check, so even a task type with no
            // helper reports OverQuota when space is short.
            if (!TaskManager<UploadTask>.Instance.HasEnoughSpaceWithOutCurrentTask(this))
            {
                Excepted(TaskException.OverQuota);
                // The purchase prompt is raised through DispatcherHelper.RunSync only when
                // ShowSpaceMessageInHome is false.
                if (!ShareData.ShowSpaceMessageInHome)
                {
                    DispatcherHelper.RunSync(new System.Action(() => { AppManager.Instance.App.ShowPurchaseSpaceMessage(); }));
                }
                return TaskStatus.Error;
            }
            if (helper != null)
            {
                AddTaskMessage("文件大小格式验证");
                st.Reset();
                st.Start();
                // Only album tasks need the album status to be NORMAL and must pass CheckFile
                // before any upload attempt.
                if (_task.TaskType == TaskType.Album)
                {
                    if (ShareData.AlbumsStatus != GalleryAlbumStatus.NORMAL)
                    {
                        Excepted(TaskException.AlubmsSatus);
                        return TaskStatus.Error;
                    }
                    if (!CheckFile(out exception))
                    {
                        Excepted(exception);
                        return TaskStatus.Error;
                    }
                }

                // These handlers stay attached until DisposeHelper detaches them.
                helper.Progressed += Helper_Progressed;
                helper.Log += Helper_Log;
                // index goes to every UpLoad call by ref, so its value carries across retries and
                // is stored in IsFastUpload on success. retryNum counts attempts spent on
                // retryable errors.
                int index = 0;
                int retryNum = 1;
                IsExcuted = true;
                while (true)
                {
                    // Album tasks pass AlbumId as the second UpLoad argument; collection and files
                    // uploads pass RelativePath.
                    string localOrRelativePath = null;
                    if (_task.TaskType == TaskType.Album)
                    {
                        localOrRelativePath = Task.AlbumId;
                    }
                    else if (_task.TaskType == TaskType.CollectionUpload)
                    {
                        localOrRelativePath = Task.RelativePath;
                    }
                    else if (_task.TaskType == TaskType.FilesUpload)
                    {
                        localOrRelativePath = Task.RelativePath;
                    }
                    AddTaskMessage("开始上传");
                    st.Reset();
                    st.Start();
                    this.PCCallPortalGallery = helper.PCCallPortalGallery;
                    this.CloudDiskFileInfo = helper.CloudDiskFileInfo;
                    string serverPath = "";
                    string originalFileLocalPath = "";
                    string fileId = null;
                    // UpLoad reports success through its return value and fills exception,
                    // serverPath, originalFileLocalPath and fileId through out parameters on both
                    // outcomes.
                    if (helper.UpLoad(Task.LocalPath, localOrRelativePath, Task.TotalLength, Task.FileName, Task.OriginalFileLocalPath, Task.TransferId, out exception, ref index, out serverPath, out originalFileLocalPath, out fileId))
                    {
                        // FileId is replaced only for files uploads and only when the helper
                        // returned a non-empty id.
                        if (_task.TaskType == TaskType.FilesUpload && !string.IsNullOrEmpty(fileId))
                        {
                            Task.FileId = fileId; //获取文件属性的fileid
                        }
                        Task.IsFastUpload = index;
                        this.TaskException = exception;
                        Task.ServerPath = serverPath;
                        // A non-empty SaveFileName from the helper replaces Task.FileName, so the
                        // task shows the name the helper reports.
                        if (!string.IsNullOrEmpty(helper.SaveFileName))
                        {
                            Task.FileName = helper.SaveFileName;
                        }
                        // Each of the three usage figures grows by the uploaded size; a 10 MiB
                        // file adds 10485760 to each.
                        ShareData.UsedSpace = ShareData.UsedSpace + Task.TotalLength;
                        ShareData.UserSpaceFromServer.usedSpace = ShareData.UserSpaceFromServer.usedSpace + Task.TotalLength;
                        ShareData.UserSpaceFromServer.collection = ShareData.UserSpaceFromServer.collection + Task.TotalLength;
                        LogHelper.WriteDebugLog("Upload Success Update UsedSpace,File Size:" + Task.TotalLength + ",UsedSpace:" + ShareData.UsedSpace);
                        return TaskStatus.Completed;

                    }
                    else
                    {
                        if (_task.TaskType == TaskType.FilesUpload)
                        {
                            // For files uploads the returned original path is kept even on
                            // failure, so the next attempt passes it back through
                            // Task.OriginalFileLocalPath.
                            Task.OriginalFileLocalPath = originalFileLocalPath;
                        }
                        // IsStop is set by Pause, Delete or DisposeHelper. A stopped upload
                        // returns CanWaiting when IsPauseToWait is set and Paused otherwise,
                        // without calling Excepted.
                        if (helper.IsStop)
                        {
                            return helper.IsPauseToWait ? TaskStatus.CanWaiting : TaskStatus.Paused;
                        }
                        this.TaskException = exception;
                        // A name clash renames the task and loops again without using up retryNum,
                        // so each clash gets a new attempt with the next numbered suffix.
                        if (exception == TaskException.SameFileNameAlreadyExists)
                        {
                            BiLogManager.Instance.OperateLog(UpLogType.ErrorInfo, new Dictionary<string, object>() { { "Fileexist FileName", Task.FileName } });
                            this.Task.FileName = RenameUploadFileName(Task.FileName);
                            BiLogManager.Instance.OperateLog(UpLogType.ErrorInfo, new Dictionary<string, object>() { { "Fileexist RenameFileName", Task.FileName } });
                        }
                        else if (exception == TaskException.UserNotExists
                             || exception == TaskException.AuthServerError
                            || exception == TaskException.RequestException
                              || exception == TaskException.Fail
                            || exception == TaskException.CloudErrorCode
                            || exception == TaskException.FastUploadFail
                             || exception == TaskException.GallerySpaceIsFull
                            || exception == TaskException.UploadTimeExceed
                            || exception == TaskException.NetworkError
                            || exception == TaskException.ServerError
                            )
                        {
                            // retryNum starts at 1, so RetryCount is the total number of attempts
                            // for these errors. With 3, failures at retryNum 1 and 2 retry and the
                            // third breaks; a RetryCount of 1 or less allows no retry.
                            if (retryNum >= ShareData.PcclientProperties.RetryCount)
                            {
                                break;
                            }
                            else
                            {
                                retryNum++;
                            }
                        }
                        else
                        {
                            // Any error not listed above ends the loop at once.
                            break;
                        }
                    }
                }
                RemoveUsedSpace();
                Excepted(exception);
                return TaskStatus.Error;
            }
            // Reached only when no helper was created, because the task type is none of the three
            // handled ones; it returns Error without calling Excepted.
            return TaskStatus.Error;
        }


        /// <summary>
        /// 重命名上传的文件，如果已经存在则改名
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        string RenameUploadFileName(string name)
        {
            try
            {
                // The greedy first group runs up to the last dot, so group 2 is the final
                // extension, dot included; for "a.tar.gz" the groups are "a.tar" and ".gz".
                Match regex = System.Text.RegularExpressions.Regex.Match(name, "^(.*)?(\\..*)$");
                if (regex.Success)
                {
                    // This looks for a trailing "(digits)" on the part before the extension.
                    Match regexB = System.Text.RegularExpressions.Regex.Match(regex.Groups[1].Value, "^(.*)?\\(([0-9]+)\\)$");
                    if (regexB.Success)
                    {
                        // An existing number is raised by one: "report(2).txt" becomes
                        // "report(3).txt".
                        name = string.Format("{0}({1}){2}", regexB.Groups[1].Value, Convert.ToInt64(regexB.Groups[2].Value) + 1, regex.Groups[2].Value);
                    }
                    else
                    {
                        // Without a number, "(1)" goes before the extension: "report.txt" becomes
                        // "report(1).txt", "a.tar.gz" becomes "a.tar(1).gz" and ".env" becomes
                        // "(1).env".
                        name = string.Format("{0}(1){1}", regex.Groups[1].Value, regex.Groups[2].Value);
                    }
                }
                else
                {
                    // Names without a dot get the same treatment on the whole name: "notes(4)"
                    // becomes "notes(5)" and "notes" becomes "notes(1)".
                    Match regexB = System.Text.RegularExpressions.Regex.Match(name, "^(.*)?\\(([0-9]+)\\)$");
                    if (regexB.Success)
                    {
                        name = string.Format("{0}({1})", regexB.Groups[1].Value, Convert.ToInt64(regexB.Groups[2].Value) + 1);
                    }
                    else
                    {
                        name = string.Format("{0}(1)", name);
                    }
                }
            }
            catch (Exception ex)
            {
                // Convert.ToInt64 throws OverflowException for digit runs beyond the long range.
                // name has not been reassigned at that point, so "(1)" lands after the extension:
                // "x(99999999999999999999).txt" becomes "x(99999999999999999999).txt(1)".
                LogHelper.WriteErrorLog("RenameUploadFileName:" + name + ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.ErrorInfo, new Dictionary<string, object> { { this.GetType().Name, name }, { "ex:", ex.Message } });
                name = string.Format("{0}(1)", name);
            }
            return name;
        }

        /// <summary>
        /// ShareData.CloudDiskTaskFileLock keeps a reference count per target path: the first add
        /// stores 1 and later ones increment. JudgeFileUnlock then sends a FileLock notice, since
        /// the count is above zero. Empty paths are ignored.
        /// </summary>
        private void AddFileLockTask(string targetPath)
        {
            if (!string.IsNullOrEmpty(targetPath))
            {
                if (ShareData.CloudDiskTaskFileLock.ContainsKey(targetPath))
                {
                    ShareData.CloudDiskTaskFileLock[targetPath] = ShareData.CloudDiskTaskFileLock[targetPath] + 1;
                }
                else
                {
                    ShareData.CloudDiskTaskFileLock.Add(targetPath, 1);
                }
                JudgeFileUnlock(targetPath);
            }
        }

        /// <summary>
        /// Only paths already in the dictionary are decremented, so an unknown path does nothing.
        /// Two uploads to one path give counts 1, 2, then 1 (FileLock resent), then 0, which sends
        /// FileUnlock.
        /// </summary>
        private void ReduceFileLockTask(string targetPath)
        {
            lock (locker)
            {
                if (!string.IsNullOrEmpty(targetPath) && ShareData.CloudDiskTaskFileLock.ContainsKey(targetPath))
                {
                    ShareData.CloudDiskTaskFileLock[targetPath] = ShareData.CloudDiskTaskFileLock[targetPath] - 1;
                    JudgeFileUnlock(targetPath);
                }
            }
        }

        /// <summary>
        /// Both branches send one FileLockObject with OperationEnable true; only the command name,
        /// "FileUnlock" or "FileLock", sent on "TransferCompletePCCallCommand" differs.
        /// Substring(13) throws for paths shorter than 13 characters; that is caught and logged,
        /// and no notice goes out.
        /// </summary>
        private void JudgeFileUnlock(string targetPath)
        {
            if (!string.IsNullOrEmpty(targetPath))
            {
                try
                {
                    if (ShareData.CloudDiskTaskFileLock.ContainsKey(targetPath))
                    {
                        // At exactly zero the entry is removed before unlocking, so a later add
                        // starts again at 1.
                        if (ShareData.CloudDiskTaskFileLock[targetPath] == 0)
                        {
                            ShareData.CloudDiskTaskFileLock.Remove(targetPath);
                            PCCallPortalEventArgs e = null;
                            FileLockObject filelock = new FileLockObject
                            {
                                EnablePath = targetPath.Substring(13),                           // 去掉“.\\micloud\”
                                OperationEnable = true,
                            };
                            string result = JsonConvert.SerializeObject(new List<FileLockObject> { filelock });

                            //解锁
                            e = new PCCallPortalEventArgs(ModuleType.CloudDisk, "FileUnlock", new object[] { result });
                            Messenger.Instance().Notify("TransferCompletePCCallCommand", e);
                        }
                        else
                        {
                            PCCallPortalEventArgs e = null;
                            FileLockObject filelock = new FileLockObject
                            {
                                EnablePath = targetPath.Substring(13),                           // 去掉“.\\micloud\”
                                OperationEnable = true,
                            };
                            string result = JsonConvert.SerializeObject(new List<FileLockObject> { filelock });

                            //加锁
                            e = new PCCallPortalEventArgs(ModuleType.CloudDisk, "FileLock", new object[] { result });
                            Messenger.Instance().Notify("TransferCompletePCCallCommand", e);
                        }
                    }
                }
                catch (Exception ex)
                {
                    BiLogManager.Instance.OperateLog(UpLogType.ErrorInfo, new Dictionary<string, object> { { this.GetType().Name, ex.Message } });
                }
            }
        }


        /// <summary>
        /// 文件检测
        /// </summary>
        /// <param name="exception">文件检测失败原因</param>
        /// <returns>文件是否通过检验，通过返回True，失败返回False</returns>
        private bool CheckFile(out TaskException exception)
        {
            try
            {
                using (FileStream fs = new FileStream(Task.LocalPath, FileMode.Open, FileAccess.Read))
                {
                    Task.TotalLength = fs.Length;
                    //判断文件大小是否超过授权的最大值
                    if (Task.TotalLength > ShareData.PcclientProperties.UploadFileMaxSize * 1024 * 1024)
                    {
                        exception = TaskException.OverFileMaxSize;
                        return false;
                    }
                    //文件不能为空
                    if (Task.TotalLength <= 0)
                    {
                        exception = TaskException.FileIsEmpty;
                        return false;
                    }
                    //判断文件类型是否为指定的几种金星专辑识别的
                    using (BinaryReader r = new BinaryReader(fs))
                    {
                        // Each byte's decimal text is joined without a separator, so bytes 10 and
                        // 5 give "105"; the result must equal one of the four accepted strings.
                        string fileclass = r.ReadByte().ToString();
                        fileclass = fileclass + r.ReadByte().ToString();

                        if (!("255216".Equals(fileclass) || "7173".Equals(fileclass) || "6677".Equals(fileclass) || "13780".Equals(fileclass)))
                        {
                            exception = TaskException.FileTypeIsNotSupport;
                            return false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                // Any failure to open or read the file, such as a missing file or denied access,
                // becomes FileRead.
                LogHelper.WriteErrorLog(ex);
                exception = TaskException.FileRead;
                return false;
            }
            exception = TaskException.Success;
            return true;
        }

        /// <summary>
        /// Flags the running helper to stop; IsPauseToWait decides whether StartTask then returns
        /// CanWaiting or Paused. The base pause runs last.
        /// </summary>
        public override void Pause(bool isAllPause, bool isPauseToWait)
        {
            if (helper != null)
            {
                helper.IsPauseToWait = isPauseToWait;
                helper.IsStop = true;
            }
            RemoveUsedSpace();
            base.Pause(isAllPause, isPauseToWait);
        }
        /// <summary>
        /// IsPauseToWait is cleared so an interrupted upload returns Paused rather than CanWaiting.
        /// The delete click is logged before the base Delete runs.
        /// </summary>
        public override void Delete()
        {
            if (helper != null)
            {
                helper.IsPauseToWait = false;
                helper.IsStop = true;
            }
            RemoveUsedSpace();
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.ActiveTaskDeleteButtonClick, OperateType.ClICK, 1);
            base.Delete();
        }
        /// <summary>
        /// Besides stopping the helper, this detaches both handlers so a helper still finishing
        /// cannot write progress or log lines into this view model. With helper null, later Pause
        /// and Delete calls skip setting the stop flags.
        /// </summary>
        protected override void DisposeHelper()
        {
            if (helper != null)
            {
                helper.IsPauseToWait = false;
                helper.IsStop = true;
                helper.Progressed -= Helper_Progressed;
                helper.Log -= Helper_Log;
            }
            helper = null;
        }
        /// <summary>
        /// Position takes the byte count the helper reports; the variance argument is not used.
        /// </summary>
        private void Helper_Progressed(long length, long variance)
        {
            _task.Position = length;
        }


        private void RemoveUsedSpace()
        {
        }
    }
    ///// <summary>
    ///// 下载完成列表
    ///// </summary>
    public class DownloadTaskCompleteListViewModel : BaseCloudTaskCompleteListViewModel<DownloadTaskCompleteViewModel, DownloadTask, DownloadTaskTrans>
    {
        public DownloadTaskCompleteListViewModel()
        {
            // Gives the generic completed-list base the DownloadTaskTrans it works with.
            trans = new DownloadTaskTrans();
        }

        protected override void SetPromptModel()
        {
            // Same pattern as the upload completed list, with the "Download" resource text.
            DownloadOrUpload = Application.Current.FindResource("Download") as string;
            base.SetPromptModel();
        }
    }
    public class DownloadTaskCompleteViewModel : CloudTaskCompleteViewModel<DownloadTask>
    {
        /// <summary>
        /// 构造下载完成任务
        /// </summary>
        /// <param name="task">下载任务</param>
        public DownloadTaskCompleteViewModel(DownloadTask task) : base(task)
        {

        }
    }
    /// <summary>
    /// 下载列表
    /// </summary>
    public class DownloadTaskListViewModel : BaseCloudTaskListViewModel<DownloadViewModel, DownloadTask, DownloadTaskTrans>
    {
        public DownloadTaskListViewModel()
        {
            trans = new DownloadTaskTrans();
        }
        /// <summary>
        /// Unlike the upload list, the confirm log is written inside the lock, and there is no
        /// panel flag to hide.
        /// </summary>
        protected override void ConfirmDelete(bool isdelete)
        {
            if (isdelete)
            {
                lock (locker)
                {
                    base.ConfirmDelete(isdelete);
                    BiLogManager.Instance.OperateLog(UpLogType.ClearDonwloadTask);
                    OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.TransferModuleDeleteButtonClick, OperateType.ClICK, 1, JsonConvert.SerializeObject(new { num = TotalCount }));
                }
            }
            else
            {
                //取消
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.TransferModuleDeleteButtonClick, OperateType.ClICK, 0, JsonConvert.SerializeObject(new { num = TotalCount }));
            }
        }
        protected override void SetPromptModel()
        {
            DownloadOrUpload = Application.Current.FindResource("Download") as string;
            PromptModel.Caption = String.Format(Application.Current.FindResource("CancelAllPrompt_Caption") as string, DownloadOrUpload);
            // DeleteAllText is used as is, without formatting; the other texts take the "Download"
            // word.
            DeleteAllText = Application.Current.FindResource("CancelAllPromptDownload") as string;
            DeleteSelectedText = String.Format(Application.Current.FindResource("CancelSelectedPrompt") as string, DownloadOrUpload);
            PromptModel.BtnOkContent = Application.Current.FindResource("CancelAllPrompt_OkButton") as string;
            PromptModel.BtnCancelContent = Application.Current.FindResource("CancelAllPrompt_CancelButtonDownload") as string;
        }

        /// <summary>
        /// 下载任务成功
        /// </summary>
        /// <param name="action"></param>
        protected override void TaskSuccessed(ITaskAction<DownloadTask> action)
        {
            // The task leaves the active list, counted as a success, before base.TaskSuccessed
            // runs.
            Remove((DownloadViewModel)action, true);
            base.TaskSuccessed(action);
        }


        private int _lastId = -1;
        /// <summary>
        /// 清除每日下载数量
        /// </summary>
        public override void ClearDoneSize()
        {
            // Both overrides call TransferManager.RefreshDownLoadSize: this one passes 0 with
            // true, and RemoveDoneSize passes the given size with false.
            AppManager.Instance.TransferManager.RefreshDownLoadSize(0, true);
        }

        public override void RemoveDoneSize(long size)
        {
            AppManager.Instance.TransferManager.RefreshDownLoadSize(size, false);
        }
    }

}
