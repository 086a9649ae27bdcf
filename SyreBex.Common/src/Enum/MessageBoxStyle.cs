/*
 * Message box styles, valued in order from OkCancel at 0 to NoClose at 3.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 消息框样式
    /// </summary>
    public enum MessageBoxStyle
    {
        OkCancel,
        Normal,
        Default,
        NoClose
    }
}
