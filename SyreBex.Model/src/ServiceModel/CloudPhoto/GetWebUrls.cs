using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// type chooses between "orig" and "thumb"; the thumb fields apply only to "thumb".
    /// </summary>
    public class GetWebUrls
    {
        /// <summary>
        /// 请求的类型
        /// </summary>
        public string cmd = "cloudphoto.web.geturl";

        /// <summary>
        /// 相册文件所属用户ID
        /// </summary>
        public string ownerId;

        /// <summary>
        /// 文件信息
        /// </summary>
        public IEnumerable<AlbumFile> fileList;

        /// <summary>
        /// 类型“orig”：原图,"thumb":缩略图
        /// </summary>
        public string type;

        /// <summary>
        /// 缩略图的高度
        /// </summary>
        public int thumbHeight;

        /// <summary>
        /// 缩略图的宽度
        /// </summary>
        public int thumbWidth;

        /// <summary>
        /// 缩略图类型
        /// </summary>
        public string thumbType;

        /// <summary>
        /// 缩略图的清晰度
        /// </summary>
        public int quality;
    }
}
