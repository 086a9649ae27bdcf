/*
 * Drives an agreement-signing dialog: the view binds the three commands, listens to
 * CloseWindowAction and ShowMessage, and reads DialogResult once the window has closed. Signing
 * sets DialogResult to true and disables the view through IsEnabled. It then sends Services with
 * the user's access token and the current country and language resources to the agreement service.
 * A reply whose errorCode is "0" closes the window with DialogResult still true, while a null or
 * other reply shows an error, logs it and resets DialogResult to false. Refusing sets DialogResult
 * to false and closes at once.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Model;
using SyreBex.Service;
using SyreBex.Utils.Helpers;
using SyreBex.Global;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows;

namespace SyreBex.ViewModel
{
    public class AgreementViewModel : BindableBase
    {
        private bool _isEnabled = true;
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { this.SetProperty(ref _isEnabled, value); }
        }

        /// <summary>
        /// Changed only inside this class: it is set true when signing starts, so it stays true
        /// only if the request succeeds.
        /// </summary>
        private bool dialogResult = false;
        public bool DialogResult
        {
            get
            {
                return dialogResult;
            }
        }

        public event Action<double> ChangeHeightAction;
        public event Action CloseWindowAction;

        private string title;
        public string Title
        {
            get
            {
                return title;
            }

            set
            {
                title = value;
            }

        }

        private string services;
        public string Services
        {
            get
            {
                return services;
            }

            set
            {
                services = value;
            }
        }

        public AgreementModel AgreementModel { get; set; } = new AgreementModel();

        public RelayCommand CloseWindowCommand { get; set; }

        public RelayCommand SignAgreementCommand { get; set; }

        public RelayCommand RefuseSignAgreementCommand { get; set; }


        public event EventHandler<AgreeMsgInfoModel> ShowMessage;
        /// <summary>
        /// Both strings are stored without raising change notification; services is passed
        /// unchanged to the signing request.
        /// </summary>
        public AgreementViewModel(string title, string services)
        {
            dialogResult = false;
            this.title = title;
            this.services = services;
            CloseWindowCommand = new RelayCommand(CloseWindow);
            SignAgreementCommand = new RelayCommand(SignAgreement);
            RefuseSignAgreementCommand = new RelayCommand(RefuseSignAgreement);
        }

        private void CloseWindow()
        {
            CloseWindowAction?.Invoke();
        }

        private void SignAgreement()
        {
            dialogResult = true;
            // Disables the bound controls while the request runs; AgreeSign turns them back on
            // after any reply, success or failure, has been handled.
            IsEnabled = false;
            AgreeSign();
		}

        private void RefuseSignAgreement()
        {
            dialogResult = false;
            // Not re-enabled here because the window is asked to close right after.
            IsEnabled = false;
            CloseWindow();
        }

        /// <summary>
        /// async void, so SignAgreement returns before the reply arrives; the outcome reaches the
        /// view through DialogResult, IsEnabled, CloseWindowAction and ShowMessage.
        /// </summary>
        private async void AgreeSign()
        {
			string country_code = Application.Current.Resources["CountryCode"].ToString(); //国家码
            string language_code = Application.Current.Resources["LanguageCode"].ToString();//系统语言
            JObject resultContent = await AgreementInterface.Instance().SignAgreement(ShareData.UserInfo.AT, Services, country_code, language_code, true);
            if (resultContent == null)
            {
                ShowArgeeMsg("error", Application.Current.Resources["Sign_Connection_Exception"].ToString());
                LogHelper.WriteErrorLog("Sign response is null");
                BiLogManager.Instance.OperateLog(UpLogType.INNER,new Dictionary<string, object>() { { "AgreeSign", "Sign response is null" } });
                dialogResult = false;
            }
            else if (resultContent != null && resultContent.ContainsKey("errorCode") && resultContent["errorCode"].ToString().Equals("0"))
            {
                LogHelper.WriteTraceLog(ModuleType.SYNCUSER, UpLogType.SignService_SUCCESS, GetType().Name, "AgreeSign", "Success");
                BiLogManager.Instance.OperateLog(UpLogType.INNER, new Dictionary<string, object>() { { "AgreeSign", "Success" } });
                CloseWindow();
			}
            else {
                string msg = Application.Current.Resources["Agreement_Sign_Exception"].ToString();
                // The message is raised before the code and text are appended, so the user sees
                // only the localized base text. The log below gets the full text: base, code
                // label, the errorCode value, message label, then the server's errorMessage.
                ShowArgeeMsg("error", msg);
				if (resultContent.ContainsKey("errorCode") && resultContent["errorCode"] != null)
				{
					msg = msg + Application.Current.Resources["Sign_Exception_Code"].ToString() + resultContent["errorCode"].ToString();
				}
				if (resultContent.ContainsKey("errorMessage") && resultContent["errorMessage"] != null)
				{
					msg = msg + Application.Current.Resources["Sign_Exception_Msg"].ToString() + resultContent["errorMessage"].ToString();
				}
				LogHelper.WriteErrorLog("Sign Exception:" + msg);
                dialogResult = false;
            }
            IsEnabled = true;


        }

        /// <summary>
        /// Wraps the type ("error" here) and the text in an AgreeMsgInfoModel; nothing is shown
        /// when no handler is attached.
        /// </summary>
        protected virtual void ShowArgeeMsg(string msgType, string msgInfo)
        {
            ShowMessage?.Invoke(this, new AgreeMsgInfoModel(msgType, msgInfo));
        }

    }
}
