namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 同步盘开关日志中的状态：勾选为 1，取消为 0
    /// </summary>
    public enum SyncDiskSwitchLogStatus
    {
        UN_CHECK = 0,
        CHECK = 1
    }
}
