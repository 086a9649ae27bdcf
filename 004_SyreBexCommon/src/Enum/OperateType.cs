namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 用户操作类型
    /// </summary>
    public enum OperateType
    {
        /// <summary>
        /// 定时自动触发
        /// </summary>
        TimedTrigger,
        /// <summary>
        /// 鼠标单击
        /// </summary>
        MouseClick,
        /// <summary>
        /// 鼠标双击
        /// </summary>
        DoubleClick,
        /// <summary>
        /// 键盘操作
        /// </summary>
        KeyboardOpr,
        /// <summary>
        /// 鼠标拖拽
        /// </summary>
        MouseDrag,
        /// <summary>
        /// 关联触发
        /// </summary>
        AssociationTrigger,
        /// <summary>
        /// 右键菜单
        /// </summary>
        RightClick
    }
}
