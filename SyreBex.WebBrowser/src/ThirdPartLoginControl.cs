/*
 * WinForms browser for third-party login. Its request handler's GetAuthCode event feeds the base's
 * RequestHandler_GetAuthCodeAsync.
 */
using SyreBex.WebBrowser.Handlers;

namespace SyreBex.WebBrowser
{
    public class ThirdPartLoginControl : WinformWebBrowser
    {
        public ThirdPartLoginControl():base()
        {

        }

        /// <summary>
        /// Ignores the handler passed in. Removing before adding keeps a single subscription.
        /// </summary>
        protected override void SetRequestHandle(BaseRequestHandler baseRequest)
        {
            ThirdPartRequestHandler handle = new ThirdPartRequestHandler();
            _webBrowserChrome.RequestHandler = handle;
            handle.GetAuthCode -= RequestHandler_GetAuthCodeAsync;
            handle.GetAuthCode += RequestHandler_GetAuthCodeAsync;
        }
    }
}
