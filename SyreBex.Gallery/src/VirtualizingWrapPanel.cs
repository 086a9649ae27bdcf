/*
 * Lays out gallery items as a virtualizing wrap grid: either a plain grid of fixed-size cells or,
 * when date grouping is on, runs of date header rows each followed by image rows, with every
 * grouped position derived from the group counts in GalleryUserControlViewModel. MeasureOverride
 * refreshes the extent through UpdateScrollInfo, realizes containers only for the visible index
 * range and discards the rest; ArrangeOverride places them, records header positions and restarts
 * a 100 ms timer. When that timer fires, ShowCurrent splits visible image items into those with a
 * cached thumbnail and those without and publishes each set as a work item. Two background loops
 * started on first load pick these up, one drawing cached thumbnails and one queuing downloads or
 * local thumbnail creation. Events from DownloadThumbnailHelper redraw matching children, and
 * messenger registrations let other views scroll the panel or toggle header selectors.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Gallery.ViewModel;
using SyreBex.Interface;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Service;
using SyreBex.Service.UpDownLoad;
using SyreBex.Utils.Helpers;
using SyreBex.Utils.STP;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace SyreBex.Gallery
{
    public partial class VirtualizingWrapPanel : VirtualizingPanel, IScrollInfo, IVirtualPannel
    {
        #region dependency property
        /// <summary>
        /// Cell width used to measure every child; it is registered as affecting measure and
        /// arrange, so changing it re-lays out the panel.
        /// </summary>
        public static readonly DependencyProperty ChildWidthProperty =
            DependencyProperty.RegisterAttached("ChildWidth", typeof(double), typeof(VirtualizingWrapPanel), new FrameworkPropertyMetadata(double.Parse("200"), FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        public static readonly DependencyProperty ChildHeightProperty =
            DependencyProperty.RegisterAttached("ChildHeight", typeof(double), typeof(VirtualizingWrapPanel), new FrameworkPropertyMetadata(double.Parse("200"), FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Distance moved by LineUp, LineDown and the wheel methods; the default is 10.
        /// </summary>
        public static readonly DependencyProperty ScrollOffsetProperty =
            DependencyProperty.RegisterAttached("ScrollOffset", typeof(int), typeof(VirtualizingWrapPanel), new PropertyMetadata(10));

        /// <summary>
        /// Number of columns. CalculateChildrenPerRow returns it unchanged, so all row arithmetic
        /// uses this value rather than the available width. GetRowCount divides by it, so it has to
        /// be at least one.
        /// </summary>
        public static readonly DependencyProperty ItemCountPerRowProperty =
            DependencyProperty.RegisterAttached("ItemCountPerRow", typeof(int), typeof(VirtualizingWrapPanel), new PropertyMetadata(2));

        public static readonly DependencyProperty FirstDateProperty =
            DependencyProperty.RegisterAttached("FirstDate", typeof(string), typeof(VirtualizingWrapPanel));

        public static readonly DependencyProperty IsDateGroupTypeProperty =
            DependencyProperty.RegisterAttached("IsDateGroupType", typeof(bool), typeof(VirtualizingWrapPanel), new PropertyMetadata(true));

        public static readonly DependencyProperty CurrentAlbumIdProperty =
        DependencyProperty.RegisterAttached("CurrentAlbumId", typeof(string), typeof(VirtualizingWrapPanel), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Read during arrange to show the selector text block on header rows; the header
        /// visibility handlers leave selectors alone while it is true.
        /// </summary>
        public static readonly DependencyProperty IsMultiSelectProperty =
            DependencyProperty.RegisterAttached("IsMultiSelect", typeof(bool), typeof(VirtualizingWrapPanel), new PropertyMetadata(false));

        #endregion

        #region dependency

        public bool IsMultiSelect
        {
            get
            {
                return (bool)GetValue(IsMultiSelectProperty);
            }

            set
            {
                SetValue(IsMultiSelectProperty, value);
            }
        }

        public string CurrentAlbumId
        {
            get
            {
                return GetValue(CurrentAlbumIdProperty) as string;
            }

            set
            {
                SetValue(CurrentAlbumIdProperty, value);
            }
        }

        public bool IsDateGroupType
        {
            get
            {
                return (bool)GetValue(IsDateGroupTypeProperty);
            }

            set
            {
                SetValue(IsDateGroupTypeProperty, value);
            }
        }

        public string FirstDate
        {
            get
            {
                return GetValue(FirstDateProperty).ToString();
            }

            set
            {
                SetValue(FirstDateProperty, value);
            }
        }

        public int ItemCountPerRow
        {
            get
            {
                return Convert.ToInt32(GetValue(ItemCountPerRowProperty));
            }

            set
            {
                SetValue(ItemCountPerRowProperty, value);
            }
        }

        public int ScrollOffset
        {
            get { return Convert.ToInt32(GetValue(ScrollOffsetProperty)); }
            set { SetValue(ScrollOffsetProperty, value); }
        }

        public double ChildWidth
        {
            get { return Convert.ToDouble(GetValue(ChildWidthProperty)); }
            set { SetValue(ChildWidthProperty, value); }
        }

        public double ChildHeight
        {
            get { return Convert.ToDouble(GetValue(ChildHeightProperty)); }
            set { SetValue(ChildHeightProperty, value); }
        }

        #endregion

        #region variables
        private readonly int hignQualityDecodePixel = 300;

        /// <summary>
        /// Decode width given to every BitmapImage in DrawImage, so each thumbnail is decoded 300
        /// pixels wide whatever the file's size.
        /// </summary>
        private readonly int lowQualityDecodePixel = 300;

        /// <summary>
        /// Height reserved for each date header row in grouped mode; every position formula adds
        /// one of these per group before that group's image rows.
        /// </summary>
        private readonly double dateItemHeight = 40;

        private readonly AutoResetEvent queueWaitHandle = new AutoResetEvent(false);

        /// <summary>
        /// Debounce timer: arrange restarts it, and once 100 ms pass without a restart, ShowCurrent
        /// runs and stops it. Being static, it is shared by all instances of the panel.
        /// </summary>
        private static DispatcherTimer displayTimer = new DispatcherTimer();

        /// <summary>
        /// Toggled by the StartOrCancelDownload message. While false, DownLoadOrCreateImage
        /// consumes new download batches without queuing them.
        /// </summary>
        private bool _candownload = true;

        /// <summary>
        /// Latest batch of visible items whose thumbnails are already cached. ShowCurrent writes it
        /// on the UI thread, and the DrawHandle loop draws it and marks it done.
        /// </summary>
        private DisplayScreenWorkItem displayScreenWorkItems;

        /// <summary>
        /// Latest batch of visible items with no cached thumbnail. ShowCurrent writes it, and the
        /// download loop polls it every 100 ms, skipping it once its id matches
        /// currentDownWorkItemId.
        /// </summary>
        private DisplayScreenWorkItem downloadOrCreateWorkItems;

        /// <summary>
        /// Serializes DrawHandle passes; because it is static, it is shared across instances.
        /// </summary>
        private static object locker = new object();

        /// <summary>
        /// Starts true so the first arrange restarts the display timer; SetVerticalOffset sets it
        /// and ArrangeOverride clears it.
        /// </summary>
        private bool isMouseWheel = true;

        /// <summary>
        /// Id of the newest cached-thumbnail batch. DrawHandle stops drawing a batch as soon as
        /// ShowCurrent replaces this id, so a superseded batch is abandoned part-way.
        /// </summary>
        private string currentWorkItemId = string.Empty;

        /// <summary>
        /// Id of the last download batch handed to the thread pool, so the same batch is never
        /// queued twice.
        /// </summary>
        private string currentDownWorkItemId = string.Empty;

        private int itemChangeIndex = -1;

        /// <summary>
        /// Header grids placed in the last arrange pass, each mapped to its top position in content
        /// coordinates before the top margin; used to decide which header's selector to show.
        /// </summary>
        private Dictionary<Grid, double> titlePositionDictionary = new Dictionary<Grid, double>();

        /// <summary>
        /// Top margin added to the extent and to the Y of every arranged rectangle.
        /// </summary>
        private const int topHeight = 32;

        /// <summary>
        /// Scroll direction, "Up" or "Down", set by ScrollChanged; ShowCurrent consumes it for the
        /// scroll-page log and then clears it.
        /// </summary>
        private string direct;

        private double chileHeightTemp;

        /// <summary>
        /// Last vertical offset as a fraction of extent height; used to detect scroll direction and
        /// to restore the relative position after a resize.
        /// </summary>
        private double percent;

        /// <summary>
        /// Handle of the last queued download job; it is cancelled before a newer batch is queued.
        /// </summary>
        private IWorkItemResult workItemResult;
        #endregion

        #region constructors
        /// <summary>
        /// Installs the translate transform, publishes this instance through AppManager, subscribes
        /// to messenger commands and thumbnail helper events, and hooks the display timer. Download
        /// and creation events share one handler, because both mean a thumbnail file for that id
        /// may now exist in the cache.
        /// </summary>
        public VirtualizingWrapPanel()
        {
            RenderTransform = trans;
            AppManager.Instance.VirtualPannel = this;
            Messenger.Instance().Register<int>("ChangeScrollLoacation", ChangeScrollLoacation);
            Messenger.Instance().Register("BackTofirstItem", BackToFirstIndex);
            Messenger.Instance().Register<double>("SetDateTextVisible", SetDateTextVisible);
            Messenger.Instance().Register("HiddenDateText", HiddenDateText);
            Messenger.Instance().Register<bool>("MultiSelectChange", MultiSelectChange);
            Messenger.Instance().Register<bool>("StartOrCancelDownload", StartOrCancelDownload);
            Messenger.Instance().Register<double>("TimeLineSkip", TimeLineSkip);
            Messenger.Instance().Register("BringViewToBottom", BringViewToBottom);
            Messenger.Instance().Register("LoadingAlbumPageCommand", ChangeLangModifyDate);
            DownloadThumbnailHelper.HasDownLoadEvent += DownloadThumbnailHelper_HasDownLoadEvent;
            DownloadThumbnailHelper.HasCreatedEvent += DownloadThumbnailHelper_HasDownLoadEvent;
            DownloadThumbnailHelper.HasThumbRotated += DownloadThumbnailHelper_HasThumbRotated;
            displayTimer.Tick += new EventHandler(ShowCurrent);
            displayTimer.Interval = TimeSpan.FromMilliseconds(100);
            Loaded += VirtualizingWrapPanel_Loaded;
        }

        /// <summary>
        /// Requests an offset equal to the full extent, which SetVerticalOffset clamps to extent
        /// minus viewport, then reports the position with the last argument true.
        /// </summary>
        private void BringViewToBottom()
        {
            SetVerticalOffset(extent.Height);
            AppManager.Instance.Gallery.RefreshExtendHeight(extent.Height, offset.Y, 0, true);
        }

        /// <summary>
        /// May be raised on any thread, so the scan is queued to the dispatcher, and the catch
        /// covers only the scheduling. Unlike the download handler, it matches on either UniqueId
        /// or Guid and redraws even when a picture is already shown, so the rotated thumbnail
        /// replaces the old one.
        /// </summary>
        private void DownloadThumbnailHelper_HasThumbRotated(string uniqueId)
        {
            try
            {
                Dispatcher.BeginInvoke(new System.Action(() =>
            {
                foreach (UIElement child in this.InternalChildren)
                {
                    // Only the container's first direct visual child of type Grid is examined;
                    // containers without one are skipped.
                    Grid grid = GetChildObjects<Grid>(child);
                    if (grid != null)
                    {
                        GalleryFile model = grid.DataContext as GalleryFile;
                        if (model != null && model.UniqueId != null && model.GalleryItemType == GalleryItemType.Image)
                        {
                            if (Equals(uniqueId, model.UniqueId) || Equals(uniqueId, model.Guid))
                            {
                                var filePath = ShareData.CacheThumbNailFolder + uniqueId;
                                if (ExistIntactFile(filePath) && grid.FindName("image") is Image)
                                {
                                    DrawImage(filePath, child);
                                }
                            }
                        }
                    }
                }
            }));
            }
            catch (ThreadStartException exception)
            {
                LogHelper.WriteErrorLog(exception.Message);
            }
        }

        /// <summary>
        /// For each realized Day header (no UniqueId), writes another value to DateText and then
        /// restores the original. The setter thus sees two changes while the stored value ends
        /// where it started. This runs when the LoadingAlbumPageCommand message arrives.
        /// </summary>
        private void ChangeLangModifyDate()
        {
            try
            {
                Dispatcher.BeginInvoke(new System.Action(() =>
            {
                foreach (UIElement child in this.InternalChildren)
                {
                    Grid grid = GetChildObjects<Grid>(child);
                    if (grid != null)
                    {
                        GalleryFile model = grid.DataContext as GalleryFile;
                        if (model != null && model.UniqueId == null && model.GalleryItemType == GalleryItemType.Day)
                        {
                            int temp = 0;
                            temp = model.DateText;
                            model.DateText = 20190101;
                            model.DateText = temp;
                        }
                    }
                }
            }));
            }
            catch (ThreadStartException exception)
            {
                LogHelper.WriteErrorLog(exception.Message);
            }
        }

        /// <summary>
        /// Timeline offsets arrive in content units and are clamped by SetVerticalOffset.
        /// </summary>
        private void TimeLineSkip(double obj)
        {
            SetVerticalOffset(obj);
        }

        #endregion

        /// <summary>
        /// Called every 100 ms from the first background loop. The batch id is recorded before
        /// _candownload is checked, so a batch seen while downloads are off is not retried when
        /// they resume. Each new batch cancels the previous pool job first.
        /// </summary>
        private void DownLoadOrCreateImage()
        {
            try
            {
                if (downloadOrCreateWorkItems != null)
                {
                    DisplayScreenWorkItem value = downloadOrCreateWorkItems as DisplayScreenWorkItem;
                    if (Equals(value.screenWorkId, currentDownWorkItemId))
                    {
                        return;
                    }

                    currentDownWorkItemId = value.screenWorkId;
                    if (workItemResult != null)
                    {
                        workItemResult.Cancel(true);
                    }

                    // Keyed by GalleryFile, so the same file appearing twice in a batch makes Add
                    // throw, and the outer catch drops the whole batch.
                    Dictionary<GalleryFile, UIElement> workItem = new Dictionary<GalleryFile, UIElement>();
                    if (value.batchWorks.Count > 0)
                    {
                        foreach (List<WorkItem> batchwork in value.batchWorks)
                        {
                            foreach (WorkItem item in batchwork)
                            {
                                workItem.Add(item.file, item.uiElement);
                            }
                        }

                        if (workItem.Count > 0 && _candownload)
                        {
                            // don't need to removed thread from pool instance of blocking model
                            workItemResult = ThreadManager.Pool.QueueWorkItem(DownLoadOrCreateThumbNail, workItem, WorkItemPriority.Highest);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// Called about every 10 ms from the second background loop. Before each inner list it
        /// checks that the batch id still equals currentWorkItemId. If ShowCurrent has replaced it,
        /// the loop stops and the batch stays not done; the field already points at the newer
        /// batch, so the next pass draws that one. A batch marked done is not drawn again.
        /// </summary>
        private void DrawHandle()
        {
            lock (locker)
            {
                try
                {
                    if (displayScreenWorkItems != null && !displayScreenWorkItems.hasDone)
                    {
                        DisplayScreenWorkItem value = displayScreenWorkItems as DisplayScreenWorkItem;
                        if (value.batchWorks.Count > 0)
                        {
                            bool hasDone = true;
                            foreach (List<WorkItem> batchwork in value.batchWorks)
                            {
                                if (!Equals(value.screenWorkId, currentWorkItemId))
                                {
                                    hasDone = false;
                                    break;
                                }

                                foreach (WorkItem item in batchwork)
                                {
                                    string fileName = string.Empty;
                                    // Looks the file up again because it may have been deleted, or
                                    // found empty, since ShowCurrent classified it.
                                    fileName = IsExistFile(item.file);
                                    if (!string.IsNullOrEmpty(fileName))
                                    {
                                        DrawImage(fileName, item.uiElement);
                                    }
                                }
                            }

                            if (hasDone)
                            {
                                value.hasDone = true;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void StartOrCancelDownload(bool canDownLoad)
        {
            _candownload = canDownLoad;
        }

        /// <summary>
        /// The two background loops start here and run until ShareData.TaskCancelToken is
        /// cancelled. Only the first Loaded event starts them.
        /// </summary>
        private void VirtualizingWrapPanel_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= VirtualizingWrapPanel_Loaded;
            // ScrollOwner has to be assigned by the hosting ScrollViewer before Loaded fires.
            // MeasureOverride later sets the visibility again based on the grouping mode.
            ScrollOwner.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            ScrollOwner.ScrollChanged += new ScrollChangedEventHandler(ScrollOwner_ScrollChanged);
            // Polls for download batches every 100 ms until the shared token is cancelled.
            Task.Factory.StartNew(new System.Action(() =>
            {
                while (!ShareData.TaskCancelToken.IsCancellationRequested)
                {
                    Thread.Sleep(100);
                    DownLoadOrCreateImage();
                }
            }), CancellationToken.None, TaskCreationOptions.PreferFairness, TaskScheduler.Current);
            // Draws cached thumbnails about every 10 ms; concurrent DrawHandle calls are
            // serialized by the static locker.
            Task.Factory.StartNew(new System.Action(() =>
            {
                while (!ShareData.TaskCancelToken.IsCancellationRequested)
                {
                    DrawHandle();
                    System.Threading.Thread.Sleep(10);
                }
            }), CancellationToken.None, TaskCreationOptions.PreferFairness, TaskScheduler.Current);
        }

        public bool IsMouseWheel
        {
            get
            {
                return isMouseWheel;
            }

            set
            {
                isMouseWheel = value;
            }
        }

        /// <summary>
        /// Example: an owner offset of 500 in an extent of 2000 gives 0.25, and a previous value of
        /// 0.3 makes direct "Up". Equal fractions leave the previous direction in place.
        /// </summary>
        private void ScrollOwner_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            chileHeightTemp = ChildHeight;
            double currentPercent = 0;
            if (ExtentHeight != 0)
            {
                currentPercent = e.VerticalOffset / ExtentHeight;
            }
            else
            {
                currentPercent = 0;
            }

            if (percent.CompareTo(currentPercent) != 0)
            {
                direct = percent.CompareTo(currentPercent) > 0 ? "Up" : "Down";
            }

            percent = currentPercent;
        }

        /// <summary>
        /// Handles both downloaded and locally created thumbnails. An image item is drawn only when
        /// its UniqueId equals the id and its Image has no source yet, so an existing picture is
        /// never replaced here.
        /// </summary>
        private void DownloadThumbnailHelper_HasDownLoadEvent(string uniqueId)
        {
            try
            {
                Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    foreach (UIElement child in this.InternalChildren)
                    {
                        Grid grid = GetChildObjects<Grid>(child);
                        if (grid != null)
                        {
                            GalleryFile model = grid.DataContext as GalleryFile;
                            if (model != null && model.UniqueId != null && model.GalleryItemType == GalleryItemType.Image && Equals(uniqueId, model.UniqueId))
                            {
                                var filePath = ShareData.CacheThumbNailFolder + uniqueId;
                                if (ExistIntactFile(filePath))
                                {
                                    Image image = grid.FindName("image") as Image;
                                    if (image != null && image.Source == null)
                                    {
                                        DrawImage(filePath, child);
                                    }
                                }
                            }
                        }
                    }
                }));
            }
            catch (ThreadStartException)
            {
            }
        }

        #region measure

        /// <summary>
        /// Walks date groups in key order, adding each group's header height and row heights, and
        /// returns the key of the first group whose bottom edge is at or below the offset; returns
        /// empty past the last group or on error. Example with 2 per row, header 40, child 200 and
        /// groups of 3 and 2 items: the bottoms are 440 and 680, so 500 returns the second key. The
        /// top margin is not part of these positions.
        /// </summary>
        public string GetDateByMouse(double scrollOffsetY)
        {
            int childrenPerRow = CalculateChildrenPerRow();
            double tempHeight = 0;
            int rowIndex = 0;
            int beforeItemsCount = 0;
            int beforeMonthItemCount = 0;
            int beforeMonthIndex = 0;
            try
            {
                var keysConInt = GalleryUserControlViewModel.GetDateGroupDictionaryKeyList();
                for (int index = 0; index < keysConInt.Length; index++)
                {
                    try
                    {
                        int count = 0;
                        if (GalleryUserControlViewModel.DateGroupCountDictionary.ContainsKey(keysConInt[index]))
                        {
                            count = GalleryUserControlViewModel.DateGroupCountDictionary[keysConInt[index]];
                        }

                        var dateItemHeight = this.dateItemHeight;
                        tempHeight = tempHeight + GetRowCount(count, childrenPerRow) * ChildHeight;
                        var div = (index + 1) * dateItemHeight + tempHeight;
                        if (scrollOffsetY <= div)
                        {
                            return keysConInt[index].ToString();
                        }

                        rowIndex = rowIndex + 1 + GetRowCount(count, childrenPerRow);
                        beforeItemsCount += count;
                        beforeMonthIndex++;
                    }
                    catch
                    {
                    }
                }

                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Example with header 40, child 200 and 2 per row: if the second key matches and the first
        /// group has 3 items, the target is 40 + 400 + 40 = 480, the top of the second group's
        /// image rows rather than its header. A key missing from the count dictionary throws inside
        /// the inner try and adds no height.
        /// </summary>
        private void ChangeScrollLoacation(int obj)
        {
            try
            {
                var keysConInt = GalleryUserControlViewModel.GetDateGroupDictionaryKeyList();

                double originHeight = 0;
                double beforeHeight = 0;
                for (var index = 0; index < keysConInt.Length; index++)
                {
                    try
                    {
                        // This is a substring match, and the first matching key sets the offset.
                        // Only earlier non-matching groups add to the running heights.
                        if (keysConInt[index].ToString().Contains(obj.ToString()))
                        {
                            var target = originHeight + beforeHeight + dateItemHeight;
                            SetVerticalOffset(target);
                            break;
                        }
                        else
                        {
                            beforeHeight += GetRowCount(GalleryUserControlViewModel.DateGroupCountDictionary[keysConInt[index]], CalculateChildrenPerRow()) * ChildHeight;
                            originHeight += dateItemHeight;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch(Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.Debug, new Dictionary<string, object>(1) { { "ChangeScrollLoacation", ex.Message } });
                LogHelper.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Runs on the dispatcher thread and stops the timer, so it fires once per burst of
        /// arranges. Each non-empty list replaces the previous batch under a fresh Guid id; an
        /// empty list leaves the earlier batch in place. Uncached items are published only when the
        /// view model reports enough cache space.
        /// </summary>
        private void ShowCurrent(object sender, EventArgs e)
        {
            displayTimer.Stop();
            List<WorkItem> needDownLoadList = new List<WorkItem>();
            List<WorkItem> existImagesList = new List<WorkItem>();
            // Invoke runs synchronously, so both lists are complete before they are published
            // below.
            this.Dispatcher.Invoke(() =>
            {
                foreach (UIElement child in this.InternalChildren)
                {
                    Grid grid = GetChildObjects<Grid>(child);
                    if (grid != null)
                    {
                        GalleryFile model = grid.DataContext as GalleryFile;
                        if (model != null && model.GalleryItemType == GalleryItemType.Image)
                        {
                            if (!string.IsNullOrEmpty(IsExistFile(model)))
                            {
                                WorkItem fileModel = new WorkItem { file = model, uiElement = child };
                                existImagesList.Add(fileModel);
                            }
                            else
                            {
                                WorkItem fileModel = new WorkItem { file = model, uiElement = child };
                                needDownLoadList.Add(fileModel);
                            }
                        }
                    }
                }
            });
            if (existImagesList.Count > 0)
            {
                currentWorkItemId = Guid.NewGuid().ToString();
                DisplayScreenWorkItem value = new DisplayScreenWorkItem(existImagesList, currentWorkItemId);
                displayScreenWorkItems = value;
            }

            if (needDownLoadList.Count > 0 && GalleryUserControlViewModel.IsCacheEnough)
            {
                DisplayScreenWorkItem value = new DisplayScreenWorkItem(needDownLoadList, Guid.NewGuid().ToString());
                downloadOrCreateWorkItems = value;
            }
            // Logs one scroll-page event per recorded direction, with the number of visible image
            // items, then clears the direction.
            if (!string.IsNullOrEmpty(direct))
            {
                AppManager.Instance.GalleryAlbums.OperateScrollPageLog(direct, existImagesList.Count + needDownLoadList.Count);
                direct = null;
            }
        }

        /// <summary>
        /// Prefers a thumbnail cached under UniqueId and falls back to one cached under Guid;
        /// returns an empty string when neither exists as a non-empty file.
        /// </summary>
        private string IsExistFile(GalleryFile file)
        {
            string path = ShareData.CacheThumbNailFolder ;            
            if (ExistIntactFile(path + file.UniqueId))
            {
                return path + file.UniqueId;
            }
            else if (ExistIntactFile(path + file.Guid))
            {
               return path + file.Guid;
            }
            return string.Empty;
        }

        /// <summary>
        /// Treats a zero-byte file as missing and deletes it, so later passes handle that item as
        /// uncached. Any exception is logged and reported as missing.
        /// </summary>
        private bool ExistIntactFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    FileInfo info = new FileInfo(path);
                    if (info.Length == 0)
                    {
                        LogHelper.WriteDebugLog("Delete 0 byte file path:{0}", path);
                        DeleteFile(path);
                    }
                    else
                    {
                        return true;
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.Debug, new Dictionary<string, object>(1) { { "ExistIntactFile", ex.Message } });
                LogHelper.WriteErrorLog(ex);
                return false;
            }
        }

        /// <summary>
        /// Runs on a pool thread. Items that DistinctionImages handles locally come back null and
        /// are dropped; the rest go to QueryUrl in one request. AsParallel does not keep the
        /// dictionary's order. Cancellation and thread aborts are swallowed silently.
        /// </summary>
        private void DownLoadOrCreateThumbNail(Dictionary<GalleryFile, UIElement> tempDic)
        {
            try
            {
                if (tempDic == null)
                {
                    return;
                }

                List<GalleryFile> models = tempDic.AsParallel().Select(x =>
                {
                    return DistinctionImages(x.Key, x.Value);
                }).Where(x => x != null).ToList();
                DownloadThumbnailHelper.QueryUrl(models, "1");
            }
            catch (OperationCanceledException)
            {
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.Debug, new Dictionary<string, object>(1) { { "DownLoadOrCreateThumbNail", ex.Message } });
                LogHelper.WriteErrorLog(ex);
            }
        }

        private int GetItemCount(DependencyObject element)
        {
            // GetItemsOwner returns null when the panel is not an items host, so this assumes the
            // panel sits inside an ItemsControl.
            ItemsControl itemsControl = ItemsControl.GetItemsOwner(element);
            if (!itemsControl.HasItems)
            {
                return 0;
            }

            return itemsControl.Items.Count;
        }

        private int CalculateChildrenPerRow()
        {
            return ItemCountPerRow;
        }

        /// <summary>
        /// Width is columns times ChildWidth in both modes, ignoring the available size. Grouped
        /// height counts the rows of every group found in the dictionary, one header per group, and
        /// the 32-unit margin: 2 per row, child 200 and groups of 3 and 2 items give 600 + 80 + 32
        /// = 712. Ungrouped height is ceil(items / per row) rows plus the margin, so 5 items at 2
        /// per row give 3 × 200 + 32. Errors yield an empty extent.
        /// </summary>
        private Size CalculateExtent(Size availableSize, int itemsCount)
        {
            int childrenPerRow = CalculateChildrenPerRow();
            try
            {
                if (GalleryUserControlViewModel.IsDateGroupTypeForVirtual)
                {
                    int count = 0;
                    int columnCount = 0;
                    int thisYearRowCount = 0;
                    int thisYearItemCount = 0;
                    string thisYearText = string.Empty;

                    var keysConInt = GalleryUserControlViewModel.GetDateGroupDictionaryKeyList();
                    if (keysConInt != null && keysConInt.Length > 0)
                    {
                        // The first four characters of the first key's text form the leading
                        // prefix; a shorter key makes Substring throw, which ends in an empty
                        // extent.
                        thisYearText = keysConInt[0].ToString().Substring(0, 4);
                        for (int index = 0; index < keysConInt.Length; index++)
                        {
                            if (GalleryUserControlViewModel.DateGroupCountDictionary.ContainsKey(keysConInt[index]))
                            {
                                columnCount += GetRowCount(GalleryUserControlViewModel.DateGroupCountDictionary[keysConInt[index]], childrenPerRow);
                                count++;
                                if (keysConInt[index].ToString().StartsWith(thisYearText))
                                {
                                    thisYearRowCount++;
                                    // Holds the running row total as of the last group sharing the
                                    // prefix, while thisYearRowCount counts those groups and
                                    // therefore their headers.
                                    thisYearItemCount = columnCount;
                                }
                            }
                        }

                        double height = ChildHeight * columnCount + count * dateItemHeight + topHeight;
                        double thisYearHeight = ChildHeight * thisYearItemCount + thisYearRowCount * dateItemHeight + topHeight;
                        CalculateTopYearPercent(thisYearHeight, height);
                    }

                    return new Size(childrenPerRow * ChildWidth, ChildHeight * columnCount + count * dateItemHeight + topHeight);
                }
                else
                {
                    return new Size(childrenPerRow * ChildWidth, ChildHeight * Math.Ceiling(Convert.ToDouble(itemsCount) / childrenPerRow) + topHeight);
                }
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.Debug, new Dictionary<string, object>(1) { { "CalculateExtent", ex.Message } });
                LogHelper.WriteErrorLog(ex);
                return new Size(0, 0);
            }
        }

        private void CalculateTopYearPercent(double height, double totalHeight)
        {
            double percent = height / totalHeight;
            AppManager.Instance.Gallery.TimeLineTopYearChange(percent);
        }

        /// <summary>
        /// Publishes the current scroll state to ShareData before recomputing, so those values
        /// reflect the previous pass. canScroll is compared against the previous viewport, which is
        /// updated afterwards. When the extent changes and the offset would leave space below the
        /// content, the offset is pulled back and returned through offsetY with true, without
        /// touching the transform. Example: viewport 600, offset 1500, new extent 1800 gives 1200.
        /// When content fits, the offset is reset through SetVerticalOffset.
        /// </summary>
        private bool UpdateScrollInfo(Size availableSize, out double offsetY)
        {
            ShareData.ScrollViewerOffset = offset.Y;
            ShareData.ScrollViewerExtendHeight = ExtentHeight;
            ShareData.ScrollViewerScrollableHeight = ScrollOwner.ScrollableHeight;
            ShareData.ScrollViewerVerticalScrollBarVisibility = ScrollOwner.VerticalScrollBarVisibility;
            offsetY = 0;
            bool valueChanged = false;
            Size newExtent = CalculateExtent(availableSize, GetItemCount(this));

            bool canScroll = newExtent.Height > viewPort.Height;
            Messenger.Instance().Notify("ScrollViewMoveCommand", canScroll);

            if (newExtent != extent)
            {
                extent = newExtent;
                if (VerticalOffset + viewPort.Height > extent.Height && extent.Height > viewPort.Height)
                {
                    valueChanged = true;
                    double newVerticalOffset = extent.Height - viewPort.Height;
                    offsetY = newVerticalOffset;
                    offset.Y = offsetY;
                }
                else if (extent.Height <= viewPort.Height)
                {
                    SetVerticalOffset(0);
                }
                if (ScrollOwner != null)
                {
                    ScrollOwner.InvalidateScrollInfo();
                }
            }

            if (availableSize != viewPort)
            {
                viewPort = availableSize;
                ScrollOwner.InvalidateScrollInfo();
            }

            AppManager.Instance.Gallery.RefreshExtendHeight(newExtent.Height, offset.Y, 0, false);
            return valueChanged;
        }

        /// <summary>
        /// Grouped mode asks GetFirstIndex for the entry at the top edge and one past the entry at
        /// the bottom edge. Ungrouped mode takes whole rows touched by the viewport: child 200, 2
        /// per row, offset 450 and viewport 600 give rows 2 to 5, indexes 4 to 11, clipped to the
        /// item count. With no items lastIndex becomes -1, so nothing is generated.
        /// </summary>
        private void GetVisiableRange(ref int firstIndex, ref int lastIndex)
        {
            if (GalleryUserControlViewModel.IsDateGroupTypeForVirtual)
            {
                firstIndex = GetFirstIndex(offset.Y, true);
                lastIndex = GetFirstIndex(offset.Y + viewPort.Height, false) - 1;
                int count = GetItemCount(this);
                if (lastIndex >= count)
                {
                    lastIndex = count - 1;
                }

                return;
            }

            if (ChildHeight == 0)
            {
                firstIndex = 0;
                lastIndex = 0;
                return;
            }

            int childrenPerRow = CalculateChildrenPerRow();
            firstIndex = Convert.ToInt32(Math.Floor(offset.Y / ChildHeight)) * childrenPerRow;
            lastIndex = Convert.ToInt32(Math.Ceiling((offset.Y + viewPort.Height) / ChildHeight)) * childrenPerRow - 1;
            int itemsCount = GetItemCount(this);
            if (lastIndex >= itemsCount)
            {
                lastIndex = itemsCount - 1;
            }
        }

        /// <summary>
        /// Maps a content position to a flat list index in grouped mode, where each group
        /// contributes one header entry followed by its items. A position on a header returns that
        /// header's index; otherwise image rows are counted, floor for the top edge and ceiling for
        /// the bottom, and tmp rows map to header + tmp × per-row + 1. Example, 2 per row, header
        /// 40, child 200, first group 3 items: offset 250 gives tmp 1 and index 3. Past every group
        /// it returns the total entry count.
        /// </summary>
        public int GetFirstIndex(double scrollOffsetY, bool isFirstIndex)
        {
            bool isGetIndex = false;
            int childrenPerRow = CalculateChildrenPerRow();
            double tempHeight = 0;
            double heightRecord = 0;
            int rowIndex = 0;
            int beforeItemsCount = 0;
            int beforeMonthItemCount = 0;
            int beforeMonthIndex = 0;
            int result = 0;
            try
            {
                var keysConInt = GalleryUserControlViewModel.GetDateGroupDictionaryKeyList();
                for (int index = 0; index < keysConInt.Length; index++)
                {
                    try
                    {
                        int count = 0;
                        if (GalleryUserControlViewModel.DateGroupCountDictionary.ContainsKey(keysConInt[index]))
                        {
                            count = GalleryUserControlViewModel.DateGroupCountDictionary[keysConInt[index]];
                        }

                        heightRecord = tempHeight + dateItemHeight * index;
                        beforeMonthItemCount = index;
                        tempHeight = tempHeight + GetRowCount(count, childrenPerRow) * ChildHeight;
                        var div = (index + 1) * dateItemHeight + tempHeight;
                        if (scrollOffsetY <= div)
                        {
                            isGetIndex = true;
                            var target = scrollOffsetY - heightRecord;
                            if (target < dateItemHeight)
                            {
                                return beforeItemsCount + beforeMonthItemCount;
                            }

                            int tmp = 0;
                            target = target - dateItemHeight;
                            if (isFirstIndex)
                            {
                                tmp = (int)Math.Floor(target / ChildHeight);
                            }
                            else
                            {
                                tmp = (int)Math.Ceiling(target / ChildHeight);
                            }

                            if (tmp >= 1)
                            {
                                return beforeItemsCount + beforeMonthItemCount + tmp * ItemCountPerRow + 1;
                            }

                            return beforeItemsCount + beforeMonthItemCount;
                        }

                        rowIndex = rowIndex + 1 + GetRowCount(count, childrenPerRow);
                        beforeItemsCount += count;
                        beforeMonthIndex++;
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
                return result;
            }


            if (!isGetIndex)
            {
                return beforeItemsCount + beforeMonthIndex;
            }

            return 0;
        }

        /// <summary>
        /// Ceiling division: 5 items at 2 per row give 3 rows, 4 give 2, and 0 give 0.
        /// </summary>
        public int GetRowCount(int count, int childPerRow)
        {
            if (count % childPerRow != 0)
            {
                return count / childPerRow + 1;
            }

            return count / childPerRow;
        }

        /// <summary>
        /// Reads the file into memory with OnLoad caching, so the file is not held open, and
        /// freezes the bitmap so a background loop can build it and hand it to the UI thread. Only
        /// the assignment to the child's named parts is dispatched. Files that fail to decode are
        /// deleted so later passes treat them as uncached; I/O conflicts are only logged.
        /// </summary>
        private void DrawImage(string imagePath, UIElement child)
        {
            try
            {
                BitmapImage CurrentBitmap = new BitmapImage();
                CurrentBitmap.BeginInit();
                CurrentBitmap.CacheOption = BitmapCacheOption.OnLoad;
                CurrentBitmap.DecodePixelWidth = this.lowQualityDecodePixel;
                CurrentBitmap.StreamSource = new MemoryStream(File.ReadAllBytes(imagePath));
                CurrentBitmap.EndInit();
                CurrentBitmap.Freeze();
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    UIElement element = child;
                    if (element != null)
                    {
                        Grid gridChild = GetChildObjects<Grid>(element);
                        if (gridChild != null)
                        {
                            Image imageChild = gridChild.FindName("image") as Image;
                            Border grayBorder = gridChild.FindName("grayBorder") as Border;
                            if (grayBorder != null)
                            {
                                grayBorder.Background = null;
                                grayBorder.BorderThickness = new Thickness(0);
                                grayBorder.BorderBrush = null;
                                Grid imageGrid = grayBorder.FindName("imageGrid") as Grid;
                                if (imageGrid != null)
                                {
                                    imageGrid.Background = null;
                                }
                            }

                            if (imageChild != null)
                            {
                                imageChild.Stretch = Stretch.Uniform;
                                imageChild.Source = CurrentBitmap;
                            }
                        }
                    }
                }));
            }
            catch (System.IO.IOException)
            {
                LogHelper.WriteDebugLog("Can't Access Image Process");
            }
            catch (System.IO.FileFormatException)
            {
                DeleteFile(imagePath);
            }
            catch (System.NotSupportedException)
            {
                DeleteFile(imagePath);
            }
            catch (System.Runtime.InteropServices.ExternalException)
            {
                DeleteFile(imagePath);
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.Debug, new Dictionary<string, object>(1) { { "DrawImage", ex.Message } });
                LogHelper.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Failures are logged and never rethrown.
        /// </summary>
        private void DeleteFile(string path)
        {
            try
            {
                System.IO.File.Delete(path);
            }
            catch (System.IO.IOException)
            {
                LogHelper.WriteDebugLog("Delete Image,Can't Access Process");
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.Debug, new Dictionary<string, object>(1) { { "DeleteFile", ex.Message } });
                LogHelper.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Returns null for items whose Guid is set and equals UniqueId, after creating their
        /// thumbnail from LocalPath when that file exists; other items come back for remote
        /// download. Any exception, including a null UniqueId, also yields null and drops the item
        /// from this batch.
        /// </summary>
        public GalleryFile DistinctionImages(GalleryFile model, UIElement child)
        {
            try
            {
                if (!string.IsNullOrEmpty(model.Guid) && model.UniqueId.Equals(model.Guid))
                {
                    if (!string.IsNullOrEmpty(model.LocalPath) && ExistIntactFile(model.LocalPath))
                    {
                        DownloadThumbnailHelper.LocalCreateThumbNailByPath(model.LocalPath, model.Guid);
                    }

                    return null;
                }
                else
                {
                    return model;
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch
            {
            }

            return null;
        }

        #endregion

        #region panel logic

        #region items added/removed

        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            itemChangeIndex = this.ItemContainerGenerator.IndexFromGeneratorPosition(args.Position);
            base.OnItemsChanged(sender, args);
        }
        #endregion

        /// <summary>
        /// Resets to the top and reports the new position to the gallery control.
        /// </summary>
        private void BackToFirstIndex()
        {
            SetVerticalOffset(0);
            AppManager.Instance.Gallery.RefreshExtendHeight(extent.Height, offset.Y, 0, false);
        }


        #region measure
        /// <summary>
        /// Sets scroll bar visibility from the grouping mode, refreshes extent and viewport, then
        /// generates containers for the visible range in index order. Internal children stay
        /// aligned with generator positions. Every child is measured at ChildWidth by ChildHeight,
        /// and CleanUpItems removes those outside the range. Infinite available sizes are reported
        /// as zero.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            if (GalleryUserControlViewModel.IsDateGroupTypeForVirtual)
            {
                ScrollOwner.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }
            else
            {
                ScrollOwner.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            }

            double offsetY = 0;
            bool valueChanged = UpdateScrollInfo(availableSize, out offsetY);

            isScreenItemChange = false;
            try
            {
                int startIndex = 0;
                int stopIndex = 0;
                GetVisiableRange(ref startIndex, ref stopIndex);

                UIElementCollection children = InternalChildren;
                IItemContainerGenerator generator = ItemContainerGenerator;

                GeneratorPosition generatorStartPosition = generator.GeneratorPositionFromIndex(startIndex);
                // An Offset of 0 means Index names an existing realized child; otherwise the new
                // child belongs right after the child at Index.
                int startPositionInChildren = generatorStartPosition.Offset == 0 ? generatorStartPosition.Index : generatorStartPosition.Index + 1;
                using (generator.StartAt(generatorStartPosition, GeneratorDirection.Forward, true))
                {
                    for (int itemIndex = startIndex; itemIndex <= stopIndex; ++itemIndex, ++startPositionInChildren)
                    {
                        UIElement child;
                        bool newlyRealized;
                        child = generator.GenerateNext(out newlyRealized) as UIElement;
                        if (child != null)
                        {
                            if (newlyRealized)
                            {
                                // Appends when past the end, otherwise inserts at the expected
                                // slot, so children stay in index order.
                                if (startPositionInChildren >= children.Count)
                                {
                                    AddInternalChild(child);
                                    isScreenItemChange = true;
                                }
                                else
                                {
                                    InsertInternalChild(startPositionInChildren, child);
                                    isScreenItemChange = true;
                                }

                                generator.PrepareItemContainer(child);
                            }
                            else
                            {
                                // An already realized container may sit behind stale children;
                                // those are removed one at a time until the slot holds this
                                // container or the list ends.
                                bool flag = true;
                                do
                                {
                                    if (children.Count != 0 && startPositionInChildren < children.Count)
                                    {
                                        if (!child.Equals(children[startPositionInChildren]))
                                        {
                                            RemoveInternalChildRange(startPositionInChildren, 1);
                                            isScreenItemChange = true;
                                            if (children.Count != 0 && startPositionInChildren < children.Count)
                                            {
                                                flag = child.Equals(children[startPositionInChildren]);
                                            }
                                            else
                                            {
                                                flag = true;
                                            }
                                        }
                                        else
                                        {
                                            flag = true;
                                        }
                                    }
                                    else
                                    {
                                        flag = true;
                                    }
                                } while (flag == false);
                            }

                            // Headers are measured at the cell size too; arrange gives them the
                            // full row width.
                            child.Measure(new Size(ChildWidth, ChildHeight));
                        }
                    }
                }
                CleanUpItems(startIndex, stopIndex);
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.Debug, new Dictionary<string, object>(1) { { "MeasureOverride", ex.Message } });
                LogHelper.WriteErrorLog(ex);
            }

            // Applied after generation so the transform matches the offset that UpdateScrollInfo
            // pulled back.
            if (valueChanged)
            {
                offset.Y = offsetY;
                trans.Y = -offsetY;
            }

            return new Size(double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width, double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height);
        }
        #endregion

        #region arrange
        /// <summary>
        /// Grouped mode takes each top from GetYPositionByIndex and records header positions;
        /// ungrouped mode derives row and column from the index. Every rectangle is then shifted
        /// down by the 32-unit margin. Columns are centred: with width 900, 3 per row and
        /// ChildWidth 200, each slot is 300 wide and column 1 starts at 300 + 50 = 350.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            double offsetY;
            // Refreshes extent and viewport for the final size; the returned offset is not applied
            // to the transform here.
            UpdateScrollInfo(finalSize, out offsetY);

            IItemContainerGenerator generator = ItemContainerGenerator;
            int childrenPerRow = CalculateChildrenPerRow();
            double singleItemWidth = finalSize.Width / childrenPerRow;
            Rect rect;
            Dictionary<Grid, double> tempPositionDictionary = new Dictionary<Grid, double>();
            for (int i = 0; i < this.Children.Count; i++)
            {
                UIElement child = this.Children[i];
                // Maps the child's slot back to an item index; -1 means no item, and such a child
                // gets an empty rectangle.
                int index = generator.IndexFromGeneratorPosition(new GeneratorPosition(i, 0));
                int rowIndex = index / childrenPerRow;
                var columnIndex = (index % childrenPerRow);
                double xleft = 0;
                xleft = (columnIndex * singleItemWidth) + (singleItemWidth - ChildWidth) / 2;
                Grid grid = GetChildObjects<Grid>(child);

                if (index == -1)
                {
                    rect = new Rect(0, 0, 0, 0);
                    child.Arrange(rect);
                }
                else
                {
                    string dateOutText = string.Empty;
                    if (grid != null)
                    {
                        var model = grid.DataContext as GalleryFile;
                        if (model == null)
                        {
                            rect = new Rect(0, 0, 0, 0);
                            child.Arrange(rect);
                            continue;
                        }
                        if (GalleryUserControlViewModel.IsDateGroupTypeForVirtual)
                        {
                            int columnIndexTemp = 0;
                            double yTop = GetYPositionByIndex(index, out columnIndexTemp);
                            double xleftNew = (columnIndexTemp * singleItemWidth) + (singleItemWidth - ChildWidth) / 2;
                            if (model.GalleryItemType == GalleryItemType.Day ||
                                model.GalleryItemType == GalleryItemType.Month)
                            {
                                // When the current offset falls inside this header, its DateText
                                // is parsed as yyyyMMdd digits and formatted with the culture's
                                // long date pattern as the current date.
                                if (offset.Y >= yTop && offset.Y <= yTop + dateItemHeight)
                                {
                                    dateOutText = DateTime.ParseExact((model as GalleryFile).DateText.ToString(), "yyyyMMdd", null).GetDateTimeFormats('D')[0].ToString();
                                }

                                // Headers span ItemCountPerRow cells at the header height,
                                // starting from the left edge.
                                rect = new Rect(0, yTop, ChildWidth * ItemCountPerRow, dateItemHeight);

                                tempPositionDictionary.Add(grid, yTop);

                                if (IsMultiSelect)
                                {
                                    TextBlock selector = this.FindChild<TextBlock>(grid, "selector");
                                    if (selector != null)
                                    {
                                        selector.Visibility = Visibility.Visible;
                                    }
                                }
                            }
                            else
                            { 
                                if (offset.Y >= yTop && offset.Y <= yTop + ChildHeight)
                                {
                                    dateOutText = DateTime.ParseExact((model as GalleryFile).DateText.ToString(), "yyyyMMdd", null).GetDateTimeFormats('D')[0].ToString();
                                }

                                rect = new Rect(xleftNew, yTop, ChildWidth, ChildHeight);
                            }
                        }
                        else
                        {
                            if (model.GalleryItemType == GalleryItemType.Day)
                            {
                                LogHelper.WriteErrorLog("ExistImageTopWithDateInNormalAlbum");
                            }

                            // Ungrouped position: row index times ChildHeight, in the centred
                            // column.
                            rect = new Rect(xleft, rowIndex * ChildHeight, ChildWidth, ChildHeight);
                        }
                    }
                    else
                    {
                        rect = new Rect(0, 0, ChildWidth, ChildHeight);
                    }

                    rect.Y = rect.Y + topHeight;
                    child.Arrange(rect);

                    // At the top the current date is cleared; otherwise only a child that
                    // straddles the offset updates it. This runs per child, so one pass may send
                    // several notifications.
                    if (offset.Y == 0)
                    {
                        Messenger.Instance().Notify("ChangeCurrentDateCommand", string.Empty);
                    }
                    else if (offset.Y != 0 && !string.IsNullOrEmpty(dateOutText))
                    {
                        Messenger.Instance().Notify("ChangeCurrentDateCommand", dateOutText);
                    }
                    else if (offset.Y == 0)
                    {
                        Messenger.Instance().Notify("ChangeCurrentDateCommand", string.Empty);
                    }
                }
            }

            titlePositionDictionary = tempPositionDictionary;
            // Restarting on every qualifying arrange delays thumbnail loading until layout has
            // been quiet for 100 ms.
            if (isScreenItemChange || IsMouseWheel || isSizeChanged || GalleryUserControlViewModel.IsContinuousTemplateChange)
            {
                displayTimer.Stop();
                displayTimer.Start();
            }

            isSizeChanged = false;
            IsMouseWheel = false;
            GalleryUserControlViewModel.IsContinuousTemplateChange = false;

            //Time line control visible change
            if (extent.Height > viewPort.Height)
            {
                AppManager.Instance.Gallery.TimeLineVisible(true);
            }
            else
            {
                AppManager.Instance.Gallery.TimeLineVisible(false);
            }

            return finalSize;
        }
        #endregion

        /// <summary>
        /// Acts only when the value differs from IsMultiSelect, and does not set IsMultiSelect
        /// itself.
        /// </summary>
        private void MultiSelectChange(bool value)
        {
            if (value != IsMultiSelect)
            {
                if (value)
                {
                    VisibleDateText();
                }
                else
                {
                    HiddenDateText();
                }
            }
        }

        private void HiddenDateText()
        {
            if (IsMultiSelect)
            {
                return;
            }

            foreach (Grid grid in titlePositionDictionary.Keys)
            {
                TextBlock selector = this.FindChild<TextBlock>(grid, "selector");
                if (selector != null)
                {
                    selector.Visibility = Visibility.Hidden;
                }
            }
        }

        private void VisibleDateText()
        {
            foreach (Grid grid in titlePositionDictionary.Keys)
            {
                TextBlock selector = this.FindChild<TextBlock>(grid, "selector");
                if (selector != null)
                {
                    selector.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Shows the selector only on the lowest header at or above value plus offset, in content
        /// coordinates, and hides the others. Headers are walked in reverse, and the first one at
        /// or above the position wins. Example: headers at 0, 440 and 880 with position 500 show
        /// 440 and hide the rest. A header without a selector does not claim the slot.
        /// </summary>
        private void SetDateTextVisible(double value)
        {
            if (IsMultiSelect)
            {
                return;
            }

            if (titlePositionDictionary.Count > 0)
            {
                bool flag = false;
                var keys = titlePositionDictionary.Keys.ToList();
                double change = value + offset.Y;
                for (int k = keys.Count - 1; k >= 0; k--)
                {
                    TextBlock selector = this.FindChild<TextBlock>(keys[k], "selector");
                    if (titlePositionDictionary[keys[k]] <= change)
                    {
                        if (flag)
                        {
                            if (selector != null)
                            {
                                selector.Visibility = Visibility.Hidden;
                            }
                        }
                        else
                        {
                            if (selector != null)
                            {
                                selector.Visibility = Visibility.Visible;
                                flag = true;
                            }
                        }
                    }
                    else
                    {
                        if (selector != null)
                        {
                            selector.Visibility = Visibility.Hidden;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search for a descendant of type T whose Name matches, or any T when the name
        /// is empty. It descends only into children that are not of type T.
        /// </summary>
        private T FindChild<T>(DependencyObject parent, string childName)
            where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }

            T foundChild = null;
            int scount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < scount; i++)
            {
                var item = VisualTreeHelper.GetChild(parent, i);
                if (item as T == null)
                {
                    foundChild = this.FindChild<T>(item, childName);
                    if (foundChild != null)
                    {
                        break;
                    }
                    else
                    {
                        continue;
                    }
                }

                if (!string.IsNullOrEmpty(childName))
                {
                    var frameworkElement = item as FrameworkElement;

                    if (frameworkElement != null && frameworkElement.Name == childName)
                    {
                        foundChild = (T)item;
                        break;
                    }
                }
                else
                {
                    foundChild = (T)item;
                    break;
                }
            }

            return foundChild;
        }

        /// <summary>
        /// Returns a flat entry's top in grouped mode, before the top margin, counting entries
        /// within a group from one. Position 1 is the header; position n ≥ 2 is in column (n − 2)
        /// mod per-row and row ceil((n − 1) / per-row) − 1 under the header. Example, 2 per row,
        /// header 40, child 200, first group 3 items: index 3 gives column 0, top 40 + 200 = 240.
        /// An index past every group returns 0.
        /// </summary>
        private double GetYPositionByIndex(int index, out int columnIndex)
        {
            try
            {
                columnIndex = 0;
                double topHeight = 0;
                int tempIndex = index + 1;
                int monthCount = 0;
                int totalItemCount = 0;
                int rowCount = 0;
                var keysConInt = GalleryUserControlViewModel.GetDateGroupDictionaryKeyList();
                if (keysConInt == null)
                {
                    columnIndex = 0;
                    return 0;
                }

                for (int i = 0; i < keysConInt.Length; i++)
                {
                    try
                    {
                        if (GalleryUserControlViewModel.DateGroupCountDictionary.ContainsKey(keysConInt[i]))
                        {
                            int du = GalleryUserControlViewModel.DateGroupCountDictionary[keysConInt[i]];
                            if (tempIndex > monthCount + totalItemCount && tempIndex <= monthCount + totalItemCount + du + 1)
                            {
                                int intersectValue = tempIndex - monthCount - totalItemCount;
                                if (intersectValue == 1)
                                {
                                    columnIndex = 0;
                                    topHeight = monthCount * dateItemHeight + rowCount * ChildHeight;
                                }
                                else
                                {
                                    columnIndex = (intersectValue - 2) % ItemCountPerRow;
                                    topHeight = (monthCount + 1) * dateItemHeight + rowCount * ChildHeight + ((GetRowCount(intersectValue - 1, CalculateChildrenPerRow())) - 1) * ChildHeight;
                                }

                                break;
                            }

                            totalItemCount += du;
                            rowCount += GetRowCount(du, CalculateChildrenPerRow());
                            monthCount++;
                        }
                    }
                    catch
                    {
                    }
                }

                return topHeight;
            }
            catch (Exception ex)
            {
                columnIndex = 0;
                BiLogManager.Instance.OperateLog(UpLogType.Debug, new Dictionary<string, object>(1) { { "GetYPositionByIndex", ex.Message } });
                LogHelper.WriteErrorLog(ex);
                return 0;
            }
        }

        private void CleanUpItems(int startIndex, int endIndex)
        {
            int childCount = this.InternalChildren.Count;
            IItemContainerGenerator generator = ItemContainerGenerator;

            // Walks from last to first so removals do not shift slots not yet visited. Containers
            // outside the range go back to the generator and are removed; children with no item
            // are only removed from the panel.
            for (int i = childCount - 1; i >= 0; --i)
            {
                GeneratorPosition childGeneratorPos = new GeneratorPosition(i, 0);
                int index = generator.IndexFromGeneratorPosition(childGeneratorPos);
                if (index != -1)
                {
                    if (index < startIndex || index > endIndex)
                    {
                        generator.Remove(childGeneratorPos, 1);
                        RemoveInternalChildRange(i, 1);
                    }
                }
                else
                {
                    RemoveInternalChildRange(i, 1);
                }
            }
        }

        /// <summary>
        /// Returns the first direct visual child of type T without descending further, or null when
        /// none exists.
        /// </summary>
        public T GetChildObjects<T>(DependencyObject obj) where T : FrameworkElement
        {
            if (obj == null)
            {
                return null;
            }

            DependencyObject child = null;
            for (int i = 0, count = VisualTreeHelper.GetChildrenCount(obj); i <= count - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);
                if (child is T)
                {
                    return child as T;
                }
            }

            return null;
        }
        #endregion

        /// <summary>
        /// Keeps the same relative position after a resize: a fraction of 0.25 and a new extent of
        /// 4000 give 1000, clamped as usual. The extent used is the one from the last layout pass.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            double offset = ExtentHeight * percent;
            isSizeChanged = true;
            SetVerticalOffset(offset);
        }


        protected override void OnClearChildren()
        {
            // Resets to the top whenever the generator clears all children.
            base.OnClearChildren();

            //每次绑定数据都进来 20190429
            SetVerticalOffset(0);
        }

        protected override void BringIndexIntoView(int index)
        {
            // The check is against the item count, and the index is treated as an item index
            // when computing the row.
            if (index < 0 || index >= GetItemCount(this))
            {
                throw new ArgumentOutOfRangeException();
            }
            // Example: index 7 at 3 per row is row 2, so the offset becomes 2 × ChildHeight, with
            // no headers or top margin counted.
            int childrenPerRow = CalculateChildrenPerRow();
            int rowIndex = index / childrenPerRow;
            SetVerticalOffset(rowIndex * ChildHeight);
        }
    }
}
