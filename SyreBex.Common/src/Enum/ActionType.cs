namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 通知策略的动作（与OM策略action中的字符串按名称比较）
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// 手动通知（横幅、全屏通知）
        /// </summary>
        ManuNotify,

        /// <summary>
        /// 检测到凭证失效时通知
        /// </summary>
        AtDetectNotify
    }
}
