namespace SyreBex.Global.Enums
{
    /// <summary>
    /// 简报执行结果
    /// </summary>
    public enum BriefingResult
    {
        /// <summary>
        /// 无结果
        /// </summary>
        None,

        /// <summary>
        /// 正在执行简报
        /// </summary>
        InExecute,

        /// <summary>
        /// 正在同步
        /// </summary>
        IsSyncing,

        /// <summary>
        /// 正在全量下载
        /// </summary>
        IsAllDowning,

        /// <summary>
        /// 简报成功
        /// </summary>
        BriefingSuccess,

        /// <summary>
        /// 简报失败
        /// </summary>
        BriefingFailed,

        /// <summary>
        /// 请求失败
        /// </summary>
        RequestFailed,

        /// <summary>
        /// 数据已全部同步
        /// </summary>
        AllDataSynced,

        /// <summary>
        /// 版本查询成功（LockOperation.UpdataSuccess）
        /// </summary>
        Success,

        /// <summary>
        /// 版本查询失败（LockOperation.UpdataSuccess）
        /// </summary>
        Fail,

        /// <summary>
        /// 同 BriefingSuccess
        /// </summary>
        BriefingSucceed = BriefingSuccess
    }
}
