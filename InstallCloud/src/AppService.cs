using SyreBex.Utils.Helpers;
using System.IO;

namespace InstallCloud
{
    /// <summary>
    /// The client's settings as the installer sees them: the same Setting.ini the client reads
    /// (FileHelper.SettingPath) and the version stamp its updater writes before it runs the
    /// installer with /silent/up.
    /// </summary>
    public class AppService
    {
        private static readonly AppService instance = new AppService();

        public static AppService GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// 客户端配置文件路径
        /// </summary>
        public string GetConfigPath()
        {
            return FileHelper.SettingPath;
        }

        /// <summary>
        /// After a failed install the updater's configVersion is reset, so the client offers the
        /// same update again instead of taking it as installed.
        /// </summary>
        public void InstallFailResetConfigVersion()
        {
            string path = GetConfigPath();
            if (File.Exists(path))
            {
                new IniFileHelper(path).IniWriteValue("Setting", InstallConfig.ConfigVersion, "0");
                WixBA.Model.Info("InstallFailResetConfigVersion: " + InstallConfig.ConfigVersion + " reset");
            }
        }
    }
}
