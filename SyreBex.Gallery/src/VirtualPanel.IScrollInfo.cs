/*
 * Provides vertical-only scrolling for the wrap panel by moving a shared TranslateTransform rather
 * than repositioning children. Each offset setter clamps the requested value to the range from
 * zero to extent minus viewport, stores it, and asks the ScrollOwner to refresh. It then shifts
 * the transform by the negated offset and requests a new measure so the visible containers are
 * regenerated. The line, page, wheel and bring-into-view entry points all funnel into
 * SetVerticalOffset. The extent and viewport it clamps against are refreshed by the measure and
 * arrange passes in the other part of the class.
 */
using SyreBex.Global;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace SyreBex.Gallery
{
    public partial class VirtualizingWrapPanel : IScrollInfo
    {
        #region variables

        #region private

        /// <summary>
        /// Set during measure when containers were added, inserted or removed; arrange reads it to
        /// decide whether to restart the thumbnail display timer.
        /// </summary>
        private bool isScreenItemChange;

        /// <summary>
        /// Set by OnRenderSizeChanged and cleared at the end of each arrange pass, after that pass
        /// has had the chance to restart the display timer.
        /// </summary>
        private bool isSizeChanged;

        /// <summary>
        /// Total scrollable size, recomputed by UpdateScrollInfo on every measure and arrange; both
        /// offset setters clamp against it.
        /// </summary>
        private Size extent = new Size(0, 0);

        private Size viewPort = new Size(0, 0);

        private Point offset;

        /// <summary>
        /// Installed as the panel's RenderTransform in the constructor; the offset setters write
        /// the negated offsets into it, so children keep their unscrolled layout positions while
        /// the whole panel slides.
        /// </summary>
        private readonly TranslateTransform trans = new TranslateTransform();

        #endregion

        #region public

        public bool CanVerticallyScroll { get; set; }

        public bool CanHorizontallyScroll { get; set; }

        public double ExtentWidth
        {
            get
            {
                return extent.Width;
            }
        }

        public double ExtentHeight
        {
            get
            {
                return extent.Height;
            }
        }

        public double ViewportWidth
        {
            get
            {
                return viewPort.Width;
            }
        }

        public double ViewportHeight
        {
            get
            {
                return viewPort.Height;
            }
        }

        public double HorizontalOffset
        {
            get
            {
                return offset.X;
            }
        }

        public double VerticalOffset
        {
            get
            {
                return offset.Y;
            }
        }

        public ScrollViewer ScrollOwner { get; set; }
        #endregion
        #endregion

        /// <summary>
        /// Moves by the ScrollOffset dependency property (default 10 units) rather than by a row
        /// height.
        /// </summary>
        public void LineDown()
        {
            SetVerticalOffset(VerticalOffset + ScrollOffset);
        }

        public void LineLeft()
        {
        }

        public void LineRight()
        {
        }

        public void LineUp()
        {
            SetVerticalOffset(VerticalOffset - ScrollOffset);
        }

        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            return new Rect();
        }

        /// <summary>
        /// After scrolling, passes the new extent height and clamped offset to the gallery control
        /// and then signals the wheel move to it.
        /// </summary>
        public void MouseWheelDown()
        {
            SetVerticalOffset(VerticalOffset + ScrollOffset);
            AppManager.Instance.Gallery.RefreshExtendHeight(extent.Height, offset.Y, 0, false);
            AppManager.Instance.Gallery.MouseWheelMove();
        }

        public void MouseWheelLeft()
        {
        }

        public void MouseWheelRight()
        {
        }

        public void MouseWheelUp()
        {
            SetVerticalOffset(VerticalOffset - ScrollOffset);
            AppManager.Instance.Gallery.RefreshExtendHeight(extent.Height, offset.Y, 0, false);
            AppManager.Instance.Gallery.MouseWheelMove();
        }

        /// <summary>
        /// Pages by one viewport height; the clamping in SetVerticalOffset keeps the last page
        /// flush with the bottom.
        /// </summary>
        public void PageDown()
        {
            SetVerticalOffset(VerticalOffset + viewPort.Height);
        }

        public void PageLeft()
        {
        }

        public void PageRight()
        {
        }

        public void PageUp()
        {
            SetVerticalOffset(VerticalOffset - viewPort.Height);
        }

        /// <summary>
        /// Clamping example: extent width 800 and viewport 600 turn a request of 300 into 200. Any
        /// request becomes 0 when the viewport is at least as wide as the extent.
        /// </summary>
        public void SetHorizontalOffset(double offset)
        {
            if (offset < 0 || viewPort.Width >= extent.Width)
            {
                offset = 0;
            }
            else
            {
                if (offset + viewPort.Width >= extent.Width)
                {
                    offset = extent.Width - viewPort.Width;
                }
            }

            this.offset.X = offset;

            ScrollOwner?.InvalidateScrollInfo();

            trans.X = -offset;

            //the press down position is the same with panel trans info, so panel will not arrage children, need to update control   
            InvalidateMeasure();
        }

        /// <summary>
        /// Example with extent 1000 and viewport 400: -5 gives 0, 700 gives 600, and 300 stays 300.
        /// Setting IsMouseWheel makes the next arrange restart the display timer that loads
        /// thumbnails for the visible items.
        /// </summary>
        public void SetVerticalOffset(double offset)
        {
            if (offset < 0 || viewPort.Height >= extent.Height)
            {
                offset = 0;
            }
            else
            {
                if (offset + viewPort.Height >= extent.Height)
                {
                    offset = extent.Height - viewPort.Height;
                }
            }

            IsMouseWheel = true;
            this.offset.Y = offset;

            ScrollOwner?.InvalidateScrollInfo();

            trans.Y = -offset;

            //the press down position is the same with panel trans info, so panel will not arrage children, need to update control   
            InvalidateMeasure();
        }

        /// <summary>
        /// Scrolls so that the entry with this index is at the top, using the date-group layout
        /// calculation; the column it reports is not needed here.
        /// </summary>
        public void BringToViewByIndex(int index)
        {
            int columnIndex = 0;
            double offsetY = GetYPositionByIndex(index, out columnIndex);
            SetVerticalOffset(offsetY);
        }
    }
}
