namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 操作结果
    /// </summary>
    public enum OprResultCode
    {
        Success,
        Fail
    }
}
