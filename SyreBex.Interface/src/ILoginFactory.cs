using System.Runtime.CompilerServices;

namespace SyreBex.Interface
{
    /// <summary>
    /// Login factory interface
    /// </summary>
    public interface ILoginFactory
    {
        /// <summary>
        /// Wlan的登录选择入口
        /// </summary>
        void LoginSelection([CallerMemberName] string memberName = "");
        /// <summary>
        /// 初始化sdk相关配置
        /// </summary>
        /// <returns></returns>
        bool InitSetting();
        /// <summary>
        /// 是否为同步盘的lead
        /// </summary>
        /// <returns></returns>
        bool IsSyncDiskLead();
    }
}
