namespace InstallCloud
{
    public enum Error
    {
        /// <summary>
        /// 1223 is the Win32 code that means the operation was cancelled by the user.
        /// </summary>
        UserCancelled = 1223
    }

    /// <summary>
    /// 安装包引擎异常错误类型
    /// </summary>
    public enum InstallErrorType
    {
        /// <summary>
        /// Only None means no failure. Any change to these values also changes meaning for code
        /// that compares against them numerically.
        /// </summary>
        None = 0,//无异常
        PathInvalid = 1,//路径非法字符
        SpaceNotEnough = 2,//空间不足
        DownGrade = 3,//下降级别
        MajorGrade = 4,//大级别容器安装
        UnKnownInstall = 5,//未知安装
        UnKnownUninstall = 6,//未知卸载
        LowVerison = 7,//低版本错误
        Repair = 8,//修复错误
        PlatformError = 9,//安全中心
        NoSomePlatformError = 10,//查法运行库
        PathDisable = 11,//安装路径不可用：业务访问错误、迁移后无权限、其他可用性错误
    }
}
