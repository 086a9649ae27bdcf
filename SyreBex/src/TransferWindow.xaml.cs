/*
 * Code-behind for the transfer window. It connects a TransferWindowViewModel to the file pickers,
 * drag-and-drop handling and portal download requests that create upload and download tasks. The
 * constructor subscribes the window's handlers to view-model actions and Messenger messages. Each
 * upload path works the same way: it checks free space, collects local files into a map from
 * server folder to local paths, and then hands the batches to the view model, usually on a worker
 * thread, with a completion callback that reports errors on the UI thread. A once-a-second timer
 * recomputes progress percentages and the shared ShareData transfer flags that drive the tray and
 * main-window indicators.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;
using SyreBex.Common.Enum;
using SyreBex.Common.EventParameter;
using SyreBex.Common.Mvvm;
using SyreBex.Common.VirtualizingCollection;
using SyreBex.Controls;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Model.ServiceModel;
using SyreBex.Model.SqlTable.Main;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Utils.Helpers;
using SyreBex.ViewModel;
using Application = System.Windows.Application;
using DataGrid = System.Windows.Controls.DataGrid;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MessageBox = System.Windows.MessageBox;
using ModuleType = SyreBex.Common.Enum.ModuleType;
using TaskStatus = SyreBex.Common.Enum.TaskStatus;
using FileInfo = System.IO.FileInfo;
using Timer = System.Threading.Timer;

namespace SyreBex
{
    /// <summary>
    /// TransferWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TransferWindow : SyreBex.Controls.CommonWindow
    {
        /// <summary>
        /// 传输窗口绑定的ViewModel
        /// </summary>
        public TransferWindowViewModel _viewModel;
        /// <summary>
        /// 用于每秒定时器
        /// </summary>
        private Timer LogTimer = null;
        /// <summary>
        /// Counts entries that threw while a dropped or chosen folder was being walked on a worker
        /// thread. Each completion callback reads it on the UI thread, shows the singular message
        /// for 1 or the plural message for 2 or more, and then resets it to zero, so the count
        /// covers only one upload batch.
        /// </summary>
        private int ErrorCount = 0;
        /// <summary>
        /// Picture dialog kept as a field so that the selected FileNames are still readable after
        /// SelectUploadPicture's await returns; _viewModel_UploadGalleryTasksActionAsync reads
        /// dlg.FileNames and depends on SelectUploadPicture having assigned it first.
        /// </summary>
        private System.Windows.Forms.OpenFileDialog dlg;

        /// <summary>
        /// 转移窗口选中的完成任务集合
        /// </summary>
        public List<TransferTaskCompleteViewModel> SelectedCompletedTasks = null;

        /// <summary>
        /// TransferWindow 构造函数
        /// </summary>
        public TransferWindow()
        {
            // The virtualization manager is process-wide, so its hooks are installed only by the
            // first window to get here. Later instances skip this block and rely on the dispatcher
            // and timer installed then.
            if (! VirtualizationManager.IsInitialized)
            {
                // Work that the virtualizing collections queue for the UI is run synchronously on
                // the application dispatcher, so the calling thread blocks until the UI thread has
                // executed it.
                VirtualizationManager.Instance.UiThreadExcecuteAction = a => Application.Current.Dispatcher.Invoke(a);
                // A 10 ms Background-priority timer pumps the manager's queued actions on this
                // window's dispatcher, so queued virtualization work runs only when
                // higher-priority UI work is idle.
                var tmr = new DispatcherTimer(TimeSpan.FromMilliseconds(10), DispatcherPriority.Background, (a, d) =>
                {
                    VirtualizationManager.Instance.ProcessActions();
                }, this.Dispatcher);
                tmr.Start();
            }

            // Must run before any named element such as dgDownloading or popException is touched
            // below, because those fields are assigned by the generated component initialisation.
            InitializeComponent();
            // 创建窗口绑定
            _viewModel = new TransferWindowViewModel();
            //关联模块到管理类中(TransferManager)
            AppManager.Instance.TransferManager = _viewModel;
            // 加载绑定
            this.DataContext = _viewModel;
            // 注册任务提示事件
            _viewModel.ShowTipsAction += ShowTips;
            // 注册窗口切换时自动完成当前窗口，切换到列表显示窗口的事件
            _viewModel.ControlTransferWindowVisibility += _viewModel_ControlTransferWindowVisibility;
            // 注册从门户上传的委托事件
            _viewModel.UploadGalleryTasksAction += _viewModel_UploadGalleryTasksActionAsync;
            // Picture selection for the portal gallery. Its handler only opens the dialog; the
            // chosen files stay in the dlg field.
            _viewModel.SelectGalleryUploadFilesAction += _viewModel_SelectGalleryUploadFilesAction;
            // 注册从云盘上传的委托事件
            _viewModel.UploadCloudDiskTasksAction += _viewModel_UploadCloudDiskTasksAction;
            // Cloud-disk drops are walked on a worker thread, while the Drive drop and picker
            // handlers below do their directory walk inside a UI-thread dispatcher call.
            _viewModel.DragDropUploadCloudDiskTasksAction += _viewModel_DragDropUploadCloudDiskTasksAction;
            _viewModel.DragDropUploadDriveTasksAction += _viewModel_DragDropUploadDriveTasksAction;
            // Drive uploads create each remote folder up front and key the batches by the returned
            // folder id, whereas the cloud-disk handlers key batches by a composed server path
            // string.
            _viewModel.UploadCloudDriveTasksAction += _viewModel_UploadCloudDriveTasksAction;
            // 传输窗口提示门户侧
            _viewModel.ShowPortalTriggerTransferErrorAction += _viewModel_ShowPortalTriggerTransferErrorAction;
            // 定时器
            _viewModel.StartCountAction += _viewModel_StartCountAction;
            // 弹框事件
            Messenger.Instance().Register<ShowBoxEventArgs>("Prompt", Prompt);
            //语言切换改变下载中数据源
            Messenger.Instance().Register("RefreshDownload", changeLangDownload);

            // The notification window can be absent at this point, so the exit callback is
            // registered only when it exists.
            if (App.notificationWindow != null)
            {
   
                App.notificationWindow.LoadExitApplication(ExitApplication);
            }
            // 加载门户的下载任务
            LoadTaskFromPortalActionAsync();
            // Window moves trigger a reposition of the error popup, which otherwise keeps its old
            // screen position.
            this.LocationChanged += MainWindow_LocationChanged;
            // The download grid raises UXEvent with its current selection list as the sender; see
            // Transferringing_UXEvent.
            dgDownloading.UXEvent += Transferringing_UXEvent;
        }

        private void _viewModel_DragDropUploadDriveTasksAction(string serverpath)
        {
            // Drive drop entry point; the dropped paths themselves are read from
            // ShareData.dragData, not from this handler's arguments.
            DriveDragDropUploadFiles(serverpath);
        }

        private void _viewModel_UploadCloudDriveTasksAction(int uploadtype, string serverpath)
        {
            // uploadtype 0 opens a multi-file picker and any other value opens a folder picker;
            // serverpath is the Drive folder that receives the upload.
            SelectFilesUploadDrive(uploadtype, serverpath);
        }

        /// <summary>
        /// async void: exceptions after the first await are not observed by the caller. A failed
        /// space check ends the method before any dialog appears. The dialog part runs on the UI
        /// thread, and awaiting the DispatcherOperation only waits for that callback to finish; the
        /// upload itself continues on a worker thread started by UploadDrive.
        /// </summary>
        private async void SelectFilesUploadDrive(int uploadtype, string serverpath)
        {  
            if (! await AppManager.Instance.App.HasEnoughSpace(true, true)) return;
            await  Dispatcher.BeginInvoke(new Action(() =>
            {
                // Map from Drive folder id to the full local paths to upload into it; UploadDrive
                // turns each entry into one batch.
                Dictionary<string, string[]> directories = new Dictionary<string, string[]>();
                if (uploadtype == 0)
                {
                    using (var dlg = new OpenFileDialog())
                    {
                        dlg.Title = this.FindResource("OpenDialog") as string;
                        dlg.Multiselect = true;
                        dlg.Filter = this.FindResource("Upload_Notice_SelectFiles") + "|*.*";
                        if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // All picked files go into a single batch under the target folder; for
                            // example, picking 3 files produces one entry whose array holds those
                            // 3 paths.
                            directories.Add(serverpath, dlg.FileNames);
                            UploadDrive(TaskType.DriverUpload, directories);

                            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.UploadGalleryOrCloudDisk,
                                OperateType.ClickFiles,
                                new Dictionary<string, object>() {{"num", dlg.FileNames.Length}});
                        }
                        else
                        {
                            // A cancelled picker is still logged, with a count of 0 and the normal
                            // delay flag.
                            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.UploadGalleryOrCloudDisk,
                                OperateType.ClickFiles,
                                0,
                                OperationLogManger.GetExtend(Pairing.PairedWith("num", 0)),
                                0,
                                OprTypeDelayedFlag.Normal);
                        }
                    }
                }
                else
                {
                    // The root of the chosen folder is created on Drive first, so that its files
                    // and subfolders have a parent id to be keyed under.
                    FolderBrowserDialog openDirDialog = new FolderBrowserDialog
                    {
                        Description = this.FindResource("Upload_Notice_SelectDirtory") as string
                    };
                    if (openDirDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        DirectoryInfo dirInfo = new DirectoryInfo(openDirDialog.SelectedPath);
                        // The returned folder id becomes the dictionary key for the root's files.
                        // Example: choosing C:\a that holds x.jpg and subfolder b with z.jpg
                        // yields {rootId: [C:\a\x.jpg], bId: [C:\a\b\z.jpg]}.
                        var folderId = _viewModel.DriveCreateDirectory(dirInfo.Name, serverpath);

                        GetDirectoryFiles(openDirDialog.SelectedPath, directories, folderId);
                        UploadDrive(TaskType.DriverUpload, directories);
                    }
                    else
                    {
                        // Cancelling the folder picker is logged under the Drive event type,
                        // whereas cancelling the file picker above uses the gallery/cloud-disk
                        // type.
                        OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.UploadCloudDrive,
                            OperateType.ClickFiles,
                            0,
                            OperationLogManger.GetExtend(Pairing.PairedWith("num", 0)),
                            0,
                            OprTypeDelayedFlag.Normal);
                    }

                }

            }));
        }
        /// <summary>
        /// Adds the files directly inside path, not those in subfolders, as one array keyed by
        /// folderId. An empty folder adds nothing. Dictionary.Add throws ArgumentException if
        /// folderId is already a key.
        /// </summary>
        public void GetFileName(string path,Dictionary<string, string[]> files, string folderId)
        {
            DirectoryInfo dti = new DirectoryInfo(path);
            FileInfo[] fis = dti.GetFiles();
            var cou = fis.Length;
            string[] fName = new string[cou];
            for (int i = 0; i < cou; i++)
            {
                fName[i] = fis[i].FullName;

            }
            // Skipping empty arrays keeps folders with only subfolders from producing zero-file
            // batches.
            if(fName.Length!=0)
                files.Add(folderId, fName);
        }


        /// <summary>
        /// Depth-first walk: the files of path are recorded first, then each subdirectory is
        /// created on Drive under folderId and walked with its new id. Because every level has its
        /// own id, keys do not collide for distinct created folders.
        /// </summary>
        public void GetDirectoryFiles(string path,Dictionary<string, string[]> files, string folderId)
        {
            GetFileName(path, files, folderId);



            DirectoryInfo di = new DirectoryInfo(path);
            DirectoryInfo[] pathinfos = di.GetDirectories();
            foreach (DirectoryInfo pathinfo in pathinfos)
            {
                var cfId = _viewModel.DriveCreateDirectory(pathinfo.Name, folderId);
                // A subfolder whose creation returns a null or empty id is skipped together with
                // everything beneath it, so none of those files are queued.
                if (string.IsNullOrEmpty(cfId)) continue;
                GetDirectoryFiles(pathinfo.FullName, files, cfId);
            }
        }

        /// <summary>
        /// Replaces the view model's error map and then runs the batches on a worker via the
        /// delegate's BeginInvoke; the callback reports the outcome on the UI thread. obj must be a
        /// Dictionary&lt;string, string[]&gt;; any other type makes the cast throw, and the outer
        /// catch logs it.
        /// </summary>
        private void UploadDrive(TaskType taskType,object obj)
        {
            var uploadcount = 0;
            _viewModel._cloudErrorFile = new ConcurrentDictionary<string, TaskException>();
            Action asyncDl = () =>
            {
                // 弹窗阻塞，避免异步任务未执行完成时用户主动做了关闭动作
                try
                {
                    // The waiting window blocks user actions, such as closing, while batches are
                    // still being queued.
                    AppManager.Instance.App.OpenWaitingWindow();
                    if (obj != null)
                    {
                        var counter = 0;
                        Dictionary<string, string[]> dictionarys = (Dictionary<string, string[]>)obj;
                        foreach (KeyValuePair<string, string[]> entry in dictionarys)
                        {
                            try
                            {
                                counter++;
                                // Only the last entry passes true to UploadDriveTasks. For
                                // example, with three folders the first two calls use the default
                                // and the third passes true.
                                if (counter == dictionarys.Count)
                                {
                                    _viewModel.UploadDriveTasks(entry.Key, entry.Value, taskType, true);
                                }
                                else
                                {
                                    _viewModel.UploadDriveTasks(entry.Key, entry.Value, taskType);
                                }
                                uploadcount += entry.Value.Length;
                            }
                            catch (Exception er)
                            {
                                // A failing batch is logged and the loop moves on, so the
                                // remaining folders are still queued.
                                LogHelper.WriteErrorLog(er.Message);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(ex);
                }
                finally
                {
                    // Closed even when queuing throws; the completion callback closes it a second
                    // time as well.
                    AppManager.Instance.App.CloseWaitingWindow();
                }
            };

            // Runs on the worker thread after asyncDl returns. Anything touching UI elements is
            // therefore sent to the dispatcher, apart from the trace log at the end.
            AsyncCallback callBack = delegate (IAsyncResult s)
            {
                AppManager.Instance.App.CloseWaitingWindow();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Example: two failed entries pick the plural resource and format 2 into it;
                    // exactly one failure uses the singular text.
                    if (ErrorCount > 0)
                    {
                        if (ErrorCount < 2)
                        {
                            SyreBex.Controls.MessageBoxHelper.MessageNormal(this, string.Format(Application.Current.FindResource("Error_SystemFileTargetTooLong") as string, ErrorCount), Application.Current.FindResource("FullPrompt_Btn") as string, string.Empty, Visibility.Collapsed);
                        }
                        else
                        {
                            SyreBex.Controls.MessageBoxHelper.MessageNormal(this, string.Format(Application.Current.FindResource("Error_SystemFileTargetTooLongs") as string, ErrorCount), Application.Current.FindResource("FullPrompt_Btn") as string, string.Empty, Visibility.Collapsed);
                        }
                        ErrorCount = 0;
                    }
                    try
                    {
                        // Each failed file is listed with a reason looked up under the resource
                        // key "Error_" plus the TaskException value's name.
                        if (_viewModel._cloudErrorFile != null && _viewModel._cloudErrorFile.Count > 0)
                        {
                            List<SyreBex.Gallery.Model.ExceptionModel> exceptionModels = new List<SyreBex.Gallery.Model.ExceptionModel>();
                            try
                            {
                                LogHelper.WriteTraceLog("OpenUploadErrorDialog");
                                BiLogManager.Instance.OperateLog(UpLogType.OpenUploadErrorDialog, new Dictionary<string, object>() { { "AddToLocal", "OpenUploadErrorDialog" } });
                                foreach (string key in _viewModel._cloudErrorFile.Keys)
                                {
                                    exceptionModels.Add(new SyreBex.Gallery.Model.ExceptionModel
                                    {
                                        FileName = key,
                                        Reason = this.FindResource("Error_" + _viewModel._cloudErrorFile[key].ToString()) as string
                                    });
                                }
                                SyreBex.Global.AppManager.Instance.App.CloseWaitingWindow();    
                                // The exception list is opened as a modal dialog owned by the main
                                // window, queued rather than shown inside this dispatcher
                                // callback.
                                DispatcherHelper.RunAsync(new Action(() =>
                                {
                                    SyreBex.Gallery.ExceptionListWindow _exceptionListWindow = new SyreBex.Gallery.ExceptionListWindow(exceptionModels);
                                    _exceptionListWindow._viewModel.ExceptionListWindow_TitleMessage = this.FindResource("ExceptionListWindow_TitleMessageCloud") as string;
                                    _exceptionListWindow.Owner = Application.Current.MainWindow;
                                    _exceptionListWindow.ShowDialog();
                                }));
                            }
                            catch (Exception ex)
                            {
                                LogHelper.WriteErrorLog(ex);
                                BiLogManager.Instance.OperateLog(UpLogType.OpenUploadErrorDialog, new Dictionary<string, object>() { { "AddToLocal", ex.Message } });
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteErrorLog(ex.Message);
                    }

                    // The visibility is set to false and then true so that it passes through a
                    // change even when it was already true. When the manager is not on screen, the
                    // primary popup is shown instead.
                    if (_viewModel.UploadingManagerInScreen)
                    {
                        _viewModel.UploadTaskListViewModel.UploadingManagerVisibility = false;
                        _viewModel.UploadTaskListViewModel.UploadingManagerVisibility = true;
                    }
                    else
                    {
                        _viewModel.PopUpPrimaryVisibility = true;
                    }
                }));
                // This log runs on the worker thread right after the UI work was queued, so the
                // values it records may be from before that queued update runs.
                LogHelper.WriteTraceLog(ModuleType.UploadManager, UpLogType.UploadManagerReponse, this.GetType().Name, "UploadDiskOrGallery", new KeyValuePair<string, object>("UploadingManagerState", _viewModel.UploadTaskListViewModel.UploadingManagerVisibility.ToString()),
                    new KeyValuePair<string, object>("UploadingManagerInScreen", _viewModel.UploadingManagerInScreen.ToString()));
            };
            // Delegate.BeginInvoke runs asyncDl on the thread pool and calls callBack when it
            // ends. The method returns immediately and the main window is activated without
            // waiting.
            asyncDl.BeginInvoke(callBack, null);
            // 点击完成后窗口切换到最前显示
            Application.Current.MainWindow.Activate();
        }

        /// <summary>
        /// 注册定时器方法
        /// </summary>
        private void _viewModel_StartCountAction()
        {
            //定时器开启
            LogTimer = new Timer(TimerCall, this, 0, 1000);
        }
        /// <summary>
        /// Without a chosen album, the main window is asked to tell the portal about the drag. With
        /// an album, the files are uploaded to it straight away as a gallery upload.
        /// </summary>
        public void DragFilesIntoPC(List<string> lstFilePaths)
        {
            // The as-cast yields null when the main window's DataContext is another type; the
            // portal branch below dereferences it.
            MainWindowViewModel main = (Application.Current.MainWindow).DataContext as MainWindowViewModel;
            // Stored so that the later album-selection callback
            // (_viewModel_DragMoveGalleryTasksAction) can upload the same files.
            _viewModel.DragSelectFiles = lstFilePaths;
            if (string.IsNullOrEmpty(_viewModel.PortalSelectAlbumId))
                main.DragMoveFileNotifyPortal();
            else
            AddDragFilesIntoTransferWindow(lstFilePaths, _viewModel.PortalSelectAlbumId);
        }

        /// <summary>
        /// 上传门户照片点击事件（开发测试使用）
        /// </summary>
        /// <param name="sender">传入参数</param>
        /// <param name="e">事件</param>
        private void BtnUpload_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        ///  云盘待处理任务提示
        /// </summary>
        ///  <param name="isAddTask">true为新加任务提示，false为待处理任务提示</param>
        ///  <param name="downloadorupload">任务类型</param>
        public void ShowTips(bool isAddTask, TaskType downloadorupload, int filecount = 0, int dircount = 0)
        {
            // Queued to the UI thread, so it can be called from any thread. AckUpload requests
            // show nothing; UploadDiskOrGallery's completion call passes that type, so it produces
            // no toast.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (downloadorupload != TaskType.AckUpload)
                {
                    // Topmost lets the toast appear above other applications; the transfer window
                    // is activated first.
                    NotificationWindow notificationWindow = new NotificationWindow(isAddTask, downloadorupload, filecount, dircount)
                    {
                        Topmost = true
                    };
                    Activate();
                    notificationWindow.Show();
                }
            }));
        }

        /// <summary>
        /// 设置传输窗口内部提示文案
        /// </summary>
        public void SetPromptModel()
        {
            // Looks up the localized titles once and registers three prompt variants with the view
            // model by PromptType; they share the cancel-button text.
            var continueTaskCaption = this.FindResource("Prompt_ContinueTask_Title") as string;
            var changeUserPromptCaption = this.FindResource("Prompt_LogoutTitle") as string;
            var canleLoginTaskCaption = this.FindResource("HasTransferTask_Title") as string;
            var btnCancelContent = this.FindResource("Prompt_CancelButton") as string;
            _viewModel.SetPromptModel(continueTaskCaption, this.FindResource("LoginInPrompt") as string, this.FindResource("LoginInPrompt_OkButton") as string, btnCancelContent, PromptType.ContinueTask);
            // The logout text is formatted with the localized account word as its argument.
            _viewModel.SetPromptModel(canleLoginTaskCaption, string.Format(this.FindResource("Logout_Text") as string, this.FindResource("Account") as string), this.FindResource("LoginInPrompt_OkButton") as string, btnCancelContent, PromptType.CaneleLoginTask);
            _viewModel.SetPromptModel(changeUserPromptCaption, this.FindResource("ChangeUserPrompt") as string, this.FindResource("Prompt_ConfirmButton") as string, btnCancelContent, PromptType.ConformCanele);
        }

        /// <summary>
        /// Handler for the "Prompt" message. Dispatcher.Invoke is synchronous, so the sender's
        /// thread waits until the user closes the box and the callback has run.
        /// </summary>
        private void Prompt(ShowBoxEventArgs boxEventArgs)
        {
            Dispatcher.Invoke(() =>
            {
                // The main window is shown first because the message box is owned by this window
                // and a hidden main window would leave it out of sight.
                if (Application.Current.MainWindow.Visibility == Visibility.Hidden)
                {
                    Application.Current.MainWindow.Show();
                }
                // Both message box calls replace this value; Cancel is only the starting value.
                var res = MessageBoxResult.Cancel;
                // Only the continue-task prompt, recognised by its localized OK text and caption,
                // gets the plain style; every other prompt uses the red OK button. Both hide
                // Cancel and cannot be closed, so the user can only confirm.
                if ((boxEventArgs.PromptModel.BtnOkContent.Equals(this.FindResource("LoginInPrompt_OkButton") as string)) && boxEventArgs.PromptModel.Caption.Equals(this.FindResource("Prompt_ContinueTask_Title") as string))
                {
                res = MessageBoxHelper.MessageOKCancel(this, boxEventArgs.PromptModel.Text,
                    boxEventArgs.PromptModel.Caption, boxEventArgs.PromptModel.BtnOkContent,
                    boxEventArgs.PromptModel.BtnCancelContent,
                    okBtnVisibility: System.Windows.Visibility.Visible,
                    cancelBtnVisibility: Visibility.Collapsed, mbs: MessageBoxStyle.NoClose);
                }
                else
                {
                    res = MessageBoxHelper.MessageOKCancelRedButton(this, boxEventArgs.PromptModel.Text,
                        boxEventArgs.PromptModel.Caption, boxEventArgs.PromptModel.BtnOkContent,
                        boxEventArgs.PromptModel.BtnCancelContent,
                        okBtnVisibility: System.Windows.Visibility.Visible,
                        cancelBtnVisibility: Visibility.Collapsed,mbs: MessageBoxStyle.NoClose);
                }

                // The callback receives true only when the box returned OK.
                boxEventArgs.CallbackAction.Invoke(res == MessageBoxResult.OK);
            });
        }

        /// <summary>
        /// 从门户进入获取下载任务
        /// </summary>
        public void LoadTaskFromPortalActionAsync()
        {      
            // A null or empty task type means no portal request is pending. Otherwise the request
            // is processed on a thread-pool thread and its bool result is discarded.
            if (!string.IsNullOrEmpty(ShareData.TaskType))
            {
              Task.Run(() =>
                {
                    // Only photo-download requests, type "1", show the waiting window;
                    // LoadTaskFromPortalAction's finally block closes it.
                    if ("1".Equals(ShareData.TaskType))
                    {
                        AppManager.Instance.App.OpenWaitingWindow();
                    }
                    LoadTaskFromPortalAction();
                });
            }
        }

        /// <summary>
        /// 从门户进入获取照片下载任务
        /// </summary>
        private bool LoadTaskFromPortalAction()
        {
            // Turns a portal hand-off in ShareData into download tasks. For type "1" it fetches
            // every task's info, merges all photos into the first response, requests download URLs
            // in batches of 100, asks where to save, and submits to the view model. Returns false
            // after showing an error; the finally block always clears the ShareData hand-off so
            // the request is handled only once.
            try
            {
                if ("1".Equals(ShareData.TaskType))
                {
                    TaskInfoResponse result = null;
                    // With no task ids there is nothing to fetch, so the user sees the task-list
                    // error and the method returns false.
                    if (ShareData.TaskId == null)
                    {
                        AppManager.Instance.App.CloseWaitingWindow();
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            PopupDialogHelper.MessageError(this,
                                this.FindResource("GetTaskListFailed") as string);
                        }));
                        return false;
                    }

                    foreach (var taskId in ShareData.TaskId)
                    {
                        TaskInfoRequest request = new TaskInfoRequest() { taskID = taskId, type = 1 };
                        // The first non-null response becomes the accumulator; the photos of each
                        // later response are appended to its list, so one download covers all task
                        // ids.
                        if (result == null)
                        {
                            result = PCInterfaceFactory.Instance.HttpRequest<TaskInfoResponse>(
                                PortalInferfaceType.GetTaskInfo, request, "POST", null, null, null);
                        }
                        else
                        {
                            TaskInfoResponse innerResult = PCInterfaceFactory.Instance.HttpRequest<TaskInfoResponse>(
                                PortalInferfaceType.GetTaskInfo, request, "POST", null, null, null);
                            // A later response missing any level of
                            // taskInfo.photoDownload.photoInfos is skipped rather than failing the
                            // whole request.
                            if (innerResult != null && innerResult.taskInfo != null &&
                                innerResult.taskInfo.photoDownload != null &&
                                innerResult.taskInfo.photoDownload.photoInfos != null)
                            {
                                foreach (var photoInfo in innerResult.taskInfo.photoDownload.photoInfos)
                                {
                                    result.taskInfo.photoDownload.photoInfos.Add(photoInfo);
                                }
                            }
                        }
                    }

                    if (result != null && result.taskInfo != null && result.taskInfo.photoDownload != null &&
                        result.taskInfo.photoDownload.photoInfos != null)
                    {
                        // Batch size for the download-URL query. Example: 250 photos loop with
                        // times 0, 1 and 2, taking 100, 100 and 50 photos.
                        const int sub = 100;
                        var times = 0;
                        List<DownLoadUrlInfo> downLoadUrlInfos = new List<DownLoadUrlInfo>();
                        List<AlbumFile> albumFileList = new List<AlbumFile>();
                        while (times * sub < result.taskInfo.photoDownload.photoInfos.Count)
                        {
                            var reqStream = new CloudPhotoQueryImgInfo();     
                            // Lazy query: ToList and AddRange below each enumerate it, and each
                            // enumeration creates new AlbumFile objects. The unique id keeps only
                            // the text before the first underscore.
                            var albumFiles = result.taskInfo.photoDownload.photoInfos.Skip(times * sub).Take(sub).Select(x => new AlbumFile
                            {
                                albumId = x.pcAlbumID,
                                uniqueId = x.pCUniqueID.Split('_')[0]
                            });
                            reqStream.fileList = albumFiles.ToList();
                            albumFileList.AddRange(albumFiles);
                                              
                            reqStream.type = "0";
                            DownLoadUrlInfo downLoadUrlInfo = PCInterfaceFactory.Instance.HttpRequest<DownLoadUrlInfo>(
                                CloudPhotoInterfaceType.DownLoadUrl, reqStream, "Get", null, null, null);
                            // Only batches whose response code is 0 are kept; other batches are
                            // dropped without a message as long as at least one batch succeeds.
                            if (downLoadUrlInfo.code == 0)
                                downLoadUrlInfos.Add(downLoadUrlInfo);
                            times ++;
                        }

                        // Every batch failed, so nothing can be downloaded; the error is logged
                        // with the task ids joined by commas.
                        if (downLoadUrlInfos.Count == 0)
                        {
                            LogHelper.WriteErrorLog("TaskId:" + string.Join<string>(",", ShareData.TaskId) +
                                                    "get downloadurl failed,traceid");
                            AppManager.Instance.App.CloseWaitingWindow();
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                PopupDialogHelper.MessageError(this,
                                    this.FindResource("GetDownloadFileError") as string);
                            }));
                            return false;
                        }

                        // 外部模块指定下载目录或者配置默认下载目录
                        // 最终执行落库策略
                        bool isCommitDownload = false;
                        // Invoke is synchronous, so isCommitDownload is final before it is checked
                        // below. The save-location dialog is skipped when the user's properties
                        // mark the default download folder with 1.
                        Dispatcher.Invoke((Action)(() =>
                        {
                            if (ShareData.UserPropertiesShow != null &&
                                ShareData.UserPropertiesShow.IsDefaultDownLoadFolder == 1)
                            {
                                isCommitDownload = true;
                            }
                            else if (true ==
                                     AppManager.Instance.App.ShowDownloadWindow())
                            {
                                isCommitDownload = true;
                            }
                        }));

                        if (isCommitDownload)
                        {
                            // Declining the download dialog leaves isCommitDownload false; nothing
                            // is queued and the method still returns true.
                            _viewModel.DownloadFromPortal(result.taskInfo.photoDownload.photoInfos, downLoadUrlInfos);
                        }
                     
                    }
                    else
                    {
                        AppManager.Instance.App.CloseWaitingWindow();
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            PopupDialogHelper.MessageError(this,
                                this.FindResource("GetTaskListFailed") as string);
                        }));
                        return false;
                    }
                }
                else if ("0".Equals(ShareData.TaskType))
                {
                    TaskInfoRequest request = new TaskInfoRequest() { taskID = ShareData.TaskId[0], type = 1 };
                    TaskInfoResponse response = PCInterfaceFactory.Instance.HttpRequest<TaskInfoResponse>(
                        PortalInferfaceType.GetTaskInfo, null, "Get", null, null, null);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from a null response, ends with a logged error, the
                // download-error popup and false; the finally block still runs afterwards.
                LogHelper.WriteErrorLog(ex);
                AppManager.Instance.App.CloseWaitingWindow();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    PopupDialogHelper.MessageError(this,
                        this.FindResource("GetDownloadFileError") as string);
                }));
                return false;
            }
            finally
            {
                // Runs on every exit path. TaskType is read here before it is cleared, so only
                // photo requests bring the transfer window forward. Clearing the four fields means
                // a repeated call finds nothing pending.
                AppManager.Instance.App.CloseWaitingWindow();
                if ("1".Equals(ShareData.TaskType))
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        App.ActiveTransferWindow();
                    }));
                }
                ShareData.TaskId = null;
                ShareData.TaskType = null;
                ShareData.haveRecycle = null;
                ShareData.AcceptId = null;
            }

            return true;

        }

        /// <summary>
        /// Gallery uploads need ShareData.AlbumsStatus to be 0; any other value shows the
        /// album-stopped error. A click from the page opens the picture picker, while a pending
        /// drag uploads the files already stored in DragSelectFiles to this album.
        /// </summary>
        private async Task _viewModel_UploadGalleryTasksActionAsync(string albumId)
        {
            if (ShareData.AlbumsStatus == 0)
            {
                // 门户从相册上传照片

                // 用户点击网页拖入的文件，走此分支，之后用户选择相册要跟进此值判断
                if (!_viewModel.IsDragFiles)
                {
                    // The picker result lives in the dlg field, which is read on the next line
                    // only when validation succeeded.
                    bool verityResult = await SelectUploadPicture(albumId);
                    if (verityResult)
                    {
                        UploadDiskOrGallery(TaskType.GalleryUpload, dlg.FileNames, albumId);
                    }
                }
                // 用户主动拖入的文件走此分支，首先要跟进是否登录
                else
                {
                    // 标记用户拖入的相册，供登录回调后流程继续
                    _viewModel.PortalSelectAlbumId = albumId;
                    // Clearing the drag flag sends the next request through the picker path again
                    // unless another drag sets it.
                    _viewModel.IsDragFiles = false;
                    _viewModel_DragMoveGalleryTasksAction();
                }

            }
            else
            {
                MessageBoxHelper.MessageError(Application.Current.MainWindow, this.FindResource("Error_AlbumStop") as string,
                    this.FindResource("Prompt_ConfirmButton") as string, "", Visibility.Collapsed, Visibility.Collapsed, false);
            }
        }

        private async Task _viewModel_SelectGalleryUploadFilesAction()
        {
            // Only opens and validates the picture picker; the chosen files remain in dlg for a
            // later upload.
            bool verityResult = await SelectUploadPicture();
            if (verityResult)
            {
            }
        }


        /// <summary>
        /// 从云盘进入上传的方法
        /// </summary>
        private void _viewModel_UploadCloudDiskTasksAction(int uploadtype, string serverpath)
        {
            // Cloud-disk counterpart of SelectFilesUploadDrive; see SelectUploadFiles for how the
            // folders are mapped to server paths.
            SelectUploadFiles(uploadtype, serverpath);
        }

        private void _viewModel_DragDropUploadCloudDiskTasksAction(string serverpath)
        {
            // The dropped paths come from ShareData.dragData; serverpath is the cloud-disk folder
            // they go into.
            DragDropUploadFiles(serverpath);
        }

        /// <summary>
        /// async void. After the space check, the dropped items are processed on a worker thread.
        /// Each dropped folder is flattened and sent by its own DropFileDisk call, while loose
        /// non-empty files are collected and sent together at the end. The callback reports errors
        /// and shows the upload manager on the UI thread.
        /// </summary>
        private async void DragDropUploadFiles(string serverpath)
        {            
            if (! await AppManager.Instance.App.HasEnoughSpace(true, true)) return;

            Action asyncDl = () =>
            {  
                // Opened on the worker thread and closed only by the callback, since this body has
                // no finally.
                AppManager.Instance.App.OpenWaitingWindow();
                try
                {
                    Dictionary<string, string[]> directories = new Dictionary<string, string[]>();
                    List<string> files = new List<string>();
                    foreach (var item in ShareData.dragData)
                    {
                        try
                        {
                            // Each dropped folder gets fresh maps, so folder batches from one item
                            // never mix with those of another.
                            Dictionary<string, string[]> tempDirectories = new Dictionary<string, string[]>();
                            // 判断拖拽进来的文件是文件还是文件夹
                            FileInfo fileInfo = new FileInfo(item.ToString());
                            // Attributes of a missing path throw; the catch below counts that as
                            // one failed entry.
                            if (fileInfo.Attributes.HasFlag(FileAttributes.Directory))
                            {
                                var counter = 0;  //计数器，暂未用到
                                var folderName = Path.GetFileName(item.ToString());  // 取文件夹名称
                                List<string> subFile = new List<string>();
                                // subFile receives the folder's nested entries, both files and
                                // directories, as full paths; the loop below relies on their
                                // order.
                                SyreBex.Utils.Helpers.FileHelper.GetDirectoryFiles(item.ToString(), subFile);
                                Dictionary<string, List<string>> newFolder = new Dictionary<string, List<string>>();
                                List<string> tempFiles = new List<string>();
                                string tempPath = "";
                                // The root folder name is registered as a child to create under
                                // serverpath, so it exists before anything inside it.
                                newFolder.Add(serverpath, new List<string>() {folderName});
                                counter++;
                                foreach (string eachFile in subFile)
                                {
                                    try
                                    {
                                        //拿取eachFile最直接的文件夹路径
                                        if (new FileInfo(eachFile).Attributes.HasFlag(FileAttributes.Directory))
                                        {
                                            //新建文件夹的逻辑  根据subFile来真实创建文件夹，不需要判断重名  
                                            if (tempFiles.Count > 0)
                                            {
                                                // Files collected since the last directory entry are
                                                // flushed under the path of the directory seen
                                                // before them. Example: serverpath "/s", item C:\d,
                                                // subFile [C:\d\a.txt, C:\d\sub, C:\d\sub\b.txt]
                                                // gives files {"/s/d": [a.txt], "/s/d\sub": [b.txt]}
                                                // and folders {"/s": [d], "/s/d\": [sub]}.
                                                var serverFolderId = serverpath + "/" + folderName + tempPath;
                                                if (!tempDirectories.ContainsKey(serverFolderId))
                                                    tempDirectories.Add(serverFolderId, tempFiles.ToArray());
                                                tempFiles = new List<string>();
                                            }

                                            // The path relative to the dropped folder, such as
                                            // "\sub\deeper"; trimming its last name leaves the
                                            // parent part used in the folder key.
                                            tempPath = eachFile.Replace(item.ToString(), "");
                                            string dicKey = serverpath + "/" + folderName +
                                                            tempPath.Substring(0, tempPath.Length - Path.GetFileName(eachFile).Length);
                                            if (!newFolder.ContainsKey(dicKey))
                                            {
                                                newFolder.Add(dicKey, new List<string>() {Path.GetFileName(eachFile)});
                                            }
                                            else
                                            {
                                                newFolder[dicKey].Add(Path.GetFileName(eachFile));
                                            }

                                            counter++;
                                        }
                                        else
                                        {
                                            // Consecutive file entries are grouped under the most
                                            // recent directory entry seen, until the next
                                            // directory entry flushes them.
                                            tempFiles.Add(eachFile);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // One failing entry is counted and logged, and the walk
                                        // continues with the next entry.
                                        ErrorCount++;
                                        LogHelper.WriteErrorLog(GetType().Name + ex.Message);
                                    }
                                }

                                //跳出foreach之后还有未执行上传的文件
                                if (tempFiles.Count > 0)
                                {
                                    // The final group has no directory entry after it to trigger a
                                    // flush, so it is flushed here.
                                    var serverFolderId = serverpath + "/" + folderName + tempPath;
                                    if (!tempDirectories.ContainsKey(serverFolderId))
                                        tempDirectories.Add(serverFolderId, tempFiles.ToArray());
                                    tempFiles = new List<string>();
                                }

                                // The logged count adds 1 for the dropped root folder itself.
                                LogHelper.WriteTraceLog(ModuleType.UploadManager, UpLogType.UploadManagerReponse, this.GetType().Name,
                                    "SelectUploadFiles",
                                    Pairing.PairedWith("SelectUploadFilesCount", subFile.Count() + 1)
                                );
                                // Runs synchronously on this worker thread: the folders in
                                // newFolder are created first, then the file batches are queued.
                                DropFileDisk(TaskType.GalleryOrDriverUpload, tempDirectories, parent: newFolder);
                                OperationLogManger.Instance.OperateBisicLog(
                                    OperateBisicEventType.UploadGalleryOrCloudDisk,
                                    OperateType.DragAndDrop,
                                    new Dictionary<string, object>() { { "num", (subFile.Count() + 1).ToString() } });
                            }
                            else
                            {
                                // Zero-length files are skipped without being counted as errors.
                                if (SyreBex.Utils.Helpers.FileHelper.GetFileLenght(item) == 0)
                                {
                                    continue;
                                }
                                files.Add(item.ToString());
                            }
                        }
                        catch (Exception ex)
                        {
                            ErrorCount++;
                            LogHelper.WriteErrorLog(GetType().Name + ex.Message);
                        }
                    }

                    // All loose files from the drop become one batch in serverpath, sent after
                    // every dropped folder has been handled.
                    if (files.Count > 0)
                    {
                        directories.Add(serverpath, files.ToArray());
                        DropFileDisk(TaskType.GalleryOrDriverUpload, directories);
                        LogHelper.WriteTraceLog(ModuleType.UploadManager, UpLogType.UploadManagerReponse, this.GetType().Name, "DragDropUploadFiles",
                            Pairing.PairedWith("DragDropUploadFilesCount", files.Count().ToString())
                        );
                        OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.UploadGalleryOrCloudDisk,
                            OperateType.DragAndDrop,
                            new Dictionary<string, object>() { { "num", files.Count().ToString() } });
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(GetType().Name + ex.Message);
                }
            };

            // The same reporting as UploadDrive's callback, except that the upload manager is
            // shown only when the drop actually held items.
            AsyncCallback callBack = delegate (IAsyncResult s)
            {
                AppManager.Instance.App.CloseWaitingWindow();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (ErrorCount > 0)
                    {
                        if (ErrorCount < 2)
                        {
                            SyreBex.Controls.MessageBoxHelper.MessageNormal(this, string.Format(Application.Current.FindResource("Error_SystemFileTargetTooLong") as string, ErrorCount), Application.Current.FindResource("FullPrompt_Btn") as string, string.Empty, Visibility.Collapsed);
                        }
                        else
                        {
                            SyreBex.Controls.MessageBoxHelper.MessageNormal(this, string.Format(Application.Current.FindResource("Error_SystemFileTargetTooLongs") as string, ErrorCount), Application.Current.FindResource("FullPrompt_Btn") as string, string.Empty, Visibility.Collapsed);
                        }
                        ErrorCount = 0;
                    }
                    try
                    {
                        if (_viewModel._cloudErrorFile != null && _viewModel._cloudErrorFile.Count > 0)
                        {
                            List<SyreBex.Gallery.Model.ExceptionModel> exceptionModels = new List<SyreBex.Gallery.Model.ExceptionModel>();
                            try
                            {
                                LogHelper.WriteTraceLog("OpenUploadErrorDialog");
                                BiLogManager.Instance.OperateLog(UpLogType.OpenUploadErrorDialog, new Dictionary<string, object>() { { "AddToLocal", "OpenUploadErrorDialog" } });
                                foreach (string key in _viewModel._cloudErrorFile.Keys)
                                {
                                    exceptionModels.Add(new SyreBex.Gallery.Model.ExceptionModel
                                    {
                                        FileName = key,
                                        Reason = this.FindResource("Error_" + _viewModel._cloudErrorFile[key].ToString()) as string
                                    });
                                }
                                SyreBex.Global.AppManager.Instance.App.CloseWaitingWindow();
                                DispatcherHelper.RunAsync(new Action(() =>
                                {
                                    SyreBex.Gallery.ExceptionListWindow _exceptionListWindow = new SyreBex.Gallery.ExceptionListWindow(exceptionModels);
                                    _exceptionListWindow._viewModel.ExceptionListWindow_TitleMessage = this.FindResource("ExceptionListWindow_TitleMessageCloud") as string;
                                    _exceptionListWindow.Owner = Application.Current.MainWindow;
                                    _exceptionListWindow.ShowDialog();
                                }));
                            }
                            catch (Exception ex)
                            {
                                LogHelper.WriteErrorLog(ex);
                                BiLogManager.Instance.OperateLog(UpLogType.OpenUploadErrorDialog, new Dictionary<string, object>() { { "AddToLocal", ex.Message } });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteErrorLog(ex.Message);
                    }

                    if (ShareData.dragData != null && ShareData.dragData.Count > 0)
                    {
                        if (_viewModel.UploadingManagerInScreen)
                        {
                            _viewModel.UploadTaskListViewModel.UploadingManagerVisibility = false;
                            _viewModel.UploadTaskListViewModel.UploadingManagerVisibility = true;
                        }
                        else
                        {
                            _viewModel.PopUpPrimaryVisibility = true;
                        }
                    }
                }));
                LogHelper.WriteTraceLog(ModuleType.UploadManager, UpLogType.UploadManagerReponse, this.GetType().Name, "UploadDiskOrGallery", new KeyValuePair<string, object>("UploadingManagerState", _viewModel.UploadTaskListViewModel.UploadingManagerVisibility.ToString()),
                     new KeyValuePair<string, object>("UploadingManagerInScreen", _viewModel.UploadingManagerInScreen.ToString()));
            };
            asyncDl.BeginInvoke(callBack, null);
            // 点击完成后窗口切换到最前显示
            Application.Current.MainWindow.Activate();
        }

        /// <summary>
        /// Drive drop handling. The whole walk, including the remote folder creation, runs inside a
        /// UI-thread dispatcher callback; only the final queuing moves to a worker, through
        /// UploadDrive.
        /// </summary>
        private async void DriveDragDropUploadFiles(string serverpath)
        {
            if (! await AppManager.Instance.App.HasEnoughSpace(true, true)) return;
                    await Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Dictionary<string, string[]> directories = new Dictionary<string, string[]>();
                        List<string> files = new List<string>();
                        foreach (var item in ShareData.dragData)
                        {
                            FileInfo fileInfo = new FileInfo(item.ToString());
                            if (fileInfo.Attributes.HasFlag(FileAttributes.Directory))
                            {
                                // Each dropped folder is created under serverpath, and its
                                // contents are keyed by the returned id through the same recursion
                                // as the folder picker.
                                var folderId = _viewModel.DriveCreateDirectory(fileInfo.Name, serverpath);
                                GetDirectoryFiles(item.ToString(), directories, folderId);
                            }
                            else
                            {
                                // Unlike the cloud-disk drop, zero-length files are not filtered
                                // out here.
                                files.Add(item);
                            }
                        }
                        if (files != null && files.Count > 0)
                        {
                            // Loose files go into a single batch keyed by serverpath, added after
                            // the folder entries.
                            directories.Add(serverpath, files.ToArray());
                        }
                        UploadDrive(TaskType.DriverUpload, directories);
                    }));
        }

        /// <summary>
        /// Synchronous form of UploadDiskOrGallery's worker body, without a waiting window or
        /// callback, for callers already on a worker thread. GalleryUpload expects obj to be a
        /// string[] and GalleryOrDriverUpload expects a Dictionary&lt;string, string[]&gt;. A null
        /// obj returns at once, and any other task type does nothing.
        /// </summary>
        private void DropFileDisk(TaskType taskType, object obj, string albumId = "",
            Dictionary<string, List<string>> parent = null)
        {
            var uploadcount = 0;
            var dircount = 0;
            _viewModel._cloudErrorFile = new ConcurrentDictionary<string, TaskException>();

            try
            {
                if (obj == null) return;
                if (taskType == TaskType.GalleryUpload)
                {
                    string[] files = (string[])obj;
                    uploadcount = files.Length;
                    _viewModel.UploadTasks(albumId, files, taskType, true);
                }
                else if (taskType == TaskType.GalleryOrDriverUpload)
                {
                    if (parent != null)
                    {
                        // Folders are created before any file batch so that the batches have
                        // existing targets. Each key is a server parent path and its list holds
                        // the child names to create under it.
                        dircount = parent.Count;
                        foreach (var entry in parent)
                        {
                            try
                            {
                                // A failed folder creation is logged and the remaining folders and
                                // batches still run.
                                _viewModel.CreateDirectory(entry.Key, entry.Value);
                            }
                            catch (Exception e)
                            {
                                LogHelper.WriteErrorLog(e);
                            }
                        }
                    }

                    var counter = 0;
                    Dictionary<string, string[]> dictionarys = (Dictionary<string, string[]>)obj;

                    foreach (KeyValuePair<string, string[]> entry in dictionarys)
                    {
                        try
                        {
                            counter++;
                            // Only the last batch passes true to UploadTasks.
                            if (counter == dictionarys.Count)
                            {
                                _viewModel.UploadTasks(entry.Key, entry.Value, taskType, true);
                            }
                            else
                            {
                                _viewModel.UploadTasks(entry.Key, entry.Value, taskType);
                            }

                            uploadcount += entry.Value.Length;
                        }
                        catch (Exception e)
                        {
                            LogHelper.WriteErrorLog(e);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog(e);
            }           
        }

        /// <summary>
        /// Cloud-disk picker flow. Files mode sends all picked files as one batch to serverpath.
        /// Folder mode flattens the chosen folder into server-path-keyed batches plus a
        /// folder-creation map, in the same way as a dropped folder, and then hands both to
        /// UploadDiskOrGallery.
        /// </summary>
        private async void SelectUploadFiles(int uploadtype, string serverpath)
        {
            if (! await AppManager.Instance.App.HasEnoughSpace(true, true)) return;
            await Dispatcher.BeginInvoke(new Action(() =>
            {
                Dictionary<string, string[]> directories = new Dictionary<string, string[]>();
                if (uploadtype == 0)
                {
                    using (var dlg = new OpenFileDialog())
                    {
                        dlg.Title = this.FindResource("OpenDialog") as string;
                        dlg.Multiselect = true;
                        dlg.Filter = this.FindResource("Upload_Notice_SelectFiles") + "|*.*";
                        if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            directories.Add(serverpath, dlg.FileNames);
                            // The upload is queued on a worker before the click is logged, so
                            // logging does not wait for the queuing to finish.
                            UploadDiskOrGallery(TaskType.GalleryOrDriverUpload, directories);
                            OperationLogManger.Instance.OperateBisicLog(
                                OperateBisicEventType.UploadGalleryOrCloudDisk,
                                OperateType.ClickFiles,
                                new Dictionary<string, object>() { { "num", dlg.FileNames.Length } });
                        }
                        else
                        {
                            OperationLogManger.Instance.OperateBisicLog(
                                OperateBisicEventType.UploadGalleryOrCloudDisk,
                                OperateType.ClickFiles,
                                0,
                                OperationLogManger.GetExtend(Pairing.PairedWith("num", 0)),
                                0,
                                OprTypeDelayedFlag.Normal);
                        }
                    }
                }
                else
                {
                    FolderBrowserDialog openDirDialog = new FolderBrowserDialog
                    { Description = this.FindResource("Upload_Notice_SelectDirtory") as string };
                    if (openDirDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        var counter = 0;  //计数器
                        // The chosen folder's own name becomes the first folder created under
                        // serverpath.
                        var folderName = Path.GetFileName(openDirDialog.SelectedPath);  // 取文件夹名称
                        List<string> subFile = new List<string>();
                        SyreBex.Utils.Helpers.FileHelper.GetDirectoryFiles(openDirDialog.SelectedPath, subFile);
                        Dictionary<string, List<string>> newFolder = new Dictionary<string, List<string>>();
                        List<string> tempFiles = new List<string>();
                        string tempPath = "";
                        newFolder.Add(serverpath, new List<string>() { folderName });
                        counter++;
                        foreach (string eachFile in subFile)
                        {
                            try
                            {
                                //拿取eachFile最直接的文件夹路径
                                if (new FileInfo(eachFile).Attributes.HasFlag(FileAttributes.Directory))
                                {
                                    //新建文件夹的逻辑  根据subFile来真实创建文件夹，不需要判断重名  
                                    if (tempFiles.Count > 0)
                                    {
                                        // Flushes the files gathered since the previous directory
                                        // entry under that directory's server path; the traced
                                        // example at the cloud-disk drop applies unchanged.
                                        var serverFolderId = serverpath + "/" + folderName + tempPath;
                                        if (!directories.ContainsKey(serverFolderId))
                                            directories.Add(serverFolderId, tempFiles.ToArray());
                                        tempFiles = new List<string>();
                                    }

                                    // The chosen folder's path is removed to leave a relative path
                                    // such as "\sub\deeper", which builds the parent key for the
                                    // next folder creation.
                                    tempPath = eachFile.Replace(openDirDialog.SelectedPath, "");
                                    string dicKey = serverpath + "/" + folderName +
                                                    tempPath.Substring(0, tempPath.Length - Path.GetFileName(eachFile).Length);
                                    if (!newFolder.ContainsKey(dicKey))
                                    {
                                        newFolder.Add(dicKey, new List<string>() { Path.GetFileName(eachFile) });
                                    }
                                    else
                                    {
                                        newFolder[dicKey].Add(Path.GetFileName(eachFile));
                                    }

                                    counter++;
                                }
                                else
                                {
                                    tempFiles.Add(eachFile);
                                }
                            }
                            catch (Exception ex)
                            {
                                ErrorCount++;
                                LogHelper.WriteErrorLog(GetType().Name + ex.Message);
                            }
                        }

                        //跳出foreach之后还有未执行上传的文件
                        if (tempFiles.Count > 0)
                        {
                            // The last file group has no directory entry after it, so it is
                            // flushed after the loop.
                            var serverFolderId = serverpath + "/" + folderName + tempPath;
                            if (!directories.ContainsKey(serverFolderId))
                                directories.Add(serverFolderId, tempFiles.ToArray());
                            tempFiles = new List<string>();
                        }

                        // Unlike the drop path, this count does not add 1 for the root folder.
                        LogHelper.WriteTraceLog(ModuleType.UploadManager, UpLogType.UploadManagerReponse, this.GetType().Name, "SelectUploadFiles",
                            Pairing.PairedWith("SelectUploadFilesCount", subFile.Count())
                        );

                        UploadDiskOrGallery(TaskType.GalleryOrDriverUpload, directories, parent: newFolder);
                        OperationLogManger.Instance.OperateBisicLog(
                            OperateBisicEventType.UploadCloudDrive,
                            OperateType.ClickFiles,
                            new Dictionary<string, object>() { { "num", subFile.Count() } });
                    }
                    else
                    {
                        OperationLogManger.Instance.OperateBisicLog(
                            OperateBisicEventType.UploadCloudDrive,
                            OperateType.ClickFiles,
                            0,
                            OperationLogManger.GetExtend(Pairing.PairedWith("num", 0)),
                            0,
                            OprTypeDelayedFlag.Normal);
                    }
                }
            }));
        }

        /// <summary>
        /// Queues batches on a worker thread with the waiting window shown, then reports back in a
        /// completion callback. For GalleryUpload, obj is the file array and albumId the target.
        /// For GalleryOrDriverUpload, obj maps server paths to files and parent lists the folders
        /// to create first. uploadcount and dircount are final when the callback reads them because
        /// it runs only after the worker ends.
        /// </summary>
        private void UploadDiskOrGallery(TaskType taskType, object obj, string albumId = "", Dictionary<string,List<string>> parent = null)
        {
            var uploadcount = 0;
            var dircount  = 0;
            _viewModel._cloudErrorFile = new ConcurrentDictionary<string, TaskException>();
            Action asyncDl = () =>
            {
                try
                {
                    AppManager.Instance.App.OpenWaitingWindow();

                    if (obj != null)
                    {
                        // A gallery upload is one batch with the true flag; other task types and a
                        // null obj queue nothing.
                        if (taskType == TaskType.GalleryUpload)
                        { 
                            string[] files = (string[])obj;
                            uploadcount = files.Length;
                            _viewModel.UploadTasks(albumId, files, taskType, true);
                        }
                        else if (taskType == TaskType.GalleryOrDriverUpload)
                        {
                            if (parent != null)
                            { 
                                dircount = parent.Count;
                                foreach (var entry in parent)
                                {
                                    try
                                    {
                                        // A folder that fails to be created is logged, and its
                                        // files are still attempted in the loop below.
                                        _viewModel.CreateDirectory(entry.Key, entry.Value);
                                    }
                                    catch (Exception e)
                                    {
                                        LogHelper.WriteErrorLog(e);
                                    }
                                }
                            }

                            var counter = 0;
                            Dictionary<string, string[]> dictionarys = (Dictionary<string, string[]>)obj;

                            foreach (KeyValuePair<string, string[]> entry in dictionarys)
                            {
                                try
                                {
                                    counter++;
                                    // Example: with 4 server folders, only the fourth call passes
                                    // true.
                                    if (counter == dictionarys.Count)
                                    {
                                        _viewModel.UploadTasks(entry.Key, entry.Value, taskType, true);
                                    }
                                    else
                                    {
                                        _viewModel.UploadTasks(entry.Key, entry.Value, taskType);
                                    }
                                    uploadcount += entry.Value.Length;
                                }
                                catch (Exception ex)
                                {
                                    LogHelper.WriteErrorLog(ex);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(ex);
                }
                finally
                {
                    // Closed on every exit of the worker body; the callback closes it again.
                    AppManager.Instance.App.CloseWaitingWindow();
                }
            };
            AsyncCallback callBack = delegate (IAsyncResult s)
            {
                AppManager.Instance.App.CloseWaitingWindow();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (ErrorCount > 0)
                    {
                        if (ErrorCount < 2)
                        {
                            SyreBex.Controls.MessageBoxHelper.MessageNormal(this, string.Format(Application.Current.FindResource("Error_SystemFileTargetTooLong") as string, ErrorCount), Application.Current.FindResource("FullPrompt_Btn") as string, string.Empty, Visibility.Collapsed);
                        }
                        else
                        {
                            SyreBex.Controls.MessageBoxHelper.MessageNormal(this, string.Format(Application.Current.FindResource("Error_SystemFileTargetTooLongs") as string, ErrorCount), Application.Current.FindResource("FullPrompt_Btn") as string, string.Empty, Visibility.Collapsed);
                        }
                        ErrorCount = 0;
                    }

                    // The upload manager is re-shown when on screen, through a false-then-true
                    // change, or the primary popup is opened instead.
                    if (_viewModel.UploadingManagerInScreen)
                    {
                        _viewModel.UploadTaskListViewModel.UploadingManagerVisibility = false;
                        _viewModel.UploadTaskListViewModel.UploadingManagerVisibility = true;
                    }
                    else
                    {
                        _viewModel.PopUpPrimaryVisibility = true;
                    }
                }));
                // Unlike the other callbacks, the failed-file list is built here on the callback's
                // worker thread; only the window itself is shown through
                // DispatcherHelper.RunAsync.
                try
                {
                    if (_viewModel._cloudErrorFile != null && _viewModel._cloudErrorFile.Count > 0)
                    {
                        List<SyreBex.Gallery.Model.ExceptionModel> exceptionModels = new List<SyreBex.Gallery.Model.ExceptionModel>();
                        try
                        {
                            LogHelper.WriteTraceLog("OpenUploadErrorDialog");
                            BiLogManager.Instance.OperateLog(UpLogType.OpenUploadErrorDialog, new Dictionary<string, object>() { { "AddToLocal", "OpenUploadErrorDialog" } });
                            foreach (string key in _viewModel._cloudErrorFile.Keys)
                            {
                                exceptionModels.Add(new SyreBex.Gallery.Model.ExceptionModel
                                {
                                    FileName = key,
                                    Reason = this.FindResource("Error_" + _viewModel._cloudErrorFile[key].ToString()) as string
                                });
                            }
                            SyreBex.Global.AppManager.Instance.App.CloseWaitingWindow();
                            DispatcherHelper.RunAsync(new Action(() =>
                            {
                                SyreBex.Gallery.ExceptionListWindow _exceptionListWindow = new SyreBex.Gallery.ExceptionListWindow(exceptionModels);
                                _exceptionListWindow._viewModel.ExceptionListWindow_TitleMessage = this.FindResource("ExceptionListWindow_TitleMessageCloud") as string;
                                _exceptionListWindow.Owner = Application.Current.MainWindow;
                                _exceptionListWindow.ShowDialog();
                            }));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteErrorLog(ex);
                            BiLogManager.Instance.OperateLog(UpLogType.OpenUploadErrorDialog, new Dictionary<string, object>() { { "AddToLocal", ex.Message } });
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(ex.Message);
                }
                LogHelper.WriteTraceLog(ModuleType.UploadManager, UpLogType.UploadManagerReponse, this.GetType().Name, "UploadDiskOrGallery", new KeyValuePair<string, object>("UploadingManagerState", _viewModel.UploadTaskListViewModel.UploadingManagerVisibility.ToString()),
                    new KeyValuePair<string, object>("UploadingManagerInScreen", _viewModel.UploadingManagerInScreen.ToString()));
                // Passing AckUpload makes ShowTips show nothing, so no toast appears for these
                // uploads.
                ShowTips(true, TaskType.AckUpload, uploadcount, dircount);
            };
            asyncDl.BeginInvoke(callBack, null);
            // 点击完成后窗口切换到最前显示
            Application.Current.MainWindow.Activate();

        }
        #region - 界面显示控制 -

        /// <summary>
        /// 正在传输列表窗口切换
        /// </summary>
        private void _viewModel_ControlTransferWindowVisibility()
        {
            // Queued to the UI thread, so view-model code may raise this action from any thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                App.ActiveTransferWindow();
            }));
        }

        #endregion
        /// <summary>
        /// 相册页面/最近页面用户点击登出按钮逻辑处理
        /// </summary>
        /// <param name="isout">是否需要清理传输列表</param>
        /// <param name="isShowLogout">是否需要弹出提示框</param>
        public async Task Failure(bool isout = true,bool isShowLogout = true)
        {
            // Delegates sign-out handling to the view model; isout controls clearing the transfer
            // lists and isShowLogout controls the prompt.
            await _viewModel.Failure(isout,isShowLogout);
        }

        /// <summary>
        /// 当App初次打开通过传入文件进入相册（指定相册），直接上传文件到相册（指定相册）
        /// </summary>
        /// <param name="lstFilePaths">传入文件路径</param>
        /// <param name="albumId">相册id</param>
        private void AddDragFilesIntoTransferWindow(List<string> lstFilePaths, string albumId)
        {
            // A gallery upload to albumId of exactly the given paths, with no space check or
            // picker.
            UploadDiskOrGallery(TaskType.GalleryUpload, lstFilePaths.ToArray(), albumId);       
        }

        /// <summary>
        /// 用户拖入文件到C客户端触发
        /// </summary>
        private void _viewModel_DragMoveGalleryTasksAction()
        {
            // Uses the files and album stored earlier by DragFilesIntoPC and
            // _viewModel_UploadGalleryTasksActionAsync.
            UploadDiskOrGallery(TaskType.GalleryUpload, _viewModel.DragSelectFiles.ToArray(), _viewModel.PortalSelectAlbumId);
        }

        /// <summary>
        /// 添加门户照片的上传任务
        /// </summary>
        private async Task<bool> SelectUploadPicture(string albumId="")
        {
            // Returns true only when there is enough space, the user confirms the picker, and the
            // selection is within UploadMaxCount. The picked files are kept in the dlg field for
            // the caller.
            if (! await AppManager.Instance.App.HasEnoughSpace(true, true))
            {
                return false;
            }
            bool ret = false;
            // The dialog must run on the UI thread; ret is set inside the callback and read after
            // the await has completed.
            await Dispatcher.BeginInvoke(new Action(() =>
            {
                dlg = new System.Windows.Forms.OpenFileDialog();
                dlg.Title = this.FindResource("OpenDialog") as string;
                dlg.DefaultExt = "jpg";
                dlg.Filter = this.FindResource("Upload_Notice_SelectPicture") + "|*.jpg;*.jpeg;";
                dlg.Multiselect = true;
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Example: a limit of 5000 is formatted with N0 under the current culture,
                    // giving "5,000" in English, and picking 5001 files shows the error and
                    // returns false.
                    if (dlg.FileNames.Length > ShareData.PcclientProperties.UploadMaxCount)
                    {
                        MessageBoxHelper.MessageError(this, string.Format(this.FindResource("Upload_Warning_OverCount") as string, string.Format("{0:N0}", ShareData.PcclientProperties.UploadMaxCount)), this.FindResource("FullPrompt_Btn") as string, "", Visibility.Collapsed, Visibility.Collapsed, false);
                        ret = false;
                        // This return only leaves the dispatcher callback; the method then returns
                        // the false already stored in ret.
                        return;
                    }
                    ret = true;
                }
                else
                    ret = false;
            }));
            return ret;
        }

        /// <summary>
        /// 提供给窗口加载用户状态的按钮状态方法，以供后面需要和登出页面原逻辑统一
        /// </summary>
        public void LoadTransferData()
        {
            // The prompt texts are registered before LoginLoad, so any prompt raised during
            // loading has its localized model.
            SetPromptModel();
            _viewModel.LoginLoad();
        }

        /// <summary>
        /// 窗口关闭前事件
        /// </summary>
        /// <param name="sender">传入参数</param>
        /// <param name="e">取消事件</param>
        private void BaseWindow_Closing(object sender, CancelEventArgs e)
        {
                // Closing in the Normal state is cancelled and the window is only hidden;
                // minimized or maximized windows are not intercepted and close normally.
                if (WindowState == WindowState.Normal)
                {
                    e.Cancel = true;
                    App.HideNotifyIcon(true);
                    // The error popup would otherwise stay open on screen after its window is
                    // hidden.
                    popException.IsOpen = false;
                    Hide();
                }
        }

        private void ExitApplication()
        {

        }

        /// <summary>
        /// 提示门户页面触发传输页面错误事件
        /// </summary>
        /// <param name="error">错误消息</param>
        private void _viewModel_ShowPortalTriggerTransferErrorAction(string error)
        {
            // Invoke blocks the raising thread until the error popup has been shown.
            this.Dispatcher.Invoke(new Action(() =>
            {
                PopupDialogHelper.MessageError(Application.Current.MainWindow, error, this.FindResource("FullPrompt_Btn") as string);
            }));
        }

        /// <summary>
        /// 传输窗口初始化窗口切换选中状态
        /// </summary>
        public void InitNavigationSelectStatus()
        {
            _viewModel.InitNavigationSelectStatus();
        }

        /// <summary>
        /// 外部窗口移动时触发后续处理
        /// 调整错误面板的位置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            // A WPF Popup does not follow its owner window when it moves, so its non-public
            // UpdatePosition is called through reflection. This happens only when the error log is
            // enabled and the popup is open, and is skipped if the method cannot be found.
            if (ShareData.PcclientProperties.IsShowErrorLog)
            {
                // 变更弹出Popup的位置
                MethodInfo mi = typeof(Popup).GetMethod("UpdatePosition", BindingFlags.Instance | BindingFlags.NonPublic);
                if (mi != null && popException.IsOpen)
                    mi.Invoke(popException, null);
            }
        }

        /// <summary>
        /// 点击异常操作面板的关闭按钮时触发该处理
        /// </summary>
        /// <param name="sender">传入参数</param>
        /// <param name="e">点击事件</param>
        private void btnClosePop_Click(object sender, RoutedEventArgs e)
        {
            popException.IsOpen = false;
        }

        /// <summary>
        /// 下载列表选中项变化时更新选中任务
        /// </summary>
        /// <param name="sender">传入参数</param>
        /// <param name="e">选择事件</param>
        private void Transferringing_UXEvent(object sender, EventArgs e)
        {
            // The sender is the selection list itself, not the control. null clears the selection,
            // and any other type leaves it unchanged.
            if (sender == null)
            {
                _viewModel.SelectedTasks = null;
            }
            else if (sender is List<DownloadViewModel>)
            {
                _viewModel.SelectedTasks = sender as List<DownloadViewModel>;
            }
        }

        /// <summary>
        /// 初始化任务数量
        /// </summary>
        private void InitTaskCount()
        {
            // Only the download title counters are reset; the upload counters are reset by
            // TimerCall when the upload size is 0.
            _viewModel.DownloadTaskListViewModel.TransferWindowTitleTotalCount = 0;
            _viewModel.DownloadTaskListViewModel.TransferWindowTitleSuccessedCount = 0;
        }

        /// <summary>
        /// 定时器调用方法
        /// </summary>
        /// <param name="state"></param>
        private void TimerCall(object state)
        {
            // The System.Threading.Timer calls this on a thread-pool thread every 1000 ms, so all
            // work is queued to the UI thread. Percentages are rounded to 2 decimals and capped at
            // 100. Example: 6 of 8 downloads gives 75; 150 of 200 upload units gives 75.
            Dispatcher.InvokeAsync(new Action(() =>
            {
                // The migration check runs only while ShareData asks for it.
                if (ShareData.IsNeedCheckDataMigratingState)
                {
                    _viewModel.CheckDataMigratingState();
                }
                App.notificationWindow.LoadNotifyIcon();//定时检查右下角状态
                if (Application.Current.MainWindow is MainWindow && Application.Current.MainWindow.DataContext is MainWindowViewModel)

                {
                    MainWindowViewModel viewModel = Application.Current.MainWindow.DataContext as MainWindowViewModel;
                    #region - 计算任务数 -

                    var allTotalCount = _viewModel.DownloadTaskListViewModel.TransferWindowTitleTotalCount
                        + _viewModel.UploadTaskListViewModel.TransferWindowTitleTotalCount;

                    var downloadTotal = _viewModel.DownloadTaskListViewModel.TransferWindowTitleTotalCount;
                    var downloadTotalCount = _viewModel.DownloadTaskListViewModel.TransferWindowTitleSuccessedCount;
                    var uploadTotal = _viewModel.UploadSuccessedSize;

                    var uploadSize = _viewModel.UploadTaskListViewModel.TotalSize;

                    // With no download total the percentage is 0; otherwise successed * 100 /
                    // total is rounded and capped at 100, for example 9 of 8 gives 112.5, reported
                    // as 100.
                    viewModel.TotalSuccessedPercent = (downloadTotal <= 0 ? 0 : Math.Round(1.0 * (downloadTotalCount) * 100 / downloadTotal, 2)) <= 100 ? (downloadTotal <= 0 ? 0 : Math.Round(1.0 * (downloadTotalCount) * 100 / downloadTotal, 2)) : 100;
                    var upload = uploadSize <= 0 ? 0 : (Math.Round(1.0 * uploadTotal * 100 / uploadSize, 2) <= 100 ? Math.Round(1.0 * uploadTotal * 100 / uploadSize, 2) : 100);

                    // Double division does not throw: with an upload TotalCount of 0 the ratio
                    // becomes Infinity or NaN, and NaN < 100 is false. In that case upload is
                    // already 0, so the first condition keeps Cancel All enabled.
                    _viewModel.CancelAllIsEnabled = upload < 100 || Math.Round(1.0 * _viewModel.UploadTaskListViewModel.TransferWindowTitleSuccessedCount * 100 / _viewModel.UploadTaskListViewModel.TotalCount, 2) < 100;

                    // With no upload size, the upload counters are reset and the upload manager is
                    // hidden.
                    if(! (uploadSize > 0))
                    {
                        _viewModel.UploadTaskListViewModel.TransferWindowTitleTotalCount = 0;
                        _viewModel.UploadTaskListViewModel.TransferWindowTitleSuccessedCount = 0;
                        _viewModel.UploadTaskListViewModel.UploadingManagerVisibility = false;
                    }

                    // Queued tasks in both task managers decide the flags. While any remain, a
                    // transfer is reported, and a download is reported only when download tasks
                    // remain.
                    var taskCount = (TaskManager<UploadTask>.Instance.TaskListCount + TaskManager<DownloadTask>.Instance.TaskListCount);
                    if (taskCount > 0)
                    {
                        ShareData.HasTransferTasks = true;
                        //只有当下载列表队列中出现未完成任务时，才会视为显示右下角齿轮状态
                        //仅上传任务完成是视为下载任务完成，则不显示右下角历史列表齿轮状态
                        if (TaskManager<DownloadTask>.Instance.TaskListCount > 0)
                        {
                            ShareData.HasDownloadTasks = true;
                        }
                    }
                    else // taskCount <= 0 表示传输列表中不再有处理中的信息出现
                    {
                        // With empty queues, both percentages at 100 clears the transfer flag.
                        // Otherwise a completed download side clears the download flag, all-paused
                        // lists clear the transfer flag, and in the remaining case the list totals
                        // decide both flags.
                        if (viewModel.TotalSuccessedPercent >= 100 && upload >= 100)
                        {
                            InitTaskCount();    //传输列表为空时，归零两个计数器 
                            ShareData.HasTransferTasks = false;
                        }
                        else
                        {
                            // 下载任务已全部完成
                            if (viewModel.TotalSuccessedPercent >= 100)
                            {
                                InitTaskCount();    //传输列表为空时，归零两个计数器
                                ShareData.HasDownloadTasks = false;
                            }
                            // If either list is entirely paused, transfers count as idle; the
                            // download flag is cleared only when the paused list is the download
                            // list.
                            if (_viewModel.AllPauseDownloadTaskList || _viewModel.AllPauseUploadTaskList)
                            {
                                if (_viewModel.AllPauseDownloadTaskList)
                                {
                                    InitTaskCount();    //传输列表为空时，归零两个计数器
                                    ShareData.HasDownloadTasks = false;
                                }
                                ShareData.HasTransferTasks = false;
                            }
                            else
                            {
                                // allTotalCount is the sum of both title totals read at the start
                                // of this tick; 0 clears both flags.
                                if (allTotalCount != 0)
                                {
                                    if ((_viewModel.DownloadTaskListViewModel.TotalCount <= 0) &&
                                        (_viewModel.UploadTaskListViewModel.TotalCount <= 0))
                                    {
                                        InitTaskCount();    //传输列表为空时，归零两个计数器
                                        ShareData.HasTransferTasks = false;
                                        ShareData.HasDownloadTasks = false;
                                    }
                                    else
                                        ShareData.HasTransferTasks = true;
                                    if (_viewModel.DownloadTaskListViewModel.TotalCount != 0)
                                    {
                                        ShareData.HasDownloadTasks = true;
                                    }
                                }
                                else
                                {
                                    ShareData.HasTransferTasks = false;
                                    ShareData.HasDownloadTasks = false;
                                }
                            }
                        }
                    }  

                    //右下角齿轮显示控制
                    viewModel.TransferPotVisibility = ShareData.HasDownloadTasks ? Visibility.Visible : Visibility.Collapsed;

                    #endregion

                    // Close is enabled only when every cached upload is Ready, Error or Pause; All
                    // on an empty cache yields true.
                    _viewModel.CloseUploadingManagerIsEnabled = CloudTaskCacheSource<UploadViewModel, UploadTask>.Instance.All(x => x != null && (x.Task.TaskStatus == TaskStatus.Ready || x.Task.TaskStatus == TaskStatus.Error || x.Task.TaskStatus == TaskStatus.Pause));
                }
            }));
        }

        /// <summary>
        /// 异常移除双击事件
        /// </summary>
        /// <param name="sender">传入参数</param>
        /// <param name="e">双击事件</param>
        private void ListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click toggles the persisted show-error-log setting, and the popup follows
            // it.
            ShareData.PcclientProperties.IsShowErrorLog = !ShareData.PcclientProperties.IsShowErrorLog;
            this.popException.IsOpen = ShareData.PcclientProperties.IsShowErrorLog;
        }


        public void RestartExceptionTask()
        {
            // Runs on a thread-pool thread and does nothing when the download list is empty. Every
            // cached download in Error state is restarted except those whose exception is
            // DownloadHasStorage. The exception is first reset to NormalError.
            Task.Factory.StartNew(() =>
            {
                if (_viewModel.DownloadTaskListViewModel.Tasks.Count != 0)
                {
                    foreach (var item in CloudTaskCacheSource<DownloadViewModel, DownloadTask>.Instance.Where(x => x != null &&
                    (x.Task.TaskStatus == TaskStatus.Error &&
                     x.TaskException != TaskException.DownloadHasStorage)))
                    {
                        item.TaskException = TaskException.NormalError;
                        item.StartToThreadPool();
                    }
                }
            });
        }

        #region 已完成列表选择与删除

        /// <summary>
        /// Delete removes the current completed-list selection. The loop goes from the last item
        /// back to the first, so Delete calls that change the list during the loop do not shift the
        /// indexes still to be visited.
        /// </summary>
        private void DataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Delete)
                {
                    if (SelectedCompletedTasks != null && SelectedCompletedTasks.Count > 0)
                    {
                        for (var i = SelectedCompletedTasks.Count - 1; i >= 0; i--)
                        {
                            // Any exception stops the remaining deletions; the catch logs it with
                            // a CompletedTasks prefix.
                            SelectedCompletedTasks[i].Delete();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("CompletedTasks Delete:" + ex.Message);
            }
        }

        private void dg_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                DataGrid dg = sender as DataGrid;

                // An empty selection clears SelectedCompletedTasks, so Delete acts only on the
                // current selection.
                if (dg != null && dg.SelectedItems.Count > 0)
                {
                    List<TransferTaskCompleteViewModel> items = new List<TransferTaskCompleteViewModel>();
                    // The selection is copied in reverse order. Items that are not
                    // TransferTaskCompleteViewModel become null entries because of the as-cast.
                    for (var i = dg.SelectedItems.Count - 1; i >= 0; i--)
                    {
                        var task = dg.SelectedItems[i] as TransferTaskCompleteViewModel;
                        items.Add(task);
                    }
                    SelectedCompletedTasks = items;
                }
                else if (dg != null)
                {
                    // A sender that is not a DataGrid leaves the previous selection untouched.
                    SelectedCompletedTasks = null;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("CompletedTasksDataGrid selected changed:" + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// 语言切换处理
        /// </summary>
        public void changeLangDownload()
        {
            // Handler for the "RefreshDownload" message, run through DispatcherHelper.RunAsync.
            // Each task's status is set to Error, then Pause, then back to its saved value, so the
            // setter sees at least two real changes even when the task was already in one of those
            // states. Anything reacting to status changes refreshes under the new language.
            DispatcherHelper.RunAsync(new Action(() =>
            {
                if (_viewModel.UploadTaskListViewModel.Tasks != null && _viewModel.UploadTaskListViewModel.Tasks.Count != 0)
                {
                    foreach (var item in _viewModel.UploadTaskListViewModel.Tasks)
                    {
                        try
                        {
                            var status = item.Task.TaskStatus;
                            // Failures are swallowed per task, so one bad item does not stop the
                            // others from being refreshed.
                            item.Task.TaskStatus = TaskStatus.Error;
                            item.Task.TaskStatus = TaskStatus.Pause;
                            item.Task.TaskStatus = status;
                        }
                        catch (Exception)
                        {

                        }
                    }
                }

                if (_viewModel.DownloadTaskListViewModel.Tasks != null && _viewModel.DownloadTaskListViewModel.Tasks.Count != 0)
                {
                    foreach (var item in _viewModel.DownloadTaskListViewModel.Tasks)
                    {
                        try
                        {
                            var status = item.Task.TaskStatus;
                            // Same status cycle as the upload loop above, applied to each download
                            // task.
                            item.Task.TaskStatus = TaskStatus.Error;
                            item.Task.TaskStatus = TaskStatus.Pause;
                            item.Task.TaskStatus = status;
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }));
        }

    }
}
