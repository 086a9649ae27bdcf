using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CefSharp;
using SyreBex.Common.EventParameter;
using SyreBex.Global;
using SyreBex.Interface;
using SyreBex.Service;
using SyreBex.Utils.Helpers;
using SyreBex.WebBrowser.Handlers;

namespace SyreBex.WebBrowser
{
    /// <summary>
    /// The routed events of the browser controls, registered once so that the WinForms and the WPF
    /// controls raise and handle the same events.
    /// </summary>
    public abstract class BaseWebBrowser : UserControl
    {
        public static readonly RoutedEvent PortalCallPCRoutedEvent =
            EventManager.RegisterRoutedEvent("PortalCallPC", RoutingStrategy.Bubble, typeof(CallFromJSEventHandler), typeof(BaseWebBrowser));

        public static readonly RoutedEvent InitCompletedRoutedEvent =
            EventManager.RegisterRoutedEvent("InitCompleted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BaseWebBrowser));

        public static readonly RoutedEvent OnRefreshRoutedEvent =
            EventManager.RegisterRoutedEvent("OnRefresh", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BaseWebBrowser));

        public static readonly RoutedEvent ErrorRoutedEvent =
            EventManager.RegisterRoutedEvent("Error", RoutingStrategy.Bubble, typeof(ErrorEventHandler), typeof(BaseWebBrowser));

        public static readonly RoutedEvent LogoutRoutedEvent =
            EventManager.RegisterRoutedEvent("Logout", RoutingStrategy.Bubble, typeof(LogoutEventHandler), typeof(BaseWebBrowser));

        public static readonly RoutedEvent BeginLoginRoutedEvent =
            EventManager.RegisterRoutedEvent("BeginLogin", RoutingStrategy.Bubble, typeof(BeginLoginEventHandler), typeof(BaseWebBrowser));

        public static readonly RoutedEvent DownloadBeginRoutedEvent =
            EventManager.RegisterRoutedEvent("DownloadBegin", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BaseWebBrowser));

        /// <summary>
        /// The page called PCExternal.PortalCallPC.
        /// </summary>
        public event CallFromJSEventHandler PortalCallPC
        {
            add { AddHandler(PortalCallPCRoutedEvent, value); }
            remove { RemoveHandler(PortalCallPCRoutedEvent, value); }
        }

        /// <summary>
        /// A load failed: a network error, an HTTP error status, or a load check (908, 408).
        /// </summary>
        public event ErrorEventHandler Error
        {
            add { AddHandler(ErrorRoutedEvent, value); }
            remove { RemoveHandler(ErrorRoutedEvent, value); }
        }

        public event LogoutEventHandler Logout
        {
            add { AddHandler(LogoutRoutedEvent, value); }
            remove { RemoveHandler(LogoutRoutedEvent, value); }
        }

        public event BeginLoginEventHandler BeginLogin
        {
            add { AddHandler(BeginLoginRoutedEvent, value); }
            remove { RemoveHandler(BeginLoginRoutedEvent, value); }
        }

