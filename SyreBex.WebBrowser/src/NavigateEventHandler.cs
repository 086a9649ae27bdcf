using SyreBex.Common.EventParameter;

namespace SyreBex.WebBrowser
{
    /// <summary>
    /// 网页开始导航事件的响应代理
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e">Comment The arg of event.</param>
    public delegate void NavigateEventHandler(object sender, NavigateEventArgs e);
}
