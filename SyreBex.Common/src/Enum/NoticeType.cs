namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 公告类型
    /// </summary>
    public enum NoticeType
    {
        TOP,
        SCREEN
    }
}
