/*
 * Album upload reply: successList as plain strings and failList of AlbumFailRet entries, which can
 * name an album id that already exists.
 */
using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    public class UploadAlbumsResponse : BaseCloudPhotoResponse
    {
        /// <summary>
        /// 成功记录的列表
        /// </summary>
        public string[] successList;

        /// <summary>
        /// 失败记录的列表
        /// </summary>
        public List<AlbumFailRet> failList;
    }
}
