/*
 * When a browser's render process terminates, reloads the page on the WPF UI thread. It then
 * switches a ChromiumWebBrowser control to Collapsed and back to Visible so WPF lays it out and
 * draws it again. Dispatcher.Invoke is synchronous, so the calling thread waits until this work
 * finishes.
 */
using CefSharp;
using CefSharp.Wpf;
using SyreBex.WebBrowser.Handlers;
using System.Windows;
using System;

namespace SyreBex.WebBrowser
{
    public class WPFRequestHandler : BaseRequestHandler
    {
        protected override void OnRenderProcessTerminated(IWebBrowser browserControl, IBrowser browser, CefTerminationStatus status)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() => 
            {
                browserControl.Reload();
                var control = browserControl as ChromiumWebBrowser;
                if (control != null)
                {
                    control.Visibility = System.Windows.Visibility.Collapsed;
                    control.Visibility = System.Windows.Visibility.Visible;
                }

            }));
        }
    }
}
