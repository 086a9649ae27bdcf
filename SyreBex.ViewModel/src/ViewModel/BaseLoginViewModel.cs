/*
 * Drives a browser-hosted login page: navigation events switch Model between the waiting state,
 * the browser and an error message, and an auth code taken from the page starts the login.
 * GetAuthCode runs LoginBeginOperation and then LoginEndOperation on a background thread; on
 * success it raises CloseRequest through the dispatcher, and a failing step goes to CatchedError.
 * CatchedError sends the code through NavigateError, which picks the notice text, and records a BI
 * log entry. When Navigated reaches the client error page, PcErrorPageOperation reads a code from
 * the URL query or from the page body and chooses which error to show. RefreshPage puts Model back
 * into the loading state.
 */
using SyreBex.Common.EventParameter;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Service;
using SyreBex.Service.Static;
using SyreBex.Model;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using Newtonsoft.Json;
using System;
using System.Net;
using System.Threading;
using System.Windows;
using System.Xml;
using System.Collections.Generic;
using SyreBex.Common.Enum;

namespace SyreBex.ViewModel
{
	public abstract class BaseLoginViewModel
	{
		/// <summary>
		/// This class never assigns Model, so a subclass must set it before any command or handler
		/// runs; each handler writes to it.
		/// </summary>
		public BaseLoginModel Model { get; protected set; }
		public RelayCommand<NavigateEventArgs> NavigatedCommand { get; private set; }
		public InteractionRequest<Notification> RefreshRequest { get; private set; }
		public InteractionRequest<Notification> CloseRequest { get; private set; }
		public RelayCommand Refresh { get; private set; }
		public RelayCommand<NavigateErrorEventArgs> NavigateErrorCommand { get; private set; }
		public RelayCommand<NavigateEventArgs> NavigatingCommand { get; private set; }
		public RelayCommand<RoutedEventArgs> BeginLoginCommand { get; private set; }
		public RelayCommand<GetAuthCodeArgs> GetAuthCodeCommand { get; private set; }
		public BaseLoginViewModel()
		{
			NavigatedCommand = new RelayCommand<NavigateEventArgs>(Navigated);
			RefreshRequest = new InteractionRequest<Notification>();
			CloseRequest = new InteractionRequest<Notification>();
			NavigateErrorCommand = new RelayCommand<NavigateErrorEventArgs>(NavigateError);
			Refresh = new RelayCommand(RefreshPage);
			NavigatingCommand = new RelayCommand<NavigateEventArgs>(Navigating);
			GetAuthCodeCommand = new RelayCommand<GetAuthCodeArgs>(GetAuthCode);
		}

		/// <summary>
		/// 获取授权码
		/// </summary>
		/// <param name="obj"></param>
		private void GetAuthCode(GetAuthCodeArgs obj)
		{
			// IsAutoLogin is optional, so the stored setting is overwritten only when the page
			// supplies a value.
			if (obj.IsAutoLogin != null)
			{
				ShareData.UserInfo.IsAutoLogin = (bool)obj.IsAutoLogin;
			}
			// The login calls run on a background thread so they do not block the UI; IsBackground
			// lets the process exit without waiting for the thread.
			Thread thread = new Thread(
				  () =>
				  {
					  //取得授权码
					  string authCode = obj.AuthCode;
					  LoginErrorCode errorCode = LoginOperation.Instance.LoginBeginOperation(authCode,false);
					  if (errorCode != LoginErrorCode.Success)
					  {
						  // On failure CatchedError runs on this worker thread, so Model is
						  // updated from it as well.
						  CatchedError(errorCode);
						  return;
					  }
					  //登录成功控制页面跳转
					  ShareData.PCManagerIsLogin = true;
					  // This step runs only after the begin step has succeeded and
					  // PCManagerIsLogin has been set.
					  LoginErrorCode errStartup = LoginOperation.Instance.LoginEndOperation();
					  if (errStartup != LoginErrorCode.Success)
					  {
						  CatchedError(errStartup);
						  return;
					  }
					  // Closing is marshalled through the dispatcher because the window must be
					  // closed on the UI thread.
					  DispatcherHelper.RunAsync(new Action(() =>
					  {
						  this.CloseRequest.Raise(new Notification { Method = "Close" });
					  }));

				  }) {IsBackground = true};

			thread.Start();
		}

