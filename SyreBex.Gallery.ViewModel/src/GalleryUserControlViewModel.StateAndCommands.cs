/*
 * Holds the gallery view model's bindable state, builds its commands, and subscribes it to sync,
 * upload and briefing events. It also fills a staging collection with the files of the chosen
 * album. The constructor sets the column count, registers messenger handlers, creates every
 * command, subscribes to upload, sync, data-timing and briefing events, and starts a background
 * status refresh. Briefing updates are sorted into add, modify, delete and recover lists and
 * passed to the Sync* methods. AlbumDisplay reads currentShowAblumId, filters originalSource by
 * that album's rule and appends the matches to displaySourceTemp through AddItem. The Pictures
 * album is routed through ItemSourceOccupy instead.
 */
using SyreBex.Common;
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Gallery.Model;
using SyreBex.Global;
using SyreBex.Global.Enums;
using SyreBex.Interface;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Service;
using SyreBex.Service.Briefing;
using SyreBex.Service.Sync;
using SyreBex.Service.UpDownLoad;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Threading;
using SyreBex.Model.ServiceModel;
using SyreBex.Model;
using System.Threading.Tasks;
using System.Windows.Controls.Primitives;
using System.Windows;
using SyreBex.Service.Static;
using System.Threading;

namespace SyreBex.Gallery.ViewModel
{
    public partial class GalleryUserControlViewModel : BindableBase, IGallery
    {

        #region 私有成员

        /// <summary>
        /// Staging collection that AlbumDisplay appends the chosen album's items to; AlbumDisplay
        /// itself never clears it, so callers must empty it first or items accumulate.
        /// </summary>
        private ObservableCollection<GalleryFile> displaySourceTemp = new ObservableCollection<GalleryFile>();

        /// <summary>
        /// The constructor attaches DisplaySource_CollectionChanged to this collection, so every
        /// add or remove here runs that handler.
        /// </summary>
        private ObservableCollection<GalleryFile> displaySource = new ObservableCollection<GalleryFile>();

        /// <summary>
        /// Backing field of CurrentShowAlbumId; writing the field directly, as the constructor
        /// does, raises no property change, only the property setter does.
        /// </summary>
        public string currentShowAblumId = DefaultSystemAlbumType.Pictures.ToString();

        private bool isPositionAtBeginning = true;

        /// <summary>
        /// Starts true; AlbumDisplay recomputes it as "the current album is Pictures" on every
        /// call.
        /// </summary>
        private bool isDateGroupType = true;

        /// <summary>
        /// Kept in step with NoPhotosNoticeVisibility by that property's setter.
        /// </summary>
        private bool isDateGroupTypeEnabled = true;

        private Visibility _updateSpaceVisibility = Visibility.Collapsed;

        /// <summary>
        /// 源数据
        /// </summary>
        public ObservableCollectionWithLock<GalleryFile> originalSource = new ObservableCollectionWithLock<GalleryFile>();

        /// <summary>
        /// 相册缓存的相对路径，这个地方基本可以摒弃CacheRelativePath存储相对路径
        /// </summary>
        public Dictionary<string, GalleryFile> dicContinuous = new Dictionary<string, GalleryFile>();

        /// <summary>
        /// 显示列数
        /// </summary>
        private int rowItemCount = 6;

        private Visibility _retryVisibility = Visibility.Collapsed;

        private Visibility _uploadLoadingVisible = Visibility.Collapsed;

        private Thickness _listBoxMargin = new Thickness(0, 0, 0, 0);

        private string _remainDaysEnNewLine = string.Empty;
        #endregion


        #region 公有属性

