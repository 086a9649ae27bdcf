using SyreBex.Common.Enum;

namespace SyreBex.Service
{
    /// <summary>
    /// 空间查询接口类型
    /// </summary>
    public enum FamilyShareType
    {
        /// <summary>
        /// 查询空间
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetSpace)]
        [InterfaceDescriptionType(InterfaceAddress = "/user/v1/getQuotaInfo?attrs=quota.summary&attrs=quota.details")]
        QuerySpace = 0,

        /// <summary>
        /// 查询网盘
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetSpace)]
        [InterfaceDescriptionType(InterfaceAddress =  "/user/v1/quota/drive")]
        QueryDrive = 1,

        /// <summary>
        /// 同 QueryDrive
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetSpace)]
        [InterfaceDescriptionType(InterfaceAddress = "/user/v1/quota/drive")]
        GET_SPACE = QueryDrive
    }
}
