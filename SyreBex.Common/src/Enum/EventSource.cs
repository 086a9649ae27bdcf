namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 操作日志的事件来源
    /// </summary>
    public enum EventSource
    {
        NotifyWindow
    }
}