        /// <summary>
        /// Yields a localized title only for the "default-album-3" album, the one AlbumDisplay
        /// lists by RecycleTime; the id doubles as the resource key. For every other album, or a
        /// missing resource, the result is null.
        /// </summary>
        public string CurrentShowAblumTitle
        {
            get
            {
                string title = null;
                if ("default-album-3".Equals(currentShowAblumId))
                {
                    title = Application.Current.TryFindResource(currentShowAblumId)?.ToString();
                }
                return title;
            }
        }
        /// <summary>
        /// 用来限制随机请求不允许连续请求
        /// </summary>
        private readonly AutoResetEvent queueWaitHandle = new AutoResetEvent(false);

        /// <summary>
        /// diclock 锁
        /// </summary>
        private object diclock = new object();

        /// <summary>
        /// 相册中以照片为显示的全部
        /// </summary>
        private List<GalleryFile> localData = new List<GalleryFile>();

        /// <summary>
        /// True until the first dynamic load has run.
        /// </summary>
        private bool isFirstLoadDynamic = true;

        private List<string> listAlbumIds = new List<string>();

        /// <summary>
        /// A set, so repeated ids from the server are stored once.
        /// </summary>
        private HashSet<string> serverData = new HashSet<string>();

        private bool canRefreshSelected = true;

        private List<GalleryFile> _selectedNotSynGallery = new List<GalleryFile>();

        private List<string> recycleDeleteList = new List<string>();

        public bool isSkip = true;

        /// <summary>
        /// Separate from diclock, so code guarding dicContinuous with one lock does not serialize
        /// with code using the other.
        /// </summary>
        private readonly object _continuouslock = new object();

        #region 状态切换

        /// <summary>
        /// 显示的照片数
        /// </summary>
        public int TitleImageCountUI
        {
            get { return titleImageCountUI; }
            set { SetProperty(ref titleImageCountUI, value); }
        }

        /// <summary>
        /// 显示的视频数
        /// </summary>
        public int TitleVideoCountUI
        {
            get { return titleVideoCountUI; }
            set { SetProperty(ref titleVideoCountUI, value); }
        }

        /// <summary>
        /// 垂直偏移量
        /// </summary>
        public double YPosition
        {
            get { return yPosition; }
            set { SetProperty(ref yPosition, value); }
        }

        /// <summary>
        /// 组列表显示时当前的日期
        /// </summary>
        public string DateMarkText
        {
            get { return dateMarkText; }
            set { SetProperty(ref dateMarkText, value); }
        }

        /// <summary>
        /// 时间刻度最大值
        /// </summary>
        public double TimeLineMaxValue
        {
            get { return _timeLineMaxValue; }
            set { SetProperty(ref _timeLineMaxValue, value); }
        }

        /// <summary>
        /// 时间刻度最新值
        /// </summary>
        public double TimeLineCurrentValue
        {
            get { return _timeLineCurrentValue; }
            set { SetProperty(ref _timeLineCurrentValue, value); }
        }

        /// <summary>
        /// 更新照片类状态的时间
        /// </summary>
        private long UpdataTime
        {
            // Plain setter with no change notification; LockOperation_UpdataSuccess stamps it
            // together with LastBriefingTime.
            get { return _updataTime; }
            set { _updataTime = value; }
        }

        /// <summary>
        /// 选中的项的数量
        /// </summary>
        public string SelectedCountInfo
        {
            get { return selectedCountInfo; }
            set { SetProperty(ref selectedCountInfo, value); }
        }

        /// <summary>
        /// 当前相册的Id
        /// </summary>
        public string CurrentShowAlbumId
        {
            get { return currentShowAblumId; }
            set { SetProperty(ref currentShowAblumId, value); }
        }

        /// <summary>
        /// 当前首个显示的组的日期
        /// </summary>
        public string FirstShowDate
        {
            get { return firstShowDate; }
            set { SetProperty(ref firstShowDate, value); }
        }

        /// <summary>
        /// 列表是否相对位置等于0(索引为0的位置和容器的顶端重合)
        /// </summary>
        public bool IsPositionAtBeginning
        {
            get { return isPositionAtBeginning; }
            set { SetProperty(ref isPositionAtBeginning, value); }
        }

