// Stand-in for CefSharp.WinForms.ChromiumWebBrowser: a WinForms control over the stand-in engine
// (Engine.cs). It paints nothing. The browser is created with the control's handle, as CefSharp's
// is; keys and file drags that reach the control go to the keyboard and drag handlers.
using System;
using System.Windows.Forms;
using CefSharp.Internals;

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        private readonly BrowserEngine engine;

        public ChromiumWebBrowser()
        {
            engine = new BrowserEngine(this);
            AllowDrop = true;
        }

        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart { add { engine.FrameLoadStart += value; } remove { engine.FrameLoadStart -= value; } }
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd { add { engine.FrameLoadEnd += value; } remove { engine.FrameLoadEnd -= value; } }
        public event EventHandler<LoadErrorEventArgs> LoadError { add { engine.LoadError += value; } remove { engine.LoadError -= value; } }
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged { add { engine.LoadingStateChanged += value; } remove { engine.LoadingStateChanged -= value; } }
        public event EventHandler<AddressChangedEventArgs> AddressChanged { add { engine.AddressChanged += value; } remove { engine.AddressChanged -= value; } }
        public event EventHandler IsBrowserInitializedChanged { add { engine.IsBrowserInitializedChanged += value; } remove { engine.IsBrowserInitializedChanged -= value; } }

        public IRequestHandler RequestHandler { get; set; }
        public IDownloadHandler DownloadHandler { get; set; }
        public IJsDialogHandler JsDialogHandler { get; set; }
        public IKeyboardHandler KeyboardHandler { get; set; }
        public IDragHandler DragHandler { get; set; }
        public IJavascriptObjectRepository JavascriptObjectRepository { get { return engine.Repository; } }
        public bool IsBrowserInitialized { get { return engine.IsBrowserInitialized; } }
        public bool IsLoading { get { return engine.IsLoading; } }
        public string Address { get { return engine.Address; } }

        public void Load(string url)
        {
            engine.Load(url);
        }

        public IBrowser GetBrowser()
        {
            return engine.Browser;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            engine.CreateBrowser();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            var handler = KeyboardHandler;
            if (handler != null)
            {
                var flags = (e.Shift ? CefEventFlags.ShiftDown : 0) | (e.Control ? CefEventFlags.ControlDown : 0) | (e.Alt ? CefEventFlags.AltDown : 0);
                bool isShortcut = false;
                // Only key-down reaches the handler, with native key code 0 and the shortcut flag
                // dropped, and OnKeyEvent runs at once when OnPreKeyEvent declines; in CefSharp,
                // CEF also reports key-up and char events and calls OnKeyEvent only after the page
                // leaves the key unhandled.
                e.Handled = handler.OnPreKeyEvent(this, GetBrowser(), KeyType.RawKeyDown, e.KeyValue, 0, flags, e.Alt, ref isShortcut)
                    || handler.OnKeyEvent(this, GetBrowser(), KeyType.RawKeyDown, e.KeyValue, 0, flags, e.Alt);
            }
            base.OnKeyDown(e);
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            var handler = DragHandler;
            var files = e.Data?.GetData(DataFormats.FileDrop) as string[];
            // Always passes DragOperationsMask.Every, where CefSharp passes the operations the
            // drag source allows.
            bool cancel = handler != null && handler.OnDragEnter(this, GetBrowser(), new DragData(files), Enums.DragOperationsMask.Every);
            e.Effect = cancel ? DragDropEffects.None : DragDropEffects.Copy;
            base.OnDragEnter(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                engine.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
