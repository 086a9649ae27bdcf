/*
 * Sync folder operation kinds. ResolverConflict is fixed at 5, and the default value 0 has no
 * name.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 同步文件夹操作类型
    /// </summary>
    public enum SyncFolderOperateType
    {
        ResolverConflict = 5
    }
}