        /// <summary>
        /// 当前是否按日期类进行显示
        /// </summary>
        public bool IsDateGroupType
        {
            get { return isDateGroupType; }
            set { SetProperty(ref isDateGroupType, value); }
        }

        /// <summary>
        /// 是否显示时间刻度栏
        /// </summary>
        public bool IsTimeLineVisible
        {
            get { return isTimeLineVisible; }
            set { SetProperty(ref isTimeLineVisible, value); }
        }

        /// <summary>
        /// 是否可以选择按日期类显示，按相册大类显示
        /// </summary>
        public bool IsDateGroupTypeEnabled
        {
            get { return isDateGroupTypeEnabled; }
            set { SetProperty(ref isDateGroupTypeEnabled, value); }
        }

        /// <summary>
        /// 无图片时显示的“无图片点击开启”
        /// </summary>
        public Visibility NoPhotosNoticeVisibility
        {
            get { return _noPhotosNoticeVisibility; }
            set
            {
                SetProperty(ref _noPhotosNoticeVisibility, value);
                // Only Collapsed counts as "has pictures"; Visible and Hidden both disable date
                // grouping. The album manager is told on every assignment, even when the value did
                // not change.
                var ishasPictures = _noPhotosNoticeVisibility == Visibility.Collapsed;
                IsDateGroupTypeEnabled = ishasPictures;
                AppManager.Instance.GalleryAlbums.HasOrNoPicturesStatus(ishasPictures);
            }
        }

        /// <summary>
        /// 是否可以使用 下载图标
        /// </summary>
        public bool DownLoadEnable
        {
            get { return _downLoadEnable; }
            set { SetProperty(ref _downLoadEnable, value); }
        }

        /// <summary>
        /// 是否可以使用 移动图标
        /// </summary>
        public bool MoveEnable
        {
            get { return _moveEnable; }
            set { SetProperty(ref _moveEnable, value); }
        }

        /// <summary>
        /// 是否可以使用 恢复图标
        /// </summary>
        public bool RecoverEnable
        {
            get { return _recoverEnable; }
            set { SetProperty(ref _recoverEnable, value); }
        }

        /// <summary>
        /// 相册模块展示状态，最近增加复制信息
        /// </summary>
        public string GalleryStatus
        {
            get { return _galleryStatus; }
            set { SetProperty(ref _galleryStatus, value); }
        }

        /// <summary>
        /// 空间更新按钮
        /// </summary>
        public Visibility UpdateSpaceVisibility
        {
            get { return _updateSpaceVisibility; }
            set { SetProperty(ref _updateSpaceVisibility, value); }
        }

        /// <summary>
        /// 状态栏信息展示
        /// </summary>
        public Visibility StatusTips
        {
            get { return _statusTips; }
            set
            {
                SetProperty(ref _statusTips, value);
            }
        }

        /// <summary>
        /// 显示照片的列数
        /// </summary>
        public int RowItemCount
        {
            get { return rowItemCount; }
            set
            {
                SetProperty(ref rowItemCount, value);
            }
        }

        /// <summary>
        /// 多选模式
        /// </summary>
        public bool MultipleSelectedMode
        {
            get { return multipleSelectedMode; }
            set
            {
                // Compared before SetProperty, so the "MultiSelectChange" message fires only on a
                // real change, and its handlers still read the old value from this property.
                if (value != MultipleSelectedMode)
                {
                    SyreBex.Common.Mvvm.Messenger.Instance().Notify("MultiSelectChange", value);

                }
                SetProperty(ref multipleSelectedMode, value);
            }
        }

        /// <summary>
        /// 该相册的照片的总数和总大小
        /// </summary>
        public string ImageTypeSumInfo
        {
            get { return imageTypeSumInfo; }
            set { SetProperty(ref imageTypeSumInfo, value); }
        }

