/*
 * Reads, writes and deletes named string values under one registry subkey of a given root. Each
 * call opens the key and disposes it afterwards, so no key handle is held between calls.
 */
using Microsoft.Win32;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 注册表读写类，操作root下subKey中的值
    /// </summary>
    public class RegistryHepler
    {
        private readonly RegistryKey _root;
        private readonly string _subKey;

        /// <summary>
        /// root and subKey are stored as given; nothing is opened until a method runs.
        /// </summary>
        public RegistryHepler(RegistryKey root, string subKey)
        {
            _root = root;
            _subKey = subKey;
        }

        /// <summary>
        /// 读取值，不存在时为null
        /// </summary>
        public string Read(string name)
        {
            // Opens the key read-only; a missing subkey gives null, and the method then returns
            // null.
            using (var key = _root.OpenSubKey(_subKey))
            {
                // Non-string values such as DWORDs are returned through ToString.
                return key?.GetValue(name)?.ToString();
            }
        }

        /// <summary>
        /// 写入值（子键不存在时创建）
        /// </summary>
        public void Write(string name, string value)
        {
            // CreateSubKey opens the key for writing and creates any missing part of the path.
            using (var key = _root.CreateSubKey(_subKey))
            {
                key.SetValue(name, value);
            }
        }

        /// <summary>
        /// 删除值
        /// </summary>
        public void DeleteKey(string name)
        {
            using (var key = _root.OpenSubKey(_subKey, true))
            {
                // The false argument means a missing value is ignored; a missing subkey is skipped
                // by the null check.
                key?.DeleteValue(name, false);
            }
        }
    }
}
