/*
 * Runs the automatic and web-based login flow behind a login window, talking to the view only
 * through commands it receives and InteractionRequest notifications it raises. LoadedLoginWindow
 * initialises login settings, then on a background task decrypts a stored access token and, if one
 * is found, asks the view to auto-login. The view's browser reports navigation through
 * NavigatedCommand, NavigateErrorCommand and GetAuthCodeCommand, and an auth code is exchanged on
 * a background thread, with success closing the window. Failures of the auth-code exchange, the
 * token decryption and the server error page are routed into NavigateError. NavigateError puts a
 * localized notice into Model.Error_Notice and raises ShowErrorMessage on the UI thread.
 */
using SyreBex.Common.EventParameter;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Service;
using SyreBex.Service.Static;
using SyreBex.Utils.Helpers;
using SyreBex.Common.Enum;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml;

namespace SyreBex.ViewModel
{
    public class AtuoLoginViewModel
    {


        public InteractionRequest<Notification> AutoLoginRequest { get; set; }

        public InteractionRequest<Notification> AutoLoginOperationRequest { get; set; }

        public RelayCommand LoadedCommand { get; private set; }

        public RelayCommand<NavigateEventArgs> NavigatedCommand { get; private set; }

        public RelayCommand<NavigateErrorEventArgs> NavigateErrorCommand { get; private set; }

        public RelayCommand<GetAuthCodeArgs> GetAuthCodeCommand { get; private set; }

        public InteractionRequest<Notification> CloseRequest { get; private set; }

        /// <summary>
        /// Holds Error_Notice, the text shown on failure, and ShowInterMessage, which must be
        /// nonzero for auto login to proceed.
        /// </summary>
        public BaseLoginModel Model { get; protected set; }

        public AtuoLoginViewModel()
        {
            this.Model = new BaseLoginModel();

            LoadedCommand = new RelayCommand(Loaded);

            AutoLoginRequest = new InteractionRequest<Notification>();

            GetAuthCodeCommand = new RelayCommand<GetAuthCodeArgs>(GetAuthCode);

            CloseRequest = new InteractionRequest<Notification>();

            NavigateErrorCommand = new RelayCommand<NavigateErrorEventArgs>(NavigateError);

            AutoLoginOperationRequest = new InteractionRequest<Notification>();

            NavigatedCommand = new RelayCommand<NavigateEventArgs>(Navigated);
        }

        /// <summary>
        /// LoadingEnd事件，判断加载结束页面地址
        /// </summary>
        /// <param name="e"></param>
        private void Navigated(NavigateEventArgs e)
        {
            // Ignores missing arguments and relative or malformed URLs, since new Uri below would
            // throw on them.
            if (e == null || !Uri.IsWellFormedUriString(e.Url, UriKind.Absolute))
            {
                return;
            }

            Uri targetUri = new Uri(e.Url);
            if ("/pcclient/pcErrorPage".Equals(targetUri.AbsolutePath))
            {
                // BeginInvoke runs the parsing on a thread-pool thread so the navigation callback
                // returns at once; NavigateError later marshals the UI notification back through
                // DispatcherHelper.
                new Action<NavigateEventArgs>(obj =>
                {
                    PcErrorPageOperation(obj);
                }).BeginInvoke(e, null, null);
            }
        }

