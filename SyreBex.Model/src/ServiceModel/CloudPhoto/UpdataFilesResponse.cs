/*
 * Batch file update reply: updated files as SuccessRet entries with local path, and rejected ones
 * as FailRet entries with error code and message.
 */
using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    public class UpdataFilesResponse : BaseCloudPhotoResponse
    {
        /// <summary>
        /// 成功记录的列表
        /// </summary>
        public List<SuccessRet> successList;

        /// <summary>
        /// 失败记录的列表
        /// </summary>
        public List<FailRet> failList;
    }
}
