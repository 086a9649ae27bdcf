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
        SERVICE_NOSUPPORT = 909,
        PC_ERROR_PAGE = 908,
        WebAuthenF = 906,
        RemoteErrorCode = 907,
        DecryptATFailed,
        WebGetError,
        ToWebLogin,
        EN_ERR_SUCCESS = Success,
        SUCCESS = Success,
        Ok = Success
    }
}
