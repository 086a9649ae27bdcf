/*
 * Everything drawn comes from the size, count and picture fixed in the constructor, plus the
 * cursor position read at render time. The card therefore moves only when the caller invalidates
 * the adorner.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace SyreBex.Gallery.Common
{
    /// <summary>
    /// 拖拽预览：跟随鼠标的 width × height 方块，显示预览图（外部文件拖入时为第一个文件的缩略图）
    /// 和拖拽的项数。拖拽期间鼠标被系统拖放占用，位置取屏幕光标位置，调用方每次 DragOver 后 Update 重绘
    /// </summary>
    public class DragDropAdorner : Adorner
    {
        private readonly double _width;
        private readonly double _height;
        private readonly int _count;
        private readonly ImageSource _preview;

        public DragDropAdorner(UIElement adornedElement, double width, double height, int count, Image preview = null)
            : base(adornedElement)
        {
            _width = width;
            _height = height;
            _count = count;
            _preview = preview?.Source;
            // The adorner is not hit-testable, so the drop target underneath keeps receiving the
            // drag events instead of the card.
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Point cursor;
            // If the cursor position cannot be read, nothing is drawn on this pass.
            if (!GetCursorPos(out NativePoint screenPoint))
            {
                return;
            }

            try
            {
                cursor = AdornedElement.PointFromScreen(new Point(screenPoint.X, screenPoint.Y));
            }
            catch (InvalidOperationException)
            {
                // The element is no longer connected to a window.
                return;
            }

            // The card sits 8 px right of and below the pointer, so it does not cover the
            // pointer's tip.
            Rect box = new Rect(cursor.X + 8, cursor.Y + 8, _width, _height);
            // The 0.8 opacity covers only the card and the picture; the badge is drawn after Pop
            // at full opacity.
            drawingContext.PushOpacity(0.8);
            drawingContext.DrawRoundedRectangle(Brushes.White, new Pen(Brushes.LightGray, 1), box, 4, 4);
            if (_preview != null)
            {
                Rect image = box;
                // Shrinking by 2 px on each side keeps the picture inside the 1 px border.
                image.Inflate(-2, -2);
                drawingContext.DrawImage(_preview, image);
            }

            drawingContext.Pop();

            FormattedText text = new FormattedText(_count.ToString(CultureInfo.CurrentCulture), CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface("Segoe UI"), 12, Brushes.White, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            // The badge is at least 20 px wide and grows with the number: text 25 px wide gives a
            // 35 px circle.
            double diameter = Math.Max(20, text.Width + 10);
            // The circle is centred so it touches the card's top and right edges.
            Point center = new Point(box.Right - diameter / 2, box.Top + diameter / 2);
            drawingContext.DrawEllipse(Brushes.DodgerBlue, null, center, diameter / 2, diameter / 2);
            drawingContext.DrawText(text, new Point(center.X - text.Width / 2, center.Y - text.Height / 2));
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct NativePoint
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetCursorPos(out NativePoint point);
    }
}
