namespace SyreBex.Controls
{
    /// <summary>
    /// 按钮旁的处理中指示（设置页迁移缓存时），同 ProgressRing
    /// </summary>
    public class ProgressLoading : ProgressRing
    {
    }
}