        public event RoutedEventHandler DownloadBegin
        {
            add { AddHandler(DownloadBeginRoutedEvent, value); }
            remove { RemoveHandler(DownloadBeginRoutedEvent, value); }
        }
    }

    /// <summary>
    /// A browser control over a CefSharp ChromiumWebBrowser (WinForms or WPF). The subclass creates
    /// the browser in WebBrowser_Initialized, sets its request handler, then calls this base, which
    /// attaches the load events and the download and JS-dialog handlers. Browser events arrive off
    /// the UI thread; the events of this control are raised on it.
    /// </summary>
    public abstract class BaseWebBrowser<T> : BaseWebBrowser, IRefresh, IDisposable where T : class, IWebBrowser
    {
        protected T _webBrowserChrome;

        /// <summary>
        /// The cookies of the last SetGlobalCookieAsync.
        /// </summary>
        public readonly CookieVisitor _cookieVisitor = new CookieVisitor();

        protected BaseWebBrowser(T browser)
        {
            _webBrowserChrome = browser;
            Initialized += WebBrowser_Initialized;
            Loaded += WebBrowser_Loaded;
            Unloaded += WebBrowser_Unloaded;
        }

        public event NavigateEventHandler Navigating;
        /// <summary>
        /// A main-frame page has loaded; Html is its source.
        /// </summary>
        public event NavigateEventHandler Navigated;
        public event GetAuthCodeEventHandler GetAuthCode;
        public event NavigateToWindowEventHandler NavigateToWindow;
        public event DownLoadedEventHandler DownLoaded;
        public event DownloadErrorEventHandler DownloadError;
        public event Action WebBrowserInitialized;

        /// <summary>
        /// The auto-login toggle of the sign-in page when the user signed in; null until then.
        /// </summary>
        public bool? IsAutoLogin { get; private set; }

        public bool IsWebLoaded { get; set; }

        public bool IsLoading { get; set; }

        /// <summary>
        /// Given to LoginWithAt; runs once, after the next main-frame page has loaded.
        /// </summary>
        private Action _loginLoaded;

        protected virtual void WebBrowser_Initialized(object sender, EventArgs e)
        {
            _webBrowserChrome.FrameLoadStart += webBrowser_FrameLoading;
            _webBrowserChrome.FrameLoadEnd += WebBrowser_FrameLoadEnd;
            _webBrowserChrome.LoadError += WebBrowser_LoadError;
            _webBrowserChrome.LoadingStateChanged += (s, args) => IsLoading = args.IsLoading;

            DownloadHandler downloadHandler = new DownloadHandler();
            downloadHandler.BeginCompleted += () => Dispatcher.BeginInvoke(new Action(() => RaiseEvent(new RoutedEventArgs(DownloadBeginRoutedEvent, this))));
            downloadHandler.HasCompleted += path => Dispatcher.BeginInvoke(new Action(() => DownLoaded?.Invoke(this, new DownLoadedArgs { FilePath = path })));
            downloadHandler.Failed += isCancel => Dispatcher.BeginInvoke(new Action(() => DownloadError?.Invoke(this, new DownloadErrorArgs { IsCancel = isCancel })));
            _webBrowserChrome.DownloadHandler = downloadHandler;
            _webBrowserChrome.JsDialogHandler = new JsDialogHandler();
        }

        protected virtual void WebBrowser_Loaded(object sender, RoutedEventArgs e)
        {
            OnLoaded(e);
        }

        protected virtual void OnLoaded(RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Writes the cookies to the cache, then calls Callback on the UI thread.
        /// </summary>
        private void WebBrowser_Unloaded(object sender, RoutedEventArgs e)
        {
            Cef.GetGlobalCookieManager().FlushStore(new CompletionCallback
            {
                HasComplete = () => Dispatcher.BeginInvoke(new Action(Callback))
            });
        }

        /// <summary>
        /// Runs once the cookies are stored after the control is unloaded.
        /// </summary>
        protected virtual void Callback()
        {
        }

        /// <summary>
        /// Sets the request handler and routes its findings to this control's events.
        /// </summary>
        protected virtual void SetRequestHandle(BaseRequestHandler baseRequest)
        {
            _webBrowserChrome.RequestHandler = baseRequest;
            baseRequest.ShowInOtherTab += url => Dispatcher.BeginInvoke(new Action(() => NavigateToWindow?.Invoke(this, new NavigateToWindowEventArgs { Url = url })));
            baseRequest.IsAutoLogin += isAutoLogin => IsAutoLogin = isAutoLogin;
            baseRequest.Logout += () => Dispatcher.BeginInvoke(new Action(() => RaiseEvent(new RoutedEventArgs(LogoutRoutedEvent, this))));
            baseRequest.BeginLogin += () => Dispatcher.BeginInvoke(new Action(() => RaiseEvent(new RoutedEventArgs(BeginLoginRoutedEvent, this))));
            baseRequest.GetAuthCode += RequestHandler_GetAuthCodeAsync;
        }

        /// <summary>
        /// Takes the code out of the sign-in transit URL and raises GetAuthCode on the UI thread.
        /// </summary>
        protected void RequestHandler_GetAuthCodeAsync(string url)
        {
            var args = new GetAuthCodeArgs { AuthCode = BaseRequestHandler.GetAuthCodeFromUrl(url), IsAutoLogin = IsAutoLogin };
            Dispatcher.BeginInvoke(new Action(() => GetAuthCode?.Invoke(this, args)));
        }

        protected virtual void webBrowser_FrameLoading(object sender, FrameLoadStartEventArgs e)
        {
            if (e.Frame.IsMainFrame)
            {
                Dispatcher.BeginInvoke(new Action(() => Navigating?.Invoke(this, new NavigateEventArgs { Url = e.Url })));
            }
        }

        /// <summary>
        /// Runs on the UI thread after a main-frame page has loaded.
        /// </summary>
        protected virtual void FrameLoadEnd(Uri uri)
        {
        }

        private void WebBrowser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            if (!e.Frame.IsMainFrame)
            {
                return;
            }
            string url = e.Url;
            int statusCode = e.HttpStatusCode;
            if (statusCode < 400)
            {
                // The sign-in page check of WinformWebBrowser waits for this flag.
                ShareData.LoginPageLoaded = true;
            }
            e.Frame.GetSourceAsync().ContinueWith(t => Dispatcher.BeginInvoke(new Action(() =>
            {
                IsWebLoaded = statusCode < 400;
                Uri uri;
                Uri.TryCreate(url, UriKind.Absolute, out uri);
                FrameLoadEnd(uri);
                Action loginLoaded = _loginLoaded;
                _loginLoaded = null;
                loginLoaded?.Invoke();
                if (statusCode >= 400)
                {
                    RaiseEvent(new NavigateErrorEventArgs(ErrorRoutedEvent, this) { ErrorCode = statusCode, FailedUrl = url });
                }
                Navigated?.Invoke(this, new NavigateEventArgs { Url = url, Html = t.IsFaulted ? string.Empty : t.Result, StatusCode = statusCode });
            })));
        }

        /// <summary>
        /// A cancelled load (the request handler's Cancel) is no error.
        /// </summary>
        private void WebBrowser_LoadError(object sender, LoadErrorEventArgs e)
        {
            if (e.ErrorCode == CefErrorCode.Aborted || !e.Frame.IsMainFrame)
            {
                return;
            }
            LogHelper.WriteNetLog("[Chrome]:Load Error " + e.ErrorCode + " " + e.ErrorText);
            Dispatcher.BeginInvoke(new Action(() =>
            {
                IsWebLoaded = false;
                RaiseEvent(new NavigateErrorEventArgs(ErrorRoutedEvent, this) { ErrorCode = (int)e.ErrorCode, ErrorText = e.ErrorText, FailedUrl = e.FailedUrl });
            }));
        }

        /// <summary>
        /// Loads PortalUrl + path with the user's access token in the Authorization header; the
        /// portal answers with the signed-in page. loaded runs once that page has loaded.
        /// </summary>
        protected void LoginWithAt(string path, Action loaded = null)
        {
            _loginLoaded = loaded;
            string url = InterfaceDescription.PortalUrl + path;
            LogHelper.WriteNetLog("[Chrome]:Login With AT " + url);
            IFrame frame = _webBrowserChrome.GetMainFrame();
            IRequest request = frame.CreateRequest(false);
            request.Url = url;
            request.Method = "GET";
            if (ShareData.UserInfo != null && !string.IsNullOrEmpty(ShareData.UserInfo.AT))
            {
                var headers = request.Headers;
                headers["Authorization"] = HttpsHeader.GetAuthorizationHeader();
                request.Headers = headers;
            }
            frame.LoadRequest(request);
        }

        /// <summary>
        /// Sets the portal's lang cookie to the given language; the next load of the portal shows
        /// it in that language.
        /// </summary>
        public void InitLanguage(string lang)
        {
            Uri portal;
            if (string.IsNullOrEmpty(lang) || !Uri.TryCreate(InterfaceDescription.PortalUrl, UriKind.Absolute, out portal))
            {
                return;
            }
            Cef.GetGlobalCookieManager().SetCookie(portal.GetLeftPart(UriPartial.Authority),
                new CefSharp.Cookie { Name = "lang", Value = lang, Domain = portal.Host, Path = "/" });
        }

        /// <summary>
        /// Runs script in the page (the overlay that dims the portal under a dialog).
        /// </summary>
        public void Mask(string js)
        {
            _webBrowserChrome?.GetMainFrame().ExecuteJavaScriptAsync(js, "about:blank");
        }

        /// <summary>
        /// Fills _cookieVisitor.AllCookies with the browser's cookies for the URL.
        /// </summary>
        public Task SetGlobalCookieAsync(string url)
        {
            return _cookieVisitor.VisitAsync(Cef.GetGlobalCookieManager(), url);
        }

        public abstract void Refresh(string url);

        public abstract void Dispose();
    }
}
