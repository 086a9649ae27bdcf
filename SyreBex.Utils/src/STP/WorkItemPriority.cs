namespace SyreBex.Utils.STP
{
    /// <summary>
    /// 工作项优先级：值大的先执行，同优先级按入队顺序
    /// </summary>
    public enum WorkItemPriority
    {
        Normal = 2,
        Highest = 4
    }

    /// <summary>
    /// 工作项委托（一个参数）
    /// </summary>
    public delegate void Action<T>(T arg);

    /// <summary>
    /// 工作项委托（两个参数）
    /// </summary>
    public delegate void Action<T1, T2>(T1 arg1, T2 arg2);

    /// <summary>
    /// 工作项委托（三个参数）
    /// </summary>
    public delegate void Action<T1, T2, T3>(T1 arg1, T2 arg2, T3 arg3);
}
