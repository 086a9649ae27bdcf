// Stand-in for CefSharp's global parts: Cef (initialize, cookie manager, shutdown), the settings
// classes, and the extension methods the web part calls on browsers, requests and post data.
// The global cookie manager keeps the cookies that pages set and sends them back; FlushStore writes
// the persistent ones to <cache>/Cookies, which Cef.Initialize reads again.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CefSharp.Internals;

namespace CefSharp
{
    public static class Cef
    {
        private static readonly CookieManager cookieManager = new CookieManager();

        public static bool IsInitialized { get; private set; }

        internal static CefSettingsBase Settings { get; private set; }

        /// <summary>
        /// Takes the settings; there is no browser process or native library to check.
        /// </summary>
        public static bool Initialize(CefSettingsBase settings, bool performDependencyCheck = true)
        {
            if (IsInitialized)
            {
                throw new InvalidOperationException("Cef can only be initialized once per process.");
            }
            Settings = settings;
            cookieManager.Load(settings.CachePath ?? settings.RootCachePath);
            IsInitialized = true;
            return true;
        }

        /// <summary>The stand-in draws no windows of its own, so there is nothing to scale.</summary>
        public static void EnableHighDPISupport()
        {
        }

        public static ICookieManager GetGlobalCookieManager()
        {
            return cookieManager;
        }

        public static void Shutdown()
        {
            if (IsInitialized)
            {
                cookieManager.FlushStore(null);
                IsInitialized = false;
            }
        }
    }

    public enum LogSeverity { Default = 0, Verbose, Info, Warning, Error, Fatal, Disable = 99 }

    public class CommandLineArgDictionary : Dictionary<string, string>
    {
    }

    public class CefSettingsBase
    {
        public CefSettingsBase()
        {
            CefCommandLineArgs = new CommandLineArgDictionary();
            MultiThreadedMessageLoop = true;
        }

        public string RootCachePath { get; set; }
        public string CachePath { get; set; }
        public string LocalesDirPath { get; set; }
        public string BrowserSubprocessPath { get; set; }
        public string Locale { get; set; }
        public string AcceptLanguageList { get; set; }
        public string UserAgent { get; set; }
        public bool MultiThreadedMessageLoop { get; set; }
        public LogSeverity LogSeverity { get; set; }
        public CommandLineArgDictionary CefCommandLineArgs { get; private set; }

        /// <summary>Adds the switches CefSharp adds for fast off-screen rendering.</summary>
        public void SetOffScreenRenderingBestPerformanceArgs()
        {
            CefCommandLineArgs["disable-gpu"] = "1";
            CefCommandLineArgs["disable-gpu-compositing"] = "1";
            CefCommandLineArgs["enable-begin-frame-scheduling"] = "1";
            CefCommandLineArgs["disable-gpu-vsync"] = "1";
        }
    }

    public static class CefSharpSettings
    {
        public static bool LegacyJavascriptBindingEnabled { get; set; }
        public static bool SubprocessExitIfParentProcessClosed { get; set; }
    }

    public static class WebBrowserExtensions
    {
        public static IFrame GetMainFrame(this IWebBrowser browser)
        {
            return browser.GetBrowser().MainFrame;
        }

        public static void Reload(this IWebBrowser browser)
        {
            ((Browser)browser.GetBrowser()).Engine.Reload();
        }

        public static void Stop(this IWebBrowser browser)
        {
            ((Browser)browser.GetBrowser()).Engine.Stop();
        }

        /// <summary>There are no DevTools without Chromium: the request is only traced.</summary>
        public static void ShowDevTools(this IWebBrowser browser, IWindowInfo windowInfo = null, int inspectElementAtX = 0, int inspectElementAtY = 0)
        {
            System.Diagnostics.Trace.WriteLine("[CefSharp stand-in] DevTools requested for " + browser.GetMainFrame().Url);
        }

        public static void SetZoomLevel(this IWebBrowser browser, double zoomLevel)
        {
            ((Browser)browser.GetBrowser()).ZoomLevel = zoomLevel;
        }