        private void PcErrorPageOperation(NavigateEventArgs e)
        {
            LogHelper.WriteTraceLog(ModuleType.YunGuanJia, UpLogType.INNER, GetType().Name, MethodBase.GetCurrentMethod().Name, "AnalysiErrorPageData");
            string code = null, info = null;
            try
            {
                Uri type = new Uri(e.Url);
                // Two formats are read: the code may come in the query string; otherwise the page
                // body is loaded as XML whose html element text is JSON carrying a code field.
                if (!string.IsNullOrEmpty(type.Query) && type.Query.Contains("code"))
                {
                    string query = string.Empty;
                    if (type.Query.Length > 0 && type.Query.StartsWith("?"))
                    {
                        query = type.Query.Substring(1);
                    }

                    // Example: query "?code=-2&info=a%20b" becomes "code=-2&info=a%20b", giving
                    // code "-2" and info "a b" after URL decoding. Keys are matched by prefix, and
                    // a pair without "=" yields an empty string.
                    string[] details = query.Split('&');
                    foreach (string each in details)
                    {
                        string[] eachdetails = each.Split('=');
                        if (each.StartsWith("code"))
                        {
                            code = eachdetails.Length > 1 ? eachdetails[1] : string.Empty;
                        }
                        else if (each.StartsWith("info"))
                        {
                            info = eachdetails.Length > 1 ? EncoderHelper.UrlDecode(eachdetails[1]) : string.Empty;
                        }
                    }
                    LogHelper.WriteTraceLog("[BaseLoginViewModel.PcErrorPageOperation] code:" + code + "info:" + info);
                    BiLogManager.Instance.OperateLog(UpLogType.INNER, new Dictionary<string, object>() { { "PcErrorPage Code", code }, { "PcErrorPage info", info } });
                }
                else
                {
                    XmlDocument doc = new XmlDocument();
                    // With no resolver, the loader does not fetch external DTDs or entities
                    // referenced by the page.
                    doc.XmlResolver = null;
                    doc.LoadXml(e.Html);

                    Dictionary<string, object> dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(doc.SelectSingleNode("html").InnerText);
                    if (dict != null && dict.ContainsKey("code"))
                    {
                        code = dict["code"].ToString();
                    }
                }

            }
            catch (Exception ex)
            {
                // Any parse failure is only logged; code stays null and the page is then treated
                // as a generic PC_ERROR_PAGE error.
                LogHelper.WriteErrorLog(ex);
            }

            // Only these two code strings become the service-not-supported notice; every other
            // value, including null, is reported as PC_ERROR_PAGE.
            if ("-2".Equals(code) || "1102".Equals(code))
            {
                NavigateError(new NavigateErrorEventArgs(null, null)
                {
                    ErrorCode = (int)LoginErrorCode.SERVICE_NOSUPPORT,
                    ErrorText = Application.Current.FindResource("ErrorNotice_ServiceNotSupport").ToString()
                });
            }
            else
            {
                CatchedError(LoginErrorCode.PC_ERROR_PAGE);
            }
        }

        /// <summary>
        /// 导航错误
        /// </summary>
        /// <param name="e"></param>
        private void NavigateError(NavigateErrorEventArgs e)
        {
            if (e != null)
            {
                // Chrome error URLs and code 0 get the plain network notice without touching the
                // stored refresh token.
                if ((!string.IsNullOrEmpty(e.FailedUrl) && e.FailedUrl.Contains("chrome-error://")) || e.ErrorCode == 0)
                {
                    Model.Error_Notice = Application.Current.FindResource("NetSkipErrorNotice").ToString();
                }
                else if (e.ErrorCode != (int)LoginErrorCode.WebAuthenF && e.ErrorCode != 0)
                {
                    //删除RT
                    RTChangeAT.DeleteRT();

                    // After the refresh token is deleted, service-not-supported shows the caller's
                    // ErrorText, and any other code gets a localized prefix plus the code text.
                    if (e.ErrorCode == (int)LoginErrorCode.SERVICE_NOSUPPORT)
                    {
                        Model.Error_Notice = e.ErrorText;
                    }
                    else
                    {
                        string ecode = Application.Current.FindResource("ErrorCodeNotice").ToString()+(e.ErrorCode.ToString());
                        System.Net.HttpStatusCode code;
                        // Enum.TryParse accepts any numeric string, so IsDefined is what limits
                        // this branch to named HttpStatusCode values. For example, 404 gives
                        // LoginSkipErrorNotice plus the code notice and "404", while an unnamed
                        // number such as 12, or RemoteErrorCode, gives NetSkipErrorNotice instead.
                        if (Enum.TryParse<System.Net.HttpStatusCode>(e.ErrorCode+ string.Empty, out code) && Enum.IsDefined(typeof(System.Net.HttpStatusCode), code) && e.ErrorCode != (int)LoginErrorCode.RemoteErrorCode)
                        {
                            Model.Error_Notice = Application.Current.FindResource("LoginSkipErrorNotice").ToString() + ecode;
                        }
                        else
                        {
                            Model.Error_Notice = Application.Current.FindResource("NetSkipErrorNotice").ToString() + ecode;
                        }
                    }
                }

                // Raised for every non-null argument, including WebAuthenF, which sets no notice
                // and so shows whatever Error_Notice already held; the dispatcher hop lets this
                // run from background threads.
                DispatcherHelper.RunAsync(new Action(() =>
                {
                    this.AutoLoginOperationRequest.Raise(new Notification(){ Method = "ShowErrorMessage", Parameter = new object[]{"" , this.Model.Error_Notice} });

                }));
            }
        }

