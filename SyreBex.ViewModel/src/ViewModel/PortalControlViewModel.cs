/*
 * Connects an embedded portal web page to the desktop client: it keeps the browser on a logged-in
 * page and tells the view which portal page is showing. Setting ChangedUrl runs UrlChanged, which
 * either spots the portal login page and starts ReLogin, or matches the URL to a PageType and
 * raises PageTypeChanged and VisibilityChanged. OnNavigated handles the browser landing on
 * /pcHome: it reads fresh tokens into ShareData.UserInfo, resets the login state and sends the
 * browser back to the current page. ReLogin, ReLoginCount and _isLogin are shared by both paths.
 * The two commands carry calls between the portal and the PC, by reflection in one direction and
 * through PCCallPortalRequest in the other.
 */
using SyreBex.Common.EventParameter;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Service.Static;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using SyreBex.Common.Enum;
using SyreBex.Model.ServiceModel.Portal;
using System.Xml;

namespace SyreBex.ViewModel
{
    public class PortalControlViewModel : BindableBase
    {
        /// <summary>
        /// Namespace prefix that PortalCallPCEvent joins with e.Proxy to find a type by its full
        /// name in the executing assembly.
        /// </summary>
        const string BUSSINESS_PATH = "SyreBex.Portal.Business";
        #region Variables
        private string _url;
        private string _changedUrl;
        private Dictionary<string, Cookie> _cookies;
        public bool StopRef;
        /// <summary>
        /// 重新登录的次数
        /// </summary>
        private int ReLoginCount = 0;
        #endregion

        #region Commands
        #endregion

        #region Properties
        public RelayCommand<PCCallPortalEventArgs> PCCallPortalCommand { get; set; }
        public RelayCommand<PortalCallPCEventArgs> PortalCallPCCommand { get; set; }
        public InteractionRequest<Notification> PopupRequest { get; private set; }
        public InteractionRequest<Notification> BrowserRequest { get; private set; }
        public event Action<bool> VisibilityChanged;
        public event Action<PageType> PageTypeChanged;
        /// <summary>
        /// Cleared by UrlChanged when the login page appears and set again by OnNavigated on
        /// /pcHome; while false, a mapped page does not raise VisibilityChanged(true) or reset
        /// ReLoginCount.
        /// </summary>
        private bool _isLogin = true;
        /// <summary>
        /// Raised with FailedUrl and ErrorCode when the tokens cannot be read or ReLogin gives up;
        /// the view decides how to show it.
        /// </summary>
        public event Action<NavigateErrorEventArgs> NavigteErrorAction;
        /// <summary>
        /// 初始化云平台的路径
        /// </summary>
        public String Url
        {
            get { return _url; }
            set
            {
                SetProperty(ref _url, value);
            }
        }



        /// <summary>
        /// The setter stores the value, logs it, then calls UrlChanged; UrlChanged is async void,
        /// so the setter can return before a ReLogin it starts has finished.
        /// </summary>
        public string ChangedUrl
        {
            get { return _changedUrl; }
            set
            {
                SetProperty(ref _changedUrl, value);
                LogHelper.WriteEndTraceLog(ModuleType.Portal, UpLogType.BI, GetType().Name, "PortalControlViewModel.ChangeURl", value);
                UrlChanged(value);
            }
        }

        public Dictionary<string, Cookie> Cookies 
        {
            get { return _cookies; }
            set
            {
                SetProperty(ref _cookies, value);
            }
        }
        #endregion
        #region Constructors
        /// <summary>
        /// The url goes straight into the field, so no change notification fires for the starting
        /// value.
        /// </summary>
        public PortalControlViewModel(string url)
        {
            _url = url;
            PortalCallPCCommand = new RelayCommand<PortalCallPCEventArgs>(PortalCallPCEvent);
            PCCallPortalCommand = new RelayCommand<PCCallPortalEventArgs>(PCCallPortalPCEvent);
            PCCallPortalRequest = new InteractionRequest<Notification>();
            PopupRequest = new InteractionRequest<Notification>();
            BrowserRequest = new InteractionRequest<Notification>();
        }
        #endregion

