/*
 * Browser for the space purchase page. It binds PCExternal with page type UpSpacePage and
 * announces through the bubbling WebInit routed event that the Chromium browser exists. Each frame
 * load start rebinds PCExternal and sets language and zoom. CloseBrowser removes all script
 * bindings, then force-closes the browser.
 */
using System;
using System.Windows;
using CefSharp;
using CefSharp.WinForms;
using SyreBex.Interface;
using SyreBex.WebBrowser.Handlers;

namespace SyreBex.WebBrowser
{
    public class PurchaseSpaceControl : WinformWebBrowser, IBrowserOperation
    {
        public static readonly RoutedEvent WebInitRoutedEvent =
            EventManager.RegisterRoutedEvent("WebInit", RoutingStrategy.Bubble,
                typeof(WebInitEventHandle), typeof(PurchaseSpaceControl));

        public event RoutedEventHandler WebInit
        {
            add { AddHandler(WebInitRoutedEvent, value); }
            remove { RemoveHandler(WebInitRoutedEvent, value); }
        }

        public PurchaseSpaceControl()
        {
        }

        protected override void WebBrowser_Initialized(object sender, EventArgs e)
        {
            base.WebBrowser_Initialized(sender, e);

            _webBrowserChrome.IsBrowserInitializedChanged += _webBrowserChrome_IsBrowserInitializedChanged;
            // Registered after the base has created _webBrowserChrome. GetPageType then returns
            // UpSpacePage to page script.
            _webBrowserChrome.JavascriptObjectRepository.Register("PCExternal",
                new CefSharpBoundObject(this, "UpSpacePage"), true, new BindingOptions {CamelCaseJavascriptNames = false});
        }

        private void _webBrowserChrome_IsBrowserInitializedChanged(object sender, EventArgs e)
        {
            // BeginInvoke queues the raise on the UI thread without blocking the thread that
            // reports initialization.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var msg = new RoutedEventArgs(WebInitRoutedEvent, this);
                RaiseEvent(msg);
            }));
        }

        protected override void webBrowser_FrameLoading(object sender, FrameLoadStartEventArgs e)
        {
            base.webBrowser_FrameLoading(sender, e);
            _webBrowserChrome.GetMainFrame().ExecuteJavaScriptAsync("CefSharp.BindObjectAsync('PCExternal')",
                "about:blank");
            InitLanguage(Global.ShareData.UserPropertiesShow.Language.ToLower());
            _webBrowserChrome.SetZoomLevel(-0.6);
        }

        public void RefreshUrl(string url)
        {
            // Asks the current page to bind PCExternal before navigating.
            _webBrowserChrome.GetMainFrame().ExecuteJavaScriptAsync("CefSharp.BindObjectAsync('PCExternal')",
                "about:blank");
            Refresh(url);
        }

        public void ReLogin(Action callBack)
        {
            LoginWithAt("/others/login.action", callBack);
        }

        /// <summary>
        /// Empty, so the browser keeps running.
        /// </summary>
        public void Stop()
        {
        }

        public delegate void WebInitEventHandle(object sender, RoutedEventArgs e);

        public void CloseBrowser()
        {
            // Bindings are removed before the forced close, so the closing page can no longer
            // reach the bound object.
            _webBrowserChrome.JavascriptObjectRepository.UnRegisterAll();
            _webBrowserChrome.GetBrowser().CloseBrowser(true);
        }
    }
}