        public static Task<JavascriptResponse> EvaluateScriptAsync(this IWebBrowser browser, string script, TimeSpan? timeout = null)
        {
            return browser.GetMainFrame().EvaluateScriptAsync(script, "about:blank", 1, timeout);
        }

        /// <summary>Loads the HTML as a data: URL, as CefSharp does.</summary>
        public static void LoadHtml(this IWebBrowser browser, string html, bool base64Encode = false)
        {
            string url = base64Encode
                ? "data:text/html;base64," + Convert.ToBase64String(Encoding.UTF8.GetBytes(html))
                : "data:text/html," + Uri.EscapeDataString(html);
            browser.Load(url);
        }
    }

    public static class RequestExtensions
    {
        /// <summary>The charset of the request's Content-Type header, or null.</summary>
        public static string GetCharSet(this IRequest request)
        {
            string contentType = request.Headers["Content-Type"];
            if (string.IsNullOrEmpty(contentType))
            {
                return null;
            }
            foreach (var part in contentType.Split(';'))
            {
                var pair = part.Trim().Split(new[] { '=' }, 2);
                if (pair.Length == 2 && pair[0].Trim().Equals("charset", StringComparison.OrdinalIgnoreCase))
                {
                    return pair[1].Trim().Trim('"');
                }
            }
            return null;
        }
    }

    public static class PostDataExtensions
    {
        public static string GetBody(this IPostDataElement element, string charSet = null)
        {
            if (element.Bytes == null)
            {
                return string.Empty;
            }
            Encoding encoding = Encoding.UTF8;
            if (!string.IsNullOrEmpty(charSet))
            {
                try { encoding = Encoding.GetEncoding(charSet); } catch (ArgumentException) { }
            }
            return encoding.GetString(element.Bytes);
        }
    }
}

namespace CefSharp.Internals
{
    /// <summary>
    /// The global cookie store: cookies set by responses or SetCookie, matched to requests by
    /// domain, path, Secure and expiry the way browsers match them.
    /// </summary>
    internal class CookieManager : ICookieManager
    {
        private readonly List<Cookie> cookies = new List<Cookie>();
        private string folder;