		/// <summary>
		/// 页面加载出错
		/// </summary>
		/// <param name="e"></param>
		protected virtual void NavigateError(NavigateErrorEventArgs e)
		{
			// A null argument shows no message, but CanClick is still set back to true at the end.
			if (e != null)
			{
				// A chrome-error URL or code 0 shows the network notice without a number appended.
				if ((!string.IsNullOrEmpty(e.FailedUrl) && e.FailedUrl.Contains("chrome-error://")) ||
					 e.ErrorCode == 0)
				{
					Model.WaitVisibility = Visibility.Collapsed;
					Model.BrowserVisibility = Visibility.Hidden;
					Model.Error_Notice = Application.Current.FindResource("NetSkipErrorNotice").ToString();
					Model.ShowInterMessage = Visibility.Visible;
				}
				else if (e.ErrorCode != -3 && e.ErrorCode != 0)//该状态是假错误
				{
					RTChangeAT.DeleteRT();//网络重新加载，可以请求IAM接口获取token，可以失败清除RT
					Model.WaitVisibility = Visibility.Collapsed;
					Model.BrowserVisibility = Visibility.Hidden;
					// Code 909 shows the caller's ErrorText as it is; PcErrorPageOperation uses
					// this to show the service-not-supported text.
					if (e.ErrorCode == 909)
					{
						Model.Error_Notice = e.ErrorText;   //特殊错误码909
					}
					else
					{
						string errorCode = Application.Current.FindResource("ErrorCodeNotice").ToString() + e.ErrorCode.ToString();
						// Codes that parse as HttpStatusCode get the login notice and the rest get
						// the network notice; 908 is forced into the network branch. Enum.TryParse
						// accepts any integer, so the parsed value must also be a defined status.
						if (Enum.TryParse(e.ErrorCode + string.Empty, out HttpStatusCode statusCode) && Enum.IsDefined(typeof(HttpStatusCode), statusCode) && e.ErrorCode != 908)
						{
							// For example, code 404 parses to HttpStatusCode.NotFound and gets the
							// login notice followed by the ErrorCodeNotice text and 404, while
							// 1000 is not a defined status and gets the network notice.
							Model.Error_Notice = Application.Current.FindResource("LoginSkipErrorNotice").ToString() + errorCode;
						}
						else
						{
							Model.Error_Notice = Application.Current.FindResource("NetSkipErrorNotice").ToString() + errorCode;
						}
					}
					Model.ShowInterMessage = Visibility.Visible;
				}
			}
			// This is the only place in this class that sets CanClick back to true after
			// RefreshPage has set it to false.
			Model.CanClick = true;
		}

		protected virtual void RefreshPage()
		{
			Model.ShowInterMessage = Visibility.Collapsed;
			Model.WaitVisibility = Visibility.Visible;
			Model.BrowserVisibility = Visibility.Hidden;
			Model.LoadingMessage = Application.Current.FindResource("IsLoading").ToString();
			Model.CanClick = false;
		}
		private void Navigating(NavigateEventArgs e)
		{
			// Only well-formed absolute URLs are checked, and the path must equal the authorize
			// path exactly, including case.
			if (e != null && Uri.IsWellFormedUriString(e.Url, UriKind.Absolute))
			{
				var authUrl = new Uri(e.Url);
				if ("/oauth2/v2/authorize".Equals(authUrl.AbsolutePath))
				{
					//正在登录
					Model.WaitVisibility = Visibility.Visible;
					Model.ShowInterMessage = Visibility.Collapsed;
					Model.BrowserVisibility =Visibility.Hidden;
					Model.LoadingMessage = Application.Current.FindResource("IsLoggingin").ToString();
				}
			}
		}
		/// <summary>
		/// 加载完成后的路径
		/// </summary>
		/// <param name="e"></param>
		protected virtual void Navigated(NavigateEventArgs e)
		{
			if (e != null && Uri.IsWellFormedUriString(e.Url, UriKind.Absolute))
			{
				var resultUri = new Uri(e.Url);
				// Reaching /pcHome is only logged; any other path except the error page is
				// ignored.
				if ("/pcHome".Equals(resultUri.AbsolutePath))
				{
					LogHelper.WriteTraceLog("Navigatd login is success");
				}
				else if ("/pcclient/pcErrorPage".Equals(resultUri.AbsolutePath))
				{
					//异步  open page Error
					new Action<NavigateEventArgs>(obj => { PcErrorPageOperation(obj); })
						.BeginInvoke(e, null, null);
				}
			}
		}

