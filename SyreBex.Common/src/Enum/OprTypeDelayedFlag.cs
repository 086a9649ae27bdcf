/*
 * Enumerates delay flags for operations. The base members None to SetSyncType take values 0 to 4,
 * and the caller values continue from NoUploadOPLogATOnce (5) to open (22).
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 操作经延时判定是否写入本地DB
    /// </summary>
    public enum OprTypeDelayedFlag
    {
        /// <summary>
        /// 根据类型判断是否满足上报条件
        /// </summary>
        None,
        /// <summary>
        /// 设置HOT_OBS_UPLOAD_TIME
        /// </summary>
        SetDelayed,
        /// <summary>
        /// 满足最短间隔30分钟，获取设置HOT_OBS_UPLOAD_TIME
        /// </summary>
        GetDelayedOprType,
        /// <summary>
        /// 满足最短间隔30分钟，获取设置HOT_OBS_UPLOAD_TIME,并且有批量选择的图片
        /// </summary>
        GetDelayedBatchSel,
        /// <summary>
        /// 设置HOT_OBS_SYNC_TIME，并写入实时文件
        /// </summary>
        SetSyncType,

        #region 调用方使用的取值
        NoUploadOPLogATOnce,
        NeedUploadOPLogATOnce,
        UploadOPLogATOnce,
        Sync,
        Delayed,
        OPR_TYPE_DEALED_NOT_THREAD,
        PRECEDING_DEL,
        NOT_DELAY,
        DELAY,
        NotImportant,
        Important,
        NoDelayed,
        Immediate,
        BothRealTimeReport,
        SaveOnly,
        Normal,
        close,
        open,
        /// <summary>
        /// DELAYED reuses Delayed's 9 and none reuses None's 0, so neither adds a value, and
        /// converting 0 or 9 to text may give either name.
        /// </summary>
        DELAYED = Delayed,
        none = None,
        #endregion
    }
}
