/*
 * Restore reply: restored files as SuccessRet entries with id, album, names and local path, and
 * failures as FailRet entries.
 */
using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    public class RecycleRestoreResponse : BaseCloudPhotoResponse
    {
        /// <summary>
        /// 成功恢复的文件列表
        /// </summary>
        public List<SuccessRet> successList;

        /// <summary>
        /// 失败的文件列表
        /// </summary>
        public List<FailRet> failList;
    }
}
