/*
 * Drives the browser page for buying storage space, exposing its visible state through
 * PurchaseSpaceModel rather than through its own change notifications. WebInit hides the browser
 * and loads Address. Navigating spots the portal login page and starts ReLogin, which renews the
 * token and asks the browser to log in again. Navigated sends a /pcHome landing back to the
 * purchase page and shows the browser once that page's path appears in the URL. NavigateError
 * turns error codes into a notice, and ReLogin calls it directly when it gives up.
 */
using SyreBex.Common.EventParameter;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Service.Static;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Linq;
using SyreBex.Common.Enum;

namespace SyreBex.ViewModel
{
    public class PurchaseSpaceViewModel
    {
        const string BUSSINESS_PATH = "SyreBex.Portal.Business";
        /// <summary>
        /// 重新登录的次数
        /// </summary>
        private int ReLoginCount = 0;


        #region Properties
        public PurchaseSpaceModel Model { get; private set; }
        /// <summary>
        /// 购买空间的页面地址
        /// </summary>
        private string Address { get { return InterfaceDescription.PortalUrl + ShareData.PcclientProperties.GetPortalPath(PageType.PurchaseSpace); } }
        public RelayCommand<NavigateEventArgs> NavigatedCommand { get; private set; }
        public RelayCommand<NavigateEventArgs> NavigatingCommand { get; private set; }
        public InteractionRequest<Notification> BrowserRequest { get; private set; }
        public RelayCommand<NavigateErrorEventArgs> NavigateErrorCommand { get; private set; }
        public RelayCommand<RoutedEventArgs> WebInitCommand { get; private set; }
        public RelayCommand<RoutedEventArgs> LogoutCommand { get; private set; }

        public InteractionRequest<Notification> RefreshRequest { get; private set; }
        public RelayCommand<PortalCallPCEventArgs> PortalCallPCCommand { get; set; }
        #endregion
        #region Commands
        public RelayCommand Refresh { get; private set; }
        #endregion

        #region Constructors
        public PurchaseSpaceViewModel()
        {
            NavigatedCommand = new RelayCommand<NavigateEventArgs>(Navigated);
            NavigatingCommand = new RelayCommand<NavigateEventArgs>(Navigating);
            BrowserRequest = new InteractionRequest<Notification>();
            NavigateErrorCommand = new RelayCommand<NavigateErrorEventArgs>(NavigateError);
            WebInitCommand = new RelayCommand<RoutedEventArgs>(WebInit);
            Model = new PurchaseSpaceModel();
            RefreshRequest = new InteractionRequest<Notification>();
            Refresh = new RelayCommand(RefreshPage);
            PortalCallPCCommand = new RelayCommand<PortalCallPCEventArgs>(PortalCallPC);
            LogoutCommand = new RelayCommand<RoutedEventArgs>(PortalLogout);
        }