		/// <summary>
		/// 处理捕捉到的异常
		/// </summary>
		/// <param name="errorCode"></param>
		protected virtual void CatchedError(LoginErrorCode errorCode)
		{
			// Login error codes are cast to int, so they take the same branches as browser codes,
			// e.g. the 404 or network branch depending on their value.
			NavigateError(new NavigateErrorEventArgs(null, null) { ErrorCode = (int)errorCode });
			BiLogManager.Instance.OperateLog(UpLogType.Operation, new Dictionary<string, object> { { "LoginOperation_CatchedError", (int)errorCode } });
		}

		private void PcErrorPageOperation(NavigateEventArgs e)
		{
			LogHelper.WriteTraceLog(ModuleType.Cloud, UpLogType.Operation, GetType().Name,
				nameof(PcErrorPageOperation), "AnalysiErrorPageData");
			// Both values stay null if parsing throws or finds nothing, which leads to the
			// WebGetError branch below.
			string errorCode = null;
			string errorInfo = null;
			try
			{
				//链接地址异常
				Uri errorPageUri = new Uri(e.Url);
				//http://127.0.0.1/pcclient/pcErrorPage?code=909&info=%25E6%259C%258D%25E5%258A%25A1%25E4%25B8%258D%25E6%2594%25AF%25E6%258C%2581&timestamp=1528859509110&sign=E79DFD7B02474AD61CE75974A61B736AB44A6FF12E2CC8A70FA8A21F5660301C
				//code获取错误码，info获取错误信息
				//info的Unicode编码URL再次encode后导致解码失败，说明如下：
				//PC本端对info进行UrlEncode编码，URL地址外面再次进行UrlEncode编码，运维调用时
				//对info中有新增Unicode编码非utf8编码，客户端本来进行了一次utf8解码，整个URL地址
				//在进行过一次UrlDecode操作，得到的info内容是%25E6%259C%258dE%25A1%25E4%25B8%258D ->
				//url地址调用UrlDecode操作，info中没有%2a这个标识符，会进行html解码，尝试再次解码%25E6
				//解码失败
				//URL中包含code的话都是404客户端主动跳转的URL地址，不在处理范围内
				if (!string.IsNullOrEmpty(errorPageUri.Query) && errorPageUri.Query.Contains("code"))
				{
					string queryString = string.Empty;
					// The leading '?' is removed before the query is split into its name=value
					// pairs.
					if (errorPageUri.Query.Length > 0 && errorPageUri.Query.StartsWith("?")) queryString = errorPageUri.Query.Substring(1);
					string[] queryParams = queryString.Split('&');
					foreach (var item in queryParams)
					{
						string[] keyValueArr = item.Split('=');
						// Names are matched by prefix, and a later matching pair overwrites an
						// earlier one; for example "code=909&info=abc" gives errorCode "909" and
						// errorInfo as the URL-decoded "abc".
						if (item.StartsWith("code")) errorCode = keyValueArr.Length > 1 ? keyValueArr[1] : string.Empty;
						else if (item.StartsWith("info")) errorInfo = keyValueArr.Length > 1 ? EncoderHelper.UrlDecode(keyValueArr[1]) : string.Empty;
					}
					LogHelper.WriteTraceLog($"[{nameof(BaseLoginViewModel)}.{nameof(PcErrorPageOperation)}] code:{errorCode}info:{errorInfo}");
					BiLogManager.Instance.OperateLog(UpLogType.Operation, new Dictionary<string, object> { { "PcErrorPage Code", errorCode }, { "PcErrorPage info", errorInfo } });
				}
				else
				{
					// Without a code in the query, the page must parse as XML whose html element
					// holds JSON text; any parse failure is caught and logged. Setting XmlResolver
					// to null means no external resources are resolved while loading.
					XmlDocument document = new XmlDocument();
					document.XmlResolver = null;
					document.LoadXml(e.Html);
					Dictionary<string, object> xIdDict = JsonConvert.DeserializeObject<Dictionary<string, object>>(document.SelectSingleNode("html").InnerText);
					if (xIdDict != null && xIdDict.ContainsKey("code"))
					{
						errorCode = xIdDict["code"].ToString();
					}
				}
			}
			catch (Exception ex)
			{
				LogHelper.WriteErrorLog(ex);
			}
			//1102 服务端不支持该业务，不允许登陆
			if ("-2".Equals(errorCode) || "1102".Equals(errorCode))
			{
				NavigateError(new NavigateErrorEventArgs(null, null) { ErrorCode = 909, ErrorText = Application.Current.FindResource("ErrorNotice_ServiceNotSupport").ToString() });
			}
			else
			{
				CatchedError(LoginErrorCode.WebGetError);
			}
		}

	}
}
