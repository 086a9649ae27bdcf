/*
 * Batch album update request: the fixed cmd string, the AlbumInfo entries to change, and a
 * galleryVer string, all as public fields.
 */
using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    public class ModifyAlbum
    {
        /// <summary>
        /// 请求的类型
        /// </summary>
        public string cmd = "cloudphoto.album.batchupdate";

        public List<AlbumInfo> albumList;

        /// <summary>
        /// 请求的GUID
        /// </summary>
        public string galleryVer;
    }
}
