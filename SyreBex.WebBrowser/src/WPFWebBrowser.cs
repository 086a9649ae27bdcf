/*
 * Abstract WPF control that hosts a CefSharp ChromiumWebBrowser. The browser is created in the
 * Initialized handler, which installs the request handler and F5/F12 keys and makes the browser
 * the control's content. Loaded then focuses it and binds its loading state and address to this
 * control, so Url follows navigation and setting Url navigates. Initialized must run before
 * Loaded; otherwise Init finds no browser and skips the bindings. Both Refresh overloads raise
 * OnRefreshRoutedEvent after reloading or loading.
 */
using SyreBex.Common.EventParameter;
using SyreBex.Global;
using SyreBex.Service;
using SyreBex.Utils.Helpers;
using CefSharp;
using CefSharp.Wpf;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using SyreBex.WebBrowser.Handlers;
using SyreBex.Utils;

namespace SyreBex.WebBrowser
{
       public abstract class WPFWebBrowser :  BaseWebBrowser<ChromiumWebBrowser>
    {

        public string Url
        {
            get { return (string)this.GetValue(UrlProperty); }
            set { this.SetValue(UrlProperty, value); }
        }

        public static readonly DependencyProperty UrlProperty =
                DependencyProperty.Register(
                    "Url",
                    typeof(string),
                    typeof(WPFWebBrowser),
                    new PropertyMetadata(new PropertyChangedCallback(UrlCallBack)));

        private static void UrlCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }
        protected override void WebBrowser_Initialized(object sender, EventArgs e)
        {

            // Unsubscribing first means the browser is created only once, even if Initialized is
            // raised again.
            Initialized -= WebBrowser_Initialized;
           
            this._webBrowserChrome = new ChromiumWebBrowser();
            _webBrowserChrome.Background = Brushes.White;
            // The request handler is attached before the base initialization and before the
            // browser becomes this control's content.
            SetRequestHandle(new WPFRequestHandler());
            // Removing before adding keeps exactly one KeyDown subscription.
            _webBrowserChrome.KeyDown -= _webBrowserChrome_KeyDown;
            _webBrowserChrome.KeyDown += _webBrowserChrome_KeyDown;

            base.WebBrowser_Initialized(sender, e);

            this.Content = _webBrowserChrome;
        }
       
        private void _webBrowserChrome_KeyDown(object sender, KeyEventArgs e)
        {
            if (this._webBrowserChrome != null && e.Key == Key.F12)
            {
                (this._webBrowserChrome as IWebBrowser).ShowDevTools(null);
            }
            // F5 goes through Refresh rather than a bare reload, so OnRefreshRoutedEvent is raised
            // as well.
            if (this._webBrowserChrome != null && e.Key == Key.F5)
            {
                Refresh();
            }
        }
        public void Refresh()
        {
            _webBrowserChrome.Reload();
            RoutedEventArgs routedEventArgs = new RoutedEventArgs(OnRefreshRoutedEvent);
            this.RaiseEvent(routedEventArgs);
        }
        protected void BindData()
        {
            // OneWayToSource pushes the browser's loading state into this control's IsLoading and
            // never writes it back.
            this._webBrowserChrome.SetBinding(ChromiumWebBrowser.IsLoadingProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath("IsLoading"),
                Mode = BindingMode.OneWayToSource,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });

            // TwoWay keeps Url and the browser's Address in step: a navigation updates Url, and
            // assigning Url makes the browser navigate.
            this._webBrowserChrome.SetBinding(ChromiumWebBrowser.AddressProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath("Url"),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            });
        }

        protected void Init(string webServerUrl)
        {
            // When the browser has not been created yet, neither focus nor bindings are set up.
            if (_webBrowserChrome != null)
            {
                this._webBrowserChrome.Focus();
                this.BindData();
            }

        }

       

        protected override void WebBrowser_Loaded(object sender, RoutedEventArgs e)
        {
            base.WebBrowser_Loaded(sender, e);
            Init(this.Url);
        }

        public override void Dispose()
        {
            // The IsDisposed check makes a second call do nothing.
            if (_webBrowserChrome != null && !_webBrowserChrome.IsDisposed)
            {
                this._webBrowserChrome.Dispose();
            }
        }

        public override void Refresh(string url)
        {
            // BeginInvoke marshals onto the UI thread and returns at once, so the load and the
            // routed event happen after this method returns.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Any load in progress is stopped before Url is set and the main frame is loaded
                // with the new address.
                _webBrowserChrome.Stop();
                Url = url;
            _webBrowserChrome.GetMainFrame().LoadUrl(url);
                RoutedEventArgs routedEventArgs = new RoutedEventArgs(OnRefreshRoutedEvent);
                this.RaiseEvent(routedEventArgs);
            }));
        }

        /// <summary>
        /// The base class receives null here; the browser itself is created later in
        /// WebBrowser_Initialized.
        /// </summary>
        protected WPFWebBrowser() : base(null)
        {

        }
    }
}
