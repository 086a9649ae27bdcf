using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhoto
{
  /// <summary>
  /// Identifies one file for URL lookup; fileId is used for thumbnail download.
  /// </summary>
  public  class UrlSourceInfo
    {
        /// <summary>
        /// 文件所属用户Id
        /// </summary>
        public string ownerId;

        /// <summary>
        /// 相册ID
        /// </summary>
        public string albumId;

        /// <summary>
        /// 唯一id
        /// </summary>
        public string uniqueId;

        /// <summary>
        /// hash
        /// </summary>
        public string hash;
        
        /// <summary>
        /// fileId类型
        /// </summary>
        public int fileIdType;

        /// <summary>
        /// 下载缩略图使用
        /// </summary>
        public string fileId;

        /// <summary>
        /// 文件名
        /// </summary>
        public string fileName;
        
    }

    /// <summary>
    /// width and height are nullable, so null leaves them out of the request instead of sending 0.
    /// </summary>
    public class GetUrl
    {
        /// <summary>
        /// 请求的类型
        /// </summary>
        public string cmd = "cloudphoto.file.geturl";

        /// <summary>
        /// 宽度
        /// </summary>
        public int? width;

        /// <summary>
        /// 高度
        /// </summary>
        public int? height;

        /// <summary>
        /// 文件的FID列表
        /// </summary>
        public string[] fileIdList;

        /// <summary>
        /// 文件下载相关的唯一id
        /// </summary>
        public List<UrlSourceInfo> srcInfoList;

        /// <summary>
        /// 缩略图的类型
        /// </summary>
        public string thumbType;

        /// <summary>
        /// 缩略图的清晰度
        /// </summary>
        public int quality;
    }
}
