namespace SyreBex.Utils
{
    /// <summary>
    /// 服务地址类型；成员名即ServerConfig文件中的键名
    /// </summary>
    public enum ServiceAddressEnum
    {
        checkNetWork,
        PUSH,
        /// <summary>
        /// 路由服务（GRS）主地址
        /// </summary>
        GRS,
        /// <summary>
        /// 路由服务（GRS）备用地址
        /// </summary>
        GRSBak,
        /// <summary>
        /// 路由服务（GRS）第二备用地址
        /// </summary>
        GRSBak1
    }
}
