using CefSharp;

namespace SyreBex.WebBrowser.Handlers
{
    /// <summary>
    /// Request handling of the WeChat/Weibo/QQ sign-in window: its resource handler only watches
    /// for the transit URL carrying the sign-in code.
    /// </summary>
    public class ThirdPartRequestHandler : BaseRequestHandler
    {
        protected override IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            return new ThirdPartResourceHandle(OnGetAuthCode);
        }
    }
}
