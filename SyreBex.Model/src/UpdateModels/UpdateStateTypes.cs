namespace SyreBex.Model.UpdateModels
{
    /// <summary>
    /// æ´æ°ç¶æä¿¡æ¯
    /// </summary>
    public enum UpdateStateTypes
    {
        /// <summary>
        /// ç½ç»ä¸é
        /// </summary>
        NoNetork = 1,
        /// <summary>
        /// è½¯ä»¶å¼ºå¶æ´æ°
        /// </summary>
        Forced = 2,
        /// <summary>
        /// è½¯ä»¶éå¼ºå¶æ´æ°
        /// </summary>
        NoForced = 3,
        /// <summary>
        /// å·²ç»æ¯æ°ç¿æ¬
        /// </summary>
        Newest = 4,
        /// <summary>
        /// æ¯æè¯·æ±
        /// </summary>
        UnPositive = 5,
        /// <summary>
        /// åæ°é 
        /// </summary>
        ErrorParamete = 6,
        /// <summary>
        /// æä½å¼å¸¸
        /// </summary>
        OperateException = 7,
        /// <summary>
        /// States the update check reports (values used by the callers).
        /// </summary>
        Pass = 8,
        FORCEUPGRADE = 9,
        NetClosed = 10,
        NetworkDisconnected = 11,
        UpdateLow = 12,
        UpdateHigh = 13,
        UpdateRequestOutOfTimesFail = 14,
        UpdateServerException = 15,
        ScanOrConnUpdateDownloadLink500when1003 = 16
    }
}
