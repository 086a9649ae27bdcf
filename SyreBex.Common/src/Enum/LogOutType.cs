/*
 * Lists the two ways of logging out: LogoffFromWebPage is 0 and UserLogoutOption is 1.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 退出登录方式
    /// </summary>
    public enum LogOutType
    {
        LogoffFromWebPage,
        UserLogoutOption
    }
}
