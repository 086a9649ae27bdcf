using SyreBex.Common.EventParameter;

namespace SyreBex.WebBrowser
{
    /// <summary>
    /// 接受网页跳转时报错的事件代理
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void ErrorEventHandler(object sender, NavigateErrorEventArgs e);
}
