/*
 * Upload stages valued 0 to 3, from Connection through UpLoaded.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 上传状态
    /// </summary>
    public enum UpLoadStatus
    {
        Connection,
        UpLoading,
        WriteToDB,
        UpLoaded,
    }
}
