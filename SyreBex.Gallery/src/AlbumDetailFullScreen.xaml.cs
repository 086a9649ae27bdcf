/*
 * Code-behind for a full-screen album detail view that shows one still-image or GIF viewer at a
 * time and places a separately shown video player over it. The constructor creates the view model,
 * publishes it through AppManager, subscribes to its callbacks and to two Messenger channels, then
 * sets up two dispatcher timers. When the view model asks for a new image, a fresh viewer is
 * built, placed in imageContainer, and its layout properties are bound onto the loading indicator
 * and the shadow grid. When the view model hands over a video control, a 0.1 s timer later lays
 * that control over the current image. Mouse, wheel and key handlers forward navigation and close
 * requests to view model commands.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Gallery.ViewModel;
using SyreBex.Interface;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Utils.Helpers;
using Size = System.Windows.Size;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SyreBex.Gallery
{
    /// <summary>
    /// AlbumDetailFullScreen.xaml 的交互逻辑
    /// </summary>
    public partial class AlbumDetailFullScreen : UserControl
    {
        #region 方法

        /// <summary>
        /// Created in the constructor and also stored on AppManager, so other code works with this
        /// same instance.
        /// </summary>
        private AlbumDetailFullScreenViewModel _viewModel;
        /// <summary>
        /// After each ChangeImage exactly one of the two viewer fields is set and the other is
        /// null, so rotation and video placement act only while a still image is shown.
        /// </summary>
        private ImageViewer lcdImageViewer;
        private GifImageViewer lcdGifImageViewer;
        /// <summary>
        /// Mirrors the last VideoPlayingChange value; ChangeImage reads it so that switching images
        /// does not restore full opacity while a video is playing.
        /// </summary>
        private bool isVideoPlaying;
        /// <summary>
        /// Supplied by the view model through SetVideoControlAction; it stays null until then,
        /// which is why Close_Click checks it.
        /// </summary>
        private VideoPlayControl videoPlayControl;
        /// <summary>
        /// One-shot 0.1 s delay before the video control is positioned over the current image.
        /// </summary>
        private DispatcherTimer _timerDelayVideo = new DispatcherTimer();

        /// <summary>
        /// One-shot 3 s timer that hides the URL error toast again.
        /// </summary>
        private DispatcherTimer toastHiddenTimer = new DispatcherTimer();

        public AlbumDetailFullScreen()
        {
            InitializeComponent();
            _viewModel = new AlbumDetailFullScreenViewModel();
            // Publishing the view model lets other parts of the program reach it without a
            // reference to this control.
            AppManager.Instance.AlbumDetailFullScreen = _viewModel;
            // Each "SwitchPhoto" message carries a string array whose layout SwitchPhotoFull
            // relies on.
            Messenger.Instance().Register<string[]>("SwitchPhoto", (x) => SwitchPhotoFull(x));

            Messenger.Instance().Register<string>("ShowVideoException", (x) => ShowVideoException(x));

            _viewModel.ChangeImage += _viewModel_ChangeImage;
            _viewModel.RotateAction += _viewModel_RotateAction;
            _viewModel.ResetImage += _viewModel_ResetImage;
            _viewModel.ChangeLoadPercentAction += _viewModel_ChangeLoadPercentAction;
            _viewModel.SetVideoControlAction += _viewModel_SetVideoControlAction;
            _viewModel.VideoPlayingChange += _viewModel_VideoPlayingChange;
            // XAML bindings on this control resolve against the view model from here on.
            DataContext = _viewModel;
            _timerDelayVideo.Interval = TimeSpan.FromSeconds(0.1);
            _timerDelayVideo.Tick += _timerDelayVideo_Tick;
            toastHiddenTimer.Tick += HiddenToast;
            toastHiddenTimer.Interval = TimeSpan.FromSeconds(3);
            _viewModel.PopupIsOpen += _viewModel_PopupIsOpen;
        }
        /// <summary>
        /// Stops the timer first, so each ShowVideoException produces one hide three seconds later.
        /// </summary>
        private void HiddenToast(object sender, EventArgs e)
        {
            toastHiddenTimer.Stop();
            UrlExceptionToast.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Messages are ignored while the detail view is not visible, so a hidden view never pops a
        /// toast.
        /// </summary>
        private void ShowVideoException(string obj)
        {
            if(_viewModel.Visibility != Visibility.Visible)
            {
                return;
            }
            urlToastText.Text = obj;
            UrlExceptionToast.Visibility = Visibility.Visible;
            toastHiddenTimer.Start();
        }

        /// <summary>
        /// Near-zero opacity rather than a Visibility change keeps the elements in layout and hit
        /// testing, so the image still has the size and position the video control is placed from.
        /// </summary>
        private void _viewModel_VideoPlayingChange(bool obj)
        {
            isVideoPlaying = obj;
            if(obj)
            {
                gImageShadow.Opacity = 0.01;
                backgroundImage.Opacity = 0.01;
                gImageShadowBack.Opacity = 0.01;
                imageContainer.Opacity = 0.01;
                playVideo.Opacity = 0.01;
            }
            else
            {
                gImageShadow.Opacity = 1;
                backgroundImage.Opacity = 1;
                gImageShadowBack.Opacity = 1;
                imageContainer.Opacity = 1;
                playVideo.Opacity = 1;
            }
        }

        /// <summary>
        /// Stopping first makes this run once per Start; it reads the named "image" element of the
        /// current still viewer and copies its window position and size onto the video control.
        /// </summary>
        private void _timerDelayVideo_Tick(object sender, EventArgs e)
        {
            _timerDelayVideo.Stop();


            try
            {
                //只有在详情打开时才播放
                if (_viewModel.Visibility != Visibility.Visible)
                {
                    return;
                }

                Image image = lcdImageViewer.FindName("image") as Image;

                Point location = new Point(0, 0);
                //获取控件对应window的坐标.
                location = AlbumDetailDisplay.GetImagePosition(image);

                // Order matters: the control is bound to the new image, moved, then sized from the
                // same location, and only shown if not already visible.
                videoPlayControl._viewModel.ShowPopup = false;
                videoPlayControl.ChangeBindingElement(image);
                videoPlayControl.SetLocation(location.X, location.Y);
                videoPlayControl.SetSize(image.ActualWidth, image.ActualHeight, location.X, location.Y);
                videoPlayControl.SetFullScreenIcon(true);
                videoPlayControl.Focus();
                if (!videoPlayControl.IsVisible)
                {
                    videoPlayControl.Show();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a missing viewer or control, is only logged, so the view
                // stays open without the overlay.
                LogHelper.WriteErrorLog("_timerDelayVideo_Tick:" + ex.Message);
            }
        }

        /// <summary>
        /// Stopping before Start restarts the delay, so several rapid requests lead to one
        /// placement, 0.1 s after the last.
        /// </summary>
        private void _viewModel_SetVideoControlAction(object obj)
        {
            _timerDelayVideo.Stop();
            videoPlayControl = obj as VideoPlayControl;
            _timerDelayVideo.Start();
        }
        /// <summary>
        /// Clears the still image's source and drops the GIF viewer reference; imageContainer keeps
        /// whatever element it already holds.
        /// </summary>
        private void _viewModel_ResetImage()
        {

            if (lcdImageViewer != null)
            {
                lcdImageViewer.ImageSource = null;
            }

            if (lcdGifImageViewer != null)
            {
                lcdGifImageViewer = null;
            }
        }
        /// <summary>
        /// change loading percent
        /// </summary>
        /// <param name="obj"></param>
        private void _viewModel_ChangeLoadPercentAction(double obj)
        {
            // Dispatcher.Invoke runs the update synchronously on the UI thread and blocks the
            // caller until it finishes, so the view model may report progress from another thread.
            this.Dispatcher.Invoke(() =>
            {
                this.loading.Value = obj;
            });
        }

        /// <summary>
        /// rotate image
        /// </summary>
        /// <param name="angle"></param>
        private void _viewModel_RotateAction(System.Windows.Media.Imaging.Rotation angle)
        { 
            // Only still images rotate; RotateButtonVisible also hides the rotate button for
            // ".gif" paths.
            if (lcdImageViewer == null)
            {
                return;
            }

            lcdImageViewer.ChangeRotation(angle);
            // 图片查看详情页面，点击旋转按钮
            BiLogManager.Instance.OperateLog(UpLogType.LogPicRotate);
            //Operate Log
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.FullScreenZoomImageInfo,OperateType.Result,new System.Collections.Generic.Dictionary<string, object> { { "id", this._viewModel.SelectedAlbumItem.UniqueId }, { "total", AppManager.Instance.Gallery.GetOriginalSource().Count } });
        }

        /// <summary>
        /// change image source
        /// </summary>
        /// <param name="obj"></param>
        private void _viewModel_ChangeImage(string obj, bool isGif)
        {
            // Runs synchronously on the UI thread, since the viewers and named elements may only
            // be touched there.
            this.Dispatcher.Invoke(() =>
            {
                try
                {

                    // A new image restores full opacity unless a video is currently playing,
                    // undoing any dimming left over from an earlier video.
                    if(!isVideoPlaying)
                    {
                        _viewModel_VideoPlayingChange(false);
                    }
                    // Navigation arrows are hidden at either end of the album; the mouse-enter
                    // handlers keep them hidden there.
                    if (_viewModel.IsAtLeft == true)
                    {
                        left.Visibility = Visibility.Hidden;
                    }

                    if (_viewModel.IsAtRight == true)
                    {
                        right.Visibility = Visibility.Hidden;
                    }

                    // A fresh viewer is created for every image, and the other field is cleared,
                    // so the bindings below must be rebuilt against the new instance.
                    if (isGif)
                    {
                        lcdGifImageViewer = new GifImageViewer();
                        lcdGifImageViewer.gifPath = obj;
                        imageContainer.Content = lcdGifImageViewer;
                        lcdImageViewer = null;
                        this.SetGifBinding();
                    }
                    else
                    {
                        lcdImageViewer = new ImageViewer(true);
                        lcdImageViewer.IsVideo = _viewModel.IsVideo;
                        // createImg returns null for an unreadable file, which leaves the viewer
                        // without an image rather than throwing.
                        lcdImageViewer.ImageSource = createImg(obj);
                        imageContainer.Content = lcdImageViewer;
                        lcdGifImageViewer = null;
                        this.SetBinding();
                    }
                    this.loading.Value = 0.001;

                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(ex.Message);
                }
            });
            // 图片查看详情页面，点击放大
            BiLogManager.Instance.OperateLog(UpLogType.LogPicShowDetail);
        }

        /// <summary>
        /// Binds the loading indicator's Canvas position and the shadow grid's width and Canvas
        /// position one-way to the GIF viewer's layout properties, so both follow the image as it
        /// is laid out. SetBinding does the same for the still-image viewer.
        /// </summary>
        private void SetGifBinding()
        {
            Binding binding = new Binding();
            binding.Source = this.lcdGifImageViewer;
            binding.Path = new PropertyPath("ParentDistanceBottom");
            binding.Mode = BindingMode.OneWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            System.Windows.Data.BindingOperations.SetBinding(this.loading, Canvas.LeftProperty, binding);

            binding = new Binding();
            binding.Source = this.lcdGifImageViewer;
            binding.Path = new PropertyPath("ParentHeightDistance");
            binding.Mode = BindingMode.OneWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            System.Windows.Data.BindingOperations.SetBinding(this.loading, Canvas.TopProperty, binding);

            binding = new Binding();
            binding.Source = this.lcdGifImageViewer;
            binding.Path = new PropertyPath("ImageActualWidth");
            binding.Mode = BindingMode.OneWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            System.Windows.Data.BindingOperations.SetBinding(this.gImageShadow, Grid.WidthProperty, binding);

            binding = new Binding();
            binding.Source = this.lcdGifImageViewer;
            binding.Path = new PropertyPath("ImageParentDistance");
            binding.Mode = BindingMode.OneWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            System.Windows.Data.BindingOperations.SetBinding(this.gImageShadow, Canvas.LeftProperty, binding);

            binding = new Binding();
            binding.Source = this.lcdGifImageViewer;
            binding.Path = new PropertyPath("ImageParentHeightDistance");
            binding.Mode = BindingMode.OneWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            System.Windows.Data.BindingOperations.SetBinding(this.gImageShadow, Canvas.TopProperty, binding);
        }

        /// <summary>
        /// Reads the whole file into memory and decodes it at EndInit because of OnLoad caching, so
        /// the file is not held open afterwards; Freeze makes the bitmap read-only and usable from
        /// any thread. Any exception, such as a missing file or an undecodable image, yields null.
        /// </summary>
        public BitmapImage createImg(string path)
        {
            try
            {
                BitmapImage img = new BitmapImage();
                img.CacheOption = BitmapCacheOption.OnLoad;
                img.BeginInit();
                img.StreamSource = new MemoryStream(File.ReadAllBytes(path));
                img.EndInit();
                img.Freeze();
                return img;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same five one-way bindings as SetGifBinding, sourced from the still-image viewer; they
        /// must be reapplied each time a new viewer instance is created.
        /// </summary>
        private void SetBinding()
        {
            Binding binding = new Binding();
            binding.Source = this.lcdImageViewer;
            binding.Path = new PropertyPath("ParentDistanceBottom");
            binding.Mode = BindingMode.OneWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            System.Windows.Data.BindingOperations.SetBinding(this.loading, Canvas.LeftProperty, binding);

            binding = new Binding();
            binding.Source = this.lcdImageViewer;
            binding.Path = new PropertyPath("ParentHeightDistance");
            binding.Mode = BindingMode.OneWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            System.Windows.Data.BindingOperations.SetBinding(this.loading, Canvas.TopProperty, binding);

            binding = new Binding();
            binding.Source = this.lcdImageViewer;
            binding.Path = new PropertyPath("ImageActualWidth");
            binding.Mode = BindingMode.OneWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            System.Windows.Data.BindingOperations.SetBinding(this.gImageShadow, Grid.WidthProperty, binding);

            binding = new Binding();
            binding.Source = this.lcdImageViewer;
            binding.Path = new PropertyPath("ImageParentDistance");
            binding.Mode = BindingMode.OneWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            System.Windows.Data.BindingOperations.SetBinding(this.gImageShadow, Canvas.LeftProperty, binding);

            binding = new Binding();
            binding.Source = this.lcdImageViewer;
            binding.Path = new PropertyPath("ImageParentHeightDistance");
            binding.Mode = BindingMode.OneWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            System.Windows.Data.BindingOperations.SetBinding(this.gImageShadow, Canvas.TopProperty, binding);
        }
        #endregion

        #region 事件

        /// <summary>
        /// The left arrow appears on hover only when the current item is not the first; leaving
        /// always hides it.
        /// </summary>
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            if (_viewModel.IsAtLeft != true)
            {
                left.Visibility = Visibility.Visible;
            }
        }

        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            left.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Same rule for the right arrow: it stays hidden while the current item is the last.
        /// </summary>
        private void Border_MouseEnter_1(object sender, MouseEventArgs e)
        {
            if (_viewModel.IsAtRight != true)
            {
                right.Visibility = Visibility.Visible;
            }
        }

        private void Border_MouseLeave_1(object sender, MouseEventArgs e)
        {
            right.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Double-clicking the image closes the view and hides any visible error toast with it.
        /// </summary>
        private void ImageContainer_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            //运营级日志单击图片重置鼠标状态
            OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.CLOSE_PHOTO_ON_MP_PG, OperateType.Click, OperateSwitchPageEventType.GALLERY_INIT.ToString());

            _viewModel.CloseCommand.Execute(null);
            UrlExceptionToast.Visibility = Visibility.Hidden;

        }

        /// <summary>
        /// Marking the event handled keeps the wheel from reaching outer scroll handlers. A
        /// positive Delta, e.g. +120 when rolling away from the user, moves left; zero or negative,
        /// e.g. -120, moves right. The info popup is closed first so it does not stay on the new
        /// image.
        /// </summary>
        private void Container_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
            promtPopup.IsOpen = false;
            if (e.Delta > 0)
            {
                _viewModel.ToLeftCommand.Execute(null);
                LogHelper.WriteTraceLog(ModuleType.GALLERY, UpLogType.LogPicShowDetail, GetType().Name,
                    "UserControl_MouseWheel:AlbumFull", "Mouse wheel to the left");
                BiLogManager.Instance.OperateLog(UpLogType.LogPicPageAlbumDetailToLeft,
                    new System.Collections.Generic.Dictionary<string, object>
                    {
                        {"UserControl_MouseWheel:AlbumFull", "Mouse wheel to the left"}
                    });
            }
            else
            {
                _viewModel.ToRightCommand.Execute(null);
                LogHelper.WriteTraceLog(ModuleType.GALLERY, UpLogType.LogPicShowDetail, GetType().Name,
                    "UserControl_MouseWheel:AlbumFull", "Mouse wheel to the right");
                BiLogManager.Instance.OperateLog(UpLogType.LogPicPageAlbumDetailToLeft,
                    new System.Collections.Generic.Dictionary<string, object>
                    {
                        {"UserControl_MouseWheel:AlbumFull", "Mouse wheel to the right"}
                    });
            }
        }
        /// <summary>
        /// Expects at least two entries: messages whose first entry is "detail" are ignored here,
        /// and a second entry of "left" moves left while any other value moves right.
        /// </summary>
        public void SwitchPhotoFull(string[] str)
        {
            if (str[0] == "detail")
            {
                return;
            }
            //switch image , the small photoInfo windows may be not close.
            promtPopup.IsOpen = false;
            if (str[1] == "left")
            {
                _viewModel.ToLeftCommand.Execute(null);
            }
            else
            {
                _viewModel.ToRightCommand.Execute(null);
            }
        }
        #region 全局快捷键响应

        /// <summary>
        /// Handling Return and Space here keeps those keys from activating the play button.
        /// </summary>
        private void PlayVideo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Escape closes the view the same way as the close button, including hiding the toast.
        /// </summary>
        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                _viewModel.CloseCommand.Execute(null);
                UrlExceptionToast.Visibility = Visibility.Hidden;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Return and Space are swallowed so they do not trigger the close button.
        /// </summary>
        private void Close_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        #endregion

        #region 图片详情pop界面响应

        /// <summary>
        /// Opening with StaysOpen set keeps the popup from closing on the same press that opened
        /// it; releasing the button or leaving the icon clears StaysOpen, so the next click
        /// elsewhere closes it.
        /// </summary>
        private void Info_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            promtPopup.IsOpen = true;
            promtPopup.StaysOpen = true;
            e.Handled = true;
        }

        private void Info_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            promtPopup.StaysOpen = false;
        }

        private void Info_MouseLeave(object sender, MouseEventArgs e)
        {
            promtPopup.StaysOpen = false;
        }

        #endregion

        /// <summary>
        /// The video control's popup is hidden before closing, if a video control was ever
        /// supplied.
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            if (this.videoPlayControl != null)
            {
                videoPlayControl._viewModel.ShowPopup = false;
            }
            _viewModel.CloseCommand.Execute(null);
            UrlExceptionToast.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Any mouse movement shows the controls and starts the view model's hide timer.
        /// </summary>
        private void Container_MouseMove(object sender, MouseEventArgs e)
        {
            _viewModel.IsVisibility = Visibility.Visible;
            _viewModel._timerOperateHidden.Start();
        }

        /// <summary>
        /// Lets the view model ask whether the info popup is currently open.
        /// </summary>
        private bool _viewModel_PopupIsOpen()
        {
            if (promtPopup.IsOpen)
            {
                return true;
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// VideoMarginConvert
    /// </summary>
    public class VideoMarginConvert : IValueConverter
    {
        /// <summary>
        /// Shared instance created lazily on first access.
        /// </summary>
        private static VideoMarginConvert _instance = null;

        public static VideoMarginConvert Instance
        {
            get { return _instance ?? (_instance = new VideoMarginConvert()); }
        }
        /// <summary>
        /// A true value gives a 40-unit bottom margin and false gives none; null returns UnsetValue
        /// so the binding falls back to its default.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return DependencyProperty.UnsetValue;
            }
            if ((Boolean)value == true)
            {
                return new Thickness(0, 0, 0, 40);
            }
            else
            {
                return new Thickness(0, 0, 0, 0);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// 设置Gif不显示旋转按钮
    /// </summary>
    public class RotateButtonVisible : IValueConverter
    {
        /// <summary>
        /// Shared instance created lazily on first access.
        /// </summary>
        private static RotateButtonVisible _instance = null;

        public static RotateButtonVisible Instance
        {
            get { return _instance ?? (_instance = new RotateButtonVisible()); }
        }
        /// <summary>
        /// Returns false only for a path whose extension is ".gif" in any case, e.g. "a.GIF" gives
        /// false and "a.jpg" true; null also gives true.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return true;
            }
            var extension = System.IO.Path.GetExtension(value.ToString()).ToLower();
            if (extension == ".gif")
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }


}
