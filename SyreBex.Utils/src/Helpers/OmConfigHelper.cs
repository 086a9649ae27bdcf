/*
 * Reads a downloaded operations configuration file as text.
 */
using System.IO;
using System.Text;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 运营配置文件帮助类
    /// </summary>
    public class OmConfigHelper
    {
        /// <summary>
        /// 读取下载的JSON配置文件内容
        /// </summary>
        public static string ReaderJsonFile(string path)
        {
            // The whole file is read as UTF-8; a missing file makes File.ReadAllText throw to the
            // caller.
            return File.ReadAllText(path, Encoding.UTF8);
        }
    }
}