        #region Methods
        #region OnNavigated
        /// <summary>
        /// 重新登录
        /// </summary>
        public async void OnNavigated(NavigateEventArgs e)
        {
            if (e == null || !Uri.IsWellFormedUriString(e.Url, UriKind.Absolute))
            {
                return;
            }
            var uri = new Uri(e.Url);
            if (uri.AbsolutePath.Equals("/pcHome"))
            {
                if (!uri.PathAndQuery.Equals("/pcHome?portalLogin=1"))
                {
                    var doc = new XmlDocument();
                    // With no resolver, external entities and DTDs named in the page body are not
                    // fetched while the XML is parsed.
                    doc.XmlResolver = null;
                    XmlNode root = null;
                    try
                    {
                        doc.LoadXml(e.Html);
                        root = doc.SelectSingleNode("html");
                    }
                    catch (XmlException)
                    {
                    }
                    // Malformed XML leaves root null, so a parse failure and a missing html
                    // element both lead to ReLogin.
                    if (root == null)
                    {
                        await ReLogin(e.Url);
                        return;
                    }
                    var user = JsonConvert.DeserializeObject<ResponseJson>(root.InnerText);
                    // Both tokens must be non-empty; otherwise the raw text is logged, the error
                    // event gets the navigation status code, and _isLogin and ReLoginCount are
                    // left unchanged.
                    if (user != null && !string.IsNullOrEmpty(user.refreshToken) &&
                        !string.IsNullOrEmpty(user.accessToken))
                    {
                        ShareData.UserInfo.RT = user.refreshToken;
                        ShareData.UserInfo.AT = user.accessToken;
                    }
                    else
                    {
                        LogHelper.WriteNetLog("AT reLogin failed,ret:" + root.InnerText);
                        NavigteErrorAction?.Invoke(new NavigateErrorEventArgs(null, null) { FailedUrl = e.Url, ErrorCode = e.StatusCode });
                        return;
                    }
                }
                _isLogin = true;
                ReLoginCount = 0;
                // Sends the browser to PortalUrl plus the path of ShareData.CurrentPageType, so it
                // returns to the page that was current before the login round trip.
                BrowserRequest.Raise(new Notification { Method = "RefreshUrl", Parameter = new[] { InterfaceDescription.PortalUrl + ShareData.PcclientProperties.GetPortalPath(ShareData.CurrentPageType) } });
            }
        }
        #endregion


        #region UrlChanged

        /// <summary>
        /// Example: the fragment "#/abc/def" splits into "#", "abc", "def", so path becomes "abc",
        /// and each PageType's portal path is compared with BasePath + "abc". With no fragment, the
        /// whole AbsolutePath is compared instead.
        /// </summary>
        private async void UrlChanged(string newUrl)
        {

            if(string.IsNullOrEmpty(newUrl))
            {
                return;
            }
            Uri uri = new Uri(newUrl);

            if (uri == null)
            {
                return;
            }
            Uri portalUri = new Uri(InterfaceDescription.PortalUrl);
            // The portal login page is recognised by the exact fragment "#/CloudLogin" or the root
            // path "/".
            if ("#/CloudLogin".Equals(uri.Fragment) || "/".Equals(uri.AbsolutePath))
            {
                LogHelper.WriteTraceLog("Page protection failed");
                BiLogManager.Instance.OperateLog(UpLogType.BI, new Dictionary<string, object>
                {
                    { "Method","PortalControlViewModel.UrlChanged"},
                    { "msg",uri.Fragment + "vs" + uri.AbsolutePath},
                    { "_isLogin", "false & ReLogin"}
                });
                // The browser is hidden before ReLogin so the login page is not shown while the
                // token is renewed.
                _isLogin = false;
                VisibilityChanged?.Invoke(false);

                await ReLogin(newUrl);
            }
            else
            {
                try
                {
                    // Welcome doubles as "no match": an unmatched URL and a URL that matches
                    // Welcome's own path both return without raising any event.
                    PageType pageType = PageType.Welcome;
                    string path = uri.Fragment;
                    if (string.IsNullOrEmpty(path))
                    {
                        path = uri.AbsolutePath;
                    }
                    else
                    {
                        var paths = path.Split('/');
                        if (paths != null && paths.Length > 1)
                        {
                            path = paths[1];
                        }
                    }
                    foreach (PageType pt in Enum.GetValues(typeof(PageType)))
                    {
                        string retVal = ShareData.PcclientProperties.GetPortalPath(pt);
                        var basePath = string.Empty;
                        basePath = ShareData.PcclientProperties.BasePath;

                        // Static object.Equals compares the two strings by value and accepts null.
                        if (Equals(retVal, (basePath + path)))
                        {
                            pageType = pt;
                            BiLogManager.Instance.OperateLog(UpLogType.BI, new Dictionary<string, object>
                            {
                                { "Method","PortalControlViewModel.UrlChanged"},
                                { "path",retVal},
                            });
                            break;
                        }
                    }
                    if (pageType == PageType.Welcome)
                    {
                        return;
                    }
                    PageTypeChanged?.Invoke(pageType);


                    // ChangePassword is never made visible from here, and the browser is shown
                    // only while _isLogin is true.
                    if (pageType != PageType.ChangePassword && _isLogin)
                    {
                        VisibilityChanged?.Invoke(true);
                        ReLoginCount = 0;
                    }
                }
                catch (OverflowException)
                {
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(ex);
                    BiLogManager.Instance.OperateLog(UpLogType.BI, new Dictionary<string, object>
                    {
                        { "Method","PortalControlViewModel.UrlChanged"},
                        { "error",ex.Message},
                    });
                }
            }
        }

