/*
 * Runs before each resource request in a CefSharp browser loads. It adds the shared default
 * headers, plus an encrypted client-info header for whitelisted hosts, then matches the request's
 * path against login and portal pages. Some requests are opened in the system browser or handed to
 * a callback and cancelled. Others only fire a callback, such as the auto-login flag and user name
 * read from the page by script, logout, login start or auth-code capture. Callbacks come from the
 * constructors and are skipped when null; requests that are not cancelled continue loading.
 */
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Service;
using SyreBex.Utils.Helpers;
using CefSharp;
using CefSharp.Handler;
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Windows.Resources;

namespace SyreBex.WebBrowser.Base
{
    public class CefSharpSchemeHandler : ResourceRequestHandler
    {
        private event Action<bool> IsAutoLogin;
        private event Action<string> GetUserName;
        private event Action Logout;
        private Action<string> ShowInOtherTab;
        private event Action BeginLogin;
        /// <summary>
        /// Unlike the other callbacks this one is protected, and it is the only one the
        /// single-argument constructor sets.
        /// </summary>
        protected Action<string>  GetAuthCode;
        /// <summary>
        /// With no callbacks set, every path branch below only decides whether the request is
        /// cancelled or continues.
        /// </summary>
        public CefSharpSchemeHandler() { }

        public CefSharpSchemeHandler(Action<string> GetAuthCode)
        {
            this.GetAuthCode = GetAuthCode;
        }

