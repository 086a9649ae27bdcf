namespace SyreBex.Model.UpdateModels
{
    /// <summary>
    /// æ£æ¥æ´æ°æ¶æºç±»å
    /// </summary>
    public enum CheckUpdaeStatuTimeTypes
    {
        /// <summary>
        /// ç»å½åæ£æ¥
        /// </summary>
        BeforeLogin,
        /// <summary>
        /// å®æ¶æ£æ¥
        /// </summary>
        Clocking,
        /// <summary>
        /// ç»å½åæ£æ¥
        /// </summary>
        AfterLogin,
        /// <summary>
        /// æå¨æ£æ¥
        /// </summary>
        Manual,
        /// <summary>
        /// Client start, before the login window
        /// </summary>
        ClientInitToCheckUpdate,
        /// <summary>
        /// Forced check requested from the settings
        /// </summary>
        Force,
    }
}
