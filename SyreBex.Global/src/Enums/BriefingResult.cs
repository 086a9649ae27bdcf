namespace SyreBex.Global.Enums
{
    /// <summary>
    /// 简报执行结果
    /// </summary>
    public enum BriefingResult
    {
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

        #region 调用方使用的同义取值
        /// <summary>
        /// 简报成功，数据已全部同步（调用方所用的名字）
        /// </summary>
        None = BriefingSuccess,
        AllDataSynced = BriefingSuccess,
        BriefingSucceed = BriefingSuccess,

        /// <summary>
        /// 版本查询成功（LockOperation.UpdataSuccess）
        /// </summary>
        Success = BriefingSuccess,

        /// <summary>
        /// 请求失败
        /// </summary>
        RequestFailed = BriefingFailed,

        /// <summary>
        /// 版本查询失败（LockOperation.UpdataSuccess）
        /// </summary>
        Fail = BriefingFailed,
        #endregion
    }
}