        /// <summary>
        /// Each argument is stored in its same-named field; the BeginLoginm parameter feeds the
        /// BeginLogin event.
        /// </summary>
        public CefSharpSchemeHandler(Action<string> ShowInOtherTab, Action<bool> IsAutoLogin, Action<string> GetUserName, Action Logout,Action BeginLoginm,Action<string> GetAuthCode)
        {
            this.ShowInOtherTab = ShowInOtherTab;
            this.GetUserName = GetUserName;
            this.Logout = Logout;
            this.BeginLogin = BeginLoginm;
            this.GetAuthCode = GetAuthCode;
            this.IsAutoLogin = IsAutoLogin;
        }
        protected override CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
        {
            SetProxy(browser);
            NameValueCollection headers = request.Headers;
            //设置设备信息http头
            foreach (var header in HttpsHeader.DefaultHeaders)
            {
                // The device-name and ClientIP headers are sent only while
                // ShareData.IsCheckArgeementStatus is true; every other default header is always
                // applied.
                if (ShareData.IsCheckArgeementStatus == true || (!header.Key.Equals("x-hw-device-name")&&!header.Key.Equals("ClientIP")))
                {
                    if ("User-Agent".Equals(header.Key))
                    {
                        // The User-Agent is rewritten only when the request already has one that
                        // does not yet contain the default value, so a request seen twice is not
                        // prefixed twice. The result is default value, a space, the original
                        // agent, then a suffix carrying the client version.
                        if (headers["User-Agent"] != null && !headers["User-Agent"].Contains(header.Value))
                        {
                            headers["User-Agent"] = header.Value + " " +headers["User-Agent"] + ";GalvorioMessager;cversion=pc_"+ShareData.UserPropertiesShow.Version + ";Version=12000;package=com.galvorio.cloud.pc";
                        }
                    }
                    else
                    {
                        // NameValueCollection.Add appends, so a key the request already carries
                        // gets a second value rather than being replaced.
                        headers.Add(header.Key, header.Value);
                    }

                }
            }

            #region |门户999代理请求增加头字段X-Galvorio-Client-Info|

            // All host and path checks below use this one parsed Uri.
            var requestUriString = new Uri(request.Url);
            // The header is set only for whitelisted hosts and only when OriginSN is non-null, not
            // blank and not the text "null" in any case. The indexer replaces any existing value.
            if (HttpsHeader.DomainwhiteList != null && HttpsHeader.DomainwhiteList.Contains(requestUriString.Host) && OSHelper.OriginSN != null && !string.IsNullOrEmpty(OSHelper.OriginSN.Trim()) && !OSHelper.OriginSN.ToLower().Equals("null"))
            {
                headers["X-Galvorio-Client-Info"] = HttpsHeader.EncryptDeviceInfo;
            }
            #endregion
            // The modified collection is assigned back because that assignment is what puts the
            // new headers on the outgoing request.
            request.Headers = headers;
            if (requestUriString.AbsolutePath == "/CAS/portal/resetPwd/forgetbyid.html")
            {

                // Process.Start with a URL hands it to the system's default handler; cancelling
                // keeps the page out of the embedded browser.
                Process.Start(requestUriString.ToString());
                return CefReturnValue.Cancel;
            }

            // Both scripts run asynchronously, and their ContinueWith callbacks fire after this
            // method has returned, while the request itself continues. The first reports whether
            // any span with class "on" exists; the second reads the login_userName input.
            if (requestUriString.LocalPath.Contains("/CAS/ajaxHandler/remoteLogin"))
            {

                //是否自动登录，发送自动登录请求携带此参数标志
                frame.EvaluateScriptAsync("(function(){if($('span.on').length > 0) return true; else return false;  })()", request.Url, 1, null).ContinueWith(t =>
                {
                    if (!t.IsFaulted)
                    {
                        IsAutoLogin?.Invoke((bool)t.Result.Result);
                    }
                });
                frame.EvaluateScriptAsync("(function(){ return document.getElementById('login_userName').value;})()", request.Url, 1, null).ContinueWith(t =>
                {
                    if (!t.IsFaulted)
                    {
                        GetUserName?.Invoke((string)t.Result.Result);
                    }

                });

            }
            //登录和扫码登录跳转到首页，此时获取Coding code
            if (requestUriString.LocalPath.Contains("/pcHomeTransit"))
            {
       
                // Only scheme, host and path are logged, so the query string never reaches the
                // log, but GetAuthCode receives the full URL.
                LogHelper.WriteNetLog($"[Chrome]:{requestUriString.GetLeftPart(UriPartial.Path)}");
                GetAuthCode?.Invoke(request.Url);

                // The transit page is never loaded; what happens next is left entirely to the
                // GetAuthCode callback.
                return CefReturnValue.Cancel;
            }
            if (requestUriString.LocalPath.Contains("/homeTransit"))
            {
                LogHelper.WriteNetLog($"[Chrome]:{request.Url}");
            }

            // Logout and BeginLogin are notifications only; these requests still load. Both use
            // exact, case-sensitive path equality.
            if (requestUriString.AbsolutePath.Equals("/portalLogout"))
            {
                Logout?.Invoke();
            }
            if (requestUriString.AbsolutePath.Equals("/CAS/IDM_W/ajaxHandler/remoteLogin"))
            {
                BeginLogin?.Invoke();
            }
            //打开新窗口
            if (requestUriString.AbsolutePath.Contains("/portal/userRegister/regbyphone.html")
                    || requestUriString.AbsolutePath.Contains("/portal/resetPwd/forgetbyid.html")
                    || requestUriString.AbsolutePath.Contains("/portal/securitycenter/securityCenter.html")
                    || requestUriString.AbsolutePath.Contains("/portal/appealSelf/applyChangeAccount.html")
                    || requestUriString.AbsolutePath.Contains("/portal/faq"))
            {

                // These are substring matches, so any path containing one of these segments, such
                // as "/x/portal/faq/list", also opens externally and is cancelled.
                Process.Start(requestUriString.ToString());
                return CefReturnValue.Cancel;
            }
            //QQ、微信、微博授权登录时，重新打开一个登录窗口
            if (requestUriString.AbsolutePath.Equals("/CAS/weixin/authorize")
                || requestUriString.AbsolutePath.Equals("/CAS/weibo/authorize")
                || requestUriString.AbsolutePath.Equals("/CAS/qq/authorize"))
            {
                // Third-party authorize requests are passed with their full URL to ShowInOtherTab
                // and cancelled here; with no callback set they are simply cancelled.
                ShowInOtherTab?.Invoke(request.Url);
                return CefReturnValue.Cancel;
            }
            // This method answers synchronously, so the callback is not needed for a deferred
            // decision and is disposed here.
            if (!callback.IsDisposed)
            {
                using (callback)
                {
                    //Method types are commonly GET or POST but others are supported.
                    if (request.Method == "POST")
                    {
                        using (var postData = request.PostData)
                        {
                            //It is also possible to get post data here
                            if (postData != null)
                            {
                                var elements = postData.Elements;
                                var charSet = request.GetCharSet();
                                foreach (var element in elements)
                                {
                                    if (element.Type == PostDataElementType.Bytes)
                                    {
                                        var body = element.GetBody(charSet);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached only when no branch above cancelled the request.
            return CefReturnValue.Continue;
        }

        /// <summary>
        /// On every redirect the auto-login flag is re-read from the current page. newUrl is left
        /// untouched, so the redirect proceeds as issued.
        /// </summary>
        protected override void OnResourceRedirect(IWebBrowser browserControl, IBrowser browser, IFrame frame, IRequest request, IResponse response, ref string newUrl)
        {
            //是否自动登录，发送自动登录请求携带此参数标志
            frame.EvaluateScriptAsync("(function(){if($('span.on').length > 0) return true; else return false;  })()", request.Url, 1, null).ContinueWith(t =>
            {
                // The result and its value are null-checked before the cast, so a script that
                // returns nothing raises no callback.
                if (!t.IsFaulted && t.Result != null && t.Result.Result != null)
                {
                    IsAutoLogin?.Invoke((bool)t.Result.Result);
                }
            });
        }
        protected override void Dispose()
        {
            base.Dispose();
        }

        protected void SetProxy(IBrowser browser)
        {
        }
    }
}
