/*
 * Backs the tray icon menu and its popup. Most commands first log the click to the operation log,
 * the BI log or both, then either open a web address or call a delegate that the owner assigns to
 * the public Action fields. With no delegate assigned, most commands just skip that step. Log-out
 * instead falls back to flagging ShareData.IsNotifyLogOut and activating the main window, and exit
 * ends the process directly. Several handlers treat the user as logged out when ShareData.UserInfo
 * is null or its AT is empty, and use a different logging overload in that case.
 */
using SyreBex.Common.Enum;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SyreBex.ViewModel
{
    public class NotifyIconViewModel : BindableBase
    {
        /// <summary>
        /// Looked up once at construction, so the "CloudStorageFull" resource and
        /// Application.Current must already exist; FindResource throws if the key is missing.
        /// </summary>
        private string _cloudFullStr = System.Windows.Application.Current.FindResource("CloudStorageFull").ToString();
        /// <summary>
        /// Starting value for CloudFullToastHorizontalOffsetDou, which can replace it later with
        /// change notification.
        /// </summary>
        private double _cloudFullToastHorizontalOffsetDou = -77.0;

        /// <summary>
        /// Each command calls a private handler that reads the Action fields only at click time, so
        /// the owner may assign those fields after construction. MainUserInfo takes the
        /// ShareData.UserInfo reference held at this moment; a later replacement of
        /// ShareData.UserInfo is not picked up.
        /// </summary>
        public NotifyIconViewModel()
        {
            ShowSetUpWindowCommand = new RelayCommand(On_ShowSetUpWindow);
            NotifyIconShowTransferWindowCommand = new RelayCommand(On_ShowTransferWindow);
            AccessPortalCommand = new RelayCommand(On_AccessPortal);
            ExitCommand = new RelayCommand(On_ExitApplication);
            ActiveMainWindowCommand = new RelayCommand(On_ActiveWindow);
            LogInOrOutCommand = new RelayCommand<bool>(On_LogInOrOut);
            MainUserInfo = ShareData.UserInfo;
            OpneHelpCommand = new RelayCommand(OpneHelpUrl);
            ShowAboutWindowCommand = new RelayCommand(ShowAboutWindow);
            ShowProblemFeedbackCommand = new RelayCommand(ShowProblemFeedback);
            OpneAccessPortalCommand = new RelayCommand(_UrlAccessPortal);
            ProxyMyGalvoRioAccountCommand = new RelayCommand(ProxyMyGalvoRioAccount);
            PurchaseWindowCommand = new RelayCommand(ShowPurchase);
        }

        /// <summary>
        /// Uses the app's own purchase window when AppManager has an App; otherwise it only
        /// activates the main window through ActiveWindow, and does nothing if that is unassigned.
        /// </summary>
        private void ShowPurchase()
        {
            if (AppManager.Instance.App != null)
            {
                AppManager.Instance.App.ShowPurchaseSpaceWindow();
            }
            else
                ActiveWindow?.Invoke();
        }

        /// <summary>
        /// Logs to both loggers, then opens the user-center page. The page gets the portal's logout
        /// address as its service parameter and the user's language code in lower case. The logged
        /// URL leaves out that query string.
        /// </summary>
        private void ProxyMyGalvoRioAccount()
        {
            BiLogManager.Instance.OperateLog(UpLogType.TYPE_OPEN_MYHUAWEI, null);
            OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.USER_CENTER,
                OperateType.OPEN_LINK,
                InterfaceDescription.CASBaseUrl + "/CAS/portal/userCenter/index.html", 1, null);
            System.Diagnostics.Process.Start(InterfaceDescription.CASBaseUrl +
                                             "/CAS/portal/userCenter/index.html?service=" +
                                             InterfaceDescription.PortalUrl + "/logout&reqClientType=1" +
                                             "&loginChannel=1000002" + "&lang=" +
                                             ShareData.UserPropertiesShow.Language.ToLower());
        }

        /// <summary>
        /// Logs to both loggers and opens the portal address itself, whereas On_AccessPortal logs
        /// only to the BI log and hands the action to the AccessPortal delegate.
        /// </summary>
        private void _UrlAccessPortal()
        {
            BiLogManager.Instance.OperateLog(UpLogType.TYPE_OPEN_HUI_YUN, null);
            OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.HM_SERVICE,
                OperateType.OPEN_LINK, null, 1, null);
            System.Diagnostics.Process.Start(InterfaceDescription.PortalUrl);
        }

        /// <summary>
        /// Both branches record the same help address. The logged-out case uses OperateLog with the
        /// NotifyWindow source and "Login", while the logged-in case uses OperateSwitchPageLog.
        /// </summary>
        private void OpneHelpUrl()
        {
            BiLogManager.Instance.OperateLog(UpLogType.TYPE_CLICK_HELP, null);
            if (ShareData.UserInfo == null || string.IsNullOrEmpty(ShareData.UserInfo.AT))
            {
                OperationLogManger.Instance.OperateLog(OperateSwitchPageEventType.OUTER_LINK, OperateType.SINGLE_CLICK,
                    (int)EventSource.NotifyWindow, null, "Login",
                    InterfaceDescription.PortalUrl + "/help");
            }
            else
            {
                OperationLogManger.Instance.OperateSwitchPageLog(OperateSwitchPageEventType.OUTER_LINK,
                    OperateType.SINGLE_CLICK, InterfaceDescription.PortalUrl + "/help", 1, null);
            }

            System.Diagnostics.Process.Start(InterfaceDescription.PortalUrl + "/help");
        }

        /// <summary>
        /// Uses the same logged-in test as OpneHelpUrl to choose the logging overload; the window
        /// itself is shown through AppManager.Instance.MenuAction, which must be set.
        /// </summary>
        private void ShowAboutWindow()
        {
            if (ShareData.UserInfo == null || string.IsNullOrEmpty(ShareData.UserInfo.AT))
            {
                OperationLogManger.Instance.OperateLog(OperateBisicEventType.ABOUT, OperateType.SINGLE_CLICK,
                    (int)EventSource.NotifyWindow, null, "Login", "About");
            }
            else
            {
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.ABOUT);
            }

            BiLogManager.Instance.OperateLog(UpLogType.TYPE_CLICK_ABOUT, null);
            AppManager.Instance.MenuAction.ShowAboutWindow();
        }

        private void ShowProblemFeedback()
        {
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.PROBLEM_FEEDBACK);
            BiLogManager.Instance.OperateLog(UpLogType.TYPE_CLICK_PROBLEM, null);
            AppManager.Instance.MenuAction.ShowProblemFeedbackWindow();
        }

        /// <summary>
        /// The click is logged before anything else. If LogInOrOut is assigned, it receives obj and
        /// the fallback is skipped. Otherwise IsNotifyLogOut is set first, so the flag is already
        /// in place when ActiveWindow runs.
        /// </summary>
        private void On_LogInOrOut(bool obj)
        {
            OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.BUTTON_CLICK,
                OperateType.SINGLE_CLICK,
                (int)EventSource.NotifyWindow,
                JsonConvert.SerializeObject(new Dictionary<string, object>
                {
                    { "type", 0 } //退出登录
                }));
            if (LogInOrOut != null)
            {
                LogInOrOut.Invoke(obj);
                return;
            }

            ShareData.IsNotifyLogOut = true;
            ActiveWindow?.Invoke();
        }

        /// <summary>
        /// Logging happens only on the delegate path. Without ExitApplication, Environment.Exit(0)
        /// ends the process at once and nothing is logged.
        /// </summary>
        private void On_ExitApplication()
        {
            if (ExitApplication != null)
            {
                if (ShareData.UserInfo == null || string.IsNullOrEmpty(ShareData.UserInfo.AT))
                {
                    OperationLogManger.Instance.OperateLog(OperateSpecialEventType.QUIT_SYREBEX,
                        OperateType.SINGLE_CLICK,
                        (int)EventSource.NotifyWindow, null, "Login");
                }
                else
                {
                    OperationLogManger.Instance.OperateSpecialEventLog(OperateSpecialEventType.QUIT_SYREBEX,
                        OperateType.SINGLE_CLICK, (int)EventSource.NotifyWindow, null, 0L,
                        OprTypeDelayedFlag.OPR_TYPE_DEALED_NOT_THREAD);
                }

                ExitApplication.Invoke();
                return;
            }

            System.Environment.Exit(0);
        }

        private void On_ShowSetUpWindow()
        {
            if (ShareData.UserInfo == null || string.IsNullOrEmpty(ShareData.UserInfo.AT))
            {
                OperationLogManger.Instance.OperateLog(OperateBisicEventType.OPEN_SETTING, OperateType.SINGLE_CLICK,
                    (int)EventSource.NotifyWindow, null, "Login", "Setting");
            }
            else
            {
                OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.OPEN_SETTING);
            }

            ShowSetUpWindow?.Invoke();
        }


        private void On_ShowTransferWindow()
        {
            ShowTransferWindow?.Invoke();
        }

        private void On_ActiveWindow()
        {
            ActiveWindow?.Invoke();
        }

        /// <summary>
        /// Logs only to the BI log; the actual navigation is left to the AccessPortal delegate, if
        /// one is assigned.
        /// </summary>
        private void On_AccessPortal()
        {
            BiLogManager.Instance.OperateLog(UpLogType.TYPE_OPEN_HUI_YUN, null);

            AccessPortal?.Invoke();
        }

        public RelayCommand ExitCommand { get; set; }
        public RelayCommand<bool> LogInOrOutCommand { get; set; }
        public RelayCommand ShowSetUpWindowCommand { get; set; }
        public RelayCommand NotifyIconShowTransferWindowCommand { get; set; }
        public RelayCommand ActiveMainWindowCommand { get; set; }
        public RelayCommand AccessPortalCommand { get; set; }
        public RelayCommand ShowAboutWindowCommand { get; set; }
        public RelayCommand ShowProblemFeedbackCommand { get; set; }
        public RelayCommand OpneHelpCommand { get; set; }
        public RelayCommand OpneAccessPortalCommand { get; set; }
        public RelayCommand ProxyMyGalvoRioAccountCommand { get; set; }
        public RelayCommand PurchaseWindowCommand { get; set; }

        private UserInfoModel _mainUserInfo;

        public UserInfoModel MainUserInfo
        {
            get { return _mainUserInfo; }
            set { SetProperty(ref _mainUserInfo, value); }
        }

        private bool _popupVisible;

        /// <summary>
        /// These are public delegate fields, not events: the owner assigns one handler to each, and
        /// a new assignment replaces the earlier one.
        /// </summary>
        public System.Action<bool> LogInOrOut;
        public System.Action ExitApplication;

        public System.Action ShowSetUpWindow;

        public System.Action ShowTransferWindow;

        public System.Action ActiveWindow;

        public System.Action AccessPortal;

        public bool PopupVisible
        {
            get { return _popupVisible; }
            set
            {
                SetProperty(ref _popupVisible, value);
            }
        }

        public string CloudFullStr
        {
            get { return _cloudFullStr; }
            set { SetProperty(ref _cloudFullStr, value); }
        }

        public double CloudFullToastHorizontalOffsetDou
        {
            get { return _cloudFullToastHorizontalOffsetDou; }
            set { SetProperty(ref _cloudFullToastHorizontalOffsetDou, value); }
        }
    }
}
