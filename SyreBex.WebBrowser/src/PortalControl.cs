/*
 * Hosts the main portal page and carries script calls in both directions. Page script reaches the
 * desktop through PCExternal, a CefSharpBoundObject that raises PortalCallPCRoutedEvent on this
 * control; the constructor routes that event to the virtual OnPortalCallPC. Desktop code calls
 * page script through ExecuteScriptAsync, EvaluateScript and EvaluateScriptAsync, which all build
 * a PCExternal.PCCallPortal line with GenerateScript. Each frame load start rebinds PCExternal and
 * sets language and zoom. File drags over the page surface as the bubbling WebDragOver routed
 * event.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using SyreBex.Common.Enum;
using SyreBex.Common.EventParameter;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Utils.Helpers;
using SyreBex.Interface;
using SyreBex.WebBrowser.Handlers;
using CefSharp;
using CefSharp.WinForms;

namespace SyreBex.WebBrowser
{
    public class PortalControl : WinformWebBrowser, IPortal, IBrowserOperation
    {
        public event Action FrameLoadEndAction;

        /// <summary>
        /// Bubbling routed event that carries the file names dragged over the page.
        /// </summary>
        public static readonly RoutedEvent WebDragOverEvent =
            EventManager.RegisterRoutedEvent("WebDragOver", RoutingStrategy.Bubble,
                typeof(WebDragOverEventHandler), typeof(PortalControl));

        public event WebDragOverEventHandler WebDragOver
        {
            add { AddHandler(WebDragOverEvent, value); }
            remove { RemoveHandler(WebDragOverEvent, value); }
        }
        /// <summary>
        /// The first FrameLoadEnd clears this, so the portal-URL check there runs once per control.
        /// </summary>
        bool first = true;
        public PortalControl()
        {
            // PortalCallPC is inherited. Forwarding it lets subclasses react by overriding
            // OnPortalCallPC.
            PortalCallPC += BasePortal_PortalCallPC;
        }

        private void BasePortal_PortalCallPC(object sender, PortalCallPCEventArgs e)
        {
            OnPortalCallPC(e);
        }

        /// <summary>
        /// Empty hook. Subclasses override it to handle calls that page script makes through
        /// PCExternal.PortalCallPC.
        /// </summary>
        protected virtual void OnPortalCallPC(PortalCallPCEventArgs e)
        {
        }

        protected override void WebBrowser_Initialized(object sender, EventArgs e)
        {
            // The base call creates _webBrowserChrome, so it must run before any line here touches
            // the control.
            base.WebBrowser_Initialized(sender, e);
            _webBrowserChrome.IsBrowserInitializedChanged += _webBrowserChrome_IsBrowserInitializedChanged;

            // Replaces the drag handler that the base installed, so drags report file names back
            // to this control.
            PortalDragHandler handler = new PortalDragHandler();
            handler.WebDragOver += PortalControl_WebDragOver;
            _webBrowserChrome.DragHandler = handler;

            CefSharpSettings.LegacyJavascriptBindingEnabled = true;

            // Exposes this control's bound object to page script as PCExternal. Without camel
            // casing, script calls PortalCallPC and GetPageType by their exact .NET names.
            _webBrowserChrome.JavascriptObjectRepository.Register("PCExternal",
            new CefSharpBoundObject(this), true, new BindingOptions { CamelCaseJavascriptNames = false }); ;
        }
        private void _webBrowserChrome_IsBrowserInitializedChanged(object sender, EventArgs e)
        {
            // When page script asks for PCExternal and the repository has not bound it yet, a
            // fresh bound object is registered on demand.
            _webBrowserChrome.JavascriptObjectRepository.ResolveObject += (s1, e1) =>
            {
                var repo = e1.ObjectRepository;

                if ("PCExternal".Equals(e1.ObjectName) && !repo.IsBound("PCExternal"))
                {
                    repo.Register("PCExternal", new CefSharpBoundObject(this), true, new BindingOptions { CamelCaseJavascriptNames = false });
                }
            };
        }

        private void PortalControl_WebDragOver(IList<string> fileNames)
        {
            // Invoke moves the raise onto the WPF UI thread, which RaiseEvent needs when the drag
            // handler reports from a CefSharp thread.
            this.Dispatcher.Invoke(() =>
            {
                var eventArg = new WebDrapOverEventArgs(WebDragOverEvent, this)
                {
                    FileNames = fileNames
                };
                RaiseEvent(eventArg);
            });
        }

        protected override void OnLoaded(RoutedEventArgs e)
        {
            var msg = new RoutedEventArgs(InitCompletedRoutedEvent);
            RaiseEvent(msg);
        }

        protected override void webBrowser_FrameLoading(object sender, FrameLoadStartEventArgs e)
        {
            base.webBrowser_FrameLoading(sender, e);
            // Runs at each frame load start, so script in the newly loading document gets
            // PCExternal.
            _webBrowserChrome.GetMainFrame().ExecuteJavaScriptAsync("CefSharp.BindObjectAsync('PCExternal')",
                "about:blank");
            InitLanguage(Global.ShareData.UserPropertiesShow.Language.ToLower());
            // Chromium scales by 1.2 per zoom level, so -0.6 renders at about 90%.
            _webBrowserChrome.SetZoomLevel(-0.6);
        }

        protected override void FrameLoadEnd(Uri uri)
        {
            if (FrameLoadEndAction != null)
            {
                FrameLoadEndAction();
            }


            // Runs on the first completed load only. If Url equals PortalUrl plus the PCPORTAL
            // portal path, Refresh("about:blank") sets Url to a new value, and the Url callback
            // then navigates to a blank page.
            if (first)
            {
                first = false;
                if (Equals(Url, (InterfaceDescription.PortalUrl + ShareData.PcclientProperties.GetPortalPath(PageType.PCPORTAL))))
                {
                    Refresh("about:blank");
                }
            }
        }

        /// <summary>
        /// Fire-and-forget: no result is awaited. Invoke keeps script generation and frame access
        /// on the UI thread. Nothing runs if the Chromium control has not been created.
        /// </summary>
        public void ExecuteScriptAsync(string strProxy, string strMethodName, params object[] arrParams)
        {
            this.Dispatcher.Invoke(() =>
            {
                if (_webBrowserChrome != null)
                {
                    string script = GenerateScript(strProxy, strMethodName, arrParams);
                    _webBrowserChrome.GetMainFrame().ExecuteJavaScriptAsync(script, "about:blank");
                }
            });
        }

        /// <summary>
        /// The Wait sits inside Dispatcher.Invoke, so both the caller and the UI thread are held
        /// until the script result arrives. Returns the script value, or null on a faulted task,
        /// script failure, missing control, or a logged exception.
        /// </summary>
        public object EvaluateScript(string strProxy, string strMethodName, params object[] arrParams)
        {
            object o = null;

            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    if (_webBrowserChrome != null)
                    {
                        string script = GenerateScript(strProxy, strMethodName, arrParams);
                        _webBrowserChrome.EvaluateScriptAsync(script).ContinueWith((l) =>
                        {
                            o = l.IsFaulted == false && l.Result.Success == true ? l.Result.Result : null;
                        }).Wait();
                    }
                });
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }
            return o;
        }

        /// <summary>
        /// Non-blocking form. The task yields the script value, or null on fault or script failure.
        /// A missing control or a caught exception returns a completed null task rather than null.
        /// </summary>
        public System.Threading.Tasks.Task<object> EvaluateScriptAsync(string strProxy, string strMethodName, params object[] arrParams)
        {
            System.Threading.Tasks.Task<object> task = null;

            try
            {
                if (_webBrowserChrome != null)
                {
                    string script = GenerateScript(strProxy, strMethodName, arrParams);
                    task = _webBrowserChrome.EvaluateScriptAsync(script).ContinueWith(
                        (l) =>
                        {
                            if ((l.IsFaulted == false) && (l.Result.Success == true))
                            {
                                return l.Result.Result;
                            }
                            else
                                return null;
                        }
                        );
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
            }
            return task ?? System.Threading.Tasks.Task.FromResult<object>(null);
        }

        /// <summary>
        /// Rewrites the elements of arrParams in place, then formats the call. A string is trimmed
        /// for the check only. Unless it looks like a JSON object or array, it is single-quoted,
        /// with backslashes and quotes escaped. A bool becomes lowercase, null becomes '', and
        /// anything else uses ToString. Example: proxy p, method m and arguments ("it's", true, 5,
        /// null) give PCExternal.PCCallPortal('p','m','it\'s',true,5,'');
        /// </summary>
        private string GenerateScript(string strProxy, string strMethodName, params object[] arrParams)
        {
            string script = string.Format("'{0}'", strMethodName);
            if (arrParams != null && arrParams.Length > 0)
            {
                for (int i = 0; i < arrParams.Length; i++)
                {
                    if (arrParams[i] is string)
                    {
                        string param = arrParams[i].ToString().Trim();
                        if (!(param.StartsWith("{") && param.EndsWith("}")) && !(param.StartsWith("[") && param.EndsWith("]")))
                        {
                            arrParams[i] = string.Format("'{0}'", arrParams[i].ToString().Replace("\\", "\\\\").Replace("'", "\\'"));
                        }
                    }
                    else if (arrParams[i] is bool)
                    {
                        arrParams[i] = arrParams[i].ToString().ToLower();
                    }
                    else if (arrParams[i] == null)
                    {
                        arrParams[i] = string.Format("''", string.Empty);
                    }
                }
                script += "," + string.Join(",", arrParams);
            }

            return string.Format("PCExternal.PCCallPortal('{0}','{1}'{2});", strProxy, strMethodName, arrParams != null && arrParams.Length > 0 ? "," + string.Join(",", arrParams) : string.Empty);
        }

        /// <summary>
        /// Disposes the hosted Chromium control directly, without the cookie flush that Dispose
        /// performs.
        /// </summary>
        public void Stop()
        {
            _webBrowserChrome.Dispose();
        }

        public void ReLogin(Action callBack)
        {
            LoginWithAt("/others/login.action", callBack);
        }

        public void RefreshUrl(string url)
        {
            Refresh(url);
        }

        public void ShowDevTools()
        {
            _webBrowserChrome.ShowDevTools();
        }
    }

    /// <summary>
    /// Object bound to page script as PCExternal. Each constructor sets one host field, and
    /// PortalCallPC raises the routed event on whichever host is present.
    /// </summary>
    class CefSharpBoundObject
    {
        private WinformWebBrowser _portal;
        private WPFWebBrowser _wpfPortal;
        private string _pageName;
        /// <summary>
        /// pageName defaults to Normal and is what GetPageType returns to script.
        /// PurchaseSpaceControl passes UpSpacePage.
        /// </summary>
        public CefSharpBoundObject(WinformWebBrowser portalCtrl, string pageName = "Normal")
        {
            _portal = portalCtrl;
            _pageName = pageName;
        }

        /// <summary>
        /// Leaves _pageName null, so GetPageType returns null for WPF-hosted pages.
        /// </summary>
        public CefSharpBoundObject(WPFWebBrowser portalControl)
        {
            _wpfPortal = portalControl;
        }

        public string GetPageType()
        {
            return _pageName;
        }

        /// <summary>
        /// Called by page script. CollectionLoaded sends a messenger notification. ChangeModule
        /// with parameters writes a page-switch log with double quotes stripped, so "Sync" is
        /// logged as Sync. Every call then goes on to the routed event.
        /// </summary>
        public void PortalCallPC(string proxy, string methodName, string jsonParams)
        {
            LogHelper.WriteTraceLog(ModuleType.ModuleSpace, UpLogType.PortalCallPCType, this.GetType().Name, nameof(PortalCallPC),
                Pairing.PairedWith("proxy", proxy),
                Pairing.PairedWith("methodName", methodName));
            if ("CollectionLoaded".Equals(methodName))
            {
                Messenger.Instance().Notify("OpenSyncDiskGuideFromCollectionCommand");
            }
            if (!string.IsNullOrEmpty(jsonParams) && "ChangeModule".Equals(methodName))
            {
                OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.EventTypeNotify, OperateType.Notify,
                                                                 "GuideWindow", 1, OperationLogManger.GetExtend(Pairing.PairedWith("module", jsonParams.Replace("\"", ""))));
            }
            // Bound-object calls arrive off the UI thread, so the event args are built and raised
            // on the application dispatcher. Empty jsonParams uses the two-argument constructor.
            Application.Current.Dispatcher.Invoke(() =>
            {
                PortalCallPCEventArgs param = null;
                if (!string.IsNullOrEmpty(jsonParams))
                {
                    param = new PortalCallPCEventArgs(proxy, methodName, jsonParams);
                }
                else
                {
                    param = new PortalCallPCEventArgs(proxy, methodName);
                }
                if (_portal != null)
                {
                    param.RoutedEvent = BaseWebBrowser<ChromiumWebBrowser>.PortalCallPCRoutedEvent;
                    _portal.RaiseEvent(param);
                }
                if (_wpfPortal != null)
                {
                    param.RoutedEvent = BaseWebBrowser<ChromiumWebBrowser>.PortalCallPCRoutedEvent;
                    _wpfPortal.RaiseEvent(param);
                }
            });
        }
    }
}