        #endregion
       
        /// <summary>
        /// ReLogin的重新登录主逻辑，被OnNavigated,UrlChanged调用。
        /// </summary>
        /// <param name="url">导航地址</param>
        private async Task ReLogin(string url)
        {
            // The count rises before the check. With RetryCount 3, or the default 3 when the
            // properties are null, calls 1 to 3 go on; the 4th gives up and resets the count to 0.
            ReLoginCount++;
            int retryCount = ShareData.PcclientProperties?.RetryCount ?? 3;
            // A lost token ends the attempt at once, whatever the count, and selects code 907
            // instead of 906.
            if (ReLoginCount > retryCount || DataTimingCheck.ATLost)
            {
                NavigteErrorAction?.Invoke(new NavigateErrorEventArgs(null, null) { FailedUrl = url, ErrorCode = DataTimingCheck.ATLost ? 907: 906 });
                LogHelper.WriteTraceLog("ReLogin:" + ReLoginCount + " time, exit:" + 906);
                ReLoginCount = 0;
                return;
            }          

            // The token check runs on the thread pool; the await resumes on the caller's
            // synchronization context before the browser request is raised.
            var isGetAT = await Task<bool>.Run(() => DataTimingCheck.ATCheckAndUpdate(DateTime.Now, false));
            if (isGetAT)
            {
                LogHelper.WriteTraceLog("ReLogin:" + ReLoginCount + " time");
                // The count is not reset on success, so repeated trips to the login page add up
                // until the retry limit.
                BrowserRequest.Raise(new Notification { Method = "ReLogin" });
                return;
            }
            else
            {
                // When the token cannot be renewed, the error event gets code 907 and the count
                // starts over.
                NavigteErrorAction?.Invoke(new NavigateErrorEventArgs(null, null) { FailedUrl = url, ErrorCode = 907 });
                LogHelper.WriteTraceLog("ReLogin Get AT Lost");
                ReLoginCount = 0;
            }
        }
        /// <summary>
        /// 云平台调用PC客户端里面的方法
        /// </summary>
        /// <param name="e"></param>
        private void PortalCallPCEvent(PortalCallPCEventArgs e)
        {
            if (e != null)
            {
                var assembly = Assembly.GetExecutingAssembly();
                Type type = assembly.GetType(BUSSINESS_PATH + "." + e.Proxy);
                if (type != null)
                {
                    MethodInfo method = type.GetMethod(e.MethodName);
                    object obj = Activator.CreateInstance(type);
                    if (method != null && e.ArrParams.Length > 0)
                    {
                        method.Invoke(obj, e.ArrParams);
                    }
                }
            }
        }

        /// <summary>
        /// PC客户端调用云平台
        /// </summary>
        /// <param name="e"></param>
        private void PCCallPortalPCEvent(PCCallPortalEventArgs e)
        {
            if (e != null)
            {
                this.PCCallPortal(e.ModuleType, e.MethodName, e.ArrParams);
            }
        }
        #endregion

        #region 
        public InteractionRequest<Notification> PCCallPortalRequest { get; private set; }

        /// <summary>
        /// Every call writes a BI log entry. "ChangeModule" also writes a page-switch operation log
        /// tagged with the module. The request then carries the module, method name and arguments
        /// to the view, which runs them in the portal.
        /// </summary>
        public void PCCallPortal(ModuleType module, string methodName, params object[] args)
        {
            BiLogManager.Instance.OperateLog(UpLogType.BI, new Dictionary<string, object>
                {
                    { "Method",methodName},
                    { "module", module.ToString()},
                });

            if ("ChangeModule" == methodName)
            {
                OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.GoGuideWindow, OperateType.Click, "GuideWindow", 1, OperationLogManger.GetExtend(Utils.Helpers.Pairing.PairedWith("module", module.ToString())));
            }

            PCCallPortalRequest.Raise(new Notification { ModuleType = module, Method = methodName, Parameter = args });
        }
        #endregion
    }
}
