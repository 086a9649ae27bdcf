/*
 * Batch album creation request: the fixed cmd string, an AlbumInfo list and a galleryVer string,
 * as public fields.
 */
using System.Collections.Generic;

namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    public class UploadCreatedAlbums
    {
        public string cmd = "cloudphoto.album.batchcreate";
        public List<AlbumInfo> albumList;
        public string galleryVer;
    }
}
