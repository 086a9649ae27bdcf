/*
 * Keeps the image inside a scrolling host, in an area sized to the viewport times the zoom factor,
 * and applies rotation in 90-degree steps as a layout transform. After every change of picture,
 * zoom, rotation or host size, it recomputes the fitted image size. From that size it publishes
 * six dependency properties with horizontal and vertical offsets for the overlays around the
 * visible picture. Video frames ignore the zoom. The mouse wheel never scrolls the host; it is
 * turned into a photo-switch message instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Utils.Helpers;

namespace SyreBex.Gallery
{
    /// <summary>
    /// ImageViewer.xaml 的交互逻辑：预览和全屏中的静态图片（GifImageViewer 的静态图版本）。
    /// 图片按比例适应显示区域，可缩放、旋转，并算出遮罩、进度条等覆盖元素的位置
    /// </summary>
    public partial class ImageViewer : UserControl
    {
        public static readonly DependencyProperty ParentDistanceProperty =
           DependencyProperty.Register("ParentDistance", typeof(double), typeof(ImageViewer), new PropertyMetadata(0.0));

        public static readonly DependencyProperty ParentDistanceBottomProperty =
           DependencyProperty.Register("ParentDistanceBottom", typeof(double), typeof(ImageViewer), new PropertyMetadata(0.0));

        public static readonly DependencyProperty ParentHeightDistanceProperty =
           DependencyProperty.Register("ParentHeightDistance", typeof(double), typeof(ImageViewer), new PropertyMetadata(0.0));

        public static readonly DependencyProperty ImageActualWidthProperty =
           DependencyProperty.Register("ImageActualWidth", typeof(double), typeof(ImageViewer), new PropertyMetadata(0.0));

        public static readonly DependencyProperty ImageParentDistanceProperty =
          DependencyProperty.Register("ImageParentDistance", typeof(double), typeof(ImageViewer), new PropertyMetadata(0.0));

        public static readonly DependencyProperty ImageParentHeightDistanceProperty =
          DependencyProperty.Register("ImageParentHeightDistance", typeof(double), typeof(ImageViewer), new PropertyMetadata(0.0));

        /// <summary>
        /// 全屏中的查看器（滚轮切换图片的消息发往全屏，否则发往预览）
        /// </summary>
        private readonly bool _isFullScreen;

        private readonly RotateTransform _rotate = new RotateTransform();

        private double _scale = 1;

        /// <summary>
        /// 旋转角度（动画的终值）
        /// </summary>
        private double _angle;

        public ImageViewer(bool isFullScreen)
        {
            InitializeComponent();
            _isFullScreen = isFullScreen;
            // A layout transform, unlike a render transform, makes layout see the rotated bounds,
            // so a 90-degree turn swaps the space the image takes.
            image.LayoutTransform = _rotate;
        }

        public double ImageActualWidth
        {
            get { return (double)GetValue(ImageActualWidthProperty); }
            set { SetValue(ImageActualWidthProperty, value); }
        }

        public double ImageParentHeightDistance
        {
            get { return (double)GetValue(ImageParentHeightDistanceProperty); }
            set { SetValue(ImageParentHeightDistanceProperty, value); }
        }

        public double ImageParentDistance
        {
            get { return (double)GetValue(ImageParentDistanceProperty); }
            set { SetValue(ImageParentDistanceProperty, value); }
        }

        public double ParentHeightDistance
        {
            get { return (double)GetValue(ParentHeightDistanceProperty); }
            set { SetValue(ParentHeightDistanceProperty, value); }
        }

        public double ParentDistanceBottom
        {
            get { return (double)GetValue(ParentDistanceBottomProperty); }
            set { SetValue(ParentDistanceBottomProperty, value); }
        }

        public double ParentDistance
        {
            get { return (double)GetValue(ParentDistanceProperty); }
            set { SetValue(ParentDistanceProperty, value); }
        }

        /// <summary>
        /// 显示的图片
        /// </summary>
        public ImageSource ImageSource
        {
            get { return image.Source; }
            set
            {
                image.Source = value;
                UpdateImageArea();
            }
        }

        /// <summary>
        /// 显示的是视频的画面：不缩放，播放窗口按图片的位置和大小覆盖在其上
        /// </summary>
        public bool IsVideo { get; set; }

        /// <summary>
        /// 缩放倍数，1 为适应显示区域
        /// </summary>
        public double Scale
        {
            get { return _scale; }
            set
            {
                // Values below 1 are raised to 1, so the picture can be zoomed in but never shrunk
                // below its fitted size.
                _scale = Math.Max(1, value);
                UpdateImageArea();
            }
        }

        /// <summary>
        /// 旋转到 rotation；animate 为 true 时转动 0.2 秒
        /// </summary>
        public void ChangeRotation(Rotation rotation, bool animate = true)
        {
            // Rotation values 0 to 3 map to 0, 90, 180 and 270 degrees.
            _angle = (int)rotation * 90;
            // Passing null removes any running animation, so without animation the base value set
            // next is shown at once.
            _rotate.BeginAnimation(RotateTransform.AngleProperty, animate ? new DoubleAnimation(_angle, TimeSpan.FromSeconds(0.2)) : null);
            _rotate.Angle = _angle;
            // Distances use the target angle, so the overlays jump to their final layout while the
            // turn is still animating.
            RefreshDistance();
        }

        /// <summary>
        /// 按显示区域、缩放和旋转算出图片的显示大小，更新覆盖元素的位置。
        /// 距离的算法与 GifImageViewer 相同
        /// </summary>
        public void RefreshDistance()
        {
            double areaWidth = scrollHost.ActualWidth;
            double areaHeight = scrollHost.ActualHeight;
            double width = 0;
            double height = 0;
            BitmapSource source = image.Source as BitmapSource;
            // With no bitmap, or a zero-sized one, width and height stay 0 and the overlays are
            // placed for an empty image.
            if (source != null && source.Width > 0 && source.Height > 0)
            {
                // At 90 and 270 degrees the picture's width and height swap.
                bool turned = ((int)(_angle / 90) % 2) != 0;
                double sourceWidth = turned ? source.Height : source.Width;
                double sourceHeight = turned ? source.Width : source.Height;
                // The smaller of the two ratios fits the whole picture; an 800×600 area at scale 1
                // with a 1600×800 picture gives min(0.5, 0.75) = 0.5, so 800×400.
                double fit = Math.Min(areaWidth * CurrentScale / sourceWidth, areaHeight * CurrentScale / sourceHeight);
                width = sourceWidth * fit;
                height = sourceHeight * fit;
            }

            // In the example, 800 is not below 800, so the horizontal values use the area edges:
            // 0, 10 and 770.
            if (width < areaWidth)
            {
                ImageParentDistance = (areaWidth - width) / 2;
                ParentDistance = (areaWidth - width) / 2 + 10;
                ParentDistanceBottom = (areaWidth + width) / 2 - 30;
            }
            else
            {
                ImageParentDistance = 0;
                ParentDistance = 10;
                ParentDistanceBottom = areaWidth - 30;
            }

            // In the example, height 400 is below 600, which gives (600 + 400) / 2 − 64 = 436 and
            // (600 + 400) / 2 − 30 = 470, both measured down from the top of the area.
            if (height < areaHeight)
            {
                ImageParentHeightDistance = (areaHeight + height) / 2 - 64;
                ParentHeightDistance = (areaHeight + height) / 2 - 30;
            }
            else
            {
                ImageParentHeightDistance = areaHeight - 64;
                ParentHeightDistance = areaHeight - 30;
            }

            // The width is capped at the area width because a zoomed picture overflows the
            // viewport.
            ImageActualWidth = width >= areaWidth ? areaWidth : width;
        }

        private double CurrentScale
        {
            // Every size calculation goes through CurrentScale, so a video ignores any Scale that
            // was set.
            get { return IsVideo ? 1 : _scale; }
        }

        /// <summary>
        /// 图片所在区域为显示区域乘以缩放倍数，放大后可在 scrollHost 中滚动
        /// </summary>
        private void UpdateImageArea()
        {
            // ActualWidth is 0 before the first layout, so the area only gets its real size once
            // SizeChanged fires.
            imageArea.Width = scrollHost.ActualWidth * CurrentScale;
            imageArea.Height = scrollHost.ActualHeight * CurrentScale;
            RefreshDistance();
        }

        private void ScrollHost_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateImageArea();
        }

        /// <summary>
        /// scrollHost 会吃掉滚轮，所以滚轮在这里转成切换图片的消息，与 GifImageViewer 相同；
        /// 按住 Ctrl 时不切换
        /// </summary>
        private void ScrollHost_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                // Handled is set even while Ctrl is held, so the wheel never scrolls the host.
                e.Handled = true;
                if (!ShareData.isPressCtrl)
                {
                    // The payload names the receiver, "full" or "detail", and then the direction:
                    // wheel up gives "left" and wheel down gives "right".
                    Messenger.Instance().Notify("SwitchPhoto", new[] { _isFullScreen ? "full" : "detail", e.Delta > 0 ? "left" : "right" });
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("OnScrollHostMouseWheel:image" + ex.Message);
            }
        }
    }
}
