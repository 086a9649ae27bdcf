/*
 * Wraps the HWAccountOauthSdk account SDK in a lazily created singleton whose constructor
 * registers SDKCallBack for SDK notifications. InitSDK must succeed before Login does anything; it
 * records the installed flag and the callback that receives login results. Both Login and an
 * SDK_LOGIN notification request an access code and pass the result to LoginOperation.
 * LoginOperation maps the SDK error type to a LoginErrorCode, delivers it with the code through
 * that callback, then releases the code. Exit and logout notifications can log the user out of the
 * app or end the process with Environment.Exit.
 */
using System;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Service.Sync;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service.Static
{
    /// <summary>
    /// PCManager SDK
    /// </summary>
    public class LoginBySDK
    {
        #region Fields

        /// <summary>
        /// Guards singleton creation; lock_object serialises SDK_LOGIN handling.
        /// </summary>
        private static readonly object locker = new object();
        private static LoginBySDK instance = null;
        private readonly object lock_object = new object();
        private readonly object operation_lock = new object();

        private Action<LoginErrorCode, string> loginAction = null;
        /// <summary>
        /// Kept in a field for the instance's lifetime, so the callback registered with the SDK
        /// stays referenced.
        /// </summary>
        private HWAccountOauthSdk.NotifyCallback sdkNotice = null;

        /// <summary>
        /// Set true only when Init returns ERR_OK; Login does nothing until then.
        /// </summary>
        public bool HasInstallPCManager = false;

        /// <summary>
        /// False after Login sees ERR_NOT_LOGGED_IN, true after Login passes any other result to
        /// LoginOperation; GetStatus returns it.
        /// </summary>
        private bool ShowLoginWindow;

        #endregion

        #region Constructors

        private LoginBySDK()
        {
            try
            {
                //Register to handle PCManager callbacks
                LogHelper.WriteTraceLog("Init LoginSDK");
                sdkNotice = SDKCallBack;
                // Registration happens on first access to Instance. If it throws, the error is
                // logged and the instance is still created.
                HWAccountOauthSdk.RegisterNotifyFunction(sdkNotice);
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog(e);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Service instance
        /// </summary>
        public static LoginBySDK Instance
        {
            get
            {
                // Double-checked locking: the lock is taken only while no instance exists yet.
                if (instance == null)
                {
                    lock (locker)
                    {
                        if (instance == null)
                        {
                            instance = new LoginBySDK();
                        }
                    }
                }

                return instance;
            }
        }

        #endregion

        #region Interface

        private void SDKCallBack(MessageType type, string code)
        {
            LogHelper.WriteTraceLog("Get PCManager Message : " + type);

            if (type == MessageType.SDK_LOGIN)
            {
                lock (lock_object)
                {
                    LogHelper.WriteTraceLog("Get Message Login To Login");
                    // When already logged in, only the stored user id is refreshed and no new code
                    // is requested.
                    if (ShareData.PCManagerIsLogin)
                    {
                        LogHelper.WriteTraceLog("Is Logined To Get Userid");

                        ShareData.PCManagerUserid = GetUserid();
                        return;
                    }
                    string outhCode = null;
                    var result = HWAccountOauthSdk.GetAccessCode(
                        "YOUR_CLIENT_ID",
                        "https://www.account.example/auth/account/base.profile https://www.account.example/auth/account/devicelist https://www.account.example/auth/drive",
                        ref outhCode, 5000, 0, 0);

                    
                    // The code reaches the caller through loginAction, which is null when InitSDK
                    // was called without a callback.
                    LoginOperation(result, outhCode);

                }
            }
            else if (type == MessageType.SDK_EXIT)
            {
                // Exit notifications end the process only when no SDK login is active; otherwise
                // they are ignored.
                if (!ShareData.PCManagerIsLogin)
                {
                    LogHelper.WriteTraceLog("Close Window by " + type);

                    UninitSDK(code);
                    Environment.Exit(0);
                }

            }
            else if (type == MessageType.SDK_LOGOUT)
            {
                if (AppManager.Instance.App != null)
                {
                    var userid = ShareData.PCManagerUserid;
                    // Logout is honoured only when the SDK user matches the app's current user. A
                    // forced token refresh must then succeed before the app logs out.
                    if (!string.IsNullOrEmpty(userid) && userid.Equals(ShareData.UserInfo.UserId))
                    {
                        LogHelper.WriteTraceLog("PCManger Is Logout");

                        //E-before exiting, confirm that the login state can be exited
                        if (DataTimingCheck.ATCheckAndUpdate(DateTime.Now, false))
                        {
                            AppManager.Instance.App.Logout();
                        }
                    }
                }
                else
                {
                    LogHelper.WriteTraceLog("PCManger Is Logout APP Exit");

                    // With no app instance, a logout notification ends the process.
                    Environment.Exit(0);
                }
            }
        }
        /// <summary>
        /// Process the authorization code
        /// </summary>
        /// <param name="type"></param>
        /// <param name="outhCode"></param>
        private void LoginOperation(OauthErrorType type, string outhCode)
        {
            // Mapping: ERR_OK with a code gives SUCCESS, and ERR_OK without one gives NOT_LOGIN.
            // NEED_UPDATE maps to itself, NOT_INSTALLED and STAGE_NOT_SUPPORT both give
            // NOT_INSTALLED, and anything else gives NOT_LOGIN.
            if (type == OauthErrorType.ERR_OK)
            {
                if (outhCode == null)
                {
                    LogHelper.WriteTraceLog("Get outhcode from sdk failed : outhCode is null");

                    if (loginAction != null)
                    {
                        loginAction(LoginErrorCode.EN_ERR_NOT_LOGIN, null);
                    }
                    
                }
                else
                {
                    String deviceName = string.Empty;
                    var res = HWAccountOauthSdk.GetDeviceName(ref deviceName);
                    if (res == OauthErrorType.ERR_OK)
                    {
                        // Example: a device name "MyPC" stores "MyPC-". If the lookup fails,
                        // PCModel keeps its previous value.
                        ShareData.PCModel = deviceName + "-";
                        LogHelper.WriteTraceLog("Get PCModel : " + deviceName);
                    }
                    else
                    {
                        LogHelper.WriteTraceLog("Get DeviceName Failed : " + res);
                    }

                    if (loginAction != null)
                    {
                        loginAction(LoginErrorCode.EN_ERR_SUCCESS, outhCode);
                    }
                }
            }
            else if (type == OauthErrorType.ERR_NEED_UPDATE)
            {
                LogHelper.WriteTraceLog("Login By SDK Failed : " + type);

                if (loginAction != null)
                {
                    loginAction(LoginErrorCode.EN_ERR_NEED_UPDATE, null);
                }
            }
            else if (type == OauthErrorType.ERR_NOT_INSTALLED)
            {
                LogHelper.WriteTraceLog("Login By SDK Failed : " + type);

                if (loginAction != null)
                {
                    loginAction(LoginErrorCode.EN_ERR_NOT_INSTALLED, null);
                }
            }
            else if (type == OauthErrorType.ERR_STAGE_NOT_SUPPORT)
            {
                LogHelper.WriteTraceLog("Login By SDK Failed : " + type);

                if (loginAction != null)
                {
                    loginAction(LoginErrorCode.EN_ERR_NOT_INSTALLED, null);
                }
            }
            else
            {
                LogHelper.WriteTraceLog("Get outhcode from sdk failed : " + type);

                if (loginAction != null)
                {
                    loginAction(LoginErrorCode.EN_ERR_NOT_LOGIN, null);
                }
                
            }
            // The code is released only after loginAction has returned.
            HWAccountOauthSdk.ReleaseMemory(ref outhCode);
            
        }
        /// <summary>
        /// Release PCManager
        /// </summary>
        /// <param name="authCode"></param>
        public void UninitSDK(string authCode)
        {
            HWAccountOauthSdk.Uninit();
        }

        /// <summary>
        /// Release PCManager
        /// </summary>
        public void UninitSDK()
        {
            UninitSDK(null);
        }

        /// <summary>
        /// InitPCManager
        /// </summary>
        /// <param name="callBack"></param>
        /// <returns></returns>
        public OauthErrorType InitSDK(Action<LoginErrorCode, string> callBack)
        {
            // ERR_UNKNOW is returned if Init throws.
            var isHasPCManager = OauthErrorType.ERR_UNKNOW;
            try
            {
                isHasPCManager = HWAccountOauthSdk.Init();

                if (isHasPCManager == OauthErrorType.ERR_OK)
                {
                    HasInstallPCManager = true;
                    // The callback is replaced only on success, so a failed Init keeps any earlier
                    // callback.
                    loginAction = callBack;
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog(e);
            }
            
            return isHasPCManager;
        }

        /// <summary>
        /// InitPCManager without a login callback (auto login only asks whether the SDK answers)
        /// </summary>
        /// <returns></returns>
        public OauthErrorType InitSDK()
        {
            // On success this clears loginAction, so later access codes are not delivered to
            // anyone.
            return InitSDK(null);
        }

        /// <summary>
        /// PCManager Login
        /// </summary>
        public void Login()
        {
            if (!HasInstallPCManager)
            {
                LogHelper.WriteTraceLog("PCManager Is Not Init");
                return;
            }

            string outhCode = null;

            var result = HWAccountOauthSdk.GetAccessCode(
                "YOUR_CLIENT_ID",
                "https://www.account.example/auth/account/base.profile https://www.account.example/auth/account/devicelist https://www.account.example/auth/drive",
                ref outhCode, 5000, 0, 0);


            // A not-logged-in SDK ends the attempt quietly: no callback runs and the window flag
            // is cleared.
            if (result == OauthErrorType.ERR_NOT_LOGGED_IN)
            {
                ShowLoginWindow = false;
                LogHelper.WriteTraceLog("PCManager Is Not Login : " + result);
                return;
            }

            LoginOperation(result, outhCode);
            ShowLoginWindow = true;

            HWAccountOauthSdk.ReleaseMemory(ref outhCode);
        }

        /// <summary>
        /// obtain windowState
        /// </summary>
        /// <returns></returns>
        public bool GetStatus()
        {
            return ShowLoginWindow;
        }

        /// <summary>
        /// Get Userid
        /// </summary>
        /// <returns></returns>
        public string GetUserid()
        {

            // Returns null, not an empty string, when the SDK call fails.
            String userid = string.Empty;
            var value = HWAccountOauthSdk.GetUserId(ref userid);
            if (value == OauthErrorType.ERR_OK)
            {
                return userid;
            }

            LogHelper.WriteTraceLog("Get PCManager Userid Failed : " + value);
            return null;
        }

        /// <summary>
        /// PCManagerLog out
        /// </summary>
        /// <param name="type"></param>
        public void Logout(LogOutType type)
        {
            // The SDK account is logged out only if ShareData records an SDK login, but Uninit
            // always runs.
            if (ShareData.PCManagerIsLogin)
            {
                HWAccountOauthSdk.LogOutAccount(type);
            }
            UninitSDK(null);
        }

        #endregion
    }
}
