/*
 * Lock request whose only content is its fixed cmd string.
 */
namespace SyreBex.Model.ServiceModel.CloudPhoto
{
  public  class GetLock
  {
        /// <summary>
        /// 请求的类型
        /// </summary>
        public string cmd = "cloudphoto.lock";
    }
}
