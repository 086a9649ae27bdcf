/*
 * Filters login requests. The forget-password page opens outside the app, and pcHomeTransit URLs
 * go to the GetAuthCode callback. Both are cancelled; everything else loads.
 */
using SyreBex.Utils.Helpers;
using SyreBex.WebBrowser.Base;
using CefSharp;
using System;

namespace SyreBex.WebBrowser
{
    public class ThirdPartResourceHandle : CefSharpSchemeHandler
    {
        public ThirdPartResourceHandle(Action<string> GetAuthCode) : base(GetAuthCode)
        {
        }

        protected override CefReturnValue OnBeforeResourceLoad(IWebBrowser chromiumWebBrowser, IBrowser browser, IFrame frame, IRequest request, IRequestCallback callback)
        {
            SetProxy(browser);
            var uri = new Uri(request.Url);
            if (uri.AbsolutePath == "/CAS/portal/resetPwd/forgetbyid.html")
            {
                // Process.Start hands the URL to the system's default handler.
                System.Diagnostics.Process.Start(uri.ToString());
                return CefReturnValue.Cancel;
            }
            else if (uri.LocalPath.Contains("/pcHomeTransit"))
            {
                LogHelper.WriteNetLog("[Chrome]:" + uri.GetLeftPart(UriPartial.Path));
                GetAuthCode?.Invoke(request.Url);
                return CefReturnValue.Cancel;
            }
            else
            {
                return CefReturnValue.Continue;
            }
        }
    }
}
