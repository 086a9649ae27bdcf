using SyreBex.Common.EventParameter;

namespace SyreBex.WebBrowser
{
    /// <summary>
    /// 网页状态相关事件代理
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void WebLoadedEventHandler(object sender, WebStatusEventArgs e);
}
