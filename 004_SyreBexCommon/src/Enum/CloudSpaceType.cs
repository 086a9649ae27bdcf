namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 云空间数据类型
    /// </summary>
    public enum CloudSpaceType
    {
        RecycleBin,
        HARASSMENT_INTERCEPTION,
        MESSAGE,
        CALL_LOG,
        NOTES,
        MEDIA_COLLECT,
        ADDRESSBOOK,
        PICTURE,
        MEDIA_RECODE,
        BROWSER,
        HIKEY_LOCK,
        FAMILY_SHARE,
        HarassmentInterception,
        Wlan,
        BrowserData,
        CloudDisk,
        CloudBackUp,
        Calendar,
        Message = MESSAGE,
        Phone,
        Contacts,
        Recorder,
        Notepad,
        BackUp,
        CalendarData,
        Gallery,
        HixiIntervention,
        InformationData,
        BACK_UP = BackUp,
        Gallry = Gallery
    }
}
