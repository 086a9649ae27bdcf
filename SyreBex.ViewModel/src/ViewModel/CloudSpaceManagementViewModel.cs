/*
 * Builds the cloud-space usage screen and handles deletes for it. Loading starts a background
 * thread that posts work to the dispatcher. Unless the app is offline, GetNavDates installs a
 * fresh ItemSource and GetCloudInfo runs the backup lookup and eleven GetItemSpace category
 * queries in parallel. The results are collected into one list guarded by SyncObj, then sorted and
 * published, and the first entry is selected. The view is driven only through
 * ViewModelToViewRequest notifications. A child instance built with a parent forwards refreshes to
 * that parent, and ItemErrorModel carries the offline error state.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Model;
using SyreBex.Model.CBS;
using SyreBex.Model.FamilyShare;
using SyreBex.Model.PIMDS;
using SyreBex.Model.ServiceModel.CloudPhoto;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Service.Static;
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// One class serves two roles. The parameterless constructor builds the full screen with
    /// commands and view notifications. The parent-taking constructor builds a lighter instance
    /// whose only command is Refresh.
    /// </summary>
    public class CloudSpaceManagementViewModel
    {
        /// <summary>
        /// Set only by the second constructor. When it is non-null, RefreshClick hands the whole
        /// reload to this parent instead of reloading itself.
        /// </summary>
        private CloudSpaceManagementViewModel parentModel;

        /// <summary>
        /// Another instance whose Model receives loading and error visibility in the offline
        /// handler and in RefreshClick. Both places dereference it without a null check, so it has
        /// to be assigned before either runs.
        /// </summary>
        public CloudSpaceManagementViewModel ItemErrorModel { get; set; }

        public CloudSpaceManagementModel Model { get; set; }

        public RelayCommand LoadedCommand { get; private set; }

        public RelayCommand<object> ListBoxItemClickCommand { get; private set; }

        public SyreBex.Common.Mvvm.RelayCommand<object> DeleteCloudBackUp { get; private set; }

        public SyreBex.Common.Mvvm.RelayCommand<object> DetailButtonClick { get; private set; }

        public RelayCommand Refresh { get; private set; }

        public InteractionRequest<Notification> ViewModelToViewRequest { get; private set; }

        /// <summary>
        /// NSP folder that GetBackUpData lists to find one backup folder per device, whose sizes
        /// then override the record-based sizes.
        /// </summary>
        private string backUpPath = "/Backup/CloudBackup/";

        /// <summary>
        /// Starts as SELECTED. GetCloudInfo switches it to OPEN just before it raises ItemOperation
        /// for the first loaded item.
        /// </summary>
        public OperateType ListBoxItemOperationType { get; set; } = OperateType.SELECTED;

        /// <summary>
        /// Lock for the shared result list. Up to eleven GetItemSpace tasks add to the same
        /// List&lt;CloudSpaceItem&gt; at once, and List is not safe for concurrent Add.
        /// </summary>
        private object SyncObj = new object();

        /// <summary>
        /// Wires every command and the interaction request. It shows the loading indicator right
        /// away, because data only arrives after LoadedCommand runs.
        /// </summary>
        public CloudSpaceManagementViewModel()
        {
            Model = new CloudSpaceManagementModel();
            LoadedCommand = new SyreBex.Common.Mvvm.RelayCommand(Loaded);
            ListBoxItemClickCommand = new RelayCommand<object>(ListBoxItemClick);
            DeleteCloudBackUp = new RelayCommand<object>(DeleteCloudBackup);
            DetailButtonClick = new RelayCommand<object>(DetailClick);
            Refresh = new RelayCommand(RefreshClick);
            ViewModelToViewRequest = new InteractionRequest<Notification>();
            Model.RefreshLoading = Visibility.Visible;
        }

        /// <summary>
        /// Only Model and Refresh are created here. LoadedCommand, the item commands and
        /// ViewModelToViewRequest stay null, so this instance relies on the parent for loading and
        /// notifications.
        /// </summary>
        public CloudSpaceManagementViewModel(CloudSpaceManagementViewModel parentModel)
        {
            Model = new CloudSpaceManagementModel();
            Model.RefreshLoading = Visibility.Visible;
            Refresh = new RelayCommand(RefreshClick);
            this.parentModel = parentModel;
        }

        /// <summary>
        /// Attached to each new ItemSource by GetNavDates. It runs on every Add, so the first item
        /// added collapses the no-data placeholder, and an empty collection shows it again.
        /// </summary>
        private void ItemSource_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            ObservableCollection<CloudSpaceItem> observable = sender as ObservableCollection<CloudSpaceItem>;
            if (observable.Count > 0)
            {
                Model.HasNoDataShow = Visibility.Collapsed;
            }
            else
            {
                Model.HasNoDataShow = Visibility.Visible;
            }
        }

        private void Loaded()
        {
            // The thread does no work of its own. It immediately queues the lambda on the
            // dispatcher, so the Model writes and GetNavDates run on the UI thread.
            new Thread(new ThreadStart(() =>
            {
                SyreBex.Utils.Helpers.DispatcherHelper.RunAsync(new Action(() =>
                {
                    // While offline, nothing is fetched. The spinner is hidden and the localized
                    // refresh error from the application resources is shown instead.
                    if (DataTimingCheck.IsOffLine)
                    {
                        Model.RefreshLoading = Visibility.Collapsed;
                        Model.ShowInterMessage = Visibility.Visible;
                        Model.Error_Notice = System.Windows.Application.Current.FindResource("Login_Refresh_Error").ToString();
                    }
                    else
                    {
                        GetNavDates();
                    }
                }));
            }))
            {
                IsBackground = true
            }.Start();

            // Reacts to a later loss of connection. The list's own error is shown only when
            // nothing has been loaded yet, so existing data stays visible. ItemErrorModel is
            // switched to the error state in every case.
            DataTimingCheck.OffLine += () =>
            {
                if (Model.ItemSource == null || Model.ItemSource.Count == 0)
                {
                    Model.RefreshLoading = Visibility.Collapsed;
                    Model.ShowInterMessage = Visibility.Visible;
                    Model.Error_Notice = System.Windows.Application.Current.FindResource("Login_Refresh_Error").ToString();
                }
                ItemErrorModel.Model.RefreshLoading = Visibility.Collapsed;
                ItemErrorModel.Model.ShowInterMessage = Visibility.Visible;
                ItemErrorModel.Model.Error_Notice = System.Windows.Application.Current.FindResource("Login_Refresh_Error").ToString();
            };
        }

        /// <summary>
        /// CanClick is cleared and restored within the same call. Because GetCloudInfo returns at
        /// its first await, the button is enabled again before the data arrives. While offline, the
        /// method changes nothing else.
        /// </summary>
        private void RefreshClick()
        {
            Model.CanClick = false;

            if (!DataTimingCheck.IsOffLine)
            {
                // A child instance does not reload itself. The parent clears and rebuilds its own
                // list, which is the one being displayed.
                if (parentModel != null)
                {
                    parentModel.RefreshClick();
                }
                else
                {
                    // Clears both error displays and shows the spinner before GetNavDates swaps in
                    // a new empty collection. The user therefore sees loading rather than stale
                    // data.
                    ItemErrorModel.Model.RefreshLoading = Visibility.Collapsed;
                    ItemErrorModel.Model.ShowInterMessage = Visibility.Collapsed;
                    Model.RefreshLoading = Visibility.Visible;
                    Model.ShowInterMessage = Visibility.Collapsed;
                    GetNavDates();
                }
            }

            Model.CanClick = true;
        }

        /// <summary>
        /// obj must be a boxed CloudSpaceType; any other value makes this unboxing cast throw.
        /// </summary>
        private void DetailClick(object obj)
        {
            CloudSpaceType type = (CloudSpaceType)obj;

            // These three categories have no module page to open. The view is asked to confirm a
            // delete instead, and DeleteMessage is written to handle exactly these three types.
            if (type == CloudSpaceType.HARASSMENT_INTERCEPTION
                || type == CloudSpaceType.MESSAGE
                || type == CloudSpaceType.CALL_LOG)
            {
                ViewModelToViewRequest.Raise(new Notification { Method = "DeleteWarn", Parameter = new object[] { obj } });
                return;
            }
            // Logged before the switch, so it is recorded even for types that then navigate
            // nowhere.
            OperationLogManger.Instance.OperateSwitchModuleLog(OperateSwitchModuleEventType.CLICK_SWITCH_CLOUD_PICTURE_TYPE_MODULE, OperateType.OPEN, null, 1, null, 0, OprTypeDelayedFlag.DELAYED);

            // Five categories map to an application module and close this window. Any other type,
            // such as BROWSER, FAMILY_SHARE, HIKEY_LOCK or BACK_UP, matches no case and the window
            // stays open.
            switch (type)
            {
                case CloudSpaceType.NOTES:
                    SyreBex.Global.AppManager.Instance.App.ChangeModules(PageType.NOTEBOOK);
                    CloseWindow();
                    break;
                case CloudSpaceType.MEDIA_COLLECT:
                    SyreBex.Global.AppManager.Instance.App.ChangeModules(PageType.COLLECTION);
                    CloseWindow();
                    break;
                case CloudSpaceType.ADDRESSBOOK:
                    SyreBex.Global.AppManager.Instance.App.ChangeModules(PageType.contact);
                    CloseWindow();
                    break;
                case CloudSpaceType.PICTURE:
                    SyreBex.Global.AppManager.Instance.App.ChangeModules(PageType.Gallery);
                    CloseWindow();
                    break;
                case CloudSpaceType.MEDIA_RECODE:
                    SyreBex.Global.AppManager.Instance.App.ChangeModules(PageType.RADIO);
                    CloseWindow();
                    break;
            }
            // The selection log uses "Collection" for MEDIA_COLLECT and the enum name for every
            // other type. For example, PICTURE logs "PICTURE".
            OperationLogManger.Instance.OperateSwitchModuleLog(OperateSwitchModuleEventType.CLICK_SWITCH_FILE, OperateType.SELECTED, type == CloudSpaceType.MEDIA_COLLECT ? "Collection" : type.ToString(), 1);
        }

        /// <summary>
        /// MESSAGE sends the type "sms" and CALL_LOG sends "calllog". Every other type is routed to
        /// the harassment-file deletion. OK requires a non-null response whose result is 0;
        /// anything else is NOK.
        /// </summary>
        public DeleteResult DeleteMessage(CloudSpaceType type)
        {
            List<string> types = new List<string>();
            if (type == CloudSpaceType.MESSAGE)
            {
                types.Add("sms");
            }
            else if (type == CloudSpaceType.CALL_LOG)
            {
                types.Add("calllog");
            }
            else
            {
                return DeleteHarassmentInterception();
            }

            var rsp = PCInterfaceFactory.Instance.HttpRequest<BaseRsp>(CBSType.COMMON_REQUEST, new DeleteSmsAndCallLogRequest() { typeList = types }, "POST");

            if (rsp == null || rsp.result != 0)
            {
                return DeleteResult.NOK;
            }

            return DeleteResult.OK;
        }

        /// <summary>
        /// Finds files in two steps. First it lists /Hicloud, then lists each child folder's
        /// "sysdata" subfolder. It keeps entries of type "File" whose lowercased name contains
        /// "phonemanager", which is the same selection GetItemSpace uses to size this category, and
        /// deletes them in one request.
        /// </summary>
        private DeleteResult DeleteHarassmentInterception()
        {
            NSPFolders folders = new NSPFolders(SyreBex.Global.ShareData.UserInfo.AT, new List<string>() { "/Hicloud" });
            NSPFilesResponse rsp = PCInterfaceFactory.Instance.HttpRequest<NSPFilesResponse>(NSPRequestType.GET_SYS_DISK_FILES, folders);
            IEnumerable<string> paths = null;
            if (rsp != null && rsp.fileList != null)
            {
                // Builds one path per /Hicloud entry. For example, an entry named "/Hicloud/dev1"
                // becomes "/Hicloud/dev1/sysdata".
                paths = rsp.fileList.Select(x => x.name + "/sysdata").ToList();
            }
            List<string> filePaths = new List<string>();
            if (paths != null && paths.Count() > 0)
            {
                NSPFiles files = new NSPFiles(SyreBex.Global.ShareData.UserInfo.AT, paths.ToList());
                NSPFilesResponse rsp1 = PCInterfaceFactory.Instance.HttpRequest<NSPFilesResponse>(NSPRequestType.GET_SYS_DISK_FILES, files);
                if (rsp1 != null && rsp1.fileList != null)
                {
                    foreach (var item in rsp1.fileList)
                    {
                        if (item != null
                            && "File".Equals(item.type)
                            && item.name.ToLower().Contains("phonemanager"))
                        {
                            filePaths.Add(item.name);
                        }
                    }
                }
            }

            // With no matching file there is nothing to delete, and the result is NOK rather than
            // OK.
            if (filePaths.Count > 0)
            {
                NSPDelFiles delFiles = new NSPDelFiles(SyreBex.Global.ShareData.UserInfo.AT, filePaths);
                NSPResponse rsp2 = PCInterfaceFactory.Instance.HttpRequest<NSPResponse>(NSPRequestType.GET_SYS_DISK_FILES, delFiles);
                if (rsp2 != null
                    && rsp2.successList != null
                    && rsp2.failList != null)
                {
                    // With 3 successes and 0 failures the result is OK. With 0 successes and 2
                    // failures it is NOK. A mix such as 3 and 1, or two empty lists, falls through
                    // to PART.
                    if (rsp2.successList.Count > 0 && rsp2.failList.Count == 0)
                    {
                        return DeleteResult.OK;
                    }
                    else if (rsp2.successList.Count == 0 && rsp2.failList.Count > 0)
                    {
                        return DeleteResult.NOK;
                    }
                    else
                    {
                        return DeleteResult.PART;
                    }
                }
                // A null response or a missing success or fail list counts as a failed delete.
                return DeleteResult.NOK;
            }
            else
            {
                return DeleteResult.NOK;
            }
        }

        /// <summary>
        /// Asks the view to close after navigating to another module.
        /// </summary>
        private void CloseWindow()
        {
            ViewModelToViewRequest.Raise(new Notification { Method = "Close" });
        }

        /// <summary>
        /// Only asks the view to confirm. The actual request is made by DeleteBackUp with the same
        /// object.
        /// </summary>
        private void DeleteCloudBackup(object obj)
        {
            ViewModelToViewRequest.Raise(new Notification { Method = "DeleteBackup", Parameter = new object[] { obj } });
        }

        /// <summary>
        /// Expects a BackUpModel. Null returns NOK at once. A non-null object of another type makes
        /// the as-cast yield null, so reading DeviceId throws.
        /// </summary>
        public DeleteResult DeleteBackUp(object obj)
        {
            if (obj == null)
            {
                return DeleteResult.NOK;
            }

            // Deletes by device id. OK requires a non-null response with result 0.
            var rsp = PCInterfaceFactory.Instance.HttpRequest<BaseRsp>(CBSType.COMMON_REQUEST, new BackUpDeleteRequest() { deviceId = (obj as BackUpModel).DeviceId }, "POST");

            if (rsp == null || rsp.result != 0)
            {
                return DeleteResult.NOK;
            }

            return DeleteResult.OK;
        }

        /// <summary>
        /// A list click only forwards the item; the view decides what to do through the
        /// ItemOperation notification.
        /// </summary>
        private void ListBoxItemClick(object sender)
        {
            ChangeSelected(sender);
        }

        /// <summary>
        /// Passes the clicked or auto-selected CloudSpaceItem to the view. GetCloudInfo also calls
        /// this for the first item after loading.
        /// </summary>
        private void ChangeSelected(object sender)
        {
            ViewModelToViewRequest.Raise(new Notification { Method = "ItemOperation", Parameter = new object[] { sender } });
        }

        /// <summary>
        /// A new collection is created on every load. GetCloudInfo compares its captured reference
        /// against this, so a refresh started later makes earlier runs discard their results.
        /// </summary>
        private void GetNavDates()
        {
            Model.ItemSource = new System.Collections.ObjectModel.ObservableCollection<CloudSpaceItem>();
            Model.ItemSource.CollectionChanged -= ItemSource_CollectionChanged;
            Model.ItemSource.CollectionChanged += ItemSource_CollectionChanged;
            GetCloudInfo();
        }

        /// <summary>
        /// 获取每一项对应的数据
        /// </summary>
        public CloudSpaceItem GetItemSpace(CloudSpaceType st, List<CloudSpaceItem> lstItems)
        {
            // Queries a single category synchronously, on whatever thread calls it. It returns the
            // built item, or null when the query failed or the amount is zero. A non-null item is
            // also appended to lstItems under SyncObj. Negative values from the services are
            // clamped to zero before use.
            CloudSpaceItem retItemSpace = null;
            NSPFolders notesFolder = null;
            NSPFilesResponse imgResponse = null;
            NSPGetAttr notesGetAttr = null;
            NSPFoldersResponse notesResponse = null;
            IEnumerable<string> imgPaths = null;
            switch (st)
            {
                // Size includes the recycle bin. For example, cloud 500 and recycle 200 give Size
                // 700 and RecySize 200. Cloud 10 and recycle -1 give Size 9 and RecySize 0.
                case CloudSpaceType.PICTURE:
                    QueryUserSpaceResponse qusResp = PCInterfaceFactory.Instance.HttpRequest<QueryUserSpaceResponse>(CloudPhotoInterfaceType.GET_NEW_USER_SPACE, new QueryUserSpaceBody());
                    if (qusResp != null && qusResp.code == 0)
                    {
                        var siStore = qusResp.cloudPhotoSize + qusResp.recyclePhotoSize;
                        if (siStore > 0)
                        {
                            retItemSpace = new CloudSpaceItem
                            {
                                Icon = CloudSpaceType.PICTURE,
                                Name = CloudSpaceType.PICTURE,
                                Size = siStore,
                                RecySize = qusResp.recyclePhotoSize < 0 ? 0 : qusResp.recyclePhotoSize
                            };
                        }
                    }
                    break;
                // Used space comes from the family share service. The /Recycle folder size is
                // fetched only when that space is positive, and it is accepted only if exactly one
                // success entry parses as a long.
                case CloudSpaceType.MEDIA_COLLECT:
                    long share = 0;
                    GetSpaceFromUrl fsResp = PCInterfaceFactory.Instance.HttpRequest<GetSpaceFromUrl>(FamilyShareType.GET_SPACE);
                    if (fsResp != null && fsResp.retCode == 0)
                    {
                        share = fsResp.used;
                    }

                    if (share > 0)
                    {
                        long recySize = 0;
                        notesGetAttr = new NSPGetAttr(SyreBex.Global.ShareData.UserInfo.AT, new List<string>() { "/Recycle" }, new List<string> { "name", "space" });
                        notesResponse = PCInterfaceFactory.Instance.HttpRequest<NSPFoldersResponse>(NSPRequestType.GET_SYS_DISK_FILES, notesGetAttr);
                        if (notesResponse != null
                            && notesResponse.successList != null
                            && notesResponse.successList.Count == 1
                            && long.TryParse(notesResponse.successList[0].space, out long lSize))
                        {
                            recySize = lSize;
                            if (recySize < 0)
                            {
                                recySize = 0;
                            }
                        }

                        retItemSpace = new CloudSpaceItem
                        {
                            Icon = CloudSpaceType.MEDIA_COLLECT,
                            Name = CloudSpaceType.MEDIA_COLLECT,
                            Size = share,
                            RecySize = recySize
                        };
                    }
                    break;
                // Folder space of /Sync/note comes from NSP and the note count comes from PIMDS.
                // The item appears if either is positive, with Number set to the count and Size to
                // the space.
                case CloudSpaceType.NOTES:
                    long recMedia = 0;
                    notesGetAttr = new NSPGetAttr(SyreBex.Global.ShareData.UserInfo.AT, new List<string>() { "/Sync/note" }, new List<string> { "name", "space" });
                    notesResponse = PCInterfaceFactory.Instance.HttpRequest<NSPFoldersResponse>(NSPRequestType.GET_SYS_DISK_FILES, notesGetAttr);
                    if (notesResponse != null
                        && notesResponse.successList != null
                        && notesResponse.successList.Count == 1
                        && long.TryParse(notesResponse.successList[0].space, out long lrec))
                    {
                        recMedia = lrec;
                        if (recMedia < 0)
                        {
                            recMedia = 0;
                        }
                    }
                    var recCount = GetNumFromPIMDS(PIMDSType.NOTEPAD);
                    if (recCount < 0)
                    {
                        recCount = 0;
                    }

                    if (recMedia > 0 || recCount > 0)
                    {
                        retItemSpace = new CloudSpaceItem
                        {
                            Icon = CloudSpaceType.NOTES,
                            Name = CloudSpaceType.NOTES,
                            Number = recCount.ToString(),
                            Size = recMedia
                        };
                    }
                    break;
                // Lists /Hicloud and appends "/media/recording" to each child folder. It then sums
                // space and fileCount over the entries of type "Directory".
                case CloudSpaceType.MEDIA_RECODE:
                    notesFolder = new NSPFolders(SyreBex.Global.ShareData.UserInfo.AT, new List<string>() { "/Hicloud" });
                    imgResponse = PCInterfaceFactory.Instance.HttpRequest<NSPFilesResponse>(NSPRequestType.GET_SYS_DISK_FILES, notesFolder);
                    if (imgResponse != null && imgResponse.fileList != null)
                    {
                        imgPaths = imgResponse.fileList.Select(x => x.name + "/media/recording").ToList();
                    }

                    long medSpace = 0;
                    int medCount = 0;
                    if (imgPaths != null && imgPaths.Count() > 0)
                    {
                        notesGetAttr = new NSPGetAttr(SyreBex.Global.ShareData.UserInfo.AT, imgPaths.ToList(),
                            new List<string> { "name", "space", "fileCount" });
                        notesResponse = PCInterfaceFactory.Instance.HttpRequest<NSPFoldersResponse>(NSPRequestType.GET_SYS_DISK_FILES, notesGetAttr);
                        if (notesResponse != null
                            && notesResponse.successList != null)
                        {
                            foreach (var item in notesResponse.successList)
                            {
                                if (item != null
                                    && "Directory".Equals(item.type))
                                {
                                    // Unparseable space is skipped but that entry's fileCount is
                                    // still added. For example, directories with 100 bytes and 3
                                    // files and with 50 bytes and 2 files give Size 150 and Number
                                    // "5".
                                    if (long.TryParse(item.space, out long space))
                                    {
                                        medSpace += space;
                                    }
                                    medCount += item.fileCount;
                                }
                            }

                            if (medSpace < 0)
                            {
                                medSpace = 0;
                            }

                            if (medCount < 0)
                            {
                                medCount = 0;
                            }
                        }
                    }

                    // Both the file count and the space must be positive, so folders holding only
                    // empty files produce no item.
                    if (medCount > 0 && medSpace > 0)
                    {
                        retItemSpace = new CloudSpaceItem
                        {
                            Icon = CloudSpaceType.MEDIA_RECODE,
                            Name = CloudSpaceType.MEDIA_RECODE,
                            Number = medCount.ToString(),
                            Size = medSpace
                        };
                    }
                    break;
                // Uses the same "sysdata" lookup as DeleteHarassmentInterception. Only
                // "phonemanager" files whose size parses as a long are summed.
                case CloudSpaceType.HARASSMENT_INTERCEPTION:
                    notesFolder = new NSPFolders(SyreBex.Global.ShareData.UserInfo.AT, new List<string>() { "/Hicloud" });
                    imgResponse = PCInterfaceFactory.Instance.HttpRequest<NSPFilesResponse>(NSPRequestType.GET_SYS_DISK_FILES, notesFolder);
                    if (imgResponse != null && imgResponse.fileList != null)
                    {
                        imgPaths = imgResponse.fileList.Select(x => x.name + "/sysdata").ToList();
                    }

                    long harassment = 0;
                    if (imgPaths != null && imgPaths.Count() > 0)
                    {
                        NSPFiles files = new NSPFiles(SyreBex.Global.ShareData.UserInfo.AT, imgPaths.ToList());
                        NSPFilesResponse rsp1 = PCInterfaceFactory.Instance.HttpRequest<NSPFilesResponse>(NSPRequestType.GET_SYS_DISK_FILES, files);
                        if (rsp1 != null && rsp1.fileList != null)
                        {
                            foreach (var item in rsp1.fileList)
                            {
                                if (item != null
                                    && "File".Equals(item.type)
                                    && item.name.ToLower().Contains("phonemanager")
                                    && long.TryParse(item.size, out long space))
                                {
                                    harassment += space;
                                }
                            }
                            if (harassment < 0)
                            {
                                harassment = 0;
                            }
                        }
                    }

                    if (harassment > 0)
                    {
                        retItemSpace = new CloudSpaceItem
                        {
                            Icon = CloudSpaceType.HARASSMENT_INTERCEPTION,
                            Name = CloudSpaceType.HARASSMENT_INTERCEPTION,
                            Size = harassment
                        };
                    }
                    break;
                // The "contact" entry gives the count and the "recycleContact" entry gives
                // RecySize. Here RecySize is a number of contacts, not bytes. A later entry with
                // the same source overwrites an earlier one.
                case CloudSpaceType.ADDRESSBOOK:
                    var rspInfo = GetContactNumFromPIMDS();
                    if (rspInfo != null && rspInfo.data != null)
                    {
                        int count = 0;
                        int recySize = 0;
                        rspInfo.data.ForEach(v =>
                        {
                            if (v.source.Equals("contact"))
                            {
                                count = v.sumNum;
                            }
                            else if (v.source.Equals("recycleContact"))
                            {
                                recySize = v.sumNum;
                            }
                        });
                        if (count < 0)
                        {
                            count = 0;
                        }

                        if (recySize < 0)
                        {
                            recySize = 0;
                        }
                        if (count > 0)
                        {
                            retItemSpace = new CloudSpaceItem
                            {
                                Icon = CloudSpaceType.ADDRESSBOOK,
                                Name = CloudSpaceType.ADDRESSBOOK,
                                Number = count.ToString(),
                                RecySize = recySize
                            };
                        }
                    }
                    break;
                // The item is created first and set back to null at the end when the total is not
                // positive. Entries whose source is "browser" are left out of the total. For
                // example, bookmark 4, infoflow 6 and browser 10 give Number "10", Bookmark 4 and
                // Collection 6.
                case CloudSpaceType.BROWSER:
                    var rspBInfo = GetBrowserNumFromPIMDS();
                    if (rspBInfo != null)
                    {
                        retItemSpace = new CloudSpaceItem { Icon = CloudSpaceType.BROWSER, Name = CloudSpaceType.BROWSER };
                        var totalCount = 0;
                        foreach (var item in rspBInfo.data)
                        {
                            if (!item.source.Equals("browser"))
                            {
                                if (item.source.Equals("bookmark"))
                                {
                                    retItemSpace.Bookmark = item.sumNum;
                                }
                                else if (item.source.Equals("infoflow"))
                                {
                                    retItemSpace.Collection = item.sumNum;
                                }
                                totalCount += item.sumNum;
                            }
                        }

                        if (retItemSpace.Bookmark < 0)
                        {
                            retItemSpace.Bookmark = 0;
                        }

                        if (retItemSpace.Collection < 0)
                        {
                            retItemSpace.Collection = 0;
                        }

                        retItemSpace.Number = totalCount.ToString();
                        if (totalCount <= 0)
                        {
                            retItemSpace = null;
                        }
                    }
                    break;
                // Starting with an empty device list makes the first request cover the first page.
                // The helper then follows the returned device lists and accumulates the count.
                case CloudSpaceType.MESSAGE:
                    int smsCount = 0;
                    GetSmdAndCallLogCount(new List<BackUpDevice>(), ref smsCount, "sms");
                    if (smsCount > 0)
                    {
                        retItemSpace = new CloudSpaceItem
                        {
                            Icon = CloudSpaceType.MESSAGE,
                            Name = CloudSpaceType.MESSAGE,
                            Number = smsCount.ToString()
                        };
                    }
                    break;
                case CloudSpaceType.CALL_LOG:
                    int calCount = 0;
                    GetSmdAndCallLogCount(new List<BackUpDevice>(), ref calCount, "callLog");
                    if (calCount > 0)
                    {
                        retItemSpace = new CloudSpaceItem
                        {
                            Icon = CloudSpaceType.CALL_LOG,
                            Name = CloudSpaceType.CALL_LOG,
                            Number = calCount.ToString()
                        };
                    }
                    break;
                // Count is the sum of sumNum across the PIMDS data for this type, and 0 when the
                // query failed.
                case CloudSpaceType.HIKEY_LOCK:
                    var lockCount = GetNumFromPIMDS(PIMDSType.HIKEY_LOCK);
                    if (lockCount > 0)
                    {
                        retItemSpace = new CloudSpaceItem
                        {
                            Icon = CloudSpaceType.HIKEY_LOCK,
                            Name = CloudSpaceType.HIKEY_LOCK,
                            Number = lockCount.ToString()
                        };
                    }
                    break;
                // This category is counted from PIMDSType.RECORDER.
                case CloudSpaceType.FAMILY_SHARE:
                    var noteCount = GetNumFromPIMDS(PIMDSType.RECORDER);
                    if (noteCount > 0)
                    {
                        retItemSpace = new CloudSpaceItem
                        {
                            Icon = CloudSpaceType.FAMILY_SHARE,
                            Name = CloudSpaceType.FAMILY_SHARE,
                            Number = noteCount.ToString()
                        };
                    }
                    break;
            }

            // The lock is taken only for the Add. The slow network calls above run fully in
            // parallel.
            if (retItemSpace != null)
            {
                lock (SyncObj)
                {
                    lstItems.Add(retItemSpace);
                }
            }

            return retItemSpace;
        }

        /// <summary>
        /// async void, so callers cannot await it or see its exceptions. When started on the
        /// dispatcher thread, the code after the await resumes there, which is what makes the later
        /// Model and ItemSource updates safe.
        /// </summary>
        private async void GetCloudInfo()
        {
            List<CloudSpaceItem> lstItems = new List<CloudSpaceItem>();
            // Captured before awaiting, to detect whether another refresh replaced ItemSource
            // while the queries were running.
            var targetSource = Model.ItemSource;
            // dynamic, because GetBackUpData returns an anonymous object. Its spaceItem and
            // BackUpModels members are bound at run time.
            dynamic item = null;
            // ContinueWhenAll with an empty continuation is awaited only as a join. Execution
            // continues once all twelve tasks have finished, in any order.
            await Task.Factory.ContinueWhenAll(new Task[]{Task.Run(() =>
            {
                item = GetBackUpData();
            }),Task.Run(()=> GetItemSpace(CloudSpaceType.BROWSER, lstItems)),
                Task.Run(()=> GetItemSpace(CloudSpaceType.FAMILY_SHARE, lstItems)),
                Task.Run(()=> GetItemSpace(CloudSpaceType.MEDIA_COLLECT, lstItems)),
                Task.Run(()=> GetItemSpace(CloudSpaceType.ADDRESSBOOK, lstItems)),
                Task.Run(()=> GetItemSpace(CloudSpaceType.PICTURE, lstItems)),
                 Task.Run(()=> GetItemSpace(CloudSpaceType.HARASSMENT_INTERCEPTION, lstItems)),
                 Task.Run(()=> GetItemSpace(CloudSpaceType.MESSAGE, lstItems)),
                 Task.Run(()=> GetItemSpace(CloudSpaceType.NOTES, lstItems)),
                 Task.Run(()=> GetItemSpace(CloudSpaceType.CALL_LOG, lstItems)),
                 Task.Run(()=> GetItemSpace(CloudSpaceType.MEDIA_RECODE, lstItems)),
                 Task.Run(()=> GetItemSpace(CloudSpaceType.HIKEY_LOCK, lstItems)),
              }, (tasks) =>
              {
              });

            // A newer GetNavDates call owns the display now. This run drops its results and leaves
            // the spinner to that newer run.
            if (targetSource != Model.ItemSource)
            {
                return;
            }

            // The backup entry joins the list only when both parts exist. Otherwise
            // BackUpItemSource keeps whatever it held from an earlier load.
            if (item.spaceItem != null && item.BackUpModels != null)
            {
                lstItems.Add(item.spaceItem);
                Model.BackUpItemSource = new ObservableCollection<BackUpModel>();
                ((List<BackUpModel>)item.BackUpModels).ForEach(v =>
                {
                    Model.BackUpItemSource.Add(v);
                });
            }

            // Completion order of the tasks is random, so the list is sorted with SpaceCompare to
            // give a stable display order. Each Add then raises CollectionChanged.
            lstItems.Sort(new SpaceCompare());
            lstItems.ForEach(v =>
            {
                Model.ItemSource.Add(v);
            });

            // Opens the first entry automatically so the detail area is filled without a click.
            if (Model.ItemSource.Count > 0)
            {
                ListBoxItemOperationType = OperateType.OPEN;
                ChangeSelected(Model.ItemSource[0]);
            }

            // Reached only by the run that still owns ItemSource, whether or not any data was
            // found.
            Model.RefreshLoading = Visibility.Collapsed;
        }

        /// <summary>
        /// Sums the size of every entry GetAllFilesInfo collects under /Recycle. Entries whose size
        /// does not parse as a long count as zero.
        /// </summary>
        private long QueryCloudRecy()
        {
            long cSpace = 0;
            List<FolderOrFilesInfo> recs = new List<FolderOrFilesInfo>();
            GetFilesFromNSP.GetAllFilesInfo("/Recycle", recs);
            recs.ForEach(v =>
            {
                if (long.TryParse(v.size, out long isize))
                {
                    cSpace += isize;
                }
            });
            return cSpace;
        }

        /// <summary>
        /// Combines two sources: the NSP folder sizes under backUpPath and the backup records from
        /// CBS. It returns { spaceItem, BackUpModels }. spaceItem is null unless some device has a
        /// positive size. BackUpModels is null when no records came back, and otherwise may be
        /// empty.
        /// </summary>
        private object GetBackUpData()
        {
            CloudSpaceItem retItemSpace = null;
            List<BackUpModel> backUpModels = null;
            List<string> bPaths = null;
            long totalCountBup = 0;

            //找出云空间备份记录
            NSPFolders bupFolder = new NSPFolders(SyreBex.Global.ShareData.UserInfo.AT, new List<string>() { backUpPath });
            NSPFilesResponse bupResponse = PCInterfaceFactory.Instance.HttpRequest<NSPFilesResponse>(NSPRequestType.GET_SYS_DISK_FILES, bupFolder);
            NSPFoldersResponse bupGetResp = null;
            // Lists every device folder under the backup path, then requests the space of all of
            // them in one attribute call. That result is used below to override the sizes from the
            // records.
            if (bupResponse != null && bupResponse.fileList != null)
            {
                bPaths = bupResponse.fileList.Select(x => x.name).ToList();
                //查询大小
                if (bPaths != null)
                {
                    NSPGetAttr bupGetAttr = new NSPGetAttr(SyreBex.Global.ShareData.UserInfo.AT, bPaths, new List<string> { "name", "space" });
                    bupGetResp = PCInterfaceFactory.Instance.HttpRequest<NSPFoldersResponse>(NSPRequestType.GET_SYS_DISK_FILES, bupGetAttr);
                }
            }

            // Runs regardless of the folder lookup. A failed folder query only means the
            // record-based sizes are kept.
            var rspBackUpInfo = PCInterfaceFactory.Instance.HttpRequest<QueryAllBackUpResponse>(CBSType.QUERY_ALL_DEVICE_BACKUP_RECORD, new QueryAllDevicesBackupRecordReqRequest(), "POST");
            if (rspBackUpInfo != null
                && rspBackUpInfo.backupRecords != null
                && rspBackUpInfo.backupRecords.Count > 0)
            {
                backUpModels = new List<BackUpModel>();
                // Each device is handled once, at its first record, using its record with the
                // latest endTime. For example, records A at t1, B at t2 and A at t3 with t3 > t1
                // produce A from the t3 record and B from t2.
                foreach (var item in rspBackUpInfo.backupRecords)
                {
                    //去重，只取最新时间
                    if (backUpModels.Find(v => v.DeviceId.Equals(item.device.deviceId)) == null)
                    {
                        var actItem = item;
                        rspBackUpInfo.backupRecords.ForEach(v =>
                        {
                            if (v.device.deviceId.Equals(actItem.device.deviceId)
                            && v.endTime > actItem.endTime)
                            {
                                actItem = v;
                            }
                        });

                        //计算大小
                        long size = 0;
                        // The default size is the sum of the per-app sizes in the chosen record.
                        foreach (var item1 in actItem.appIdInfos)
                        {
                            size += item1.size;
                        }

                        // A folder whose lowercased name contains the SHA-256 of the device id
                        // replaces that sum with its own space. The first match ends the search,
                        // and an unparseable space keeps the sum.
                        if (bupGetResp != null
                            && bupGetResp.successList != null)
                        {
                            string deviceId = EncryptHelper.SHA256Encrypt(actItem.device.deviceId);
                            foreach (var item1 in bupGetResp.successList)
                            {
                                if (item1.name.ToLower().Contains(deviceId))
                                {
                                    if (!long.TryParse(item1.space, out long isize))
                                    {
                                        break;
                                    }
                                    size = isize;
                                    break;
                                }
                            }
                        }

                        // Devices with no positive size are left out. totalCountBup adds raw
                        // bytes, while each model shows a human-readable string.
                        if (size > 0)
                        {
                            totalCountBup += size;
                            backUpModels.Add(new BackUpModel
                            {
                                ModelName = string.IsNullOrEmpty(actItem.device.aliasName) ? actItem.device.devDisplayName : actItem.device.aliasName,
                                Size = ConvertHelper.HumanReadFilesize(size),
                                DeviceId = actItem.device.deviceId});
                        }
                    }
                }
            }

            if (backUpModels?.Count > 0)
            {
                // Number is the count of listed devices and Size is their combined bytes.
                retItemSpace = new CloudSpaceItem
                {
                    Icon = CloudSpaceType.BACK_UP,
                    Name = CloudSpaceType.BACK_UP,
                    Number = backUpModels.Count.ToString(),
                    Size = totalCountBup
                };
            }
            return new { spaceItem = retItemSpace, BackUpModels = backUpModels};
        }

        /// <summary>
        /// Pages through devices recursively. Each call posts the current device list, adds the sum
        /// of countRet to count, and recurses with any non-empty deviceList the response returns.
        /// For example, 5+3 then 2 gives 10. A failed page or empty countRet stops the paging but
        /// keeps what was already added.
        /// </summary>
        private void GetSmdAndCallLogCount(List<BackUpDevice> devices, ref int count, string type)
        {
            int icount = 0;
            var rspSmsInfo = PCInterfaceFactory.Instance.HttpRequest<QueryBackUpSmsAndCallLogResponse>(CBSType.COMMON_REQUEST,
                        new QueryBackUpSmsAndCallLogRequest(type)
                        {
                            deviceList = devices
                        }, "POST");
            if (rspSmsInfo != null
                && rspSmsInfo.result == 0
                && rspSmsInfo.countRet != null
                && rspSmsInfo.countRet.Count > 0)
            {
                rspSmsInfo.countRet.ForEach(v =>
                {
                    icount += v.count;
                });
                count += icount;

                if (rspSmsInfo.deviceList?.Count > 0)
                {
                    GetSmdAndCallLogCount(rspSmsInfo.deviceList, ref count, type);
                }
            }
        }

        private StatisticResponse GetBrowserNumFromPIMDS()
        {
            // Returns the browser statistics, or null after logging when the response is missing
            // or its code is not 0.
            var rspBInfo = PCInterfaceFactory.Instance.HttpRequest<StatisticResponse>(PIMDSType.PIMBROWSER);
            if (rspBInfo == null)
            {
                LogHelper.WriteErrorLog("QueryBrowserCount Query PIMDS Failed Response is null");
            }
            else if (rspBInfo.result.code != 0)
            {
                LogHelper.WriteErrorLog("QueryBrowserCount Query PIMDS Failed Code : " + rspBInfo.result.code + " info" + rspBInfo.result.info);
                rspBInfo = null;
            }

            return rspBInfo;
        }

        private StatisticResponse GetContactNumFromPIMDS()
        {
            // Same pattern for contacts: null is returned and logged when the response is missing
            // or its code is not 0.
            var rspInfo = PCInterfaceFactory.Instance.HttpRequest<StatisticResponse>(PIMDSType.PIMCONTACTS);
            if (rspInfo == null)
            {
                LogHelper.WriteErrorLog("QueryContactCount Query PIMDS Failed Response is null");
            }
            else if (rspInfo.result.code != 0)
            {
                LogHelper.WriteErrorLog("QueryContactCount Query PIMDS Failed Code : " + rspInfo.result.code + " info" + rspInfo.result.info);
                rspInfo = null;
            }
            return rspInfo;
        }

        private StatisticResponse GetNotepadNumFromPIMDS()
        {
            // Same pattern for the notepad statistics.
            var rspInfo = PCInterfaceFactory.Instance.HttpRequest<StatisticResponse>(PIMDSType.NOTEPAD);
            if (rspInfo == null)
            {
                LogHelper.WriteErrorLog("QueryNotepadCount Query PIMDS Failed Response is null");
            }
            else if (rspInfo.result.code != 0)
            {
                LogHelper.WriteErrorLog("QueryNotepadCount Query PIMDS Failed Code : " + rspInfo.result.code + " info" + rspInfo.result.info);
                rspInfo = null;
            }
            return rspInfo;
        }

        /// <summary>
        /// Sums sumNum over every data entry of the given type. Failure is logged and yields 0, so
        /// callers see a failed query the same way as an empty one.
        /// </summary>
        private int GetNumFromPIMDS(PIMDSType type)
        {
            int num = 0;
            var rspInfo = PCInterfaceFactory.Instance.HttpRequest<StatisticResponse>(type);
            if (rspInfo != null
                && rspInfo.result != null
                && rspInfo.result.code == 0)
            {
                if (rspInfo.data != null && rspInfo.data.Count > 0)
                {
                    foreach (var item in rspInfo.data)
                    {
                        num += item.sumNum;
                    }
                }
            }
            else if (rspInfo == null)
            {
                LogHelper.WriteErrorLog(type.ToString() + " Query PIMDS Failed Response is null");
            }
            else
            {
                LogHelper.WriteErrorLog($"{type.ToString()} Query PIMDS Failed Code : {rspInfo.result.code} info{rspInfo.result.info}");
            }
            return num;
        }
    }
}
