/*
 * Cloud space data kinds. The first sixteen members take 0 to 15 by position, and every later name
 * is an alias of one of them.
 */
namespace SyreBex.Common.Enum
{
    /// <summary>
    /// 云空间数据类型
    /// </summary>
    public enum CloudSpaceType
    {
        /// <summary>
        /// Values are implicit, so inserting a member before Calendar would shift every later value
        /// and every alias that points at it.
        /// </summary>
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
        Wlan,
        CloudDisk,
        CloudBackUp,
        Calendar,
        // 服务端的名字(空间管理视图模型)与窗口、详情的名字同义者为别名
        HarassmentInterception = HARASSMENT_INTERCEPTION,
        /// <summary>
        /// For a shared value, ToString may return any of its names.
        /// </summary>
        BrowserData = BROWSER,
        Message = MESSAGE,
        Phone = CALL_LOG,
        Contacts = ADDRESSBOOK,
        Recorder = MEDIA_RECODE,
        Notepad = NOTES,
        BackUp = CloudBackUp,
        CalendarData = Calendar,
        Gallery = PICTURE,
        HixiIntervention = HARASSMENT_INTERCEPTION,
        InformationData = MESSAGE,
        BACK_UP = CloudBackUp,
        Gallry = PICTURE
    }
}
