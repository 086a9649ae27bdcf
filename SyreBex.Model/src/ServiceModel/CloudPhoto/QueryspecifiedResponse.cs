/*
 * Specified-file query reply that lists the files found as FileInfo entries and the failures as
 * FailRet entries.
 */
using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    public class QueryspecifiedResponse : BaseCloudPhotoResponse
    {
        /// <summary>
        /// 成功的文件列表
        /// </summary>
        public List<FileInfo> successList;

        /// <summary>
        /// 失败的文件列表
        /// </summary>
        public List<FailRet> failList;
    }
}
