namespace SyreBex.Model
{
    /// <summary>
    /// æ¥è¯¢å½åæä½ç±»å
    /// </summary>
    public enum CurrentOperationType
    {
        /// <summary>
        /// æ£æ¥ç³»ç»çæ¬
        /// </summary>
        CheckNewVersion,
        /// <summary>
        /// è·å62å·ææ´æ°åå®ä¹åè¡¨
        /// </summary>
        RequestGetFileListInfo,
        /// <summary>
        /// è¯·æ±ææ´æ°æ¥å¿
        /// </summary>
        RequestGetChangeLogInfo,

        /// <summary>
        /// ä¸è½½ææ´æ°æ¥å¿æä»¶
        /// </summary>
        DownChangeLogFile,

        /// <summary>
        /// ä¸è½½å®æ´åä»¶
        /// </summary>
        DownUpdatePackage
    }

    /// <summary>
    /// Members are numbered implicitly from 0 in declaration order, so reordering them changes the
    /// values of stored or sent IDs.
    /// </summary>
    public enum QueryCMDID
    {
        /// <summary>
        /// ç³»ç»ç»å½
        /// </summary>
        CheckVersion,
        /// <summary>
        /// æ£æ¥è½¯ä»¶ä¸è½½å°å
        /// </summary>
        GetFileListInfo,
        /// <summary>
        /// æ£æ¥ææ´æ°æ¥å¿
        /// </summary>
        GetChangeLogInfo
    }

    /// <summary>
    /// æ£æ¥æ´æ°æ¥åç±»å
    /// </summary>
    public enum SelfCheckType
    {
        /// <summary>
        /// èªå¨æ£æ¥
        /// </summary>
        AutoCheck,
        /// <summary>
        /// æå¨æ£æ¥
        /// </summary>
        ManuCheck
    }
}
