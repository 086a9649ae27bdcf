/*
 * Account SDK authorization results, valued from ERR_OK at 0 to ERR_NOT_LOGGED_IN at 5. Success
 * and OK are aliases of ERR_OK.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 帐号SDK授权结果
    /// </summary>
    public enum OauthErrorType
    {
        ERR_OK = 0,
        ERR_NEED_UPDATE,
        ERR_NOT_INSTALLED,
        ERR_STAGE_NOT_SUPPORT,
        ERR_UNKNOW,
        ERR_NOT_LOGGED_IN,
        Success = ERR_OK,
        OK = ERR_OK
    }
}
