/*
 * Login result codes. Success is 0, and EN_ERR_SUCCESS, SUCCESS and Ok are aliases of it; the
 * failures after it count up from 1 to 9.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 登录结果码
    /// </summary>
    public enum LoginErrorCode
    {
        Success = 0,
        GetATFail,
        GetUIDFail,
        GetCountryCodeFail,
        CheckCountryCodeFail,
        GetPushTokenFail,
        UserRegisterFail,
        EN_ERR_NOT_LOGIN,
        EN_ERR_NEED_UPDATE,
        EN_ERR_NOT_INSTALLED,
        // 两份登录错误处理定下的数: BaseLoginViewModel 判 -3(假错误)、909、908, AtuoLoginViewModel 判
        // WebAuthenF、SERVICE_NOSUPPORT、RemoteErrorCode; WinformWebBrowser 远端错误抛 908
        SERVICE_NOSUPPORT = 909,
        RemoteErrorCode = 908,
        WebAuthenF = -3,
        PC_ERROR_PAGE = 910,
        /// <summary>
        /// Continues counting from PC_ERROR_PAGE, so DecryptATFailed is 911, WebGetError is 912 and
        /// ToWebLogin is 913.
        /// </summary>
        DecryptATFailed,
        WebGetError,
        ToWebLogin,
        EN_ERR_SUCCESS = Success,
        SUCCESS = Success,
        Ok = Success
    }
}
