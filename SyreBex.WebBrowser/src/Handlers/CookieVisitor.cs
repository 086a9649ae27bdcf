using CefSharp;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using SyreBex.Utils.Helpers;

namespace SyreBex.WebBrowser.Handlers
{
    /// <summary>
    /// Collects the browser's cookies for a URL as System.Net cookies keyed by name, for HTTP
    /// requests that must carry the portal session (contact export).
    /// </summary>
    public class CookieVisitor : ICookieVisitor
    {
        private TaskCompletionSource<bool> _visiting;

        public Dictionary<string, System.Net.Cookie> AllCookies { get; } = new Dictionary<string, System.Net.Cookie>();

        /// <summary>
        /// Refills AllCookies (the same dictionary) with the cookies the manager holds for the URL;
        /// the task ends when the visit has ended.
        /// </summary>
        public Task VisitAsync(ICookieManager manager, string url)
        {
            var visiting = new TaskCompletionSource<bool>();
            lock (AllCookies)
            {
                AllCookies.Clear();
                _visiting = visiting;
            }
            if (!manager.VisitUrlCookies(url, true, this))
            {
                visiting.TrySetResult(false);
            }
            return visiting.Task;
        }

        public bool Visit(CefSharp.Cookie cookie, int count, int total, ref bool deleteCookie)
        {
            try
            {
                lock (AllCookies)
                {
                    AllCookies[cookie.Name] = new System.Net.Cookie(cookie.Name, cookie.Value, cookie.Path, cookie.Domain);
                }
            }
            catch (CookieException ex)
            {
                LogHelper.WriteErrorLog(ex);
            }
            return true;
        }

        /// <summary>
        /// The cookie manager disposes the visitor when a visit ends.
        /// </summary>
        public void Dispose()
        {
            lock (AllCookies)
            {
                _visiting?.TrySetResult(true);
            }
        }
    }
}
