namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 同步开关选项
    /// </summary>
    public enum SyncSwitchOption
    {
        NO,
        YES
    }
}
