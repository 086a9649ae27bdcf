/*
 * Recycle delete request: the fixed cmd string and a list of unique ids, which stays null until it
 * is set.
 */
using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    public class RecycleDeleteModel
    {
        /// <summary>
        /// 请求的类型
        /// </summary>
        public string cmd = "cloudphoto.recycle.delete";

        /// <summary>
        /// 唯一ID的列表
        /// </summary>
        public List<string> uniqueId;
    }
}