        /// <summary>
        /// 已选择显示的相册项的列表
        /// </summary>
        public List<GalleryFile> SelectDisplayAlbumItemModelList
        {
            get { return _selectDisplayAlbumItemModelList; }
            set { SetProperty(ref _selectDisplayAlbumItemModelList, value); }
        }

        /// <summary>
        /// 拖拽的相册项的列表
        /// </summary>
        public List<GalleryFile> DragAlbumItemModelList
        {
            get { return _dragAlbumItemModelList; }
            set { SetProperty(ref _dragAlbumItemModelList, value); }
        }

        /// <summary>
        /// 当前相册状态
        /// </summary>
        public CurrentGalleryStatus CurrentGalleryStatus
        {
            get { return _currentGalleryStatuse; }
            set
            {
                SetProperty(ref _currentGalleryStatuse, value);
            }
        }

        /// <summary>
        /// Top加载时显示
        /// </summary>
        public Visibility LoadingVisibility
        {
            get { return _loadingVisibility; }
            set { SetProperty(ref _loadingVisibility, value); }
        }

        /// <summary>
        /// 失败重试界面是否显示
        /// </summary>
        public Visibility RetryVisibility
        {
            get { return _retryVisibility; }
            set { SetProperty(ref _retryVisibility, value); }
        }

        public double ScrollViewOffset
        {
            get { return _scrollViewOffset; }
            set { SetProperty(ref _scrollViewOffset, value); }
        }

        public double ScrollViewDif
        {
            get { return _scrollViewDif; }
            set { SetProperty(ref _scrollViewDif, value); }
        }

        /// <summary>
        /// 正在上传中 “刷新”
        /// </summary>
        public Visibility UploadLoadingVisible
        {
            get { return _uploadLoadingVisible; }
            // Same as SetProperty(ref ..., value); the type argument is only written out.
            set { this.SetProperty<Visibility>(ref _uploadLoadingVisible, value); }
        }

        /// <summary>
        /// 设置白屏的边距
        /// </summary>
        public Thickness ListBoxMargin
        {
            get { return _listBoxMargin; }
            set { this.SetProperty<Thickness>(ref _listBoxMargin, value); }
        }

        public long LastBriefingTime
        {
            // No change notification, so bindings do not refresh when this is stamped.
            get { return lastBriefingTime; }
            set { lastBriefingTime = value; }
        }

        public string RemainDaysEnNewLine
        {
            get { return _remainDaysEnNewLine; }
            set { SetProperty(ref _remainDaysEnNewLine, value); }
        }

        /// <summary>
        /// 是否展示TimeLine控件
        /// </summary>
        public Visibility TimeLineVisibility
        {
            get { return _timeLineVisibility; }
            set { SetProperty(ref _timeLineVisibility, value); }
        }

        /// <summary>
        /// 是否为最近删除相册
        /// </summary>
        public bool IsRecentlyDeletedAlbum
        {
            get { return _isRecentlyDeletedAlbum; }
            set { SetProperty(ref _isRecentlyDeletedAlbum, value); }
        }

