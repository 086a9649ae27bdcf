using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    /// <summary>
    /// Unlike the delete-all and restore replies, successList here holds bare id strings rather
    /// than SuccessRet entries, while failList still uses FailRet.
    /// </summary>
    public class RecycleDeleteResponse : BaseCloudPhotoResponse
    {
        /// <summary>
        /// 成功删除的文件列表
        /// </summary>
        public List<string> successList;

        /// <summary>
        /// 失败的文件列表
        /// </summary>
        public List<FailRet> failList;
    }
}
