/*
 * Names seven installation states, from Initializing and Detecting through Applying to Applied or
 * Failed.
 */
namespace InstallCloud
{
    /// <summary>
    /// 安装启动状态
    /// </summary>
    public enum InstallationState
    {
        Initializing,
        Detecting,
        Waiting,
        Planning,
        Applying,
        Applied,
        Failed
    }
}