        /// <summary>
        /// 这个类的初始设置都不要放在事件注册之前，否则会响应事件
        /// </summary>
        public GalleryUserControlViewModel()
        {
            if (ShareData.OtherUserProperties != null)
            {
                // Each step of the stored row-count setting removes two columns: 3 gives 6, 1
                // gives 10, 4 gives 4. Without user properties the field default of 6 stays and
                // the recycle text is not prepared.
                RowItemCount = (ShareData.OtherUserProperties.GalleryRowCount * (-2)) + 12;
                SetRecycleTextNewLine();
            }
            // Repeats the field initializer without notification; the instance is still under
            // construction.
            currentShowAblumId = DefaultSystemAlbumType.Pictures.ToString();
            // Attached before the commands and events below, in line with the rule that setup must
            // not run after handlers can respond.
            displaySource.CollectionChanged += DisplaySource_CollectionChanged;

            // Messenger registrations last for this instance's lifetime; nothing in this
            // constructor unregisters them.
            Messenger.Instance().Register<string>("ChangeCurrentDateCommand", ChangeCurrentDate);

            Messenger.Instance().Register("RecycleTextNewLine", SetRecycleTextNewLine);

            // Commands exist only after this point, so bindings that read them earlier see null.
            ShowDatePickerCommand = new RelayCommand(ShowDatePicker);
            CancelTotalItemCommand = new RelayCommand(CancelTotalItem);
            SelectBatchCommand = new RelayCommand<int>(SelectBatch);
            PopupRequest = new InteractionRequest<Notification>();
            SelectChangedCommand = new RelayCommand<ListBox>(SelectChanged);
            DownLoadCommand = new RelayCommand(Download);
            AlbumMoveCommand = new RelayCommand(AlbumMove);
            DeleteCommand = new RelayCommand(Delete);
            RecoverCommand = new RelayCommand(Recover);
            SelectAllChangedCommand = new RelayCommand<ListBox>(SelectAllChanged);
            UnloadedCommand = new RelayCommand(Unloaded);
            RetryCommand = new RelayCommand(Retry);
            EmptyCommand = new RelayCommand(ClearAllRecycle);
            TimeLineSkipCommand = new RelayCommand<double>(TimeLineSkip);
            BringViewToTopCommand = new RelayCommand(BringViewToTop);
            BringViewToBottomCommand = new RelayCommand(BringViewToBottom);
            UpdateSpaceCommand = new RelayCommand(UpdateSpace);

            //上传时显示“刷新”，上传成功或取消后显示“成功”，两秒后请求状态
            SyncHelper.StatusUpdate += SyncHelper_StatusUpdate;
            //上传成功 后更新界面“CloudState”字段
            SyncUploadFiles.Instance.UploadSuccess += SyncUploadFiles_UploadSuccess;
            //上传时判断原始文件是否存在(如果不存在添加失败)
            SyncUploadFiles.Instance.CheckExistFile += SyncUploadFiles_CheckExistFile;
            //上传时判断原始文件是否在上传队列中(如果已存在直接返回，不添加)
            SyncUploadFiles.Instance.HasThisFile += SyncUploadFiles_HasThisFile;

            // The token source is assigned before RefreshSuccessStatus starts on the thread pool;
            // the task is not awaited, so the constructor continues at once and its exceptions are
            // not observed here.
            _cancelTime = new CancellationTokenSource();
            Task.Run(RefreshSuccessStatus);
            // Runs after StatusUpdate is subscribed, so any status change it raises reaches
            // SyncHelper_StatusUpdate.
            SyncHelper.ResetStatus();

            //数据时序异步校验
            DataTimingCheck.OnLine += DataTimingCheck_OnLine;
            //在画廊界面显示之前计数图片和视频
            DisplayImageAndVideoCount();

            #region 简报处理

            // Briefing results arrive through these three handlers: file lists, single deletions
            // and the overall success or failure.
            BriefingHelper.Instance.UpdataLocalFiles += Instance_UpdataLocalFiles;
            BriefingHelper.Instance.DeleteFile += Instance_DeleteFile;
            LockOperation.UpdataSuccess += LockOperation_UpdataSuccess;

            #endregion

        }

        private void UpdateSpace()
        {
            // Bound to UpdateSpaceCommand; opens the space purchase window through the application
            // manager.
            AppManager.Instance.App.ShowPurchaseSpaceWindow();
        }

        private void BringViewToBottom()
        {
            // Scrolling is left to whichever view listens for this message name.
            Messenger.Instance().Notify("BringViewToBottom");
        }

        private void BringViewToTop()
        {
            // The message name differs from the command name; listeners subscribe to
            // "BackTofirstItem".
            Messenger.Instance().Notify("BackTofirstItem");
        }

