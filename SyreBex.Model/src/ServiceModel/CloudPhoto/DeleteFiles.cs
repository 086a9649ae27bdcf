/*
 * Batch file delete request: the fixed cmd string and a list of DeleteFile entries, which is null
 * until a caller assigns it.
 */
using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    public class DeleteFiles
    {
        /// <summary>
        /// 请求的类型
        /// </summary>
        public string cmd = "cloudphoto.file.batchdelete";

        /// <summary>
        /// 请求的文件列表
        /// </summary>
        public List<DeleteFile> deleteFileList;
    }
}
