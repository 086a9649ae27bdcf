/*
 * Abstract base that hosts a CefSharp WinForms browser in WPF through a WindowsFormsHost, driven
 * by the Url dependency property. Setting Url to a new value loads it; for the cloud iframe login
 * page, that also starts a background watchdog. Address changes update ChangedUrl and either start
 * or satisfy a 90-second portal watchdog. Watchdogs read flags in ShareData and report failure as
 * ErrorRoutedEvent with code 908 or 408. Refresh funnels navigation through Url, whose callback
 * only fires on a changed value.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using CefSharp.WinForms;
using SyreBex.Common.EventParameter;
using SyreBex.Global;
using SyreBex.Utils.Helpers;
using SyreBex.WebBrowser.Handlers;
using CefSharp;
using SyreBex.Service;
using SyreBex.Common.Enum;

namespace SyreBex.WebBrowser
{
    public abstract class WinformWebBrowser : BaseWebBrowser<ChromiumWebBrowser>
    {
        /// <summary>
        /// Shared by all instances and overwritten with whichever control last had its Url changed.
        /// </summary>
        public static WinformWebBrowser browser;

        public static readonly DependencyProperty UrlProperty =
            DependencyProperty.Register("Url", typeof(string), typeof(WinformWebBrowser),
                new PropertyMetadata(UrlCallBack));

        public string Url
        {
            get { return (string)GetValue(UrlProperty); }
            set { SetValue(UrlProperty, value); }
        }

        /// <summary>
        /// Runs only when Url changes value. A null new value is ignored.
        /// </summary>
        private static void UrlCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            browser = d as WinformWebBrowser;
            if (browser != null && e.NewValue != null)
            {
                LogHelper.WriteNetLog("[Chrome]:Load Url " + e.NewValue);
                browser._webBrowserChrome.Load(e.NewValue.ToString());
                CycleCheckLoad(browser, e);
            }
        }
        /// <summary>
        /// Each arrival at the portal login address starts its own background thread. After 90
        /// seconds, if LoginPortalPageLoaded is still false, it raises the 408 failure.
        /// </summary>
        private static void CycleCheckPortalLoad(WinformWebBrowser browser)
        {
            try
            {
                var thread = new Thread(() =>
                {
                    LogHelper.WriteErrorLog("[Chrome] Login Page Load Set time 1.5 min");
                    Thread.Sleep(TimeSpan.FromMinutes(1.5));
                    if (!ShareData.LoginPortalPageLoaded)//如果首页没有加载成功，通知加载失败
                    {
                        LogHelper.WriteErrorLog("[Chrome] Login Page Load Failure");
                        browser.WebBrowserLoadPortalFailure();
                    }
                })
                { IsBackground = true };

                thread.Start();
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Applies to the cloud iframe login path only. It waits 3 s, then reloads up to 3 times, 3
        /// s apart, while OnBeforeBrowseFlag stays false, so 908 is raised after about 12 s. Once
        /// the flag is set, it waits a further minute and raises 908 if LoginPageLoaded is still
        /// false. A malformed or relative URL throws in the Uri constructor and is only logged.
        /// </summary>
        private static void CycleCheckLoad(WinformWebBrowser browser, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                var uri = new Uri(e.NewValue.ToString());
                if (!"/CAS/portal/cloudIframeLogin.html".Equals(uri.AbsolutePath))//二次鉴权页面不需要判断加载失败情形
                    return;

                var thread = new Thread(() =>
                {
                    Thread.Sleep(3000);
                    int count = 0;
                    while (!ShareData.OnBeforeBrowseFlag && count < 3)
                    {
                        count++;
                        LogHelper.WriteNetLog($"[Chrome]:ReLoad Url Times {count} :" + e.NewValue);
                        browser._webBrowserChrome.Load(e.NewValue.ToString());
                        Thread.Sleep(3000);
                    }
                    if (!ShareData.OnBeforeBrowseFlag) //如果加载三次后请求URL还没发起，算加载鉴权页面失败
                    {
                        LogHelper.WriteErrorLog("[Chrome] Load Url Failure");
                        browser.WebBrowserLoadFailure();
                        return;
                    }

                    Thread.Sleep(TimeSpan.FromMinutes(1));//登录页面鉴权成功后，1分钟登录页面还没有加载完也算失败
                    if (!ShareData.LoginPageLoaded) 
                    {
                        LogHelper.WriteErrorLog("[Chrome] Login Page Load Failure");
                        browser.WebBrowserLoadFailure();
                    }
                })
                { IsBackground = true };

                thread.Start();
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Last address the browser reported, written on the UI thread by
        /// _webBrowserChrome_AddressChanged.
        /// </summary>
        public static readonly DependencyProperty ChangedUrlProperty =
          DependencyProperty.Register("ChangedUrl", typeof(string), typeof(WinformWebBrowser));

        public string ChangedUrl
        {
            get { return (string)GetValue(ChangedUrlProperty); }
            set { SetValue(ChangedUrlProperty, value); }
        }

        protected override void WebBrowser_Initialized(object sender, EventArgs e)
        {
            // Detaches itself first, so the browser is built only once per control.
            Initialized -= WebBrowser_Initialized;
            _webBrowserChrome = new ChromiumWebBrowser
            {
                Dock = System.Windows.Forms.DockStyle.Fill,
                BackColor = System.Drawing.Color.White,
            };
            _webBrowserChrome.KeyboardHandler = new KeyboardHandler();
            _webBrowserChrome.DragHandler = new DefaultDragHandler();
            // Virtual hook. ThirdPartLoginControl overrides it to install a different handler.
            SetRequestHandle(new WinformRequestHandler());
            // Removing before adding leaves exactly one subscription.
            _webBrowserChrome.AddressChanged -= _webBrowserChrome_AddressChanged;
            _webBrowserChrome.AddressChanged += _webBrowserChrome_AddressChanged;

            _webBrowserChrome.IsBrowserInitializedChanged -= _webBrowserChrome_IsBrowserInitializedChanged;
            _webBrowserChrome.IsBrowserInitializedChanged += _webBrowserChrome_IsBrowserInitializedChanged;
            // The base runs after the control exists and before it is placed in the host.
            base.WebBrowser_Initialized(sender, e);
            System.Windows.Forms.Integration.WindowsFormsHost host = new System.Windows.Forms.Integration.WindowsFormsHost();
            host.Child = _webBrowserChrome;
            this.Content = host;
        }

        private void _webBrowserChrome_IsBrowserInitializedChanged(object sender, EventArgs e)
        {
            
        }

        public override void Dispose()
        {
            // Cookies are flushed to storage before the control goes away. An already disposed
            // control is not disposed again.
            Cef.GetGlobalCookieManager().FlushStore(null);
            if (_webBrowserChrome != null && !_webBrowserChrome.IsDisposed)
            {
                _webBrowserChrome.Dispose();
            }
        }

        /// <summary>
        /// Goes through Url when the value differs, since the Url callback fires only on change;
        /// the same URL is loaded directly. Example: with Url a, Refresh(a) calls Load(a), while
        /// Refresh(b) sets Url to b and the callback loads it. Null or empty is ignored.
        /// </summary>
        public override void Refresh(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                if (string.IsNullOrEmpty(Url) || !Url.Equals(url))
                {
                    Url = url;
                    return;
                }
                LogHelper.WriteNetLog("[Chrome]:Refresh Url " + url);
                _webBrowserChrome.Load(url);
            }
        }

        public ChromiumWebBrowser GetWebBrowser()
        {
            return _webBrowserChrome;
        }

        public void ReloadUrl()
        {
            _webBrowserChrome.Reload();
        }

        /// <summary>
        /// Logs the address path to BiLogManager, empty when the address is empty, then updates
        /// ChangedUrl on the UI thread. The root path or the #/CloudLogin fragment marks the portal
        /// not loaded and starts a 90-second watchdog. /pcHome marks it loaded, which the watchdog
        /// then sees. Parse errors inside are logged and dropped.
        /// </summary>
        protected void _webBrowserChrome_AddressChanged(object sender, AddressChangedEventArgs e)
        {
            LogHelper.WriteNetLog("[Chrome]:Changed Url " + e.Address);
            BiLogManager.Instance.OperateLog(UpLogType.ChromeChangedUrlResult, new System.Collections.Generic.Dictionary<string, object> { { "ChromeChangeUrl", string.IsNullOrEmpty(e.Address) ? "" : new Uri(e.Address).GetLeftPart(UriPartial.Path) } });

            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    this.ChangedUrl = e.Address;
                    var uri = new Uri(ChangedUrl);
                    if ("#/CloudLogin".Equals(uri.Fragment) || "/".Equals(uri.AbsolutePath))
                    {
                        LogHelper.WriteNetLog("LogginPortalStart: false---" + uri.ToString());
                        ShareData.LoginPortalPageLoaded = false;
                        CycleCheckPortalLoad(this);
                    }
                    if ("/pcHome".Equals(uri.AbsolutePath))
                    {
                        LogHelper.WriteNetLog("LogginPortalEnd: true----" + uri.ToString());
                        ShareData.LoginPortalPageLoaded = true;

                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog("------:" + ex.Message);
                }

            }));
        }

        /// <summary>
        /// Called from watchdog threads. Invoke raises ErrorRoutedEvent with code 908 on the UI
        /// thread and clears IsWebLoaded.
        /// </summary>
        protected void WebBrowserLoadFailure()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                NavigateErrorEventArgs eventArgs = new NavigateErrorEventArgs(ErrorRoutedEvent, this)
                {
                    ErrorCode = 908
                };
                RaiseEvent(eventArgs);
                IsWebLoaded = false;
            }));
        }

        /// <summary>
        /// Same as WebBrowserLoadFailure but with code 408, used by the portal watchdog.
        /// </summary>
        protected void WebBrowserLoadPortalFailure()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                NavigateErrorEventArgs eventArgs = new NavigateErrorEventArgs(ErrorRoutedEvent, this)
                {
                    ErrorCode = 408
                };
                RaiseEvent(eventArgs);
                IsWebLoaded = false;
            }));
        }

        /// <summary>
        /// Passes null to the base constructor. The Chromium control is created later, in
        /// WebBrowser_Initialized.
        /// </summary>
        protected WinformWebBrowser() : base(null)
        {
        }
    }
}
