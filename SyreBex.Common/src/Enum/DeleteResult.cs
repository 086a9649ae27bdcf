/*
 * PART is 0, so a default DeleteResult reads as partial.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 删除结果
    /// </summary>
    public enum DeleteResult
    {
        PART,
        Success,
        Failure,
        NOK = Failure,
        OK = Success
    }
}
