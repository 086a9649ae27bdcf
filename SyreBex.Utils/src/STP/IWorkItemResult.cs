namespace SyreBex.Utils.STP
{
    /// <summary>
    /// 已入队工作项的句柄
    /// </summary>
    public interface IWorkItemResult
    {
        /// <summary>
        /// 取消工作项：尚未开始的不再执行并返回true；已开始或已结束的返回false。
        /// abortExecution is accepted for the callers' form; a running item is never aborted.
        /// </summary>
        bool Cancel(bool abortExecution);
    }
}
