/*
 * Recycle-empty reply: SuccessRet entries with id, album, names and local path, and FailRet
 * entries for the files that were not removed.
 */
using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    public class RecycleDeleteAllResponse : BaseCloudPhotoResponse
    {
        /// <summary>
        /// 成功删除的文件列表
        /// </summary>
        public List<SuccessRet> successList;

        /// <summary>
        /// 失败的文件列表
        /// </summary>
        public List<FailRet> failList;
    }
}
