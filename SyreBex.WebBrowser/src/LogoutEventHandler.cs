using System.Windows;

namespace SyreBex.WebBrowser
{
    /// <summary>
    /// 接受网页退出时返回的结果代理
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void LogoutEventHandler(object sender, RoutedEventArgs e);
}
