namespace SyreBex.Common.Enum
{
    /// <summary>
    /// UserProperties 中 isFirstLogin 的取值：0 为首次登录（同步盘引导尚未完成）
    /// </summary>
    public enum IsFirstLogin
    {
        FIRST = 0
    }

    /// <summary>
    /// UserProperties 中 IsDefaultDownLoadFolder 的取值：1 为使用默认下载目录
    /// </summary>
    public enum IsDefaultDownLoadFolderEnum
    {
        YES = 1
    }
}
