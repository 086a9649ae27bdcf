namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 升级上报操作类型
    /// </summary>
    public enum UpdateReportOperateType
    {
        /// <summary>
        /// Implicit values continue from 1: DownloadSuccess 2, UpdateSuccess 3, UpgradeFailed 4.
        /// Nothing uses 0, 5 or 6.
        /// </summary>
        DownloadStart = 1, //发起线下下载上报
        DownloadSuccess, //下载成功
        UpdateSuccess, //升级成功
        UpgradeFailed , //点击升级失败
        DownloadFailed = 7,//下载失败
    }
}
