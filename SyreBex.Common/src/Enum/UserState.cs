/*
 * Tray icon user states: Offline is 0, Online is 1, Full is 2 and Syncing is 3.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 用户状态(托盘图标)
    /// </summary>
    public enum UserState
    {
        Offline,
        Online,
        Full,
        Syncing
    }
}
