using System.Text;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// URL编码帮助类
    /// </summary>
    public class EncoderHelper
    {
        /// <summary>
        /// URL编码
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string UrlEncode(string data)
        {
            // HttpUtility encodes spaces as '+', not %20.
            return System.Web.HttpUtility.UrlEncode(data, UTF8Encoding.UTF8);
        }

        /// <summary>
        /// URL解码
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string UrlDecode(string data)
        {
            // Decodes with UTF-8 by default, matching UrlEncode.
            return System.Web.HttpUtility.UrlDecode(data);
        }
    }
}