        /// <summary>
        /// 捕获错误日志
        /// </summary>
        /// <param name="errorCode"></param>
        protected virtual void CatchedError(LoginErrorCode errorCode)
        {
            // FailedUrl is null here, so the chrome-error check is skipped and the branch depends
            // on errorCode alone.
            NavigateError(new NavigateErrorEventArgs(null, null)
            {
                ErrorCode = (int)errorCode
            });
            BiLogManager.Instance.OperateLog(UpLogType.INNER, new Dictionary<string, object>() { { "LoginOperation_CatchedError", (int)errorCode } });

        }

        private void GetAuthCode(GetAuthCodeArgs obj)
        {
            // Overrides the auto-login flag only when the view supplied one; null keeps the
            // current value.
            if (obj.IsAutoLogin != null)
            {
                ShareData.UserInfo.IsAutoLogin = (bool)obj.IsAutoLogin;
            }

            // The two login steps run in order on a dedicated thread; the first nonzero
            // LoginErrorCode stops the sequence and is reported, and only when both return 0 is
            // the view asked to close.
            Thread thread = new Thread(new ThreadStart(() =>
            {
                string authCode = obj.AuthCode;
                var result = LoginOperation.Instance.LoginBeginOperation(authCode);

                if (result != 0)
                {
                    CatchedError(result);
                    return;
                }

                result = LoginOperation.Instance.LoginEndOperation();

                if (result != 0)
                {
                    CatchedError(result);
                    return;
                }
                
                DispatcherHelper.RunAsync(new Action(() =>
                {
                    CloseRequest.Raise(new Notification(){ Method = "Close"});
                }));
            }));
            // A background thread does not keep the process alive if the application exits
            // mid-login.
            thread.IsBackground = true;
            thread.Start();
        }

        public void LoadedLoginWindow()
        {
            // A false result ends the process with exit code 0 before any token work.
            bool result = AppManager.Instance.LoginFactory.InitSetting();

            if (result)
            {
                //不影响软件启动，采用异步方式操作

                Task.Factory.StartNew(() =>
                {
                    Stopwatch sw = new Stopwatch();
                    sw.Start();
                    // Timed only so the elapsed seconds can be written to the trace log.
                    var atResult = RTChangeAT.DecryptGetAT();
                    sw.Stop();
                    LogHelper.WriteTraceLog("Get AT Times " + sw.Elapsed.TotalSeconds);

                    // Auto login needs a non-empty decrypted token and a nonzero ShowInterMessage.
                    // Otherwise DecryptATFailed is reported through NavigateError, which deletes
                    // the refresh token unless that code equals WebAuthenF or 0.
                    if (atResult != null && !string.IsNullOrEmpty(atResult.token) && this.Model.ShowInterMessage != 0)
                    {
                        LogHelper.WriteTraceLog(ModuleType.YunGuanJia, UpLogType.INNER, GetType().Name, "AutoLogin");
                        // Flags and token are stored in ShareData before AutoLogin is raised, so
                        // the handler running on the UI thread can read them.
                        ShareData.UserInfo.IsAutoLogin = true;
                        ShareData.UserPropertiesShow.IsAutoLogin = true;
                        ShareData.UserInfo.AT = atResult.token;

                        DispatcherHelper.RunAsync(new Action(() =>
                        {
                            AutoLoginRequest.Raise(new Notification { Method = "AutoLogin" });
                        }));
                    }
                    else
                    {
                        LogHelper.WriteTraceLog("Auto Login Get AT Failed");
                        CatchedError(LoginErrorCode.DecryptATFailed);
                    }
                });

            }
            else
            {
                Environment.Exit(0);
            }
        }

        private void Loaded()
        {
            
        }

    }
}