        private void PortalLogout(RoutedEventArgs obj)
        {
            
        }
        #endregion
        #region EventHandlers
        /// <summary>
        /// WebBrowser初始化的时候执行的事件
        /// </summary>
        /// <param name="e"></param>
        void WebInit(RoutedEventArgs e)
        {
            //隐藏所有展现层
            ShowVisiblity(false);
            //初始化URL，启动WebBrowser
            Model.Url = Address;
        }
        /// <summary>
        /// 刷新页面的处理
        /// </summary>
        void RefreshPage()
        {
            // Shows the loading layer, hides the browser and any notice, and disables clicking; in
            // this class only NavigateError turns CanClick back on.
            Model.ShowInterMessage = Visibility.Hidden;
            Model.RefreshLoading = Visibility.Visible;
            Model.BrowserVisibility = Visibility.Hidden;
            Model.LoadingMessage = Application.Current.FindResource("IsLoading").ToString();
            Model.CanClick = false;
            RefreshRequest.Raise(new Notification { Method = "Refresh", Parameter = new[] { Address } });
        }
        /// <summary>
        /// 设置是否要显示提示层
        /// </summary>
        /// <param name="show">true:显示,false:隐藏</param>
        void ShowVisiblity(bool show)
        {

            if (show == true)
            {
                Model.RefreshLoading = Visibility.Hidden;
                Model.BrowserVisibility = Visibility.Visible;
            }
            else
            {
                Model.RefreshLoading = Visibility.Visible;
                Model.BrowserVisibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// 导航正在发生的事件
        /// </summary>
        void Navigating(NavigateEventArgs e)
        {

            // Relative or malformed URLs are ignored before any Uri is built.
            if (e == null || !Uri.IsWellFormedUriString(e.Url, UriKind.Absolute))
            {
                return;
            }
            var uri = new Uri(e.Url);
            if (uri.Fragment.Equals("#/CloudLogin") ||
                uri.AbsolutePath.Equals("/"))//跳转到登录页面则重新登录
            {
                // ReLogin is async void and not awaited, so navigation goes on while the token is
                // renewed.
                ReLogin(e.Url);
            }
        }

        /// <summary>
        /// 重新登录
        /// </summary>
        void Navigated(NavigateEventArgs e)
        {
            if (e == null || !Uri.IsWellFormedUriString(e.Url, UriKind.Absolute))
            {
                return;
            }

            var uri = new Uri(e.Url);
            if (uri.AbsolutePath.Equals("/pcHome"))
            {
                // The redirect and the visibility check below are independent; both are evaluated
                // on every navigation.
                BrowserRequest.Raise(new Notification { Method = "RefreshUrl", Parameter = new[] { InterfaceDescription.PortalUrl + ShareData.PcclientProperties.GetPortalPath(PageType.PurchaseSpace) } });
            }
            // A substring test on path plus fragment, so "/#/..." style addresses match when the
            // purchase path appears anywhere in them.
            if ((uri.AbsolutePath + uri.Fragment).Contains(ShareData.PcclientProperties.GetPortalPath(PageType.PurchaseSpace)))//重新跳转到目标页面则显示
            {
                ShowVisiblity(true);
            }

        }
        /// <summary>
        /// ReLogin的重新登录主逻辑，被Navigating调用。
        /// </summary>
        /// <param name="url">导航地址</param>
        private async void ReLogin(string url)
        {
            // The browser stays hidden from here until Navigated sees the purchase path or
            // NavigateError shows it again.
            ShowVisiblity(false);
            ReLoginCount++;
            int retryCount = ShareData.PcclientProperties?.RetryCount ?? 3;
            // Same rule as elsewhere: with RetryCount 3 the 4th attempt gives up, and a lost token
            // gives up at once.
            if (ReLoginCount > retryCount || DataTimingCheck.ATLost)
            {
                // The error is shown in this page's own model and not raised as an event.
                NavigateError(new NavigateErrorEventArgs(null, null) { FailedUrl = url, ErrorCode = DataTimingCheck.ATLost ? 907 : 906 });
                LogHelper.WriteTraceLog("ReLogin:" + ReLoginCount + " time, exit:" + 906);
                ReLoginCount = 0;
                return;
            }

            var isGetAT = await Task<bool>.Run(() => DataTimingCheck.ATCheckAndUpdate(DateTime.Now, false));
            if (isGetAT)
            {
                LogHelper.WriteTraceLog("ReLogin:" + ReLoginCount + " time");
                BrowserRequest.Raise(new Notification { Method = "ReLogin" });
                return;
            }


            NavigateError(new NavigateErrorEventArgs(null, null) { FailedUrl = url, ErrorCode = 907 });
            LogHelper.WriteTraceLog("ReLogin Get AT Lost");
            ReLoginCount = 0;
        }
        /// <summary>
        /// 发生异常的导航事件
        /// </summary>
        /// <param name="e">发生异常的导航时间事件参数</param>
        void NavigateError(NavigateErrorEventArgs e)
        {
            if (e != null)
            {
                // A chrome-error address takes precedence over any code and shows the network
                // notice with no code appended.
                if (!string.IsNullOrEmpty(e.FailedUrl) && e.FailedUrl.Contains("chrome-error://"))
                {
                    Model.RefreshLoading = Visibility.Hidden;
                    Model.BrowserVisibility = Visibility.Visible;
                    Model.Error_Notice = Application.Current.FindResource("NetSkipErrorNotice").ToString();
                    Model.ShowInterMessage = Visibility.Visible;
                }
                else if (e.ErrorCode != -3 && e.ErrorCode != 0)
                {
                    Model.RefreshLoading = Visibility.Hidden;
                    Model.BrowserVisibility = Visibility.Visible;
                    if (e.ErrorCode == 909)
                    {
                        // Code 909 shows the caller's ErrorText as it is.
                        Model.Error_Notice = e.ErrorText;
                    }
                    else
                    {
                        var errorCode = Application.Current.FindResource("ErrorCodeNotice").ToString() + e.ErrorCode;
                        // Enum.TryParse accepts any number, so IsDefined decides: 404 is
                        // HttpStatusCode.NotFound and gets the login notice plus "…404", while 906
                        // parses but is undefined and gets the network notice plus "…906". Code
                        // 908 always gets the network notice.
                        if (Enum.TryParse(e.ErrorCode + string.Empty, out HttpStatusCode status) &&
                            Enum.IsDefined(typeof(HttpStatusCode), status) && e.ErrorCode != 908)
                        {
                            Model.Error_Notice = Application.Current.FindResource("LoginSkipErrorNotice").ToString() + errorCode;
                        }
                        else
                        {
                            Model.Error_Notice = Application.Current.FindResource("NetSkipErrorNotice").ToString() +
                                                 errorCode;
                        }
                    }

                    Model.ShowInterMessage = Visibility.Visible;
                }
            }
            // Runs even when e is null, so clicking is always re-enabled.
            Model.CanClick = true;
        }
        /// <summary>
        /// 云平台调用PC客户端里面的方法
        /// </summary>
        /// <param name="e"></param>
        private void PortalCallPC(PortalCallPCEventArgs e)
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
        #endregion
    }
}
