using SyreBex.Common.EventParameter;

namespace SyreBex.WebBrowser
{
    /// <summary>
    /// 下载失败的事件代理
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void DownloadErrorEventHandler(object sender, DownloadErrorArgs e);
}
