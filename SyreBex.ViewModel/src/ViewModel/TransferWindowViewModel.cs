using System;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using SyreBex.Common.Mvvm;
using SyreBex.Common.EventParameter;
using SyreBex.Model;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Interface;
using SyreBex.Common.Enum;
using System.Threading.Tasks;
using System.Text;
using System.Threading;
using System.Collections.Concurrent;
using SyreBex.Model.ServiceModel;
using Newtonsoft.Json;
using SyreBex.Utils;
using System.IO;
using SyreBex.Model.SQLiteTableTrans;
using SyreBex.Service;
using SyreBex.Global;
using SyreBex.Service.OperationLog;
using SyreBex.Common;
using SyreBex.Service.UpDownLoad.Drive;
using SyreBex.Utils.Helpers;
using SyreBex.Model.SqlTable.Gallery;
using FileInfo = System.IO.FileInfo;

namespace SyreBex.ViewModel
{
    public class TransferWindowViewModel : BindableBase, ITransferManager
    {
        /// <summary>
        /// Starts unsignalled. The continuation built in LoadCount waits on it, and
        /// ConfirmLoadModel sets it. This keeps restored tasks from being started or paused until
        /// the login prompt has been answered, or until ConfirmLoadModel(false) runs directly when
        /// no prompt is shown. The continuation disposes it right after that single wait.
        /// </summary>
        private readonly AutoResetEvent _manualResetEvent = new AutoResetEvent(false);

        #region CloudErrorFile文件名索引
        /// <summary>
        /// Maps a local file path to the reason it could not become an upload task. It is filled
        /// only by the catch blocks in UploadTasks and UploadDriveTasks. TryAdd keeps the first
        /// reason recorded for a path, so a second failure of the same file does not overwrite it.
        /// </summary>
        public ConcurrentDictionary<string, TaskException> _cloudErrorFile = new ConcurrentDictionary<string, TaskException>();
        #endregion

        #region 实体类
        /// <summary>
        /// The download and upload task list view models are created in the constructor, so they
        /// are never null after construction. Their completed-list counterparts below are created
        /// only when the completed tab is first selected.
        /// </summary>
        private DownloadTaskListViewModel downloadTaskListViewModel;

        /// <summary>
        /// Stays null until ListViewIndexSelectChange runs with index 2. Until then, completed
        /// download view models go into CloudTaskCacheSource instead of into this list; see
        /// LoadCompletedTask and DownloadTaskListViewModel_TaskComplete.
        /// </summary>
        private DownloadTaskCompleteListViewModel downloadTaskCompleteListViewModel;

        private UploadTaskListViewModel uploadTaskListViewModel;

        private UploadTaskCompleteListViewModel uploadTaskCompleteListViewModel;

        /// <summary>
        /// Backing field for PortalSelectAlbumId. GetSelectAlbumId writes it and may reset it to
        /// empty right after assigning it.
        /// </summary>
        private string _portalSelectAlbumId;

        /// <summary>
        /// Bytes already downloaded. LoadCount seeds it from sum(OldPosition) over the DownloadTask
        /// table, and RefreshDownLoadSize then adjusts it, never letting it go below zero.
        /// </summary>
        private long _downloadSuccessedSize;

        /// <summary>
        /// The answer passed to ConfirmLoadModel. It is written before _manualResetEvent is set, so
        /// the LoadCount continuation reads the user's choice after its wait returns.
        /// </summary>
        private bool _isOK;
        #endregion

        #region 文件操作
        /// <summary>
        /// Row mapper for the TransferCompleteCloudTask table. GetCompletePageList casts it to
        /// ITransObject&lt;V&gt;; if V does not match, the cast yields null and the query runs
        /// without a mapper.
        /// </summary>
        public TransferCompleteCloudTaskTrans trans = new TransferCompleteCloudTaskTrans();
        /// <summary>
        /// GetPageList picks this mapper when V is DownloadTask and the upload mapper below when V
        /// is UploadTask. Any other V gets no mapper.
        /// </summary>
        public DownloadTaskTrans downTrans = new DownloadTaskTrans();
        /// <summary>
        /// Row mapper for the UploadTask table, used by GetPageList for upload rows.
        /// </summary>
        public UploadTaskTrans uploadTrans = new UploadTaskTrans();
        #endregion

        #region 属性
        /// <summary>
        /// 已完成下载大小
        /// </summary>
        public long DownloadSuccessedSize
        {
            get { return _downloadSuccessedSize; }
            set { SetProperty(ref _downloadSuccessedSize, value); }
        }

        /// <summary>
        /// Unlike the download counterpart, RefreshUploadSize overwrites this value outright
        /// instead of adding to it. LoadCount seeds it from sum(OldPosition) over UploadTask.
        /// </summary>
        private long _uploadSuccessedSize;

        /// <summary>
        /// 已完成上传大小
        /// </summary>
        public long UploadSuccessedSize
        {
            get { return _uploadSuccessedSize; }
            set { SetProperty(ref _uploadSuccessedSize, value); }
        }

        public string PortalSelectAlbumId
        {
            get { return _portalSelectAlbumId; }
            set { SetProperty(ref _portalSelectAlbumId, value); }
        }

        /// <summary>
        /// SetProperty raises a change only when the list reference is replaced. Adding to or
        /// removing from the existing list notifies no one.
        /// </summary>
        private List<string> _dragSelectFiles = new List<string>();
        /// <summary>
        /// 拖拽进入相册页面选择的文件集合
        /// </summary>
        public List<string> DragSelectFiles
        {
            get { return _dragSelectFiles; }
            set { SetProperty(ref _dragSelectFiles, value); }
        }

        /// <summary>
        /// 是否是拖拽进入相册页面的
        /// </summary>
        private bool _isDragFiles;
        public bool IsDragFiles
        {
            get { return _isDragFiles; }
            set { SetProperty(ref _isDragFiles, value); }
        }

        /// <summary>
        /// Defaults to true. LoginShowUploadingManagement and the data migration path read it to
        /// choose between showing the upload manager in place and raising PopUpPrimaryVisibility
        /// instead.
        /// </summary>
        private bool _uploadingManagerInScreen = true;
        public bool UploadingManagerInScreen
        {
            get { return _uploadingManagerInScreen; }
            set { SetProperty(ref _uploadingManagerInScreen, value); }
        }
        private bool _isGalleryPicDetail;
        public bool IsGalleryPicDetail
        {
            get { return _isGalleryPicDetail; }
            set { SetProperty(ref _isGalleryPicDetail, value); }
        }

        private bool _popUpPrimaryVisibility;
        public bool PopUpPrimaryVisibility
        {
            get { return _popUpPrimaryVisibility; }
            set { SetProperty(ref _popUpPrimaryVisibility, value); }
        }

        private bool _popUpWindowMiniVisibility;
        public bool PopUpWindowMiniVisibility
        {
            get { return _popUpWindowMiniVisibility; }
            set { SetProperty(ref _popUpWindowMiniVisibility, value); }
        }
        /// <summary>
        /// 控制窗口显示与隐藏
        /// </summary>
        public event System.Action ControlTransferWindowVisibility;

        /// <summary>
        /// Starts at 1, the download tab. Because the setter acts only when the value changes,
        /// assigning 1 while it is already 1 neither logs, switches tab visibility nor calls
        /// ListViewIndexSelectChange.
        /// </summary>
        private int _listViewIndex = 1;

        private bool _closeUploadingManagerIsEnabled;

        public bool CloseUploadingManagerIsEnabled
        {
            get { return _closeUploadingManagerIsEnabled; }
            set { SetProperty(ref _closeUploadingManagerIsEnabled, value); }
        }

        private bool _cancelAllIsEnabled;
        public bool CancelAllIsEnabled
        {
            get { return _cancelAllIsEnabled; }
            set { SetProperty(ref _cancelAllIsEnabled, value); }
        }

        public event Action LogOut;
        /// <summary>
        /// 下载管理器,全部暂停
        /// </summary>
        public bool AllPauseDownloadTaskList
        {
            get
            {
                // Recomputed on every read from the shared download cache. Nothing in this class
                // raises a change notification for it, so a binding sees a new value only when
                // something else causes a re-read.
                return GetHasTaskAndAllPauseList(true);
            }
        }

        /// <summary>
        /// 上传管理器,全部暂停
        /// </summary>
        public bool AllPauseUploadTaskList
        {
            get
            {
                return GetHasTaskAndAllPauseList(false);
            }
        }

        private void GetCloudDiskUploadCount(object obj)
        {
        }

        /// <summary>
        /// 获取是否有任务并已全部暂停
        /// </summary>
        /// <returns>
        /// 任务是否全部暂停
        /// </returns>
        private bool GetHasTaskAndAllPauseList(bool isDownload)
        {
            // Counts every task and the paused ones under the cache's Locker, so both numbers come
            // from the same snapshot. It returns true only for a non-empty cache where every task
            // is Paused. For example, 3 tasks with 3 paused gives true, 3 tasks with 2 paused
            // gives false, and 0 tasks gives false.
            bool flag = false;
            if (isDownload)
            {
                // A missing cache singleton means there are no download tasks, so the result is
                // false and no lock is taken.
                if (CloudTaskCacheSource<DownloadViewModel, DownloadTask>.Instance == null)
                {
                    return false;
                }
                lock (CloudTaskCacheSource<DownloadViewModel, DownloadTask>.Instance.Locker)
                {
                    int totalCount = CloudTaskCacheSource<DownloadViewModel, DownloadTask>.Instance.Count();
                    int pauseCount = CloudTaskCacheSource<DownloadViewModel, DownloadTask>.Instance.Where(x => x.Task.TaskStatus == SyreBex.Common.Enum.TaskStatus.Paused).Count();

                    if (totalCount == pauseCount && totalCount != 0)
                    {
                        flag = true;
                    }
                }
            }
            else
            {
                // The upload branch mirrors the download one, using the upload cache and its own
                // Locker.
                if (CloudTaskCacheSource<UploadViewModel, UploadTask>.Instance == null)
                {
                    return false;
                }

                lock (CloudTaskCacheSource<UploadViewModel, UploadTask>.Instance.Locker)
                {
                    int totalCount = CloudTaskCacheSource<UploadViewModel, UploadTask>.Instance.Count();
                    int pauseCount = CloudTaskCacheSource<UploadViewModel, UploadTask>.Instance.Where(x => x.Task.TaskStatus == SyreBex.Common.Enum.TaskStatus.Paused).Count();

                    if (totalCount == pauseCount && totalCount != 0)
                    {
                        flag = true;
                    }
                }
            }
            return flag;
        }
        /// <summary>
        /// 设置弹窗参数
        /// </summary>
        /// <param name="caption">标题</param>
        /// <param name="text">内容</param>
        /// <param name="btnok">右侧显示按钮</param>
        /// <param name="btncancel">左侧显示按钮</param>
        /// <param name="type">弹窗类型0:登录弹窗,1:退出按钮弹窗,2:切换用户弹窗</param>
        public void SetPromptModel(string caption, string text, string btnok, string btncancel, PromptType type)
        {
            // Builds one PromptModel from the four strings and stores it in the ShareData slot
            // chosen by type. LoadCount later reads ShareData.LoginInPrompt as the login prompt.
            PromptModel promptModel = new PromptModel(caption, text, btnok, btncancel);
            // Only Login, LogOut and ChangeUser have slots. Any other PromptType value builds the
            // model and then discards it, leaving all three slots unchanged.
            switch (type)
            {
                case PromptType.Login:
                    ShareData.LoginInPrompt = promptModel;
                    break;

                case PromptType.LogOut:
                    ShareData.LoginOutPrompt = promptModel;
                    break;

                case PromptType.ChangeUser:
                    ShareData.ChangeUserPrompt = promptModel;
                    break;
            }
        }
        #endregion

        #region 下载管理任务列表

        /// <summary>
        /// 下载任务完成列表
        /// </summary>
        public DownloadTaskCompleteListViewModel DownloadTaskCompleteListViewModel
        {
            get
            {
                // Null until the completed tab is first shown. Callers in this class check for
                // null and fall back to CloudTaskCacheSource when it is missing.
                return downloadTaskCompleteListViewModel;
            }
            set { SetProperty(ref downloadTaskCompleteListViewModel, value); }
        }

        /// <summary>
        /// 下载任务列表
        /// </summary>
        public DownloadTaskListViewModel DownloadTaskListViewModel
        {
            get
            {
                return downloadTaskListViewModel;
            }
            set { SetProperty(ref downloadTaskListViewModel, value); }
        }

        /// <summary>
        /// 上传任务完成列表
        /// </summary>
        public UploadTaskCompleteListViewModel UploadTaskCompleteListViewModel
        {
            get
            {
                return uploadTaskCompleteListViewModel;
            }
            set { SetProperty(ref uploadTaskCompleteListViewModel, value); }
        }

        /// <summary>
        /// 任务列表
        /// </summary>
        public UploadTaskListViewModel UploadTaskListViewModel
        {
            get
            {
                return uploadTaskListViewModel;
            }
            set { SetProperty(ref uploadTaskListViewModel, value); }
        }

        private TransferTaskCompleteListViewModel transferTaskCompleteListViewModel;

        /// <summary>
        /// 已完成任务列表
        /// </summary>
        public TransferTaskCompleteListViewModel TransferTaskCompleteListViewModel
        {
            // Assigned by LoginLoad before the completed rows are counted and loaded.
            // ListViewIndexSelectChange also creates it if it is still null when tab 2 is chosen.
            get { return transferTaskCompleteListViewModel; }
            set { SetProperty(ref transferTaskCompleteListViewModel, value); }
        }


