using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhoto
{
  /// <summary>
  /// Defaults request 300 by 300 thumbnails.
  /// </summary>
  public  class QueryFileInfo
    {
        /// <summary>
        /// 查下地址GET图片类型
        /// </summary>
        public string cmd = "cloudphoto.web.geturl";

        /// <summary>
        /// 缩略图宽
        /// </summary>
        public int thumbWidth = 300;

        /// <summary>
        /// 缩略图高
        /// </summary>
        public int thumbHeight = 300;

        /// <summary>
        ///  文件列表
        /// </summary>
        public List<AlbumFile> fileList;

        /// <summary>
        /// 类型“orig”：原图,"thumb":缩略图
        /// </summary>
        public string type;
    }
}
