/*
 * Keep-lock request carrying only its fixed cmd string.
 */
namespace SyreBex.Model.ServiceModel.CloudPhoto
{
   public class KeepLock
    {
        /// <summary>
        /// 请求的类型
        /// </summary>
        public string cmd = "cloudphoto.keeplock";
    }
}
