/*
 * Album query request: the fixed cmd string, an album id, album types, an int page limit and a
 * string cursor.
 */
namespace SyreBex.Model.ServiceModel.CloudPhoto
{
    public class QueryAlbum
    {
        /// <summary>
        /// 请求的类型
        /// </summary>
        public string cmd = "cloudphoto.album.batchquery";

        public string albumId;

        public string[] albumType;

        public int limit;

        public string cursor;
    }
}
