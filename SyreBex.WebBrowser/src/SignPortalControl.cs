/*
 * WPF-hosted browser that renders HTML handed in by callers. It disposes itself when the base
 * invokes Callback.
 */
using System.Windows;
using SyreBex.WebBrowser.Handlers;
using CefSharp;

namespace SyreBex.WebBrowser
{
    public class SignPortalControl : WPFWebBrowser
    {
        public SignPortalControl()
        {
        }

        protected override void Callback()
        {
            Dispose();
        }

        public void LoadHtml(string html)
        {
            // HTML is ignored until the browser control exists and is initialized.
            if (_webBrowserChrome != null && _webBrowserChrome.IsInitialized)
            {
                _webBrowserChrome.LoadHtml(html, false);
            }
        }
    }
}
