/*
 * Drives a waiting window while a login started from an authorization code completes. SetLoginCode
 * is the entry point: a failed code shows an error at once, otherwise Login runs on a background
 * thread, initializing the login factory once and then running the begin and end login steps.
 * Login raises CloseRequest on success and ClosedRequest when initialization fails, both through
 * DispatcherHelper, which Loaded gives the application dispatcher. Errors switch Model from the
 * spinner to a message and re-enable clicking, and Refresh disables clicking and starts a new SDK
 * login.
 */
using System;
using System.Threading;
using System.Windows;
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Service.Static;
using SyreBex.Utils.Helpers;

namespace SyreBex.ViewModel.Login
{
    public class PCManagerLoginWaitViewModel
    {
        /// <summary>
        /// Becomes true only after LoginFactory.InitSetting succeeds, so later logins skip
        /// initialization while a failed attempt retries it next time.
        /// </summary>
        private bool initSetting = false;
        public BaseLoginModel Model { get; private set; }
        public RelayCommand LoadedCommand { get; private set; }
        public RelayCommand Refresh { get; private set; }

        public InteractionRequest<Notification> CloseRequest { get; private set; }
        public InteractionRequest<Notification> ClosedRequest { get; private set; }
        public RelayCommand CloseCommand { get; private set; }
        public PCManagerLoginWaitViewModel()
        {
            Model = new BaseLoginModel()
            {
                WaitVisibility =Visibility.Visible,
                ShowInterMessage =Visibility.Collapsed,
                LoadingMessage =Application.Current.FindResource("IsLoggingin").ToString()
            };
            LoadedCommand = new RelayCommand(Loaded);
            CloseRequest = new InteractionRequest<Notification>();
            CloseCommand = new RelayCommand(CloseWindow);
            ClosedRequest = new InteractionRequest<Notification>();
            Refresh = new RelayCommand(RefreshPage);
        }

        /// <summary>
        /// Repeats the Loaded step, handing DispatcherHelper the current application dispatcher
        /// again.
        /// </summary>
        public void Reload()
        {
            this.Loaded();
        }
        private void CloseWindow()
        {
            ClosedRequest.Raise(new Notification {Method= "Closed" });
        }
        private void Loaded() {
            DispatcherHelper.InitDispatcher(Application.Current.Dispatcher);
        }

        private void Login(string authCode)
        {
            if (!initSetting && !AppManager.Instance.LoginFactory.InitSetting())
            {
                DispatcherHelper.RunSync(new Action(() =>
                {
                    this.ClosedRequest.Raise(new Notification { Method = "Closed" });
                    return;
                }));
                return;
            }
            else
            {
                initSetting = true;
            }
            LoginErrorCode errorCode = LoginOperation.Instance.LoginBeginOperation(authCode,true);
            if (errorCode != LoginErrorCode.SUCCESS)
            {
                ShowError((int)errorCode);
                return;
            }
            // Set between the two steps, so it is already true while LoginEndOperation runs.
            ShareData.PCManagerIsLogin = true;
            errorCode = LoginOperation.Instance.LoginEndOperation();
            if (errorCode != LoginErrorCode.SUCCESS)
            {
                ShowError((int)errorCode);
                return;
            }
            // Success raises CloseRequest with Method "Close", while initialization failure and
            // CloseCommand raise ClosedRequest with "Closed", letting the view tell the two apart.
            DispatcherHelper.RunAsync(new Action(() =>
            {
                this.CloseRequest.Raise(new Notification { Method = "Close" });
                return;
            }));
            
            //隐藏当前窗口
        }
        private void ShowError(int errorCode)
        {
            this.Model.WaitVisibility = Visibility.Collapsed;
            this.Model.ShowInterMessage = Visibility.Visible;
            var tempErrorCodeStr = Application.Current.FindResource("ErrorCodeNotice") + errorCode.ToString();
            // Codes 911 and 913 each get their own resource text; any other code, say 500, shows
            // LoginSkipErrorNotice followed by ErrorCodeNotice and "500".
            if (errorCode == 911)
            {
                this.Model.Error_Notice = (Application.Current.FindResource("NetSkipErrorNotice").ToString());
            }
            else if (errorCode == 913)
            {
                this.Model.Error_Notice = (Application.Current.FindResource("ErrorNotice_ServiceNotSupport").ToString());
            }
            else
            {
                this.Model.Error_Notice =(Application.Current.FindResource("LoginSkipErrorNotice") + tempErrorCodeStr);
            }
            this.Model.CanClick = true;
        }

        private void RefreshPage()
        {
            LogHelper.WriteTraceLog("Click Reface PCMangerLoginWait");
            // Clicking stays disabled until ShowError re-enables it.
            Model.CanClick = false;
            LoginBySDK.Instance.Login();
        }

        /// <summary>
        /// 授权码获取AT,并获取PIN码
        /// </summary>
        public void SetLoginCode(LoginErrorCode code, string authCode)
        {
            this.Model.WaitVisibility = Visibility.Visible;
            this.Model.ShowInterMessage = Visibility.Collapsed;
            if (code != LoginErrorCode.SUCCESS)
            {
                ShowError((int)code);
                this.Model.CanClick = true;
                return;
            }
            {
                // The login steps run off the calling thread; IsBackground lets the process exit
                // even while the login is still running.
                Thread thread = new Thread(obj =>
                {
                    Login(authCode);
                })
                { IsBackground = true };
                thread.Start();
            }
        }
    }
}
