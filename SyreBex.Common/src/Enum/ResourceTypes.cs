namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 同步资源类型
    /// </summary>
    public enum ResourceTypes
    {
        DESKTOP = 6,
        DOCUMENT
    }
}
