/*
 * Account SDK callback kinds: SDK_LOGIN is 0, SDK_EXIT is 1 and SDK_LOGOUT is 2.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 帐号SDK回调消息类型
    /// </summary>
    public enum MessageType
    {
        SDK_LOGIN,
        SDK_EXIT,
        SDK_LOGOUT
    }
}