        public bool SetCookie(string url, Cookie cookie, ICompletionCallback callback = null)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || string.IsNullOrEmpty(cookie.Name))
            {
                return false;
            }
            var copy = new Cookie
            {
                Name = cookie.Name,
                Value = cookie.Value ?? string.Empty,
                Domain = string.IsNullOrEmpty(cookie.Domain) ? uri.Host : cookie.Domain,
                Path = string.IsNullOrEmpty(cookie.Path) ? "/" : cookie.Path,
                Secure = cookie.Secure,
                HttpOnly = cookie.HttpOnly,
                Expires = cookie.Expires,
            };
            lock (cookies)
            {
                cookies.RemoveAll(c => c.Name == copy.Name && string.Equals(c.Domain, copy.Domain, StringComparison.OrdinalIgnoreCase) && c.Path == copy.Path);
                if (copy.Expires == null || copy.Expires > DateTime.Now)
                {
                    cookies.Add(copy);
                }
            }
            Complete(callback);
            return true;
        }

        public bool VisitUrlCookies(string url, bool includeHttpOnly, ICookieVisitor visitor)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return false;
            }
            Visit(uri, includeHttpOnly, visitor);
            return true;
        }

        public bool FlushStore(ICompletionCallback callback)
        {
            if (folder != null)
            {
                try
                {
                    Directory.CreateDirectory(folder);
                    List<string> lines;
                    lock (cookies)
                    {
                        lines = cookies.Where(c => c.Expires != null && c.Expires > DateTime.Now)
                            .Select(c => string.Join("\t", c.Name, c.Value, c.Domain, c.Path, c.Secure, c.HttpOnly,
                                c.Expires.Value.ToUniversalTime().Ticks.ToString(CultureInfo.InvariantCulture)))
                            .ToList();
                    }
                    // CEF keeps its cookies in a database under the cache path. This stub instead
                    // writes one tab-separated text line per unexpired cookie that has an expiry,
                    // and Load reads only that format.
                    File.WriteAllLines(Path.Combine(folder, "Cookies"), lines);
                }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            }
            Complete(callback);
            return true;
        }

        /// <summary>Reads the persistent cookies that FlushStore wrote into this cache folder.</summary>
        internal void Load(string cacheFolder)
        {
            folder = cacheFolder;
            string file = cacheFolder == null ? null : Path.Combine(cacheFolder, "Cookies");
            if (file == null || !File.Exists(file))
            {
                return;
            }
            foreach (var line in File.ReadAllLines(file))
            {
                var f = line.Split('\t');
                if (f.Length != 7)
                {
                    continue;
                }
                var cookie = new Cookie
                {
                    Name = f[0], Value = f[1], Domain = f[2], Path = f[3],
                    Secure = bool.Parse(f[4]), HttpOnly = bool.Parse(f[5]),
                    Expires = new DateTime(long.Parse(f[6], CultureInfo.InvariantCulture), DateTimeKind.Utc).ToLocalTime(),
                };
                lock (cookies)
                {
                    if (cookie.Expires > DateTime.Now)
                    {
                        cookies.Add(cookie);
                    }
                }
            }
        }

        /// <summary>The cookies a request to this URL carries.</summary>
        internal List<Cookie> GetCookies(Uri uri, bool includeHttpOnly)
        {
            lock (cookies)
            {
                cookies.RemoveAll(c => c.Expires != null && c.Expires <= DateTime.Now);
                return cookies.Where(c => uri == null || Matches(c, uri)).Where(c => includeHttpOnly || !c.HttpOnly).ToList();
            }
        }

        /// <summary>Takes the cookies a response set (parsed by System.Net).</summary>
        internal void Store(Uri uri, System.Net.CookieCollection received)
        {
            foreach (System.Net.Cookie c in received)
            {
                SetCookie(uri.ToString(), new Cookie
                {
                    Name = c.Name,
                    Value = c.Value,
                    Domain = c.Domain,
                    Path = c.Path,
                    Secure = c.Secure,
                    HttpOnly = c.HttpOnly,
                    Expires = c.Expires == DateTime.MinValue ? (DateTime?)null : c.Expires,
                });
            }
        }

        private static bool Matches(Cookie c, Uri uri)
        {
            string host = uri.Host;
            string domain = c.Domain ?? string.Empty;
            // A Domain without a leading dot matches only that exact host here. CEF treats a
            // cookie set with any non-empty domain as a domain cookie, stores it with a leading
            // dot and sends it to subdomains too; only an empty domain makes a host cookie there.
            bool domainOk = domain.StartsWith(".")
                ? host.Equals(domain.Substring(1), StringComparison.OrdinalIgnoreCase) || host.EndsWith(domain, StringComparison.OrdinalIgnoreCase)
                : host.Equals(domain, StringComparison.OrdinalIgnoreCase);
            string path = string.IsNullOrEmpty(c.Path) ? "/" : c.Path;
            // Path matching is a plain prefix test, so a cookie for /app is also sent to
            // /application. Browsers following RFC 6265 require the match to end at a slash or at
            // the end of the cookie's path.
            return domainOk && uri.AbsolutePath.StartsWith(path, StringComparison.Ordinal)
                && (!c.Secure || uri.Scheme == Uri.UriSchemeHttps);
        }

        private void Visit(Uri uri, bool includeHttpOnly, ICookieVisitor visitor)
        {
            var found = GetCookies(uri, includeHttpOnly);
            Task.Run(() =>
            {
                using (visitor)
                {
                    for (int i = 0; i < found.Count; i++)
                    {
                        bool delete = false;
                        bool goOn = visitor.Visit(found[i], i, found.Count, ref delete);
                        if (delete)
                        {
                            lock (cookies) cookies.Remove(found[i]);
                        }
                        if (!goOn)
                        {
                            break;
                        }
                    }
                }
            });
        }

        private static void Complete(ICompletionCallback callback)
        {
            if (callback != null)
            {
                Task.Run(() => { if (!callback.IsDisposed) callback.OnComplete(); });
            }
        }
    }
}
