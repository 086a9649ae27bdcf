namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 提示类别
    /// </summary>
    public enum PromptType
    {
        /// <summary>
        /// 登录内部
        /// </summary>
        Login,
        /// <summary>
        /// 登出内部
        /// </summary>
        Logout,
        /// <summary>
        /// 内部切换用户
        /// </summary>
        ChangeUser,

        #region 调用方使用的取值
        ContinueTask,
        CaneleLoginTask,
        ConformCanele,
        LogOut = Logout,
        #endregion
    }
}
