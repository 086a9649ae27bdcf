/*
 * Lists three detection outcomes for an installation: Absent, Present and Newer.
 */
namespace InstallCloud
{
    /// <summary>
    /// 安装状态
    /// </summary>
    public enum DetectionState
    {
        Absent,
        Present,
        Newer
    }
}
