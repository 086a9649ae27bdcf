using SyreBex.Common.Enum;

namespace SyreBex.Service
{
    /// <summary>
    /// Business File接口类型
    /// </summary>
    public enum BusinessType
    {
        /// <summary>
        /// 获取用户空间信息
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetSpace)]
        [InterfaceDescriptionType(InterfaceAddress = "/cloudpay/user")]
        GetUserSpace = 0
    }
}
