using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Gallery.ViewModel;
using SyreBex.Global;
using SyreBex.Model.ServiceModel.CloudPhoto;
using SyreBex.Model.SqlTable.Gallery;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Service.Static;
using SyreBex.Service.UpDownLoad;
using SyreBex.Service.UpDownLoad.CloudPhoto;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace SyreBex.Gallery
{
    /// <summary>
    /// AlbumDetailDisplay.xaml的交互逻辑,相册详情页
    /// </summary>
    public partial class AlbumDetailDisplay : UserControl, IDisposable
    {
        #region 变量

        /// <summary>
        /// Width used by the last re-centring; a resize shifts every border by half the difference
        /// between the new ActualWidth and this value, then stores the new width.
        /// </summary>
        private Double currentWindowWidth;
        /// <summary>
        /// Item the page was opened on; it fixes the initial window in GetTotalDisplaySource and is
        /// compared by reference in ControlsLoad to find which border starts highlighted.
        /// </summary>
        private GalleryFile _selectedModel;

        /// <summary>
        /// Index of the opening item in source, written by GetTotalDisplaySource.
        /// </summary>
        private int currentIndex;

        /// <summary>
        /// 缓存和135的数据下标
        /// </summary>
        private int originalSourceCenterIndex;

        /// <summary>
        /// Position of the selected item inside displaySource and displayBorder, not inside source;
        /// -1 is treated as no selection by the guards in SetSelectedAlbumItem, ShowLcdImage and
        /// RecoverBorderStyle. Once 50 items precede the selection in the window, the layout
        /// methods keep it at halfFillCount.
        /// </summary>
        public int displaySelectedIndex;

        /// <summary>
        /// Maximum number of neighbours kept on each side of the selection, so the strip holds at
        /// most 2 * 50 + 1 = 101 borders however large source is.
        /// </summary>
        private const int halfFillCount = 50;

        /// <summary>
        /// 135的数据源
        /// </summary>
        private ObservableCollection<GalleryFile> source;

        /// <summary>
        /// 要显示的数据源
        /// </summary>
        private List<GalleryFile> displaySource;

        /// <summary>
        /// 缩略图的宽度
        /// </summary>
        private Double imageWidth = 32;

        /// <summary>
        /// 缩略图的高度
        /// </summary>
        private Double borderHeight = 67;

        /// <summary>
        /// 要显示的Border
        /// </summary>
        private List<Border> displayBorder = new List<Border>();

        /// <summary>
        /// 当前相册状态
        /// </summary>
        private CurrentGalleryStatus _currentGalleryStatus;

        /// <summary>
        /// ViewModel,相册详情页的ViewModel
        /// </summary>
        private AlbumDetailDisplayViewModel _viewmodel;

        /// <summary>
        /// 下载LCD图片
        /// </summary>
        private DownloadLcdImageHelper downLcd = new DownloadLcdImageHelper();

        /// <summary>
        /// lcd的图片显示控件
        /// </summary>
        private ImageViewer lcdImageViewer;

        /// <summary>
        /// lcd的Gif显示控件
        /// </summary>
        private GifImageViewer lcdGifImageViewer;

        /// <summary>
        /// 当前播放的视频是否在播放
        /// </summary>
        private bool _isVideoPlaying;

        /// <summary>
        /// 当前选中项是否已设置选中样式
        /// </summary>
        private bool IsSetSelectedBorder;

        /// <summary>
        /// 缩略图下载任务
        /// </summary>
        private SyreBex.Utils.STP.IWorkItemResult workItemResult;

        /// <summary>
        /// 删除详情项
        /// </summary>
        public Action<List<string>> RemoveDetail;

        /// <summary>
        /// 视频播放窗口
        /// </summary>
        private VideoPlayControl videoWindow;

        /// <summary>
        /// 缩略图下载队列的信号
        /// </summary>
        private readonly AutoResetEvent queueWaitHandle = new AutoResetEvent(false);

        /// <summary>
        /// 控件是否已销毁
        /// </summary>
        private volatile bool isDisposed;

        /// <summary>
        /// 提示隐藏计时器
        /// </summary>
        private DispatcherTimer toastHiddenTimer = new DispatcherTimer();

        /// <summary>
        /// 旋转下标
        /// </summary>
        private int rotationIndex = 1;

        /// <summary>
        /// 上次点击播放的时间
        /// </summary>
        private DateTime lastClickTime = DateTime.Parse("1900-01-01");

        /// <summary>
        /// 两次点击播放的最小间隔(毫秒)
        /// </summary>
        private double spanTime = 500;

        /// <summary>
        /// 视频播放流程是否结束
        /// </summary>
        private bool playVideoDone = true;

        /// <summary>
        /// 按键是否已处理完
        /// </summary>
        private bool keyHandled = true;

        /// <summary>
        /// 当前播放的视频是否在播放
        /// </summary>
        public bool IsVideoPlaying
        {
            get
            {
                return _isVideoPlaying;
            }
            // Setting true fades the picture, the bottom bar and the play button to 0.01 opacity
            // while the separate video window covers them; false restores full opacity. In both
            // cases the full-screen view is told the new state.
            set
            {
                if (value == true)
                {
                    this.imageContainer.Opacity = 0.01;
                    this.gdBottomBack.Opacity = 0.01;
                    playVideo.Opacity = 0.01;
                }
                else
                {
                    this.imageContainer.Opacity = 1.0;
                    this.gdBottomBack.Opacity = 1.0;
                    playVideo.Opacity = 1.0;
                };

                this._isVideoPlaying = value;
                AppManager.Instance.AlbumDetailFullScreen.IsVideoPlaying(value);
            }
        }

        /// <summary>
        /// 加载连拍,返回上一页
        /// </summary>
        public Action<GalleryFile> LoadContinuousShooting, PreviousPage;

        #endregion 变量

        /// <summary>
        /// 初始化AlbumDetailDisplay.xaml,路径显示在哪个viewModel下,相册详情页的构造函数
        /// </summary>
        /// <param name="selectedModel">当前选中的View</param>
        /// <param name="originalSource">数据源</param>
        /// <param name="currentGalleryStatus">当前路径显示哪个viewModel下</param>
        public AlbumDetailDisplay(GalleryFile selectedModel, ObservableCollection<GalleryFile> originalSource, CurrentGalleryStatus currentGalleryStatus, string currentalbumid = null)
        {
            InitializeComponent();
            BiLogManager.Instance.OperateLog(UpLogType.启动详情, new Dictionary<string, object>()
            {
                    { "status", currentGalleryStatus.ToString() }
            });
            // These Messenger handlers are registered before Loaded; the full-screen handlers are
            // added later in Window_Loaded, once displaySource exists.
            Messenger.Instance().Register("LoadingAlbumPageCommand", SetSelectedAlbumItem);
            Messenger.Instance().Register<string[]>("SwitchPhoto", this.SwitchPhotoDetail);
            Messenger.Instance().Register("VideoStop", this.VideoStop);
            // The view model is built per page and published through AppManager; its callbacks for
            // burst view, zoom and left/right moves are routed back to this control.
            _viewmodel = new AlbumDetailDisplayViewModel(currentalbumid);
            _viewmodel.DetailCurrentGalleryStatus = currentGalleryStatus;
            _viewmodel.ShowContinuousData += ShowContinuousData;
            _viewmodel.ChangeScale += new Action<double>(ChangeScale);
            _viewmodel.CallRightMove += new Action(CallRightMove);
            _viewmodel.CallLeftMove += new Action(CallLeftMove);
            AppManager.Instance.AlbumDetailManager = _viewmodel;
            // The toast timer is started when a video cannot be played and fires once after three
            // seconds, because HiddenToast stops it.
            toastHiddenTimer.Tick += new EventHandler(this.HiddenToast);
            toastHiddenTimer.Interval = TimeSpan.FromSeconds(3);
            _viewmodel.RemoveDetailItem += new Action<GalleryFile, Boolean>(RemoveDetailItem);
            this.RemoveDetail += new Action<List<string>>(this.RemoveDetailItem);
            _currentGalleryStatus = currentGalleryStatus;
            // Setup that needs the data waits for Loaded; only source and the opening item are
            // stored here.
            this.Loaded += new RoutedEventHandler(Window_Loaded);
            this.DataContext = _viewmodel;
            this.source = originalSource;
            this._selectedModel = selectedModel;
            // Starts the thumbnail loop now, but it blocks on queueWaitHandle until something
            // signals it, so in the normal order it reads displaySource only after Window_Loaded
            // has built that list.
            DownLoadCurrentViewThumbnail();
            // Dpi is static: the display scale of the main window is read once per page and shared
            // by GetImagePosition.
            Dpi = GetDpiByGraphics();
        }

        private void VideoStop()
        {
            // Handler for the VideoStop message; clearing the flag restores the dimmed picture
            // through the IsVideoPlaying setter.
            IsVideoPlaying = false;
        }

        private void SetSelectedAlbumItem()
        {
            // Pushes the selected item to the view model. In burst detail the date text gets a
            // one-based position within source, so the third of five items gives "  (3/5)"; in
            // other states no suffix is passed.
            if (displaySelectedIndex != -1 && displaySource.Count > displaySelectedIndex)
            {
                _viewmodel.SelectedAlbumItem = displaySource[displaySelectedIndex];
                _viewmodel.GetDateText(CurrentGalleryStatus.连拍详情.Equals(_currentGalleryStatus) ? $"  ({source.IndexOf(_viewmodel.SelectedAlbumItem) + 1}/{source.Count})" : null);
            }
        }

        private void AblumDetailFullScreenClose()
        {
            try
            {
                // While a video plays, the video window is moved back from full screen onto the
                // in-page image: it is made nearly transparent, re-bound to the image, placed at
                // the image's screen position and size in logical pixels, switched to the windowed
                // icon, then made opaque again and focused. Without a video only the viewer
                // regains focus.
                if (IsVideoPlaying)
                {
                    Image image = lcdImageViewer.FindName("image") as Image;
                    videoWindow.Opacity = 0.01;
                    Point point = GetImagePosition(image);
                    videoWindow.ChangeBindingElement(image);
                    videoWindow.SetLocation(point.X, point.Y);
                    videoWindow.SetSize(image.ActualWidth, image.ActualHeight, point.X, point.Y);
                    videoWindow._viewModel.ShowPopup = false;
                    videoWindow.SetFullScreenIcon(false);
                    videoWindow.Opacity = 1.0;
                    videoWindow.Focus();
                }
                else
                {
                    GetFocus();
                }
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.启动详情, ("AblumDetailFullScreenClose:" + ex.Message), null);
                LogHelper.WriteErrorLog("AblumDetailFullScreenClose:" + ex.Message);
            }
        }

        /// <summary>
        /// 遮罩和LCD显示区域绑定
        /// </summary>
        /// <param name="source"></param>
        private void DistanceBinding(Object source)
        {
            // Keeps the path panel, bottom bar and loading indicator pinned to the displayed
            // picture through one-way bindings to the viewer's distance properties. The first
            // three bindings use the argument, but the loading indicator's left binding and both
            // top bindings use the lcdImageViewer field, whatever viewer is passed.
            Binding stkPathCanvasLeftBinding = new Binding()
            {
                Source = source,
                Path = new PropertyPath(nameof(ImageViewer.ParentDistance)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            BindingOperations.SetBinding(this.stkPanelPath, Canvas.LeftProperty, stkPathCanvasLeftBinding);

            Binding gdBackWitdhBinding = new Binding()
            {
                Source = source,
                Path = new PropertyPath(nameof(ImageViewer.ImageActualWidth)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            BindingOperations.SetBinding(this.gdBottomBack, Canvas.WidthProperty, gdBackWitdhBinding);

            Binding gdBottomCanvasLeftBinding = new Binding()
            {
                Source = source,
                Path = new PropertyPath(nameof(ImageViewer.ImageParentDistance)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            BindingOperations.SetBinding(this.gdBottomBack, Canvas.LeftProperty, gdBottomCanvasLeftBinding);

            Binding gdBottomCanvasTopBinding = new Binding()
            {
                Source = source,
                Path = new PropertyPath(nameof(ImageViewer.ImageParentHeightDistance)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            BindingOperations.SetBinding(this.gdBottomBack, Canvas.TopProperty, gdBottomCanvasTopBinding);

            Binding loadingCanvasLeftBinding = new Binding()
            {
                Source = lcdImageViewer,
                Path = new PropertyPath(nameof(ImageViewer.ParentDistanceBottom)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            BindingOperations.SetBinding(this.loading, Canvas.LeftProperty, loadingCanvasLeftBinding);

            Binding stkPathCanvasTopBinding = new Binding()
            {
                Source = lcdImageViewer,
                Path = new PropertyPath(nameof(ImageViewer.ParentHeightDistance)),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            BindingOperations.SetBinding(this.stkPanelPath, Canvas.TopProperty, stkPathCanvasTopBinding);
            // One binding object serves two targets: the path panel and the loading indicator take
            // Canvas.Top from the same value.
            BindingOperations.SetBinding(this.loading, Canvas.TopProperty, stkPathCanvasTopBinding);
        }

        /// <summary>
        /// 窗体尺寸
        /// </summary>
        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only a change in width matters. Shifting each border by half the difference keeps
            // the strip's position relative to the control's centre: widening from 800 to 1000
            // moves every border right by 100.
            if (ActualWidth != currentWindowWidth)
            {
                Double moveDistance = (ActualWidth - currentWindowWidth) / 2;
                currentWindowWidth = ActualWidth;
                DoMove(moveDistance);
            }
        }

        /// <summary>
        /// 下载进度的监听事件
        /// </summary>
        /// <param name="obj">百分比</param>
        /// <param name="fileId">文件id</param>
        private void DownLcd_downLoadPercent(double obj, string fileId)
        {
            // Progress is broadcast to the full-screen view for every file, but the local loading
            // bar follows only the file currently selected; the comparison and the update run
            // inside Dispatcher.Invoke because the bar is a UI element.
            Messenger.Instance().Notify("LcdDownLoadPercentChanged", new FileDownLoadPercent() { FileId = fileId, PercentValue = obj });
            this.Dispatcher.Invoke(() =>
            {
                if (fileId.Equals(displaySource[displaySelectedIndex].UniqueId))
                {
                    loading.Value = obj;
                }
            });
        }

        /// <summary>
        /// 在动画加载完成之前
        /// </summary>
        private void BeforeLoading_Completed(object sender, EventArgs e)
        {
            loading.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 动画加载完成
        /// </summary>
        private void DoubleAnimationLoading_Completed(object sender, EventArgs e)
        {
            loading.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Lcd收藏事件
        /// </summary>
        private void Collect()
        {
            LogHelper.WriteBeginTraceLog(ModuleType.Gallery, UpLogType.系统参考, this.GetType().Name, nameof(Collect));

            // Handler for the full-screen collection message; it runs the view model's favourite
            // command with no parameter between two trace entries.
            _viewmodel.SetFavoriteCommand.Execute(null);

            LogHelper.WriteTraceLog(ModuleType.Gallery, UpLogType.系统参考, this.GetType().Name, nameof(Collect));
        }

        /// <summary>
        /// 图片缩放
        /// </summary>
        /// <param name="scaleValue">缩放倍数</param>
        private void ChangeScale(double scaleValue)
        {
            LogHelper.WriteBeginTraceLog(ModuleType.Gallery, UpLogType.系统参考, this.GetType().Name, nameof(ChangeScale), Pairing.PairedWith("scaleValue", scaleValue.ToString()));
            // Scales below 1 are raised to 1, so zoom never goes below that value; RefreshDistance
            // then recomputes the distances that the overlay bindings follow.
            if (scaleValue < 1)
            {
                scaleValue = 1;
            }
            if (lcdImageViewer != null)
            {
                lcdImageViewer.Scale = scaleValue;
                lcdImageViewer.RefreshDistance();
            }
            LogHelper.WriteTraceLog(ModuleType.Gallery, UpLogType.系统参考, this.GetType().Name, nameof(ChangeScale));
        }

        /// <summary>
        /// 全屏向右切换,Lcd移动到右边的方法
        /// </summary>
        public void CallToRight(bool isFullScreenCall)
        {
            int shortClickSelectIndex = 0;
            // The end check uses the selection's index in source, not in the window, so moving
            // right stops only at the last item of the whole collection; ReLayout extends the
            // window as the selection advances. For a full-screen call, that view is sent the new
            // item afterwards.
            if (originalSourceCenterIndex != (source.Count - 1))
            {
                shortClickSelectIndex = displaySelectedIndex + 1;
                SelectedChange(shortClickSelectIndex);
                if (isFullScreenCall)
                {
                    CallFullScreenMove(displaySelectedIndex);
                }
            }
        }

        /// <summary>
        /// 全屏向左切换,Lcd移动到左边的方法
        /// </summary>
        public void CallToLeft(bool isFullScreenCall)
        {
            int shortClickSelectIndex = 0;
            // Moves to the previous item in the window; at window index 0 nothing happens. For a
            // full-screen call, that view is sent the new item afterwards.
            if (displaySelectedIndex != 0)
            {
                if ((displaySelectedIndex - 1) >= 0)
                {
                    shortClickSelectIndex = displaySelectedIndex - 1;
                }
                else
                {
                    shortClickSelectIndex = displaySelectedIndex;
                }
                SelectedChange(shortClickSelectIndex);
                if (isFullScreenCall)
                {
                    CallFullScreenMove(displaySelectedIndex);
                }
            }
        }

        /// <summary>
        /// 全屏向左切换,全屏向右切换
        /// </summary>
        /// <param name="selectIndex">选中的下标</param>
        private void CallFullScreenMove(int selectIndex)
        {
            DisplayInfo displayInfo = new DisplayInfo();
            displayInfo.galleryStatus = _viewmodel.DetailCurrentGalleryStatus;
            // Tells the full-screen view which item to show, whether it is the first or last in
            // the window, and the rotation in effect. rotationIndex holds the next step Rotate
            // will apply and stays between 1 and 4, so one less, mod 4, is the applied rotation: 1
            // before any rotation gives 0, and after one Rotate it is 2, giving 1.
            if (selectIndex == 0)
            {
                displayInfo.IsAtLeft = true;
            }
            if (selectIndex == displaySource.Count - 1)
            {
                displayInfo.IsAtRight = true;
            }
            displayInfo.model = displaySource[selectIndex];
            displayInfo.RotationIndex = (rotationIndex - 1) % 4;
            Messenger.Instance().Notify("AblumDetailFullScreenShow", displayInfo);
        }

        /// <summary>
        /// 判断文件存在，并且不是0字节
        /// </summary>
        private bool ExistIntactFile(string path)
        {
            // A cached file counts only if it exists and is not empty. A zero-byte file is deleted
            // along the way, so the next download pass treats it as missing and fetches it again.
            // Any exception is logged and reported as false.
            try
            {
                if (System.IO.File.Exists(path))
                {
                    System.IO.FileInfo thumbnailFileInfo = new System.IO.FileInfo(path);
                    if (thumbnailFileInfo.Length != 0)
                    {
                        return true;
                    }
                    else
                    {
                        LogHelper.WriteDebugLog("Delete 0 byte file path:{0}", path);
                        DeleteFile(path);
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.启动详情, ("ExistIntactFile:" + ex.Message), null);
                LogHelper.WriteErrorLog(ex.Message);
                return false;
            }
        }

        private void DeleteFile(string path)
        {
            try
            {
                // An IOException is only debug-logged and the file stays; other exceptions are
                // logged as errors. Neither is rethrown.
                System.IO.File.Delete(path);
            }
            catch (System.IO.IOException)
            {
                LogHelper.WriteDebugLog("Delete Image,Can't Access Process");
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.启动详情, ("DeleteFile:" + ex.Message), null);
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// 下载列表缩略图
        /// </summary>
        /// <param name="UniqueId"></param>
        private void DownloadThumbnailHelper_HasDownLoadEvent(string UniqueId)
        {
            this.Dispatcher.Invoke(() =>
            {
                // The raised id may be a cloud UniqueId or a local Guid, so both are tried. For
                // the selected item the small thumbnail goes into the viewer only if no large LCD
                // image is cached under either id, so it does not replace a larger picture; the
                // full-screen view is then told it arrived.
                if (UniqueId.Equals(displaySource[displaySelectedIndex].UniqueId) || UniqueId.Equals(displaySource[displaySelectedIndex].Guid))
                {
                    if (!ExistIntactFile(ShareData.CacheLcdThumbNailFolder + displaySource[displaySelectedIndex].UniqueId)
                       && !ExistIntactFile(ShareData.CacheLcdThumbNailFolder + displaySource[displaySelectedIndex].Guid)
                       && ExistIntactFile(ShareData.CacheThumbNailFolder + UniqueId))
                    {
                        // This inner Invoke already runs on the dispatcher thread, so it executes
                        // at once.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            this.SetImageViewerSource(createImg(ShareData.CacheThumbNailFolder + UniqueId, false));
                        }));
                        Messenger.Instance().Notify("AblumDetailFullScreenThumbNailHasDown", UniqueId);
                    }
                }
                // Each strip border stores its item's UniqueId in Tag. A border matches when the
                // raised id equals that Tag or the Guid of the item with that UniqueId, and its
                // Image is replaced once the cache file under the raised id is intact.
                foreach (var item in displayBorder)
                {
                    GalleryFile oldModel = this.displaySource.FirstOrDefault(x => x.UniqueId == item.Tag.ToString());
                    string oldUniqueId = ((oldModel != null) ? oldModel.Guid : string.Empty);

                    if (UniqueId.Equals(item.Tag.ToString()) || UniqueId.Equals(oldUniqueId))
                    {
                        if (ExistIntactFile(ShareData.CacheThumbNailFolder + UniqueId))
                        {
                            Image image = this.GetChildObjects<Image>(item);
                            if (image != null)
                            {
                                image.Source = createImg(ShareData.CacheThumbNailFolder + UniqueId, false);
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Window加载事件
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.相册详情, OperateType.点击, null, 1, null);

            // Subscribes to the page's LCD downloader and to the static DownloadThumbnailHelper
            // events; the same two handlers serve several events, and Dispose removes each of
            // these subscriptions.
            downLcd.hasDownLoad += DownLcd_hasDownLoad;
            DownloadThumbnailHelper.HasLcdDownLoadEvent += DownLcd_hasDownLoad;
            DownloadThumbnailHelper.HasCreatedEvent += DownloadThumbnailHelper_HasDownLoadEvent;
            downLcd.downLoadPercent += new Action<double, string>(this.DownLcd_downLoadPercent);
            DownloadThumbnailHelper.HasDownLoadEvent += DownloadThumbnailHelper_HasDownLoadEvent;
            DownloadThumbnailHelper.HasThumbRotated += DownloadThumbnailHelper_HasDownLoadEvent;
            DownloadThumbnailHelper.HasLcdRotated += DownLcd_hasDownLoad;
            AppManager.Instance.GalleryAlbums.GalleryGoToNextOrBackStep(_currentGalleryStatus, false);
            // Builds the window around the opening item; displaySelectedIndex is then the item's
            // position inside it, which is 50 when at least 50 items precede it in source.
            displaySource = GetTotalDisplaySource(_selectedModel);
            displaySelectedIndex = displaySource.IndexOf(_selectedModel);
            ShowVideoMark(displaySource[displaySelectedIndex]);
            this.ShowLcdImage();
            this.SetSelectedAlbumItem();
            Application.Current.MainWindow.SizeChanged += new SizeChangedEventHandler(this.MainWindow_SizeChanged);
            // The full-screen messages are registered only once displaySource exists, since their
            // handlers index into it.
            Messenger.Instance().Register<Boolean>("AblumDetailFullScreenCallToLeft", CallToLeft);
            Messenger.Instance().Register<Boolean>("AblumDetailFullScreenCallToRight", CallToRight);
            Messenger.Instance().Register("AblumDetailFullScreenCollection", Collect);
            Messenger.Instance().Register("AblumDetailFullScreenClose", AblumDetailFullScreenClose);
            Messenger.Instance().Register<Boolean>("AblumDetailFullScreenPlayVideo", PlayVideo);
            Messenger.Instance().Register("CallAblumDetailRotation", Rotate);
            Messenger.Instance().Register("OpenFullScreen", FullScreen);

            // currentWindowWidth starts at the loaded width, so the first resize computes its
            // delta from here.
            currentWindowWidth = ActualWidth;
            new WPFWindowExtension(Application.Current.MainWindow).ResizeEnd += Window_ResizeEnd;
            // Animation settings are applied before the borders are built, and queueWaitHandle is
            // set last, so the first thumbnail pass sees the complete window.
            AniamtionLoad();
            this.ControlsLoad();
            queueWaitHandle.Set();
        }

        /// <summary>
        /// 显示连拍
        /// </summary>
        /// <param name="model">当前选中下标的图片</param>
        public void ShowContinuousData(GalleryFile model)
        {
            // Switching the status to burst detail changes later behaviour of this page: the date
            // text gets a position suffix, a removal closes the page, and the back button returns
            // to album preview.
            _currentGalleryStatus = CurrentGalleryStatus.连拍详情;
            if (LoadContinuousShooting != null)
            {
                LoadContinuousShooting(model);
            }
        }

        /// <summary>
        /// 窗体缩放结束
        /// </summary>
        private void Window_ResizeEnd(object sender, EventArgs e)
        {
            if (ActualWidth != currentWindowWidth)
            {
                Double moveDistance = (ActualWidth - currentWindowWidth) / 2;
                currentWindowWidth = ActualWidth;
                DoMove(moveDistance);
            }
        }

        /// <summary>
        /// 移动逻辑代码
        /// </summary>
        /// <param name="to">移动到的地方</param>
        /// <param name="border">要移动的Border</param>
        private void Move(Double to, Border border)
        {
            // Animates a border from its current Canvas.Left by the given offset. The single
            // doubleAnimation is shared, so its To is overwritten on each call, and HoldEnd keeps
            // the border at the target afterwards.
            Double from = Convert.ToDouble(border.GetValue(Canvas.LeftProperty));
            this.doubleAnimation.To = to + from;
            border.BeginAnimation(Canvas.LeftProperty, this.doubleAnimation);
        }

        /// <summary>
        /// 窗体缩放移动代码
        /// </summary>
        private void DoMove(double to)
        {
            // Shifts every border by the same offset at once, without animation; positive values
            // move right. SelectedChange passes (old - new) * imageWidth, so moving one item
            // forward gives -32 and the strip slides one slot left.
            List<UIElement> canvases = new List<UIElement>();
            for (int i = 0; i < displayBorder.Count; i++)
            {
                Double from = Convert.ToDouble(displayBorder[i].GetValue(Canvas.LeftProperty));
                Canvas.SetLeft(displayBorder[i], to + from);
            }
        }

        /// <summary>
        /// 缩略图移动动画
        /// </summary>
        private DoubleAnimation doubleAnimation = new DoubleAnimation();

        /// <summary>
        /// 动画控件加载
        /// </summary>
        private void AniamtionLoad()
        {
            // Runs 0.3 seconds, spending 10% of that time accelerating and 50% decelerating.
            doubleAnimation.Duration = TimeSpan.FromSeconds(0.3);
            doubleAnimation.AccelerationRatio = 0.1;
            doubleAnimation.DecelerationRatio = 0.5;
            doubleAnimation.FillBehavior = FillBehavior.HoldEnd;
        }

        /// <summary>
        /// 控件加载
        /// </summary>
        private List<GalleryFile> ControlsLoad()
        {
            // Builds one border per window item. leftDistance puts the selected border's left edge
            // half a slot left of the canvas centre: a width of 800 with selected index 3 gives
            // 400 - 96 - 16 = 288, so items 0 to 2 sit at 288, 320 and 352 and the selected one at
            // 384.
            List<GalleryFile> _datas = new List<GalleryFile>();
            Double leftDistance = 0;
            this.Dispatcher.Invoke(new Action(() =>
            {
                leftDistance = cvsGround.Width / 2 - displaySelectedIndex * imageWidth - imageWidth / 2;
            }));
            for (int i = 0; i < displaySource.Count; i++)
            {
                Border border = new Border();
                border.Background = new SolidColorBrush(Colors.WhiteSmoke);
                border.Width = imageWidth;
                border.Height = borderHeight;
                border.Tag = displaySource[i].UniqueId;
                border.Uid = displaySource[i].AlbumId;
                border.MouseLeftButtonDown += Border_MouseLeftButtonDown;
                Image image = new Image
                {
                    Margin = new Thickness(0.5),
                    Width = imageWidth * 2,
                    Stretch = System.Windows.Media.Stretch.UniformToFill,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center
                };

                // The image is 64 wide, matching a widened selection, and is filled from the cache
                // by UniqueId, then by Guid; with neither cached it stays empty until a download
                // event fills it.
                if (ExistIntactFile(ShareData.CacheThumbNailFolder + displaySource[i].UniqueId))
                {
                    image.Source = createImg(ShareData.CacheThumbNailFolder + displaySource[i].UniqueId, false);
                }
                else if (ExistIntactFile(ShareData.CacheThumbNailFolder + displaySource[i].Guid))
                {
                    image.Source = createImg(ShareData.CacheThumbNailFolder + displaySource[i].Guid, false);
                }
                // Reference comparison with the opening item. The selected border is twice as wide
                // with a blue frame, and IsSetSelectedBorder then stays true, so every later
                // border is pushed one extra slot right: in the example item 4 lands at 288 + 128
                // + 32 = 448, where the 64-wide selection ends.
                if (this._selectedModel == displaySource[i])
                {
                    IsSetSelectedBorder = true;
                    border.BorderBrush = new SolidColorBrush(Colors.DodgerBlue);
                    border.BorderThickness = new Thickness(2);
                    border.Width = imageWidth * 2;
                    Canvas.SetLeft(border, leftDistance + i * imageWidth);
                }
                else
                {
                    border.BorderBrush = null;
                    border.BorderThickness = new Thickness(0);

                    if (IsSetSelectedBorder)
                    {
                        Canvas.SetLeft(border, leftDistance + i * imageWidth + imageWidth);
                    }
                    else
                    {
                        Canvas.SetLeft(border, leftDistance + i * imageWidth);
                    }
                }
                // In burst detail the first item carries a thumb icon, so its border holds a Grid
                // with the image and the icon instead of the image directly.
                if (Equals(_currentGalleryStatus, CurrentGalleryStatus.连拍详情) && i == 0)
                {
                    Path viewPath = new Path()
                    {
                        Data = (Geometry)Application.Current.TryFindResource("Svg_Thumb"),
                        Fill = (SolidColorBrush)Application.Current.TryFindResource("AlbumDetailFullScreenDirection"),
                        Stretch = System.Windows.Media.Stretch.Uniform,
                        Width = 20,
                        Height = 20,
                        VerticalAlignment = System.Windows.VerticalAlignment.Bottom,
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                        Margin = new Thickness(5)
                    };
                    Grid gd = new Grid();
                    gd.Children.Add(image);
                    gd.Children.Add(viewPath);
                    border.Child = gd;
                }
                else
                {
                    border.Child = image;
                }
                // Each border is added to displayBorder and to cvsGround.Children in the same
                // order, which the index-based removals elsewhere depend on.
                displayBorder.Add(border);
                this.cvsGround.Children.Add(displayBorder[displayBorder.Count - 1]);
            }
            // Tells the gallery which item is selected once the strip exists.
            SelectItemChange(displaySource[displaySelectedIndex]);
            return _datas;
        }

        /// <summary>
        /// 选中单个单次连拍
        /// </summary>
        /// <param name="albumItemModel"></param>
        private void SelectItemChange(GalleryFile albumItemModel)
        {
            BiLogManager.Instance.OperateLog(UpLogType.左右切换图片, null, null);
            AppManager.Instance.Gallery.ChangeSelectGalleryItem(albumItemModel, _currentGalleryStatus);
        }

        /// <summary>
        /// 鼠标按下事件
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Border border = sender as Border;
            // Maps the clicked border back to its window index through Tag; an id that is not
            // found gives -1, which SelectedChange ignores.
            int indexSelect = this.displaySource.FindIndex((GalleryFile x) => Equals(x.Guid, border.Tag) || Equals(x.UniqueId, border.Tag));
            this.SelectedChange(indexSelect);
        }

        /// <summary>
        /// 更换图片
        /// </summary>
        /// <param name="oldSelectedIndex">原来点击的下标</param>
        /// <param name="delete">删除的下标</param>
        public void SelectedChange(int oldSelectedIndex, bool delete = false)
        {
            // The parameter is the window index to select next. Any playing video is stopped and
            // the rotation reset first. Order matters: the move distance uses the old
            // displaySelectedIndex, borders are restyled while indices still refer to the old
            // window, ReLayout then trims and extends the window and updates displaySelectedIndex,
            // and DoMove runs last so newly created borders move with the rest.
            try
            {
                IsVideoPlaying = false;
                Messenger.Instance().Notify("CloseVideo");
                rotationIndex = 1;
                if (oldSelectedIndex != -1)
                {
                    if (oldSelectedIndex != this.displaySelectedIndex)
                    {
                        // Going from index 50 to 52 gives (50 - 52) * 32 = -64, so the strip
                        // slides two slots left.
                        Double moveDistance = (displaySelectedIndex - oldSelectedIndex) * imageWidth;
                        this.RecoverBorderStyle();
                        this.ChangeBorderStyleAndDistance(oldSelectedIndex);
                        this.ReLayout(oldSelectedIndex, displaySelectedIndex);
                        this.DoMove(moveDistance);
                        // When called for a deletion, loading the large image is skipped.
                        if (!delete)
                        {
                            this.ShowLcdImage();
                        }
                        this.SetSelectedAlbumItem();
                        this.ShowVideoMark(displaySource[displaySelectedIndex]);
                    }
                    // This runs even when the index is unchanged, so a repeated selection still
                    // refreshes the gallery, the popup and the zoom state.
                    SelectItemChange(displaySource[displaySelectedIndex]);
                    _viewmodel.IsOpenPopup = false;
                    AppManager.Instance.GalleryZoom.InitGalleryDetailZoomStatus();

                    // When the selection reaches the last or the first window item, the matching
                    // arrow button is collapsed at once.
                    if (displaySelectedIndex == displaySource.Count - 1)
                    {
                        right.Visibility = Visibility.Collapsed;
                    }
                    else if (displaySelectedIndex == 0)
                    {
                        left.Visibility = Visibility.Collapsed;
                    }
                    // Wakes the thumbnail loop so it scans the shifted window.
                    queueWaitHandle.Set();
                }
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.启动详情, ("SelectedChange:" + ex.Message), null);
                LogHelper.WriteErrorLog("SelectedChange:" + ex.Message);
            }
        }

        /// <summary>
        /// 下载当前视图的缩略图
        /// </summary>
        private void DownLoadCurrentViewThumbnail()
        {
            // Long-running loop. Each Set of the auto-reset handle releases one pass, and several
            // Sets before the next wait collapse into one. A pass ends the loop if the control is
            // disposed or the cache reports too little space; otherwise it cancels the previous
            // work item and queues a new one for the current window.
            Task.Factory.StartNew(() =>
            {
                while (!ShareData.TaskCancelToken.IsCancellationRequested)
                {
                    if (queueWaitHandle.WaitOne())
                    {
                        try
                        {
                            if (isDisposed)
                            {
                                break;
                            }
                            // Once cache space runs short the loop ends for the life of this page,
                            // and later Sets have no effect.
                            if (!GalleryUserControlViewModel.IsCacheEnough)
                            {
                                break;
                            }
                            // Cancelling the previous pass's work item leaves only the latest
                            // window being worked on.
                            if (workItemResult != null)
                            {
                                workItemResult.Cancel(true);
                            }
                          
                            List<GalleryFile> galleryFiles = new List<GalleryFile>();
                            List<GalleryFile> localGalleryFiles = new List<GalleryFile>();
                            // Walks the window from its last item down, so both lists are in
                            // reverse window order. Items cached under neither id go to the cloud
                            // list if they have a FileId; otherwise they qualify for local
                            // generation only if they have a Guid and an intact local file. Items
                            // that meet neither condition are left out.
                            for (int i = displaySource.Count - 1; i >= 0; i--)
                            {
                                GalleryFile item = displaySource[i];
                                if (!ExistIntactFile(ShareData.CacheThumbNailFolder + item.Guid)
                                   && !ExistIntactFile(ShareData.CacheThumbNailFolder + item.UniqueId))
                                {
                                    if (item.FileId != null)
                                    {
                                        galleryFiles.Add(item);
                                    }
                                    else if (!string.IsNullOrEmpty(item.LocalPath) && ExistIntactFile(item.LocalPath)
                                      && !string.IsNullOrEmpty(item.Guid))
                                    {
                                        localGalleryFiles.Add(item);
                                    }
                                   
                                }
                            }
                            workItemResult = ThreadManager.Pool.QueueWorkItem<List<GalleryFile>, List<GalleryFile>>(this.DownloadThumbnail, galleryFiles, localGalleryFiles, SyreBex.Utils.STP.WorkItemPriority.Highest);
                        }
                        catch (Exception ex)
                        {
                            BiLogManager.Instance.OperateLog(UpLogType.启动详情, ("DownLoadCurrentViewThumbnail:" + ex.Message), null);
                            LogHelper.WriteErrorLog(ex.Message);
                        }

                        // The sleep spaces passes at least 100 ms apart.
                        Thread.Sleep(100);
                    }
                }
            }, CancellationToken.None, TaskCreationOptions.PreferFairness, TaskScheduler.Current);
        }

        /// <summary>
        /// 下载LCD图片
        /// </summary>
        /// <param name="galleryFiles">需要从云端下载缩略图的文件</param>
        /// <param name="localGalleryFiles">需要从本地生成缩略图的文件</param>
        private void DownloadThumbnail(List<GalleryFile> galleryFiles, List<GalleryFile> localGalleryFiles)
        {
            // Runs on the thread pool. When the selected item exists only locally (no FileId, with
            // a Guid and an intact local file) and its large LCD image is missing under at least
            // one of the two ids, that image is generated first. Then cloud thumbnails are
            // requested as one batch and local thumbnails are generated one by one.
            GalleryFile current = displaySource[displaySelectedIndex];
            if ((!ExistIntactFile(ShareData.CacheLcdThumbNailFolder + current.UniqueId)
               || !ExistIntactFile(ShareData.CacheLcdThumbNailFolder + current.Guid))
               && current.FileId == null
               && !string.IsNullOrEmpty(current.Guid) && !string.IsNullOrEmpty(current.LocalPath)
               && ExistIntactFile(current.LocalPath))
            {
                DownloadThumbnailHelper.CreateLcdImageByPath(current.LocalPath, current.Guid);
            }

            DownloadThumbnailHelper.QueryUrl(galleryFiles, "1");
            foreach (var item in localGalleryFiles)
            {
                FileHelper.GetFileData(item.LocalPath);
                DownloadThumbnailHelper.LocalCreateThumbNailByPath(item.LocalPath, item.Guid);
            }
        }

        private void ShowVideoMark(GalleryFile item)
        {
            // Videos and GIFs report false to the albums view and still images report true; the
            // extension is lower-cased before the comparison here.
            bool isGif = System.IO.Path.GetExtension(item.FileName).ToLower() == ".gif";
            if (FileType.Video == item.FileType || isGif)
            {
                AppManager.Instance.GalleryAlbums.HasOrNoPicturesStatus(false);
            }
            else
            {
                AppManager.Instance.GalleryAlbums.HasOrNoPicturesStatus(true);
            }
        }

        /// <summary>
        /// 删除详情项
        /// </summary>
        /// <param name="uniqueIds">删除项的唯一id</param>
        private void RemoveDetailItem(List<string> uniqueIds)
        {
            // Ignored for null or empty input, or when the page is already hidden. deleteall is
            // true when as many ids arrive as the window holds, which later stops a large image
            // from loading for the fallback selection.
            if (uniqueIds == null || uniqueIds.Count == 0 || this.Visibility == Visibility.Collapsed)
            {
                return;
            }
            Boolean deleteall = uniqueIds.Count == this.displaySource.Count;
            foreach (var uniqueId in uniqueIds)
            {
                // The item is found by Guid or UniqueId, but it is removed only when the id equals
                // its UniqueId, so an id that matches only a Guid is skipped. In burst detail any
                // removal collapses and disposes the whole page.
                GalleryFile removeitem = this.displaySource.FirstOrDefault(x => Equals(x.Guid, uniqueId) || x.UniqueId.Equals(uniqueId));
                if (removeitem != null && uniqueId.Equals(removeitem.UniqueId))
                {
                    if (CurrentGalleryStatus.连拍详情.Equals(_currentGalleryStatus))
                    {
                        this.Visibility = Visibility.Collapsed;
                        Dispose();
                        ShareData.isAlbumDetailVisibility = false;
                        return;
                    }
                    RemoveDetailItem(removeitem, deleteall);
                }
            }
        }

        /// <summary>
        /// Removes the item at the current selection while keeping a neighbour selected. If the
        /// selection is the last window item, the previous item is chosen and moveToRight records
        /// that the removed border lies to its right; otherwise the next item is chosen and the
        /// removed border lies to its left.
        /// </summary>
        private void RemoveDetailItem(GalleryFile removeitem, bool deleteall)
        {
            try
            {
                int defaultIndex;
                bool moveToRight = false;
                if (source.Count >= 1 && this.Visibility != Visibility.Collapsed)
                {
                    if (displaySelectedIndex == displaySource.Count - 1)
                    {
                        defaultIndex = displaySelectedIndex - 1;
                        moveToRight = true;
                    }
                    else
                    {
                        defaultIndex = displaySelectedIndex + 1;
                    }
                    // The neighbour is selected first, which restyles and shifts the strip as a
                    // normal move would; only afterwards are the item and its border removed.
                    SelectedChange(defaultIndex, deleteall);

                    if (displaySelectedIndex >= 0 || displaySelectedIndex < displaySource.Count)
                    {
                        DisplayInfo displayInfo = new DisplayInfo();
                        displayInfo.galleryStatus = _viewmodel.DetailCurrentGalleryStatus;
                        if (displaySelectedIndex == 0)
                        {
                            displayInfo.IsAtLeft = true;
                        }
                        if (moveToRight)
                        {
                            displayInfo.IsAtRight = true;
                        }
                        displayInfo.model = displaySource[displaySelectedIndex];
                        Messenger.Instance().Notify("AblumDetailFullScreenShow", displayInfo);
                    }

                    source.Remove(removeitem);
                    displaySource.Remove(removeitem);
                    // The removed border lies one past the new selection. When only one border is
                    // left, both lists are cleared.
                    if (moveToRight)
                    {
                        if (displayBorder.Count > 1)
                        {
                            displayBorder.RemoveAt(displaySelectedIndex + 1);
                            this.cvsGround.Children.RemoveAt(displaySelectedIndex + 1);
                        }
                        else
                        {
                            displayBorder.Clear();
                            this.cvsGround.Children.Clear();
                        }
                    }
                    else
                    {
                        // The removed border lies just left of the new selection. If the selection
                        // was 50, border 49 is removed, the index becomes 49, and borders 0 to 48
                        // each move right by 32 to close the gap.
                        Int32 current135Count = displaySelectedIndex - 1;
                        displayBorder.RemoveAt(current135Count);
                        this.cvsGround.Children.RemoveAt(current135Count);
                        displaySelectedIndex--;
                        for (int i = 0; i < displaySelectedIndex; i++)
                        {
                            Double from = Convert.ToDouble(displayBorder[i].GetValue(Canvas.LeftProperty));
                            Canvas.SetLeft(displayBorder[i], imageWidth + from);
                        }

                        // If the removal left only 49 items before the selection, the item
                        // preceding the window in source is inserted at the front with a new
                        // border, which restores 50 on the left.
                        if (displaySelectedIndex == halfFillCount - 1)
                        {
                            Int32 indexInOriginal = source.IndexOf(displaySource[0]);
                            if (indexInOriginal > 0)
                            {
                                displaySource.Insert(0, source[indexInOriginal - 1]);
                                this.CreateBorder(source[indexInOriginal - 1], true, false);
                                displaySelectedIndex = halfFillCount;
                            }
                        }
                    }

                    // Recomputes the selection's index in source, since the removal shifted it.
                    if (displaySource.Count > displaySelectedIndex)
                    {
                        originalSourceCenterIndex = source.IndexOf(displaySource[displaySelectedIndex]);
                    }

                    // Removing the last item of source collapses and disposes the page.
                    if (source.Count == 0)
                    {
                        this.Visibility = Visibility.Collapsed;
                        Dispose();
                        ShareData.isAlbumDetailVisibility = false;
                    }
                }
                else
                {
                    // With the page hidden or source empty, the full-screen view is closed, the
                    // item is dropped from source, the albums view goes back to album management,
                    // and the page disposes.
                    Messenger.Instance().Notify("CloseAlbumDetailFullScreen");
                    source.Remove(removeitem);
                    AppManager.Instance.GalleryAlbums.GalleryGoToNextOrBackStep(CurrentGalleryStatus.相簿管理, true);
                    AppManager.Instance.GalleryAlbums.CanDownloadMoveGallery(false);
                    Dispose();
                    ShareData.isAlbumDetailVisibility = false;
                    return;
                }
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.启动详情, ("RemoveDetailItem:" + ex.Message), null);
                LogHelper.WriteErrorLog(ex.Message);
            }
        }

        /// <summary>
        /// 更换Border样式
        /// </summary>
        /// <param name="selectIndex">选中的下标</param>
        public void ChangeBorderStyleAndDistance(int selectIndex)
        {
            // Called while displaySelectedIndex still names the old selection, after
            // RecoverBorderStyle has shrunk it. Borders after the old selection first move left
            // one slot, the new selection is widened and framed, and borders after it move right
            // one slot. For old 50 and new 52, borders 51 and 52 shift by -32 and borders from 53
            // on end where they were.
            if (selectIndex == -1)
            {
                return;
            }
            for (int i = displaySelectedIndex + 1; i < displayBorder.Count; i++)
            {
                Canvas.SetLeft(displayBorder[i], Canvas.GetLeft(displayBorder[i]) - imageWidth);
            }
            displayBorder[selectIndex].Width = imageWidth * 2;
            displayBorder[selectIndex].BorderBrush = new SolidColorBrush(Colors.DodgerBlue);
            displayBorder[selectIndex].BorderThickness = new Thickness(2);
            for (int i = selectIndex + 1; i < displayBorder.Count; i++)
            {
                Canvas.SetLeft(displayBorder[i], Canvas.GetLeft(displayBorder[i]) + imageWidth);
            }
        }

        /// <summary>
        /// 恢复Border样式
        /// </summary>
        public void RecoverBorderStyle()
        {
            // Returns the current selection's border to an unframed, one-slot width;
            // ChangeBorderStyleAndDistance repositions the neighbours.
            if (displaySelectedIndex == -1)
            {
                return;
            }
            displayBorder[displaySelectedIndex].BorderBrush = null;
            displayBorder[displaySelectedIndex].BorderThickness = new Thickness(0);
            displayBorder[displaySelectedIndex].Width = imageWidth;
        }

        /// <summary>
        /// 显示LCD缩略图
        /// </summary>
        public void ShowLcdImage()
        {
            // The viewer is cleared first, so the previous image is not shown while the new one
            // loads. The large cached image is tried by UniqueId, then by Guid; otherwise the
            // loading bar appears at a near-zero value, the small thumbnail is shown as a
            // placeholder if cached, and for a cloud item a large-image download starts when cache
            // space allows. GIFs go to the GIF viewer as a path rather than as a decoded bitmap.
            LogHelper.WriteBeginTraceLog(ModuleType.Gallery, UpLogType.系统参考, this.GetType().Name, nameof(ShowLcdImage));
            try
            {
                this.SetImageViewerSource();
                if (displaySelectedIndex != -1 && displaySource.Count > displaySelectedIndex)
                {
                    LogHelper.WriteTraceLog("ShowLcdImage:uniqueID:{0}", displaySource[displaySelectedIndex].UniqueId);
                    GalleryFile model = displaySource[displaySelectedIndex];

                    // This extension test is case-sensitive, so only a lower-case ".gif" takes the
                    // GIF path here.
                    Boolean isGif = System.IO.Path.GetExtension(model.FileName) == ".gif";
                    if (ExistIntactFile(ShareData.CacheLcdThumbNailFolder + model.UniqueId))
                    {
                        if (isGif)
                            this.SetImageViewerSource(null, ShareData.CacheLcdThumbNailFolder + model.UniqueId);
                        else
                            this.SetImageViewerSource(createImg(ShareData.CacheLcdThumbNailFolder + model.UniqueId, true));
                        loading.Visibility = Visibility.Collapsed;
                    }
                    else if (ExistIntactFile(ShareData.CacheLcdThumbNailFolder + model.Guid))
                    {
                        if (isGif)
                            this.SetImageViewerSource(null, ShareData.CacheLcdThumbNailFolder + model.Guid);
                        else
                            this.SetImageViewerSource(createImg(ShareData.CacheLcdThumbNailFolder + model.Guid, true));
                        loading.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        loading.Value = 0.001;
                        loading.Visibility = Visibility.Visible;
                        if (ExistIntactFile(ShareData.CacheThumbNailFolder + model.UniqueId))
                        {
                            this.SetImageViewerSource(createImg(ShareData.CacheThumbNailFolder + model.UniqueId, false));
                        }
                        else if (ExistIntactFile(ShareData.CacheThumbNailFolder + model.Guid))
                        {
                            this.SetImageViewerSource(createImg(ShareData.CacheThumbNailFolder + model.Guid, false));
                        }
                        if (model.FileId != null)
                        {
                            LogHelper.WriteTraceLog("DownLoadLcd:uniqueID:{0}", model.UniqueId);
                            // Without enough cache space no download starts, and the loading bar
                            // stays visible over the thumbnail placeholder.
                            if (GalleryUserControlViewModel.IsCacheEnough)
                            {
                                downLcd.DownLoadLcd(model.UniqueId, model.AlbumId, model.LcdFileId, model.FileId,
                                model.VideoThumbId, model.FileName, model.Expand);
                            }
                        }
                    }
                    this.GetFocus();
                    LogHelper.WriteTraceLog(ModuleType.Gallery, UpLogType.系统参考, this.GetType().Name, nameof(ShowLcdImage));
                }
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.启动详情, ("ShowLcdImage:" + ex.Message), null);
                LogHelper.WriteErrorLog(ex.Message);
            }
            finally
            {
                // The background placeholder shows only when neither a bitmap in the image viewer
                // nor a GIF viewer is present.
                if (lcdImageViewer != null && lcdImageViewer.ImageSource != null)
                {
                    backgroundImage.Visibility = Visibility.Collapsed;
                }
                else if (lcdGifImageViewer != null)
                {
                    backgroundImage.Visibility = Visibility.Collapsed;
                }
                else
                {
                    backgroundImage.Visibility = Visibility.Visible;
                }
            }
        }

        private void SetImageViewerSource(BitmapImage bitmapImage = null, string gifPath = null)
        {

            // Switches the content between the image viewer and the GIF viewer, creating the
            // needed one only when none exists and binding the overlay positions to it. A GIF
            // viewer takes its path only at creation, but ShowLcdImage's first call, with no
            // arguments, drops it, so each new selection builds a fresh one. Both branches reset
            // rotationIndex to 1, the no-rotation state.
            string FileExtension = System.IO.Path.GetExtension(displaySource[displaySelectedIndex].FileName);
            playVideo.Visibility = Visibility.Collapsed;
            if (!string.IsNullOrEmpty(gifPath))
            {
                if (lcdGifImageViewer == null)
                {
                    lcdGifImageViewer = new GifImageViewer
                    {
                        gifPath = gifPath
                    };
                    DistanceBinding(lcdGifImageViewer);
                    imageContainer.Content = lcdGifImageViewer;
                }
                lcdImageViewer = null;
                rotationIndex = 1;
                if (lcdGifImageViewer != null)
                {
                    backgroundImage.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                if (lcdImageViewer == null)
                {
                    lcdImageViewer = new ImageViewer(false);
                    DistanceBinding(lcdImageViewer);
                    imageContainer.Content = lcdImageViewer;
                }
                lcdGifImageViewer = null;
                rotationIndex = 1;
                lcdImageViewer.IsVideo = displaySource[displaySelectedIndex].FileType == FileType.Video;
                if (bitmapImage != null)
                {
                    // The play button appears only when a bitmap is given and the item is a video;
                    // a null bitmap, as in the clearing call, leaves it hidden.
                    playVideo.Visibility = displaySource[displaySelectedIndex].FileType == FileType.Video ? Visibility.Visible : Visibility.Collapsed;
                }
                lcdImageViewer.ImageSource = bitmapImage;
                if (lcdImageViewer.ImageSource != null)
                {
                    backgroundImage.Visibility = Visibility.Collapsed;
                }

            }

        }

        /// <summary>
        /// LCD下载完成的监听
        /// </summary>
        private void DownLcd_hasDownLoad(String obj)
        {
            // Ignored unless the page is visible. For the selected item, an intact large image
            // under the raised id replaces the viewer content on the dispatcher, with the GIF test
            // lower-casing the name; a missing or broken file only hides the loading bar. The
            // full-screen view is notified in both cases.
            if (this.Visibility != Visibility.Visible)
            {
                return;
            }

            if (obj.Equals(displaySource[displaySelectedIndex].UniqueId)
                || obj.Equals(displaySource[displaySelectedIndex].Guid))
            {
                if (ExistIntactFile(ShareData.CacheLcdThumbNailFolder + obj))
                {
                    Boolean isGif = displaySource[displaySelectedIndex].FileName.ToLower().EndsWith(".gif");
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        if (isGif)
                        {
                            this.SetImageViewerSource(null, ShareData.CacheLcdThumbNailFolder + obj);
                            GetFocus();
                        }
                        else
                        {
                            this.SetImageViewerSource(createImg(ShareData.CacheLcdThumbNailFolder + obj, true));
                        }

                        loading.Visibility = Visibility.Collapsed;
                    }));
                }
                else
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        loading.Visibility = Visibility.Collapsed;
                    }));
                }
                LogHelper.WriteTraceLog("LCD Image has DownLoad UniqueId:" + obj);
                Messenger.Instance().Notify("AblumDetailFullScreenLcdHasDown", obj);
            }
        }

        /// <summary>
        /// 得到某类控件的子项
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public T GetChildObjects<T>(DependencyObject obj) where T : FrameworkElement
        {
            // Looks only at the direct visual children of obj and returns the first of type T, or
            // null when there is none; it does not search deeper.
            DependencyObject child = null;
            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);

                if (child is T)
                {
                    return child as T;
                }
            }
            return null;
        }

        /// <summary>
        /// 重新布局
        /// </summary>
        public void ReLayout(int sIndex, int cIndex)
        {
            // sIndex is the new window index and cIndex the old one. Moving forward (sIndex
            // greater) drops items from the left and appends on the right, and moving back
            // prepends on the left and trims the right. In each case both handlers read the old
            // originalSourceCenterIndex; the left one sets displaySelectedIndex and the right one
            // moves the centre by moveCount last.
            Int32 moveCount = Math.Abs(sIndex - cIndex);
            if (sIndex > cIndex)
            {
                //右移的情况
                HandleLeftOfMoveToLeft(moveCount);
                HandleRightOfMoveToLeft(moveCount);
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.相册详情广播日志, OperateType.进入, new Dictionary<string, object>() { { "ChangeType", "right" }, { "total", AppManager.Instance.Gallery.GetOriginalSource().Count } });
            }
            else if (sIndex < cIndex)
            {
                //左移的情况
                HandleLeftOfMoveToRight(moveCount);
                HandleRightOfMoveToRight(moveCount);
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.相册详情广播日志, OperateType.进入, new Dictionary<string, object>() { { "ChangeType", "left" }, { "total", AppManager.Instance.Gallery.GetOriginalSource().Count } });
            }
        }

        /// <summary>
        /// 向左移动的情况下,处理左边的连拍
        /// </summary>
        /// <param name="moveCount"></param>
        public void HandleLeftOfMoveToLeft(Int32 moveCount)
        {
            // With 50 or more items already left of the selection, the left side is full: as many
            // items as the step are dropped from the front and the selection stays at 50.
            // Otherwise the index simply advances until the left side would exceed 50, and only
            // the overflow is dropped: centre 48 moving 5 gives 53, so 3 are dropped and the index
            // becomes 50.
            if (originalSourceCenterIndex >= halfFillCount)
            {
                //这里直接返回
                for (int i = 0; i < moveCount; i++)
                {
                    displaySource.RemoveAt(0);
                    displayBorder.RemoveAt(0);
                    this.cvsGround.Children.RemoveAt(0);
                }
                displaySelectedIndex = halfFillCount;
            }
            else
            {
                if (originalSourceCenterIndex + moveCount <= halfFillCount)
                {
                    displaySelectedIndex += moveCount;
                }
                else
                {
                    Int32 moveLeftCount = originalSourceCenterIndex + moveCount - halfFillCount;
                    for (int i = 0; i < moveLeftCount; i++)
                    {
                        displaySource.RemoveAt(0);
                        displayBorder.RemoveAt(0);
                        this.cvsGround.Children.RemoveAt(0);
                        displaySelectedIndex--;
                    }

                    displaySelectedIndex = halfFillCount;
                }
            }
        }

        /// <summary>
        /// 向左移动状况下,处理有面的数据,进行处理
        /// </summary>
        /// <param name="moveCount"></param>
        public void HandleRightOfMoveToLeft(Int32 moveCount)
        {
            // Appends the items that follow the window's right end in source. When at least 50
            // items follow the old centre, the window's last item is source[centre + 50], so
            // additions start at centre + 51 and stop at the end of source; with fewer, the window
            // already reaches the end and nothing is added. A 50-step move makes the widened
            // selection the last border, so islastOne places the first new border two slots after
            // it.
            Boolean islastOne = false;
            if (moveCount == halfFillCount)
            {
                islastOne = true;
            }
            if ((source.Count - originalSourceCenterIndex) > halfFillCount)
            {
                Int32 originalselected = this.originalSourceCenterIndex + halfFillCount;
                Int32 sourceLast = source.Count - 1;
                for (int i = 0; i < moveCount; i++)
                {
                    if ((originalselected + i + 1) <= sourceLast)
                    {
                        displaySource.Add(source[originalselected + i + 1]);
                        CreateBorder(source[originalselected + i + 1], false, islastOne);
                        islastOne = false;
                    }
                }
            }
            // The centre index in source moves by the full step.
            originalSourceCenterIndex += moveCount;
        }

        /// <summary>
        /// 向右移动的情况下,处理左边的连拍
        /// </summary>
        /// <param name="moveCount"></param>
        public void HandleLeftOfMoveToRight(Int32 moveCount)
        {
            // With 50 or fewer items before the centre, the window already starts at source[0], so
            // the index simply drops by the step. Otherwise the items before the window's first
            // item are prepended one per step, going down and never below index 0, and the index
            // becomes the new centre capped at 50: centre 60 moving 3 prepends source[9], [8] and
            // [7] and sets 50.
            Boolean islastOne = false;
            if (originalSourceCenterIndex <= halfFillCount)
            {
                this.displaySelectedIndex -= moveCount;
            }
            else
            {
                Int32 originalAtLeft = this.originalSourceCenterIndex - halfFillCount - 1;
                for (int i = 0; i < moveCount; i++)
                {
                    if ((originalAtLeft - i) >= 0 && (originalAtLeft - i) < source.Count)
                    {
                        displaySource.Insert(0, source[originalAtLeft - i]);
                        CreateBorder(source[originalAtLeft - i], true, islastOne);
                        islastOne = false;
                    }
                }
                if ((originalSourceCenterIndex - moveCount) < halfFillCount)
                {
                    displaySelectedIndex = originalSourceCenterIndex - moveCount;
                }
                else
                {
                    displaySelectedIndex = halfFillCount;
                }
            }
        }

        /// <summary>
        /// 向右移动状况下,处理右边的数据
        /// </summary>
        /// <param name="moveCount"></param>
        public void HandleRightOfMoveToRight(Int32 moveCount)
        {
            // If the window already holds 50 items after the old centre, as many items as the step
            // are dropped from the end. If it holds fewer, but the items after the new position
            // would exceed 50, only the excess is dropped: 44 after the centre, moving back 8,
            // gives 52, so 2 are dropped. The centre index then drops by the step.
            if ((source.Count - 1 - originalSourceCenterIndex) >= halfFillCount)
            {
                for (int i = 0; i < moveCount; i++)
                {
                    displaySource.RemoveAt(displaySource.Count - 1);
                    displayBorder.RemoveAt(displayBorder.Count - 1);
                    this.cvsGround.Children.RemoveAt(this.cvsGround.Children.Count - 1);
                }
            }
            else if ((source.Count - 1 - originalSourceCenterIndex + moveCount) > halfFillCount)
            {
                Int32 moveLeftCount = source.Count - 1 - originalSourceCenterIndex + moveCount - halfFillCount;
                for (int i = 0; i < moveLeftCount; i++)
                {
                    displaySource.RemoveAt(displaySource.Count - 1);
                    displayBorder.RemoveAt(displayBorder.Count - 1);
                    this.cvsGround.Children.RemoveAt(this.cvsGround.Children.Count - 1);
                }
            }

            originalSourceCenterIndex -= moveCount;
        }

        /// <summary>
        /// 增加Border
        /// </summary>
        /// <param name="item"></param>
        /// <param name="addleft">增加到左边还是右边</param>
        private void CreateBorder(GalleryFile item, Boolean addleft, Boolean isIndexBoundary)
        {
            // Builds an unselected border for a newly added window item and places it one slot
            // beyond the current first or last border, or two slots when isIndexBoundary is set,
            // which HandleRightOfMoveToLeft uses when the last border is the widened selection. It
            // is inserted at the same end of displayBorder and cvsGround.Children, and its
            // thumbnail comes from the cache by UniqueId, then by Guid, if present.
            Border border = new Border();
            border.Background = new SolidColorBrush(Colors.WhiteSmoke);
            border.Width = imageWidth;
            border.Height = borderHeight;
            border.Tag = item.UniqueId;
            border.Uid = item.AlbumId;
            border.MouseLeftButtonDown += Border_MouseLeftButtonDown;
            Image image = new Image
            {
                Margin = new Thickness(0.5),
                Width = imageWidth * 2,
                Stretch = System.Windows.Media.Stretch.UniformToFill,
                VerticalAlignment = System.Windows.VerticalAlignment.Center
            };
            border.BorderBrush = null;
            border.BorderThickness = new Thickness(0);
            Double leftCanvasLeft = 0;
            if (addleft)
            {
                leftCanvasLeft = Canvas.GetLeft(displayBorder[0]) - (isIndexBoundary ? (2 * imageWidth) : imageWidth);
            }
            else
            {
                leftCanvasLeft = Canvas.GetLeft(displayBorder[displayBorder.Count - 1]) + (isIndexBoundary ? (2 * imageWidth) : imageWidth);
            }
            Canvas.SetLeft(border, leftCanvasLeft);
            border.Child = image;
            if (addleft)
            {
                displayBorder.Insert(0, border);
                this.cvsGround.Children.Insert(0, border);
            }
            else
            {
                displayBorder.Add(border);
                this.cvsGround.Children.Add(border);
            }
            if (ExistIntactFile(ShareData.CacheThumbNailFolder + item.UniqueId))
            {
                image.Source = createImg(ShareData.CacheThumbNailFolder + item.UniqueId, false);
            }
            else
            {
                if (ExistIntactFile(ShareData.CacheThumbNailFolder + item.Guid))
                {
                    image.Source = createImg(ShareData.CacheThumbNailFolder + item.Guid, false);
                }
            }
        }

        /// <summary>
        /// 控件加载
        /// </summary>
        private List<Image> ControlsLoad(int num, int Direction, Double Location)
        {
            // Adds 100 images, each 100 wide, to the canvas starting at Location and stepping 100
            // to the right when Direction is 1, otherwise to the left, and returns them.
            List<Image> _data = new List<Image>();
            for (int i = 0; i < 100; i++)
            {
                Image image = new Image { Width = 100 };
                if (Direction == 1)
                {
                    Canvas.SetLeft(image, i * 100 + Location);
                }
                else
                {
                    Canvas.SetLeft(image, -i * 100 + Location);
                }
                this.cvsGround.Children.Add(image);
                _data.Add(image);
            }
            return _data;
        }

        /// <summary>
        /// 创建图片
        /// </summary>
        public BitmapImage createImg(string path, bool isLcd)
        {
            try
            {
                // Reads the whole file into memory and decodes it with OnLoad, so no handle to the
                // cache file stays open and the file can later be deleted or rewritten. Thumbnails
                // decode at a height of 300 pixels to save memory, and large images decode at full
                // size. Decoding errors delete the cache file so it can be fetched again, an
                // IOException keeps it, and every failure returns null.
                BitmapImage bitmapImage = new BitmapImage();
                if (!isLcd)
                {
                    bitmapImage.DecodePixelHeight = 300;
                }
                bitmapImage.BeginInit();
                //设定图片的缓存行为。BitmapCacheOption定义了图片数据缓存的时间和行为。
                //OnLoad:数据在创建图片的时候被缓存，缓存将在OnLoad过程完成后马上释放。
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                //打开图片
                bitmapImage.StreamSource = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(path));
                bitmapImage.EndInit();
                bitmapImage.Freeze();
                // Freezing makes the bitmap usable from any thread; with OnLoad the pixels are
                // already decoded, so the stream can be closed.
                bitmapImage.StreamSource.Close();
                bitmapImage.StreamSource.Dispose();
                return bitmapImage;
            }
            catch (System.IO.IOException)
            {
                LogHelper.WriteDebugLog("Can't Access Image Process");
                return null;
            }
            catch (System.IO.FileFormatException)
            {
                //图片格式错误,删除本地图片
                DeleteFile(path);
                return null;
            }
            catch (System.NotSupportedException)
            {
                DeleteFile(path);
                return null;
            }
            catch (ExternalException)
            {

                DeleteFile(path);
                return null;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 得到现实的图片
        /// </summary>
        public List<GalleryFile> GetTotalDisplaySource(GalleryFile model)
        {
            // Builds the window from the item itself plus up to 50 neighbours on each side, fewer
            // near either end of source. With 200 items and the model at 120 the result is
            // source[70..170], 101 items; with 30 items and the model at 10 it is all 30, with the
            // model at position 10. The model must be in source, since IndexOf would return -1 and
            // indexing at -1 throws.
            List<GalleryFile> totalDisplaySource = new List<GalleryFile>();
            //得到当前的下标
            currentIndex = source.IndexOf(model);

            originalSourceCenterIndex = currentIndex;

            Int32 unorginalBackselectIndex = currentIndex;
            //加载中心的项
            totalDisplaySource.Add(source[currentIndex]);
            if (unorginalBackselectIndex >= halfFillCount)
            {
                for (int i = 1; i < halfFillCount + 1; i++)
                {
                    totalDisplaySource.Insert(0, source[currentIndex - i]);
                }
            }
            else
            {
                for (int i = 1; i < currentIndex + 1; i++)
                {
                    totalDisplaySource.Insert(0, source[currentIndex - i]);
                }
            }

            // Counts the items after the model; this side is also capped at 50.
            Int32 halfFillRightCount = source.Count - (currentIndex + 1);
            if (halfFillRightCount > halfFillCount)
            {
                for (int i = 1; i < halfFillCount + 1; i++)
                {
                    totalDisplaySource.Add(source[currentIndex + i]);
                }
            }
            else
            {
                for (int i = 1; i < halfFillRightCount + 1; i++)
                {
                    totalDisplaySource.Add(source[currentIndex + i]);
                }
            }
            return totalDisplaySource;
        }

        /// <summary>
        /// 返回按钮点击事件的监听
        /// </summary>
        private void backToAblum_Click(object sender, RoutedEventArgs e)
        {
            // Leaves the page. PreviousPage gets the first item of source when there is one, and
            // the albums view steps back one level: album preview goes to album management, burst
            // detail goes to album preview, and any other state is passed unchanged. The gallery
            // then highlights the item last shown, and the page disposes.
            ShareData.isAlbumDetailVisibility = false;
            LogHelper.WriteBeginTraceLog(ModuleType.Gallery, UpLogType.系统参考, this.GetType().Name, nameof(backToAblum_Click));
            if(source != null && source.Count>0)
            {
                PreviousPage?.Invoke(source[0]);
            }
            this.RemoveDetail -= new Action<List<string>>(this.RemoveDetailItem);
            BiLogManager.Instance.OperateLog(UpLogType.启动相册, null, null);
            CurrentGalleryStatus shortPattern = this._currentGalleryStatus;
            if (this._currentGalleryStatus == CurrentGalleryStatus.相簿预览)
            {
                shortPattern = CurrentGalleryStatus.相簿管理;
            }
            else if (this._currentGalleryStatus == CurrentGalleryStatus.连拍详情)
            {
                shortPattern = CurrentGalleryStatus.相簿预览;
            }
            AppManager.Instance.GalleryAlbums.HasOrNoPicturesStatus(true);
            AppManager.Instance.GalleryAlbums.GalleryGoToNextOrBackStep(shortPattern, true);
            AppManager.Instance.Gallery.CancelGallerySelect();
            AppManager.Instance.Gallery.HighLightGallerySelected(displaySource[displaySelectedIndex]);
            Dispose();
            LogHelper.WriteEndTraceLog(ModuleType.Gallery, UpLogType.系统参考, this.GetType().Name, nameof(backToAblum_Click));
            OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.相簿管理, OperateType.进入, null, 1, null);
        }

        /// <summary>
        /// 销毁控件的方法
        /// </summary>
        public void Dispose()
        {
            // Collapses the page and detaches the view model, window and download handlers
            // attached in the constructor or in Window_Loaded. isDisposed is set before the handle
            // is signalled, so the woken thumbnail loop sees it and ends.
            this.Visibility = Visibility.Collapsed;
            _viewmodel.ShowContinuousData -= ShowContinuousData;
            _viewmodel.ChangeScale -= new Action<double>(ChangeScale);
            _viewmodel.CallRightMove -= new Action(CallRightMove);
            _viewmodel.CallLeftMove -= new Action(CallLeftMove);
            this.Loaded -= new RoutedEventHandler(Window_Loaded);
            Application.Current.MainWindow.SizeChanged -= new SizeChangedEventHandler(this.MainWindow_SizeChanged);
            downLcd.hasDownLoad -= DownLcd_hasDownLoad;
            DownloadThumbnailHelper.HasLcdDownLoadEvent -= DownLcd_hasDownLoad;
            DownloadThumbnailHelper.HasCreatedEvent -= DownloadThumbnailHelper_HasDownLoadEvent;
            downLcd.downLoadPercent -= new Action<double, string>(this.DownLcd_downLoadPercent);
            DownloadThumbnailHelper.HasDownLoadEvent -= DownloadThumbnailHelper_HasDownLoadEvent;
            DownloadThumbnailHelper.HasThumbRotated -= DownloadThumbnailHelper_HasDownLoadEvent;
            DownloadThumbnailHelper.HasLcdRotated -= DownLcd_hasDownLoad;
            new WPFWindowExtension(System.Windows.Application.Current.MainWindow).ResizeEnd -= new EventHandler(Window_ResizeEnd);
            _viewmodel.RemoveDetailItem -= new Action<GalleryFile, Boolean>(RemoveDetailItem);
            this.RemoveDetail -= new Action<List<string>>(this.RemoveDetailItem);
            Messenger.Instance().Notify("CloseVideo");
            isDisposed = true;
            queueWaitHandle.Set();
        }

        /// <summary>
        /// 旋转
        /// </summary>
        private void Rotate()
        {
            try
            {
                // rotationIndex names the next step: it is reduced mod 4 and applied, then
                // incremented, so the applied rotations cycle 1, 2, 3, 0 and the index stays
                // between 1 and 4. Only the image viewer rotates; with a GIF viewer the index
                // still advances.
                rotationIndex = rotationIndex % 4;
                if (lcdImageViewer != null)
                {
                    lcdImageViewer.ChangeRotation((Rotation)rotationIndex, false);
                }
                ++rotationIndex;
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.启动详情, "Rotate:" + ex.Message, null);
                LogHelper.WriteErrorLog("Rotate:" + ex.Message);
            }
        }

        /// <summary>
        /// 按钮点击事件
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Rotate();
            BiLogManager.Instance.OperateLog(UpLogType.旋转照片, null, null);
            // Rotates, then logs the rotation together with the selected item's id and the size of
            // the gallery's original source.
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.详情旋转, OperateType.进入, new Dictionary<string, object>() { { "id", _viewmodel.SelectedAlbumItem.UniqueId }, { "total", AppManager.Instance.Gallery.GetOriginalSource().Count } });
        }

        /// <summary>
        /// 按钮点击事件
        /// </summary>
        private void FullScreen_Click(object sender, RoutedEventArgs e)
        {
            OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.全屏, OperateType.进入, null, 1, OperationLogManger.GetExtend(Pairing.PairedWith("id", _viewmodel.SelectedAlbumItem.UniqueId)));
            FullScreen();
        }

        private void FullScreen()
        {
            try
            {
                // Opens the full-screen view, sends it the current item at once, and flips the
                // shared visibility flags. With a video playing, the video window follows in a
                // second open message queued on the dispatcher, so it arrives after this handler
                // has finished.
                BiLogManager.Instance.OperateLog(UpLogType.打开详情全屏, null, null);
                Messenger.Instance().Notify("AblumDetailFullScreenOpen", null);
                UrlExceptionToast.Visibility = Visibility.Collapsed;
                CallFullScreenMove(displaySelectedIndex);
                _viewmodel.HidePrompt();
                ShareData.isAlbumDetailVisibility = false;
                ShareData.isAlbumFullScreenVisibility = true;
                if (IsVideoPlaying)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Messenger.Instance().Notify("AblumDetailFullScreenOpen", videoWindow);
                    }));
                }
                BiLogManager.Instance.OperateLog(UpLogType.详情全屏显示成功, null, null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("FullScreen:" + ex.Message);
                BiLogManager.Instance.OperateLog(UpLogType.启动详情, ("FullScreen:" + ex.Message), null);
            }
        }

        private void playVideo_Click(object sender, RoutedEventArgs e)
        {
            BiLogManager.Instance.OperateLog(UpLogType.视频播放, null, null);
            // The first click always passes, since lastClickTime starts far in the past. After
            // that, clicks less than 500 ms after the previous click are ignored, and an ignored
            // click still resets the clock: clicks at 0, 300 and 900 ms play at 0, skip 300 (a 300
            // ms gap) and play at 900 (a 600 ms gap).
            TimeSpan timeSpan = DateTime.Now.Subtract(lastClickTime);
            lastClickTime = DateTime.Now;
            if (timeSpan.TotalMilliseconds < spanTime)
            {
                LogHelper.WriteTraceLog("timespan not over");
                return;
            }
            PlayVideo(false);
        }

        /// <summary>
        /// Async void, so playVideoDone guards against a second start while an await is pending,
        /// and finally clears it on every exit, including the early returns. Only video items go
        /// on. The path is resolved in order: the item's own local file, then a downloaded copy
        /// recorded in the GalleryFile table, then an online URL from GetVideoUrl. isFullScreen
        /// decides whether the video window goes to the full-screen view or sits over the in-page
        /// image, and whether errors appear there or in the local toast.
        /// </summary>
        private async void PlayVideo(bool isFullScreen = true)
        {
            try
            {
                //成功播放一次后 再失败进入下一个
                if (!playVideoDone)
                {
                    LogHelper.WriteTraceLog("playVideoDone false");
                    return;
                }
                LogHelper.WriteTraceLog("playVideoDone true");
                playVideoDone = false;

                bool isOnlineVideo = false;
                string videopath = string.Empty;
                if (FileType.Video != displaySource[displaySelectedIndex].FileType)
                {
                    return;
                }
                if (System.IO.File.Exists(displaySource[displaySelectedIndex].LocalPath))
                {
                    LogHelper.WriteTraceLog("VideoPath Upload");
                    videopath = displaySource[displaySelectedIndex].LocalPath;
                }
                else
                {
                    string uniqueId = displaySource[displaySelectedIndex].UniqueId;
                    // Single quotes in the id are doubled, so the value stays inside the SQL
                    // string literal.
                    videopath = await SQLiteDBHelper.Instance.StringReaderAsync(string.Format("select VideoDownloadLocalPath from GalleryFile WHERE UniqueId = '{0}' order by uniqueid LIMIT 1;",
                     uniqueId == null ? null : uniqueId.Replace("'", "''")));
                    if (!string.IsNullOrEmpty(videopath) && System.IO.File.Exists(videopath))
                    {
                        LogHelper.WriteTraceLog("VideoPath Download");
                    }
                    else
                    {
                        isOnlineVideo = true;
                        videopath = await GetVideoUrl();
                        LogHelper.WriteTraceLog("VideoPath Request");
                    }
                }

                // An empty path shows a message that depends on whether the app is offline; the
                // local toast hides after three seconds through toastHiddenTimer.
                if (string.IsNullOrEmpty(videopath))
                {
                    string offLineToast = (string)Application.Current.TryFindResource("Gallery_EmptyUrlNetException");
                    string onLineToast = (string)Application.Current.TryFindResource("Gallery_EmptyUrlServerException");
                    urlToastText.Text = DataTimingCheck.IsOffLine ? offLineToast : onLineToast;
                    if (isFullScreen)
                    {
                        Messenger.Instance().Notify("ShowVideoException", urlToastText.Text);
                    }
                    else
                    {
                        UrlExceptionToast.Visibility = Visibility.Visible;
                        toastHiddenTimer.Start();
                    }

                    return;
                }
                // Only local files are checked with CheckVideo; online URLs are played without
                // that check.
                if (!string.IsNullOrEmpty(videopath) && !isOnlineVideo && !CheckVideo(videopath))
                {
                    urlToastText.Text = (string)Application.Current.TryFindResource("Gallery_VideoFileTruncatedException");

                    if (isFullScreen)
                    {
                        Messenger.Instance().Notify("ShowVideoException", urlToastText.Text);
                    }
                    else
                    {
                        UrlExceptionToast.Visibility = Visibility.Visible;
                        toastHiddenTimer.Start();
                    }

                    return;
                }
                if (!string.IsNullOrEmpty(videopath))
                {
                    IsVideoPlaying = true;
                    if (isFullScreen)
                    {
                        videoWindow = new VideoPlayControl(videopath);
                        videoWindow.Owner = Application.Current.MainWindow;
                        videoWindow.SetFullScreenIcon(true);
                        Messenger.Instance().Notify("AblumDetailFullScreenOpen", videoWindow);
                    }
                    else
                    {
                        // For in-page playback, the video window is sized and placed over the
                        // viewer's image at its screen position in logical pixels, and shown
                        // directly.
                        Image image = lcdImageViewer.FindName("image") as Image;
                        videoWindow = new VideoPlayControl(videopath, image);
                        videoWindow.Owner = Application.Current.MainWindow;
                        Point point = GetImagePosition(image);
                        videoWindow.SetSize(image.ActualWidth, image.ActualHeight, point.X, point.Y);
                        videoWindow.SetFullScreenIcon(false);
                        videoWindow.SetLocation(point.X, point.Y);
                        videoWindow.Show();
                    }
                }
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.启动详情, ("PlayVideo:" + ex.Message), null);
                LogHelper.WriteErrorLog("PlayVideo:" + ex.Message);
            }
            finally
            {
                playVideoDone = true;
            }
        }

        private bool CheckVideo(string path)
        {
            // Rejects the file when the MediaInfo library cannot be loaded, or when the first
            // video stream is HEVC, has no format, or is flagged as truncated. Any exception also
            // yields false, and the handle is closed on every path.
            MediaInfo MI = new MediaInfo();
            try
            {
                string sVersion = MI.Option("Info_Version", "0.7.0.0;MediaInfoDLL_Example_CS;0.7.0.0");
                if ("Unable to load MediaInfo library" == sVersion ||
                    sVersion.Length == 0)
                {
                    LogHelper.WriteTraceLog("Call MediaInfo.dll failed");
                    return false;
                }
                MI.Open(path);
                string format = MI.Get(StreamKind.Video, 0, "Format");
                string isTruncated = MI.Get(StreamKind.Video, 0, "IsTruncated");
                if (String.Equals(format.ToUpper(), "HEVC"))
                {
                    LogHelper.WriteTraceLog("Not support HEVC");
                    return false;
                }
                if (string.Empty == format || "YES" == isTruncated.ToUpper())
                {
                    LogHelper.WriteTraceLog("Not support Truncated video");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.启动详情, ("CheckVideo:" + ex.Message), null);
                LogHelper.WriteErrorLog(ex.Message);
                return false;
            }
            finally
            {
                MI.Close();
            }
        }

        private void HiddenToast(object sender, EventArgs e)
        {
            // Stops the timer, so the toast hides once per start.
            toastHiddenTimer.Stop();
            UrlExceptionToast.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Ratio of the screen DPI to 96, shared by all instances; GetImagePosition divides by it.
        /// </summary>
        public static double Dpi = 1;
        public double GetDpiByGraphics()
        {
            // Horizontal DPI of the main window's display divided by 96: 144 DPI gives 1.5.
            System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd((new System.Windows.Interop.WindowInteropHelper(System.Windows.Application.Current.MainWindow)).Handle);
            double dpi = g.DpiX / 96;
            return dpi;
        }

        public static System.Windows.Point GetImagePosition(Image image)
        {
            //调用image的PointToScreen(),将控件内坐标转换为屏幕坐标
            //为形参Point设置图像左上角的坐标(0,0),得到图像左上角的屏幕坐标
            System.Windows.Point p = new System.Windows.Point(0, 0);
            // PointToScreen yields physical pixels, and dividing by Dpi gives the logical units
            // used to place the video window: 300 at a ratio of 1.5 becomes 200. If the conversion
            // throws, the point stays at (0,0) and is returned as is.
            try
            {
                //这里单位是物理像素
                p = image.PointToScreen(p);
                //除以Dpi变成逻辑像素
                p.X = p.X / Dpi;
                p.Y = p.Y / Dpi;
                return p;
            }
            catch (Exception ex)
            {
                BiLogManager.Instance.OperateLog(UpLogType.启动详情, "GetImagePosition:" + ex.Message, null);
                LogHelper.WriteErrorLog("GetImagePosition:" + ex.Message);
            }
            return p;
        }

        /// <summary>
        /// 获取视频播放地址
        /// </summary>
        /// <returns></returns>
        private Task<string> GetVideoUrl()
        {
            // Runs the URL request on the thread pool with the selected item's album id, file id,
            // file name and unique id. The first URL in the reply is returned only when code is 0
            // and the list is not empty; any other reply or an exception gives an empty string,
            // which PlayVideo treats as no video.
            return Task<string>.Factory.StartNew(new Func<string>(() =>
            {
                try
                {
                    GetUrl request = new GetUrl();
                    request.srcInfoList = new List<UrlSourceInfo>();
                    UrlSourceInfo urlSourceInfo = new UrlSourceInfo
                    {
                        albumId = displaySource[displaySelectedIndex].AlbumId,
                        fileId = displaySource[displaySelectedIndex].FileId,
                        fileName = displaySource[displaySelectedIndex].FileName,
                        uniqueId = displaySource[displaySelectedIndex].UniqueId
                    };
                    request.srcInfoList.Add(urlSourceInfo);
                    GetUrlResponse GetUrlResponse = null;
                    GetUrlResponse = (PCInterfaceFactory.Instance.CreateHttpRequest<GetUrlResponse>(CloudPhotoInterfaceType.GetUrl) as CloudPhotoPCRequest<GetUrlResponse>).HttpRequest(CloudPhotoInterfaceType.GetUrl, request) as GetUrlResponse;
                    if (GetUrlResponse != null && GetUrlResponse.code == 0 && GetUrlResponse.urlList != null && GetUrlResponse.urlList.Count > 0)
                    {
                        KeyValuePair<string, string> urlDictionary = GetUrlResponse.urlList.ElementAt(0);
                        return urlDictionary.Value;
                    }
                }
                catch (Exception ex)
                {
                    BiLogManager.Instance.OperateLog(UpLogType.启动详情, "GetVideoUrl:" + ex.Message, null);
                    LogHelper.WriteErrorLog("GetVideoUrl:" + ex.Message);
                }
                return string.Empty;
            }), CancellationToken.None, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default);
        }

        private void CallRightMove()
        {
            // View model move callbacks act as full-screen moves, so the full-screen view follows
            // the new item.
            CallToRight(true);
        }

        private void CallLeftMove()
        {
            CallToLeft(true);
        }

        /// <summary>
        /// 点击切换左边
        /// </summary>
        private void turnToLeft(object sender, RoutedEventArgs e)
        {
            // Button clicks move the selection without updating the full-screen view.
            CallToLeft(false);
        }

        /// <summary>
        /// 点击切右左边
        /// </summary>
        private void turnToRight(object sender, RoutedEventArgs e)
        {
            CallToRight(false);
        }
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {

            // Hovering the right area shows the right arrow unless the selection is the last
            // window item, and leaving hides it; the handlers below do the same for the left arrow
            // and the first item.
            if (this.displaySelectedIndex != this.displaySource.Count - 1)
            {
                right.Visibility = Visibility.Visible;
                return;
            }
            right.Visibility = Visibility.Collapsed;
        }
        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            right.Visibility = Visibility.Collapsed;
        }

        private void Border_MouseEnter_1(object sender, MouseEventArgs e)
        {

            if (this.displaySelectedIndex != 0)
            {
                left.Visibility = Visibility.Visible;
                return;
            }
            left.Visibility = Visibility.Collapsed;
        }

        private void Border_MouseLeave_1(object sender, MouseEventArgs e)
        {
            left.Visibility = Visibility.Collapsed;
        }
        private void GetFocus()
        {
            // Focus is queued at Render priority rather than set at once; the null-conditional
            // calls cover a viewer that has been replaced or cleared in the meantime.
            if (lcdImageViewer != null)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
                {
                    lcdImageViewer?.scrollHost?.Focus();
                }));
            }
        }

        /// <summary>
        /// 按下按键
        /// </summary>
        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Left/NumPad4 and Right/NumPad6 move the selection and update the full-screen
                // view; keyHandled is reset in finally, so an exception from a move cannot leave
                // later keys ignored.
                if (keyHandled)
                {
                    keyHandled = false;
                    if (e.Key == Key.Left || e.Key == Key.NumPad4)
                    {
                        CallToLeft(true);
                    }
                    else if (e.Key == Key.Right || e.Key == Key.NumPad6)
                    {
                        CallToRight(true);
                    }

                    keyHandled = true;
                }
            }
            finally
            {
                keyHandled = true;
            }
        }

        /// <summary>
        /// 鼠标双击进入相册全屏
        /// </summary>
        private void imageContainer_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a left-button double click opens full screen.
            if (e.LeftButton == MouseButtonState.Pressed)
            { 
            OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.全屏, OperateType.点击, null, 1, OperationLogManger.GetExtend(Pairing.PairedWith("id", _viewmodel.SelectedAlbumItem.UniqueId)));
                FullScreen();
            }
        }

        private void PlayVideo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ForbidButtonKey(e);
        }

        /// <summary>
        /// 禁止按键：Enter和Space
        /// </summary>
        /// <param name="e"></param>
        private void ForbidButtonKey(KeyEventArgs e)
        {
            // Marks Enter and Space as handled during the preview phase, so the focused button is
            // not activated from the keyboard.
            if (e.Key == Key.Enter || e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        private void Button_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ForbidButtonKey(e);
        }

        /// <summary>
        /// 监听鼠标滚轮事件(缩放不生效，图片向左右切换）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A pointer above or left of gridAlbumDetail only closes the prompt popup and leaves
            // the event unhandled. Otherwise the wheel is consumed: scrolling up (positive delta)
            // moves to the previous item and scrolling down to the next, without updating the
            // full-screen view.
            Point position = Mouse.GetPosition(gridAlbumDetail);
            if (position.X < 0 || position.Y < 0)
            {
                promtPopup.IsOpen = false;
                return;
            }
            promtPopup.IsOpen = false;
            //触发后关闭事件
            e.Handled = true;
            if (e.Delta > 0)
            {
                LogHelper.WriteTraceLog(ModuleType.Gallery, UpLogType.左右切换图片, this.GetType().Name, "UserControl_MouseWheel:AlbumDetail", "Mouse wheel to the left");
                BiLogManager.Instance.OperateLog(UpLogType.启动详情,
                new Dictionary<string, object>
                 {
                    {"UserControl_MouseWheel:AlbumDetail", "Mouse wheel to the left"},
                 }
                );
                CallToLeft(false);
            }
            else
            {
                LogHelper.WriteTraceLog(ModuleType.Gallery, UpLogType.左右切换图片, this.GetType().Name, "UserControl_MouseWheel:AlbumDetail", "Mouse wheel to the right");
                BiLogManager.Instance.OperateLog(UpLogType.启动详情,
                   new Dictionary<string, object>
                    {
                    {"UserControl_MouseWheel:AlbumDetail", "Mouse wheel to the right"},
                    }
                   );
                CallToRight(false);
            }
        }

        /// <summary>
        /// photo照片切换
        /// </summary>
        /// <param name="str"></param>
        public void SwitchPhotoDetail(string[] str)
        {
           // Messages whose first element is "full" are ignored here. Otherwise the second element
           // picks the direction, "left" for previous and anything else for next, so the array
           // needs two elements.
           if (str[0] == "full")
            {
                return;
            }
            promtPopup.IsOpen = false;
            if (str[1] == "left")
            {
                CallToLeft(false);
            }
            else
            {
                CallToRight(false);
            }
        }

        private void BtnPrompt_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing the prompt button opens the popup and pins it; releasing or leaving the
            // button unpins it, so a later click outside closes it. Marking the press as handled
            // stops it from routing further.
            promtPopup.IsOpen = true;
            promtPopup.StaysOpen = true;
            e.Handled = true;
        }

        private void BtnPrompt_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            promtPopup.StaysOpen = false;
        }

        private void BtnPrompt_MouseLeave(object sender, MouseEventArgs e)
        {
            promtPopup.StaysOpen = false;
        }
    }
}
