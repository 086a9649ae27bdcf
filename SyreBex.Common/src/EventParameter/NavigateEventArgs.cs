/*
 * Carries the details of embedded web page events: a completed navigation, a navigation error, a
 * new-window request, load status, address filtering, and files dragged onto the page. The error
 * and drag classes derive from RoutedEventArgs and must be built with the routed event and its
 * source. The other classes are plain EventArgs, created empty and filled through public setters.
 */
using System;
using System.Windows;

namespace SyreBex.Common.EventParameter
{
    /// <summary>
    /// 页面导航完成
    /// </summary>
    public class NavigateEventArgs : EventArgs
    {
        public string Url { get; set; }

        public string Html { get; set; }

        /// <summary>
        /// Stays at 0 unless the raiser sets it.
        /// </summary>
        public int StatusCode { get; set; }
    }

    /// <summary>
    /// 页面导航出错
    /// </summary>
    public class NavigateErrorEventArgs : RoutedEventArgs
    {
        public NavigateErrorEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        public int ErrorCode { get; set; }

        public string ErrorText { get; set; }

        public string FailedUrl { get; set; }
    }

    /// <summary>
    /// 页面要求打开新窗口
    /// </summary>
    public class NavigateToWindowEventArgs : EventArgs
    {
        public string Url { get; set; }
    }

    /// <summary>
    /// 页面加载状态
    /// </summary>
    public class WebStatusEventArgs : EventArgs
    {
        public string Url { get; set; }
    }

    /// <summary>
    /// 页面地址过滤
    /// </summary>
    public class WebFilterEventArgs : EventArgs
    {
        public string Url { get; set; }
    }

    /// <summary>
    /// 拖入网页的文件
    /// </summary>
    public class WebDrapOverEventArgs : RoutedEventArgs
    {
        public WebDrapOverEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        /// <summary>
        /// Null until the raiser sets it; it does not start as an empty sequence.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> FileNames { get; set; }
    }
}
