/*
 * Finds the Explorer namespace entry of the sync disk under the current user's desktop NameSpace
 * key. It returns the first subkey whose default value contains any name from
 * KnownFolderHelper.SyncDiskNames, or "" when none matches or reading fails.
 */
using Microsoft.Win32;
using System;
using System.Linq;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 同步盘在资源管理器中的命名空间扩展CLSID
    /// </summary>
    public class NamespaceCLSIDHelper
    {
        /// <summary>
        /// 返回同步盘注册在桌面命名空间下的CLSID（如"{...}"），未注册时为""
        /// </summary>
        public static string getNamespaceCLSID()
        {
            try
            {
                using (var nameSpace = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Desktop\NameSpace"))
                {
                    // A missing NameSpace key gives an empty array, so the method falls through
                    // and returns "".
                    foreach (string clsid in nameSpace?.GetSubKeyNames() ?? new string[0])
                    {
                        using (var item = nameSpace.OpenSubKey(clsid))
                        {
                            // The entry's default value is its display name; a missing value
                            // becomes "", and "" matches no name unless SyncDiskNames holds an
                            // empty string.
                            string name = item?.GetValue("") as string ?? "";
                            if (KnownFolderHelper.SyncDiskNames.Any(n => name.Contains(n)))
                            {
                                return clsid;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Registry errors are logged and the method returns "".
                LogHelper.WriteErrorLog("[NamespaceCLSIDHelper.getNamespaceCLSID]" + ex.Message);
            }
            return "";
        }
    }
}
