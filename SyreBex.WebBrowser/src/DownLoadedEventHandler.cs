using SyreBex.Common.EventParameter;

namespace SyreBex.WebBrowser
{
    /// <summary>
    /// 下载完成的事件代理
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void DownLoadedEventHandler(object sender, DownLoadedArgs e);
}