        /// <summary>
        /// Success stamps LastBriefingTime and UpdataTime with the same current time and, during
        /// the first download, calls AllDownCompleted. Fail during the first download only raises
        /// allDownRequestFailed. Any other result changes nothing.
        /// </summary>
        private void LockOperation_UpdataSuccess(BriefingResult obj)
        {
            if (obj == BriefingResult.Success)
            {
                long time = TimeHelper.ConvertDateTimeToLong(DateTime.Now);
                LastBriefingTime = time;
                UpdataTime = time;
                if (ShareData.IsFirstDown)
                {
                    AllDownCompleted();
                }
            }
            else if (obj == BriefingResult.Fail)
            {
                if (ShareData.IsFirstDown)
                {
                    allDownRequestFailed = true;
                }
            }
        }

        private void Instance_DeleteFile(GalleryFile file)
        {
            // Removing from originalSource is delegated wholly to RemoveItemFromOriginalSource.
            RemoveItemFromOriginalSource(file);
        }

        /// <summary>
        /// 处理简报，将本地与简报不符文件进行去留
        /// </summary>
        /// <param name="files"></param>
        /// <param name="type"></param>
        private void Instance_UpdataLocalFiles(List<FileInfo> files, int type)
        {
            // The integer type is cast to BriefingServiceType; values other than SYN and SDSM are
            // ignored.
            switch ((BriefingServiceType)type)
            {
                case BriefingServiceType.SYN:
                    // Files with no recycleAlbumId are plain adds. A recycled file already present
                    // in originalSource by UniqueId goes to deleteInfos; an unknown recycled file
                    // goes to addAndModifiedInfos. Example: a recycled file not yet held locally
                    // is added with the true flag.
                    List<FileInfo> addInfos = new List<FileInfo>();
                    List<FileInfo> addAndModifiedInfos = new List<FileInfo>();
                    List<FileInfo> deleteInfos = new List<FileInfo>();
                    foreach (var item in files)
                    {
                        if (string.IsNullOrEmpty(item.recycleAlbumId))
                        {
                            addInfos.Add(item);
                        }
                        else
                        {
                            // A linear scan of originalSource for each file, so cost grows with
                            // both list sizes.
                            if (originalSource.Any(x => Equals(x.UniqueId, item.uniqueId)))
                            {
                                deleteInfos.Add(item);
                            }
                            else
                            {
                                addAndModifiedInfos.Add(item);
                            }
                        }
                    }
                    // Both add passes run before the delete pass, and each input file lands in
                    // exactly one of the three lists.
                    SyncAddItem(addInfos, false);
                    SyncAddItem(addAndModifiedInfos, true);
                    SyncDeleteItem(deleteInfos);
                    break;
                case BriefingServiceType.SDSM:
                    // The SDSM timestamp is taken from the full list before any item is processed.
                    SetSdsmTime(files);
                    // These three are deferred LINQ queries, evaluated only when the Sync* methods
                    // enumerate them. deleteFiles and restoreFiles split the list by
                    // recycleAlbumId and never overlap. A file can also match addAndRestoreFiles,
                    // whose originalSource and GalleryState test is made at enumeration time.
                    var deleteFiles = files.Where(x => !string.IsNullOrEmpty(x.recycleAlbumId));
                    var addAndRestoreFiles = files.Where(x => originalSource.Any(y => Equals(x.uniqueId, y.UniqueId) && y.GalleryState == default(GalleryState))); //进入回收站的文件会在这个地方传一次
                    var restoreFiles = files.Where(x => string.IsNullOrEmpty(x.recycleAlbumId));
                    // Order is modify, then delete, then recover; a change in SyncModifyItem can
                    // alter what addAndRestoreFiles yields if it is enumerated again later.
                    SyncModifyItem(addAndRestoreFiles);
                    SyncDeleteItem(deleteFiles);
                    SyncRecoverItem(restoreFiles);
                    break;
                default:
                    break;
            }
        }

        #endregion

        #endregion

        #region TimeLine
        #region Command
        /// <summary>
        /// 下拉拉动时间刻度
        /// </summary>
        public RelayCommand<double> TimeLineSkipCommand { get; private set; }

