/*
 * These tests drive the browser handlers through a windowless browser wrapper and a loopback HTTP
 * server that records each request's path and headers before answering. A test first assigns a
 * handler and the static settings it reads (ShareData, HttpsHeader, OSHelper). The Load helper
 * then navigates and blocks until the first load-end or load-error event. Finally, Last shows
 * which headers reached the server, or whether the request arrived at all. Download, drag and
 * cookie handlers are called directly with small recording callbacks, and tests that change shared
 * static state restore it in finally blocks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using CefSharp;
using CefSharp.Internals;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Service;
using SyreBex.Utils.Helpers;
using SyreBex.WebBrowser;
using SyreBex.WebBrowser.Handlers;
using Xunit;

namespace RalvaNia.Tests
{
    /// <summary>
    /// SyreBex.WebBrowser on the CefSharp stand-in: the request handler chain as a
    /// navigation runs it against a loopback page server (client headers, domain white-list, the
    /// URLs it cancels and reports, the sign-in code), the download handler, the drag handler and
    /// the cookie visitor. The controls themselves are WPF and WinForms and can't load here.
    /// </summary>
    [Collection("WebBrowser")]
    public class WebBrowserTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own server, port and
        /// browser, released in Dispose.
        /// </summary>
        private readonly PageServer _server = new PageServer();
        private readonly Browser _browser = new Browser();

        /// <summary>
        /// A static constructor runs once before the class is first used. The version set here is
        /// what the User-Agent suffix asserted in the header test is built from.
        /// </summary>
        static WebBrowserTests()
        {
            // HttpsHeader takes these once, when first used.
            ShareData.UserPropertiesShow.Language = "zh-CN";
            ShareData.UserPropertiesShow.Version = "12.0.0.300";
        }

        /// <summary>
        /// Closing the listener makes the pending GetContext throw, which ends the server's
        /// background loop.
        /// </summary>
        public void Dispose()
        {
            _browser.Dispose();
            _server.Dispose();
        }

        #region browser, page server
        /// <summary>
        /// The stand-in's browser engine without a control around it (the WinForms and WPF
        /// controls need a display): it keeps the handlers a control is given and runs navigations
        /// the way the controls run them (here and for the sign-in page of JobTests.C3).
        /// </summary>
        internal sealed class Browser : IWebBrowser
        {
            /// <summary>
            /// The engine receives this wrapper, and the wrapper only forwards to it. Handler
            /// properties are plain auto-properties, so a test swaps handlers simply by assigning
            /// them before Load.
            /// </summary>
            private readonly BrowserEngine _engine;

            public Browser()
            {
                _engine = new BrowserEngine(this);
                // The engine's browser is created here in the constructor, so GetBrowser and
                // IsBrowserInitialized are usable as soon as the wrapper exists.
                _engine.CreateBrowser();
            }

            /// <summary>
            /// Subscribing or unsubscribing through the wrapper acts directly on the engine's
            /// event. That is why the Load helper can detach its handlers again in its finally
            /// block.
            /// </summary>
            public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart { add { _engine.FrameLoadStart += value; } remove { _engine.FrameLoadStart -= value; } }
            public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd { add { _engine.FrameLoadEnd += value; } remove { _engine.FrameLoadEnd -= value; } }
            public event EventHandler<LoadErrorEventArgs> LoadError { add { _engine.LoadError += value; } remove { _engine.LoadError -= value; } }
            public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged { add { _engine.LoadingStateChanged += value; } remove { _engine.LoadingStateChanged -= value; } }

            public IRequestHandler RequestHandler { get; set; }
            public IDownloadHandler DownloadHandler { get; set; }
            public IJsDialogHandler JsDialogHandler { get; set; }
            public IKeyboardHandler KeyboardHandler { get; set; }
            public IDragHandler DragHandler { get; set; }
            public IJavascriptObjectRepository JavascriptObjectRepository { get { return _engine.Repository; } }
            public bool IsBrowserInitialized { get { return _engine.IsBrowserInitialized; } }
            public string Address { get { return _engine.Address; } }

            public void Load(string url) { _engine.Load(url); }
            public IBrowser GetBrowser() { return _engine.Browser; }
            public void Dispose() { _engine.Dispose(); }
        }

        /// <summary>
        /// Plays the portal: records every request it gets and answers by path.
        /// </summary>
        private sealed class PageServer : IDisposable
        {
            private readonly HttpListener _http = new HttpListener();

            public PageServer()
            {
                var l = new TcpListener(IPAddress.Loopback, 0);
                l.Start();
                int port = ((IPEndPoint)l.LocalEndpoint).Port;
                l.Stop();
                Root = "http://127.0.0.1:" + port;
                _http.Prefixes.Add(Root + "/");
                _http.Start();
                // Requests are served one at a time on a background task. Each is enqueued before
                // it is answered, so it is already recorded by the time the browser raises a load
                // event.
                Task.Run(() =>
                {
                    while (_http.IsListening)
                    {
                        HttpListenerContext ctx;
                        // Once Dispose closes the listener, GetContext throws and the loop returns
                        // quietly instead of failing the task.
                        try { ctx = _http.GetContext(); } catch { return; }
                        // The headers are copied into a new collection so they stay readable after
                        // the response is closed.
                        Requests.Enqueue(Tuple.Create(ctx.Request.Url.PathAndQuery, new NameValueCollection(ctx.Request.Headers)));
                        Answer(ctx);
                    }
                });
            }

            public string Root { get; private set; }

            /// <summary>
            /// A concurrent queue is needed because the listener task writes to it while the test
            /// thread reads.
            /// </summary>
            public ConcurrentQueue<Tuple<string, NameValueCollection>> Requests { get; } = new ConcurrentQueue<Tuple<string, NameValueCollection>>();

            public NameValueCollection Last(string path)
            {
                // Matching is by prefix on path and query, and the latest match wins; null means
                // the server never saw such a request. A URL fragment is never sent, so loading
                // "/home#/pcHome" is recorded as "/home".
                return Requests.Where(r => r.Item1.StartsWith(path)).Select(r => r.Item2).LastOrDefault();
            }

            private void Answer(HttpListenerContext ctx)
            {
                var response = ctx.Response;
                // By default every path gets status 200 and a small page that echoes the path.
                byte[] body = Encoding.UTF8.GetBytes("<html><head><title>page</title></head><body>" + ctx.Request.Url.AbsolutePath + "</body></html>");
                switch (ctx.Request.Url.AbsolutePath)
                {
                    // Only the remote-login path redirects. It sends a 302 to the transit page,
                    // whose code parameter "ab%2Bc%3D" percent-decodes to "ab+c=", the value the
                    // third-party test expects.
                    case "/CAS/IDM_W/ajaxHandler/remoteLogin":
                        response.StatusCode = 302;
                        response.RedirectLocation = "/pcHomeTransit?code=ab%2Bc%3D&state=1";
                        body = new byte[0];
                        break;
                }
                // The content length is set before the body is written, so the response is sent
                // with a fixed length.
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
                response.Close();
            }

            public void Dispose()
            {
                _http.Close();
            }
        }

        /// <summary>
        /// Loads the URL and waits for the page to load or the load to fail.
        /// </summary>
        private EventArgs Load(string url)
        {
            // TrySetResult lets the first event win. A second frame-load-end or a later error is
            // ignored rather than throwing.
            var done = new TaskCompletionSource<EventArgs>();
            EventHandler<FrameLoadEndEventArgs> end = (s, e) => done.TrySetResult(e);
            EventHandler<LoadErrorEventArgs> error = (s, e) => done.TrySetResult(e);
            _browser.FrameLoadEnd += end;
            _browser.LoadError += error;
            try
            {
                _browser.Load(url);
                // If neither event arrives within 20 seconds, the test fails with the URL in the
                // message.
                Assert.True(done.Task.Wait(TimeSpan.FromSeconds(20)), "no load event for " + url);
                return done.Task.Result;
            }
            finally
            {
                // Detaching the handlers here keeps this completion source from being touched by
                // later loads in the same test.
                _browser.FrameLoadEnd -= end;
                _browser.LoadError -= error;
            }
        }
        #endregion

        #region request handler
        [Fact]
        public void RequestHandler_SendsClientHeaders_AndTheClientInfoOnlyToWhiteListedHosts()
        {
            _browser.RequestHandler = new BaseRequestHandler();
            OSHelper.OriginSN = "SN-1";
            HttpsHeader.EncryptDeviceInfo = "encrypted-device-info";
            // The white-list holds the server's own host, so the client-info header is expected on
            // this load.
            HttpsHeader.DomainwhiteList = new List<string> { "127.0.0.1" };
            ShareData.IsCheckArgeementStatus = false;

            var loaded = Assert.IsType<FrameLoadEndEventArgs>(Load(_server.Root + "/home#/pcHome"));
            Assert.Equal(200, loaded.HttpStatusCode);
            Assert.Equal(_server.Root + "/home#/pcHome", _browser.Address);
            // The fragment is not sent, so the request is looked up under "/home".
            var headers = _server.Last("/home");
            Assert.Equal("encrypted-device-info", headers["X-Galvorio-Client-Info"]);
            Assert.Equal("CloudPC", headers["x-hw-source-agent"]);
            Assert.StartsWith(HttpsHeader.DefaultHeaders["User-Agent"] + " Mozilla/5.0", headers["User-Agent"]);
            Assert.EndsWith(";GalvorioMessager;cversion=pc_12.0.0.300;Version=12000;package=com.galvorio.cloud.pc", headers["User-Agent"]);
            // The device name and client IP wait for the agreement check.
            Assert.Null(headers["x-hw-device-name"]);

            // With the server's host off the white-list, the request goes through but carries no
            // client-info header.
            HttpsHeader.DomainwhiteList = new List<string> { "portal.other.test" };
            Load(_server.Root + "/page");
            Assert.Null(_server.Last("/page")["X-Galvorio-Client-Info"]);

            HttpsHeader.DomainwhiteList = new List<string> { "127.0.0.1" };
            // Even for a white-listed host, a serial of "null" keeps the client-info header off.
            OSHelper.OriginSN = "null";
            Load(_server.Root + "/page2");
            Assert.Null(_server.Last("/page2")["X-Galvorio-Client-Info"]);

            // Turning the agreement check on adds the device-name header. It is switched back off
            // afterwards so other tests start from false.
            ShareData.IsCheckArgeementStatus = true;
            try
            {
                Load(_server.Root + "/page3");
                Assert.NotNull(_server.Last("/page3")["x-hw-device-name"]);
            }
            finally
            {
                ShareData.IsCheckArgeementStatus = false;
            }
        }

        [Fact]
        public void ThirdPartRequestHandler_RaisesTheCodeOfItsTransitOnly()
        {
            var handler = new ThirdPartRequestHandler();
            var urls = new List<string>();
            handler.GetAuthCode += urls.Add;
            _browser.RequestHandler = handler;

            // The navigation ends in a load error, yet the redirect URL is raised with its code,
            // and decoding the code gives "ab+c=".
            Assert.IsType<LoadErrorEventArgs>(Load(_server.Root + "/CAS/IDM_W/ajaxHandler/remoteLogin"));
            Assert.Equal("ab+c=", BaseRequestHandler.GetAuthCodeFromUrl(Assert.Single(urls)));
            // It sends no client headers.
            Assert.Null(_server.Last("/CAS/IDM_W")["x-hw-source-agent"]);
        }

        [Fact]
        public void RequestHandler_SendsThirdPartySignInToAnotherWindow_AndReportsLogout()
        {
            var handler = new BaseRequestHandler();
            var otherTab = new List<string>();
            int logout = 0;
            handler.ShowInOtherTab += otherTab.Add;
            handler.Logout += () => logout++;
            _browser.RequestHandler = handler;

            // The authorize URL is cancelled before any request is sent, so it ends in a load
            // error. Its full URL goes to ShowInOtherTab, and the server records nothing for it.
            Assert.IsType<LoadErrorEventArgs>(Load(_server.Root + "/CAS/weixin/authorize?client=1"));
            Assert.Equal(_server.Root + "/CAS/weixin/authorize?client=1", Assert.Single(otherTab));
            Assert.Null(_server.Last("/CAS/weixin"));

            // Unlike the sign-in URL, the logout page loads normally. It raises Logout exactly
            // once and still reaches the server.
            Assert.IsType<FrameLoadEndEventArgs>(Load(_server.Root + "/portalLogout"));
            Assert.Equal(1, logout);
            Assert.NotNull(_server.Last("/portalLogout"));
        }
        #endregion

        #region download handler
        /// <summary>
        /// These callbacks record what the handler asks of them, so the tests can assert the order
        /// of pause, resume and cancel calls.
        /// </summary>
        private class ItemCallback : IDownloadItemCallback
        {
            public List<string> Calls { get; } = new List<string>();
            public bool IsDisposed { get; set; }
            public void Cancel() { Calls.Add("Cancel"); }
            public void Pause() { Calls.Add("Pause"); }
            public void Resume() { Calls.Add("Resume"); }
            public void Dispose() { IsDisposed = true; }
        }

        private class BeforeCallback : IBeforeDownloadCallback
        {
            public string Path { get; private set; }
            public bool ShowDialog { get; private set; }
            public bool IsDisposed { get; set; }
            public void Continue(string downloadPath, bool showDialog) { Path = downloadPath; ShowDialog = showDialog; }
            public void Dispose() { IsDisposed = true; }
        }

        [Fact]
        public void DownloadHandler_WaitsForATargetPath_ThenResumesAndReportsTheCompletedFile()
        {
            var handler = new DownloadHandler();
            int begun = 0;
            var completed = new List<string>();
            var failed = new List<bool>();
            handler.BeginCompleted += () => begun++;
            handler.HasCompleted += completed.Add;
            handler.Failed += failed.Add;
            var item = new DownloadItem { Id = 7, FullPath = "", SuggestedFileName = "a.vcf" };
            var before = new BeforeCallback();

            // With an empty FullPath, the handler continues with an empty path and the dialog
            // shown, and raises BeginCompleted once.
            handler.OnBeforeDownload(_browser, null, item, before);
            Assert.Equal("", before.Path);
            Assert.True(before.ShowDialog);
            Assert.Equal(1, begun);

            // Running while no target is chosen: paused.
            var callback = new ItemCallback();
            // An item that is in progress while no target path exists gets paused.
            item.IsInProgress = true;
            handler.OnDownloadUpdated(_browser, null, item, callback);
            Assert.Equal(new[] { "Pause" }, callback.Calls);

            // The target is chosen: resumed, and the progress carries on without events.
            item.FullPath = "/tmp/a.vcf";
            // Once a path exists, the first update resumes the item and the second makes no
            // further call, so Resume happens only once.
            handler.OnDownloadUpdated(_browser, null, item, callback);
            handler.OnDownloadUpdated(_browser, null, item, callback);
            Assert.Equal(new[] { "Pause", "Resume" }, callback.Calls);
            Assert.Empty(completed);

            // Completion raises HasCompleted with the full path, and nothing is reported as
            // failed.
            item.IsInProgress = false;
            item.IsComplete = true;
            handler.OnDownloadUpdated(_browser, null, item, callback);
            Assert.Equal("/tmp/a.vcf", Assert.Single(completed));
            Assert.Empty(failed);
        }

        [Fact]
        public void DownloadHandler_ReportsCancelledAndAbandonedDownloadsAsFailed()
        {
            var handler = new DownloadHandler();
            var failed = new List<bool>();
            handler.Failed += failed.Add;

            var cancelled = new ItemCallback();
            // A cancelled item has Cancel called on it and is reported through Failed with false.
            handler.OnDownloadUpdated(_browser, null, new DownloadItem { Id = 1, FullPath = "/tmp/b", IsCancelled = true }, cancelled);
            Assert.Equal(new[] { "Cancel" }, cancelled.Calls);

            // Stopped before any target was chosen (the save dialog was dismissed).
            handler.OnDownloadUpdated(_browser, null, new DownloadItem { Id = 2, FullPath = "", IsInProgress = false }, new ItemCallback());
            // The flags arrive in call order: false for the cancelled item, true for the one
            // stopped without a target.
            Assert.Equal(new[] { false, true }, failed);
        }
        #endregion

        #region drag handler, cookies
        [Fact]
        public void PortalDragHandler_SendsFilesDraggedOntoAnUploadPageToTheClient()
        {
            var handler = new PortalDragHandler();
            var dropped = new List<IList<string>>();
            handler.WebDragOver += dropped.Add;
            var original = ShareData.CurrentPageType;
            try
            {
                // On the upload page, a drag carrying files is claimed (true) and its paths are
                // raised through WebDragOver.
                ShareData.CurrentPageType = PageType.UpLoad;
                Assert.True(handler.OnDragEnter(_browser, null, new DragData(new[] { "/p/a.jpg", "/p/b.png" }), CefSharp.Enums.DragOperationsMask.Every));
                Assert.Equal(new[] { "/p/a.jpg", "/p/b.png" }, Assert.Single(dropped));
                // A drag without files is the page's own.
                Assert.False(handler.OnDragEnter(_browser, null, new DragData(null), CefSharp.Enums.DragOperationsMask.Every));

                // On this page type, the drag is left to the page (false) and its paths are kept
                // in ShareData.dragData instead of raising the event.
                ShareData.CurrentPageType = PageType.UploadTendence;
                Assert.False(handler.OnDragEnter(_browser, null, new DragData(new[] { "/p/dir" }), CefSharp.Enums.DragOperationsMask.Every));
                Assert.Equal(new[] { "/p/dir" }, ShareData.dragData);

                // Here the drag is claimed, but no event is raised; the list still holds only the
                // first drop, which also shows the file-less drag raised nothing.
                ShareData.CurrentPageType = PageType.Gallery;
                Assert.True(handler.OnDragEnter(_browser, null, new DragData(new[] { "/p/c.jpg" }), CefSharp.Enums.DragOperationsMask.Every));
                Assert.Single(dropped);
            }
            finally
            {
                // The page type is shared static state, so it is restored even when an assertion
                // fails.
                ShareData.CurrentPageType = original;
            }
        }

        [Fact]
        public void CookieVisitor_RefillsItsCookiesWithThoseTheBrowserHoldsForTheUrl()
        {
            string url = _server.Root + "/contact/exportContacts";
            // The cookie is set through the global manager for the server's URL, giving the
            // visitor something to find.
            Assert.True(Cef.GetGlobalCookieManager().SetCookie(url, new CefSharp.Cookie { Name = "JSESSIONID", Value = "s-1", Path = "/" }));
            var visitor = new CookieVisitor();
            var cookies = visitor.AllCookies;
            // A pre-seeded entry checks that the visit clears old cookies rather than adding to
            // them.
            cookies["stale"] = new System.Net.Cookie("stale", "1");

            // As BaseWebBrowser.SetGlobalCookieAsync visits; the task ends with the visit.
            Assert.True(visitor.VisitAsync(Cef.GetGlobalCookieManager(), url).Wait(TimeSpan.FromSeconds(10)));

            // The visitor refills its dictionary instead of replacing it, so references taken
            // earlier see the new contents. The stale entry is gone, and the domain is the URL's
            // host.
            Assert.Same(cookies, visitor.AllCookies);
            Assert.Equal(new[] { "JSESSIONID" }, cookies.Keys);
            Assert.Equal("s-1", cookies["JSESSIONID"].Value);
            Assert.Equal("127.0.0.1", cookies["JSESSIONID"].Domain);
        }
        #endregion
    }
}
