/*
 * Login page browser. AutoLogin navigates through the base's LoginWithAt to the /pcLogin path,
 * window code gets refresh and focus, and WebBrowserInitialized reports once after the Chromium
 * control has created its browser.
 */
using System;
using CefSharp;
using CefSharp.WinForms;
using SyreBex.Utils.Helpers;
using SyreBex.Interface;
using System.Windows;

namespace SyreBex.WebBrowser
{
    public class LoginControl : WinformWebBrowser, IAutoLogin, IWindowOperation
    {
        public LoginControl()
        {
        }

        public void AutoLogin()
        {
            LoginWithAt("/pcLogin");
        }

        public void RefreshPage(string url)
        {
            base.Refresh(url);
        }

        public void SetFocus()
        {
            _webBrowserChrome.Focus();
        }

        /// <summary>
        /// Hides the base event. The handler below detaches itself before raising it, so each
        /// hookup fires it once.
        /// </summary>
        public new event Action WebBrowserInitialized;

        protected override void WebBrowser_Initialized(object sender, EventArgs e)
        {
            base.WebBrowser_Initialized(sender, e);
            _webBrowserChrome.IsBrowserInitializedChanged += _webBrowserChrome_IsBrowserInitializedChanged;
        }

        private void _webBrowserChrome_IsBrowserInitializedChanged(object sender, EventArgs e)
        {
            LogHelper.WriteNetLog("[Chrome] IsBrowserInitializedChanged :" + _webBrowserChrome.IsBrowserInitialized);
            _webBrowserChrome.IsBrowserInitializedChanged -= _webBrowserChrome_IsBrowserInitializedChanged;
            WebBrowserInitialized?.Invoke();
        }
    }
}
