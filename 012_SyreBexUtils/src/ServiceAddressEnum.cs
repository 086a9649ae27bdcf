namespace SyreBex.Utils
{
    /// <summary>
    /// 服务地址类型；成员名即ServerConfig文件中的键名
    /// </summary>
    public enum ServiceAddressEnum
    {
        checkNetWork,
        PUSH
    }
}
