/*
 * Collects every cloud photo album by paging through the QueryAlbum interface with a cursor, using
 * one lazily created shared instance. Each page asks for up to 100 albums of the listed album
 * types and passes the cursor returned by the previous page. Pages are appended in order until the
 * server returns an empty cursor. A failed page discards everything gathered so far, so callers
 * get either the full list or null.
 */
using SyreBex.Model.ServiceModel;
using SyreBex.Model.ServiceModel.CloudPhoto;
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;

namespace SyreBex.Service
{
    /// <summary>
    /// 云相册查询
    /// </summary>
    public class CloudPhotoHelper
    {
        /// <summary>
        /// 每页查询的相册数
        /// </summary>
        private const int QueryAlbumLimit = 100;

        /// <summary>
        /// Lazy&lt;T&gt; creates the value thread-safely by default, so concurrent first reads of
        /// Instance build only one helper.
        /// </summary>
        private static readonly Lazy<CloudPhotoHelper> lazy = new Lazy<CloudPhotoHelper>(() => new CloudPhotoHelper());

        private CloudPhotoHelper()
        {
        }

        /// <summary>
        /// 单例
        /// </summary>
        public static CloudPhotoHelper Instance
        {
            get { return lazy.Value; }
        }

        /// <summary>
        /// 查询全部相册（按游标分页）
        /// </summary>
        /// <returns>相册列表；查询失败时为null</returns>
        public List<AlbumInfo> queryAlbum()
        {
            List<AlbumInfo> albums = new List<AlbumInfo>();
            // Null on the first pass requests the first page; after that it holds the server's
            // continuation cursor.
            string cursor = null;
            do
            {
                QueryAlbumResponse response = PCInterfaceFactory.Instance.HttpRequest<QueryAlbumResponse>(CloudPhotoInterfaceType.QueryAlbum,
                    new QueryAlbum { limit = QueryAlbumLimit, albumType = new[] { "0", "3", "4" }, cursor = cursor });
                if (response == null || response.code != 0)
                {
                    // The log says "no answer" when nothing was parsed, and otherwise gives the
                    // server's info text for the nonzero code.
                    LogHelper.WriteErrorLog("[CloudPhotoHelper]queryAlbum failed:" + (response == null ? "no answer" : response.info));
                    return null;
                }
                // A page may have no album list but still carry a cursor, so a null list is
                // skipped rather than ending the loop.
                if (response.albumList != null)
                {
                    albums.AddRange(response.albumList);
                }
                cursor = response.cursor;
            }
            while (!string.IsNullOrEmpty(cursor));
            return albums;
        }
    }
}
