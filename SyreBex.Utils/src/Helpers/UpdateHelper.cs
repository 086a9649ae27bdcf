/*
 * Collects helpers the upgrade flow uses: the OS version, file hashes, JSON serialization, and
 * read and write access to the [Setting] section of the local INI file at FileHelper.SettingPath.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Security.Cryptography;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 升级帮助类；升级相关配置在客户端配置文件的[Setting]节
    /// </summary>
    public class UpdateHelper
    {
        /// <summary>
        /// INI section shared by both config methods.
        /// </summary>
        private const string Section = "Setting";

        public static UpdateHelper Instance { get; } = new UpdateHelper();

        /// <summary>
        /// 获取操作系统版本
        /// </summary>
        public static string GetOSVersion()
        {
            return OSHelper.GetOSVersion();
        }

        /// <summary>
        /// 计算文件哈希（小写十六进制），algorithm如"sha256"、"md5"
        /// </summary>
        public static string HashFile(string path, string algorithm)
        {
            // FileShare.Read lets other readers keep the file open while it is being hashed.
            using (var hash = HashAlgorithm.Create(algorithm))
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // BitConverter writes bytes as "AB-01", and removing dashes and lowercasing gives
                // "ab01".
                return BitConverter.ToString(hash.ComputeHash(stream)).Replace("-", "").ToLower();
            }
        }

        /// <summary>
        /// 对象序列化为JSON
        /// </summary>
        public static string ObjectToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// 读取本地配置值，没有时为""
        /// </summary>
        public string GetConfigValueFromLocalIniFile(string key)
        {
            // A new IniFileHelper is created on each call, so the file is read again every time.
            return new IniFileHelper(FileHelper.SettingPath).IniReadValue(Section, key);
        }

        /// <summary>
        /// 写入本地配置值
        /// </summary>
        public void WriteConfigValueToLocalIniFile(string key, string value)
        {
            new IniFileHelper(FileHelper.SettingPath).IniWriteValue(Section, key, value);
        }
    }
}
