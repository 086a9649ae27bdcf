/*
 * Reads system facts used by the client: a device serial number and its SHA-256, the OS version
 * string, and whether the Windows build supports the sync disk. It also checks free disk space
 * through FileHelper. The serial number is read fresh on each call and cached in OriginSN.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Management;
using System.Text;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 操作系统信息帮助类
    /// </summary>
    public class OSHelper
    {
        /// <summary>
        /// 最近一次读到的原始序列号（BIOS序列号，读不到时为空）
        /// </summary>
        public static string OriginSN;

        /// <summary>
        /// Windows 10 1709 (build 16299) is the first build with the cloud files API the sync
        /// disk needs.
        /// </summary>
        private const int MinSyncDiskBuild = 16299;

        /// <summary>
        /// 获取设备序列号（BIOS序列号；非Windows系统为machine-id）
        /// </summary>
        public static string GetSerialNumber()
        {
            // Stays "" when the platform has no serial source or reading fails.
            string serial = "";
            try
            {
                // On Windows the serial comes from WMI; elsewhere it comes from the machine-id
                // file.
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    using (var searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_BIOS"))
                    {
                        foreach (ManagementObject item in searcher.Get())
                        {
                            // If WMI returns several BIOS rows, the last one wins; a null
                            // SerialNumber gives "".
                            serial = item["SerialNumber"]?.ToString().Trim() ?? "";
                        }
                    }
                }
                else if (File.Exists("/etc/machine-id"))
                {
                    serial = File.ReadAllText("/etc/machine-id").Trim();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[OSHelper.GetSerialNumber]" + ex.Message);
            }
            // OriginSN is overwritten on every call, so after a failed read it holds "".
            OriginSN = serial;
            return serial;
        }

        /// <summary>
        /// 获取序列号的SHA256（设备标识）
        /// </summary>
        public static string GetBiosSerialNumber()
        {
            // Each call reads the serial again; its UTF-8 bytes are hashed by
            // EncryptHelper.SHA256Encrypt.
            return EncryptHelper.SHA256Encrypt(Encoding.UTF8.GetBytes(GetSerialNumber()));
        }

        /// <summary>
        /// 获取操作系统版本
        /// </summary>
        public static string GetOSVersion()
        {
            return Environment.OSVersion.VersionString;
        }

        /// <summary>
        /// 系统是否支持同步盘（Windows 10 1709及以上）
        /// </summary>
        public static bool IsQualifiedOsVersion()
        {
            // Non-Windows platforms never qualify, so the registry is not touched.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return false;
            }
            try
            {
                using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
                {
                    // The build number is stored as a string; a missing key or value, or text that
                    // does not parse, gives false. For example, "19045" passes and "15063" fails.
                    return int.TryParse(key?.GetValue("CurrentBuildNumber") as string, out int build) && build >= MinSyncDiskBuild;
                }
            }
            catch (Exception ex)
            {
                // Any registry error means the system is treated as unqualified.
                LogHelper.WriteErrorLog("[OSHelper.IsQualifiedOsVersion]" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// path所在磁盘可用空间是否不少于needBytes字节
        /// </summary>
        public static bool HasEnoughSpace(string path, long needBytes)
        {
            // The free-space value is scaled by 1024*1024, so it is treated as megabytes. For
            // example, 10 gives 10485760 bytes, which is then compared with needBytes.
            return FileHelper.GetDiskFreeSpace(path) * 1024 * 1024 >= needBytes;
        }
    }
}