        /// <summary>
        /// 提示事件
        /// </summary>
        public event Action<bool, TaskType, int, int> ShowTipsAction;

        /// <summary>
        /// 下载和上传列表改变
        /// </summary>
        public int ListViewIndex
        {
            get
            {
                return _listViewIndex;
            }
            set
            {
                // SetProperty returns true only when the value actually changes. The tab switch,
                // the operation log and the lazy creation of the completed lists therefore run
                // once per real change, not on every assignment.
                if (SetProperty(ref _listViewIndex, value))
                {
                    // Value 1 shows the download tab and value 2 shows the completed tab. Any
                    // other value changes the index and calls ListViewIndexSelectChange, which
                    // acts only on 2, but leaves both tab visibilities as they were.
                    if (_listViewIndex == 1)
                    {
                        DownloadTabVisibility = Visibility.Visible;
                        CompleteTabVisibility = Visibility.Collapsed;
                        // Logged as a user click with the NoUploadOPLogATOnce flag.
                        // InitNavigationSelectStatus logs the same switch as AutoBirth with
                        // UploadOPLogATOnce, which separates user switches from automatic ones.
                        OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.SwitchDownLoadList, OperateType.Click, null, 1, null, 0, OprTypeDelayedFlag.NoUploadOPLogATOnce);
                    }
                    else if (_listViewIndex == 2)
                    {
                        CompleteTabVisibility = Visibility.Visible;
                        DownloadTabVisibility = Visibility.Collapsed;
                        OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.SwitchCompleteList, OperateType.Click, null, 1, null, 0, OprTypeDelayedFlag.NoUploadOPLogATOnce);
                    }

                    // Runs after the visibility switch, so the completed list view models exist by
                    // the time tab 2 is bound.
                    ListViewIndexSelectChange(_listViewIndex);
                }
            }
        }

        /// <summary>
        /// Starts Collapsed even though _listViewIndex starts at 1. The download tab becomes
        /// visible only when the setter runs the index-1 branch after a real change.
        /// </summary>
        private Visibility _downloadTabVisibility = Visibility.Collapsed;
        public Visibility DownloadTabVisibility
        {
            get { return _downloadTabVisibility; }
            set { SetProperty(ref _downloadTabVisibility, value); }
        }

        private Visibility _uploadTabVisibility;
        public Visibility UploadTabVisibility
        {
            get { return _uploadTabVisibility; }
            set { SetProperty(ref _uploadTabVisibility, value); }
        }

        private Visibility _completeTabVisibility = Visibility.Collapsed;
        public Visibility CompleteTabVisibility
        {
            get { return _completeTabVisibility; }
            set { SetProperty(ref _completeTabVisibility, value); }
        }

        private int _downloadingCount;
        public int DownloadingCount
        {
            get { return _downloadingCount; }
            set { SetProperty(ref _downloadingCount, value); }
        }

        private int _uploadingCount;
        public int UploadingCount
        {
            get { return _uploadingCount; }
            set { SetProperty(ref _uploadingCount, value); }
        }

        private int _uploadingUnCompleteCount;
        public int UploadingUncompleteCount
        {
            get { return _uploadingUnCompleteCount; }
            set { SetProperty(ref _uploadingUnCompleteCount, value); }
        }

        /// <summary>
        /// Filled by the view with the rows currently selected in the download list.
        /// DeleteTaskByKeyBoard reads it; a null value means nothing is selected.
        /// </summary>
        public List<DownloadViewModel> SelectedTasks;
        #endregion
        #region 任务列表表格事件
        public event Action<int, string> UploadCloudDiskTasksAction;

        public event Action<int, string> UploadCloudDriveTasksAction;
        public event Action<string> DragDropUploadCloudDiskTasksAction;
        public event Action<string> DragDropUploadDriveTasksAction;

        public event Action TaskFromPortalAction;

        public event Func<string, Task> UploadGalleryTasksAction;
        public event Func<Task> SelectGalleryUploadFilesAction;

        /// <summary>
        /// 弹窗提示发生错误（配合取消分享）
        /// </summary>
        public event Action<string> ShowPortalTriggerTransferErrorAction;

        public event Action StartCountAction;
        #endregion

        #region 命令
        /// <summary>
        /// 关闭所有
        /// </summary>
        public RelayCommand CloseAllCommand { get; set; }
        /// <summary>
        /// 键盘Delete或者Ctrl+Delete删除任务
        /// </summary>
        public RelayCommand DeleteTaskByKeyCommand { get; set; }
        #endregion

        public TransferWindowViewModel()
        {
            // Subscribes under the message name "StartTaskFromPortalAction". LoadCount and
            // ConfirmLoadModel publish this name after calling the same method directly.
            Messenger.Instance().Register("StartTaskFromPortalAction", StartTaskFromPortalAction);
            // The active lists are created before their TaskToCompleteList events are hooked, so
            // completion handling works as soon as the constructor returns. The completed lists
            // are left null here.
            UploadTaskListViewModel = new UploadTaskListViewModel();
            UploadTaskListViewModel.TaskToCompleteList += UploadTaskListViewModel_TaskComplete;
            DownloadTaskListViewModel = new DownloadTaskListViewModel();
            DownloadTaskListViewModel.TaskToCompleteList += DownloadTaskListViewModel_TaskComplete;

            // CloseAll decides between clearing the upload manager directly and asking for
            // confirmation; the Delete-key command deletes the selected download tasks.
            CloseAllCommand = new RelayCommand(CloseAll);
            DeleteTaskByKeyCommand = new RelayCommand(DeleteTaskByKeyBoard);
        }

        /// <summary>
        /// 键盘Delete或者Ctrl+Delete删除任务
        /// </summary>
        private void DeleteTaskByKeyBoard()
        {
            // A null or empty selection makes the key press a no-op.
            if (this.SelectedTasks == null || !(this.SelectedTasks.Count > 0))
            {
                return;
            }

            // Walks from the last index down to 0. If Delete removes the view model from this same
            // list, the indices still to be visited stay valid.
            for (int i = this.SelectedTasks.Count - 1; i >= 0; i--)
            {
                this.SelectedTasks[i].Delete();
            }
        }

        #region Command方法
        private void CloseAll()
        {
            // Closes without asking when every upload has already succeeded. For example, 5 total
            // and 5 succeeded clears the list, hides the manager and logs the close, while 5 total
            // and 3 succeeded goes to DeletePrompt(true) instead.
            if (UploadTaskListViewModel.TotalCount <= UploadTaskListViewModel.TransferWindowTitleSuccessedCount)
            {
                uploadTaskListViewModel.ClearAll();
                UploadTaskListViewModel.UploadingManagerVisibility = false;
                OperationLogManger.Instance.OperateSwitchModuleLog(OperateSwitchModuleEventType.UploadManager, OperateType.Click, null, 1, null, 0, OprTypeDelayedFlag.NeedUploadOPLogATOnce);
                return;
            }
            uploadTaskListViewModel.DeletePrompt(true);
        }

        /// <summary>
        /// 从门户启动传输服务后，执行的操作
        /// 1.根据门户的操作类型，启动相应的任务
        /// 2.如果不存在trigger数据，则重置相关参数
        /// </summary>
        private void StartTaskFromPortalAction()
        {
            bool isStartTaskFromPortal = false;
            // A portal trigger counts only when ShareData.TaskId is set and the MD5 of the current
            // user's id equals ShareData.AcceptId. ShareData.UserInfo must be non-null whenever
            // TaskId is set, because its UserId is read here.
            if (ShareData.TaskId != null && SyreBex.Utils.Helpers.EncryptHelper.MD5Encrypt(ShareData.UserInfo.UserId) == ShareData.AcceptId)
            {
                isStartTaskFromPortal = true;
                TaskFromPortalAction?.Invoke();
            }

            // Without a matching trigger, the three portal fields are cleared so a stale trigger
            // is not acted on by a later call.
            if (!isStartTaskFromPortal)
            {
                ShareData.TaskId = null;
                ShareData.TaskType = null;
                ShareData.AcceptId = null;
            }
        }

        public void DownloadFromPortal(List<PhotoInfo> fileList, List<DownLoadUrlInfo> urlInfoList)
        {
            // If either list is null, nothing is added, persisted or shown, and no tip is raised.
            if (urlInfoList != null && fileList != null)
            {
                int addCount = 0;

                long totalsize = 0;

                var tempList = new List<DownloadViewModel>();

                var insertList = new List<DownloadTask>();

                // Every file is checked against every URL info. A file whose id appears in several
                // URL infos produces one task per match.
                fileList.ForEach(f =>
                {
                    urlInfoList.ForEach(u =>
                    {
                        // Only the text before the first underscore is used as the lookup key. For
                        // example, "abc_2" is looked up as "abc", and that prefix is also stored
                        // as the task's UniqueId.
                        string uniqueId = f.pCUniqueID.Split('_')[0];
                        if (u.urlList.Keys.Contains(uniqueId))
                        {
                            var url = u.urlList[uniqueId];

                            // An empty URL is logged and skipped. The return leaves only the
                            // current inner lambda call, so the loops carry on with the next URL
                            // info and file.
                            if (string.IsNullOrEmpty(url))
                            {
                                LogHelper.WriteErrorLog("获取下载地址为空，UniqueID：" + f.pCUniqueID + ",AlbumID:" + f.pcAlbumID);
                                return;
                            }

                            DownloadTask downloadTask = new DownloadTask();

                            string transferId = Guid.NewGuid().ToString();

                            // index is the position of the last '/', and indexname the position of
                            // the last '?'. The substring between them becomes the file name.
                            int index = url.LastIndexOf('/');

                            int indexname = url.LastIndexOf('?');
                            // indexname is at or before index when there is no '?' (-1), or when
                            // the last '?' comes before the last '/'. For example, in
                            // ".../q?x=/b.png" the last '?' precedes the last '/', so the name
                            // runs to the end of the URL and becomes "b.png".
                            if (indexname <= index)
                            {
                                indexname = url.Length;
                            }

                            downloadTask.TaskType = TaskType.GalleryDownload;
                            downloadTask.TransferId = transferId;
                            // The segment between the last '/' and the last '?' (or the end of the
                            // URL when no '?' follows the last '/') becomes the file name. For
                            // example, ".../p/a%20b.jpg?x=1" gives "a%20b.jpg", decoded to "a b.jpg",
                            // stored as "Gallery\a b.jpg".
                            downloadTask.FileName = $"{ModuleType.Gallery}{System.IO.Path.DirectorySeparatorChar}{ToFileNameSegment(EncoderHelper.UrlDecode(url.Substring(index + 1, indexname - index - 1)))}";
                            downloadTask.StartTime = DateTime.Now;
                            downloadTask.ServerPath = url;
                            downloadTask.UniqueId = uniqueId;
                            downloadTask.AlbumId = f.pcAlbumID;
                            downloadTask.TotalLength = f.pcFileSize;
                            totalsize += f.pcFileSize;
                            // Each new view model is created with true as its second argument, the
                            // same flag used for every newly added download in this class.
                            var downloadViewModel = new DownloadViewModel(downloadTask, true);

                            // Counts only tasks that were actually built. Files skipped for an
                            // empty URL or a missing key are not counted.
                            ++addCount;

                            insertList.Add(downloadTask);

                            // The view model goes into the shared cache right away, so it exists
                            // there before its row is written and before the UI list is refreshed.
                            CloudTaskCacheSource<DownloadViewModel, DownloadTask>.Instance.Add(downloadViewModel);

                            tempList.Add(downloadViewModel);
                        }
                    });
                });

                // Batch insert of the new rows. It is not awaited, so writing continues in the
                // background while the UI is updated and the tasks start. It runs even when
                // insertList is empty.
                SQLiteDBHelper.Instance.FastExecuteListAsync(@"INSERT INTO DownloadTask (
                                            FileName,
                                            RelativePath,
                                            AlbumId,
                                            FileId,
                                            UniqueId,
                                            TotalLength,
                                            Speed,
                                            OldPosition,
                                            Position,
                                            LocalPath,
                                            OriginalFileLocalPath,
                                            TaskStatus,
                                            TaskType,
                                            StartTime,
                                            EndTime,
                                            RealTime,
                                            IsFastUpload,
                                            TransferId,
                                            IsLocalFileDownload
                                            )
                                            VALUES (
                                            @FileName,
                                            @RelativePath,
                                            @AlbumId,
                                            @FileId,
                                            @UniqueId,
                                            @TotalLength,
                                            @Speed,
                                            @OldPosition,
                                            @Position,
                                            @LocalPath,
                                            @OriginalFileLocalPath,
                                            @TaskStatus,
                                            @TaskType,
                                            @StartTime,
                                            @EndTime,
                                            @RealTime,
                                            @IsFastUpload,
                                            @TransferId,
                                            @IsLocalFileDownload
                                            );", insertList, SyreBex.Service.SaveManager.Instance.DownloadTaskTrans);

                // With nothing added there is no UI update, no missing-URL log and no task start.
                if (addCount > 0)
                {
                    // Runs on the dispatcher and waits for it, because the bound collections and
                    // counters must change on the UI thread. The visible Tasks collection is
                    // cleared rather than appended to; the new view models live in
                    // CloudTaskCacheSource.
                    DispatcherHelper.RunSync(
                        new Action(() =>
                    {
                        if (DownloadTaskListViewModel != null)
                        {
                            DownloadTaskListViewModel.Tasks.Clear();
                        }
                        // Switches to the download tab so the new tasks are in view. This does
                        // nothing if that tab is already selected.
                        ListViewIndex = 1;
                        // Adds the batch to the running totals instead of recounting. For example,
                        // 3 tasks of 10, 20 and 30 bytes add 3 to TotalCount and 60 to TotalSize.
                        DownloadTaskListViewModel.TotalCount += addCount;
                        DownloadTaskListViewModel.TotalSize += totalsize;
                        // Tells the view that addCount downloads were added and zero folders were
                        // completed.
                        ShowTipsAction?.Invoke(true, TaskType.Download, addCount, 0);
                    }));

                    // Fewer tasks than files means some files got no usable URL. Those are logged
                    // together in a single error line.
                    if (fileList.Count != tempList.Count)
                    {
                        var noUrlFileList = fileList.FindAll(x => !tempList.Any(y => y.Task.UniqueId == x.pCUniqueID));
                        if (noUrlFileList != null)
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.Append("CloudPhoto未返回如下图片地址");
                            foreach (var photoInfo in noUrlFileList)
                            {
                                sb.Append("AlbumID:" + photoInfo.pcAlbumID + "，");
                                sb.Append("UniqueID:" + photoInfo.pCUniqueID + "，");
                            }
                            LogHelper.WriteErrorLog(sb.ToString());
                        }
                    }

                    // Tasks start only after the dispatcher update has finished, so the counters
                    // are already up to date when progress begins.
                    foreach (var item in tempList)
                    {
                        item.StartToThreadPool();
                    }
                }
            }
        }

        

        public void InitNavigationSelectStatus()
        {
            try
            {
                // Shows the completed tab only when the download list is empty and the completed
                // list has entries. Any null list or collection falls back to the download tab.
                if (DownloadTaskListViewModel != null && TransferTaskCompleteListViewModel != null
                    && DownloadTaskListViewModel.Tasks != null && TransferTaskCompleteListViewModel.Tasks != null
                    && DownloadTaskListViewModel.Tasks.Count == 0 && TransferTaskCompleteListViewModel.Tasks.Count != 0)
                {
                    // Logged as an automatic switch (AutoBirth) with UploadOPLogATOnce, unlike the
                    // click logs in the ListViewIndex setter.
                    OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.SwitchCompleteList, OperateType.AutoBirth, null, 1, null, 0, OprTypeDelayedFlag.UploadOPLogATOnce);
                    ListViewIndex = 2;
                }
                else
                {
                    OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.SwitchDownLoadList, OperateType.AutoBirth, null, 1, null, 0, OprTypeDelayedFlag.UploadOPLogATOnce);
                    ListViewIndex = 1;
                }
            }
            catch (Exception ex)
            {
                // An exception here is only logged, so the selected tab may stay as it was.
                SyreBex.Utils.Helpers.LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// 获取传输列表任务信息
        /// </summary>
        /// <param name="downloadingCount"></param>
        /// <param name="uploadingCount"></param>
        /// <param name="uploadingUncompleteCount"></param>
        private void LoadCount(int downloadingCount, int uploadingCount, int uploadingUncompleteCount, long dSize, long tSize, long upDsize, long upTsize)
        {
            // Forces the download tab first; since the setter acts only on change, this is a no-op
            // when the tab is already selected.
            ListViewIndex = 1;
            DownloadingCount = downloadingCount;
            UploadingCount = uploadingCount;
            UploadingUncompleteCount = uploadingUncompleteCount;

            // With no downloads and no uploads there is nothing to restore or confirm. Only the
            // portal trigger is checked, and the loading indicators are never shown.
            if (DownloadingCount + UploadingCount == 0)
            {
                this.StartTaskFromPortalAction();
                Messenger.Instance().Notify("StartTaskFromPortalAction");
            }
            else
            {
                try
                {
                    if (DownloadTaskListViewModel != null)
                    {
                        // Shows the loading indicator and seeds the counters from the sums
                        // LoginLoad computed, before any task object is loaded.
                        DownloadTaskListViewModel.LoadingVisibility = Visibility.Visible;
                        DownloadTaskListViewModel.TotalCount = DownloadingCount;
                        DownloadTaskListViewModel.TotalSize = tSize;
                        DownloadSuccessedSize = dSize;
                    }

                    if (UploadTaskListViewModel != null)
                    {
                        UploadTaskListViewModel.LoadingVisibility = Visibility.Visible;
                        UploadTaskListViewModel.TotalCount = UploadingCount;
                        UploadSuccessedSize = upDsize;
                        UploadTaskListViewModel.TotalSize = upTsize;
                    }

                    // Both tables load at the same time. GetPageList returns at once for a count
                    // of zero. The continuation runs on a pool thread, which is why it may block
                    // on the event.
                    Task.WhenAll(GetPageList<DownloadViewModel, DownloadTask>(-1, DownloadingCount, false),
                    GetPageList<UploadViewModel, UploadTask>(-1, UploadingCount, false)).ContinueWith(t =>
                    {
                        // Blocks until ConfirmLoadModel sets the event, either from the prompt's
                        // answer or from the direct ConfirmLoadModel(false) call. The handle is
                        // disposed straight after this single wait.
                        _manualResetEvent.WaitOne();
                        _manualResetEvent.Dispose();

                        DownloadTaskListViewModel.LoadingVisibility = Visibility.Collapsed;
                        UploadTaskListViewModel.LoadingVisibility = Visibility.Collapsed;

                        // Both branches first show the upload manager if needed. A true answer
                        // starts every loaded task, and a false answer pauses them all, matching
                        // the Pause status LoadTask gave each row.
                        if (_isOK)
                        {
                            LoginShowUploadingManagement();
                            DownloadTaskListViewModel.StartAll(true);
                            UploadTaskListViewModel.StartAll(true);
                        }
                        else
                        {
                            LoginShowUploadingManagement();
                            DownloadTaskListViewModel.PauseAll(true);
                            UploadTaskListViewModel.PauseAll(true);
                        }
                    });

                    // The prompt appears only for a logged-in user with pending downloads or
                    // incomplete uploads. Completed uploads are left out of the count, which goes
                    // into the message after the user name.
                    if (ShareData.UserInfo != null && (DownloadingCount + UploadingUncompleteCount) != 0)
                    {
                        // Fills the placeholders in the stored prompt text with the user name and
                        // the pending count, and writes the result back into the same text.
                        ShareData.LoginInPrompt.Text = string.Format(ShareData.LoginInPrompt.Text, ShareData.UserInfo.UserName, DownloadingCount + UploadingUncompleteCount);
                        // More than one pending task switches to the plural "LoginInPrompts"
                        // resource. For example, 1 pending keeps the singular text, while 3
                        // pending rebuilds the text from the plural resource with the count 3.
                        if ((DownloadingCount + UploadingUncompleteCount) > 1)
                        {
                            ShareData.LoginInPrompt.Text = string.Format(Application.Current.FindResource("LoginInPrompts") as string, ShareData.UserInfo.UserName, DownloadingCount + UploadingUncompleteCount);
                        }
                        // Passes ConfirmLoadModel as the callback for the prompt, with isLogout
                        // false, so the logout checks are not run.
                        LoginOrOutPrompt(ShareData.LoginInPrompt, ConfirmLoadModel, false);
                    }
                    else
                    {
                        // With no user or nothing pending, no question is asked.
                        // ConfirmLoadModel(false) releases the continuation, which then pauses
                        // everything.
                        ConfirmLoadModel(false);
                    }
                }
                catch (Exception ex)
                {
                    SyreBex.Utils.Helpers.LogHelper.WriteErrorLog(ex.Message);
                }
            }
        }

        /// <summary>
        /// 加载完成以后弹上传管理弹窗
        /// </summary>
        private void LoginShowUploadingManagement()
        {
            // The manager is shown only when some uploads are unfinished and the current page is
            // the detail page. Otherwise nothing happens.
            if (UploadingUncompleteCount > 0)
            {
                if (PageType.DetailPage == ShareData.CurrentPageType)
                {
                    if (UploadingManagerInScreen)
                    {
                        uploadTaskListViewModel.UploadingManagerVisibility = true;
                    }
                    else
                    {
                        PopUpPrimaryVisibility = true;
                    }
                }
            }
        }

        private void ConfirmLoadModel(bool isOK)
        {
            // Stored before the event is set, so the waiting continuation reads this answer.
            _isOK = isOK;
            // The download tip is shown only when the user chose to resume and downloads are
            // pending.
            if (_isOK && DownloadingCount > 0)
            {
                ShowTipsAction.Invoke(false, TaskType.Download, 0, 0);
            }
            // The portal trigger is checked only after the user has answered, and the same check
            // is then broadcast over the messenger.
            this.StartTaskFromPortalAction();
            Messenger.Instance().Notify("StartTaskFromPortalAction");
            // Releases the continuation waiting in LoadCount. Setting the event earlier would let
            // it read an _isOK value the user has not yet given.
            _manualResetEvent.Set();
        }
        #endregion

        #region 加载用户登录后的传输列表
        /// <summary>
        /// 获取传输任务完成列表
        /// </summary>
        /// <param name="lastid">最新ID</param>
        /// <param name="pageCount">条数</param>
        /// <param name="isSort">是否排序</param>
        private async void GetCompletePageList<T, V>(int lastid, int pageCount, bool isSort) where V : CloudTask, new() where T : CloudTaskViewModel<V>
        {
            // Fetches up to pageCount rows with Id greater than lastid and TaskStatus 3, newest
            // EndTime first. For example, lastid -1 and pageCount 100 gives the 100 most recent
            // completed rows. The method is async void, so LoginLoad cannot wait for it and the
            // rows arrive later.
            ITransObject<V> trans = this.trans as ITransObject<V>;
            await SQLiteDBHelper.Instance.ExecuteReaderListAsync(String.Format("SELECT * FROM {0} where Id > {1} and TaskStatus =3 order by EndTime desc limit 0 , {2}", typeof(V).Name, lastid, pageCount), trans)
                        ?.ContinueWith(t =>
                        {
                            // Runs after the query completes, so the completed view models are
                            // added off the calling thread.
                            LoadCompletedTask<T, V>(t.Result);
                        });
        }

        /// <summary>
        /// 获取传输任务完成列表条数
        /// </summary>
        private async void GetCompletePageListCount<T, V>() where V : CloudTask, new() where T : CloudTaskViewModel<V>
        {
            // Counts every row in TransferCompleteCloudTask, whatever its status, and adds the
            // count to the existing TotalCount. A second call would add the count again.
            var totle = await SQLiteDBHelper.Instance.CountReaderAsync("SELECT count(*) FROM TransferCompleteCloudTask");
            int? totleSqlModelCount = totle;
            if (totleSqlModelCount != null)
            {
                //已完成列表任务总数
                TransferTaskCompleteListViewModel.TotalCount += (int)totleSqlModelCount;
            }
        }

        /// <summary>
        /// 获取传输任务列表
        /// </summary>
        /// <param name="lastid">最新ID</param>
        /// <param name="allCount">条数</param>
        /// <param name="isSort">是否排序</param>
        private async Task GetPageList<T, V>(int lastid, int allCount, bool isSort) where T : CloudTaskViewModel<V> where V : CloudTask, new()
        {
            // A count of zero or less means there is nothing to load, so the query is skipped and
            // the returned task completes at once.
            if (allCount <= 0)
            {
                return;
            }
            ITransObject<V> trans = null;
            // The row mapper is chosen by the runtime type V: downloads and uploads have their own
            // mappers, and any other type gets null.
            if (typeof(V).Equals(typeof(DownloadTask)))
            {
                trans = this.downTrans as ITransObject<V>;
            }
            else if (typeof(V).Equals(typeof(UploadTask)))
            {
                trans = this.uploadTrans as ITransObject<V>;
            }
            // Reads every row of the table named after V, with no status filter and no paging. For
            // downloads this includes completed rows.
            await SQLiteDBHelper.Instance.ExecuteReaderListAsync(String.Format("SELECT * FROM {0}", typeof(V).Name), trans)
                        ?.ContinueWith(t =>
                        {
                            try
                            {
                                // A failure while building view models is only logged. The
                                // returned task therefore completes normally, and Task.WhenAll in
                                // LoadCount still lets the continuation run.
                                if (t != null && t.Result != null)
                                {
                                    LoadTask<T, V>(t.Result);
                                }
                            }
                            catch (Exception ex)
                            {
                                SyreBex.Utils.Helpers.LogHelper.WriteErrorLog(ex.Message);
                            }
                        });
        }

        /// <summary>
        /// 加载用户已完成任务列表
        /// </summary>
        /// <param name="tasks"></param>
        private void LoadCompletedTask<T, V>(List<V> tasks) where V : CloudTask, new() where T : CloudTaskViewModel<V>
        {
            // Each row becomes a view model through the constructor of T that takes a V, so T must
            // have one. It is added to its completed list if that list exists, and otherwise to
            // the shared cache.
            tasks.ForEach(x =>
            {
                var taskViewModel = (T)Activator.CreateInstance(typeof(T), x);
                if (typeof(T).Equals(typeof(DownloadTaskCompleteViewModel)))
                {
                    if (DownloadTaskCompleteListViewModel == null)
                    {
                        CloudTaskCacheSource<T, V>.Instance.Add(taskViewModel);
                    }
                    else
                    {
                        DownloadTaskCompleteListViewModel.Add(taskViewModel as DownloadTaskCompleteViewModel);
                    }
                }
                else if (typeof(T).Equals(typeof(UploadTaskCompleteViewModel)))
                {
                    if (UploadTaskCompleteListViewModel == null)
                    {
                        CloudTaskCacheSource<T, V>.Instance.Add(taskViewModel);
                    }
                    else
                    {
                        UploadTaskCompleteListViewModel.Add(taskViewModel as UploadTaskCompleteViewModel);
                    }
                }
                else if (typeof(T).Equals(typeof(TransferTaskCompleteViewModel)))
                {
                    if (TransferTaskCompleteListViewModel == null)
                    {
                        CloudTaskCacheSource<T, V>.Instance.Add(taskViewModel);
                    }
                    else
                    {
                        TransferTaskCompleteListViewModel.Add(taskViewModel as TransferTaskCompleteViewModel);
                    }
                }
            });
        }

        /// <summary>
        /// 加载传输任务列表
        /// </summary>
        /// <param name="tasks"></param>
        private void LoadTask<T, V>(List<V> tasks) where V : CloudTask, new() where T : CloudTaskViewModel<V>
        {
            // Called with the rows read from the table; a null list loads nothing.
            if (tasks == null)
            {
                return;
            }
            foreach (var item in tasks)
            {
                // Builds the view model through the constructor of T that takes a V. The status
                // change below is made on the same row object afterwards.
                var taskViewModel = (T)Activator.CreateInstance(typeof(T), item);
                // Completed cloud disk uploads are only marked as successful. Every other row is
                // set to Pause whatever status it was saved with, so nothing resumes until
                // LoadCount calls StartAll or PauseAll.
                if (item.TaskType == TaskType.CloudDiskUpload && item.TaskStatus == SyreBex.Common.Enum.TaskStatus.Complete)
                {
                    taskViewModel.IsSuccessed = true;
                }
                else
                {
                    item.TaskStatus = SyreBex.Common.Enum.TaskStatus.Pause;
                }


                // Every row, paused or successful, goes into the shared cache, which LoadCount
                // later starts or pauses as a whole.
                CloudTaskCacheSource<T, V>.Instance.Add(taskViewModel);
            }

            // After loading, the matching visible Tasks collection is cleared. The loaded view
            // models stay in the cache.
            if (typeof(T).Equals(typeof(DownloadViewModel)))
            {
                if (DownloadTaskListViewModel != null)
                {
                    DownloadTaskListViewModel.Tasks.Clear();
                }
            }
            else if (typeof(T).Equals(typeof(UploadViewModel)))
            {
                if (UploadTaskListViewModel != null)
                {
                    UploadTaskListViewModel.Tasks.Clear();
                }
            }
        }

        /// <summary>
        /// 登录退出弹框操作
        /// </summary>
        /// <param name="promptModel"></param>
        /// <param name="action"></param>
        private void LoginOrOutPrompt(PromptModel promptModel, Action<bool> action, bool isLogout = true)
        {
            // On logout, if either task manager still has tasks, a prompt argument is built around
            // promptModel and action, and the method returns without logging out. Only when both
            // managers are empty is the logout request posted and LogOut raised.
            if (isLogout)
            {
                if (TaskManager<UploadTask>.Instance.TaskListCount > 0 || TaskManager<DownloadTask>.Instance.TaskListCount > 0)
                {
                    var showBoxEventParameter = new ShowBoxEventArgs(promptModel, action);
                    return;
                }
                PCInterfaceFactory.Instance.HttpRequest<BaseResult>(PortalInferfaceType.Logout, null, "POST");
                LogOut?.Invoke();
            }
            else
            {
                // The non-logout path builds the prompt argument with the given callback;
                // LoadCount uses this path for the login prompt.
                var showBoxEventParameter = new ShowBoxEventArgs(promptModel, action);
            }
        }

        /// <summary>
        /// 服务端下载未将授权码传入导致下载403
        /// </summary>
        /// <returns></returns>
        public async Task Failure(bool isout, bool isShowLogout = true)
        {
            // Shows the waiting window only when isShowLogout is true. It pauses the download list
            // and then the upload list, one after the other. Any exception is logged and not
            // rethrown, and the waiting window is not closed here.
            try
            {
                //只有注销才可以出屏蔽层
                if (isShowLogout)
                {
                    AppManager.Instance.App.OpenWaitingWindow(Application.Current.FindResource("Logout_Loading") as string);
                }
                LogHelper.WriteTraceLog("Failure:Start");
                if (DownloadTaskListViewModel != null)
                {
                    await DownloadTaskListViewModel.PauseAllAsync(false);//登出
                    LogHelper.WriteTraceLog("Failure:Pause DownloadTaskList");
                }

                if (UploadTaskListViewModel != null)
                {
                    await UploadTaskListViewModel.PauseAllAsync(false);
                    LogHelper.WriteTraceLog("Failure:Pause UploadTaskList");
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }
        }
        #endregion
        #region 加载完全部缓存和连接

        /// <summary>
        /// 登录完成加载
        /// </summary>
        public async void LoginLoad()
        {
            // The order matters: key sync first, then the task managers are set up with the user's
            // thread counts (the completed-task manager with 0). The completed list view model is
            // created next, because the count call writes into its TotalCount.
            SyncUserKeyService.InitSyncUserKey();
            TaskManager<DownloadTask>.Instance.Init(ShareData.UserPropertiesShow.DownloadThreadCount);
            TaskManager<UploadTask>.Instance.Init(ShareData.UserPropertiesShow.UploadThreadCount);
            TaskManager<TransferCompleteCloudTask>.Instance.Init(0);


            TransferTaskCompleteListViewModel = new TransferTaskCompleteListViewModel();
            //已完成任务列表总数
            GetCompletePageListCount<TransferTaskCompleteViewModel, TransferCompleteCloudTask>();
            //已完成任务列表
            GetCompletePageList<TransferTaskCompleteViewModel, TransferCompleteCloudTask>(-1, 100, true);

            //获取用户未完成任务的列表总数;
            int? downloadingcount = await SQLiteDBHelper.Instance.CountReaderAsync("select Count(*)  from DownloadTask where TaskStatus !=3");
            // Counts every upload row, completed ones included, while the next count keeps only
            // uploads whose status is not 3. LoadCount uses the first as the upload total and the
            // second for the prompt.
            int? uploadingcount = await SQLiteDBHelper.Instance.CountReaderAsync("SELECT Count(*) FROM UploadTask");
            //获取用户未完成任务的列表总数;
            int? uploadingUncompleteCount = await SQLiteDBHelper.Instance.CountReaderAsync("select Count(*)  from UploadTask where TaskStatus !=3");



            // The sizes stay 0 when the matching table has no counted rows.
            long dSize = 0, tSize = 0, upDsize = 0, upTsize = 0;

            // A null count compares as false, so the sums are skipped. The sums cover every row in
            // the table, including completed downloads that the count above leaves out.
            if ((int?)downloadingcount > 0)
            {
                dSize = await SQLiteDBHelper.Instance.longReaderAsync("select sum(OldPosition) value from DownloadTask;");
                tSize = await SQLiteDBHelper.Instance.longReaderAsync("select sum(TotalLength) value from DownloadTask;");
            }

            if ((int?)uploadingcount > 0)
            {
                upDsize = await SQLiteDBHelper.Instance.longReaderAsync("select sum(OldPosition) value from UploadTask;");
                upTsize = await SQLiteDBHelper.Instance.longReaderAsync("select sum(TotalLength) value from UploadTask;");
            }

            // LoadCount runs only when both counts were read. A null incomplete-upload count is
            // passed on as 0.
            if (downloadingcount != null && uploadingcount != null)
            {
                //获取传输列表任务信息
                LoadCount(downloadingcount ?? 0, uploadingcount ?? 0, uploadingUncompleteCount ?? 0, dSize, tSize, upDsize, upTsize);
            }

            // Raised once LoadCount has returned. LoadCount does not wait for the prompt's answer,
            // so restored tasks may not have started yet.
            StartCountAction?.Invoke();
        }

        #endregion

        #region 计时
        private void DownloadTaskListViewModel_TaskComplete(ITaskAction<DownloadTask> action, bool addToCompleteList)
        {
            try
            {
                // A null action has no task to move, so nothing is recorded.
                if (action == null)
                {
                    return;
                }

                // The task is read once and shared by the completed-list insert, the database
                // writes and the gallery video update below.
                var task = action.GetTask();

                // Before the completed tab is first shown, the completed view model goes to the
                // front of the cache. Otherwise it goes to the front of the list, so the newest
                // completion appears first either way.
                if (this.DownloadTaskCompleteListViewModel == null)
                {
                    var vm = new DownloadTaskCompleteViewModel(task);
                    CloudTaskCacheSource<DownloadTaskCompleteViewModel, DownloadTask>.Instance.Insert(0, vm);
                }
                else
                {
                    this.DownloadTaskCompleteListViewModel.Insert(0, new DownloadTaskCompleteViewModel(task));
                }

                // Copies the finished task into the completed table through
                // ConvertCloudTaskToTransferCompleteCloudTask. The insert is not awaited.
                SQLiteDBHelper.Instance.FastExecuteItemAsync(@"INSERT INTO TransferCompleteCloudTask (
                                            FileName,
                                            RelativePath,
                                            AlbumId,
                                            FileId,
                                            UniqueId,
                                            TotalLength,
                                            Speed,
                                            OldPosition,
                                            Position,
                                            LocalPath,
                                            OriginalFileLocalPath,
                                            TaskStatus,
                                            TaskType,
                                            StartTime,
                                            EndTime,
                                            RealTime,
                                            IsFastUpload,
                                            TransferId,
                                            IsLocalFileDownload
                                            )
                                            VALUES (
                                            @FileName,
                                            @RelativePath,
                                            @AlbumId,
                                            @FileId,
                                            @UniqueId,
                                            @TotalLength,
                                            @Speed,
                                            @OldPosition,
                                            @Position,
                                            @LocalPath,
                                            @OriginalFileLocalPath,
                                            @TaskStatus,
                                            @TaskType,
                                            @StartTime,
                                            @EndTime,
                                            @RealTime,
                                            @IsFastUpload,
                                            @TransferId,
                                            @IsLocalFileDownload
                                            );",

                                                ConvertCloudTaskToTransferCompleteCloudTask(task), SyreBex.Service.SaveManager.Instance.TransferCompleteCloudTaskTrans);


                // Removes the active row, matched by type, the fast-upload flag, transfer id and
                // the local-download flag stored as 0 or 1. The addToCompleteList flag is not
                // checked, so every finished download leaves the active table.
                SQLiteDBHelper.Instance.ExecuteUpdateAsync("DELETE FROM DownloadTask WHERE TaskType = @TaskType AND IsFastUpload=@IsFastUpload AND TransferId = @TransferId AND IsLocalFileDownload = @IsLocalFileDownload",
                SyreBex.Service.SaveManager.Instance.DownloadTaskTrans.DeleteSQLParameter((int)task.TaskType, task.IsFastUpload, task.TransferId, Convert.ToInt32(task.IsLocalFileDownload)));

                // Also puts the task into the combined completed list, which shows downloads and
                // uploads together.
                InsertTransferTaskCompleteList(task);

                //云相册的视频文件下载完成之后要给云相册更新视频路径
                try
                {
                    // Only gallery downloads whose name contains a dot are considered. The suffix
                    // is taken from the last dot: "Gallery\clip.MP4" gives ".MP4", which is
                    // lowered to ".mp4" before it is checked against the video formats.
                    if (task.TaskType == TaskType.GalleryDownload && task.FileName.Contains("."))
                    {
                        var suffix = "." + task.FileName.Substring(task.FileName.LastIndexOf(".") + 1);
                        if (GlobalConstDescription.UPLOADVIDEOFORMAT.Contains(suffix.ToLower()))
                        {
                            // Single quotes in the path and id are doubled before they are placed
                            // into the quoted literals. For example, "it's" becomes "it''s", so
                            // the quote cannot end the literal early.
                            SQLiteDBHelper.Instance.ExecuteNonQueryAsync(string.Format("UPDATE GalleryFile SET VideoDownloadLocalPath = '{0}' WHERE UniqueId = '{1}';",
                                (task.LocalPath ?? string.Empty).Replace("'", "''"), (task.UniqueId ?? string.Empty).Replace("'", "''")));
                            // Updates the in-memory gallery too, so the new path is visible
                            // without reloading from the database.
                            AppManager.Instance.Gallery.UpdateVideoPath(task.UniqueId, task.LocalPath);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(ex.Message);
                }
            }
            catch (Exception ex)
            {
                SyreBex.Utils.Helpers.LogHelper.WriteErrorLog(ex.Message);
            }

        }

        public event Action<long> UpDateSpace;
        private void UploadTaskListViewModel_TaskComplete(ITaskAction<UploadTask> action, bool addToCompleteList)
        {
            try
            {
                if (action == null) return;

                var task = action.GetTask();

                // When the task ended for lack of cloud space, its size is reported through
                // UpDateSpace. The action must be an UploadViewModel for this cast to work.
                if ((action as UploadViewModel).TaskException == TaskException.CloudSpaceLack)
                {
                    UpDateSpace?.Invoke(task.TotalLength);
                }

                // A true flag moves the task into the completed lists and the completed table; its
                // UploadTask row is not deleted in this branch. A false flag only deletes the
                // UploadTask row.
                if (addToCompleteList)
                {
                    // As with downloads, the cache stands in for the completed upload list until
                    // that list exists.
                    if (this.UploadTaskCompleteListViewModel == null)
                    {
                        var vm = new UploadTaskCompleteViewModel(task);
                        CloudTaskCacheSource<UploadTaskCompleteViewModel, UploadTask>.Instance.Insert(0, vm);
                    }
                    else
                    {
                        this.UploadTaskCompleteListViewModel.Insert(0, new UploadTaskCompleteViewModel(task));
                    }

                    SQLiteDBHelper.Instance.FastExecuteItemAsync(@"INSERT INTO TransferCompleteCloudTask (
                                            FileName,
                                            RelativePath,
                                            AlbumId,
                                            FileId,
                                            UniqueId,
                                            TotalLength,
                                            Speed,
                                            OldPosition,
                                            Position,
                                            LocalPath,
                                            OriginalFileLocalPath,
                                            TaskStatus,
                                            TaskType,
                                            StartTime,
                                            EndTime,
                                            RealTime,
                                            IsFastUpload,
                                            TransferId,
                                            IsLocalFileDownload
                                            )
                                            VALUES (
                                            @FileName,
                                            @RelativePath,
                                            @AlbumId,
                                            @FileId,
                                            @UniqueId,
                                            @TotalLength,
                                            @Speed,
                                            @OldPosition,
                                            @Position,
                                            @LocalPath,
                                            @OriginalFileLocalPath,
                                            @TaskStatus,
                                            @TaskType,
                                            @StartTime,
                                            @EndTime,
                                            @RealTime,
                                            @IsFastUpload,
                                            @TransferId,
                                            @IsLocalFileDownload
                                            );", ConvertCloudTaskToTransferCompleteCloudTask(task), SyreBex.Service.SaveManager.Instance.TransferCompleteCloudTaskTrans);

                    InsertTransferTaskCompleteList(task);
                }
                else
                {
                    // Deletes the active row by task type and transfer id only.
                    SQLiteDBHelper.Instance.ExecuteUpdateAsync("DELETE FROM UploadTask WHERE TaskType = @TaskType AND TransferId = @TransferId", SyreBex.Service.SaveManager.Instance.UploadTaskTrans.DeleteSQLParameter((int)task.TaskType, task.TransferId));
                }

                PCCallPortalEventArgs pCCallPortalEventArgs = null;
                // Cloud disk uploads report the uploaded name and full path. For example,
                // RelativePath "/docs/" and FileName "a.txt" give the path "/docs/a.txt".
                if (task.TaskType == TaskType.CloudDiskUpload)
                {
                    // The file info comes from the upload view model, and its name and path are
                    // overwritten before it is serialized.
                    var fileInfo = (action as UploadViewModel).CloudDiskFileInfo;
                    fileInfo.name = task.FileName;
                    fileInfo.path = string.Format("{0}{1}", task.RelativePath, task.FileName);
                    if (fileInfo != null)
                    {
                        var completeCallSet = JsonConvert.SerializeObject(new List<CloudDiskFileInfo>() { fileInfo });
                        //门户内入口调用
                        pCCallPortalEventArgs = new PCCallPortalEventArgs(SyreBex.Common.Enum.ModuleType.All, "Upload", completeCallSet);
                    }
                }
                else if(task.TaskType == TaskType.DriveCloudDiskUpload)
                {
                    // Drive uploads report the file id as the name and the relative path, which is
                    // the parent folder id used for drive uploads, as the path.
                    var fileInfo = (action as UploadViewModel).CloudDiskFileInfo;
                    fileInfo.name = task.FileId;
                    fileInfo.path = task.RelativePath;
                    if (fileInfo != null)
                    {
                        var completeCallSet = JsonConvert.SerializeObject(new List<CloudDiskFileInfo>() { fileInfo });
                        //门户内入口调用
                        pCCallPortalEventArgs = new PCCallPortalEventArgs(SyreBex.Common.Enum.ModuleType.All, "DriveUpload", completeCallSet);
                    }
                }
                //门户内入口调用
                if (pCCallPortalEventArgs != null)
                {
                    // Only cloud disk and drive uploads notify the portal. Other upload types
                    // finish without a message.
                    Messenger.Instance().Notify("TransferCompletePCCallCommand", pCCallPortalEventArgs);
                }
            }
            catch (Exception ex)
            {
                SyreBex.Utils.Helpers.LogHelper.WriteErrorLog(ex.Message);
            }

        }

        /// <summary>
        /// 插入传输管理的已完成列表ViewModel
        /// </summary>
        /// <param name="transferTask"></param>
        private void InsertTransferTaskCompleteList<T>(T transferTask) where T : CloudTask
        {
            try
            {
                // A null task is ignored, so nothing is converted or inserted.
                if (transferTask == null)
                {
                    return;
                }

                var transferCompleteCloudTask = ConvertCloudTaskToTransferCompleteCloudTask(transferTask);

                // Before the completed tab exists, the item goes only to the front of the cache
                // and TotalCount is left alone. Afterwards it goes to the front of the list and
                // the total rises by one.
                if (this.TransferTaskCompleteListViewModel == null)
                {
                    var vm = new TransferTaskCompleteViewModel(transferCompleteCloudTask);
                    CloudTaskCacheSource<TransferTaskCompleteViewModel, TransferCompleteCloudTask>.Instance.Insert(0, vm);
                }
                else
                {
                    this.TransferTaskCompleteListViewModel.Insert(0, new TransferTaskCompleteViewModel(transferCompleteCloudTask));
                    this.TransferTaskCompleteListViewModel.TotalCount += 1;
                }
            }
            catch (System.Exception ex)
            {

                SyreBex.Utils.Helpers.LogHelper.WriteErrorLog(ex.Message);
            }
        }
        /// <summary>
        /// 传输管理列表切换时
        /// </summary>
        /// <param name="index"></param>
        private void ListViewIndexSelectChange(int index)
        {
            // Only index 2 does anything: it creates whichever completed list view models are
            // still null, so switching to that tab more than once never replaces existing lists.
            if (index == 2)
            {
                if (this.DownloadTaskCompleteListViewModel == null)
                {
                    this.DownloadTaskCompleteListViewModel = new DownloadTaskCompleteListViewModel();
                }
                if (this.UploadTaskCompleteListViewModel == null)
                {
                    this.UploadTaskCompleteListViewModel = new UploadTaskCompleteListViewModel();
                }
                if (this.TransferTaskCompleteListViewModel == null)
                {
                    this.TransferTaskCompleteListViewModel = new TransferTaskCompleteListViewModel();
                }
            }
        }

        /// <summary>
        /// 将CloudTask对象转化为TransferCompleteCloudTask
        /// </summary>
        /// <typeparam name="T">CloudTask或则下载和上传的实体</typeparam>
        /// <param name="cloudTask">CloudTask或则下载和上传的实体</param>
        /// <returns>TransferCompleteCloudTask</returns>
        public static TransferCompleteCloudTask ConvertCloudTaskToTransferCompleteCloudTask<T>(T cloudTask)
        {
            // Copies the value of each public property of the source's runtime type whose name and
            // type both match a property of TransferCompleteCloudTask. Properties with the same
            // name but a different type are skipped, and target properties with no match keep
            // their defaults. A null cloudTask throws at GetType.
            var transferCompleteCloudTask = new TransferCompleteCloudTask();
            var propsTarget = transferCompleteCloudTask.GetType().GetProperties();
            var propsSource = cloudTask.GetType().GetProperties();
            // If either type has no public properties, the new, empty object is returned as it is.
            if (propsTarget.Length <= 0 || propsSource.Length <= 0)
            {
                return transferCompleteCloudTask;
            }
            for (int i = 0; i < propsTarget.Length; i++)
            {
                for (int j = 0; j < propsSource.Length; j++)
                {
                    // Both the name and the type must match exactly, so for example a string
                    // LocalPath is copied to a string LocalPath, and nothing is converted.
                    if (propsTarget[i].Name == propsSource[j].Name && propsTarget[i].PropertyType == propsSource[j].PropertyType)
                    {
                        var propertyValue = propsSource[j].GetValue(cloudTask, null);
                        propsTarget[i].SetValue(transferCompleteCloudTask, propertyValue, null);
                    }
                }
            }
            return transferCompleteCloudTask;
        }
        #endregion
        #region 计时
        /// <summary>
        /// 同步下载计时
        /// </summary>
        /// <returns></returns>
        public long GetDownLoadSuccessedSize()
        {
            // Returns the current total without recomputing it; RefreshDownLoadSize and LoadCount
            // keep it up to date.
            return DownloadSuccessedSize;
        }
        /// <summary>
        /// 刷新计时器
        /// </summary>
        public long GetUploadSuccessedSize()
        {
            return UploadSuccessedSize;
        }
        #endregion
        #region 添加下载任务

        /// <summary>
        /// 点击下载按钮添加任务到下载列表
        /// </summary>
        /// <param name="transferTask">文件或者文件夹列表</param>
        public void AddDownloadTasks<T>(List<T> transferTask, TaskType taskType)
        {
            try
            {
                // An empty or null request shows an error only for gallery downloads; other task
                // types return silently.
                if (transferTask == null || transferTask.Count == 0)
                {
                    if (taskType == TaskType.GalleryDownload)
                    {
                        NotifyAddEmptyTasksError();
                    }
                    return;
                }

                // Called after the empty check, so StartDownloadTasks always gets at least one
                // item.
                StartDownloadTasks(transferTask);
            }
            catch (Exception ex)
            {
                SyreBex.Utils.Helpers.LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// 通知添加任务失败
        /// </summary>
        private void NotifyAddEmptyTasksError()
        {
            // The message depends on the network check: with a connection the missing download URL
            // is blamed, without one the network error text is shown with its trailing resource.
            if (SyreBex.Service.Static.DataTimingCheck.CheckNet())
            {
                ShowPortalTriggerTransferErrorAction?.Invoke(Application.Current.FindResource("Error_GetNoneDownloadUrl") as string);
            }
            else
            {
                ShowPortalTriggerTransferErrorAction?.Invoke((Application.Current.FindResource("Error_" + TaskException.Net.ToString()) as string) + "," + Application.Current.FindResource("Net_Failed_End"));

            }
        }


        /// <summary>
        /// These three lists are replaced at the start of each StartDownloadTasks or
        /// StartDriveDownloadTasks call and read by OperateDownloadList straight afterwards. They
        /// stay null until the first such call.
        /// </summary>
        private List<DownloadViewModel> downloadList;
        private List<DownloadTask> insertdownloadlist;
        private List<TransferCompleteCloudTask> insertcompletelist;

        /// <summary>
        /// 对下载任务和已完成任务数据进行操作
        /// </summary>
        /// <param name="dircount"></param>
        private void OperateDownloadList(int dircount = 0, long totalsize = 0)
        {
            // Rows for folders that were completed at once are written first, then the new
            // download rows. Neither insert is awaited.
            if (insertcompletelist.Count > 0)
            {

                SQLiteDBHelper.Instance.FastExecuteListAsync(@"INSERT INTO TransferCompleteCloudTask (
                                            FileName,
                                            RelativePath,
                                            AlbumId,
                                            FileId,
                                            UniqueId,
                                            TotalLength,
                                            Speed,
                                            OldPosition,
                                            Position,
                                            LocalPath,
                                            OriginalFileLocalPath,
                                            TaskStatus,
                                            TaskType,
                                            StartTime,
                                            EndTime,
                                            RealTime,
                                            IsFastUpload,
                                            TransferId,
                                            IsLocalFileDownload
                                            )
                                            VALUES (
                                            @FileName,
                                            @RelativePath,
                                            @AlbumId,
                                            @FileId,
                                            @UniqueId,
                                            @TotalLength,
                                            @Speed,
                                            @OldPosition,
                                            @Position,
                                            @LocalPath,
                                            @OriginalFileLocalPath,
                                            @TaskStatus,
                                            @TaskType,
                                            @StartTime,
                                            @EndTime,
                                            @RealTime,
                                            @IsFastUpload,
                                            @TransferId,
                                            @IsLocalFileDownload
                                            );", insertcompletelist, SyreBex.Service.SaveManager.Instance.TransferCompleteCloudTaskTrans);
            }

            if (insertdownloadlist.Count > 0)
            {

                SQLiteDBHelper.Instance.FastExecuteListAsync(@"INSERT INTO DownloadTask (
                                            FileName,              
                                            RelativePath,          
                                            AlbumId,              
                                            FileId,                
                                            UniqueId,              
                                            TotalLength,           
                                            Speed,                
                                            OldPosition,          
                                            Position,              
                                            LocalPath,             
                                            OriginalFileLocalPath, 
                                            TaskStatus,            
                                            TaskType,              
                                            StartTime,             
                                            EndTime,              
                                            RealTime,              
                                            IsFastUpload,          
                                            TransferId,           
                                            IsLocalFileDownload
                                            )
                                            VALUES (
                                            @FileName,              
                                            @RelativePath,          
                                            @AlbumId,              
                                            @FileId,                
                                            @UniqueId,              
                                            @TotalLength,           
                                            @Speed,                
                                            @OldPosition,          
                                            @Position,              
                                            @LocalPath,             
                                            @OriginalFileLocalPath, 
                                            @TaskStatus,            
                                            @TaskType,              
                                            @StartTime,             
                                            @EndTime,              
                                            @RealTime,              
                                            @IsFastUpload,          
                                            @TransferId,           
                                            @IsLocalFileDownload
                                            );", insertdownloadlist, SyreBex.Service.SaveManager.Instance.DownloadTaskTrans);
            }

            // The UI is updated and tasks are started only when at least one file task was built.
            // A request made only of folders just writes the completed rows.
            if (downloadList.Count > 0)
            {
                // Clears the visible list, selects the download tab and adds the batch to the
                // totals on the UI thread before any task starts.
                DispatcherHelper.RunSync(
                    new Action(() =>
                    {
                        if (DownloadTaskListViewModel != null)
                        {
                            DownloadTaskListViewModel.Tasks.Clear();
                        }
                        ListViewIndex = 1;
                        DownloadTaskListViewModel.TotalCount += downloadList.Count;
                        DownloadTaskListViewModel.TotalSize += totalsize;
                    }));

                foreach (var item in downloadList)
                {
                    item.StartToThreadPool();
                }
                // The tip reports the started file tasks and, separately, the number of folders
                // completed at once.
                ShowTipsAction?.Invoke(true, TaskType.Download, downloadList.Count, dircount);

            }
        }

        /// <summary>
        /// 数据一致，继续操作
        /// </summary>
        /// <param name="transferTask">文件或者文件夹列表</param>
        private void StartDownloadTasks<T>(List<T> transferTask)
        {
            // Fresh lists for each request, so OperateDownloadList sees only this request's items.
            downloadList = new List<DownloadViewModel>();
            insertdownloadlist = new List<DownloadTask>();
            insertcompletelist = new List<TransferCompleteCloudTask>();

            long totalsize = 0;

            int dircount = 0;
            // The list must be either gallery files or DownloadTask objects. Any other element
            // type makes the cast below null, and the resulting exception is caught and logged by
            // AddDownloadTasks.
            if (transferTask is List<GalleryFile>)
            {
                foreach (GalleryFile file in transferTask as List<GalleryFile>)
                {
                    DownloadTask downloadTask = new DownloadTask();
                    string transferId = Guid.NewGuid().ToString();

                    downloadTask.TaskType = TaskType.GalleryDownload;
                    downloadTask.TransferId = transferId;
                    // The name is the Gallery module name, a directory separator and the sanitized
                    // file name, so every gallery file is saved in that one folder.
                    downloadTask.FileName = $"{ModuleType.Gallery}{System.IO.Path.DirectorySeparatorChar}{ToFileNameSegment(file.FileName)}";
                    downloadTask.StartTime = DateTime.Now;
                    downloadTask.UniqueId = file.UniqueId;
                    downloadTask.AlbumId = file.AlbumId;
                    downloadTask.TotalLength = file.Size;
                    downloadTask.FileId = file.FileId;
                    // The gallery file's local path and whether it exists locally are stored on
                    // the task, passed on from the gallery file.
                    downloadTask.OriginalFileLocalPath = file.LocalPath;
                    downloadTask.IsLocalFileDownload = file.IsExistLocalFile;
                    totalsize += downloadTask.TotalLength;

                    // Gallery files use the gallery-specific view model, which is also given the
                    // source file.
                    var downloadViewModel = new GalleryDownloadViewModel(downloadTask, true, file);

                    insertdownloadlist.Add(downloadTask);

                    CloudTaskCacheSource<DownloadViewModel, DownloadTask>.Instance.Add(downloadViewModel);
                    downloadList.Add(downloadViewModel);
                }
            }
            else
            {
                foreach (DownloadTask file in transferTask as List<DownloadTask>)
                {
                    // Entries ending in a directory separator are folders. They are created on
                    // disk and recorded as completed, never queued. For example, "Docs\Sub\"
                    // creates the DownLoadFolder\Docs\Sub folder and counts as one folder.
                    if (file.FileName.EndsWith(Path.DirectorySeparatorChar + string.Empty))
                    {
                        dircount++;
                        string downloadpath = SyreBex.Utils.Helpers.FileHelper.PathTooLong(ShareData.UserPropertiesShow.DownLoadFolder
                        + Path.DirectorySeparatorChar + file.FileName, true);
                        // CreateDirectory also creates any missing parent folders, so nested
                        // folder entries may arrive in any order.
                        if (!Directory.Exists(downloadpath))
                        {
                            Directory.CreateDirectory(downloadpath);
                        }
                        file.LocalPath = downloadpath;
                        file.EndTime = DateTime.Now;
                        file.TaskStatus = SyreBex.Common.Enum.TaskStatus.Complete;
                        // Removes the trailing separator so the completed entry shows the folder
                        // name. For example, "Docs\Sub\" becomes "Docs\Sub".
                        file.FileName = file.FileName.Remove(file.FileName.LastIndexOf(Path.DirectorySeparatorChar));
                        insertcompletelist.Add(ConvertCloudTaskToTransferCompleteCloudTask(file));

                        // The folder also appears in the combined completed list right away,
                        // alongside its pending database insert.
                        InsertTransferTaskCompleteList(file);

                    }
                    else
                    {
                        // Ordinary files become queued downloads. Their sizes add to totalsize,
                        // and their rows are written by OperateDownloadList.
                        var downloadViewModel = new DownloadViewModel(file, true);

                        totalsize += file.TotalLength;

                        insertdownloadlist.Add(file);

                        CloudTaskCacheSource<DownloadViewModel, DownloadTask>.Instance.Add(downloadViewModel);
                        downloadList.Add(downloadViewModel);
                    }
                }
            }

            this.OperateDownloadList(dircount, totalsize);
        }
        #endregion

        #region 添加上传任务

        /// <summary>
        /// 上传相册图片
        /// </summary>
        /// <param name="albumId">相册ID</param>
        public void UploadGallery(string albumId)
        {
            // These public methods only raise their events. With no subscriber, the call does
            // nothing.
            UploadGalleryTasksAction?.Invoke(albumId);
        }

        /// <summary>
        /// 点击按钮选择图片后传过来
        /// </summary>
        public void SelectGalleryUploadFiles()
        {
            SelectGalleryUploadFilesAction?.Invoke();
        }

        public void UploadCloudDisk(int uploadtype, string serverpath)
        {
            if (UploadCloudDiskTasksAction != null)
            {
                UploadCloudDiskTasksAction.Invoke(uploadtype, serverpath);
            }
        }

        /// <summary>
        /// 目录下创建目标文件夹
        /// </summary>
        /// <param name="path">相对路径</param>
        /// <param name="directories">文件夹名称列表</param>
        public void CreateDirectory(string path, List<string> directories)
        {
            // Asks the server to create the named directories under path in one request, using the
            // current user's AT. A null response leaves everything unchanged.
            var results = SyreBex.Service.PCInterfaceFactory.Instance.HttpRequest<SyreBex.Service.NSPResponse>(SyreBex.Service.NSPRequestType.CreateDir,
                                    new SyreBex.Service.NSPCreateDicrectory(SyreBex.Global.ShareData.UserInfo.AT, directories, path), "Get");
            if (results != null)
            {
                // Any success is logged once. On the detail page, each created directory is sent
                // to the portal with its leaf name and full path. The fail list is examined only
                // when the success list is empty.
                if (results.successList != null && results.successList.Count > 0)
                {
                    BiLogManager.Instance.OperateLog(UpLogType.CREATE_DIR_SUCCESS);
                    if (ShareData.CurrentPageType == PageType.DetailPage)
                    {
                        var completeList = new List<CloudDiskFileInfo>();
                        foreach (var item in results.successList)
                        {
                            var lastName = DirToTaskCompleteList(item.name, path);
                            var fileInfo = new CloudDiskFileInfo()
                            {
                                name = lastName,
                                path = item.name,
                                type = "Directory",
                                timeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                            };
                            completeList.Add(fileInfo);
                        }
                        var completeCallSet = JsonConvert.SerializeObject(completeList);
                        //门户内入口调用
                        Messenger.Instance().Notify("TransferCompletePCCallCommand", new PCCallPortalEventArgs(ModuleType.All, "Upload", completeCallSet));
                    }
                }
                else if (results.failList != null && results.failList.Count > 0)
                {
                    foreach (var item in results.failList)
                    {
                        var lastName = DirToTaskCompleteList(item.name, path);
                    }
                }
            }
        }
        /// <summary>
        /// 新建文件夹时
        /// </summary>
        /// <param name="dirname"></param>
        private string DirToTaskCompleteList(string dirname, string relativepath)
        {
            // Takes the text after the last '/'. For example, "/a/b/new" gives "new", and a name
            // without '/' is returned whole, because LastIndexOf returns -1 and the substring
            // starts at 0.
            var lastName = dirname.Substring(dirname.LastIndexOf('/') + 1);

            UploadTask uploadTask = new UploadTask()
            {
                TransferId = Guid.NewGuid().ToString(),
                TaskType = TaskType.CloudDiskUpload,
                FileName = lastName,
                LocalPath = lastName + System.IO.Path.DirectorySeparatorChar,
                RelativePath = relativepath,
                StartTime = DateTime.Now,
                EndTime = DateTime.Now,
                TaskStatus = SyreBex.Common.Enum.TaskStatus.Complete
            };

            return lastName;
        }

        /// <summary>
        /// 转存任务到传输列表
        /// </summary>
        /// <param name="targetpath"></param>
        /// <param name="uploadFiles"></param>
        /// <param name="taskType"></param>
        /// <param name="iscomplete"></param>
        public void UploadTasks(string targetpath, string[] uploadFiles, TaskType taskType, bool iscomplete = true)
        {
            // Nothing is queued when the file array is empty or the target path is empty.
            List<UploadTask> tasks = new List<UploadTask>();

            if (uploadFiles == null || uploadFiles.Length == 0 || string.IsNullOrEmpty(targetpath))
            {
                return;
            }
            long totalsize = 0;

            foreach (var file in uploadFiles)
            {
                try
                {
                    //emptyfile
                    if (SyreBex.Utils.Helpers.FileHelper.GetFileLenght(file) == 0)
                    {
                        continue;
                    }
                    // The target path is stored both as the relative path and as the album id.
                    UploadTask uploadTask = new UploadTask()
                    {
                        TransferId = Guid.NewGuid().ToString(),
                        TaskType = taskType,
                        FileName = Path.GetFileName(file),
                        TotalLength = new FileInfo(file).Length,
                        StartTime = DateTime.Now,
                        LocalPath = file,
                        RelativePath = targetpath,
                        AlbumId = targetpath
                    };

                    // Each readable file gets a view model in the shared cache right away. Files
                    // that fail are recorded in _cloudErrorFile by exception type.
                    var uploadViewModel = new UploadViewModel(uploadTask);
                    tasks.Add(uploadTask);
                    totalsize += uploadTask.TotalLength;
                    CloudTaskCacheSource<UploadViewModel, UploadTask>.Instance.Add(uploadViewModel);
                }
                catch (FileNotFoundException fileex)
                {
                    SyreBex.Utils.Helpers.LogHelper.WriteErrorLog(fileex.Message);
                    _cloudErrorFile.TryAdd(file, TaskException.FileNotFoundError);
                }
                catch (PathTooLongException longex)
                {
                    SyreBex.Utils.Helpers.LogHelper.WriteErrorLog(longex.Message);
                    _cloudErrorFile.TryAdd(file, TaskException.PathError);
                }
                catch (Exception ex)
                {
                    SyreBex.Utils.Helpers.LogHelper.WriteErrorLog(ex.Message);
                    _cloudErrorFile.TryAdd(file, TaskException.ArgError);
                }
            }

            // If every file was empty or failed, the totals and the database are left untouched.
            if (tasks.Count == 0)
            {
                return;
            }

            // The totals grow by this batch only. For example, two files of 5 and 7 bytes add 2 to
            // TotalCount and 12 to TotalSize.
            this.UploadTaskListViewModel.TotalCount += tasks.Count;

            this.UploadTaskListViewModel.TotalSize += totalsize;

            SQLiteDBHelper.Instance.FastExecuteListAsync(@"INSERT INTO UploadTask (
                                            FileName,
                                            RelativePath,
                                            AlbumId,
                                            FileId,
                                            UniqueId,
                                            TotalLength,
                                            Speed,
                                            OldPosition,
                                            Position,
                                            LocalPath,
                                            OriginalFileLocalPath,
                                            TaskStatus,
                                            TaskType,
                                            StartTime,
                                            EndTime,
                                            RealTime,
                                            IsFastUpload,
                                            TransferId,
                                            IsLocalFileDownload
                                            )
                                            VALUES (
                                               @FileName,
                                            @RelativePath,
                                            @AlbumId,
                                            @FileId,
                                            @UniqueId,
                                            @TotalLength,
                                            @Speed,
                                            @OldPosition,
                                            @Position,
                                            @LocalPath,
                                            @OriginalFileLocalPath,
                                            @TaskStatus,
                                            @TaskType,
                                            @StartTime,
                                            @EndTime,
                                            @RealTime,
                                            @IsFastUpload,
                                            @TransferId,
                                            @IsLocalFileDownload
                                            );", tasks, SyreBex.Service.SaveManager.Instance.UploadTaskTrans);

            // A false iscomplete persists and caches the tasks but leaves starting them to a later
            // call.
            if (iscomplete)
            {
                DispatcherHelper.RunSync(
                 new Action(() =>
                 {
                     if (this.UploadTaskListViewModel != null)
                     {
                         // Starts every waiting upload without awaiting it, then clears the
                         // visible collection, which the cache feeds.
                         this.UploadTaskListViewModel.StartAllWaitingAsync();
                         this.UploadTaskListViewModel.Tasks.Clear();
                     }
                 }));
            }

        }

        /// <summary>
        /// 添加缓存上传校验文件FileName索引
        /// </summary>
        private void AddFileLockTask(string targetPath)
        {
            // Keeps a use count per target path: the first call stores 1 and each later call adds
            // one. An empty path is ignored.
            if (string.IsNullOrEmpty(targetPath))
            {
                return;
            }
            if (ShareData.CloudDiskTaskFileLock.ContainsKey(targetPath))
            {
                ShareData.CloudDiskTaskFileLock[targetPath] = ShareData.CloudDiskTaskFileLock[targetPath] + 1;
            }
            else
            {
                ShareData.CloudDiskTaskFileLock.Add(targetPath, 1);
            }
        }
        #endregion

        #region 相册详情页面拖拽上传
        public void GetSelectAlbumId(string albumId)
        {
            PortalSelectAlbumId = albumId;
            // The three listed album ids clear the selection to empty; any other id is kept as it
            // was assigned.
            if ("default-album-virtual-favorite".Equals(albumId) || "default-album-3".Equals(albumId) || "default-album-all-photos".Equals(albumId))
            {
                PortalSelectAlbumId = string.Empty;
            }
        }

        public void PCDragUpload()
        {
            IsDragFiles = true;
        }
        public void GalleryPicDetail(bool isGalleryPicDetail)
        {
            IsGalleryPicDetail = isGalleryPicDetail;
        }
        #endregion

        public void ShowPortalTriggerTransferError(string error)
        {
            ShowPortalTriggerTransferErrorAction?.Invoke(error);
        }
        #region 服务端下载

        /// <summary>
        /// 校验Album是否存在正在下载的相册
        /// </summary>
        /// <param name="uniqueId"></param>
        /// <returns></returns>
        public bool ExsitLoadingTask(string uniqueId)
        {
            // Checks only the visible download collection. Tasks that sit only in the cache after
            // a Clear are not found.
            if (this.DownloadTaskListViewModel.Tasks.Count(x => x.Task.UniqueId == uniqueId) > 0)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region gallery数据迁移
        public void CheckDataMigratingState()
        {
            // Runs on the thread pool. The flag check is repeated inside lock(this), and
            // HasDoDataMigrating is set first, so only one run proceeds per migration.
            Task.Run(() =>
            {
                if (ShareData.UserInfo.DoPreDataMigrating && !ShareData.UserInfo.HasDoDataMigrating)
                {
                    lock (this)
                    {
                        try
                        {
                            if (ShareData.UserInfo.DoPreDataMigrating && !ShareData.UserInfo.HasDoDataMigrating)
                            {
                                ShareData.UserInfo.HasDoDataMigrating = true;
                                // Uploads are paused before being snapshotted and deleted, so no
                                // transfer is in progress while the migration waits.
                                this.UploadTaskListViewModel.PauseAll(false);
                                var uploadTasks = new List<UploadTask>();
                                long size = 0;

                                // Each cached upload is copied into a new UploadTask with the same
                                // transfer id and a fresh start time. Only a Complete status is
                                // carried over; every other task gets the default status.
                                foreach (UploadViewModel item in CloudTaskCacheSource<UploadViewModel, UploadTask>.Instance)
                                {
                                    UploadTask uploadTask = new UploadTask()
                                    {
                                        TransferId = item.Task.TransferId,
                                        TaskType = item.Task.TaskType,
                                        FileName = item.Task.FileName,
                                        TotalLength = item.Task.TotalLength,
                                        StartTime = DateTime.Now,
                                        LocalPath = item.Task.LocalPath,
                                        RelativePath = item.Task.RelativePath,
                                        AlbumId = item.Task.AlbumId
                                    };
                                    if (item.Task.TaskStatus == SyreBex.Common.Enum.TaskStatus.Complete)
                                    {
                                        uploadTask.TaskStatus = SyreBex.Common.Enum.TaskStatus.Complete;
                                    }
                                    size = size + item.Task.TotalLength;
                                    uploadTasks.Add(uploadTask);
                                }
                                // All current uploads are removed without confirmation, and the
                                // copies above are used to rebuild the list afterwards.
                                this.UploadTaskListViewModel.DeleteAllWithoutConfirm();
                                // Polls the server every 60 seconds on this pool thread, holding
                                // the lock, until IsCompleteDataMigrating returns true.
                                while (!IsCompleteDataMigrating())
                                {
                                    Thread.Sleep(60000);
                                }
                                foreach (var uploadTask in uploadTasks)
                                {
                                    var uploadViewModel = new UploadViewModel(uploadTask);
                                    CloudTaskCacheSource<UploadViewModel, UploadTask>.Instance.Add(uploadViewModel);
                                }
                                // With nothing to restore, the flags are reset and the method
                                // returns without writing or starting anything.
                                if (uploadTasks.Count == 0)
                                {
                                    ShareData.UserInfo.DoPreDataMigrating = false;
                                    ShareData.UserInfo.HasDoDataMigrating = false;//数据迁移结束
                                    return;
                                }

                                // Re-adds the restored batch to the totals, as UploadTasks does
                                // for new files.
                                this.UploadTaskListViewModel.TotalCount += uploadTasks.Count;
                                this.UploadTaskListViewModel.TotalSize += size;

                                // Writes the copied rows back to UploadTask without awaiting,
                                // under the same transfer ids as before.
                                SQLiteDBHelper.Instance.FastExecuteListAsync(@"INSERT INTO UploadTask (
                                                        FileName,
                                                        RelativePath,
                                                        AlbumId,
                                                        FileId,
                                                        UniqueId,
                                                        TotalLength,
                                                        Speed,
                                                        OldPosition,
                                                        Position,
                                                        LocalPath,
                                                        OriginalFileLocalPath,
                                                        TaskStatus,
                                                        TaskType,
                                                        StartTime,
                                                        EndTime,
                                                        RealTime,
                                                        IsFastUpload,
                                                        TransferId,
                                                        IsLocalFileDownload
                                                        )
                                                        VALUES (
                                                           @FileName,
                                                        @RelativePath,
                                                        @AlbumId,
                                                        @FileId,
                                                        @UniqueId,
                                                        @TotalLength,
                                                        @Speed,
                                                        @OldPosition,
                                                        @Position,
                                                        @LocalPath,
                                                        @OriginalFileLocalPath,
                                                        @TaskStatus,
                                                        @TaskType,
                                                        @StartTime,
                                                        @EndTime,
                                                        @RealTime,
                                                        @IsFastUpload,
                                                        @TransferId,
                                                        @IsLocalFileDownload
                                                        );", uploadTasks, SyreBex.Service.SaveManager.Instance.UploadTaskTrans);

                                DispatcherHelper.RunSync(
                                    new Action(() =>
                                    {
                                        if (this.UploadTaskListViewModel != null)
                                        {
                                            this.UploadTaskListViewModel.StartAllWaitingAsync();
                                            this.UploadTaskListViewModel.Tasks.Clear();
                                        }

                                        // Setting the visibility to false and then true makes it
                                        // change twice, so a binding that reacts only to changes
                                        // shows the manager again even if it was already visible.
                                        // When the manager is not in place, the popup is raised
                                        // instead.
                                        if (UploadingManagerInScreen)
                                        {
                                            UploadTaskListViewModel.UploadingManagerVisibility = false;
                                            UploadTaskListViewModel.UploadingManagerVisibility = true;
                                        }
                                        else
                                        {
                                            PopUpPrimaryVisibility = true;
                                        }
                                    }));
                                // Restarts the restored uploads and then clears both flags, ending
                                // the migration.
                                UploadTaskListViewModel.StartAll(false);//数据迁移结束auto
                                ShareData.UserInfo.DoPreDataMigrating = false;
                                ShareData.UserInfo.HasDoDataMigrating = false;//数据迁移结束
                            }
                        }
                        catch (Exception ex)
                        {
                            SyreBex.Utils.Helpers.LogHelper.WriteErrorLog(ex.Message);
                            // On any failure both flags are cleared, so a later call can start the
                            // migration again.
                            ShareData.UserInfo.DoPreDataMigrating = false;
                            ShareData.UserInfo.HasDoDataMigrating = false;//数据迁移结束
                        }
                    }
                }
            });
        }

        private bool IsCompleteDataMigrating()
        {
            // Migration counts as complete only when the server's dataVersion equals the literal
            // "V2.0". A null response or any other value returns false and keeps the caller
            // polling.
            DataMigratingModel data = PCInterfaceFactory.Instance.HttpRequest<DataMigratingModel>(DriveRequestType.DataMigrating, null, "Get");
            if (data != null && data.dataVersion != null && data.dataVersion == "V2.0")
            {
                LogHelper.WriteTraceLog("IsCompleteDataMigrating");
                return true;
            }
            return false;
        }

        /// <summary>
        /// 校验Album是否存在已完成的相册
        /// </summary>
        /// <param name="uniqueId"></param>
        /// <returns></returns>
        public string ExsitCompleteTask(string uniqueId)
        {
            // Returns the local path of the first completed task with this unique id, or an empty
            // string when there is none. The combined completed list must already exist.
            var task = this.TransferTaskCompleteListViewModel.Tasks.Where(x => x.Task.UniqueId == uniqueId).ToList();
            if (task != null && task.Count > 0)
            {
                return task[0].Task.LocalPath;
            }
            return string.Empty;
        }
        #endregion

        #region 从通用库返回的三端duang下载进度
        /// <summary>
        /// 刷新跳过的文件大小
        /// </summary>
        /// <param name="size"></param>
        /// <param name="isTaskEmpty"></param>
        public void RefreshDownLoadSize(long size, bool isTaskEmpty = false)
        {
            // isTaskEmpty resets the downloaded total to zero whatever size is passed.
            if (isTaskEmpty)
            {
                DownloadSuccessedSize = 0;
                return;
            }
            // Adds size and clamps a negative result to zero. For example, 100 plus -150 gives 0,
            // and 100 plus 50 gives 150.
            DownloadSuccessedSize = DownloadSuccessedSize + size < 0 ? 0 : DownloadSuccessedSize + size;
        }

        /// <summary>
        /// 刷新上传文件大小
        /// </summary>
        /// <param name="size"></param>
        public void RefreshUploadSize(long size)
        {
            // Replaces the uploaded total instead of adding to it, so the caller must pass the
            // full running value.
            UploadSuccessedSize = size;
        }
        #endregion

        #region 驱动云盘
        public void CloudDiskDragDrop(string serverpath)
        {
            // These drive and drag-drop entry points only raise their events; with no subscriber
            // they do nothing.
            if (DragDropUploadCloudDiskTasksAction != null)
            {
                DragDropUploadCloudDiskTasksAction.Invoke(serverpath);
            }
        }
        public void UploadCloudDrive(int uploadType, string parentFolderId)
        {
            if (UploadCloudDriveTasksAction != null)
            {
                UploadCloudDriveTasksAction.Invoke(uploadType, parentFolderId);
            }
        }
        public void DragDropUploadCloudDrive(string uploadserverpath)
        {
            if (DragDropUploadDriveTasksAction != null)
            {
                DragDropUploadDriveTasksAction.Invoke(uploadserverpath);
            }
        }

        public void UploadDriveTasks(string parentFolderId, string[] uploadFiles, TaskType taskType, bool iscomplete = true)
        {
            List<UploadTask> tasks = new List<UploadTask>();

            // Mirrors UploadTasks, except that the parent folder id becomes the relative path and
            // no album id is set.
            if (uploadFiles == null || uploadFiles.Length == 0 || string.IsNullOrEmpty(parentFolderId))
            {
                return;
            }
            long totalsize = 0;

            foreach (var file in uploadFiles)
            {
                try
                {
                    //emptyfile
                    if (SyreBex.Utils.Helpers.FileHelper.GetFileLenght(file) == 0)
                    {
                        continue;
                    }
                    UploadTask uploadTask = new UploadTask()
                    {
                        TransferId = Guid.NewGuid().ToString(),
                        TaskType = taskType,
                        FileName = Path.GetFileName(file),
                        TotalLength = new FileInfo(file).Length,
                        StartTime = DateTime.Now,
                        LocalPath = file,
                        RelativePath = parentFolderId,
                    };

                    var uploadViewModel = new UploadViewModel(uploadTask);
                    tasks.Add(uploadTask);
                    totalsize += uploadTask.TotalLength;
                    CloudTaskCacheSource<UploadViewModel, UploadTask>.Instance.Add(uploadViewModel);
                }
                catch (FileNotFoundException fileex)
                {
                    SyreBex.Utils.Helpers.LogHelper.WriteErrorLog(fileex.Message);
                    _cloudErrorFile.TryAdd(file, TaskException.FileNotFoundError);
                }
                catch (PathTooLongException longex)
                {
                    SyreBex.Utils.Helpers.LogHelper.WriteErrorLog(longex.Message);
                    _cloudErrorFile.TryAdd(file, TaskException.PathError);
                }
                catch (Exception ex)
                {
                    SyreBex.Utils.Helpers.LogHelper.WriteErrorLog(ex.Message);
                    _cloudErrorFile.TryAdd(file, TaskException.ArgError);
                }
            }

            if (tasks.Count == 0)
            {
                return;
            }

            this.UploadTaskListViewModel.TotalCount += tasks.Count;

            this.UploadTaskListViewModel.TotalSize += totalsize;

            // Logs how many drive files were queued, after the totals are updated and before the
            // rows are written.
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.UpLoadDiskFileCountEvent, OperateType.Click,
                new Dictionary<string, object>() { { "num", tasks.Count } });

            SQLiteDBHelper.Instance.FastExecuteListAsync(@"INSERT INTO UploadTask (
                                            FileName,
                                            RelativePath,
                                            AlbumId,
                                            FileId,
                                            UniqueId,
                                            TotalLength,
                                            Speed,
                                            OldPosition,
                                            Position,
                                            LocalPath,
                                            OriginalFileLocalPath,
                                            TaskStatus,
                                            TaskType,
                                            StartTime,
                                            EndTime,
                                            RealTime,
                                            IsFastUpload,
                                            TransferId,
                                            IsLocalFileDownload
                                            )
                                            VALUES (
                                               @FileName,
                                            @RelativePath,
                                            @AlbumId,
                                            @FileId,
                                            @UniqueId,
                                            @TotalLength,
                                            @Speed,
                                            @OldPosition,
                                            @Position,
                                            @LocalPath,
                                            @OriginalFileLocalPath,
                                            @TaskStatus,
                                            @TaskType,
                                            @StartTime,
                                            @EndTime,
                                            @RealTime,
                                            @IsFastUpload,
                                            @TransferId,
                                            @IsLocalFileDownload
                                            );", tasks, SyreBex.Service.SaveManager.Instance.UploadTaskTrans);

            // As in UploadTasks, a false iscomplete leaves the tasks queued and cached but not
            // started.
            if (iscomplete)
            {
                DispatcherHelper.RunSync(
                 new Action(() =>
                 {
                     if (this.UploadTaskListViewModel != null)
                     {
                         this.UploadTaskListViewModel.StartAllWaitingAsync();
                         this.UploadTaskListViewModel.Tasks.Clear();
                     }
                 }));
            }
        }

        public string DriveCreateDirectory(string name, string folderId)
        {
            //创建文件夹
            //驱动云盘新建文件夹
            string directoryId = "";
            // The folder is created by giving the folder MIME type and the parent folder id. The
            // method returns the new folder's id, or an empty string when creation fails.
            var requestBody = new DriveCreateMetaDataRequest
            {
                description = "createFolder",
                fileName = name,
                mimeType = "application/vnd.galvorio-apps.folder",
                parentFolder = new string[] { folderId },
            };

            // result starts at 403 so the loop runs at least once. flag ends the loop after any
            // outcome that does not ask for a retry.
            bool flag = true;
            int result = 403;
            string errorData = null;
            // The loop repeats only while the last response was 403 and flag is still true. The
            // non-short-circuit & evaluates both sides, which gives the same result for these two
            // bools.
            while (result == 403 & flag)
            {
                string responseData = new SyreBex.Service.DriveCreateCompleteHttp(SyreBex.Service.InterfaceDescription.SyncServerUrl + "/drive/v1/files")
                            .GetCreateCompleteResponse(DriveRequestType.CreateFolder, JsonConvert.SerializeObject(requestBody), out result, out errorData);

                LogHelper.WriteNetLog("[DriveCreateComplete]:" + "RequestBody:" + JsonConvert.SerializeObject(requestBody) + "ResponseData:" + result + responseData);

                // A 200 response with an id returns at once. A 200 response without an id falls
                // through, clears flag and ends with an empty id.
                if (result == 200)
                {
                    var obj = JsonConvert.DeserializeObject<DriveCreateDirResponse>(responseData);
                    if (obj != null)
                    {
                        if (obj.id != null)
                        {
                            directoryId = obj.id;
                            // On the detail page, the new folder is sent to the portal with its id
                            // as the name and the parent folder id as the path.
                            if (ShareData.CurrentPageType == PageType.DetailPage)
                            {
                                var completeList = new List<CloudDiskFileInfo>();
                                var fileInfo = new CloudDiskFileInfo()
                                {
                                    name = obj.id,
                                    path = folderId,
                                    type = "Directory",
                                    timeStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                                };
                                completeList.Add(fileInfo);

                                var completeCallSet = JsonConvert.SerializeObject(completeList);
                                //门户内入口调用
                                Messenger.Instance().Notify("TransferCompletePCCallCommand", new PCCallPortalEventArgs(ModuleType.All, "DriveUpload", completeCallSet));
                            }
                            return directoryId;
                        }
                    }
                }
                else if (result == 403)
                {
                    var errorObj = JsonConvert.DeserializeObject<DriveCreateErrorReponse>(errorData);
                    if (errorObj != null && errorObj.error != null && errorObj.error.errorDetail != null && errorObj.error.errorDetail.Count > 0)
                    {
                        // A same-name error renames the request and repeats it, since result is
                        // still 403 and flag is untouched. This continues for as long as the
                        // server rejects the name for that reason.
                        if (errorObj.error.errorDetail[0].reason != null && errorObj.error.errorDetail[0].reason.Contains("SAME_FILENAME_NOT_ALLOWED"))
                        {
                            LogHelper.WriteErrorLog("SAME_FILENAME_NOT_ALLOWED");
                            BiLogManager.Instance.OperateLog(UpLogType.CREATE_DIR_FAILED, new Dictionary<string, object> { { "Create Directory！", "SAME_FILENAME_NOT_ALLOWED" } });
                            requestBody.fileName = FileHelper.RenameFileName(requestBody.fileName);
                            continue;
                        }
                        else if (errorObj != null && errorObj.error != null && errorObj.error.errorDetail != null && errorObj.error.errorDetail.Count > 0
                            && errorObj.error.errorDetail[0].reason != null && errorObj.error.errorDetail[0].reason.Contains("DATA_MIGRATING"))
                        {
                            LogHelper.WriteErrorLog("DATA_MIGRATING");
                            BiLogManager.Instance.OperateLog(UpLogType.CREATE_DIR_FAILED, new Dictionary<string, object> { { "Upload Failed,The Reason is:", "DATA_MIGRATING" } });
                            ShareData.UserInfo.DoPreDataMigrating = true;
                            AppManager.Instance.App?.OpenDataMigratingWindow();
                        }
                    }
                }
                // Every path that did not continue or return ends the loop here.
                flag = false;
            }
            return directoryId;
        }

        /// <summary>
        /// 驱动云盘文件下载
        /// </summary>
        public async void DriveDownloadFilesAsync<T>(T data)
        {
            // The data must be a List<DriveFile>; otherwise the cast gives null, the walk adds
            // nothing and AddDriveDownloadTasks returns. The folder walk runs on the thread pool
            // because it makes blocking HTTP calls; the waiting window is closed afterwards and
            // the collected tasks are queued.
            List<DriveFile> driveFilesAndFolders = data as List<DriveFile>;
            List<DownloadTask> downloadTasks = new List<DownloadTask>();
            await Task.Run(() =>
            {
                this.GetAllDriveDownloadFiles(driveFilesAndFolders, downloadTasks);
            });
            AppManager.Instance.App.CloseWaitingWindow();
            AddDriveDownloadTasks(downloadTasks, TaskType.DriveCloudDiskDownload);
        }

        /// <summary>
        /// 点击下载按钮添加任务到下载列表
        /// </summary>
        /// <param name="downloadTasks">文件或者文件夹列表</param>
        private void AddDriveDownloadTasks(List<DownloadTask> downloadTasks, TaskType taskType)
        {
            try
            {
                // An empty result queues nothing and shows no message. The waiting window has
                // already been closed by the caller.
                if (downloadTasks == null || downloadTasks.Count == 0)
                {
                    return;
                }

                StartDriveDownloadTasks(downloadTasks);
            }
            catch (Exception ex)
            {
                SyreBex.Utils.Helpers.LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// 数据一致，继续操作
        /// </summary>
        /// <param name="downloadTasks">文件列表</param>
        private void StartDriveDownloadTasks(List<DownloadTask> downloadTasks)
        {
            // Only files arrive here, because folders were expanded during the walk. dircount
            // therefore stays 0, and insertcompletelist stays empty, so OperateDownloadList writes
            // no completed rows.
            downloadList = new List<DownloadViewModel>();
            insertdownloadlist = new List<DownloadTask>();
            insertcompletelist = new List<TransferCompleteCloudTask>();

            long totalsize = 0;

            int dircount = 0;

            foreach (DownloadTask file in downloadTasks)
            {
                DownloadViewModel downloadViewModel = new DownloadViewModel(file, true);

                totalsize += file.TotalLength;

                insertdownloadlist.Add(file);

                CloudTaskCacheSource<DownloadViewModel, DownloadTask>.Instance.Add(downloadViewModel);
                downloadList.Add(downloadViewModel);
            }
            this.OperateDownloadList(dircount, totalsize);
        }

        private void GetAllDriveDownloadFiles(List<DriveFile> driveFilesAndFolders, List<DownloadTask> downloadTasks)
        {
            // Top-level items go under a fixed root prefix ending in a backslash. Folders are
            // expanded recursively and files are added directly.
            if (driveFilesAndFolders != null && driveFilesAndFolders.Count > 0)
            {
                string rootPath = "Galvorio Drive\\";
                foreach (DriveFile driveFileOrFolder in driveFilesAndFolders)
                {
                    if (string.Equals(driveFileOrFolder.mimeType, "application/vnd.galvorio-apps.folder"))
                    {
                        //文件夹
                        GetAllDriveDownload(driveFileOrFolder, downloadTasks, rootPath);
                    }
                    else
                    {
                        //文件
                        AddDriveDownloadFile(driveFileOrFolder, downloadTasks, rootPath);
                    }
                }
            }
        }
        /// <summary>
        /// 点击下载相关子文件
        /// </summary>
        private void GetAllDriveDownload(DriveFile downloadFolder, List<DownloadTask> downloadTasks, string rootPath)
        {
            // Lists the children of one folder, excluding recycled items, and follows nextCursor
            // from page to page, appending each non-empty page to the running list.
            string getDownloadUrl = "/drive/v1/files";
            getDownloadUrl += string.Format("?queryParam=recycled=false%20and%20'{0}'%20in%20parentFolder", downloadFolder.id);
            DriveCloudDiskModel filelist = PCInterfaceFactory.Instance.HttpRequest<DriveCloudDiskModel>(DriveRequestType.GetFileList, null, "Get", null, null, getDownloadUrl);
            List<DriveFile> filesAndfolders = new List<DriveFile>();
            if (filelist != null && filelist.files != null && filelist.files.Count() > 0)
            {
                var list = filelist.files.ToList();
                filesAndfolders = list;
                // Paging stops when a response is null or has no cursor. A page with no files adds
                // nothing but does not stop paging while a cursor is present. If the first page is
                // empty, no further pages are requested.
                while (filelist != null && filelist.nextCursor != null)
                {
                    var url = getDownloadUrl;
                    url += "&cursor=" + filelist.nextCursor;
                    filelist = null;
                    filelist = PCInterfaceFactory.Instance.HttpRequest<DriveCloudDiskModel>(DriveRequestType.GetFileList, null, "Get", null, null, url);
                    if (filelist != null && filelist.files != null && filelist.files.Count() > 0)
                    {
                        filesAndfolders = list.Concat(filelist.files.ToList()).ToList();
                        list = filesAndfolders;
                    }
                }
            }
            // Each nested folder adds its sanitized name and a backslash. For example, a file
            // x.txt under folder A inside B is saved as "Galvorio Drive\B\A\x.txt".
            rootPath = rootPath + ToFileNameSegment(downloadFolder.fileName) + @"\";
            // Each subfolder recurses with the longer prefix, so the recursion is as deep as the
            // folder tree.
            foreach (var fileOrFolder in filesAndfolders)
            {
                if (string.Equals(fileOrFolder.mimeType, "application/vnd.galvorio-apps.folder"))
                {
                    GetAllDriveDownload(fileOrFolder, downloadTasks, rootPath);
                }
                else
                {
                    AddDriveDownloadFile(fileOrFolder, downloadTasks, rootPath);
                }
            }
        }

        private void AddDriveDownloadFile(DriveFile downloadFile, List<DownloadTask> downloadTasks, string rootPath)
        {
            string getDownloadUrl = "/drive/v1/files";
            // Requests the id, name, size and md5 of one file. A null response skips the file
            // silently, so it does not appear among the queued downloads.
            getDownloadUrl += string.Format("/{0}?fields=id,fileName,size,md5", downloadFile.id);
            DriveDownloadFileinfo file = PCInterfaceFactory.Instance.HttpRequest<DriveDownloadFileinfo>(DriveRequestType.GetDownloadFile, null, "Get", null, null, getDownloadUrl);
            if (file != null)
            {
                DownloadTask downloadTask = new DownloadTask();
                downloadTask.TaskType = TaskType.DriveCloudDiskDownload;
                downloadTask.TransferId = Guid.NewGuid().ToString();
                // The name is the accumulated folder prefix plus the sanitized file name, and the
                // md5 is stored as the task's UniqueId.
                downloadTask.FileName = rootPath + ToFileNameSegment(file.fileName);
                downloadTask.StartTime = DateTime.Now;
                downloadTask.TotalLength = file.size;
                downloadTask.FileId = file.id;
                downloadTask.UniqueId = file.md5;
                downloadTasks.Add(downloadTask);
            }
        }

        /// <summary>
        /// 将远端名称转换为单级本地文件名
        /// </summary>
        private static string ToFileNameSegment(string name)
        {
            // A null or empty name is returned unchanged, so callers joining it into a path get an
            // empty segment.
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }
            // Every character that is invalid in a file name, which on Windows includes '/', '\\',
            // ':', '*', '?', '"', '<', '>' and '|', is replaced with '_'. For example, "a/b:c"
            // becomes "a_b_c", so a remote name can never add directory levels.
            var invalidChars = Path.GetInvalidFileNameChars();
            var chars = name.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (Array.IndexOf(invalidChars, chars[i]) >= 0)
                {
                    chars[i] = '_';
                }
            }
            var segment = new string(chars);
            // A name made only of dots and spaces, such as "..", would point to a parent directory
            // once joined into a path. Such names have their dots replaced, so ".." becomes "__"
            // and " . " becomes " _ ".
            if (segment.Trim().Trim('.').Length == 0)
            {
                segment = segment.Replace('.', '_');
            }
            return segment;
        }

        #endregion
    }
}
