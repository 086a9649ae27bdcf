// Stand-in for CefSharp: the browser, frame, request and handler interfaces, enums, event
// arguments and data classes of the CefSharp namespaces that the web part names. Only the members
// it calls (and those the stand-in engine needs to call the handlers back).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace CefSharp
{
    #region browser, frame
    /// <summary>A browser control (WinForms or WPF).</summary>
    public interface IWebBrowser : IDisposable
    {
        /// <summary>
        /// CefSharp's IWebBrowser declares more events, such as console and status messages, and
        /// more handler properties. This one keeps only the four load events and five handlers.
        /// </summary>
        event EventHandler<FrameLoadStartEventArgs> FrameLoadStart;
        event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd;
        event EventHandler<LoadErrorEventArgs> LoadError;
        event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;

        IRequestHandler RequestHandler { get; set; }
        IDownloadHandler DownloadHandler { get; set; }
        IJsDialogHandler JsDialogHandler { get; set; }
        IKeyboardHandler KeyboardHandler { get; set; }
        IDragHandler DragHandler { get; set; }
        IJavascriptObjectRepository JavascriptObjectRepository { get; }
        bool IsBrowserInitialized { get; }

        void Load(string url);
        IBrowser GetBrowser();
    }

    public interface IBrowser
    {
        IFrame MainFrame { get; }
        bool IsDisposed { get; }
        void CloseBrowser(bool forceClose);
    }

    public interface IFrame
    {
        bool IsMainFrame { get; }
        string Url { get; }
        IBrowser Browser { get; }

        void LoadUrl(string url);
        void LoadRequest(IRequest request);
        IRequest CreateRequest(bool initializePostData = true);
        void ExecuteJavaScriptAsync(string code, string scriptUrl = "about:blank", int startLine = 1);
        Task<JavascriptResponse> EvaluateScriptAsync(string script, string scriptUrl = "about:blank", int startLine = 1, TimeSpan? timeout = null);
        Task<string> GetSourceAsync();
    }

    /// <summary>Window parameters for DevTools.</summary>
    public interface IWindowInfo
    {
    }

    public class JavascriptResponse
    {
        public bool Success { get; set; }
        public object Result { get; set; }
        public string Message { get; set; }
    }
    #endregion

    #region requests
    public interface IRequest
    {
        string Url { get; set; }
        string Method { get; set; }
        /// <summary>A copy: changes take effect only when assigned back.</summary>
        NameValueCollection Headers { get; set; }
        IPostData PostData { get; set; }
    }

    public interface IResponse
    {
        int StatusCode { get; }
        string StatusText { get; }
        string MimeType { get; }
        NameValueCollection Headers { get; }
    }

    public interface IPostData : IDisposable
    {
        IList<IPostDataElement> Elements { get; }
    }

    public interface IPostDataElement
    {
        PostDataElementType Type { get; }
        byte[] Bytes { get; set; }
    }

    public enum PostDataElementType { Empty, Bytes, File }

    public interface IRequestCallback : IDisposable
    {
        bool IsDisposed { get; }
        void Continue(bool allow);
        void Cancel();
    }

    public enum CefReturnValue { Cancel = 0, Continue, ContinueAsync }

    public enum CefTerminationStatus { AbnormalTermination, ProcessWasKilled, ProcessCrashed, OutOfMemory }

    /// <summary>
    /// These are six of CEF's many network error codes, with the same values CEF uses. Any other
    /// code the real library reports has no name here.
    /// </summary>
    public enum CefErrorCode
    {
        None = 0,
        Failed = -2,
        Aborted = -3,
        ConnectionRefused = -102,
        NameNotResolved = -105,
        TimedOut = -7,
    }
    #endregion

    #region handlers
    public interface IRequestHandler
    {
        bool OnBeforeBrowse(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool userGesture, bool isRedirect);
        /// <summary>
        /// CefSharp's IRequestHandler also has callbacks for authentication, certificate errors and
        /// others. A handler written against this stub implements only these three.
        /// </summary>
        IResourceRequestHandler GetResourceRequestHandler(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, bool isNavigation, bool isDownload, string requestInitiator, ref bool disableDefaultHandling);
        void OnRenderProcessTerminated(IWebBrowser chromiumWebBrowser, IBrowser browser, CefTerminationStatus status);
    }

    public interface IResourceRequestHandler : IDisposable
    {
        /// <summary>
        /// CefSharp's IResourceRequestHandler also declares callbacks for the response, resource
        /// loading, its completion and cookie access, which this stub leaves out.
        /// </summary>
        CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback);
        void OnResourceRedirect(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IResponse response, ref string newUrl);
    }

    public interface IDownloadHandler
    {
        void OnBeforeDownload(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IBeforeDownloadCallback callback);
        void OnDownloadUpdated(IWebBrowser chromiumWebBrowser, IBrowser browser, DownloadItem downloadItem, IDownloadItemCallback callback);
    }

    public interface IBeforeDownloadCallback : IDisposable
    {
        bool IsDisposed { get; }
        void Continue(string downloadPath, bool showDialog);
    }

    public interface IDownloadItemCallback : IDisposable
    {
        bool IsDisposed { get; }
        void Cancel();
        void Pause();
        void Resume();
    }

    /// <summary>A download, as the download handler sees it.</summary>
    public class DownloadItem
    {
        /// <summary>
        /// CefSharp's DownloadItem also reports the URL, byte counts, speed and more. This one
        /// carries only these six properties.
        /// </summary>
        public int Id { get; set; }
        public bool IsInProgress { get; set; }
        public bool IsComplete { get; set; }
        public bool IsCancelled { get; set; }
        public string FullPath { get; set; }
        public string SuggestedFileName { get; set; }
    }

    public enum CefJsDialogType { Alert = 0, Confirm, Prompt }

    public interface IJsDialogCallback : IDisposable
    {
        bool IsDisposed { get; }
        void Continue(bool success, string userInput = null);
    }

    public interface IJsDialogHandler
    {
        bool OnJSDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, CefJsDialogType dialogType, string messageText, string defaultPromptText, IJsDialogCallback callback, ref bool suppressMessage);
        bool OnBeforeUnloadDialog(IWebBrowser chromiumWebBrowser, IBrowser browser, string messageText, bool isReload, IJsDialogCallback callback);
        void OnResetDialogState(IWebBrowser chromiumWebBrowser, IBrowser browser);
        void OnDialogClosed(IWebBrowser chromiumWebBrowser, IBrowser browser);
    }

    public enum KeyType { RawKeyDown = 0, KeyDown, KeyUp, Char }

    [Flags]
    public enum CefEventFlags : uint
    {
        None = 0,
        CapsLockOn = 1 << 0,
        ShiftDown = 1 << 1,
        ControlDown = 1 << 2,
        AltDown = 1 << 3,
    }

    public interface IKeyboardHandler
    {
        bool OnPreKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey, ref bool isKeyboardShortcut);
        bool OnKeyEvent(IWebBrowser chromiumWebBrowser, IBrowser browser, KeyType type, int windowsKeyCode, int nativeKeyCode, CefEventFlags modifiers, bool isSystemKey);
    }

    public interface IDragHandler
    {
        /// <summary>True cancels the drag: the page does not get it.</summary>
        bool OnDragEnter(IWebBrowser chromiumWebBrowser, IBrowser browser, IDragData dragData, Enums.DragOperationsMask mask);
        void OnDraggableRegionsChanged(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IList<DraggableRegion> regions);
    }

    public interface IDragData
    {
        IList<string> FileNames { get; }
    }

    /// <summary>The data of a drag: here the dropped file names.</summary>
    public class DragData : IDragData
    {
        public DragData(IEnumerable<string> fileNames)
        {
            FileNames = new List<string>(fileNames ?? new string[0]);
        }

        public IList<string> FileNames { get; private set; }
    }

    public struct DraggableRegion
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool Draggable { get; set; }
    }

    public interface ICompletionCallback : IDisposable
    {
        bool IsDisposed { get; }
        void OnComplete();
    }
    #endregion

    #region cookies
    public class Cookie
    {
        /// <summary>
        /// CefSharp's Cookie also holds creation and last-access times, which this stub drops.
        /// </summary>
        public string Name { get; set; }
        public string Value { get; set; }
        public string Domain { get; set; }
        public string Path { get; set; }
        public bool Secure { get; set; }
        public bool HttpOnly { get; set; }
        public DateTime? Expires { get; set; }
    }

    /// <summary>Called once per cookie; disposed when the visit ends.</summary>
    public interface ICookieVisitor : IDisposable
    {
        bool Visit(Cookie cookie, int count, int total, ref bool deleteCookie);
    }

    public interface ICookieManager
    {
        /// <summary>
        /// CefSharp's ICookieManager also offers DeleteCookies and VisitAllCookies. This one has
        /// only these three methods, so a cookie is removed either by setting it again already
        /// expired or through a visitor.
        /// </summary>
        bool SetCookie(string url, Cookie cookie, ICompletionCallback callback = null);
        bool VisitUrlCookies(string url, bool includeHttpOnly, ICookieVisitor visitor);
        bool FlushStore(ICompletionCallback callback);
    }
    #endregion

    #region JavaScript binding
    public class BindingOptions
    {
        public BindingOptions()
        {
            CamelCaseJavascriptNames = true;
        }

        public bool CamelCaseJavascriptNames { get; set; }
    }

    public interface IJavascriptObjectRepository : IDisposable
    {
        /// <summary>Raised when a page asks (CefSharp.BindObjectAsync) for a name not bound yet.</summary>
        event EventHandler<JavascriptBindingEventArgs> ResolveObject;

        void Register(string name, object objectToBind, bool isAsync = false, BindingOptions options = null);
        bool IsBound(string name);
        void UnRegisterAll();
    }

    public class JavascriptBindingEventArgs : EventArgs
    {
        public JavascriptBindingEventArgs(IJavascriptObjectRepository objectRepository, string name)
        {
            ObjectRepository = objectRepository;
            ObjectName = name;
        }

        public IJavascriptObjectRepository ObjectRepository { get; private set; }
        public string ObjectName { get; private set; }
    }
    #endregion

    #region event arguments
    public class FrameLoadStartEventArgs : EventArgs
    {
        public FrameLoadStartEventArgs(IBrowser browser, IFrame frame)
        {
            Browser = browser;
            Frame = frame;
            Url = frame.Url;
        }

        public IBrowser Browser { get; private set; }
        public IFrame Frame { get; private set; }
        public string Url { get; private set; }
    }

    public class FrameLoadEndEventArgs : EventArgs
    {
        public FrameLoadEndEventArgs(IBrowser browser, IFrame frame, int httpStatusCode)
        {
            Browser = browser;
            Frame = frame;
            Url = frame.Url;
            HttpStatusCode = httpStatusCode;
        }

        public IBrowser Browser { get; private set; }
        public IFrame Frame { get; private set; }
        public string Url { get; private set; }
        public int HttpStatusCode { get; private set; }
    }

    public class LoadErrorEventArgs : EventArgs
    {
        public LoadErrorEventArgs(IBrowser browser, IFrame frame, CefErrorCode errorCode, string errorText, string failedUrl)
        {
            Browser = browser;
            Frame = frame;
            ErrorCode = errorCode;
            ErrorText = errorText;
            FailedUrl = failedUrl;
        }

        public IBrowser Browser { get; private set; }
        public IFrame Frame { get; private set; }
        public CefErrorCode ErrorCode { get; private set; }
        public string ErrorText { get; private set; }
        public string FailedUrl { get; private set; }
    }

    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(IBrowser browser, bool canGoBack, bool canGoForward, bool isLoading)
        {
            Browser = browser;
            CanGoBack = canGoBack;
            CanGoForward = canGoForward;
            IsLoading = isLoading;
        }

        public IBrowser Browser { get; private set; }
        public bool CanGoBack { get; private set; }
        public bool CanGoForward { get; private set; }
        public bool IsLoading { get; private set; }
    }

    public class AddressChangedEventArgs : EventArgs
    {
        public AddressChangedEventArgs(IBrowser browser, string address)
        {
            Browser = browser;
            Address = address;
        }

        public IBrowser Browser { get; private set; }
        public string Address { get; private set; }
    }
    #endregion
}

namespace CefSharp.Enums
{
    [Flags]
    public enum DragOperationsMask : uint
    {
        None = 0,
        Copy = 1,
        Link = 2,
        Generic = 4,
        Private = 8,
        Move = 16,
        Delete = 32,
        Every = uint.MaxValue,
    }
}
