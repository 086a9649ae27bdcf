/*
 * Enumerates user operation kinds. The seven base members take values 0 to 6, and the caller
 * values continue the count in declaration order. The last three members are aliases that reuse an
 * earlier value, so turning one of those values back into text may yield either spelling.
 */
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
        RightClick,

        #region 调用方使用的取值
        /// <summary>
        /// ADVANCE is 7, and each caller value below takes the next number, so SELECTED is 18,
        /// Click is 13 and ShortCutKey is 32.
        /// </summary>
        ADVANCE,
        DownLoadThumb,
        TYPE_CLICK,
        Act,
        Operate,
        Drop,
        Click,
        AutoBirth,
        Success,
        Toggle,
        MultiSelect,
        SELECTED,
        OPEN,
        Login,
        取消,
        OPEN_LINK,
        SINGLE_CLICK,
        UNSELECT,
        Delete,
        Learn,
        Cancel,
        OUTSIDE,
        Mouse,
        Result,
        Move,
        ShortCutKey,
        DragDrop,
        点击,
        进入,
        PICTURE,
        CLOSE,
        ESC,
        FrontEndOperate,
        Action,
        AlbumDeleteMode,
        Gallery_Menu,
        ShiftOperateMouseLeftClick,
        MouseLeftClick,
        Clean,
        SingleClick,
        RightMouse,
        ButtonChick,
        ScrollBar,
        CloudTrans2Cloud,
        UpClick,
        Photo_Operate_ShowPhotoList,
        Notify,
        Button,
        Automatic,
        DoubleButton,
        Finish,
        Internet,
        Single,
        end,
        batchUpload,
        NotDelayed,
        Delayed,
        ClickFiles,
        DragAndDrop,
        Del,
        UI,
        SwitchPage,
        /// <summary>
        /// 同步设置 is 69, the last new value; the members after it add no numbers.
        /// </summary>
        同步设置,
        /// <summary>
        /// Selected reuses SELECTED's 18, so a comparison against either name matches the same
        /// stored value.
        /// </summary>
        Selected = SELECTED,
        /// <summary>
        /// ClICK reuses Click's 13.
        /// </summary>
        ClICK = Click,
        /// <summary>
        /// ShortcutKey reuses ShortCutKey's 32.
        /// </summary>
        ShortcutKey = ShortCutKey,
        #endregion
    }
}
