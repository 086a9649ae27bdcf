// Stand-in for CefSharp.OffScreen.ChromiumWebBrowser, the browser without a control. The WinForms
// and WPF browsers run on the same engine (Engine.cs); this one runs it with no UI at all.
using System;
using CefSharp.Internals;

namespace CefSharp.OffScreen
{
    public class ChromiumWebBrowser : IWebBrowser
    {
        private readonly BrowserEngine engine;

        public ChromiumWebBrowser(string address = "", bool automaticallyCreateBrowser = true)
        {
            engine = new BrowserEngine(this);
            if (!string.IsNullOrEmpty(address))
            {
                engine.Load(address);
            }
            if (automaticallyCreateBrowser)
            {
                engine.CreateBrowser();
            }
        }

        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart { add { engine.FrameLoadStart += value; } remove { engine.FrameLoadStart -= value; } }
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd { add { engine.FrameLoadEnd += value; } remove { engine.FrameLoadEnd -= value; } }
        public event EventHandler<LoadErrorEventArgs> LoadError { add { engine.LoadError += value; } remove { engine.LoadError -= value; } }
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged { add { engine.LoadingStateChanged += value; } remove { engine.LoadingStateChanged -= value; } }
        public event EventHandler<AddressChangedEventArgs> AddressChanged { add { engine.AddressChanged += value; } remove { engine.AddressChanged -= value; } }
        public event EventHandler BrowserInitialized { add { engine.IsBrowserInitializedChanged += value; } remove { engine.IsBrowserInitializedChanged -= value; } }

        public IRequestHandler RequestHandler { get; set; }
        public IDownloadHandler DownloadHandler { get; set; }
        public IJsDialogHandler JsDialogHandler { get; set; }
        public IKeyboardHandler KeyboardHandler { get; set; }
        public IDragHandler DragHandler { get; set; }
        public IJavascriptObjectRepository JavascriptObjectRepository { get { return engine.Repository; } }
        public bool IsBrowserInitialized { get { return engine.IsBrowserInitialized; } }
        public bool IsLoading { get { return engine.IsLoading; } }
        public string Address { get { return engine.Address; } }

        public void CreateBrowser()
        {
            engine.CreateBrowser();
        }

        public void Load(string url)
        {
            engine.Load(url);
        }

        public IBrowser GetBrowser()
        {
            return engine.Browser;
        }

        public void Dispose()
        {
            engine.Dispose();
        }
    }
}
