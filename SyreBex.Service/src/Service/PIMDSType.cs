/*
 * Maps each PIM statistics query to a request path and an upload-log category, both attached as
 * attributes on the enum members. Every member carries the same UpLogType, QUERYCONTACTCOUNT, and
 * only the InterfaceDescriptionType address differs between them. Three alias names share values
 * with earlier members and repeat their attributes, so either name yields the same path and log
 * type.
 */
using SyreBex.Common.Enum;



namespace SyreBex.Service
{
    /// <summary>
    /// Implicit values run 0 to 5 from QueryContactCount to QueryRecyContact, and the aliases reuse
    /// 4, 0 and 3. RECORDER and HIKEY_LOCK are therefore pinned explicitly: left implicit, RECORDER
    /// would follow NOTEPAD's 3, become 4 and collide with QueryBrowserCount. Because alias values
    /// match, turning a value such as 4 back into a name may give either QueryBrowserCount or
    /// PIMBROWSER, so both names must keep identical attributes for lookups by name to agree.
    /// </summary>
    public enum PIMDSType
    {
        /// <summary>
        /// 查询联系人总计数
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.QUERYCONTACTCOUNT)]
        [InterfaceDescriptionType(InterfaceAddress = "/Statistic/Contact")]
        QueryContactCount,

        /// <summary>
        /// 查询日程总计数
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.QUERYCONTACTCOUNT)]
        [InterfaceDescriptionType(InterfaceAddress = "/Statistic/Calendar")]
        QueryCalendarCount,

        /// <summary>
        /// 查询无线文档总计数
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.QUERYCONTACTCOUNT)]
        [InterfaceDescriptionType(InterfaceAddress = "/Statistic/Wlan")]
        QueryWlanCount,

        /// <summary>
        /// 查询记事本总计数
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.QUERYCONTACTCOUNT)]
        [InterfaceDescriptionType(InterfaceAddress = "/Statistic/Notepad")]
        QueryNotepadCount,

        /// <summary>
        /// 查询浏览记录总计数
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.QUERYCONTACTCOUNT)]
        [InterfaceDescriptionType(InterfaceAddress = "/Statistic/Browser")]
        QueryBrowserCount,

        /// <summary>
        /// 查询回收箱中共享给我的联系人
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.QUERYCONTACTCOUNT)]
        [InterfaceDescriptionType(InterfaceAddress = "/recyclebin/query")]
        QueryRecyContact,

        #region 调用方使用的名称（与上面的成员同值、同地址）

        /// <summary>
        /// 同 QueryBrowserCount
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.QUERYCONTACTCOUNT)]
        [InterfaceDescriptionType(InterfaceAddress = "/Statistic/Browser")]
        PIMBROWSER = QueryBrowserCount,

        /// <summary>
        /// 同 QueryContactCount
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.QUERYCONTACTCOUNT)]
        [InterfaceDescriptionType(InterfaceAddress = "/Statistic/Contact")]
        PIMCONTACTS = QueryContactCount,

        /// <summary>
        /// 同 QueryNotepadCount
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.QUERYCONTACTCOUNT)]
        [InterfaceDescriptionType(InterfaceAddress = "/Statistic/Notepad")]
        NOTEPAD = QueryNotepadCount,

        #endregion

        /// <summary>
        /// 查询录音总计数
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.QUERYCONTACTCOUNT)]
        [InterfaceDescriptionType(InterfaceAddress = "/Statistic/Recorder")]
        RECORDER = 6,

        /// <summary>
        /// 查询密码保险箱总计数
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.QUERYCONTACTCOUNT)]
        [InterfaceDescriptionType(InterfaceAddress = "/Statistic/HiKeyLock")]
        HIKEY_LOCK = 7
    }
}
