namespace SyreBex.Global.Enums
{
    /// <summary>
    /// 简报（云端变化汇总）的触发方式
    /// </summary>
    public enum BriefingType
    {
        /// <summary>
        /// 后台（推送“103”、定时）
        /// </summary>
        BackGround,

        /// <summary>
        /// 回收站简报
        /// </summary>
        Cycle,

        /// <summary>
        /// 打开图库引擎
        /// </summary>
        OpenEngine,

        /// <summary>
        /// 打开照片
        /// </summary>
        OPENPHOTO,

        /// <summary>
        /// 全部相册
        /// </summary>
        AlbumAll,

        /// <summary>
        /// 刷新界面
        /// </summary>
        RefreshUI,

        /// <summary>
        /// 新一轮同步
        /// </summary>
        BriefingNewSync
    }
}
