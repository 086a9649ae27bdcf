// Stand-in for CefSharp.Wpf: ChromiumWebBrowser, a WPF control over the stand-in engine
// (Engine.cs) that renders nothing, with the Address (two-way: setting it navigates, navigating
// sets it) and IsLoading dependency properties; and the WPF CefSettings.
using System;
using System.Windows;
using System.Windows.Controls;
using CefSharp.Internals;

namespace CefSharp.Wpf
{
    /// <summary>
    /// Adds nothing to CefSettingsBase here, while CefSharp's WPF CefSettings turns on windowless
    /// rendering in its constructor.
    /// </summary>
    public class CefSettings : CefSettingsBase
    {
    }

    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        public static readonly DependencyProperty AddressProperty =
            DependencyProperty.Register("Address", typeof(string), typeof(ChromiumWebBrowser),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnAddressChanged));

        public static readonly DependencyProperty IsLoadingProperty =
            DependencyProperty.Register("IsLoading", typeof(bool), typeof(ChromiumWebBrowser), new PropertyMetadata(false));

        private readonly BrowserEngine engine;
        private bool settingFromBrowser;

        public ChromiumWebBrowser()
        {
            engine = new BrowserEngine(this);
            engine.AddressChanged += (s, e) => Dispatcher.BeginInvoke(new Action(() =>
            {
                settingFromBrowser = true;
                SetCurrentValue(AddressProperty, e.Address);
                settingFromBrowser = false;
            }));
            engine.LoadingStateChanged += (s, e) => Dispatcher.BeginInvoke(new Action(() => SetCurrentValue(IsLoadingProperty, e.IsLoading)));
            Loaded += (s, e) => engine.CreateBrowser();
        }

        public event EventHandler<FrameLoadStartEventArgs> FrameLoadStart { add { engine.FrameLoadStart += value; } remove { engine.FrameLoadStart -= value; } }
        public event EventHandler<FrameLoadEndEventArgs> FrameLoadEnd { add { engine.FrameLoadEnd += value; } remove { engine.FrameLoadEnd -= value; } }
        public event EventHandler<LoadErrorEventArgs> LoadError { add { engine.LoadError += value; } remove { engine.LoadError -= value; } }
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged { add { engine.LoadingStateChanged += value; } remove { engine.LoadingStateChanged -= value; } }

        public string Address
        {
            get { return (string)GetValue(AddressProperty); }
            set { SetValue(AddressProperty, value); }
        }

        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
        }

        public IRequestHandler RequestHandler { get; set; }
        public IDownloadHandler DownloadHandler { get; set; }
        public IJsDialogHandler JsDialogHandler { get; set; }
        public IKeyboardHandler KeyboardHandler { get; set; }
        public IDragHandler DragHandler { get; set; }
        public IJavascriptObjectRepository JavascriptObjectRepository { get { return engine.Repository; } }
        public bool IsBrowserInitialized { get { return engine.IsBrowserInitialized; } }
        public bool IsDisposed { get { return engine.IsDisposed; } }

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

        private static void OnAddressChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var browser = (ChromiumWebBrowser)d;
            if (!browser.settingFromBrowser && e.NewValue != null)
            {
                browser.engine.Load((string)e.NewValue);
            }
        }
    }
}
