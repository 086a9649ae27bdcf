/*
 * Request handler that WinformWebBrowser passes to SetRequestHandle. When a page's render process
 * terminates, it reloads the page on the WPF UI thread, then hides and reshows the WinForms
 * control.
 */
using SyreBex.Utils.Helpers;
using SyreBex.WebBrowser.Handlers;
using CefSharp;
using System;
using System.Windows;
using Application = System.Windows.Application;

namespace SyreBex.WebBrowser
{
    public class WinformRequestHandler : BaseRequestHandler
    {
        protected override void OnRenderProcessTerminated(IWebBrowser browserControl, IBrowser browser, CefTerminationStatus status)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                browserControl.Reload();
                // Only a WinForms control is toggled; other browser types are only reloaded.
                if (browserControl is CefSharp.WinForms.ChromiumWebBrowser control)
                {
                    control.Visible = false;
                    control.Visible = true;
                }
            }));
        }
    }
}
