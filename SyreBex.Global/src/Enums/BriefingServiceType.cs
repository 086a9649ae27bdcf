namespace SyreBex.Global.Enums
{
    /// <summary>
    /// 简报变化来源（BriefingHelper.UpdataLocalFiles 的 int 参数）
    /// </summary>
    public enum BriefingServiceType
    {
        /// <summary>
        /// 同步服务
        /// </summary>
        SYN,

        /// <summary>
        /// 服务端数据修改时间（sdsmtime）
        /// </summary>
        SDSM
    }
}