        /// <summary>
        /// Sends the distance from the slider's maximum, not the raw position: with a maximum of
        /// 100 and a position of 30, listeners receive 70.
        /// </summary>
        private void TimeLineSkip(double position)
        {
            Messenger.Instance().Notify("TimeLineSkip", (TimeLineMaxValue - position));
        }
        #endregion
        #endregion

        #region Event

        public event Action<List<DatePickerItem>> ShowDatePickerAction;

        public event Action<string> CreateErrorAction;

        public event Action CloseAlbumDetail;

        /// <summary>
        /// 显示“请关闭KNOX”的警告
        /// </summary>
        public event Action ShowCacheWarnning;
        #endregion

        #region Command

        public RelayCommand<int> SelectBatchCommand { get; set; }

        public RelayCommand CancelTotalItemCommand { get; set; }

        public RelayCommand ShowDatePickerCommand { get; set; }

        public RelayCommand<ListBox> SelectChangedCommand { get; set; }

        public RelayCommand DownLoadCommand { get; set; }

        public RelayCommand AlbumMoveCommand { get; set; }

        public RelayCommand DeleteCommand { get; set; }

        public RelayCommand RecoverCommand { get; set; }

        public RelayCommand<ListBox> SelectAllChangedCommand { get; set; }

        public RelayCommand UnloadedCommand { get; private set; }

        public RelayCommand EmptyCommand { get; set; }

        public RelayCommand RetryCommand { get; private set; }

        public RelayCommand BringViewToTopCommand { get; private set; }
        public RelayCommand BringViewToBottomCommand { get; private set; }
        public RelayCommand UpdateSpaceCommand { get; private set; }
        /// <summary>
        /// Created in the constructor; the view listens to it to show popup notifications.
        /// </summary>
        public InteractionRequest<Notification> PopupRequest { get; private set; }
        #endregion

        #region Method

        #region private Method

