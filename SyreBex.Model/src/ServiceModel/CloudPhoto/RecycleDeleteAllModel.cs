/*
 * Request to empty the recycle bin, carrying only its fixed cmd string.
 */
namespace SyreBex.Model.ServiceModel.CloudPhoto
{
  public  class RecycleDeleteAllModel
    {
        /// <summary>
        /// 请求的类型
        /// </summary>
      public string cmd = "cloudphoto.recycle.deleteAll";
    }
}
