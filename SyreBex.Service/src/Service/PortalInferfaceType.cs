using SyreBex.Common.Enum;
namespace SyreBex.Service
{
    /// <summary>
    /// 门户通知方式类型
    /// </summary>
    public enum PortalInferfaceType
    {
        /// <summary>
        /// 查询任务
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.ACTION_UNKNOWN)]
        [InterfaceDescriptionType(InterfaceAddress = "/pcclient/querytask")]
        QueryTask = 0,
        /// <summary>
        /// 获取服务器信息
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.ACTION_GETPROPERTIES)]
        [InterfaceDescriptionType(InterfaceAddress = "/pcclient/getproperties")]
        GetProperties,
        /// <summary>
        /// BI日志上传
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.ACTION_BI_LOG)]
        [InterfaceDescriptionType(InterfaceAddress = "/pcclient/pushlog")]
        BIlog,
        /// <summary>
        /// refreshtoken
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.ACTION_REFRESHTOKEN)]
        [InterfaceDescriptionType(InterfaceAddress = "/pcclient/refreshtoken")]
        RefreshToken,
        /// <summary>
        /// 登出网盘
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.ACTION_EXITPROGRAM)]
        [InterfaceDescriptionType(InterfaceAddress = "/pcclient/logout")]
        LogOut,
        /// <summary>
        /// 通讯录导出接口
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.ACTION_CONTANTSEXPORT)]
        [InterfaceDescriptionType(InterfaceAddress = "/contact/exportContacts")]
        ExportContacts,

        /// <summary>
        /// 根据code换取AccessToken
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.ACTION_GETATBYOUTHCODE)]
        [InterfaceDescriptionType(InterfaceAddress = "/pcclient/getAccessTokenByCode")]
        PortalGetATByOuthCode,

        #region 调用方使用的名称（与上面的成员同值、同地址）

        /// <summary>
        /// 同 LogOut
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.ACTION_EXITPROGRAM)]
        [InterfaceDescriptionType(InterfaceAddress = "/pcclient/logout")]
        Logout = LogOut,

        /// <summary>
        /// 同 ExportContacts
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.ACTION_CONTANTSEXPORT)]
        [InterfaceDescriptionType(InterfaceAddress = "/contact/exportContacts")]
        InterfaceType_ExportContacts = ExportContacts,

        /// <summary>
        /// 同 QueryTask
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.ACTION_UNKNOWN)]
        [InterfaceDescriptionType(InterfaceAddress = "/pcclient/querytask")]
        GetTaskInfo = QueryTask,

        #endregion
    }
}
