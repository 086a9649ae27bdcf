namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 同步文件夹首次状态
    /// </summary>
    public enum SyncFolderFirstStatus
    {
        NO,
        YES
    }
}
