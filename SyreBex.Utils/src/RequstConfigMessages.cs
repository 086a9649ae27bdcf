namespace SyreBex.Utils
{
    /// <summary>
    /// Numeric values may be persisted, so keep existing numbers unchanged when adding types.
    /// </summary>
    public enum ConfigEntityType
    {
        DBKey = 0,
        RT = 1,
        PushInfo = 2,
        GuidInfo = 3,
        AppSecondKey = 4,
        CacheInfo = 5,
        GRSInfo = 6,
        pcClientInfo = 7,
        AutoLogin = 8,
        MainPort = 9,
        /// <summary>
        /// Same entry as DBKey: the per-user database keys.
        /// </summary>
        PcUserSecretKey = DBKey,
        /// <summary>
        /// Same entry as GRSInfo: the cached GRS answer.
        /// </summary>
        GRS = GRSInfo
    };

    /// <summary>
    /// Bit flags meant to be combined with OR.
    /// </summary>
    public enum InfoFileOptions
    {
        FileOption_Nothing = 0,
        FileOption_NoRecursive = 0x00000001,
        FileOption_CloseAll = 0x00000002,
        FileOption_Max = 0x00000004
    };

    public enum InfoOptions
    {
        ShowInInform = 0,
        Support = 1,
        ShowInSupported = 2,
        TypeOfValue = 3,
    };

    //status flag define
    public enum Status
    {
        None = 0,
        Accepted = 1,
        Filled = 2,
        Updated = 4,
        Finalized = 8,
    };

}
