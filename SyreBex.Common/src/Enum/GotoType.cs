/*
 * Chooses how a clicked notice opens: browser is 0, webview is 1.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 公告点击后的跳转方式：外部浏览器打开，或客户端内的详情窗口
    /// </summary>
    public enum GotoType
    {
        browser,
        webview
    }
}
