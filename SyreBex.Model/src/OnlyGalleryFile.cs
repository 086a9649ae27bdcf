/*
 * A plain data record for one gallery file. It holds album, GUID, unique, file, image and
 * thumbnail IDs, a size, a long creation time and a string last-update time, and it has no
 * behaviour.
 */
using System;

namespace SyreBex.Model
{
    public class OnlyGalleryFile
    {
        public string Name { get; set; }
        public string AlbumId { get; set; }
        public string Guid { get; set; }
        public long CreateTime { get; set; }

        public string UniqueId { get; set; }
        public string FileId { get; set; } 
        public long Size { get; set; }

        public string LastUpdateTime { get; set; }

        /// <summary>
        /// 图片文件ID
        /// </summary>
        public string LcdFileId { get; set; }

        /// <summary>
        /// 缩略图文件ID
        /// </summary>
        public string ThumdFileId { get; set; }

    }
}
