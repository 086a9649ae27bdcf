using SyreBex.Global;
using SyreBex.Utils.Helpers;
using SyreBex.WebBrowser.Base;
using CefSharp;
using CefSharp.Handler;
using System;

namespace SyreBex.WebBrowser.Handlers
{
    /// <summary>
    /// Request handling shared by the browser controls. Every resource request goes through a
    /// CefSharpSchemeHandler, whose findings (sign-in code, log-in and log-out, pages for another
    /// window, the auto-login toggle) come out as the events below, raised on the browser's thread.
    /// </summary>
    public class BaseRequestHandler : RequestHandler
    {
        public event Action<string> ShowInOtherTab;
        public event Action<bool> IsAutoLogin;
        public event Action Logout;
        public event Action BeginLogin;
        /// <summary>
        /// The whole transit URL that carries the sign-in code.
        /// </summary>
        public event Action<string> GetAuthCode;

        /// <summary>
        /// A main-frame navigation has been issued: the sign-in page check of WinformWebBrowser
        /// waits for this flag.
        /// </summary>
        protected override bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect)
        {
            if (frame.IsMainFrame)
            {
                ShareData.OnBeforeBrowseFlag = true;
            }
            return false;
        }

        protected override IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling)
        {
            return new CefSharpSchemeHandler(url => ShowInOtherTab?.Invoke(url), isAuto => IsAutoLogin?.Invoke(isAuto), null,
                () => Logout?.Invoke(), () => BeginLogin?.Invoke(), OnGetAuthCode);
        }

        protected void OnGetAuthCode(string url)
        {
            GetAuthCode?.Invoke(url);
        }

        /// <summary>
        /// The code query value of the sign-in transit URL, unescaped; null when it has none.
        /// </summary>
        public static string GetAuthCodeFromUrl(string url)
        {
            Uri uri;
            if (string.IsNullOrEmpty(url) || !Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return null;
            }
            string code = NetHelper.GetQueryString(uri.Query)["code"];
            return string.IsNullOrEmpty(code) ? null : Uri.UnescapeDataString(code);
        }
    }
}
