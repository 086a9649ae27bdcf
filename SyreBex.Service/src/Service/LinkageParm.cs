namespace SyreBex.Service
{
    /// <summary>
    /// 主进程推给同步盘进程的 IPC 命令号（PushMessageCommand / PushStatusCommand）
    /// </summary>
    public enum LinkageParm
    {
        /// <summary>
        /// 新的 AccessToken
        /// </summary>
        AccessToken = 3,

        /// <summary>
        /// 网络离线状态
        /// </summary>
        NetworkStatus = 4
    }
}
