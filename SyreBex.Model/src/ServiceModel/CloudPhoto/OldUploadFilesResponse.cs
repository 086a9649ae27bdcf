/*
 * Upload reply that splits its results into successList as plain strings and failList as FailRet
 * entries with hash, name and error.
 */
using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    public class OldUploadFilesResponse : BaseCloudPhotoResponse
    {
        /// <summary>
        /// 成功记录的列表
        /// </summary>
        public string[] successList;

        /// <summary>
        /// 失败记录的列表
        /// </summary>
        public List<FailRet> failList;
    }
}
