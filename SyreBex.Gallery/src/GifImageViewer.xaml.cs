/*
 * Shows an animated GIF scaled to fit its container with the image's aspect ratio kept, and
 * publishes offsets derived from the displayed image size as dependency properties. On Loaded it
 * reads gifPath, records width divided by height in sizeRatio, starts the animation and computes
 * the offsets. Each size change of the border refits the image and recomputes the offsets through
 * RefreshDistance. Mouse wheel over the grid becomes a "SwitchPhoto" message asking for the
 * previous or next photo.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System;
using SyreBex.Controls;
using SyreBex.Global;
using SyreBex.Utils.Helpers;
using SyreBex.Common.Mvvm;
using XamlAnimatedGif;

namespace SyreBex.Gallery
{
    /// <summary>
    /// GifImageViewer.xaml 的交互逻辑
    /// </summary>
    public partial class GifImageViewer
    {
        /// <summary>
        /// Read only in GifImage_Loaded, so it has to be set before the control loads.
        /// </summary>
        public string gifPath;
        /// <summary>
        /// Stays 1 until the GIF loads, so any fitting done earlier treats the image as square.
        /// </summary>
        private double sizeRatio = 1;
        public GifImageViewer()
        {
            InitializeComponent();
  
        }

        private void GifImage_Loaded(object sender, RoutedEventArgs e)
        {
            ImageSourceConverter gifimage = new ImageSourceConverter();
            ImageSource source = (ImageSource)gifimage.ConvertFrom(gifPath);
            // For example, a 400×200 GIF gives sizeRatio 2.
            sizeRatio = source.Width/source.Height;
            ImageBehavior.SetAnimatedSource(gifImage, source);
            
            RefreshDistance();
            // PreviewMouseWheel tunnels down from the grid, so this handler sees the wheel before
            // any child element can scroll with it.
            gridControl.PreviewMouseWheel += OnScrollHostMouseWheel;
        }

        /// <summary>
        /// This and the following five properties are written only by RefreshDistance and stay 0
        /// until it first runs.
        /// </summary>
        public static readonly DependencyProperty ParentDistanceProperty =
           DependencyProperty.Register("ParentDistance", typeof(double), typeof(GifImageViewer)
           ,
           new PropertyMetadata(0.0));

        public static readonly DependencyProperty ParentDistanceBottomProperty =
           DependencyProperty.Register("ParentDistanceBottom", typeof(double), typeof(GifImageViewer)
           ,
           new PropertyMetadata(0.0));

        public static readonly DependencyProperty ParentHeightDistanceProperty =
           DependencyProperty.Register("ParentHeightDistance", typeof(double), typeof(GifImageViewer)
           ,
           new PropertyMetadata(0.0));
        public static readonly DependencyProperty ImageActualWidthProperty =
           DependencyProperty.Register("ImageActualWidth", typeof(double), typeof(GifImageViewer)
           ,
           new PropertyMetadata(0.0));


        public static readonly DependencyProperty ImageParentDistanceProperty =
          DependencyProperty.Register("ImageParentDistance", typeof(double), typeof(GifImageViewer)
          ,
          new PropertyMetadata(0.0));

        public static readonly DependencyProperty ImageParentHeightDistanceProperty =
          DependencyProperty.Register("ImageParentHeightDistance", typeof(double), typeof(GifImageViewer)
          ,
          new PropertyMetadata(0.0));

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
        /// Fits the image inside the new size: a relatively wider area fills the height, otherwise
        /// the width. With sizeRatio 2, 800×300 gives 2.67 &gt; 2, so height 300 and width 600;
        /// 400×300 gives 1.33, so width 400 and height 200. Resizing waits until the image has a
        /// nonzero actual size, but the offsets are refreshed on every call.
        /// </summary>
        private void GifBorder_SizeChanged(object sender, SizeChangedEventArgs e)
        {
  
                if (e.NewSize.Height > 0)
                {
                    if (e.NewSize.Width > 0)
                    {
                        if (gifImage.ActualWidth > 0 && gifImage.ActualHeight > 0)
                        {
                            //高度不够
                            if ((e.NewSize.Width/e.NewSize.Height) >sizeRatio)
                            {
                                gifImage.Height = e.NewSize.Height;
                                gifImage.Width = e.NewSize.Height*sizeRatio;
            
                            }
                            else
                            {
                                gifImage.Width = e.NewSize.Width;
                                gifImage.Height = e.NewSize.Width/sizeRatio;
                            }
                        }
                    }
                }
            RefreshDistance();
        }

        protected virtual void OnScrollHostMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            try
            {
                // Marking the event handled stops the wheel from scrolling any host, even when
                // Ctrl is held and no message is sent.
                e.Handled = true;
                if (!ShareData.isPressCtrl)
                {
                    // Wheel up (positive Delta) asks for "left" and wheel down for "right"; the
                    // first element is "full" while the album full-screen view is visible,
                    // otherwise "detail".
                    string[] parameter = new string[2];
                    if (ShareData.isAlbumFullScreenVisibility)
                    {
                        if (e.Delta > 0)
                        {
                            parameter[0] = "full";
                            parameter[1] = "left";
                        }
                        else
                        {
                            parameter[0] = "full";
                            parameter[1] = "right";
                        }
                    }
                    else
                    {
                        if (e.Delta > 0)
                        {
                            parameter[0] = "detail";
                            parameter[1] = "left";

                        }
                        else
                        {
                            parameter[0] = "detail";
                            parameter[1] = "right";
                        }
                    }
                    // Listeners registered under "SwitchPhoto" receive the two-element array of
                    // mode and direction.
                    Messenger.Instance().Notify("SwitchPhoto", parameter);
                }

            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so a failing switch leaves the wheel event
                // handled and otherwise silent.
                LogHelper.WriteErrorLog("OnScrollHostMouseWheel:gifimage" + ex.Message);
            }
        }

        /// <summary>
        /// Computes offsets around the image as displayed centred in gridControl, for elements
        /// placed relative to the image's edges.
        /// </summary>
        public void RefreshDistance()
        {
            //图片大小
            double width = gifImage.Width;
            // Width and Height stay NaN until GifBorder_SizeChanged sets them, and NaN fails the >
            // 0 test, so the fitted size is then worked out from the grid with the same rule.
            double height = gifImage.Height;

            if (!(width>0&&height>0))
            {
                if ((gridControl.ActualWidth/gridControl.ActualHeight)>sizeRatio)
                {
                    height = gridControl.ActualHeight;
                    width = gridControl.ActualHeight*sizeRatio;
                }
                else
                {
                    width = gridControl.ActualWidth;
                    height = gridControl.ActualWidth/sizeRatio;
                }
            }

            // ImageParentDistance is the gap on each side of the centred image, ParentDistance
            // sits 10 inside its left edge, and ParentDistanceBottom sits 30 inside its right
            // edge. Grid 1000 wide and image 600 give 200, 210 and 770; an image as wide as the
            // grid uses the grid edges instead.
            if (width < gridControl.ActualWidth)
            {
                ImageParentDistance = (gridControl.ActualWidth - width) / 2;
                ParentDistance = (gridControl.ActualWidth - width) / 2 + 10;
                ParentDistanceBottom = (gridControl.ActualWidth + width) / 2 - 30;
            }
            else
            {
                ImageParentDistance = 0;
                ParentDistance = 10;
                ParentDistanceBottom = gridControl.ActualWidth - 30;
            }
            // (grid height + image height) / 2 is the bottom edge of a vertically centred image;
            // the two values sit 64 and 30 above it. Grid 700 high and image 300 give 436 and 470.
            if (height < gridControl.ActualHeight)
            {
                ImageParentHeightDistance = (gridControl.ActualHeight + height) / 2 - 64;
                ParentHeightDistance = (gridControl.ActualHeight + height) / 2 - 30;
            }
            else
            {
                ImageParentHeightDistance = gridControl.ActualHeight - 64;
                ParentHeightDistance = gridControl.ActualHeight - 30;
            }
            // The reported width is capped at the grid width, since a wider image is clipped to
            // it.
            ImageActualWidth = width >= gridControl.ActualWidth ? gridControl.ActualWidth : width;
        }
    }
}
