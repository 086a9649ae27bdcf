using SyreBex.Common.Enum;

namespace SyreBex.Service
{
    /// <summary>
    /// BASIC接口类型
    /// </summary>
    public enum BasicType
    {
        /// <summary>
        /// 设备注册
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.DeviceRegister)]
        [InterfaceDescriptionType(InterfaceAddress = "/userDeviceRegister")]
        UserDeviceRegister = 10204,

        /// <summary>
        /// 删除设备
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.DeviceUnRegister)]
        [InterfaceDescriptionType(InterfaceAddress = "/userDeviceUnRegister")]
        UserDeviceUnRegister = 10205,

        /// <summary>
        /// 刷新设备
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetUserDeviceInfo)]
        [InterfaceDescriptionType(InterfaceAddress = "/getUserDeviceInfo")]
        GetDeviceList = 10206,

        /// <summary>
        /// 获取通用远程控制记录
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetLastOperation)]
        [InterfaceDescriptionType(InterfaceAddress = "/getLastOperationRecord")]
        GetLastOperation = 10207,

        /// <summary>
        /// 获取用户注册信息
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetUserRegister)]
        [InterfaceDescriptionType(InterfaceAddress = "/getUserRegister")]
        GetUserRegister = 10208,

        /// <summary>
        /// 系统配置初始化
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetUserPhone)]
        [InterfaceDescriptionType(InterfaceAddress = "/sysConfInit")]
        SysConfInit = 10209,

        /// <summary>
        /// 系统配置刷新
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetUserPhone)]
        [InterfaceDescriptionType(InterfaceAddress = "/sysConfRefresh")]
        SysConfRefresh = 10210,

        /// <summary>
        /// 上报设备切换
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.PostDeviceSwitch)]
        [InterfaceDescriptionType(InterfaceAddress = "/postDeviceSwitch")]
        PostDeviceSwitch = 10211,

        #region 调用方使用的名称（与上面的成员同值、同地址）

        /// <summary>
        /// 同 GetLastOperation
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.GetLastOperation)]
        [InterfaceDescriptionType(InterfaceAddress = "/getLastOperationRecord")]
        Basic_device_getLastOperation = GetLastOperation,

        /// <summary>
        /// 同 PostDeviceSwitch（同步盘开关上报）
        /// </summary>
        [BaseUplogType(UpLogType = UpLogType.PostDeviceSwitch)]
        [InterfaceDescriptionType(InterfaceAddress = "/postDeviceSwitch")]
        Setting_syncswitch = PostDeviceSwitch,

        #endregion
    }
}