        /// <summary>
        /// Chooses a filter from currentShowAblumId and appends matches to displaySourceTemp,
        /// clearing selection flags on shown items. Begin and end are trace-logged with the album
        /// id. The Pictures early return skips the end log.
        /// </summary>
        private void AlbumDisplay()
        {
            LogHelper.WriteBeginTraceLog(ModuleType.Gallery, UpLogType.GalleryDisplayAlbum, GetType().Name, nameof(AlbumDisplay), Pairing.PairedWith("currentShowAblumId", currentShowAblumId));
            // Only Pictures is shown as date groups; every other album gets false here.
            IsDateGroupType = DefaultSystemAlbumType.Pictures.ToString().Equals(currentShowAblumId);
            if (IsDateGroupType)
            {
                //如果没有这个参数的话展示时间可能会遇到标记待删除导致seek时出现索引超出的错误
                GetAlbumsStatus.GetStatus(false);
                // When CheckCloudDeleteAll reports true, the view model is disposed and nothing is
                // loaded.
                if (CheckCloudDeleteAll())
                {
                    Dispose();
                    return;
                }

                // Pictures is loaded through ItemSourceOccupy rather than the AddItem loops used
                // by the other albums.
                ItemSourceOccupy(displaySourceTemp);
            }
            else if ("default-album-3".Equals(currentShowAblumId))
            {
                bool hasCloudDelete = false;
                // The purge cutoff is server time minus the retention days. Example: with 30
                // reserved days, anything recycled more than 30 days before server time is purged.
                // When the server time cannot be read, no item is purged and all recycled items
                // are shown.
                bool isTimeConvert = GetServerTime(out DateTime s);
                long clearTime = TimeHelper.ConvertDateTimeToLong(s.AddDays(-ShareData.RecycleFileReservedDays));
                // Only items with a RecycleTime, newest first. ToList takes a snapshot so flagging
                // items does not disturb the iteration.
                foreach (var item in originalSource.Where(x => x.RecycleTime > 0).OrderByDescending(x => x.RecycleTime).ToList())
                {
                    item.IsSelected = false;
                    item.IsTotalSelected = false;
                    //解决之前因为"彻底删除"导致的恢复项错误
                    if (item.RecycleTime < clearTime && isTimeConvert)
                    {
                        // Expired items are flagged deleted and left out of the list instead of
                        // being shown.
                        item.IsDeleted = true;
                        hasCloudDelete = true;
                    }
                    else
                    {
                        AddItem(GalleryItemType.ContentItem, item, displaySourceTemp, 0);
                    }
                }
                if (hasCloudDelete)
                {
                    // Mirrors the purge in the database for every row recycled before the cutoff,
                    // not only rows held in originalSource. The call is not awaited, so the album
                    // is displayed without waiting for it.
                    SQLiteDBHelper.Instance.ExecuteNonQueryAsync(string.Format("UPDATE GalleryFile SET IsDeleted=1,OperateTime={0} where RecycleTime>0 and RecycleTime<{1};", TimeHelper.ConvertDateTimeToLong(DateTime.Now), clearTime));
                }
            }
            else if (DefaultSystemAlbumType.Video.ToString().Equals(currentShowAblumId) || DefaultSystemAlbumType.Image.ToString().Equals(currentShowAblumId))
            {
                IOrderedEnumerable<GalleryFile> items;
                if (DefaultSystemAlbumType.Video.ToString().Equals(currentShowAblumId))
                {
                    //视频
                    items = originalSource.Where(x => !x.IsRecycle && x.MediaType == 2).OrderByDescending(x => x.SortTime);
                }
                else
                {
                    //图像
                    items = originalSource.Where(x => !x.IsRecycle && x.MediaType == 1).OrderByDescending(x => x.SortTime);
                }
                foreach (var item in items)
                {
                    item.IsSelected = false;
                    item.IsTotalSelected = false;
                    AddItem(GalleryItemType.ContentItem, item, displaySourceTemp, 0);
                }
            }
            else if (DefaultSystemAlbumType.RecentlyUpload.ToString().Equals(currentShowAblumId))
            {
                //近三个月

                var datetime = DateTime.Now.AddDays(-90);
                // The cutoff is 90 days before local time and inclusive: an item whose SortTime
                // equals it is still shown.
                var time = TimeHelper.ConvertDateTimeToLong(datetime);
                foreach (var item in originalSource.Where(x => !x.IsRecycle && x.SortTime >= time).OrderByDescending(x => x.SortTime))
                {
                    item.IsSelected = false;
                    item.IsTotalSelected = false;
                    AddItem(GalleryItemType.ContentItem, item, displaySourceTemp, 0);
                }
            }
            else
            {
                // Keeps originalSource order with no sorting, and clears selection on every item,
                // including ones it does not show.
                foreach (var item in originalSource)
                {
                    item.IsSelected = false;
                    item.IsTotalSelected = false;
                    if (DefaultSystemAlbumType.Favorite.ToString().Equals(currentShowAblumId))
                    {
                        // Favorites are collected from all albums, skipping recycled items.
                        if (!item.IsRecycle && item.IsFavorite)
                        {
                            AddItem(GalleryItemType.ContentItem, item, displaySourceTemp, 0);
                        }
                    }
                    else
                    {
                        // Any other id is treated as a user album, matched against AlbumId and
                        // excluding recycled items.
                        if (!item.IsRecycle && Equals(item.AlbumId, currentShowAblumId))
                        {
                            AddItem(GalleryItemType.ContentItem, item, displaySourceTemp, 0);
                        }
                    }
                }
            }
            LogHelper.WriteEndTraceLog(ModuleType.Gallery, UpLogType.GalleryDisplayAlbum, GetType().Name, nameof(AlbumDisplay), Pairing.PairedWith("currentShowAblumId", currentShowAblumId));
        }
        #endregion

        #endregion
    }
}
