/*
 * A scroll viewer holding one TextBlock. Content property changes and mouse enter/leave decide
 * which text is shown. A 30 ms dispatcher timer, started on enter, moves the horizontal offset
 * linearly from 0 to the end over MarqueeDuration, measured from the enter time in _start.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace SyreBex.Controls
{
    /// <summary>
    /// 单行文字：平时显示 NormalContent；鼠标移入时显示 ExpandContent，放不下时在 MarqueeDuration 内滚动到末尾，移出后复原
    /// </summary>
    public class MarqueeTextBlock : ScrollViewer
    {
        private readonly TextBlock _text = new TextBlock();

        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(30) };

        private DateTime _start;

        public MarqueeTextBlock()
        {
            // Hidden rather than Disabled: a hidden bar still lets the text be wider than the
            // view, so ScrollableWidth can be non-zero and the offset can move. The vertical bar
            // is disabled so the text is held to the viewport height.
            HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            Focusable = false;
            Content = _text;
            _timer.Tick += Timer_Tick;
        }

        #region 依赖属性

        public static readonly DependencyProperty NormalContentProperty =
            DependencyProperty.Register("NormalContent", typeof(string), typeof(MarqueeTextBlock), new PropertyMetadata(null, OnContentChanged));

        /// <summary>
        /// 平时显示的文字
        /// </summary>
        public string NormalContent
        {
            get { return (string)GetValue(NormalContentProperty); }
            set { SetValue(NormalContentProperty, value); }
        }

        public static readonly DependencyProperty ExpandContentProperty =
            DependencyProperty.Register("ExpandContent", typeof(string), typeof(MarqueeTextBlock), new PropertyMetadata(null, OnContentChanged));

        /// <summary>
        /// 鼠标移入时显示的文字
        /// </summary>
        public string ExpandContent
        {
            get { return (string)GetValue(ExpandContentProperty); }
            set { SetValue(ExpandContentProperty, value); }
        }

        public static readonly DependencyProperty MarqueeDurationProperty =
            DependencyProperty.Register("MarqueeDuration", typeof(Duration), typeof(MarqueeTextBlock), new PropertyMetadata(new Duration(TimeSpan.FromSeconds(1))));

        /// <summary>
        /// 滚动到末尾所用的时间
        /// </summary>
        public Duration MarqueeDuration
        {
            get { return (Duration)GetValue(MarqueeDurationProperty); }
            set { SetValue(MarqueeDurationProperty, value); }
        }

        #endregion

        private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MarqueeTextBlock control = (MarqueeTextBlock)d;
            // If the text changes while the pointer is over the control, the new expanded text
            // shows at once; otherwise the new normal text shows.
            control._text.Text = control.IsMouseOver ? control.ExpandContent : control.NormalContent;
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            _text.Text = ExpandContent;
            // Timing restarts on every enter, so each hover scrolls from the beginning again.
            _start = DateTime.Now;
            _timer.Start();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // The timer is stopped before the text is restored, so no late tick scrolls the normal
            // text.
            _timer.Stop();
            _text.Text = NormalContent;
            ScrollToHorizontalOffset(0);
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // A Duration without a TimeSpan (Automatic or Forever) gives total 0 and progress 1,
            // which jumps to the end on the first tick.
            double total = MarqueeDuration.HasTimeSpan ? MarqueeDuration.TimeSpan.TotalMilliseconds : 0;
            // Example: with a 1 s duration, 500 ms after entering the progress is 0.5 and the
            // offset is half of ScrollableWidth. Text that fits has ScrollableWidth 0 and never
            // moves.
            double progress = total > 0 ? Math.Min(1, (DateTime.Now - _start).TotalMilliseconds / total) : 1;
            ScrollToHorizontalOffset(ScrollableWidth * progress);
            if (progress >= 1)
            {
                _timer.Stop();
            }
        }
    }
}
