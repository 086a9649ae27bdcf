using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// galleryVer goes with the restore request, the same as the album and file batch updates.
    /// </summary>
    public class RecycleRestoreModel
    {
        /// <summary>
        /// 请求的类型
        /// </summary>
        public string cmd = "cloudphoto.recycle.restore";

        /// <summary>
        /// 唯一ID的列表
        /// </summary>
        public List<string> uniqueId;

        /// <summary>
        /// 请求的GUID
        /// </summary>
        public string galleryVer;
    }
}
