using SyreBex.Common.EventParameter;

namespace SyreBex.WebBrowser
{
    /// <summary>
    /// 检测到相关文件已经下载的回调
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void DownloadingEventhandler(object sender, DownloadingArgs e);
}
